using System;

namespace DevExpress.XtraReports.Design {
	public class VerbEventArgs : EventArgs {
	}
}
