/*
 * Writes every group header once, then the detail band for each data row until the data ends, then
 * every group footer once.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
namespace DevExpress.XtraReports.Native {
	public class ExtendedDetailWriter : DetailWriter {
		public ExtendedDetailWriter(XtraReportBase report, PrintingSystem ps) : base(report, ps) {
		}
		protected override void WriteDetailTo(XRWriteInfo writeInfo) {
			fWriteInfo = writeInfo;
			WriteGroupHeaders(BandGroupCollection.Count - 1);
			while(true) {
				WriteDetail();
				// The end is tested after writing, so the last row is still written.
				if(fReport.EndOfData())	break;
				NextRowIndex();
			}
			WriteGroupFooters(BandGroupCollection.Count - 1);
		}
	}
}
