/*
 * Collects the bricks that fall in a page rectangle and shortens the page where a brick crosses
 * its bottom edge. UpdateContent fills the page's own brick list and sets Rect, and UpdateBottom
 * can later shrink Rect and drop bricks that no longer intersect it. AfterCreate and
 * AfterCreateSecondaryContent wrap a brick list into one composite brick and add it to
 * innerBricks, which IsEmptyInner checks.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;

using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UI.Native {
	public class XRPage : Page {
		BrickList bricks = new BrickList();

		public override int Index { get { return 0; } }
		public bool IsEmpty { get { return bricks.Count == 0; } }
		internal bool IsEmptyInner { get { return innerBricks.Count == 0; } }
		public BrickList Bricks { get { return bricks; } }
		protected override BrickList PageFootBricks { get { return null; } }
		protected override BrickList PageHeadBricks { get { return null; } }

		public XRPage(XRPrintingSystem ps) : base(ps) { }

		protected override int Add(Brick brick) {
			return bricks.Add(brick);
		}
		protected override void Remove(Brick brick) {
			bricks.Remove(brick);
		}
		protected override void Validate(Brick brick) { }

		/// <summary>
		/// A brick that starts below the content bottom, or exactly at it when that bottom lies
		/// below the page top, cuts the page at its own top; otherwise the page keeps pageBottom.
		/// </summary>
		float ValidateBottom(float bottom, float top, float pageTop, CustomBrick brick) {
			float brickTop = brick.Rect.Top;
			if(brickTop <= top)
				if(brickTop != top || top <= pageTop) return bottom;
			return brickTop;
		}
		private RectangleF CorrectBrickRect(RectangleF brickRect, RectangleF pageRect) {
			// Clips only the top, left and right edges, so a brick that runs past the bottom stays
			// outside rect and is treated as a boundary brick.
			if(brickRect.Top < pageRect.Top) {
				brickRect.Height -= pageRect.Top - brickRect.Top;
				brickRect.Y = pageRect.Top;
			}
			if(brickRect.Left < pageRect.Left) {
				brickRect.Width -= pageRect.Left - brickRect.Left;
				brickRect.X = pageRect.Left;
			}
			if(brickRect.Right > pageRect.Right) {
				brickRect.Width -= brickRect.Right - pageRect.Right;
			}
			return brickRect;
		}

		public void UpdateContent(BrickList bricks, RectangleF rect) {
			float pageBottom = rect.Bottom;
			float bottom = rect.Top;
			ArrayList boundaryBricks = new ArrayList();
			foreach(CustomBrick br in bricks) {
				RectangleF brickRect = br.Rect;
				if(rect.IntersectsWith(brickRect)) {
					brickRect = CorrectBrickRect(brickRect, rect);
					if(rect.Contains(brickRect)) {
						Add(br);
						bottom = Math.Max(bottom, brickRect.Bottom);
					} else {
						boundaryBricks.Add(br);
					}
				}
			}
			RectangleF newRect = rect;
			// Example: with a page from 0 to 100 and contained content ending at 60, a boundary
			// brick starting at 70 cuts the height to 70, while one starting at 40 leaves it at
			// 100.
			if(boundaryBricks.Count > 0) {
				float newHeight = pageBottom;
				for(int i = 0; i < boundaryBricks.Count; i++) {
					newHeight = Math.Min(newHeight, ValidateBottom(pageBottom, bottom, rect.Top, (CustomBrick)boundaryBricks[i]));
				}
				newRect.Height = newHeight - rect.Top;
				for(int i = 0; i < boundaryBricks.Count; i++) {
					CustomBrick br = (CustomBrick)boundaryBricks[i];
					if(newRect.IntersectsWith(br.Rect)) {
						Add(br);
					}
				}
			}
			Rect = newRect;
		}

		public void UpdateBottom(float pageBottom) {
			// Only shrinks the page: a negative value, or one at or past the current bottom,
			// leaves everything unchanged.
			if(pageBottom < 0 || pageBottom >= Rect.Bottom) return;
			RectangleF pageRect = Rect;
			pageRect.Height = pageBottom - pageRect.Y;
			Rect = pageRect;
			int i = 0;
			while(i < bricks.Count) {
				CustomBrick br = (CustomBrick)bricks[i];
				if(br.Rect.IntersectsWith(Rect))
					i++;
				else
					bricks.Remove(br);
			}
		}
		public void AfterCreate(RectangleF usefulPageArea) {
			// The negative page origin is passed as offsets, and the composite is then given
			// usefulPageArea's location with the page's size.
			CompositeBrick brick = CreateBrick(bricks, -Rect.X, -Rect.Y);
			if(brick != null) {
				brick.Rect = new RectangleF(usefulPageArea.Location, Rect.Size);
				innerBricks.Add(brick);
			}
		}
		public void AfterCreateSecondaryContent(BrickList bricks, PointF location, float height) {
			CompositeBrick brick = CreateBrick(bricks, -Rect.X, 0);
			if(brick != null) {
				brick.Rect = new RectangleF(location, new SizeF(Rect.Width, height));
				innerBricks.Add(brick);
			}
		}
	}
}
