using System;

namespace LoadBankUI
{
    /// <summary>
    /// The window that shows the start-up splash text and holds the ESTOP button (the main
    /// window); Program reaches it through this.
    /// </summary>
    public interface iSplashESTOP
    {
        event EventHandler ESTOPClicked;
        void SetSplash(string message);
    }
}
