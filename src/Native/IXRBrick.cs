/*
 * Declares one member: read access to a brick's control view data.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UI.Native;

namespace DevExpress.XtraReports.Native {
	public interface IXRBrick {
		ControlViewData Data { get;}
	}
}
