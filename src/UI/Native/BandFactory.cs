/*
 * Creates a new band whose concrete class matches the requested BandKind, through a single virtual
 * method built on a switch.
 */
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UI.Native {
	public class BandFactory {
		public virtual Band CreateInstance(BandKind bandKind) {
			Band result = null;

			switch(bandKind) {
				case BandKind.Detail:
					result = new DetailBand();
					break;
				case BandKind.DetailReport:
					result = new DetailReportBand();
					break;
				case BandKind.GroupHeader:
					result = new GroupHeaderBand();
					break;
				case BandKind.GroupFooter:
					result = new GroupFooterBand();
					break;
				case BandKind.TopMargin:
					result = new TopMarginBand();
					break;
				case BandKind.BottomMargin:
					result = new BottomMarginBand();
					break;
				case BandKind.ReportHeader:
					result = new ReportHeaderBand();
					break;
				case BandKind.ReportFooter:
					result = new ReportFooterBand();
					break;
				case BandKind.PageHeader:
					result = new PageHeaderBand();
					break;
				case BandKind.PageFooter:
					result = new PageFooterBand();
					break;
			}
			// A BandKind not listed in the switch leaves result null, so the caller gets null
			// rather than an exception.
			return result;
		}
	}
}
