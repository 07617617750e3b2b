using NorvoRo.Loadbank;
using NorvoRo.Loadbank.Extracted;
using LoadBankUI.Modbus;
using System;
using System.Net.Sockets;
using System.Net;

using System.Diagnostics;
using System.Threading;
using System.Collections;
using System.Threading.Tasks;




namespace LoadBankUI.Modbus
{
	public class ModbusTCPServer
	{
		public const UInt16 Default_Port = 502;

		private DateTime dtLastPoll = DateTime.MinValue;
		public DateTime? LastActivity = null;

		/// <summary>
		/// Running means the accept thread exists, has not been told to stop, and the listen socket
		/// is open. All three must hold.
		/// </summary>
		public bool AmIRunning()
		{
			bool ok = true;
			ok &= (myT != null);
			ok &= ThreadKeepGoing;
			ok &= (_sock != null);
			return ok;
		}

		protected IPAddress _ipaddress = IPAddress.None;
		protected UInt16 _port = 0;
		public UInt16 ActivePort {
			get{ return _port; }
			private set{ _port = value; }}
		

		public Socket _sock = null;


		public event EventHandler<ModbusRequestEventArgs> ModbusRequest;

		// "SYNCHRONIZE THREADS ON UI THREAD"
		//	Grab the requesting thread context, then execute the event handler on that thread
		protected SynchronizationContext UIContext = null;
		protected bool ThreadKeepGoing = true;
		protected Thread myT = null;
		protected ManualResetEvent mreTimeToEnd = new ManualResetEvent(false);

		protected TimeSpan tsLoopSleep = new TimeSpan(0, 0, 0, 0, 1);  // 1 msec - SERVER
		protected TimeSpan tsThreadStop = new TimeSpan(0, 0, 0, 1, 800);  // 1 sec + 800 msec - SERVER
		protected bool doneWithSetup = false;


		/// <summary>
		/// The defaults set first are immediately overwritten, because the server is not yet
		/// running at this point.
		/// </summary>
		public ModbusTCPServer(SynchronizationContext uicontext, IPAddress ipToListen, UInt16 portToListen)
		{
			_port = Default_Port;
			_ipaddress = System.Net.IPAddress.Any;

			UIContext = uicontext;
			SetServerSocketInfo(ipToListen, portToListen);
		}


		/// <summary>
		/// Ignored while running, because a bound socket cannot change endpoint. Returns whether
		/// the values were accepted.
		/// </summary>
		public bool SetServerSocketInfo(IPAddress ipToListen, UInt16 portToListen)
		{
			bool changed = false;
			bool IAmRunning = AmIRunning();
			if (!IAmRunning)
			{
				_ipaddress = ipToListen;
				_port = portToListen;
				changed = true;
			}
			return changed;
		}


		/// <summary>
		/// Sets the listening address and port, then starts the server.
		/// </summary>
		public void Start(IPAddress ipToListen, UInt16 portToListen)
		{
			SetServerSocketInfo(ipToListen, portToListen);
			Start();
		}

		/// <summary>
		/// The thread is only started when binding succeeds, so a port already in use leaves the
		/// server stopped.
		/// </summary>
		public void Start()
		{
			object nullarg = null;
			bool ok = StartListenSocket();
			if (ok)
			{
				ThreadKeepGoing = true;
				StartThread(nullarg);
			}
		}



		protected void StartThread(Object args)
		{
			ParameterizedThreadStart ts = new ParameterizedThreadStart(this.ThreadWorker);
			// Guards against a second accept thread. myT is only cleared when ThreadWorker exits.
			if (myT == null && ts != null)
			{
				myT = new Thread(ts);
				myT.Priority = ThreadPriority.AboveNormal;
				myT.Start(args);
			}
		}


		/// <summary>
		/// Quick NON-BLOCKING signal to stop thread and won't wait for it to end.
		/// Call with StopThread later to see if server is still running.
		/// (This command is mainly useful with form Close events -
		/// server will die on its own.)
		/// </summary>
		public void QuickStopNoWait()
		{
			if (myT != null)
			{
				ThreadKeepGoing = false;
				mreTimeToEnd.Set();
			}
		}


		/// <summary>
		/// Call QuickStopNoWait() to quickly return a thread stop signal.
		/// Call StopThread() to cleanly wait for thread to finish.
		/// </summary>
		public void StopThread()
		{
			var t = myT;
			if (t != null)
			{
				// gracefully stop my accept thread
				ThreadKeepGoing = false;
				mreTimeToEnd.Set();

				// Waits up to 1.8 s. After that it aborts only a thread still in Running state and
				// then closes the socket itself, because the aborted worker will not reach
				// DisconnectSocket.
				if (!t.Join(tsThreadStop))
				{
					// then make sure it's totally dead already...
					if (t.ThreadState == System.Threading.ThreadState.Running)
					{
						t.Abort();
						DisconnectSocket();
					}
				}
			}
		}



