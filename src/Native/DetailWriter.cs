/*
 * Writes the detail section of a report: the group headers, then the detail band and any nested
 * detail report bands, then the group footers. The static factory picks the writer. If a control
 * in the detail band, nested ones included, has a binding that resolves to the report's own data,
 * it returns a grouped writer when some group header reports grouping and an extended writer
 * otherwise. In every other case it returns a plain DetailWriter. WriteDetailTo stores the write
 * info in a field that the header, detail and footer steps all read, so those helpers need it set
 * first.
 */
using System;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
namespace DevExpress.XtraReports.Native {
	public class DetailWriter {
		/// <summary>
		/// A report with no detail band goes straight to the plain writer.
		/// </summary>
		public static DetailWriter CreateInstance(XtraReportBase report, PrintingSystem ps) {
			DetailBand band = report.Bands[BandKind.Detail] as DetailBand;
			if(band != null) {
				if(ControlsContainBindSource(band.Controls, report.XRData, report.DataProvider)) {
					if(ExistsGrouping(report.Bands.GroupCollection))
						return new GroupedDetailWriter(report, ps);
					else
						return new ExtendedDetailWriter(report, ps);
				}
			}
			return new DetailWriter(report, ps);
		}
		static bool ControlsContainBindSource(XRControlCollection controls, IXRData xrData, IXRDataProvider dataProvider) {
			// Nested controls are visited too. Null entries are skipped, the walk stops at the
			// first matching binding, and an empty collection gives false.
			NestedComponentEnumerator en = new NestedComponentEnumerator(controls);
			while(en.MoveNext()) {
				XRControl ctrl = en.Current;
				if(ctrl == null) continue;
				if(ContainsBindSource(ctrl, xrData, dataProvider)) return true;
			}
			return false;
		}
		static bool ContainsBindSource(XRControl ctrl, IXRData xrData, IXRDataProvider dataProvider) {
			foreach(XRBinding binding in ctrl.DataBindings) {
				// Object.Equals also counts two null data sources as a match.
				if(Object.Equals(xrData, binding.GetXRData(dataProvider))) return true;
			}
			return false;
		}
		static bool ExistsGrouping(XRGroupCollection groups) {
			foreach(XRGroup group in groups) {
				// Groups without a header never count as grouping.
				if(group.Header != null && group.Header.ContainsGrouping())
					return true;
			}
			return false;
		}
		protected XtraReportBase fReport = null;
		protected XRGroupCollection BandGroupCollection { get { return fReport.Bands.GroupCollection; } }
		protected XRWriteInfo fWriteInfo = null;
		protected PrintingSystem ps;
		public DetailWriter(XtraReportBase report, PrintingSystem ps) {
			this.fReport = report;
			this.ps = ps;
		}
		public void WriteTo(XRWriteInfo writeInfo) {
			WriteDetailTo(writeInfo);
		}
		protected virtual void WriteDetailTo(XRWriteInfo writeInfo) {
			fWriteInfo = writeInfo;
			// Headers go from the last index down to 0 and footers from 0 up, so the last group
			// opens first and closes last. With three groups the order is headers 2, 1, 0, then
			// the detail, then footers 0, 1, 2.
			WriteGroupHeaders(BandGroupCollection.Count - 1);
			WriteDetail();
			WriteGroupFooters(BandGroupCollection.Count - 1);
		}
		protected void WriteGroupHeaders(int startIndex) {
			for(int i = startIndex; i >= 0; i--) {
				GroupHeaderBand groupHeader = BandGroupCollection[i].Header;
				if(groupHeader != null) {
					// The hook runs before each header is written. It does nothing here, and
					// subclasses can override it.
					BeginGroupUnion(groupHeader);
					ReportLink.WriteBand(groupHeader, fWriteInfo);
				}
			}
		}
		protected void WriteGroupFooters(int finishIndex) {
			for(int i = 0; i <= finishIndex; i++) {
				XRGroup group = BandGroupCollection[i];
				GroupHeaderBand groupHeader = group.Header;
				// A group lacking a header or footer still reaches EndGroupUnion and
				// OnGroupFinished, while WriteBand itself ignores a null band.
				EndGroupUnion(groupHeader, GroupUnion.WholePage);
				ReportLink.WriteBand(group.Footer, fWriteInfo);
				fReport.OnGroupFinished(group);
			}
		}
		protected void WriteDetail() {
			DetailBand band = fReport.Bands[BandKind.Detail] as DetailBand;
			// The detail band is written only if it exists and either the data has rows or
			// PrintOnEmptyDataSource is set. Nested DetailReportBand instances are written
			// afterwards in either case.
			if(CanWriteDetail(band, fReport.XRData))
				ReportLink.WriteBand(band, fWriteInfo);
			TypedComponentEnumerator en = new TypedComponentEnumerator(fReport.Bands, typeof(DetailReportBand));
			while(en.MoveNext())
				((DetailReportBand)en.Current).WriteToDocument(fWriteInfo);
		}
		#region helpers
		bool CanWriteDetail(DetailBand band, IXRData xrData) {
			if(band == null) return false;
			return band.PrintOnEmptyDataSource || xrData.RowCount != 0;
		}
		protected void NextRowIndex() {
			fReport.MoveNextRow();
		}
		protected virtual void BeginGroupUnion(GroupHeaderBand header) { }
		protected virtual void EndGroupUnion(GroupHeaderBand header, GroupUnion groupUnion) { }
		#endregion
	}
}
