/*
 * Collects labels whose summary is running and relays data events to them. Row changes reach only
 * labels of the given report. A finished group reaches labels in any detail band or in that
 * group's header or footer, and the end of the report reaches every label.
 */
using System.Collections;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Native {
	public class XRSummaryCollection : CollectionBase {
		public void Add(XRLabel label) {
			List.Add(label);
		}
		public void Fill(NestedComponentEnumerator en) {
			while(en.MoveNext())
				if(en.Current is XRLabel) {
					XRLabel label = (XRLabel)en.Current;
					if(label.Summary.Running != SummaryRunning.None)
						Add(label);
				}
		}
		public void OnRowChanged(IXRData xrData, XtraReportBase report) {
			foreach(XRLabel label in this)
				if(label.Report == report) {
					label.Summary.OnDataRowChanged(xrData);
				}
		}
		public void OnGroupFinished(XRGroup group) {
			// A null group notifies no label.
			if(group == null) return;
			foreach(XRLabel label in this) {
				Band band = label.Band;
				if(band is DetailBand || band == group.Header || band == group.Footer) {
					label.Summary.OnGroupFinished();
				}
			}
		}
		public void OnReportFinished() {
			foreach(XRLabel label in this) {
				label.Summary.OnReportFinished();
			}
		}
	}
}
