/*
 * Checks that a branding resource file sets the program's flags and texts, and that a file that is
 * not there leaves the program's own texts; Program.myBranding is static, so it is saved and put
 * back in finally.
 */
using System;
using System.IO;
using System.Resources;
using Xunit;

namespace LoadBankUI.Tests
{
    public class BrandingTests
    {
        [Fact]
        public void OwnerResourceGivesTheBrandTexts()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "branding")).FullName;
            string file = Path.Combine(dir, "Owner.resource");
            // ResourceWriter writes the file when it is disposed, so the using block must end
            // before RxCustomerBrand reads it.
            using (var rw = new ResourceWriter(file))
            {
                rw.AddResource("TitleText", "Acme Load Control");
                rw.AddResource("AlternateSerialNumberText", "Unit#");
                rw.AddResource("AllowLBDModelsToBeShown", "True");
            }
            var saved = Program.myBranding;
            try
            {
                Program.myBranding = new RxCustomerBrand(file);
                Assert.True(Program.myBranding.AllowLBDModelsToBeShown);
                Assert.False(Program.myBranding.AllowedToUseOverrideLogo);
                // Text keys are not resource names: MainTitle comes from TitleText, and
                // SerialNumber from AlternateSerialNumberText.
                Assert.Equal("Acme Load Control", Program.GetBrandingText("MainTitle"));
                Assert.Equal("Unit#", Program.GetBrandingText("SerialNumber"));

                // Without the file the program's own texts stand.
                Program.myBranding = new RxCustomerBrand(Path.Combine(dir, "none.resource"));
                Assert.Equal("Loadbank Control System", Program.GetBrandingText("MainTitle"));
                Assert.Equal("Serial#", Program.GetBrandingText("SerialNumber"));
            }
            finally { Program.myBranding = saved; }
        }
    }
}
