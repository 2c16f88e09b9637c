/*
 * Builds a report's document through the LinkBase callbacks. BeforeCreate makes the shared
 * XRWriteInfo and picks a DetailWriter. The callbacks then write the report header and footer, the
 * page bands, the margin bands and, through that writer, the detail section. A static registry
 * maps a control type to the link that prints it; it starts with a data grid link, a tree view
 * link, a list view link and a printable component link. Static WriteBand is the one path used
 * here and by DetailWriter to write a band, and it skips a null band or null write info.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrintingLinks;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using DevExpress.XtraPrinting.Native;

namespace DevExpress.XtraReports.Native {
	class ReportLink : LinkBase {
		/// <summary>
		/// Shared by every ReportLink and scanned from its end, so later registrations are checked
		/// first.
		/// </summary>
		static ArrayList links;
		protected XtraReport report;
		protected XRWriteInfo writeInfo;
		private DetailWriter detailWriter;
		public Document Document {
			get {
				// The document is null until a printing system is attached.
				if(ps == null)
					return null;
				return ps.Document;
			}
		}
		private XRGroupCollection BandGroupCollection { get { return report.Bands.GroupCollection; } }
		static ReportLink() {
			links = new ArrayList();
			DataGridLink dataGridLink = new DataGridLink();
			dataGridLink.UseDataGridView = true;
			links.AddRange(new object[] { dataGridLink, new TreeViewLink(), new ListViewLink(), new XRPrintableComponentLink() });
		}
		public static void RegisterLink(Link link) {
			// Null and already registered links are ignored. Removing an unregistered link does
			// nothing.
			if(link != null && !links.Contains(link))
				links.Add(link);
		}
		public static void UnregisterLink(Link link) {
			links.Remove(link);
		}
		internal static Link GetLinkOf(Control ctl) {
			if(ctl == null) return null;
			Link ret = null;
			Type ctlType = ctl.GetType();
			// The scan runs from the newest link. A link whose printable type equals the control's
			// type returns at once. Otherwise the most derived matching type is kept: for a
			// control of type C deriving from B, links for Control and for B yield the B link.
			for(int i = links.Count - 1; i >= 0; i--) {
				Link link = links[i] as Link;
				Type linkType = link.PrintableObjectType;
				if(linkType.IsAssignableFrom(ctlType)) {
					if(Object.Equals(linkType, ctlType)) {
						return link;
					}
					if(ret == null || ret.PrintableObjectType.IsAssignableFrom(linkType))
						ret = link;
				}
			}
			return ret;
		}
		#region WriteBand
		public static void WriteBand(Band band, XRWriteInfo writeInfo) {
			if(band != null && writeInfo != null)
				band.WriteContent(writeInfo);
		}
		#endregion
		public ReportLink(XtraReport report)
			: base(report.PrintingSystem) {
				this.report = report;
		}
		protected override void Dispose(bool disposing) {
			if(disposing) {
				// Disposing also disposes the printing system and drops the report reference.
				if(ps != null) ps.Dispose();
				this.report = null;
			}
			base.Dispose(disposing);
		}
		public override void CreateDocument() {
			if(ps == null) return;
			ps.Graph.PageUnit = GraphicsUnit.Document;
			ps.Document.CorrectImportBrickBounds = false;
			// Content is cleared before base.CreateDocument runs the callbacks, so each build
			// starts from an empty document.
			ps.ClearContent();
			base.CreateDocument();
		}
		public override void ShowPreviewDialog(IWin32Window owner) {
			if(ps != null) {
				InitializePreviewForm();
				base.ShowPreviewDialog(owner);
			}
		}
		public override void ShowPreview() {
			if(ps != null) {
				InitializePreviewForm();
				base.ShowPreview();
			}
		}
		private void InitializePreviewForm() {
			// Preview uses metric units only when the report is measured in tenths of a
			// millimeter.
			ps.PreviewForm.PrintControl.IsMetric = report.ReportUnit == ReportUnit.TenthsOfAMillimeter;
			ps.PreviewForm.PrintControl.ShowPageMargins = report.ShowPreviewMarginLines;
		}
		protected override void ApplyPageSettings() {
			report.ApplyPageSettings(ps.PageSettings);
		}
		protected override void UpdatePageSettings() {
			report.UpdatePageSettings(ps.PageSettings);
		}
		protected override void BeforeCreate() {
			// This runs before any Create callback, so writeInfo and detailWriter exist when they
			// are used. The writer is chosen again for each document from the report's current
			// bands and bindings.
			writeInfo = new XRWriteInfo(ps, report.Dpi);
			report.BeforeCreateDocument(report);
			detailWriter = DetailWriter.CreateInstance(report, ps);
		}
		protected override void AfterCreate() {
			report.AfterCreateDocument(report);
		}
		protected override void CreateReportHeader(BrickGraphics graph) {
			WriteBand(report.Bands[BandKind.ReportHeader], writeInfo);
		}
		protected override void CreateReportFooter(BrickGraphics graph) {
			WriteBand(report.Bands[BandKind.ReportFooter], writeInfo);
		}
		/// <summary>
		/// The page header and footer bands fill the detail header and footer slots, while the
		/// margin bands fill the page header and footer slots.
		/// </summary>
		protected override void CreateDetailHeader(BrickGraphics graph) {
			WriteBand(report.Bands[BandKind.PageHeader], writeInfo);
		}
		protected override void CreateDetailFooter(BrickGraphics graph) {
			WriteBand(report.Bands[BandKind.PageFooter], writeInfo);
		}
		protected override void CreatePageHeader(BrickGraphics graph) {
			WriteBandWithoutVerticalSpan(BandKind.TopMargin);
			// When the static Trial flag is set and the report is not a subreport source, a notice
			// label is written after the top margin. It spans the client width and is twice its
			// measured text height.
			if(XtraReport.Trial && !report.IsSubreportSource) 
{
				XRLabel info = new XRLabel();
				info.Dpi = report.Dpi;
				info.Text = "This application was created using the trial version of the XtraReports.";
				info.Font = new Font(BrickStyle.DefaultFont.Name, 12); 
				info.BackColor = SystemColors.InactiveCaptionText;
				info.ForeColor = SystemColors.InactiveCaption;
				info.TextAlignment = TextAlignment.MiddleCenter;
				info.Width = report.GetClientSize().Width;
				info.Height = 2 * info.MeasureHeight(info.Font, info.Borders, info.BorderWidth, info.Text);
				writeInfo.Write(info, info.GetViewDataInternal());
			}
		}
		protected override void CreatePageFooter(BrickGraphics graph) {
			WriteBandWithoutVerticalSpan(BandKind.BottomMargin);
		}
		protected override void CreateDetail(BrickGraphics graph) {
			detailWriter.WriteTo(writeInfo);
		}
		private void WriteBandWithoutVerticalSpan(BandKind bandKind) {
			Band band = report.Bands[bandKind];
			if(band != null)
				band.WriteContentWithoutVerticalSpan(writeInfo);
		}
	}
}
