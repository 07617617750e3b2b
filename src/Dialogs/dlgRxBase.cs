using System;
using System.Windows.Forms;

namespace LoadBankUI.Dialogs
{
    /// <summary>
    /// Base form of the program's dialogs: helpers that tie enum dropdowns and text boxes to
    /// values.
    /// </summary>
    public class dlgRxBase : Form
    {
        /// <summary>
        /// Fills a dropdown with one ddlItem per member of the enum, in value order; the member
        /// name is shown and the enum value is kept.
        /// </summary>
        protected void FillDDL(ComboBox ddl, Type enumType)
        {
            ddl.Items.Clear();
            ddl.DisplayMember = "DisplayValue";
            foreach (Enum e in Enum.GetValues(enumType))
            {
                ddl.Items.Add(new ddlItem<Enum>(e.ToString(), e));
            }
        }

        /// <summary>
        /// The value of the selected item, or badValue when nothing (or an item of another type)
        /// is selected.
        /// </summary>
        protected T GetVal<T>(ComboBox ddl, T badValue)
        {
            return (ddl.SelectedItem as ddlItem<Enum>)?.Value is T v ? v : badValue;
        }

        /// <summary>
        /// Selects the item holding value. A value no item holds leaves no selection, or the first
        /// item when SelectFirstIfMissing is set.
        /// </summary>
        protected void SetVal<T>(ComboBox ddl, T value, bool SelectFirstIfMissing = false)
        {
            int idx = -1;
            for (int i = 0; i < ddl.Items.Count; i++)
            {
                if ((ddl.Items[i] as ddlItem<Enum>)?.Value is T v && v.Equals(value)) { idx = i; break; }
            }
            if (idx < 0 && SelectFirstIfMissing && ddl.Items.Count > 0) { idx = 0; }
            ddl.SelectedIndex = idx;
        }

        /// <summary>
        /// Updates a control's text, on the control's own thread when called from another.
        /// </summary>
        protected void SetTextThreadSafe(Control c, string text)
        {
            if (c.InvokeRequired) { c.BeginInvoke((Action)(() => c.Text = text)); }
            else { c.Text = text; }
        }
    }
}
