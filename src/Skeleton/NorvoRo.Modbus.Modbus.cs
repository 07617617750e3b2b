// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Modbus
{
public abstract class Modbus
{
    public static byte[] SingleToBytes(float val, Variation order = default) { throw new NotImplementedException(); }
    public static float ToSingle(byte[] data, int idx = default, Variation order = default) { throw new NotImplementedException(); }
    public static uint ToU32(byte[] data, int idx = default, Variation order = default) { throw new NotImplementedException(); }
    public static ushort ToUI16(byte[] data, int idx = default) { throw new NotImplementedException(); }
    public static byte[] U16ToBytes(ushort val) { throw new NotImplementedException(); }
    public static byte[] U32ToBytes(uint val, Variation order = default) { throw new NotImplementedException(); }
}
}
