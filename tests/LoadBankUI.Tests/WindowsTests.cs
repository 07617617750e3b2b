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
    }
}
