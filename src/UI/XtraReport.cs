using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UI.Native;

namespace DevExpress.XtraReports.UI {
	public enum ReportUnit { HundredthsOfAnInch, TenthsOfAMillimeter }
	public abstract class XtraReportBase : Band {
		BandCollection bands;
		object dataSource;
		string dataMember = string.Empty;
		public XtraReportBase() {
			bands = new BandCollection(this);
		}
		public BandCollection Bands { get { return bands; } }
		/// <summary>
		/// A nested report without a data source of its own reads its parent's.
		/// </summary>
		public object DataSource {
			get { return dataSource != null || Parent == null ? dataSource : Parent.Report.DataSource; }
			set { dataSource = value; }
		}
		public string DataMember { get { return dataMember; } set { dataMember = value ?? string.Empty; } }
		public virtual IXRDataProvider DataProvider { get { return Parent.Report.DataProvider; } }
		internal virtual XRSummaryCollection Summaries { get { return Parent.Report.Summaries; } }
		public IXRData XRData { get { return DataProvider.GetXRData(DataSource, DataMember); } }
		public void MoveNextRow() {
			IXRData data = XRData;
			data.OffsetRowIndex(1);
			Summaries.OnRowChanged(data, this);
		}
		public bool EndOfData() {
			IXRData data = XRData;
			return data.RowIndex >= data.RowCount - 1;
		}
		public void OnGroupFinished(XRGroup group) {
			Summaries.OnGroupFinished(group);
		}
		/// <summary>
		/// Puts the data on its first row and counts that row in the running summaries.
		/// </summary>
		internal void MoveFirstRow() {
			IXRData data = XRData;
			data.OffsetRowIndex(-data.RowIndex);
			Summaries.OnRowChanged(data, this);
		}
	}
	public class DetailReportBand : XtraReportBase {
		public override BandKind BandKind { get { return BandKind.DetailReport; } }
		/// <summary>
		/// Writes the rows of this report's list that belong to the parent's current row.
		/// </summary>
		public void WriteToDocument(XRWriteInfo writeInfo) {
			MoveFirstRow();
			DetailWriter.CreateInstance(this, writeInfo.PrintingSystem).WriteTo(writeInfo);
		}
	}
	public class XRPrintingSystem : PrintingSystem {
		protected override Document CreateDocument() {
			return new XRDocument(this);
		}
	}
	public class XtraReport : XtraReportBase {
		PrintingSystem printingSystem;
		IXRDataProvider dataProvider = new XRDataProvider();
		XRSummaryCollection summaries = new XRSummaryCollection();
		ReportUnit reportUnit = ReportUnit.HundredthsOfAnInch;
		int pageWidth = 850;
		int pageHeight = 1100;
		Margins margins = new Margins(100, 100, 100, 100);
		bool showPreviewMarginLines = true;
		bool isSubreportSource;
		/// <summary>
		/// This build has no licence, so reports carry the trial notice.
		/// </summary>
		public static bool Trial { get { return true; } }
		public override BandKind BandKind { get { return BandKind.None; } }
		public override IXRDataProvider DataProvider { get { return dataProvider; } }
		internal override XRSummaryCollection Summaries { get { return summaries; } }
		public override float Dpi { get { return reportUnit == ReportUnit.TenthsOfAMillimeter ? 254f : 100f; } }
		/// <summary>
		/// A plain printing system unless one is set; set an XRPrintingSystem to build with
		/// XRDocument.Builder.
		/// </summary>
		public PrintingSystem PrintingSystem {
			get {
				if(printingSystem == null)
					printingSystem = new PrintingSystem();
				return printingSystem;
			}
			set { printingSystem = value; }
		}
		public ReportUnit ReportUnit { get { return reportUnit; } set { reportUnit = value; } }
		public int PageWidth { get { return pageWidth; } set { pageWidth = value; } }
		public int PageHeight { get { return pageHeight; } set { pageHeight = value; } }
		public Margins Margins { get { return margins; } set { margins = value; } }
		public bool ShowPreviewMarginLines { get { return showPreviewMarginLines; } set { showPreviewMarginLines = value; } }
		public bool IsSubreportSource { get { return isSubreportSource; } set { isSubreportSource = value; } }
		/// <summary>
		/// The page less its margins, in report units.
		/// </summary>
		public Size GetClientSize() {
			return new Size(pageWidth - margins.Left - margins.Right, pageHeight - margins.Top - margins.Bottom);
		}
		float ToDocument(int value) {
			return GraphicsUnitConverter.Convert(value, Dpi, GraphicsDpi.Document);
		}
		int FromDocument(float value) {
			return (int)Math.Round(GraphicsUnitConverter.Convert(value, GraphicsDpi.Document, Dpi));
		}
		public void ApplyPageSettings(XtraPageSettings settings) {
			settings.PageSize = new SizeF(ToDocument(pageWidth), ToDocument(pageHeight));
			settings.MarginsF = new MarginsF(ToDocument(margins.Left), ToDocument(margins.Right), ToDocument(margins.Top), ToDocument(margins.Bottom));
		}
		public void UpdatePageSettings(XtraPageSettings settings) {
			pageWidth = FromDocument(settings.PageSize.Width);
			pageHeight = FromDocument(settings.PageSize.Height);
			MarginsF m = settings.MarginsF;
			margins = new Margins(FromDocument(m.Left), FromDocument(m.Right), FromDocument(m.Top), FromDocument(m.Bottom));
		}
		/// <summary>
		/// Puts the data on its first row and fills the running summaries from all nested labels.
		/// </summary>
		public void BeforeCreateDocument(XtraReport report) {
			summaries.Clear();
			summaries.Fill(new NestedComponentEnumerator(report.Bands));
			summaries.OnReportFinished();
			report.MoveFirstRow();
		}
		public void AfterCreateDocument(XtraReport report) {
			summaries.OnReportFinished();
		}
		/// <summary>
		/// Builds with XRDocument.Builder when the printing system's document is an XRDocument,
		/// else through ReportLink.
		/// </summary>
		public void CreateDocument() {
			if(PrintingSystem.Document is XRDocument)
				new XRDocument.Builder(this).CreateDocument();
			else
				new ReportLink(this).CreateDocument();
		}
		public void ShowPreview() {
			CreateDocument();
			new ReportLink(this).ShowPreview();
		}
		public void ShowPreviewDialog() {
			CreateDocument();
			new ReportLink(this).ShowPreviewDialog(null);
		}
	}
}
