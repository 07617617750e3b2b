using System.Windows.Forms;
using LoadBankUI.Trending;
using Microsoft.Win32;
using Xunit;

namespace LoadBankUI.Tests
{
    public class WindowsTests
    {
        [Fact]
        public void UViewSitePathIsKeptInTheUsersRegistryKey()
        {
            // The key is U-View's: it must exist before the path can be set (Mono keeps the registry under HOME).
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\PrileVo.\SiteAnalyzer").Close();
            UView.SetSitePath("/sites/north");
            Assert.Equal("/sites/north", UView.GetSitePath());
            Assert.Equal("", UView.GetExePath());
        }

        [Fact]
        public void OutputWindowAppendsTraceLinesToItsTextBox()
        {
            using (var tb = new TextBox { Multiline = true })
            {
                var ow = new OutputWindow(tb, new WindowsFormsSynchronizationContext());
                ow.WriteLine("first");
                ow.Write("second");
                for (int i = 0; i < 20 && !tb.Text.Contains("second"); i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
                Assert.Matches(@"^\d\d:\d\d:\d\d: first\r?\nsecond\r?\n$", tb.Text);
            }
        }
    }
}
