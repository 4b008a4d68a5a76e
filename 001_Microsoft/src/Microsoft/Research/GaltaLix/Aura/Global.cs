/*
 * Detects a change in the primary screen's width against a caller-held value, updating that value
 * so later calls compare with the new width.
 */
using System.Windows.Forms;

namespace Microsoft.Research.GaltaLix.Aura
{
    public partial class Global
    {
        private Global() { }

        public static bool HasScreenSizeChanged(ref int screenWidthAtLastResize)
        {
            bool screenChanged = (screenWidthAtLastResize != Screen.PrimaryScreen.Bounds.Width);
            if (screenChanged)
            {
                screenWidthAtLastResize = Screen.PrimaryScreen.Bounds.Width;
            }
            return screenChanged;
        }
    }
}
