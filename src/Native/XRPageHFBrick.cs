/*
 * A page-level brick that hands drawing, HTML export and text export to the ControlViewData it was
 * built with, while its view rectangle is the brick's own fRect. The constructor does not keep the
 * control argument.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using System.Drawing;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Native {
	public class XRPageHFBrick : PageCustomBrick, IXRBrick {
		protected ControlViewData fData;

		public ControlViewData Data {
			get { return fData; }
		}

		public XRPageHFBrick(XRControl control, ControlViewData data) : base() {
			this.fData = data;
		}
		protected override void DrawInternal(IGraphics gr, RectangleF rect, RectangleF parentRect) {
			fData.DrawControl(gr, rect);
		}
		protected override System.Web.UI.Control GetHtmlControl(DevExpress.XtraPrinting.Export.Web.IScriptContainer scriptContainer, Rectangle bounds) {
			return fData.GetHtmlControl(scriptContainer, bounds);
		}
		protected override RectangleF GetViewRectangle() {
			return fRect;
		}
		protected override TextLayoutTable GetTextView() {
			return fData.GetTextView();
		}
	}
}
