// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank.Extracted
{
public static class ByteManip
{
    public static string ByteArrayToChoppedString(byte[] data, int index, int length) { throw new NotImplementedException(); }
    public static uint[] ConvertFromNET(DateTime dt) { throw new NotImplementedException(); }
    public static DateTime ConvertToNET(uint seconds, uint nanoseconds = default) { throw new NotImplementedException(); }
    public static byte[] HEXStringToByteArray(string hex) { throw new NotImplementedException(); }
    public static byte[] StringToFixedSizeByteArray(string s, int size, bool b = default) { throw new NotImplementedException(); }
}
}
