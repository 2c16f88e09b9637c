// Stand-in for the outside printing library: the document and its pages, with the plain paging
// that a report printed through a link gets; not the library itself.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.XtraPrinting {
	public class PageList : List<Page> {
	}
	public class Page {
		protected PrintingSystem ps;
		protected BrickList innerBricks = new BrickList();
		internal BrickList headBricks, footBricks;
		RectangleF rect;
		public Page(PrintingSystem ps) {
			this.ps = ps;
		}
		public RectangleF Rect { get { return rect; } set { rect = value; } }
		public virtual int Index { get { return ps.Document.Pages.IndexOf(this); } }
		protected internal virtual BrickList PageHeadBricks { get { return headBricks; } }
		protected internal virtual BrickList PageFootBricks { get { return footBricks; } }
		protected internal virtual int Add(Brick brick) {
			Validate(brick);
			return innerBricks.Add(brick);
		}
		protected internal virtual void Remove(Brick brick) {
			innerBricks.Remove(brick);
		}
		/// <summary>
		/// Keeps the brick inside the page.
		/// </summary>
		protected internal virtual void Validate(Brick brick) {
			CustomBrick custom = brick as CustomBrick;
			if(custom != null)
				custom.Rect = RectangleF.Intersect(custom.Rect, rect);
		}
		protected internal CompositeBrick CreateBrick(BrickList bricks, float dx, float dy) {
			if(bricks == null || bricks.Count == 0)
				return null;
			return new CompositeBrick(bricks, dx, dy);
		}
		/// <summary>
		/// What the page shows: each view brick with its rect in page coordinates.
		/// </summary>
		internal List<KeyValuePair<PageCustomBrick, RectangleF>> GetBricks() {
			List<KeyValuePair<PageCustomBrick, RectangleF>> list = new List<KeyValuePair<PageCustomBrick, RectangleF>>();
			innerBricks.Collect(PointF.Empty, list);
			if(PageHeadBricks != null)
				PageHeadBricks.Collect(ps.Document.PageHeadBounds.Location, list);
			if(PageFootBricks != null)
				PageFootBricks.Collect(ps.Document.PageFootBounds.Location, list);
			return list;
		}
	}
	public class Document {
		internal const int PageHeadArea = 0, PageFootArea = 1, DetailHeaderArea = 2, DetailFooterArea = 3, FlowArea = 4;
		protected PrintingSystem ps;
		PageList pages = new PageList();
		BrickList[] areas = new BrickList[5];
		List<float> breaks = new List<float>();
		List<Point> unions = new List<Point>();
		int unionStart = -1;
		internal int reportHeaderEnd;
		bool correctImportBrickBounds = true;
		internal int area = FlowArea;
		internal LinkBase link;
		public event EventHandler AfterCreated, ContentChanged;
		public Document(PrintingSystem ps) {
			this.ps = ps;
			ClearAreas();
		}
		public PageList Pages { get { return pages; } }
		public bool CorrectImportBrickBounds { get { return correctImportBrickBounds; } set { correctImportBrickBounds = value; } }
		/// <summary>
		/// The page less its margins, in page coordinates.
		/// </summary>
		public RectangleF UsefulPageRect {
			get {
				SizeF size = ps.PageSettings.PageSize;
				MarginsF m = ps.PageSettings.MarginsF;
				return new RectangleF(m.Left, m.Top, size.Width - m.Left - m.Right, size.Height - m.Top - m.Bottom);
			}
		}
		/// <summary>
		/// The list of the area the link is writing.
		/// </summary>
		protected internal virtual BrickList Bricks { get { return areas[area]; } }
		public virtual PointF BaseOffset { get { return Bricks.BaseOffset; } set { Bricks.BaseOffset = value; } }
		protected internal virtual RectangleF PageHeadBounds {
			get { RectangleF r = UsefulPageRect; return new RectangleF(r.X, 0, r.Width, r.Top); }
		}
		protected internal virtual RectangleF PageFootBounds {
			get { RectangleF r = UsefulPageRect; return new RectangleF(r.X, r.Bottom, r.Width, ps.PageSettings.PageSize.Height - r.Bottom); }
		}
		protected internal virtual float MinPageHeight { get { return 0; } }
		protected internal virtual float MinPageWidth { get { return 0; } }
		protected internal virtual void AddBrick(Brick brick) {
			Bricks.Add(brick);
		}
		public virtual void UpdateBaseOffset() {
			Bricks.UpdateBaseOffset();
		}
		void ClearAreas() {
			for(int i = 0; i < areas.Length; i++)
				areas[i] = new BrickList();
		}
		protected internal virtual void ClearContent() {
			ClearAreas();
			breaks.Clear();
			unions.Clear();
			pages.Clear();
		}
		protected internal virtual void InsertPageBreak(float pos) {
			breaks.Add(BaseOffset.Y + pos);
		}
		/// <summary>
		/// After a build, the link that made the document takes the new settings and builds again.
		/// </summary>
		protected internal virtual void OnPageSettingsChanged() {
			if(link != null) {
				link.UpdatePageSettings();
				link.CreateDocument();
			}
		}
		protected void OnAfterCreate() {
			if(AfterCreated != null)
				AfterCreated(this, EventArgs.Empty);
		}
		protected void OnContentChanged() {
			if(ContentChanged != null)
				ContentChanged(this, EventArgs.Empty);
		}
		internal void BeginUnion() {
			unionStart = areas[FlowArea].Count;
		}
		internal void EndUnion() {
			if(unionStart >= 0)
				unions.Add(new Point(unionStart, areas[FlowArea].Count));
			unionStart = -1;
		}
		protected internal virtual void End() {
			CreatePages();
			OnAfterCreate();
			OnContentChanged();
		}
		/// <summary>
		/// Cuts the flow into pages of the useful height less the detail header and footer. A run
		/// of bricks that would cross the page bottom, or that follows a page break, starts a new
		/// page; bricks of one union, or of one top, form one run.
		/// </summary>
		void CreatePages() {
			pages.Clear();
			BrickList flow = areas[FlowArea];
			RectangleF useful = UsefulPageRect;
			float headHeight = areas[DetailHeaderArea].Bounds.Bottom;
			float footHeight = areas[DetailFooterArea].Bounds.Bottom;
			useful.Width = Math.Max(useful.Width, MinPageWidth);
			float height = Math.Max(useful.Height - headHeight - footHeight, MinPageHeight);
			BrickList pageBricks = null;
			float top = 0;
			int b = 0;
			for(int i = 0; i < flow.Count; ) {
				int end = GetRunEnd(flow, i, height);
				RectangleF r = flow.GetBounds(i, end);
				bool broken = false;
				while(b < breaks.Count && breaks[b] <= r.Top)
					broken |= breaks[b++] > top;
				if(pageBricks == null || broken || r.Bottom > top + height && r.Top > top) {
					if(pageBricks != null)
						AddPage(pageBricks, top, useful, headHeight, height, footHeight);
					top = pageBricks == null ? 0 : r.Top;
					pageBricks = new BrickList();
				}
				for(; i < end; i++)
					pageBricks.Add(flow[i]);
			}
			AddPage(pageBricks, top, useful, headHeight, height, footHeight);
		}
		int GetRunEnd(BrickList flow, int i, float height) {
			int end = i + 1;
			foreach(Point union in unions)
				if(union.X <= i && i < union.Y && flow.GetBounds(union.X, union.Y).Height <= height)
					end = Math.Max(end, union.Y);
			float top = ((CustomBrick)flow[i]).Rect.Top;
			while(end < flow.Count && ((CustomBrick)flow[end]).Rect.Top == top)
				end++;
			return end;
		}
		/// <summary>
		/// On the first page the report header's bricks stand at the top, the detail header under them.
		/// </summary>
		void AddPage(BrickList bricks, float top, RectangleF useful, float headHeight, float height, float footHeight) {
			Page page = new Page(ps);
			page.Rect = new RectangleF(PointF.Empty, ps.PageSettings.PageSize);
			BrickList reportHeader = new BrickList();
			if(pages.Count == 0 && bricks != null) {
				reportHeader.AddRange(bricks.GetRange(0, Math.Min(reportHeaderEnd, bricks.Count)));
				bricks.RemoveRange(0, reportHeader.Count);
			}
			float reportHeaderHeight = reportHeader.Bounds.Bottom;
			AddComposite(page, reportHeader, 0, new RectangleF(useful.X, useful.Y, useful.Width, reportHeaderHeight));
			AddComposite(page, bricks, -top, new RectangleF(useful.X, useful.Y + headHeight, useful.Width, height));
			AddComposite(page, areas[DetailHeaderArea], 0, new RectangleF(useful.X, useful.Y + reportHeaderHeight, useful.Width, headHeight));
			AddComposite(page, areas[DetailFooterArea], 0, new RectangleF(useful.X, useful.Y + headHeight + height, useful.Width, footHeight));
			page.headBricks = areas[PageHeadArea];
			page.footBricks = areas[PageFootArea];
			pages.Add(page);
		}
		static void AddComposite(Page page, BrickList bricks, float dy, RectangleF rect) {
			CompositeBrick brick = page.CreateBrick(bricks, 0, dy);
			if(brick != null) {
				brick.Rect = rect;
				page.Add(brick);
			}
		}
	}
}
