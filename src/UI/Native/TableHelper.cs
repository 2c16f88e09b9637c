/*
 * Lays out table rows and cells by copying control bounds into float rectangles, adjusting the
 * rectangles, then writing them back. ArrangeRows scales row heights to fill the table height,
 * rounds them, stacks them from zero and pins the last row's bottom, then does the same
 * horizontally for each row's cells. Bounds are converted from the caller's dpi to each control's
 * own dpi before they are assigned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using DevExpress.XtraPrinting.Native;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI.Native {
	using System.Drawing;

	public class TableHelper {
		public static RectangleF[] GetControlRects(IList controls) {
			RectangleF[] rects = new RectangleF[controls.Count];
			for(int i = 0; i < controls.Count; i++)
				rects[i] = controls[i] != null ? ((XRControl)controls[i]).Bounds : Rectangle.Empty;
			return rects;
		}
		public static void SetControlRects(IList controls, RectangleF[] rects, float dpi) {
			for(int i = 0; i < controls.Count; i++)
				SetControlBounds((XRControl)controls[i], rects[i], dpi);
		}
		public static void SetControlBounds(XRControl ctl, RectangleF rect, float dpi) {
			if(ctl != null) {
				Rectangle bounds = Rectangle.Round(GraphicsUnitConverter.Convert(rect, dpi, ctl.Dpi));
				// Equal bounds are not reassigned when rounding lands on the current value.
				if(bounds.Equals(ctl.Bounds)) return;
				ctl.Bounds = bounds;
			}
		}

		public static void StretchRectsVert(RectangleF[] rects, int length) {
			if(rects.Length == 0 || length == 0) return;
			float h = GetTotalHeight(rects);
			if(h != 0)
				StretchRects(rects, 1, length / h);
		}
		public static void StretchRectsHorz(RectangleF[] rects, int length) {
			if(rects.Length == 0 || length == 0) return;
			float w = GetTotalWidth(rects);
			if(w != 0)
				StretchRects(rects, length / w, 1);
		}

		public static void SetRectBottom(ref RectangleF rect, float bottom) {
			rect.Height = Math.Max(0, bottom - rect.Top);
		}
		public static void SetRectLeft(ref RectangleF rect, float left) {
			rect.Width = Math.Max(0, rect.Right - left);
			rect.X = left;
		}
		public static void SetRectRight(ref RectangleF rect, float right) {
			rect.Width = Math.Max(0, right - rect.Left);
		}

		public static void StretchRects(RectangleF[] rects, float multX, float multY) {
			for(int i = 0; i < rects.Length; i++) {
				rects[i].Width *= multX;
				rects[i].Height *= multY;
			}
		}

		public static void SetRectsVertAscending(RectangleF[] rects, float y) {
			// Walks backwards so the last rectangle ends at y and each earlier one sits directly
			// above it: heights 5 and 10 with y = 30 give Y values 15 and 20.
			for(int i = rects.Length - 1; i >= 0; i--) {
				y -= rects[i].Height;
				rects[i].Y = y;
			}
		}
		public static void SetRectsVertDescending(RectangleF[] rects, float y) {
			for(int i = 0; i < rects.Length; i++) {
				rects[i].Y = y;
				y += rects[i].Height;
			}
		}

		public static void SetRectsHorzDescending(RectangleF[] rects, float x) {
			for(int i = 0; i < rects.Length; i++) {
				rects[i].X = x;
				x += rects[i].Width;
			}
		}

		public static void RoundRects(RectangleF[] rects) {
			for(int i = 0; i < rects.Length; i++) {
				rects[i] = Rectangle.Round(rects[i]);
			}
		}

		public static float GetTotalHeight(RectangleF[] rects) {
			float h = 0;
			for(int i = 0; i < rects.Length; i++) {
				h += rects[i].Height;
			}
			return h;
		}
		public static float GetTotalWidth(RectangleF[] rects) {
			float w = 0;
			for(int i = 0; i < rects.Length; i++) {
				w += rects[i].Width;
			}
			return w;
		}

		public static void SetRectHeight(RectangleF[] rects, int height) {
			for(int i = 0; i < rects.Length; i++) {
				rects[i].Height = height;
			}
		}
		public static void SetRectWidth(RectangleF[] rects, int width) {
			for(int i = 0; i < rects.Length; i++) {
				rects[i].Width = width;
			}
		}

		public static RectangleF GetNarrowRect(RectangleF[] rects) {
			RectangleF res = RectangleF.Empty;
			for(int i = 0; i < rects.Length; i++) {
				// The first rectangle seeds the result, ties keep the earlier one, and an empty
				// array returns RectangleF.Empty.
				if(i == 0 || rects[i].Width < res.Width) res = rects[i];
			}
			return res;
		}
		public static RectangleF[] SplitRectHorz(RectangleF r, float width) {
			// Clamping keeps the first piece no wider than r, so the second piece's width is never
			// negative.
			width = Math.Min(width, r.Width);
			RectangleF[] rects = new RectangleF[2];
			rects[0] = new RectangleF(r.X, r.Y, width, r.Height);
			rects[1] = new RectangleF(r.X + width, r.Y, r.Width - width, r.Height);
			return rects;
		}

		public static void ValidateRowRects(RectangleF[] rects, Size size) {
			if(rects.Length == 0) return;
			RoundRects(rects);
			SetRectWidth(rects, size.Width);
			SetRectsVertDescending(rects, 0);
			// Pinning the last row's bottom absorbs rounding drift so the rows end exactly at
			// size.Height; that row's height is clamped at zero if the earlier rows overrun.
			SetRectBottom(ref rects[rects.Length - 1], size.Height);
		}
		public static void ValidateCellRects(RectangleF[] rects, Size size) {
			if(rects.Length == 0) return;
			RoundRects(rects);
			SetRectHeight(rects, size.Height);
			SetRectsHorzDescending(rects, 0);
			SetRectRight(ref rects[rects.Length - 1], size.Width);
		}
		public static void ArrangeRows(IList rows, Size size, float dpi) {
			RectangleF[] rects = GetControlRects(rows);
			StretchRectsVert(rects, size.Height);
			ValidateRowRects(rects, size);
			SetControlRects(rows, rects, dpi);
			// Cells are arranged after their rows are resized, because each row's Size becomes its
			// cells' target width and height.
			foreach(XRTableRow row in rows)
				ArrangeCells(row.Cells, row.Size, dpi);
		}
		public static void ArrangeCells(IList cells, Size size, float dpi) {
			RectangleF[] rects = GetControlRects(cells);
			StretchRectsHorz(rects, size.Width);
			ValidateCellRects(rects, size);
			SetControlRects(cells, rects, dpi);
		}

		public static void SetControlsDescending(IList controls, float dpi) {
			RectangleF[] rects = GetControlRects(controls);
			// Only X changes: controls are laid left to right from zero, and their widths and Y
			// values are kept.
			SetRectsHorzDescending(rects, 0);
			SetControlRects(controls, rects, dpi);
		}

	}
}
