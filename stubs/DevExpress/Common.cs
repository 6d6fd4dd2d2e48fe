// Stand-in for DevExpress (not served): the shared types, look-and-feel, skins and the scheduler's
// time scale, with only the members PelviTra and DraneRa call.
using System;
using System.Collections.Generic;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public enum FormatType { None, Numeric, DateTime, Custom }

    /// <summary>
    /// How a grid column shows its values: FormatString as in string.Format, through Format when set.
    /// </summary>
    public class FormatInfo
    {
        public FormatType FormatType = FormatType.None;
        public string FormatString = "";
        public IFormatProvider Format = null;

        public string GetDisplayText(object pValue)
        {
            return string.Format(Format, "{0:" + FormatString + "}", pValue);
        }
    }

    public struct PointFloat
    {
        public float X;
        public float Y;

        public PointFloat(float pX, float pY)
        {
            X = pX;
            Y = pY;
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

    /// <summary>
    /// The application's active look: a style, and the skin's name when the style is Skin.
    /// </summary>
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        public LookAndFeelStyle Style = LookAndFeelStyle.Flat;
        public string SkinName = "Flat";

        public UserLookAndFeel ActiveLookAndFeel
        {
            get { return this; }
        }
    }
}

namespace DevExpress.Skins
{
    public class SkinContainer
    {
        public string SkinName { get; private set; }

        public SkinContainer(string pSkinName)
        {
            SkinName = pSkinName;
        }
    }

    /// <summary>
    /// The skins this stand-in knows: plain names, drawn with the system colours.
    /// </summary>
    public class SkinManager
    {
        public static SkinManager Default { get; } = new SkinManager();

        public List<SkinContainer> Skins { get; } = new List<SkinContainer> { new SkinContainer("Blue"), new SkinContainer("Black") };
    }
}

namespace DevExpress.XtraScheduler
{
    /// <summary>
    /// One scale of the scheduler's time ruler: how a date is floored to the scale, the next date
    /// on it, and the caption of an interval.
    /// </summary>
    public abstract class TimeScale
    {
        public bool Visible { get; set; } = true;

        protected abstract TimeSpan SortingWeight { get; }
        protected abstract string DefaultDisplayFormat { get; }
        public abstract DateTime Floor(DateTime date);
        public abstract DateTime GetNextDate(DateTime date);
        protected abstract bool HasNextDate(DateTime date);
        public abstract string FormatCaption(DateTime start, DateTime end);
    }
}
