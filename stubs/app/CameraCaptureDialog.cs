// Stand-in for Microsoft.WindowsMobile.Forms.CameraCaptureDialog, the device's camera: the user
// chooses the picture the camera sees, and it is written as a new photo file, as a capture is.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.Forms
{
	public class CameraCaptureDialog
	{
		public Form Owner;
		public string Title = string.Empty;
		public Size Resolution;
		private string m_fileName = string.Empty;

		public string FileName
		{
			get { return m_fileName; }
		}

		public DialogResult ShowDialog()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Title = Title;
			dlg.Filter = "Pictures (*.jpg;*.jpeg;*.png;*.bmp;*.gif)|*.jpg;*.jpeg;*.png;*.bmp;*.gif";
			if (dlg.ShowDialog(Owner) != DialogResult.OK)
				return DialogResult.Cancel;
			m_fileName = Path.Combine(Path.GetTempPath(), DateTime.Now.ToString("'IMG_'yyyyMMdd_HHmmssfff") + Path.GetExtension(dlg.FileName));
			File.Copy(dlg.FileName, m_fileName);
			return DialogResult.OK;
		}
	}
}
