using System;
using System.Net;
using System.Threading;

namespace NorvoRo.Loadbank
{
    public static class EventSync
    {
        /// <summary>
        /// Raises handler on the given context (the UI's), so a worker thread can report to the
        /// UI; it is posted, so the worker does not wait for the handlers. With no context the
        /// handlers run at once on the calling thread. A null handler (no subscriber) does nothing.
        /// </summary>
        public static void SyncEvent<T>(SynchronizationContext context, EventHandler<T> handler, object sender, T e)
        {
            if (handler != null)
            {
                if (context == null)
                {
                    handler(sender, e);
                }
                else
                {
                    context.Post(_ => handler(sender, e), null);
                }
            }
        }
    }

    /// <summary>
    /// A line of progress text (ThreePhaseTest.ProgressNotification).
    /// </summary>
    public class StringEventArgs : EventArgs
    {
        public string Message { get; }

        public StringEventArgs(string s)
        {
            Message = s;
        }
    }

    /// <summary>
    /// What a connection raises through its AsyncResult handler.
    /// </summary>
    public class LoadbankEventArgs : EventArgs
    {
        public LoadbankEventType EventType { get; set; }
    }

    public class DeviceMessageEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// A message about one unit, with its serial number and address.
    /// </summary>
    public class DeviceIPAndMessageEventArgs : EventArgs
    {
        public string SerialNumber { get; set; }
        public IPAddress theIP { get; set; }
        public string Message { get; set; }
    }

    public class ExceptionEventArgs : EventArgs
    {
        public string Message { get; set; }
        public Exception Error { get; set; }
    }
}
