using System.ComponentModel;
using System.Drawing;

namespace PelviTra.Properties
{
    /// <summary>
    /// The button images and the browser icon: blank placeholders, as the art is not part of the
    /// project. The icon is the blank one Options.resx holds.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap hand_16 { get { return new Bitmap(16, 16); } }
        internal static Bitmap close_b_16 { get { return new Bitmap(16, 16); } }
        internal static Bitmap add_16 { get { return new Bitmap(16, 16); } }
        internal static Bitmap test_16 { get { return new Bitmap(16, 16); } }

        internal static Icon hand_16_icon
        {
            get { return (Icon)new ComponentResourceManager(typeof(Options)).GetObject("$this.Icon"); }
        }
    }
}
