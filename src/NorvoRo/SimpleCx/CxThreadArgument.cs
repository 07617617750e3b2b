using System.Threading;
using System.Windows.Forms;

namespace NorvoRo.SimpleCx
{
    /// <summary>
    /// To make the Thread have an argument to accompany it when it starts.
    /// </summary>
    public class CxThreadArgument
    {
        /// <summary>
        /// When true, the worker polls the instrument once right after the first connect, before it
        /// signals setup as finished.
        /// </summary>
        public bool GetCopiesOfDataFirst = true;
        public EventWaitHandle ewhFinishedSetup = null;
        public CxThreadArgument() { }
        /// <summary>
        /// The handle is set by the worker once setup is done, so a caller can block until the
        /// first values are cached.
        /// </summary>
        public CxThreadArgument(EventWaitHandle ewhForSetup)
        {
            ewhFinishedSetup = ewhForSetup;
        }
    }
}
