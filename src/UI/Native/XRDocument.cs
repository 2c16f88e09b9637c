/*
 * Lays out a report as a grid of printed pages, one band at a time. Builder.CreateDocument clears
 * the printing system and writes the report header, page header, detail, and report footer. After
 * each band, UpdatePageContent cuts that band's bricks into rows of side-by-side XRPage objects in
 * a PageTable. Each row carries a PageInfo that lists the top and bottom bands to repeat on it.
 * Those repeated bands (page header and footer, the innermost group header and footer) and the
 * margin bands are written at the end. DocumentState lets a band that spilled over be laid out
 * again, starting on a new page.
 */
using System;
using System.Collections;
using System.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Native;

namespace DevExpress.XtraReports.UI.Native {
	public partial class XRDocument : Document {
		/// <summary>
		/// Drives one build of the report into its XRDocument. Band infos reserve page space, and
		/// the group header and footer infos are swapped as groups open and close.
		/// </summary>
		public class Builder {
			/// <summary>
			/// Added to the page, group and footer band heights in MinPageHeight, and used as the
			/// starting height when those heights are clamped in CreateBandInfos.
			/// </summary>
			private static readonly SizeF MinPageSize;
			public static bool IsActiveBand(Band band) {
				return band != null && band.Visible;
			}
			private XtraReport report;
			private PrintingSystem ps;
			private XRDocument document;
			private XRWriteInfo writeInfo;
			private DetailWriter detailWriter;
			private bool groupMode = false;
			/// <summary>
			/// Placeholders with no band. BandList.Add ignores them, so a report without the band
			/// reserves no space for it.
			/// </summary>
			private BandInfo pageHeaderInfo = new BandInfo(null);
			private BandInfo pageFooterInfo = new BandInfo(null);
			private BandInfo topMarginInfo = new BandInfo(null);
			private BandInfo bottomMarginInfo = new BandInfo(null);
			private DBBandInfo groupHeaderInfo = new DBBandInfo(null);
			private DBBandInfo groupFooterInfo = new DBBandInfo(null);
			
			/// <summary>
			/// While set, AddBrick sends bricks to SecondaryBricks instead of the band's own lists.
			/// </summary>
			bool secondaryBandMode = false;
			/// <summary>
			/// The two counts around the report header show whether it produced any bricks, which
			/// CreatePageHeaderBand checks.
			/// </summary>
			int brickCountBeforeReportHeader = 0;
			int brickCountAfterReportHeader = 0;

			Band currentBand;
			public Band CurrentBand { get { return currentBand; } }

			public bool SecondaryBandMode { get { return secondaryBandMode; } }
			/// <summary>
			/// Page breaks are recorded only while an ordinary band is being written, and never for
			/// the page header or a repeated band.
			/// </summary>
			internal bool CanAddPageBreak { get { return IsActiveBand(CurrentBand) && CurrentBand.BandKind != BandKind.PageHeader && !SecondaryBandMode; } }
			internal BandInfo TopMarginInfo { get { return topMarginInfo; } }
			public float MinPageHeight {
				get { return MinPageSize.Height + pageHeaderInfo.Height + pageFooterInfo.Height + groupHeaderInfo.Height + groupFooterInfo.Height; }
			}
			public float MinPageWidth {
				get { return MinPageSize.Width; }
			}

