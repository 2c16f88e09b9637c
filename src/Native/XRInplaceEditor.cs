/*
 * Declares two delegates: one returning bool for an object value, one for verb events.
 */
namespace DevExpress.XtraReports.Native {
	public delegate bool ConfirmDelegate( object val );
}

namespace DevExpress.XtraReports.Design {
	public delegate void VerbEventHandler(object sender, VerbEventArgs e);
}
