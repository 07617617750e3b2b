using System.Drawing;
using System.Windows.Forms;
using Rectangle = System.Drawing.Rectangle;
using Region = System.Drawing.Region;
using NorvoRo.Loadbank;
using System.Runtime.CompilerServices;

namespace LoadBankUI
{
    /// <summary>
    /// Used to create items on DropDownLists on a Form. On the Form DisplayValue is Drawn. The Value associated with that is what matters after an item is selected.
    /// </summary>
    public class ddlItem<T>
    {
        //Generic Links.
        private T _Value;
        /// <summary>
        /// Value is what callers act on after a selection. DisplayValue is only the drawn text.
        /// </summary>
        public T Value { get { return _Value; }   set  {   _Value = value;   }    }

        //Drawn
        private string _DisplayValue;
        public string DisplayValue  {  get  {  return _DisplayValue;}  set  {_DisplayValue = value;}   }

        /// <summary>
        /// Base Constructor
        /// </summary>
        public ddlItem()
        {
            //Leave null
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="DV">the value that is actually drawn on the form.</param>
        /// <param name="V">the value associated with that DisplayValue</param>
        public ddlItem(string DV, T V)
        {
            this.DisplayValue = DV;
            this.Value = V;
        }
    }
}
