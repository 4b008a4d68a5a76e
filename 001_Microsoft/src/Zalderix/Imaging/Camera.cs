using System.IO;
using System.Windows.Forms;

namespace Zalderix.Imaging
{
	/// <summary>
	/// Specifies whether to capture image data to a file or to a buffer.
	/// </summary>
	public enum CaptureType
	{
		/// <summary>
		/// Capture image data to a file.
		/// </summary>
		File = 0,
		/// <summary>
		/// Capture image data to a buffer.
		/// </summary>
		Data = 1
	}

	/// <summary>
	/// Specifies the type of file the captured image will be saved as.
	/// </summary>
	public enum FileType
	{
		JPEG = 2,
		AVI = 8
	}

	/// <summary>
	/// Specifies the allowable resolutions for the captured image.
	/// </summary>
	public enum Resolution
	{
		/// <summary>
		/// Each resolution is a distinct power of two, so every value has its own bit.
		/// </summary>
		QQCIF = 1,
		_128x96 = 2,
		QQVGA = 4,
		QCIF = 8,
		QVGA = 16,
		CIF = 32,
		VGA = 64
	}

	/// <summary>
	/// Allows the user to specify whether to capture still images or
	/// to capture a video.
	/// </summary>
	public enum CaptureMode
	{
		/// <summary>
		/// Capture a still image.
		/// </summary>
		Image = 0,
		/// <summary>
		/// Capture a video.
		/// </summary>
		Video = 1
	}

	/// <summary>
	/// Specifies the orientation of the captured image.
	/// </summary>
	public enum Orientation
	{
		/// <summary>
		/// The captured image will be landscape.
		/// </summary>
		Landscape = 0,
		/// <summary>
		/// The captured image will be portrait.
		/// </summary>
		Portrait = 1
	}

  public enum RequestType
  {

    /// <summary>
    /// Request codes are in the 47000 range.
    /// </summary>
    CaptureToFile = 47000,

    ImageData = 47001

  }

  public enum ReturnType
  {

    /// <summary>
    /// Each return code is its matching request code plus 1000. For example, CaptureToFile is 47000
    /// as a request and 48000 as a return.
    /// </summary>
    CaptureToFile = 48000,

    ImageData = 48001

  }

	/// <summary>
	/// Camera event handler. Arguments
	/// passed contain extra information.
	/// </summary>
	public delegate void CameraEventHandler(object sender, CameraEventArgs e);
}
