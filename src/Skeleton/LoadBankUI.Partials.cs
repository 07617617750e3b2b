// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI.Http.REST;
namespace LoadBankUI
{
    public partial class dlgLoadBankConfig
    {
        void StandAloneSensorConfigSave() { throw new NotImplementedException(); }
    }
}
namespace NorvoRo.CustomControls
{
    public partial class ColorTabControl
    {
        public void AddTabHeaderColor(System.Windows.Forms.TabPage page, System.Drawing.Color? color) { throw new NotImplementedException(); }
    }
}
