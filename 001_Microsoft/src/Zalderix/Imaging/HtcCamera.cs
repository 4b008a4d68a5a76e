/*
 * Drives an external camera wizard process over WM_COPYDATA. HtcCamera keeps a 548-byte unmanaged
 * CameraConfiguration block whose fields sit at fixed offsets. Capture reads the wizard's path
 * from the registry, finds or starts the window of class "IACW_AGENT", writes the folder, capture
 * type and orientation into the block, and sends it tagged 47000. The wizard answers the hidden
 * CallbackWnd with a message tagged 48000. WndProc decodes that reply and raises CaptureCompleted
 * with a file path or raw bytes, depending on CaptureType. HtcCamera and CallbackWnd share _data,
 * _camera and _captureType.
 */
using System;
using OpenNETCF.Diagnostics;
using System.Runtime.InteropServices;
using OpenNETCF.Win32;
using System.Threading;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.IO;
using OpenNETCF.Runtime.InteropServices;
using System.Text;

namespace Zalderix.Imaging
{
    public class HtcCamera
    {		
		private const Int32 WM_COPYDATA = 0x004A;
		private CameraEventHandler _CaptureCompleted;
		internal CaptureType _captureType;
		internal Orientation _orientation;

		/// <summary>
		/// The add and remove accessors are synchronized, so subscriptions from several threads do
		/// not race on the delegate field; CallbackWnd.WndProc invokes it.
		/// </summary>
		public event CameraEventHandler CaptureCompleted
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { _CaptureCompleted += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { _CaptureCompleted -= value; }
		}

		/// <summary>
		/// Either returns true with path set from the Path value, or lets the exception from a
		/// missing key or value propagate after the key is closed.
		/// </summary>
		public static bool GetCameraPath(ref String path)
		{
			bool ret = false;
			RegistryKey key = Registry.LocalMachine.OpenSubKey ("SOFTWARE\\IA Style\\IPC\\Camera");
			
			try
			{
				path = key.GetValue("Path").ToString();
				ret = true;
			}
			finally
			{
				if(key != null)
                    key.Close();
			}

			return ret;
		}
    	
		public static bool IsCameraInstalled(string path)
		{
			if(path == "" || path == String.Empty)
				throw new ArgumentException("szPath cannot be an empty string");

			return File.Exists(path);
		}

        /// <summary>
        /// Setting the mode also resets FileType: Video gives AVI and Image gives JPEG, and any
        /// other value leaves it unchanged. Set FileType after CaptureMode to override this.
        /// </summary>
        public CaptureMode CaptureMode
		{
			get
			{
				return _camConfig.CaptureMode;
			}
			set
			{
				_camConfig.CaptureMode = value;
				switch(value)
				{
					case CaptureMode.Video:
						_camConfig.FileType = FileType.AVI;
						break;
					case CaptureMode.Image:
						_camConfig.FileType = FileType.JPEG;
						break;
				}
			}
		}

		public FileType FileType
		{
			get
			{
				return _camConfig.FileType;
			}
			set
			{
				_camConfig.FileType = value;
			}
		}

		public Resolution Resolution
		{
			get
			{
				return _camConfig.Resolution;
			}
			set
			{
				_camConfig.Resolution = value;
			}
		}

		/// <summary>
		/// Kept only in a field here; Capture copies it into the configuration block.
		/// </summary>
		public CaptureType CaptureType
		{
			get
			{
				return _captureType;
			}
			set
			{
				_captureType = value;
			}
		}

		public Orientation Orientation
		{
			get
			{
				return _orientation;
			}
			set
			{
				_orientation = value;
			}
		}

		private CameraConfiguration _camConfig = null;
		private CallbackWnd cbWnd = null;
		internal CopyData _data = null;
		internal Process _camera = null;

		/// <summary>
		/// The callback window is created first because its handle goes into offset 0 of the block,
		/// which tells the wizard where to reply.
		/// </summary>
		public HtcCamera()
		{
			cbWnd = new CallbackWnd(this);
			_camConfig = new CameraConfiguration(cbWnd.Hwnd);
		}

		public void Capture(String saveFolder )
		{
			Capture(saveFolder, CaptureType.File);
		}