			/// <summary>
			/// Registers itself with the document, which then reads builder state in AddBrick,
			/// InsertPageBreak and the page size overrides.
			/// </summary>
			public Builder(XtraReport report) {
				this.report = report;
				this.ps = report.PrintingSystem;
				this.document = (XRDocument)ps.Document;
				document.SetBuilder(this);
			}
			/// <summary>
			/// The page header is not reserved while the report header or page header itself is
			/// written. The group header repeats only when the last row did not end at a forced
			/// page break. Bands with no space left were stored with a non-positive height and are
			/// dropped by BandList.Add.
			/// </summary>
			void UpdatePageInfo(PageInfo pageInfo) {
				if(currentBand.BandKind != BandKind.ReportHeader && currentBand.BandKind != BandKind.PageHeader)
					pageInfo.TopBands.Add(pageHeaderInfo);
				pageInfo.BottomBands.Add(pageFooterInfo);
				if(groupMode) {
					PageRow lastRow = document.pageTable.Last;
					if(lastRow != null && !lastRow.PgInfo.NextPage)
						pageInfo.TopBands.Add(groupHeaderInfo);
					pageInfo.BottomBands.Add(groupFooterInfo);
				}
			}
			PageInfo CreatePageInfo() {
				PageInfo pageInfo = new PageInfo(document.GetUsefulPageRect());
				UpdatePageInfo(pageInfo);
				return pageInfo;
			}
			/// <summary>
			/// Order matters: content is cleared and Begin called before page settings and band
			/// heights are read. CreateBandInfos uses the useful page rect, which depends on the
			/// page settings just applied.
			/// </summary>
			void BeforeCreateDocument(bool applyPageSettings) {				
				ps.Graph.PageUnit = GraphicsUnit.Document;
				ps.ClearContent();
				ps.Begin();
				if(applyPageSettings)
					report.ApplyPageSettings(ps.PageSettings);
				writeInfo = new XRWriteInfo(ps, report.Dpi);
				report.BeforeCreateDocument(report);
				detailWriter = DetailWriter.CreateInstance(report, ps);
				CreateBandInfos();
			}
			BandInfo CreateBandInfo(Band band, ref float currentHeight, float maxHeight) {
				return CreateBandInfo(band, ref currentHeight, maxHeight, false);
			}
			/// <summary>
			/// Converts the band height to document units and clamps it so the running total never
			/// passes maxHeight. Example: with 900 already used of 1000, a 300-unit band gets 100.
			/// Once the total reaches the limit, later bands get zero or less, and BandList.Add
			/// rejects them.
			/// </summary>
			BandInfo CreateBandInfo(Band band, ref float currentHeight, float maxHeight, bool db) {
				float height = GraphicsUnitConverter.Convert(band.Height, band.Dpi, GraphicsDpi.Document);
				if(currentHeight + height > maxHeight)
					height = maxHeight - currentHeight;
				currentHeight += height;
				return db ? new DBBandInfo(band, height) : new BandInfo(band, height);
			}
			/// <summary>
			/// Repeated bands share one height budget in this order: page header, page footer,
			/// first group header, first group footer. Margin bands are instead capped by their own
			/// margin size and do not use the budget.
			/// </summary>
			void CreateBandInfos() {
				float pageHeight = document.GetUsefulPageRect().Height;
				float currentHeight = MinPageSize.Height;
				float marginHeight = 0;
				Band band = report.Bands[BandKind.PageHeader];
				if(IsActiveBand(band))
					pageHeaderInfo = CreateBandInfo(band, ref currentHeight, pageHeight);
				band = report.Bands[BandKind.PageFooter];
				if(IsActiveBand(band))
					pageFooterInfo = CreateBandInfo(band, ref currentHeight, pageHeight);
				XRGroupCollection collection = report.Bands.GroupCollection;
				if(collection.Count > 0) {
					band = collection[0].Header;
					if(IsActiveBand(band))
						groupHeaderInfo = (DBBandInfo)CreateBandInfo(band, ref currentHeight, pageHeight, true);
					band = collection[0].Footer;
					if(IsActiveBand(band))
						groupFooterInfo = (DBBandInfo)CreateBandInfo(band, ref currentHeight, pageHeight, true);
				}
				band = report.Bands[BandKind.TopMargin];
				if(IsActiveBand(band)) {
					marginHeight = GraphicsUnitConverter.Convert(band.Height, band.Dpi, GraphicsDpi.Document);
					marginHeight = Math.Min(marginHeight, ps.PageSettings.MarginsF.Top);
					topMarginInfo = new BandInfo(band, marginHeight);
				}
				band = report.Bands[BandKind.BottomMargin];
				if(IsActiveBand(band)) {
					marginHeight = GraphicsUnitConverter.Convert(band.Height, band.Dpi, GraphicsDpi.Document);
					marginHeight = Math.Min(marginHeight, ps.PageSettings.MarginsF.Bottom);
					bottomMarginInfo = new BandInfo(band, marginHeight);
				}
			}
			void AfterCreateDocument() {
				report.AfterCreateDocument(report);
				ps.End();
			}
			/// <summary>
			/// The header spilled over several pages. Roll back, drop the group footer from the
			/// last kept row, and lay the band out again starting on a new page without a repeated
			/// group header above it.
			/// </summary>
			void ReCreateGroupHeaderBand() {
				document.RestoreState();
				PageRow lastRow = document.pageTable.Last;
				if(lastRow != null)
					lastRow.PgInfo.BottomBands.Remove(groupFooterInfo);
				PageInfo pageInfo = CreatePageInfo();
				pageInfo.TopBands.Remove(groupHeaderInfo);
				document.UpdatePageContent(pageInfo, true);
			}
			/// <summary>
			/// The footer spilled over. Roll back, re-add the group footer to the last kept row's
			/// bottom bands, and lay the band out again starting on a new page.
			/// </summary>
			void ReCreateGroupFooterBand() {
				document.RestoreState();
				PageRow lastRow = document.pageTable.Last;
				if(lastRow != null)
					lastRow.PgInfo.BottomBands.Add(groupFooterInfo);
				document.UpdatePageContent(CreatePageInfo(), true);
			}
			/// <summary>
			/// UpdatePageContent returns the number of page rows the band took up. More than one
			/// means it crossed a page boundary, and a group band is then redone. The bricks and
			/// breaks are cleared afterwards because they hold only the band just placed, while
			/// allBricks keeps every brick.
			/// </summary>
			void AfterWriteBand() {
				int pageCount = document.UpdatePageContent(CreatePageInfo(), false);
				if(pageCount > 1) {
					if(groupHeaderInfo.HasBand(currentBand))
						ReCreateGroupHeaderBand();
					else
					if(groupFooterInfo.HasBand(currentBand))
						ReCreateGroupFooterBand();
				}
				document.ClearBricks();
				document.ClearPageBreaks();
			}
			/// <summary>
			/// Pages are finalised per row, copied into Pages, and then pages with no inner content
			/// are dropped.
			/// </summary>
			void AfterCreateBands() {
				document.AfterCreate();
				document.FillPages();
				document.PurgeEmptyPages();			
			}
			void CreateReportHeaderBand() {
				brickCountBeforeReportHeader = document.AllBricks.Count;
				WriteBand(report.Bands[BandKind.ReportHeader]);
				brickCountAfterReportHeader = document.AllBricks.Count;
			}
			void CreateReportFooterBand() {
				WriteBand(report.Bands[BandKind.ReportFooter]);
			}
			/// <summary>
			/// The page header repeats on later pages through the top bands. It is written here as
			/// a normal band only when the report header produced bricks and the header still fits
			/// above the bottom of the last row's first page.
			/// </summary>
			void CreatePageHeaderBand() {
				if(brickCountAfterReportHeader > brickCountBeforeReportHeader) {
					PageRow lastRow = document.pageTable.Last;
					if(lastRow != null && lastRow.Count > 0) {
						float offsetY = document.BaseOffset.Y;
						float top = lastRow[0].Rect.Bottom;
						float height = pageHeaderInfo.Height;
						if(offsetY + height < top) 
							WriteBand(report.Bands[BandKind.PageHeader]);
					}
				}
			}
			internal void CreateGroupHeaderBand(Band band, int groupIndex, int rowIndex) {
				if(groupIndex == 0) {
					// Only the innermost group (index 0) is repeated on pages; its header keeps
					// the data row it was written at so repeats show that row.
					groupHeaderInfo = groupHeaderInfo.Clone(rowIndex);
					SetGroupModeOn();
				}
				WriteBand(band);
			}
			/// <summary>
			/// The closing footer info gets the row it belongs to, so rows that already list it
			/// render that row. A fresh info with row -1 then takes its place for the next group.
			/// </summary>
			internal void CreateGroupFooterBand(Band band, int groupIndex, int rowIndex) {
				if(groupIndex == 0) {
					groupFooterInfo.RowIndex = rowIndex;
					groupFooterInfo = groupFooterInfo.Clone(-1);
					SetGroupModeOff();
				}
				WriteBand(band);

			}
			/// <summary>
			/// Also reserves the group footer on the current last row, unless that row ended at a
			/// forced break.
			/// </summary>
			void SetGroupModeOn() {
				if(!groupMode) {
					groupMode = true;
					PageRow lastRow = document.pageTable.Last;
					if(lastRow != null && !lastRow.PgInfo.NextPage) {
						lastRow.PgInfo.BottomBands.Add(groupFooterInfo);
					}
				}
			}
			/// <summary>
			/// BandList.Remove matches by Band, so removing the new clone also removes the older
			/// footer info added by SetGroupModeOn.
			/// </summary>
			void SetGroupModeOff() {
				if(groupMode) {
					groupMode = false;
					PageRow lastRow = document.pageTable.Last;
					if(lastRow != null && !lastRow.PgInfo.NextPage) {
						lastRow.PgInfo.BottomBands.Remove(groupFooterInfo);
					}
				}
			}
			void CreateDetailBand() {
				if(detailWriter != null)
					detailWriter.WriteTo(writeInfo);
			}			
			/// <summary>
			/// The top margin band goes above the useful area, offset upward by the top margin. The
			/// bottom margin band starts at the useful rect's bottom.
			/// </summary>
			void CreateTopMarginBand() {
				document.AfterCreateSecondaryContent(topMarginInfo, -ps.PageSettings.MarginsF.Top, true);
			}
			void CreateBottomMarginBand() {
				document.AfterCreateSecondaryContent(bottomMarginInfo, 0, false);
			}
			/// <summary>
			/// Repeated top and bottom bands of every row come first, then the margin bands across
			/// all rows.
			/// </summary>
			void CreateSecondaryBands() {
				document.AfterCreateSecondaryContent();
				CreateTopMarginBand();
				CreateBottomMarginBand();
			}
			/// <summary>
			/// Moves the data source only for a valid, different row. Example: current row 5,
			/// target 2 calls OffsetRowIndex(-3). Negative or out-of-range indexes leave the data
			/// where it is.
			/// </summary>
			void SetDBRowIndex(int rowIndex) {
				if(rowIndex < 0)
					return;
				IXRData xrData = report.XRData;
				if(rowIndex == xrData.RowIndex)
					return;
				if(rowIndex >= xrData.RowCount)
					return;
				xrData.OffsetRowIndex(rowIndex - xrData.RowIndex);
			}

