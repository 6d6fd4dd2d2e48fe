// Stand-in for DevExpress XtraReports (not served): a plain renderer. A report holds bands, a band
// holds its controls, and Print raises each band's BeforePrint in page order and writes the text
// of its visible controls, one line each, in their place: top to bottom, then left to right.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraPrinting
{
    public enum TextAlignment { TopCenter, MiddleLeft, MiddleRight }

    public struct PaddingInfo
    {
        public int Left, Right, Top, Bottom;
        public float Dpi;

        public PaddingInfo(int pLeft, int pRight, int pTop, int pBottom, float pDpi)
        {
            Left = pLeft;
            Right = pRight;
            Top = pTop;
            Bottom = pBottom;
            Dpi = pDpi;
        }
    }
}

namespace DevExpress.XtraReports.UI
{
    public enum VerticalAnchorStyles { None, Top, Bottom, Both }

    public class StylePriority
    {
        public bool UseFont, UseTextAlignment;
    }

    public class XRControl
    {
        public string Name;
        public string Text = "";
        public bool Visible = true;
        public bool CanGrow = true;
        public Font Font;
        public PointFloat LocationFloat;
        public SizeF SizeF;
        public PaddingInfo Padding;
        public TextAlignment TextAlignment;
        public VerticalAnchorStyles AnchorVertical;
        public StylePriority StylePriority { get; } = new StylePriority();
    }

    public class XRLabel : XRControl
    {
    }

    public class XRPageInfo : XRControl
    {
    }

    public class XRLine : XRControl
    {
    }

    public class XRControlCollection : List<XRControl>
    {
    }

    public class Band : XRControl
    {
        public float HeightF;
        public XRControlCollection Controls { get; } = new XRControlCollection();
        public event PrintEventHandler BeforePrint;

        /// <summary>
        /// Where the band stands on a page, top first.
        /// </summary>
        internal virtual int PageOrder
        {
            get { return 2; }
        }

        internal void Print(TextWriter pOutput)
        {
            // Cancel on the event arguments is never read, so a handler cannot stop the band here,
            // unlike XtraReports, where cancelling BeforePrint keeps it from printing.
            BeforePrint?.Invoke(this, new PrintEventArgs());
            // The band's own Visible is not checked, so a hidden band still writes its controls
            // here, unlike XtraReports, which leaves hidden bands out.
            foreach (XRControl control in Controls.OrderBy(c => c.LocationFloat.Y).ThenBy(c => c.LocationFloat.X))
            {
                if (control.Visible && !string.IsNullOrEmpty(control.Text))
                {
                    pOutput.WriteLine(control.Text);
                }
            }
        }
    }

    public class TopMarginBand : Band
    {
        internal override int PageOrder { get { return 0; } }
    }

    public class ReportHeaderBand : Band
    {
        internal override int PageOrder { get { return 1; } }
    }

    public class DetailBand : Band
    {
    }

    public class PageFooterBand : Band
    {
        internal override int PageOrder { get { return 3; } }
    }

    public class BottomMarginBand : Band
    {
        internal override int PageOrder { get { return 4; } }
    }

    public class BandCollection : List<Band>
    {
    }

    public class XtraReport : Component, ISupportInitialize
    {
        public BandCollection Bands { get; } = new BandCollection();
        public Font Font;
        public Margins Margins;
        public bool ShowPreviewMarginLines;
        public string Version;

        public void Print(TextWriter pOutput)
        {
            List<Band> bands = new List<Band>(Bands);
            bands.Sort((a, b) => a.PageOrder.CompareTo(b.PageOrder));
            foreach (Band band in bands)
            {
                band.Print(pOutput);
            }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