		bool StartListenSocket()
		{
			bool ok = false;

			if (_sock == null)
			{
				try
				{
					IPEndPoint ep1 = new IPEndPoint(_ipaddress, _port);
					Socket newSock = new Socket(ep1.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					newSock.Bind(ep1);
					newSock.Listen(100);

					_sock = newSock;
					ok = true;
				}

				catch (Exception ex)
				{
					Trace.WriteLine("ModbusTCPServer.ConnectSocket() => " + ex);
				}
			}

			return ok;
		}

		void DisconnectSocket()
		{
			try
			{
				if (_sock != null)
				{
					_sock.Close();
					_sock = null;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine( DateTime.Now.ToString() + " ::: ModbusTCPServer.DisconnectSocket() => " + ex );
			}
		}



		public class ChildArgument
		{
			public Socket s = null;
			public Task myself = null;

		}


		/// <summary>
		/// Serves one accepted client until it disconnects or the server stops. Each frame is read
		/// as a 7-byte header followed by Length-1 PDU bytes, and the socket is always closed on
		/// exit.
		/// </summary>
		private void IAmAChildTask(Object o)
		{
			DateTime started = DateTime.Now;
			ChildArgument args = o as ChildArgument;
			Socket client = args != null ? args.s : null;
			string strThread = Thread.CurrentThread.ManagedThreadId.ToString() + " ";

			ConsoleWriteLine( strThread, "child start" );

			if (client != null && client.Connected)
			{
				try
				{
					strThread += client.RemoteEndPoint.ToString();

					while (client.Connected && ThreadKeepGoing)
					{
						bool DataReady = client.Poll(1000, SelectMode.SelectRead);
						bool HasData = client.Available > 0;
						// Poll reports readable with zero bytes available only when the peer has
						// closed the connection.
						bool SocketIsBad = !HasData && DataReady;
						if(SocketIsBad)
						{	// remote side closed the connection
							ConsoleWriteLine( strThread, "child socket bailed?" );
							break;
						}


						// any data waiting to load?
						if ( client.Available >= ModbusTCP.MinSize )
						{
							// grab the next 7 bytes of a ModbusTCP frame header and parse

							Byte[] buffer = new byte[ModbusTCP.MinSize];
							int ReceiveReturn = client.Receive(buffer);
							ModbusTCP tcp = new ModbusTCP();
							tcp.ParseBytes(buffer);

							// Length counts the unit address plus the message that follows
							int msgsize = tcp.Length - 1;
							// PDUs of 255 bytes or more are not read, which leaves their bytes in
							// the stream to be misread as the next header.
							if( msgsize > 0 && msgsize < 255)
							{
								byte[] moredata = new byte[msgsize];
								// A single Receive may return fewer bytes than requested, so
								// keep reading until the whole message has arrived.
								int RCV_RESPONSE_2 = 0;
								while (RCV_RESPONSE_2 < msgsize)
								{
									int got = client.Receive(moredata, RCV_RESPONSE_2, msgsize - RCV_RESPONSE_2, SocketFlags.None);
									if (got <= 0)
										break;
									RCV_RESPONSE_2 += got;
								}
								tcp.Message = moredata;
							}


							LastActivity = DateTime.Now;

							// SEND TO UI THREAD =====> wedge the calls into main context
							EventSync.SyncEvent(UIContext, ModbusRequest, this, new ModbusRequestEventArgs() {
								MTCP = tcp, WhoFrom = client, TheRequest = tcp.ParseMessageAsRequest() });
						}

						// Short wait that returns at once when a stop is signalled.
						mreTimeToEnd.WaitOne(tsLoopSleep);
					}
				}
				catch (Exception ex)
				{
					ConsoleWriteLine( strThread, "ChildTask => " + ex );
				}

				// End Of Child Task!

				client.Close();
				client.Dispose();
			}
			ConsoleWriteLine( strThread, "child exit" );
		}





		/// <summary>
		/// Accept loop. A readable listen socket means a connection is pending, so Accept will not
		/// block. Each client gets its own Task.
		/// </summary>
		protected void ThreadWorker(Object arg)
		{
			Object nullObject = arg;
			doneWithSetup = true;
			Thread.Sleep(20);
			ArrayList readList = new ArrayList();
			readList.Add(_sock);
			Action<Object> actionDelegate = this.IAmAChildTask;
			ConsoleWriteLine( _ipaddress?.ToString() ?? "", "thread start" );

			while (ThreadKeepGoing)  // SERVER THREAD
			{
				// _sock.Poll() reports a pending connection    https://msdn.microsoft.com/en-us/library/system.net.sockets.socket.poll(v=vs.110).aspx
				bool DataReady = (_sock.Poll(1000, SelectMode.SelectRead));
				if (DataReady)
				{
					ChildArgument others = new ChildArgument();
					others.s = _sock.Accept();
					others.myself = new Task( actionDelegate, others );
					others.myself.Start();
				}

				mreTimeToEnd.WaitOne(tsLoopSleep);
			}

			// Closes the listener and clears myT so Start can run again.
			DisconnectSocket();
			ConsoleWriteLine( _ipaddress?.ToString() ?? "", "thread exit" );
			myT = null;
		}



		protected static void ConsoleWriteLine( string IP_or_ThreadID, string msg, bool UseTraceInstead = false )
		{
			string strLine = String.Format( "{0} ::: [{1}] {2}", DateTime.Now, IP_or_ThreadID, msg );

			if (UseTraceInstead == true)
				Trace.WriteLine(strLine);
			else
				Console.WriteLine(strLine);
		}
	}
}
