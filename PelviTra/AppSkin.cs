using System;
using DevExpress.LookAndFeel;

namespace PelviTra
{
    /// <summary>
    /// One look the application can take: a style, and a skin name when the style is Skin. Sorted
    /// and shown by name.
    /// </summary>
    public class AppSkin : IComparable<AppSkin>
    {
        public LookAndFeelStyle Style { get; private set; }
        public string SkinName { get; private set; }

        public AppSkin(LookAndFeelStyle pStyle, string pSkinName)
        {
            Style = pStyle;
            SkinName = pSkinName;
        }

        /// <summary>
        /// Makes this the application's active look.
        /// </summary>
        public void SetDefault()
        {
            UserLookAndFeel.Default.Style = Style;
            UserLookAndFeel.Default.SkinName = SkinName;
        }

        public AppSkin Clone()
        {
            return new AppSkin(Style, SkinName);
        }

        public int CompareTo(AppSkin other)
        {
            return string.Compare(SkinName, other.SkinName, StringComparison.CurrentCulture);
        }

        public override string ToString()
        {
            return SkinName;
        }
    }
}