		/// <summary>
		/// Returns without sending if the executable is missing or no wizard window is found. The
		/// 260-character limit matches the 520-byte folder field at two bytes per character.
		/// </summary>
		public void Capture(String saveFolder, CaptureType captureType)
		{
			string path = string.Empty;
			if(GetCameraPath(ref path) && IsCameraInstalled(path))
			{
				if(saveFolder.Length > 260) 
					throw new ArgumentOutOfRangeException("The max length of saveFolder is 260 characters");

				IntPtr hWnd = GetCameraWizardWnd(path);
				if(hWnd != IntPtr.Zero)
				{
					_camConfig.SaveFolder = saveFolder;
					_camConfig.CaptureType = _captureType = captureType;
					_camConfig.Orientation = _orientation;
					// The wizard has its copy once SendMessage returns, so an earlier request is unpinned.
					if(_data != null)
						_data.Dispose();
					_data = new CopyData();
					// 47000 tags a request; WndProc handles replies tagged 48000.
					_data.dwData = 47000; // Send Camera Info
					_data.cbData = 548; // (529 + 3) / 4) * 4) = 536 + 12 = 548
					// lpData points at the live configuration block. Its seven 4-byte fields take
					// offsets 0 through 27 and the folder takes the 520 bytes from 28, so 28 + 520
					// = 548.
					_data.lpData = _camConfig.ToPointer();
					// The capture result does not come back here; it arrives later as a separate
					// WM_COPYDATA sent to cbWnd.
					Win32Window.SendMessage(hWnd, WM_COPYDATA, 0, _data.Handle);
				}
			}
		}

