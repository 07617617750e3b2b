/*
 * Accepts Modbus TCP clients and raises ModbusRequest for each request frame it reads. Start binds
 * and listens, then runs ThreadWorker on a dedicated thread. That thread polls the listening
 * socket and hands each accepted client to its own Task running IAmAChildTask. A child reads the
 * fixed-size header, then the remainder sized by the header's Length field, and posts the event on
 * the UI SynchronizationContext. Every loop shares ThreadKeepGoing and mreTimeToEnd, so stopping
 * clears the flag and sets the event to wake them all.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Diagnostics;

using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;

namespace LoadBankUI.ModbusServer
{
	public class ModbusTCPServer
	{
		public event EventHandler<ModbusRequestEventArgs> ModbusRequest;
		/// <summary>
		/// Reports running only when the worker thread exists, the flag is set and the listening
		/// socket is open.
		/// </summary>
		public bool AmIRunning()
		{
			var c = myT != null;
			c &= ThreadKeepGoing;
			c &= _sock != null;
			return c;
		}

		public const ushort Default_Port = 502;

		public ushort ActivePort
		{
			get { return _port; }
			private set { _port = value; }
		}

		private DateTime dtLastPoll = DateTime.MinValue;

		protected IPAddress _ipaddress = IPAddress.None;
		protected ushort    _port      = 0;

		/// <summary>
		/// Listening socket; while it is non-null, StartListenSocket opens no new one.
		/// </summary>
		public Socket _sock = null;

		/// <summary>
		/// ModbusRequest handlers are invoked through this context by EventSync.
		/// </summary>
		protected SynchronizationContext UIContext = null;

		protected bool ThreadKeepGoing = true;
		protected Thread myT = null;
		/// <summary>
		/// Manual-reset: once set, it stays signalled, so every waiting loop returns at once.
		/// </summary>
		protected ManualResetEvent mreTimeToEnd = new ManualResetEvent( false );

		/// <summary>
		/// The 1 ms wait paces the polling loops; the 1.8 s wait bounds how long StopThread joins
		/// the worker.
		/// </summary>
		protected TimeSpan tsLoopSleep = new TimeSpan( 0, 0, 0, 0, 1 );
		protected TimeSpan tsThreadStop = new TimeSpan( 0, 0, 0, 1, 800 );

		protected bool doneWithSetup = false;

		/// <summary>
		/// Written by child tasks on each received frame; null until the first one.
		/// </summary>
		public DateTime? LastActivity = null;

		public ModbusTCPServer( SynchronizationContext uicontext, IPAddress ipToListen, ushort portToListen )
		{
			_port      = Default_Port;
			_ipaddress = IPAddress.Any;

			UIContext = uicontext;

			// While nothing is running this replaces the Any/Default_Port defaults with the given
			// values.
			SetServerSocketInfo( ipToListen, portToListen );
		}

		/// <summary>
		/// Returns false and keeps the current address and port while the server runs.
		/// </summary>
		public bool SetServerSocketInfo( IPAddress ipToListen, ushort portToListen )
		{
			var r = false;
			var binRun = AmIRunning();

			if(!binRun)
			{
				_ipaddress = ipToListen;
				_port = portToListen;
				r = true;
			}

			return r;
		}

		public void Start( IPAddress ipToListen, ushort portToListen )
		{
			// The result is ignored; if already running, Start also does nothing because _sock is
			// still set.
			SetServerSocketInfo(ipToListen, portToListen);
			Start( );
		}

		public void Start()
		{
			Object myState = null;

			// A bind or listen failure is only logged, and no thread starts.
			var goodSock = StartListenSocket();
			if( goodSock )
			{
				ThreadKeepGoing = true;
				StartThread( myState );
			}
		}

		protected void StartThread( Object args )
		{
			var tsOp = new ParameterizedThreadStart(this.ThreadWorker);

			// The null check stops a second worker thread being created.
			if( myT == null && ( tsOp != null ) )
			{
				myT = new Thread( tsOp );
				myT.Priority = ThreadPriority.AboveNormal;
				myT.Start(args);
			}
		}

		/// <summary>
		/// Does not wait; the worker itself closes the socket and clears myT when its loop ends.
		/// </summary>
		public void QuickStopNoWait()
		{
			if( myT!=null )
			{
				ThreadKeepGoing = false;
				mreTimeToEnd.Set();
				ThreadKeepGoing = false;
				mreTimeToEnd.Set();
			}
		}

		public void StopThread()
		{
			var t = myT;
			if( t != null )
			{
				ThreadKeepGoing = false;
				mreTimeToEnd.Set();
				ThreadKeepGoing = false;
				mreTimeToEnd.Set();

				// If the worker is still running after the timeout, it is aborted and its socket
				// cleanup is done here instead.
				var joined = t.Join(tsThreadStop);
				if( (!joined) && ( t.ThreadState == System.Threading.ThreadState.Running ) )
				{
					t.Abort();
					DisconnectSocket( );
				}
			}
		}

		private bool StartListenSocket( )
		{
			var r = false;
			if(_sock == null)
			{
				try
				{
					var ep = new IPEndPoint(_ipaddress, _port);
					var socket_a = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					socket_a.Bind(ep);
					// Up to 100 pending connections may queue.
					socket_a.Listen(100);
					_sock = socket_a;

					r = true;
				}
				catch(Exception e)
				{
					System.Diagnostics.Trace.WriteLine("ModbusTCPServer.ConnectSocket() => " + e);
				}
			}
			return r;
		}

		private void DisconnectSocket()
		{
			try
			{
				if(_sock != null)
				{
					_sock.Close();
					// Clearing the field makes AmIRunning false and lets a later Start open a
					// fresh socket.
					_sock = null;
				}
			}
			catch(Exception e)
			{
				Console.WriteLine( DateTime.Now.ToString() + " ::: ModbusTCPServer.DisconnectSocket() => " + e);
			}
		}

		/// <summary>
		/// void IAmAChildTask(Object o)
		/// This is the method that is called for each "client" connection requested, that is Accept()ed back on this "server" connection
		/// Method needs to loop until this.ThreadKeepGoing is false, checking the connection for
		///		connection dropped
		///		read messages of correct type (Modbus, obviously)
		///		?handle response?
		/// </summary>
		/// <param name="o">Contains a ChildArgument</param>
		private void IAmAChildTask(Object o)
		{
			var tStart = DateTime.Now;
			var args = o as ChildArgument;
			var my_sock = (args != null) ? args.s : null;
			var log_ThreadPrefix = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + " ";

			ConsoleWriteLine(log_ThreadPrefix, "ModbusTCPServer.IAmAChildTask() => start");

			// Without a connected socket, the child only logs its start and exit.
			if(my_sock!=null && my_sock.Connected)
			{
				try
				{
					log_ThreadPrefix += my_sock.RemoteEndPoint.ToString();

					while(my_sock.Connected && this.ThreadKeepGoing)
					{
						// Poll is true when data arrives or the peer closed; readable with nothing
						// available means closed, hence the break.
						bool socketDead = my_sock.Poll(1000, SelectMode.SelectRead);
						bool weGotData = my_sock.Available > 0;

						if(!weGotData)
						{
							if(socketDead)
							{
								ConsoleWriteLine(log_ThreadPrefix, "ModbusTCPServer.IAmAChildTask() => child socket bailed?");
								break;
							}
						}
						else
						{
							// otherwise there is data to read, and socket is being nice
							if(my_sock.Available >= NorvoRo.Modbus.ModbusTCP.MinSize) // read partial header
							{
								// Runs only once a whole header is buffered; a shorter tail waits
								// for a later pass.
								var bufTCP = new byte[ NorvoRo.Modbus.ModbusTCP.MinSize ];
								var RecCountTCP = my_sock.Receive( bufTCP );
								var mtcp = new NorvoRo.Modbus.ModbusTCP( );
								mtcp.ParseBytes( bufTCP, 0 );

								// See if there are MORE bytes to get... -1 because _Length includes the UnitID, which we already received
								var _RestOfPacket_Length = mtcp.Length - 1;
								// Out-of-range lengths leave Message unset, yet the event is still
								// raised.
								if(_RestOfPacket_Length > 0 && _RestOfPacket_Length < 255)
								{
									var _RecBuffer = new byte[ _RestOfPacket_Length ];
									// Go ahead and read that many bytes....
									var s_numrec = 0;
									// Receive can return fewer bytes than asked, so it loops; an
									// early stop leaves the rest of the buffer zeroed.
									while( s_numrec < _RestOfPacket_Length )
									{
										var n = my_sock.Receive( _RecBuffer, s_numrec, _RestOfPacket_Length - s_numrec, SocketFlags.None );
										if( n <= 0 ) break; // peer closed the connection
										s_numrec += n;
									}
									// take above "received" bytes as the message bytes
									mtcp.Message = _RecBuffer;
								}

								LastActivity = DateTime.Now;

								// WhoFrom carries the client socket so a handler can reply on it.
								EventSync.SyncEvent<ModbusRequestEventArgs>(
									UIContext, ModbusRequest, this,
									new ModbusRequestEventArgs() { MTCP = mtcp, WhoFrom = my_sock, TheRequest = mtcp.ParseMessageAsRequest() } );
							}
						}

						// This short wait paces the loop and also ends it promptly once a stop is
						// signalled.
						mreTimeToEnd.WaitOne(this.tsLoopSleep);
					}
				}
				catch(Exception e)
				{
					ConsoleWriteLine( log_ThreadPrefix, "ModbusTCPServer.IAmAChildTask() => Error: " + e );
				}

				// Reached after a normal exit or a caught error, so the client socket is always
				// released.
				my_sock.Close();
				my_sock.Dispose();
			}

			ConsoleWriteLine(log_ThreadPrefix, "ModbusTCPServer.IAmAChildTask() => exit");
		}

		protected void ThreadWorker( Object arg )
		{
			Object myState = arg;

			doneWithSetup = true; // Argument has been read, thread can continue with initialization...
			Thread.Sleep( 20 );

			var socket_list = new System.Collections.ArrayList( );
			socket_list.Add( _sock );

			// Need to create an anonymous stub to hand to the Tasker for new-thread-creation...
			var theTArg = new Action< Object >( IAmAChildTask );

			ConsoleWriteLine( _ipaddress?.ToString() ?? "", "ModbusTCPServer.ThreadWorker() => thread start" );
			while( ThreadKeepGoing )
			{
				// True when a connection is pending, so Accept returns without blocking.
				var connectionPending = _sock.Poll(1000, SelectMode.SelectRead);
				if( connectionPending )
				{
					var argChild = new ChildArgument();
					argChild.s = _sock.Accept();

					// Each client gets its own Task; ChildArgument carries its socket and that
					// Task.
					argChild.myself = new System.Threading.Tasks.Task( theTArg, argChild );

					argChild.myself.Start();
				}

				var t2 = mreTimeToEnd.WaitOne( this.tsLoopSleep );
			}

			// Closing the socket and clearing myT afterwards lets Start run again.
			DisconnectSocket();

			ConsoleWriteLine( _ipaddress?.ToString() ?? "", "ModbusTCPServer.ThreadWorker() => thread exit" );

			myT = null;
		} // END ThreadStart

		protected static void ConsoleWriteLine(string IP_or_ThreadID, string msg, bool UseTraceInstead = false)
		{
			var str = string.Format("{0} ::: [{1}] {2}", DateTime.Now, IP_or_ThreadID, msg);
			if(UseTraceInstead)
			{
				System.Diagnostics.Trace.WriteLine( str );
			}
			else
			{
				Console.WriteLine(str);
			}
		}


		public class ChildArgument
		{
			public Socket s = null;
			public System.Threading.Tasks.Task myself = null;
		}



	} // END class ModbusTCPServer
} // END namespace LoadBankUI.ModbusServer
