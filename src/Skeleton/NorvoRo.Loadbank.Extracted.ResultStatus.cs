// SKELETON (temporary, compile-only, generated from gaps.md): the real type replaces it and this file is deleted
using System; using System.Collections.Generic; using System.Data; using System.Drawing; using System.IO; using System.Net; using System.Net.NetworkInformation; using System.Net.Sockets; using System.Resources; using System.Text; using System.Threading; using System.Windows.Forms;
using NorvoRo.Loadbank; using NorvoRo.Loadbank.Extracted; using LoadBankUI; using LoadBankUI.SubForms; using LoadBankUI.Dialogs;
namespace NorvoRo.Loadbank.Extracted
{
public enum ResultStatus
{
    ClientDoesNotExist = 0,
    ERROR_EXCEPTION = 1,
    ERROR_INSUFFICIENT_BLOCKSIZE = 2,
    ERROR_INVALID_RETURN = 3,
    InvalidOperation = 4,
    OK = 5,
    RELEASE_STALE_CONNECTION__SUCCESS = 6,
    SUCCESS = 7,
    SUCCESSFUL = 8,
    UnitDeleted = 9,
    Unknown_Error = 10,
}
}