		/// <summary>
		/// If the window is absent, starts the wizard and polls up to 50 times at 50 ms intervals,
		/// about 2.5 s in all. If the window already existed, attempts stays 0.
		/// </summary>
		private IntPtr GetCameraWizardWnd(string path)
		{
			int attempts =0;
			IntPtr hWnd = Win32Window.FindWindow("IACW_AGENT", null);
			if(hWnd == IntPtr.Zero)
			{
				// No Camera, try to invoke Camera Wizard
				_camera = Process.Start(path);
				hWnd = Win32Window.FindWindow("IACW_AGENT", null);
				for(; hWnd == IntPtr.Zero && attempts < 50; hWnd = Win32Window.FindWindow("IACW_AGENT", null), attempts++)
				{
					// wait until the agent showed up in orders to send messages back
					Thread.Sleep(50);
				}
			}

			// Hitting the limit counts as failure: the user is told, and zero makes Capture skip
			// sending.
			if(attempts == 50)
			{
				MessageBox.Show("Failed to invoke the Camera Wizard, please try again or " +
					"make sure IA Camera Wizard is already installed properly.", "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

				hWnd = IntPtr.Zero;
			}

			return hWnd;
		}

		internal class CallbackWnd : MessageWindow
		{
			private HtcCamera _parent = null;
			public CallbackWnd(HtcCamera parent)
			{
				_parent = parent;
			}

			protected override void WndProc(ref Message m)
			{
				const Int32 WM_COPYDATA = 0x004A;
				switch(m.Msg)
				{
					case WM_COPYDATA:
						string path = string.Empty;
						// lParam points to the copy-data header, and its lpData begins with the
						// CaptureData fields.
						CopyData data = (CopyData) Marshal.PtrToStructure(m.LParam, typeof(CopyData));
						CaptureData cd =  (CaptureData) Marshal.PtrToStructure(data.lpData, typeof(CaptureData));

						if(data.dwData == 48000) // Captured Info
						{
							if(cd.ReturnCode == 0) // Image is captured successfully
							{
								if(_parent.CaptureType == CaptureType.File)
								{
									// The path starts 10 characters in, which is 20 bytes when
									// characters are 2 bytes. For example, cbData 540 gives (540 -
									// 20) / 2 = 260 characters, and trailing nulls are trimmed.
									int skipBytes = 10 * Marshal.SystemDefaultCharSize;
									path = Marshal.PtrToStringUni(new IntPtr(data.lpData.ToInt32()
										+ skipBytes), (data.cbData - skipBytes) / Marshal.SystemDefaultCharSize ).Trim('\0');
									if(_parent._CaptureCompleted != null)
									{
										CameraEventArgs e = new CameraEventArgs(path, cd.Width, cd.Height);
										_parent._CaptureCompleted(this, e);
									}
								}
								else if(_parent.CaptureType == CaptureType.Data)
								{
									byte[] data_buffer = new byte[cd.cbData];
									// The raw bytes start five 4-byte fields past lpData, and
									// their count comes from cd.cbData, not from the outer cbData.
									Marshal.Copy(new IntPtr(data.lpData.ToInt32()+5*4), data_buffer, 0, cd.cbData);
									if(_parent._CaptureCompleted != null)
									{
										CameraEventArgs e = new CameraEventArgs(data_buffer, cd.Width, cd.Height);
										_parent._CaptureCompleted(this, e);
									}
								}
							}
							else if(cd.ReturnCode == 1) // User pressed Back or Cancel button
							{
								MessageBox.Show("Capture cancelled by user.", "Information",
									MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
							}
							else // Error captured image failed
							{
								MessageBox.Show("Please check the options you have configured for the camera.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
							}
						}
                       
						// This cleanup runs for every WM_COPYDATA, whatever its tag or return
						// code.
						if(_parent._data != null)
							_parent._data.Dispose();

						// On the SmartPhone platform the started wizard is killed before its
						// object is disposed; elsewhere it is only disposed.
						if(EnvironmentEx.PlatformName == "SmartPhone")
						{
							if(_parent._camera != null)
							{
								_parent._camera.Kill();
								_parent._camera.Dispose();
							}
						}
						else
						{
							if(_parent._camera != null)
							{
								_parent._camera.Dispose();
							}
						}

						break;
					default:
						base.WndProc (ref m);
						break;
				}
			}
		}
    }

    /// <summary>
    /// Owns a 548-byte unmanaged block. Every property reads or writes that memory directly at a
    /// fixed offset, with no managed copy kept.
    /// </summary>
    internal sealed class CameraConfiguration : IDisposable
    {
		internal IntPtr _ptr = IntPtr.Zero;
		internal CameraConfiguration()
		{
			_ptr = MarshalEx.AllocHGlobal(548);
		}

		/// <summary>
		/// Writes the defaults straight into the block; the callback handle goes at offset 0.
		/// </summary>
		public CameraConfiguration(IntPtr hCallbackWnd) : this()
		{
            hWndCallback = hCallbackWnd;
            CaptureMode = CaptureMode.Image;
			FileType = FileType.JPEG;
			Orientation = Orientation.Landscape;
			Resolution = Resolution.VGA;
			VideoSize = 0;
			SaveFolder = String.Empty;
			CaptureType = CaptureType.File;
		}

		/// <summary>
		/// The next field starts at offset 4, so the handle occupies 4 bytes.
		/// </summary>
		public IntPtr hWndCallback
		{
			get{return MarshalEx.ReadIntPtr(_ptr, 0);}
			set{MarshalEx.WriteIntPtr(_ptr,0,value);}
		}

		public CaptureMode CaptureMode
		{
			get{return (CaptureMode) MarshalEx.ReadInt32(_ptr, 4);}
			set{MarshalEx.WriteInt32(_ptr, 4, Convert.ToInt32(value));}
		}

		public FileType FileType
		{
			get{return (FileType) MarshalEx.ReadInt32(_ptr, 8);}
            set { MarshalEx.WriteInt32(_ptr, 8, Convert.ToInt32(value)); }
		}

		internal Orientation Orientation
		{
			get{return (Orientation) MarshalEx.ReadInt32(_ptr, 12);}
             set { MarshalEx.WriteInt32(_ptr, 12, Convert.ToInt32(value)); }
		}

		public Resolution Resolution
		{
			get{return (Resolution) MarshalEx.ReadInt32(_ptr, 16);}
            set { MarshalEx.WriteInt32(_ptr, 16, Convert.ToInt32(value)); }
		}

		public int VideoSize
		{
			get{return MarshalEx.ReadInt32(_ptr, 20);}
			set{MarshalEx.WriteInt32(_ptr, 20, value);}
		}

		public CaptureType CaptureType
		{
			get{return (CaptureType) MarshalEx.ReadInt32(_ptr, 24);}
            set { MarshalEx.WriteInt32(_ptr, 24, Convert.ToInt32(value)); }
		}

		public string SaveFolder
		{
			get{
				// 520 bytes hold 260 UTF-16 characters; the padding nulls are trimmed off.
				byte[] charBuffer = MarshalEx.ReadByteArray(_ptr, 28, 520);
				string trim = Encoding.Unicode.GetString(charBuffer, 0, charBuffer.Length);
				return trim.Trim('\0');
			}
			set{
				// The whole field is written, so nothing of a longer earlier folder stays after the new one.
				byte[] charBuffer = new byte[520];
				// A value longer than 260 characters does not fit the buffer, and
				// Encoding.GetBytes throws.
				Encoding.Unicode.GetBytes(value, 0, value.Length, charBuffer, 0);
				MarshalEx.WriteByteArray(_ptr, 28, charBuffer);
			}
		}

        public IntPtr ToPointer()
        {
            return _ptr;
        }

		/// <summary>
		/// Zeroing the pointer after freeing it makes a second call do nothing.
		/// </summary>
		public void Dispose()
		{
			if(_ptr != IntPtr.Zero)
			{
				MarshalEx.FreeHGlobal(_ptr);
				_ptr = IntPtr.Zero;
			}
		}

    }

	/// <summary>
	/// Carries either a path (file capture) or a byte array (data capture), plus the dimensions.
	/// The unused member stays an empty string or null.
	/// </summary>
	public class CameraEventArgs : EventArgs
	{
		private string m_path = string.Empty;
		private byte[] m_data = null;
		private int m_width = 0;
		private int m_height = 0;

		public CameraEventArgs(string path)
		{
			m_path = path;
		}

		public CameraEventArgs(string path, int width, int height)
		{
			m_path = path;
			m_width = width;
			m_height = height;
		}

		public CameraEventArgs(byte[] data)
		{
			m_data = data;
		}

		public CameraEventArgs(byte[] data, int width, int height)
		{
			m_data = data;
			m_width = width;
			m_height = height;
		}

		public string Path {
			get{ return m_path;}
		}

		public int Width
		{
			get {return m_width;}
		}

		public int Height
		{
			get {return m_height;}
		}
		public byte[] Data {
			get{ return m_data;}
		}
	}

}
