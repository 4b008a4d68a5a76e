using System.Text;
using Microsoft.Research.GaltaLix.Aura;

namespace OpenNETCF.Diagnostics
{
	/// <summary>
	/// Provides the name of the current platform.
	/// </summary>
	public class EnvironmentEx
	{
		public static string PlatformName
		{
			get
			{
				StringBuilder sb = new StringBuilder(200);
				// The platform type text is written into the 200-character buffer, and the
				// property returns whatever text the buffer holds.
				PlatformDetector.SystemParametersInfo(PlatformDetector.SPI_GETPLATFORMTYPE, (uint)200, sb, (uint)0);
				return sb.ToString();
			}
		}
	}
}
