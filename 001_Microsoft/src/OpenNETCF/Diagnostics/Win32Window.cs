/*
 * Declares coredll.dll imports for finding a window and sending it messages.
 */
using System;
using System.Runtime.InteropServices;

namespace OpenNETCF.Diagnostics
{
	public class Win32Window
	{
		[DllImport("coredll.dll")]
		public static extern int SendMessage(IntPtr hWnd,uint Msg,int wParam,IntPtr lParam);

		/// <summary>
		/// SetLastError lets a caller read FindWindow's failure code through
		/// Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("coredll.dll", EntryPoint="FindWindowW", SetLastError=true)]
		public static extern IntPtr FindWindow(string lpClassName,string lpWindowName);
	}
}
