using System.Runtime.InteropServices;

namespace Zalderix.Imaging
{
	/// <summary>
	/// Holds one capture result; every field starts at zero. Its fields are in the reply's order,
	/// as Marshal.PtrToStructure reads them.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal class CaptureData
	{
		#region Members
		public int ReturnCode = 0;		// Return code
		public int cbData = 0;			// How many bytes in binary buffer (below)
		public int FileType = 0;		// Capture file type
		public int Width = 0;			// Image width
		public int Height = 0;			// Image height
		#endregion

		public CaptureData() { }
	}
}
