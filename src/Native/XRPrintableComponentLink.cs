/*
 * A PrintableComponentLink subclass with no added behavior, placed in ReportLink's initial link
 * list.
 */
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.Native {
	class XRPrintableComponentLink : PrintableComponentLink {
		public XRPrintableComponentLink() : base() { }
	}
}
