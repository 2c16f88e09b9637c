// Stand-in for the outside printing library: text and HTML export of a document's pages, the
// Adler-32 checksum and the export interfaces; not the library itself.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Web.UI;

namespace DevExpress.XtraPrinting {
	public partial class PrintingSystem {
		/// <summary>
		/// Writes "-- page N --", then a line for each row of bricks (same top, left to right,
		/// tab between).
		/// </summary>
		public void ExportToText(Stream stream) {
			StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, true);
			for(int n = 0; n < Document.Pages.Count; n++) {
				writer.Write("-- page {0} --", n + 1);
				List<KeyValuePair<PageCustomBrick, RectangleF>> bricks = Document.Pages[n].GetBricks();
				bricks.Sort((a, b) => a.Value.Top != b.Value.Top ? a.Value.Top.CompareTo(b.Value.Top) : a.Value.Left.CompareTo(b.Value.Left));
				for(int i = 0; i < bricks.Count; i++) {
					writer.Write(i > 0 && bricks[i].Value.Top == bricks[i - 1].Value.Top ? "\t" : writer.NewLine);
					writer.Write(string.Join(" ", bricks[i].Key.TextView.Lines));
				}
				writer.WriteLine();
			}
			writer.Flush();
		}
		/// <summary>
		/// Writes the pages one after another, each brick's HTML control at its place, in pixels.
		/// </summary>
		public void ExportToHtml(Stream stream) {
			StreamWriter streamWriter = new StreamWriter(stream, new UTF8Encoding(false), 1024, true);
			HtmlTextWriter writer = new HtmlTextWriter(streamWriter);
			SizeF size = GraphicsUnitConverter.Convert(new RectangleF(PointF.Empty, PageSettings.PageSize), GraphicsDpi.Document, 96).Size;
			writer.Write("<html><body>");
			foreach(Page page in Document.Pages) {
				writer.Write("<div style=\"position:relative;width:{0}px;height:{1}px;border:1px solid gray;margin:8px\">", (int)size.Width, (int)size.Height);
				foreach(KeyValuePair<PageCustomBrick, RectangleF> item in page.GetBricks()) {
					Rectangle bounds = Rectangle.Round(GraphicsUnitConverter.Convert(item.Value, GraphicsDpi.Document, 96));
					item.Key.CreateHtmlControl(null, bounds).RenderControl(writer);
				}
				writer.Write("</div>");
			}
			writer.Write("</body></html>");
			writer.Flush();
		}
	}
}

namespace DevExpress.XtraPrinting.Native {
	public class Adler32 {
		const uint Base = 65521;
		uint a = 1, b = 0;
		public long Checksum { get { return (b << 16) | a; } }
		public void Calculate(byte[] buffer, int offset, int count) {
			for(int i = offset; i < offset + count; i++) {
				a = (a + buffer[i]) % Base;
				b = (b + a) % Base;
			}
		}
	}
}

namespace DevExpress.XtraPrinting.Export {
	public class BrickViewData {
	}
}

namespace DevExpress.XtraPrinting.Export.Web {
	public interface IScriptContainer {
	}
	public interface IImageRepository {
		string GetImageSource(Image img);
	}
}
