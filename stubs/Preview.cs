// Stand-in for the outside printing library's preview: a plain Windows Forms window that draws
// the document's pages; not the library's preview.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraPrinting {
	public class PreviewForm : Form {
		PrintingSystem ps;
		PrintControl printControl;
		public PreviewForm(PrintingSystem ps) {
			this.ps = ps;
			printControl = new PrintControl(ps);
			printControl.Dock = DockStyle.Fill;
			Controls.Add(printControl);
			Size = new Size(900, 700);
			ps.Document.AfterCreated += delegate { UpdateText(); };
		}
		public PrintControl PrintControl { get { return printControl; } }
		protected override void OnLoad(EventArgs e) {
			UpdateText();
			base.OnLoad(e);
		}
		void UpdateText() {
			Text = string.Format("Preview: {0} pages, {1}", ps.Document.Pages.Count, printControl.PageSizeText);
		}
	}
	/// <summary>
	/// Draws the pages one below another, in document units.
	/// </summary>
	public class PrintControl : ScrollableControl {
		const float Gap = 60;
		PrintingSystem ps;
		bool isMetric;
		bool showPageMargins = true;
		public PrintControl(PrintingSystem ps) {
			this.ps = ps;
			AutoScroll = true;
			DoubleBuffered = true;
			BackColor = Color.Gray;
			ps.Document.ContentChanged += delegate { UpdateScrollSize(); Invalidate(); };
			UpdateScrollSize();
		}
		public bool IsMetric { get { return isMetric; } set { isMetric = value; Invalidate(); } }
		public bool ShowPageMargins { get { return showPageMargins; } set { showPageMargins = value; Invalidate(); } }
		/// <summary>
		/// The page size in millimetres or inches, as IsMetric says.
		/// </summary>
		public string PageSizeText {
			get {
				SizeF size = ps.PageSettings.PageSize;
				float dpi = isMetric ? GraphicsDpi.Document / 25.4f : GraphicsDpi.Document;
				return string.Format("{0:0.#} x {1:0.#} {2}", size.Width / dpi, size.Height / dpi, isMetric ? "mm" : "in");
			}
		}
		void UpdateScrollSize() {
			SizeF size = ps.PageSettings.PageSize;
			int count = ps.Document.Pages.Count;
			AutoScrollMinSize = Size.Round(new SizeF((size.Width + 2 * Gap) * 96 / GraphicsDpi.Document, (count * (size.Height + Gap) + Gap) * 96 / GraphicsDpi.Document));
		}
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Graphics g = e.Graphics;
			g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
			IGraphics gr = new GdiGraphics(g);
			SizeF size = ps.PageSettings.PageSize;
			float y = Gap;
			foreach(Page page in ps.Document.Pages) {
				RectangleF pageRect = new RectangleF(Gap, y, size.Width, size.Height);
				gr.FillRectangle(Color.White, pageRect);
				if(showPageMargins) {
					RectangleF useful = ps.Document.UsefulPageRect;
					useful.Offset(pageRect.Location);
					gr.DrawRectangle(Color.Blue, 2, useful);
				}
				foreach(KeyValuePair<PageCustomBrick, RectangleF> item in page.GetBricks()) {
					RectangleF rect = item.Value;
					rect.Offset(pageRect.Location);
					item.Key.Draw(gr, rect, pageRect);
				}
				y += size.Height + Gap;
			}
		}
	}
}
