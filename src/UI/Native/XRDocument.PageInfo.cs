using System.Drawing;

namespace DevExpress.XtraReports.UI.Native {
	public partial class XRDocument {
		public partial class PageInfo {
			/// <summary>
			/// The page's area in the content flow: the useful area's size, starting at top.
			/// </summary>
			public void UpdateRect(float top) {
				rect = new RectangleF(0, top, UsefulArea.Width, UsefulArea.Height);
			}
		}
	}
}