			/// <summary>
			/// Inactive bands are skipped. currentBand is cleared even when writing throws, so
			/// CanAddPageBreak and UpdatePageInfo never see a stale band.
			/// </summary>
			internal void WriteBand(Band band) {
				if(!IsActiveBand(band))
					return;
				currentBand = band;
				try {
					band.WriteContent(writeInfo);
					AfterWriteBand();
				}
				finally {
					currentBand = null;
				}
			}
			/// <summary>
			/// Writes a repeated band with its bricks sent to SecondaryBricks, positioned on the
			/// data row stored in the band info. The previous row and the normal brick mode are
			/// restored even on failure.
			/// </summary>
			internal void WriteSecondaryBand(BandInfo bandInfo) {
				Band band = bandInfo.Band;
				if(!IsActiveBand(band))
					return;
				secondaryBandMode = true;
				int beforeRowIndex = report.XRData.RowIndex;
				SetDBRowIndex(bandInfo.RowIndex);
				try {
					band.WriteContentWithoutVerticalSpan(writeInfo);
				}
				finally {
					SetDBRowIndex(beforeRowIndex);
					secondaryBandMode = false;
				}
			}
			public void CreateDocument() {
				CreateDocument(false);
			}
			/// <summary>
			/// reCreate is true when page settings change, so the report's own settings are not
			/// applied again over the new ones. AfterCreateDocument runs even if a band throws, so
			/// End always pairs with Begin.
			/// </summary>
			public void CreateDocument(bool reCreate) {
				if(ps == null)
					return;
				BeforeCreateDocument(!reCreate);
				try {
					CreateReportHeaderBand();
					CreatePageHeaderBand();
					CreateDetailBand();
					CreateReportFooterBand();
					CreateSecondaryBands();
					AfterCreateBands();
				} finally {
					AfterCreateDocument();
				}
			}
		}
		/// <summary>
		/// One horizontal strip of pages that share the same vertical range, together with the
		/// PageInfo used to build them.
		/// </summary>
		class PageRow : ArrayList {
			static bool FindBrick(CustomBrick brick, BrickList bricks) {
				foreach(CustomBrick customBrick in bricks) {
					if(customBrick == brick) {
						return true;
					}
				}
				return false;
			}
			PageInfo pageInfo = new PageInfo(RectangleF.Empty);
			public PageInfo PgInfo { get { return pageInfo; } }
			public bool IsEmpty {
				get {
					for(int i = 0; i < Count; i++)
						if(!this[i].IsEmpty)
							return false;
					return true;
				}
			}
			public new XRPage this[int index] { get { return (XRPage)base[index]; } }
			public PageRow(PageInfo pageInfo) {
				if(pageInfo != null)
					this.pageInfo = pageInfo;
			}
			/// <summary>
			/// With no pages this returns float.MaxValue.
			/// </summary>
			float GetMinPageBottom() {
				float bottom = float.MaxValue;
				for(int i = 0; i < Count; i++)
					bottom = Math.Min(bottom, this[i].Rect.Bottom);
				return bottom;
			}
			/// <summary>
			/// Top bands stack downward from the useful rect top. Each one starts where the
			/// previous ended.
			/// </summary>
			void AfterCreateTopBands(XRDocument document) {
				float currentTop = 0;
				for(int i = 0; i < pageInfo.TopBands.Count; i++) {
					BandInfo bandInfo = pageInfo.TopBands[i];
					if(bandInfo != null) {
						PointF location = new PointF(pageInfo.UsefulRect.X,
													pageInfo.UsefulRect.Y + currentTop);
						AfterCreateBands(document, bandInfo, location);
						currentTop += bandInfo.Height;
					}
				}
			}
			/// <summary>
			/// Bottom bands stack upward. Example: bottom 1000 with heights 50 then 30 places them
			/// at 950 and 920.
			/// </summary>
			void AfterCreateBottomBands(XRDocument document) {
				float currentBottom = 0;
				for(int i = 0; i < pageInfo.BottomBands.Count; i++) {
					BandInfo bandInfo = pageInfo.BottomBands[i];
					if(bandInfo != null) {
						currentBottom += bandInfo.Height;
						PointF location = new PointF(pageInfo.UsefulRect.X,
													pageInfo.UsefulRect.Bottom - currentBottom);
						AfterCreateBands(document, bandInfo, location);
					}
				}
			}
			/// <summary>
			/// The band is written once into SecondaryBricks and handed to every page in the row.
			/// The list is then disposed and cleared so the next band starts empty.
			/// </summary>
			void AfterCreateBands(XRDocument document, BandInfo bandInfo, PointF location) {
				if(bandInfo == null || document == null)
					return;
				document.builder.WriteSecondaryBand(bandInfo);
				try {
					for(int i = 0; i < Count; i++)
						this[i].AfterCreateSecondaryContent(document.SecondaryBricks, location, bandInfo.Height);
				}
				finally {
					document.ClearSecondaryBricks();
				}
			}
			public int Add(XRPage page) {
				if(page == null)
					return -1;
				return base.Add(page);
			}
			public void FillPages(PageList pages) {
				if(pages == null)
					return;
				for(int i = 0; i < Count; i++)
					pages.Add(this[i]);
			}
			/// <summary>
			/// All pages in the row are cut to the shortest page bottom. That bottom is where the
			/// next row begins.
			/// </summary>
			public float UpdatePageBottom() {
				float minBottom = GetMinPageBottom();
				for(int i = 0; i < Count; i++)
					this[i].UpdateBottom(minBottom);
				return minBottom;
			}
			public void AfterCreate() {
				for(int i = 0; i < Count; i++)
					this[i].AfterCreate(PgInfo.UsefulArea);
			}
			public void AfterCreateSecondaryContent(XRDocument document, BandInfo bandInfo, float yOffset, bool fromTop) {
				if(pageInfo == null || bandInfo == null || document == null)
					return;
				PointF location = new PointF(pageInfo.UsefulRect.X,
											fromTop ? pageInfo.UsefulRect.Top : pageInfo.UsefulRect.Bottom);
				location.Y += yOffset;
				AfterCreateBands(document, bandInfo, location);
			}
			public void AfterCreateSecondaryContent(XRDocument document) {				
				if(pageInfo == null || document == null)
					return;
				AfterCreateTopBands(document);
				AfterCreateBottomBands(document);
			}
			/// <summary>
			/// Merges the row's page bricks into the given list, comparing by reference. This lets
			/// a reopened row be laid out again together with the new band.
			/// </summary>
			public void UpdateBrickList(BrickList bricks) {
				for(int i = 0; i < Count; i++) {
					foreach(CustomBrick brick in this[i].Bricks) {
						if(!FindBrick(brick, bricks)) {
							bricks.Add(brick);
						}
					}
				}
			}
		}
		/// <summary>
		/// Rows of pages in top-to-bottom order. Last is null when the table is empty.
		/// </summary>
		class PageTable : ArrayList {
			public new PageRow this[int index] { get { return (PageRow)base[index]; } }
			public PageRow Last { get { return Count > 0 ? this[Count - 1] : null; } }
			public PageRow Add(PageInfo pageInfo) {
				if(pageInfo == null)
					return null;
				PageRow row = new PageRow(pageInfo);
				Add(row);
				return row;
			}
			public void Add(PageRow pageRow) {
				if(pageRow != null)
					base.Add(pageRow);
			}
			public void Remove(PageRow row) {
				base.Remove(row);
			}
			public void RemoveLast() {
				if(Count > 0)
					RemoveAt(Count - 1);
			}
			public override void Clear() {
				for(int i = 0; i < Count; i++)
					if(this[i] != null)
						this[i].Clear();
				base.Clear();
			}
			public void FillPages(PageList pages) {
				if(pages == null)
					return;
				pages.Clear();
				for(int i = 0; i < Count; i++)
					this[i].FillPages(pages);
			}
			public void AfterCreate() {
				for(int i = 0; i < Count; i++)
					this[i].AfterCreate();
			}
			public void AfterCreateSecondaryContent(XRDocument document, BandInfo bandInfo, float yOffset, bool fromTop) {
				if(bandInfo == null || document == null)
					return;
				for(int i = 0; i < Count; i++)
					this[i].AfterCreateSecondaryContent(document, bandInfo, yOffset, fromTop);
			}
			public void AfterCreateSecondaryContent(XRDocument document) {
				if(document == null)
					return;
				for(int i = 0; i < Count; i++)
					this[i].AfterCreateSecondaryContent(document);
			}
		}
		/// <summary>
		/// Forced break positions for the current band, in document coordinates and in the order
		/// they were inserted. Negative values are ignored.
		/// </summary>
		class PageBreakList : ArrayList {
			public new float this[int index] { get { return (float)base[index]; } }
			public int Add(float value) {
				if(value < 0)
					return -1;
				return base.Add(value);
			}
			/// <summary>
			/// Uses the first break below the page rect bottom. Example: rect 100 to 1100 with a
			/// break at 600 becomes 100 to 600 and is marked NextPage. A break at or above the top
			/// is discarded and the next one is tried. With no usable break, NextPage is false.
			/// </summary>
			public void Apply(PageInfo pageInfo) {
				if(pageInfo == null)
					return;
				if(Count > 0) {
					float breakValue = this[0];
					if(breakValue < pageInfo.Rect.Bottom) {
						RemoveAt(0);
						if(breakValue > pageInfo.Rect.Top) {
							RectangleF rect = pageInfo.Rect;
							rect.Height = breakValue - rect.Top;
							pageInfo.Rect = rect;
							pageInfo.NextPage = true;
						} else {
							Apply(pageInfo);
						}
						return;
					}
				}
				pageInfo.NextPage = false;
			}
		}
		public partial class PageInfo : ICloneable {
			bool needCalculateUsefulArea = true;
			RectangleF usefulRect = RectangleF.Empty;
			BandList topBands = new BandList();
			BandList bottomBands = new BandList();
			RectangleF usefulArea = RectangleF.Empty;
			RectangleF rect = RectangleF.Empty;
			bool nextPage = false;
			public BandList TopBands { get { return topBands; } }
			public BandList BottomBands { get { return bottomBands; } }
			/// <summary>
			/// Cached useful rect minus the top band heights at the top and the bottom band heights
			/// at the bottom. Example: Y 0 and height 1000 with 100 above and 50 below gives Y 100
			/// and height 850. The cache is reset when UsefulRect or either band list changes.
			/// </summary>
			public RectangleF UsefulArea {
				get {
					if(needCalculateUsefulArea) {
						usefulArea = CalculateUsefulArea(usefulRect);
						needCalculateUsefulArea = false;
					}
					return usefulArea;
				}
			}
			public RectangleF Rect { get { return rect; } set { rect = value; } }
			public RectangleF UsefulRect { get { return usefulRect; } set { usefulRect = value; needCalculateUsefulArea = true; } }
			public bool NextPage { get { return nextPage; } set { nextPage = value; } }
			public PageInfo(RectangleF usefulRect) {
				this.usefulRect = usefulRect;
				topBands.OnChanged += new EventHandler(Bands_Changed);
				bottomBands.OnChanged += new EventHandler(Bands_Changed);
			}
			void Bands_Changed(object sender, EventArgs e) {
				needCalculateUsefulArea = true;
			}
			RectangleF CalculateUsefulArea(RectangleF usefulRect) {
				float height = topBands.Height;
				if(height > 0) {
					usefulRect.Y += height;
					usefulRect.Height -= height;
				}
				height = bottomBands.Height;
				if(height > 0) {
					usefulRect.Height -= height;
				}
				return usefulRect;
			}
			/// <summary>
			/// Moves the rect right by its own width to the next page across.
			/// </summary>
			public void OffsetRect() {
				RectangleF rect = this.rect;
				rect.Offset(rect.Width, 0);
				this.rect = rect;
			}
			/// <summary>
			/// usefulRect is not copied here. Clone passes it to the constructor instead.
			/// </summary>
			public void Assign(PageInfo pageInfo) {
				if(pageInfo == null)
					return;
				this.topBands.Assign(pageInfo.TopBands);
				this.bottomBands.Assign(pageInfo.BottomBands);
				this.rect = pageInfo.Rect;
				this.nextPage = pageInfo.NextPage;
			}
			public object Clone() {
				PageInfo pageInfo = new PageInfo(usefulRect);
				pageInfo.Assign(this);
				return pageInfo;
			}
			public PageInfo Clone(float top) {
				PageInfo pageInfo = (PageInfo)Clone();
				pageInfo.UpdateRect(top);
				return pageInfo;
			}
		}
		public class BandInfo : ICloneable {
			Band band = null;
			float height = 0;
			public event EventHandler OnChanged;
			public Band Band { get { return band; } }
			/// <summary>
			/// Non-positive heights are ignored. A real change notifies any BandList holding this
			/// info, which resets its cached height.
			/// </summary>
			public float Height { get { return height; } set { if(value <= 0) return; height = value; RaiseChanged(); } }
			/// <summary>
			/// Plain bands have no data row. Only DBBandInfo stores one.
			/// </summary>
			public virtual int RowIndex { get { return -1; } set { } }
			public BandInfo(Band band) {
				this.band = band;
			}
			public BandInfo(Band band, float height)
				: this(band) {
				this.height = height;
			}
			protected void RaiseChanged() {
				if(OnChanged != null)
					OnChanged(this, EventArgs.Empty);
			}
			protected virtual BandInfo CreateSelf() {
				return new BandInfo(null);
			}
			/// <summary>
			/// False when either side has no band, so placeholders never match.
			/// </summary>
			public bool HasBand(Band band) {
				return band != null && this.band != null && this.band == band;
			}
			public virtual void Assign(BandInfo bandInfo) {
				if(bandInfo == null)
					return;
				this.band = bandInfo.Band;
				this.height = bandInfo.Height;
				RaiseChanged();
			}
			/// <summary>
			/// CreateSelf keeps the subtype, so a DBBandInfo clone keeps its row index.
			/// </summary>
			public object Clone() {
				BandInfo bandInfo = CreateSelf();
				bandInfo.Assign(this);
				return bandInfo;
			}
		}		
		public class DBBandInfo : BandInfo {
			int rowIndex = -1;
			public override int RowIndex { 
				get { return rowIndex; } 
				// Negative values are ignored, so the public setter can never reset the row to -1.
				set { if(value < 0) return; rowIndex = value; RaiseChanged(); } 				
			}
			public DBBandInfo(Band band) : base(band) {}
			public DBBandInfo(Band band, float height) : base(band, height) {}
			public DBBandInfo(Band band, float height, int rowIndex) : base(band, height) {
				if(rowIndex >= 0)
					this.rowIndex = rowIndex;
			}
			protected override BandInfo CreateSelf() {
				return new DBBandInfo(null);
			}
			/// <summary>
			/// Copies nothing from a plain BandInfo.
			/// </summary>
			public override void Assign(BandInfo bandInfo) {
				if(bandInfo == null || !(bandInfo is DBBandInfo))
					return;
				DBBandInfo dbBandInfo = (DBBandInfo)bandInfo;
				this.rowIndex = dbBandInfo.RowIndex;
				base.Assign(bandInfo);
			}
			/// <summary>
			/// Sets the field directly, so -1 is allowed here and no change event is raised.
			/// </summary>
			public DBBandInfo Clone(int rowIndex) {
				DBBandInfo dbBandInfo = (DBBandInfo)Clone();
				dbBandInfo.rowIndex = rowIndex;
				return dbBandInfo;
			}
		}
		/// <summary>
		/// Keeps the summed height of its band infos cached, with -1 meaning not yet computed. A
		/// change to any contained info resets the cache and notifies the owning PageInfo.
		/// </summary>
		public class BandList : ArrayList {
			bool updateMode = false;
			float height = -1;
			public event EventHandler OnChanged;			
			public new BandInfo this[int index] { get { return (BandInfo)base[index]; } }
			public float Height {
				get {
					if(height < 0)
						CalculateHeight();
					return height;
				}
			}
			void CalculateHeight() {
				height = 0;
				for (int i = 0; i < Count; i++)
					height += this[i].Height;
			}
			void BeginUpdate() {
				updateMode = true;
			}
			void EndUpdate() {
				updateMode = false;
				RaiseChanged();
			}
			void RaiseChanged() {
				if(OnChanged != null && !updateMode)
					OnChanged(this, EventArgs.Empty);
			}
			void BandInfo_Changed(object sender, EventArgs e) {
				height = -1;
				RaiseChanged();
			}
			void SetChangedHandler(BandInfo bandInfo) {
				if(bandInfo == null) return;
				bandInfo.OnChanged += new EventHandler(BandInfo_Changed);
			}
			void FreeChangedHandler(BandInfo bandInfo) {
				if(bandInfo == null) return;
				bandInfo.OnChanged -= new EventHandler(BandInfo_Changed);
			}
			/// <summary>
			/// Infos without a band or with no height are skipped. Duplicates are not checked, so
			/// the same info added twice counts its height twice.
			/// </summary>
			public void Add(BandInfo bandInfo) {
				if(bandInfo == null)
					return;
				if(bandInfo.Band == null || bandInfo.Height <= 0)
					return;
				base.Add(bandInfo);
				SetChangedHandler(bandInfo);
				height = -1;
				RaiseChanged();
			}
			/// <summary>
			/// Removes every info for the given band and raises one change event, even when nothing
			/// matched.
			/// </summary>
			public void Remove(Band band) {
				for (int i = 0; i < Count; ) {
					BandInfo bandInfo = this[i];
					if(bandInfo.Band == band) {
						FreeChangedHandler(bandInfo);
						RemoveAt(i);
						height = -1;
					} else i++;
				}
				RaiseChanged();
			}
			public void Remove(BandInfo bandInfo) {
				if(bandInfo == null)
					return;
				FreeChangedHandler(bandInfo);
				Remove(bandInfo.Band);
			}
			public override void Clear() {
				for (int i = 0; i < Count; i++)
					FreeChangedHandler(this[i]);
				base.Clear();
				height = -1;
				RaiseChanged();
			}
			/// <summary>
			/// Events are held back during the copy, and EndUpdate raises exactly one.
			/// </summary>
			public void Assign(BandList bandList) {
				BeginUpdate();
				try {
					Clear();
					for(int i = 0; i < bandList.Count; i++)
						Add(bandList[i]);
				} finally {
					EndUpdate();
				}
			}
		}
		/// <summary>
		/// Snapshot taken before each band is placed, so a spilled band can be rolled back.
		/// </summary>
		class DocumentState {
			static void CopyBricks(BrickList fromBricks, BrickList toBricks) {
				if(fromBricks == null || toBricks == null)
					return;
				toBricks.Clear();
				for(int i = 0; i < fromBricks.Count; i++)
					toBricks.Add(fromBricks[i]);
			}
			PageRow lastRow = null;
			public PageRow LastRow { get { return lastRow; } }
			BrickList lastBricks = new BrickList();
			public BrickList LastBricks { get { return lastBricks; } }
			int rowCount = 0;
			public DocumentState(XRDocument document) {
				Save(document);
			}
			public void Save(XRDocument document) {
				if(document == null)
					return;
				lastRow = document.pageTable.Last;
				rowCount = document.pageTable.Count;
				CopyBricks(document.bricks, lastBricks);
			}
			/// <summary>
			/// Rows added after the save are dropped. The last row is then replaced with the saved
			/// one, which undoes both a reopened row that was removed and one that was kept. If the
			/// table was empty at the save, a null row is ignored by PageTable.Add.
			/// </summary>
			public void Restore(XRDocument document) {
				if(document == null)
					return;
				PageTable pages = document.pageTable;
				while(pages.Count > rowCount)
					pages.RemoveAt(pages.Count - 1);
				if(pages.Count > 0)
					pages.RemoveAt(pages.Count - 1);
				pages.Add(lastRow);
				CopyBricks(lastBricks, document.bricks);
			}
		}
		/// <summary>
		/// A state with no saved rows, replaced on the first UpdatePageContent.
		/// </summary>
		DocumentState state = new DocumentState(null);
		PageTable pageTable = new PageTable();
		/// <summary>
		/// allBricks keeps every normal brick for the whole document and owns their disposal.
		/// bricks holds only the current band's bricks.
		/// </summary>
		BrickList allBricks = new BrickList();
		BrickList bricks = new BrickList();
		BrickList secondaryBricks = new BrickList();
		PageBreakList pageBreaks = new PageBreakList();
		internal Builder builder;
		public XRDocument(XRPrintingSystem ps) : base(ps) { }
		/// <summary>
		/// Returns a new empty list on every call.
		/// </summary>
		protected override BrickList Bricks {
			get { return new BrickList(); }
		}
		public BrickList SecondaryBricks {
			get { return secondaryBricks; }
		}
		public BrickList AllBricks {
			get { return allBricks; }
		}
		public override PointF BaseOffset {
			get {
				return allBricks.BaseOffset;
			}
			set {
				allBricks.BaseOffset = value;
			}
		}
		protected override RectangleF PageFootBounds {
			get { return RectangleF.Empty; }
		}
		protected override RectangleF PageHeadBounds {
			get { return new RectangleF(0, 0, 0, builder.TopMarginInfo.Height); }
		}
		protected override float MinPageHeight {
			get { return builder.MinPageHeight; }
		}
		protected override float MinPageWidth {
			get { return builder.MinPageWidth; }
		}
		internal RectangleF GetUsefulPageRect() {
			return UsefulPageRect;
		}
		protected internal void ClearAllBricks() {
			foreach(Brick b in allBricks) {
				b.Dispose();
			}
			allBricks.Clear();
		}
		/// <summary>
		/// Not disposed here, because the same bricks are still in allBricks.
		/// </summary>
		protected internal void ClearBricks() {
			bricks.Clear();
		}
		protected internal void ClearSecondaryBricks() {
			foreach(Brick b in secondaryBricks) {
				b.Dispose();
			}
			secondaryBricks.Clear();
		}
		protected internal void ClearPageBreaks() {
			pageBreaks.Clear();
		}
		protected override void ClearContent() {
			ClearBricks();
			ClearSecondaryBricks();
			ClearAllBricks();
			ClearPageBreaks();
			Pages.Clear();
			pageTable.Clear();
		}
		protected override void AddBrick(Brick brick) {
			if(builder.SecondaryBandMode) {
				secondaryBricks.Add(brick);
			}
			else {
				allBricks.Add(brick);
				bricks.Add(brick);
			}
		}
		protected internal void SetBuilder(Builder builder) {
			this.builder = builder;
		}
		/// <summary>
		/// Spans from the origin to the far edge of the current bricks. Example: bounds X 10 width
		/// 200 give width 210, so the first page column always intersects.
		/// </summary>
		RectangleF CreateBrickBounds() {
			RectangleF bounds = RectangleF.Empty;
			RectangleF brickBounds = bricks.Bounds;
			bounds.Width = brickBounds.X + brickBounds.Width;
			bounds.Height = brickBounds.Y + brickBounds.Height;
			return bounds;
		}
		PageInfo UpdatePageInfo(PageInfo newPageInfo, float pageBottom) {
			PageInfo pgInfo = newPageInfo.Clone(pageBottom);
			pageBreaks.Apply(pgInfo);
			return pgInfo;
		}
		/// <summary>
		/// On a new page, layout starts at the bricks' top. Otherwise, a last row ended by a forced
		/// break makes layout continue below it. A row not ended by a break is reopened: its bricks
		/// are merged in and it is removed so it can be rebuilt with this band. An empty table
		/// starts at 0.
		/// </summary>
		PageInfo CreatePageInfo(PageInfo newPageInfo, bool startFromNewPage) {
			PageInfo pageInfo = null;
			if(startFromNewPage) {
				pageInfo = newPageInfo.Clone(this.bricks.Bounds.Top);
			}
			else {
				PageRow row = state.LastRow;
				if(row != null && row.Count > 0) {
					PageInfo pgInfo = row.PgInfo;
					if(pgInfo.NextPage) {
						pageInfo = newPageInfo.Clone(row[0].Rect.Bottom);
					}
					else {
						row.UpdateBrickList(bricks);
						pageInfo = pgInfo.Clone(row[0].Rect.Top);
						pageTable.Remove(row);
					}
				}
				else {
					pageInfo = newPageInfo.Clone(0);
				}
			}
			pageBreaks.Apply(pageInfo);
			return pageInfo;
		}
		/// <summary>
		/// Each outer pass builds one row. Pages are added across until the brick bounds no longer
		/// reach the rect, and the next row starts at that row's shortest page bottom. Rows with
		/// only empty pages are removed and not counted.
		/// </summary>
		public int UpdatePageContent(PageInfo newPageInfo, bool startFromNewPage) {
			state.Save(this);
			PageInfo pageInfo = CreatePageInfo(newPageInfo, startFromNewPage);
			RectangleF rect = CreateBrickBounds();
			int pageCount = 0;
			while(rect.IntersectsWith(pageInfo.Rect)) {
				PageRow row = pageTable.Add(pageInfo);
				pageCount++;
				while(rect.IntersectsWith(pageInfo.Rect)) {
					row.Add(CreatePage(pageInfo.Rect)); 
					pageInfo.OffsetRect();
				}
				if(row.IsEmpty) {
					pageTable.Remove(row);
					pageCount--;
				}
				pageInfo = UpdatePageInfo(newPageInfo, row.UpdatePageBottom());
			}
			return pageCount;
		}
		public void AfterCreate() {
			pageTable.AfterCreate();
		}
		public void AfterCreateSecondaryContent() {
			pageTable.AfterCreateSecondaryContent(this);
		}
		public void AfterCreateSecondaryContent(BandInfo bandInfo, float yOffset, bool fromTop) {
			pageTable.AfterCreateSecondaryContent(this, bandInfo, yOffset, fromTop);
		}
		public void FillPages() {
			pageTable.FillPages(Pages);
		}
		/// <summary>
		/// The index advances only when a page is kept, so no page is skipped after a removal.
		/// </summary>
		public void PurgeEmptyPages() {
			int index = 0;
			while(index < Pages.Count) {
				XRPage page = (XRPage)Pages[index];
				if(page.IsEmptyInner)
					Pages.Remove(page);
				else
					index++;
			}
		}
		Page CreatePage(RectangleF pageRect) {
			XRPage page = new XRPage((XRPrintingSystem)ps);
			page.UpdateContent(bricks, pageRect);
			return page;
		}
		protected override void End() {
			base.OnAfterCreate();
			base.OnContentChanged();
		}
		public override void UpdateBaseOffset() {
			allBricks.UpdateBaseOffset();
		}
		/// <summary>
		/// Rebuilds the whole document so the new page size is reflected.
		/// </summary>
		protected override void OnPageSettingsChanged() {
			if(builder != null)
				builder.CreateDocument(true);			
			base.OnPageSettingsChanged();
		}
		/// <summary>
		/// pos is relative to the current base offset. Adding BaseOffset.Y stores an absolute
		/// position that PageBreakList compares with page rects.
		/// </summary>
		protected override void InsertPageBreak(float pos) {
			if(builder.CanAddPageBreak)
				pageBreaks.Add(BaseOffset.Y + pos);
		}
		internal void RestoreState() {
			if(state != null)
				state.Restore(this);
		}
	}
}
