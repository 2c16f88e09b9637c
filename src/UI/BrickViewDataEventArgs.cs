/*
 * Event data pairing a control's view data with the brick view data produced for it. Both are
 * returned exactly as passed, null included.
 */
#region Using directives

using System;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Export;

#endregion

namespace DevExpress.XtraReports.UI {
	public class BrickViewDataEventArgs : EventArgs {
		ControlViewData data;
		BrickViewData[] brickViewData;
		public BrickViewDataEventArgs(BrickViewData[] brickViewData, ControlViewData data) {
			this.brickViewData = brickViewData;
			this.data = data;
		}
		public ControlViewData ControlViewData { get { return data; } }
		public BrickViewData[] BrickViewData { get { return brickViewData; } }
	}
}
