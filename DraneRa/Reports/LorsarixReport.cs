/*
 * Defines a base report layout: a report header holding a report name, start and end date labels
 * and a rule line, plus a page footer holding a printed-by caption and page info. The constructor
 * builds every control through InitializeComponent and then replaces the designer's footer text
 * with the running assembly's version and the current time. Before the header prints, the four
 * date controls are hidden unless both dStart and dEnd have been changed from their defaults. When
 * both have been changed, each date is written out as a short date.
 */
namespace DraneRa.Reports
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Reflection;
	using System.Drawing.Printing;

	using DevExpress.XtraPrinting;
	using DevExpress.XtraReports.UI;

	/// <summary>
	/// The basic Lorsarix report class.
	/// </summary>
	public class LorsarixReport : DevExpress.XtraReports.UI.XtraReport
	{
		#region Globals

		/// <summary>
		/// The controls and bands are protected, so subclasses can reach them, for example to set
		/// xrReportName.Text, which the designer leaves as the placeholder "xrReportName".
		/// </summary>
		protected DevExpress.XtraReports.UI.DetailBand Detail;
		protected DevExpress.XtraReports.UI.TopMarginBand TopMargin;
		protected DevExpress.XtraReports.UI.BottomMarginBand BottomMargin;
		protected DevExpress.XtraReports.UI.XRLabel xrPrinted;
		protected DevExpress.XtraReports.UI.XRPageInfo xrPageInfo1;
		protected DevExpress.XtraReports.UI.PageFooterBand PageFooter;
		protected DevExpress.XtraReports.UI.XRLabel xrReportName;
		protected DevExpress.XtraReports.UI.ReportHeaderBand ReportHeader;
		protected DevExpress.XtraReports.UI.XRLine xrLine1;
		protected DevExpress.XtraReports.UI.XRLabel xrEndValue;
		protected DevExpress.XtraReports.UI.XRLabel xrStartValue;
		protected DevExpress.XtraReports.UI.XRLabel xrEndLabel;
		protected DevExpress.XtraReports.UI.XRLabel xrStartLabel;

		/// <summary>
		/// These defaults act as "not set" markers, so a caller must set both fields before
		/// printing for the date range to appear.
		/// </summary>
		public DateTime dStart = DateTime.MinValue;
		public DateTime dEnd = DateTime.MaxValue;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion

		/// <summary>
		/// Initializes a new instance of the LorsarixReport class.
		/// </summary>
		public LorsarixReport()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// add version nubmer to report
			xrPrinted.Text = String.Format("Printed from Lorsarix Network Monitor {0} at {1}", Assembly.GetExecutingAssembly().GetName().Version.ToString(), DateTime.Now.ToString("g"));

		}

		/// <summary>
		/// Assigns the start and end times if they're specified.
		/// </summary>
		private void ReportHeader_BeforePrint(object sender, PrintEventArgs e)
		{
			// Either marker alone hides the whole range: with dStart set but dEnd left at
			// MaxValue, all four labels are hidden, not just the end pair.
			if (dStart == DateTime.MinValue || dEnd == DateTime.MaxValue)
			{
				// hide the elements
				xrStartLabel.Visible = false;
				xrStartValue.Visible = false;
				xrEndLabel.Visible = false;
				xrEndValue.Visible = false;
			}
			else
			{
				// The "d" format is the current culture's short date pattern, and it replaces the
				// designer's "00/00/0000" placeholder.
				xrStartValue.Text = dStart.ToString("d");
				xrEndValue.Text = dEnd.ToString("d");
			}
		}
		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The components container is disposed only on an explicit Dispose, not from a
			// finalizer, and only if it was ever created.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer Generated Source
		/// <summary>
		/// Set up all the objects and initialize the component.
		/// </summary>
		private void InitializeComponent()
		{
			this.Detail = new DevExpress.XtraReports.UI.DetailBand();
			this.xrPrinted = new DevExpress.XtraReports.UI.XRLabel();
			this.xrPageInfo1 = new DevExpress.XtraReports.UI.XRPageInfo();
			this.TopMargin = new DevExpress.XtraReports.UI.TopMarginBand();
			this.BottomMargin = new DevExpress.XtraReports.UI.BottomMarginBand();
			this.PageFooter = new DevExpress.XtraReports.UI.PageFooterBand();
			this.xrReportName = new DevExpress.XtraReports.UI.XRLabel();
			this.ReportHeader = new DevExpress.XtraReports.UI.ReportHeaderBand();
			this.xrEndValue = new DevExpress.XtraReports.UI.XRLabel();
			this.xrStartValue = new DevExpress.XtraReports.UI.XRLabel();
			this.xrEndLabel = new DevExpress.XtraReports.UI.XRLabel();
			this.xrStartLabel = new DevExpress.XtraReports.UI.XRLabel();
			this.xrLine1 = new DevExpress.XtraReports.UI.XRLine();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// Detail
			// 
			this.Detail.HeightF = 0;
			this.Detail.Name = "Detail";
			this.Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
			this.Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopCenter;
			// 
			// xrPrinted
			// 
			this.xrPrinted.Font = new System.Drawing.Font("Arial", 8F);
			this.xrPrinted.LocationFloat = new DevExpress.Utils.PointFloat(0F, 6.041654F);
			this.xrPrinted.Name = "xrPrinted";
			this.xrPrinted.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrPrinted.SizeF = new System.Drawing.SizeF(436.4583F, 13.95833F);
			this.xrPrinted.StylePriority.UseFont = false;
			this.xrPrinted.StylePriority.UseTextAlignment = false;
			this.xrPrinted.Text = "Printed from Lorsarix Network Monitor";
			this.xrPrinted.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			// 
			// xrPageInfo1
			// 
			this.xrPageInfo1.Font = new System.Drawing.Font("Arial", 8F);
			this.xrPageInfo1.LocationFloat = new DevExpress.Utils.PointFloat(650F, 6.041654F);
			this.xrPageInfo1.Name = "xrPageInfo1";
			this.xrPageInfo1.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrPageInfo1.SizeF = new System.Drawing.SizeF(100F, 13.95833F);
			this.xrPageInfo1.StylePriority.UseFont = false;
			this.xrPageInfo1.StylePriority.UseTextAlignment = false;
			this.xrPageInfo1.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight;
			// 
			// TopMargin
			// 
			this.TopMargin.HeightF = 50F;
			this.TopMargin.Name = "TopMargin";
			this.TopMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
			this.TopMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopCenter;
			// 
			// BottomMargin
			// 
			this.BottomMargin.HeightF = 50F;
			this.BottomMargin.Name = "BottomMargin";
			this.BottomMargin.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
			this.BottomMargin.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopCenter;
			// 
			// PageFooter
			// 
			this.PageFooter.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrPrinted,
            this.xrPageInfo1});
			this.PageFooter.HeightF = 20F;
			this.PageFooter.Name = "PageFooter";
			// 
			// xrReportName
			// 
			this.xrReportName.AnchorVertical = DevExpress.XtraReports.UI.VerticalAnchorStyles.Bottom;
			this.xrReportName.CanGrow = false;
			this.xrReportName.Font = new System.Drawing.Font("Arial", 16F);
			this.xrReportName.LocationFloat = new DevExpress.Utils.PointFloat(0F, 17.70829F);
			this.xrReportName.Name = "xrReportName";
			this.xrReportName.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrReportName.SizeF = new System.Drawing.SizeF(501.0417F, 30F);
			this.xrReportName.StylePriority.UseFont = false;
			this.xrReportName.Text = "xrReportName";
			// 
			// ReportHeader
			// 
			this.ReportHeader.Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] {
            this.xrEndValue,
            this.xrStartValue,
            this.xrEndLabel,
            this.xrStartLabel,
            this.xrLine1,
            this.xrReportName});
			this.ReportHeader.HeightF = 52.91665F;
			this.ReportHeader.Name = "ReportHeader";
			this.ReportHeader.BeforePrint += new System.Drawing.Printing.PrintEventHandler(this.ReportHeader_BeforePrint);
			// 
			// xrEndValue
			// 
			this.xrEndValue.AnchorVertical = DevExpress.XtraReports.UI.VerticalAnchorStyles.Bottom;
			this.xrEndValue.CanGrow = false;
			this.xrEndValue.LocationFloat = new DevExpress.Utils.PointFloat(650F, 24.7083F);
			this.xrEndValue.Name = "xrEndValue";
			this.xrEndValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrEndValue.SizeF = new System.Drawing.SizeF(100F, 23F);
			this.xrEndValue.Text = "00/00/0000";
			// 
			// xrStartValue
			// 
			this.xrStartValue.AnchorVertical = DevExpress.XtraReports.UI.VerticalAnchorStyles.Bottom;
			this.xrStartValue.CanGrow = false;
			this.xrStartValue.LocationFloat = new DevExpress.Utils.PointFloat(650F, 1.708313F);
			this.xrStartValue.Name = "xrStartValue";
			this.xrStartValue.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrStartValue.SizeF = new System.Drawing.SizeF(100F, 23F);
			this.xrStartValue.Text = "00/00/0000";
			// 
			// xrEndLabel
			// 
			this.xrEndLabel.AnchorVertical = DevExpress.XtraReports.UI.VerticalAnchorStyles.Bottom;
			this.xrEndLabel.CanGrow = false;
			this.xrEndLabel.LocationFloat = new DevExpress.Utils.PointFloat(601.0417F, 24.7083F);
			this.xrEndLabel.Name = "xrEndLabel";
			this.xrEndLabel.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrEndLabel.SizeF = new System.Drawing.SizeF(48.95831F, 23F);
			this.xrEndLabel.Text = "End:";
			// 
			// xrStartLabel
			// 
			this.xrStartLabel.AnchorVertical = DevExpress.XtraReports.UI.VerticalAnchorStyles.Bottom;
			this.xrStartLabel.CanGrow = false;
			this.xrStartLabel.LocationFloat = new DevExpress.Utils.PointFloat(601.0417F, 1.708313F);
			this.xrStartLabel.Name = "xrStartLabel";
			this.xrStartLabel.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F);
			this.xrStartLabel.SizeF = new System.Drawing.SizeF(48.95831F, 23F);
			this.xrStartLabel.Text = "Start:";
			// 
			// xrLine1
			// 
			this.xrLine1.AnchorVertical = DevExpress.XtraReports.UI.VerticalAnchorStyles.Bottom;
			this.xrLine1.LocationFloat = new DevExpress.Utils.PointFloat(0F, 47.70831F);
			this.xrLine1.Name = "xrLine1";
			this.xrLine1.SizeF = new System.Drawing.SizeF(750F, 5.208336F);
			// 
			// LorsarixReport
			// 
			this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.Detail,
            this.TopMargin,
            this.BottomMargin,
            this.PageFooter,
            this.ReportHeader});
			this.Font = new System.Drawing.Font("Arial", 9.75F);
			this.Margins = new System.Drawing.Printing.Margins(50, 50, 50, 50);
			this.ShowPreviewMarginLines = false;
			this.Version = "12.1";
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		#endregion
	}
}
