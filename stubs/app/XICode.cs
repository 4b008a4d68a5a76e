// Stand-in for the MSRA.XICode barcode reader: it hands the decoding on to ZXing.Net.
using System;
using System.Drawing;
using ZXing;

namespace MSRA
{
	namespace Barcode
	{
		public enum CodeType
		{
			Any
		}
	}

	public class XICode
	{
		private BarcodeReader m_reader = new BarcodeReader();

		/// <summary>
		/// Any reads every format ZXing.Net knows.
		/// </summary>
		public void SetCodeType(Barcode.CodeType type)
		{
			m_reader.Options.TryHarder = true;
			m_reader.Options.PossibleFormats = null;
		}

		/// <summary>
		/// Returns 0 with the text, or with an empty text when the picture holds no barcode;
		/// -3 when out of memory.
		/// </summary>
		public int ReadFromFile(string file, out string text)
		{
			text = string.Empty;
			try
			{
				using (Bitmap bmp = new Bitmap(file))
				{
					Result result = m_reader.Decode(bmp);
					if (result != null)
						text = result.Text;
				}
			}
			catch (OutOfMemoryException)
			{
				return -3;
			}
			return 0;
		}
	}
}
