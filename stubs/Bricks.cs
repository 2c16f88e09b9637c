// Stand-in for the outside printing library: bricks, brick lists and the graphics they draw on,
// written from what the report engine calls; not the library itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraPrinting.Export.Web;

namespace DevExpress.XtraPrinting {
	public class Brick : IDisposable {
		/// <summary>
		/// Frees nothing, so a page that still shows the brick keeps it.
		/// </summary>
		public virtual void Dispose() {
		}
		internal virtual void Collect(PointF origin, List<KeyValuePair<PageCustomBrick, RectangleF>> list) {
		}
	}
	public class CustomBrick : Brick {
		protected RectangleF fRect;
		public RectangleF Rect { get { return fRect; } set { fRect = value; } }
	}
	/// <summary>
	/// Shows other bricks moved by an offset, relative to its own rect.
	/// </summary>
	public class CompositeBrick : CustomBrick {
		BrickList bricks = new BrickList();
		PointF offset;
		public CompositeBrick(BrickList bricks, float dx, float dy) {
			this.bricks.AddRange(bricks);
			offset = new PointF(dx, dy);
		}
		internal override void Collect(PointF origin, List<KeyValuePair<PageCustomBrick, RectangleF>> list) {
			bricks.Collect(new PointF(origin.X + fRect.X + offset.X, origin.Y + fRect.Y + offset.Y), list);
		}
	}
	public abstract class PageCustomBrick : CustomBrick {
		protected abstract void DrawInternal(IGraphics gr, RectangleF rect, RectangleF parentRect);
		protected abstract System.Web.UI.Control GetHtmlControl(IScriptContainer scriptContainer, Rectangle bounds);
		protected abstract TextLayoutTable GetTextView();
		protected virtual RectangleF GetViewRectangle() {
			return fRect;
		}
		internal override void Collect(PointF origin, List<KeyValuePair<PageCustomBrick, RectangleF>> list) {
			RectangleF rect = GetViewRectangle();
			rect.Offset(origin);
			list.Add(new KeyValuePair<PageCustomBrick, RectangleF>(this, rect));
		}
		internal void Draw(IGraphics gr, RectangleF rect, RectangleF parentRect) {
			DrawInternal(gr, rect, parentRect);
		}
		internal System.Web.UI.Control CreateHtmlControl(IScriptContainer scriptContainer, Rectangle bounds) {
			return GetHtmlControl(scriptContainer, bounds);
		}
		internal TextLayoutTable TextView { get { return GetTextView(); } }
	}
	public class BrickList : ArrayList {
		PointF baseOffset = PointF.Empty;
		public PointF BaseOffset { get { return baseOffset; } set { baseOffset = value; } }
		/// <summary>
		/// The union of the bricks' rects; empty when there are none.
		/// </summary>
		public RectangleF Bounds { get { return GetBounds(0, Count); } }
		internal RectangleF GetBounds(int from, int to) {
			RectangleF bounds = RectangleF.Empty;
			for(int i = from; i < to; i++) {
				RectangleF rect = ((CustomBrick)this[i]).Rect;
				bounds = i == from ? rect : RectangleF.Union(bounds, rect);
			}
			return bounds;
		}
		/// <summary>
		/// Moves the offset below the bricks.
		/// </summary>
		public void UpdateBaseOffset() {
			if(Count > 0)
				baseOffset.Y = Bounds.Bottom;
		}
		internal void Collect(PointF origin, List<KeyValuePair<PageCustomBrick, RectangleF>> list) {
			foreach(Brick brick in this)
				brick.Collect(origin, list);
		}
	}
	/// <summary>
	/// A brick's text as lines.
	/// </summary>
	public class TextLayoutTable {
		string[] lines;
		public TextLayoutTable(string text) {
			lines = (text ?? string.Empty).Replace("\r", string.Empty).Split('\n');
		}
		public string[] Lines { get { return lines; } }
	}
	public interface IGraphics {
		void FillRectangle(Color color, RectangleF rect);
		void DrawRectangle(Color color, float width, RectangleF rect);
		void DrawString(string text, Font font, Color color, RectangleF rect, StringFormat format);
	}
	/// <summary>
	/// Draws on a Graphics in document units.
	/// </summary>
	public class GdiGraphics : IGraphics {
		Graphics gr;
		public GdiGraphics(Graphics gr) {
			this.gr = gr;
			gr.ScaleTransform(gr.DpiX / GraphicsDpi.Document, gr.DpiY / GraphicsDpi.Document);
		}
		public void FillRectangle(Color color, RectangleF rect) {
			using(Brush brush = new SolidBrush(color))
				gr.FillRectangle(brush, rect);
		}
		public void DrawRectangle(Color color, float width, RectangleF rect) {
			using(Pen pen = new Pen(color, width))
				gr.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
		}
		public void DrawString(string text, Font font, Color color, RectangleF rect, StringFormat format) {
			using(Brush brush = new SolidBrush(color))
			using(Font scaled = new Font(font.FontFamily, font.SizeInPoints * GraphicsDpi.Document / 72, font.Style, GraphicsUnit.Pixel))
				gr.DrawString(text, scaled, brush, rect, format);
		}
	}
}
