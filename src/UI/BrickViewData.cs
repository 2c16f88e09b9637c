/*
 * Declares the handler signature for events that carry BrickViewDataEventArgs.
 */
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI {
	public delegate void BrickViewDataEventHandler(object sender, BrickViewDataEventArgs e);
}
