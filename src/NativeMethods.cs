/*
 * Restores a form's window to normal size and position through the Win32 ShowWindow call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LoadBankUI
	{
	internal static class NativeMethods
		{
		private const uint SW_RESTORE = 0x00000009;

		[DllImport("user32.dll")]
		private static extern int ShowWindow(IntPtr hWnd, uint Msg);

		public static void RestoreForm(Form f)
			{
			// Reading Handle creates the form's window first if it does not exist yet.
			ShowWindow(f.Handle, SW_RESTORE);
			}
		}
	}
