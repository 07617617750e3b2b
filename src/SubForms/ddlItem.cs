using System;

namespace LoadBankUI.SubForms
{
    /// <summary>
    /// This class is the item that is placed inside a ComboBox
    /// The DisplayValue is the string that is displayed in the ComboBox. 
    /// The Value is the associated item that was chosen.
    /// For example, we display Strings in the ComboBox but
    /// we want the software to use the Enum. The DisplayValue is the
    /// string, and the Value is the Enum
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ddlItem<T>
    {
        /// <summary>
        /// A ComboBox shows ToString() unless DisplayMember is set. This class does not override
        /// it, so bind with DisplayMember "DisplayValue" and ValueMember "Value".
        /// </summary>
        private string _DisplayValue;
        private T _Value;

        /// <summary>
        /// This is the string to be displayed in the ddl
        /// </summary>
        public string DisplayValue
        {
            get { return _DisplayValue; }
            set { _DisplayValue = value; }
        }

        /// <summary>
        /// This is the value associated with the string
        /// </summary>
        public T Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// Leaves DisplayValue null and Value at default(T) until they are set.
        /// </summary>
        public ddlItem() { }
        public ddlItem(string DV, T V)
        {
            DisplayValue = DV;
            Value = V;
        }
    }
}
