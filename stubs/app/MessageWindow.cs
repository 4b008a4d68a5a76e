// Stand-in for Microsoft.WindowsCE.Forms.MessageWindow of the .NET Compact Framework: a hidden
// window that receives window messages, here a NativeWindow.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	public class MessageWindow : NativeWindow
	{
		public MessageWindow()
		{
			CreateParams cp = new CreateParams();
			cp.Caption = string.Empty;
			CreateHandle(cp);
		}

		public IntPtr Hwnd
		{
			get { return Handle; }
		}
	}
}
