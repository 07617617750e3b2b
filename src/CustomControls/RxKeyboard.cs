using System;
using System.Windows.Forms;

namespace NorvoRo.CustomControls
{
    /// <summary>
    /// On-screen keyboard for the touch panel's text prompts: digits, letters (Shift changes
    /// their case), '-', '_', '.' and space.
    /// </summary>
    public class RxKeyboard : SmallNumericKeypad
    {
        public RxKeyboard() : base(new[] { "1 2 3 4 5 6 7 8 9 0", "Q W E R T Y U I O P", "A S D F G H J K L Bksp", "Z X C V B N M - _ .", "Shift Space Clr" })
        {
            AllowLetters = true;
            AllowDash = true;
            AllowDecimal = true;
            AllowSpace = true;
            AllowUnderbar = true;
        }

        protected override void Key_Click(object sender, EventArgs e)
        {
            // Only Shift is handled here; every other key, the letters included, goes to the
            // keypad's own handling.
            if (((Control)sender).Text != "Shift") { base.Key_Click(sender, e); return; }
            foreach (Control b in Controls)
            {
                // Only single-letter keys qualify, so "Bksp", "Shift", "Space" and "Clr" keep
                // their text.
                if (b.Text.Length == 1 && char.IsLetter(b.Text[0]))
                {
                    // Each press flips the case of every letter key, so what the keys show matches
                    // what they type.
                    b.Text = char.IsUpper(b.Text[0]) ? b.Text.ToLower() : b.Text.ToUpper();
                }
            }
        }
    }
}
