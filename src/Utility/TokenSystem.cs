/*
 * Hands out one shared cancellation token until CancelTokens cancels it; the next GetCancelToken
 * then creates a new source, so tokens issued afterwards start uncancelled.
 */
namespace LoadBankUI.Utility
{
    public class TokenSystem
    {
        private System.Threading.CancellationTokenSource tokenSource = null;

        public void CancelTokens()
        {
            if (tokenSource == null)
                return;
            tokenSource.Cancel();
            tokenSource = null;
        }
        public System.Threading.CancellationToken GetCancelToken()
        {
            if (tokenSource == null)
                tokenSource = new System.Threading.CancellationTokenSource();
            return tokenSource.Token;
        }
    }
}
