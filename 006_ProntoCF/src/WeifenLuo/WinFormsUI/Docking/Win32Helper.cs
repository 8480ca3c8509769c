/*
 * Two Win32 helpers: one finds the managed control under a screen point, the other packs two ints
 * into one 32-bit value.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace WeifenLuo.WinFormsUI.Docking
{
    internal static class Win32Helper
    {
        public static Control ControlAtPoint(Point pt)
        {
            return Control.FromChildHandle(NativeMethods.WindowFromPoint(pt));
        }
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static uint MakeLong(int low, int high) {
            return (uint)((high << 16) + low);
        }
    }
}
