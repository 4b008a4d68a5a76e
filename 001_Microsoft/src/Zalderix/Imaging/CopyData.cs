using System;
using System.Runtime.InteropServices;


namespace Zalderix.Imaging
{

// The first three fields are laid out as COPYDATASTRUCT, for pinning and for PtrToStructure.
[StructLayout(LayoutKind.Sequential)]
internal class CopyData : IDisposable
{
    public int  dwData;         // Any value the sender chooses.  Perhaps its main window handle?
    public int  cbData;         // The count of bytes in the message.
    public IntPtr lpData;       // The address of the message.

#region Methods.
	GCHandle _handle;
	public IntPtr Handle
	{
		get
		{
			if (!_handle.IsAllocated)
			{
				// Pins this object on first access so the returned address stays fixed until
				// Dispose frees the handle.
				_handle = GCHandle.Alloc(this, GCHandleType.Pinned);
			}
			return _handle.AddrOfPinnedObject();
		}
	}

	public void Dispose()
	{
		if (_handle.IsAllocated)
		{
			_handle.Free();
		}
	}
#endregion
}
}
