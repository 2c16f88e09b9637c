/*
 * Checks how nested groups close and total, and the bookkeeping classes nested in XRDocument that
 * track band heights, page areas and page breaks. Band and page objects are built directly and
 * their heights, rectangles and row indexes asserted after each change. The non-public
 * PageBreakList is created and called through reflection.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UI.Native;
using Xunit;
using static ReportEngine.Tests.TestReports;

namespace ReportEngine.Tests {
	public class RuleTests {
		[Fact]
		public void OuterGroupChangeClosesInnerGroupsToo() {
			DataTable table = new DataTable();
			table.Columns.Add("Region");
			table.Columns.Add("City");
			table.Columns.Add("Amount", typeof(int));
			table.Rows.Add("East", "A", 1);
			table.Rows.Add("East", "A", 2);
			table.Rows.Add("East", "B", 4);
			table.Rows.Add("West", "B", 8);
			XtraReport report = new XtraReport();
			report.PrintingSystem = new XRPrintingSystem();
			report.DataSource = table;
			// Level 0 is City and level 1 is Region, so the higher level is the outer group.
			string[] fields = { "City", "Region" };
			for(int level = 0; level < 2; level++) {
				GroupHeaderBand header = AddBand<GroupHeaderBand>(report, 25);
				header.Level = level;
				header.GroupFields.Add(new GroupField(fields[level]));
				AddLabel(header, null, table, fields[level]);
				GroupFooterBand footer = AddBand<GroupFooterBand>(report, 25);
				footer.Level = level;
				AddLabel(footer, "end " + fields[level]);
				// The running sum sits at x 300 on the footer, so it shares the footer's text line
				// after a tab.
				AddLabel(footer, null, table, "Amount", 300).Summary.Running = SummaryRunning.Group;
			}
			AddLabel(AddBand<DetailBand>(report, 25), null, table, "Amount");
			report.CreateDocument();
			// Totals: East/A is 1 + 2 = 3, East/B is 4, East is 7; when Region turns to West the
			// City group closes too, even though City stays "B".
			Assert.Equal(new[] { "East", "A", "1", "2", "end City\t3", "B", "4", "end City\t4", "end Region\t7",
				"West", "B", "8", "end City\t8", "end Region\t8" }, Pages(report).Single());
		}
		[Fact]
		public void BandListStoresOnlyBandsWithHeightAndRemovesAllOfABand() {
			DetailBand band = new DetailBand();
			XRDocument.BandList list = new XRDocument.BandList();
			int changes = 0;
			list.OnChanged += delegate { changes++; };
			// An entry with no band or with zero height is not stored.
			list.Add(new XRDocument.BandInfo(null, 10));
			list.Add(new XRDocument.BandInfo(band, 0));
			Assert.Empty(list);
			XRDocument.BandInfo info = new XRDocument.BandInfo(band, 10);
			list.Add(info);
			// Heights of entries add up even for the same band: 10 + 20 + 5 = 35.
			list.Add(new XRDocument.BandInfo(band, 20));
			list.Add(new XRDocument.BandInfo(new DetailBand(), 5));
			Assert.Equal(35, list.Height);
			// Changing a stored entry's height changes the list total to 30 + 20 + 5 = 55; the
			// negative value leaves it at 30.
			info.Height = 30;
			info.Height = -1;
			Assert.Equal(55, list.Height);
			changes = 0;
			XRDocument.BandList copy = new XRDocument.BandList();
			copy.OnChanged += delegate { changes++; };
			// Assign raises OnChanged once for the whole copy, not once per entry.
			copy.Assign(list);
			Assert.Equal(1, changes);
			// Removing a band drops both of its entries, leaving only the other band's 5.
			list.Remove(band);
			Assert.Equal(5, list.Height);
		}
		[Fact]
		public void PageInfoUsefulAreaFollowsItsBands() {
			// The useful area is the page rectangle less the top and bottom bands: Y is 300 + 100
			// = 400 and height is 2700 - 100 - 50 = 2550.
			XRDocument.PageInfo info = new XRDocument.PageInfo(new RectangleF(300, 300, 1950, 2700));
			XRDocument.BandInfo top = new XRDocument.BandInfo(new PageHeaderBand(), 100);
			info.TopBands.Add(top);
			info.BottomBands.Add(new XRDocument.BandInfo(new PageFooterBand(), 50));
			Assert.Equal(new RectangleF(300, 400, 1950, 2550), info.UsefulArea);
			top.Height = 200;
			Assert.Equal(new RectangleF(300, 500, 1950, 2450), info.UsefulArea);
			// A clone starts at X 0 and the given Y, with the size of the useful area.
			XRDocument.PageInfo page = info.Clone(1000);
			Assert.Equal(new RectangleF(0, 1000, 1950, 2450), page.Rect);
			page.OffsetRect();
			Assert.Equal(1950, page.Rect.X);
			// A row index of -1 set afterwards is ignored, but a clone takes -1 from its argument.
			XRDocument.DBBandInfo db = new XRDocument.DBBandInfo(new GroupHeaderBand(), 10, 4);
			db.RowIndex = -1;
			Assert.Equal(4, db.RowIndex);
			Assert.Equal(-1, db.Clone(-1).RowIndex);
		}
		[Fact]
		public void PageBreakListCutsAtFirstBreakInsidePage() {
			// PageBreakList is a non-public nested type, so it is created with nonPublic set and
			// its methods are invoked by reflection.
			Type type = typeof(XRDocument).GetNestedType("PageBreakList", BindingFlags.NonPublic);
			object breaks = Activator.CreateInstance(type, true);
			Action<float> add = value => type.GetMethod("Add", new[] { typeof(float) }).Invoke(breaks, new object[] { value });
			Action<XRDocument.PageInfo> apply = page => type.GetMethod("Apply").Invoke(breaks, new object[] { page });
			add(-5);
			add(50);
			add(600);
			add(1800);
			// The clone covers Y 100 to 1100.
			XRDocument.PageInfo info = new XRDocument.PageInfo(new RectangleF(0, 0, 100, 1000)).Clone(100);
			apply(info);
			// -5 is ignored, 50 is above the top and dropped, 600 cuts the page.
			Assert.Equal(500, info.Rect.Height);
			Assert.True(info.NextPage);
			// A page from 600 to 1600 holds no break, since 1800 lies below it, so it keeps its
			// full height and no next page is forced.
			info = info.Clone(600);
			apply(info);
			Assert.Equal(1000, info.Rect.Height);
			Assert.False(info.NextPage);
			// One break is left in the list, the one lying below both pages.
			Assert.Single((System.Collections.IList)breaks);
		}
	}
}
