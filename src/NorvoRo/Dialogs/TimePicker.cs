namespace NorvoRo.Dialogs
{
    /// <summary>
    /// The time picker UITheme.TimePicker hands out: the program's dlgTimePicker.
    /// </summary>
    public class TimePicker : LoadBankUI.Dialogs.dlgTimePicker
    {
    }
}
