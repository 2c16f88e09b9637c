/*
 * xUnit tests that build reports over generated sales data and check the text of the resulting
 * pages. Each page comes back as a list of lines, and a line holds one or more tab-separated label
 * texts. The tests cover the order of labels at the top and bottom of pages, every data row
 * appearing once and in order, repeated group headers with their totals, page breaks and a rebuild
 * after a margin change, child rows of a detail report, and a detail band over an empty source.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using Xunit;
using static ReportEngine.Tests.TestReports;

namespace ReportEngine.Tests {
	public class BuilderTests {
		/// <summary>
		/// Expected row labels in data order, "Customer 1" through "Customer rows". The tests
		/// compare this with the customers read from all pages flattened, so a missing, duplicated
		/// or reordered row fails.
		/// </summary>
		static IEnumerable<string> AllCustomers(int rows) {
			return Enumerable.Range(1, rows).Select(i => "Customer " + i);
		}
		[Fact]
		public void ExampleLikeReportHasEveryRowOnceInOrderAcrossPages() {
			DataTable table = Sales(100);
			XtraReport report = Plain(table, null);
			Group(report, table);
			report.CreateDocument();
			List<List<string>> pages = Pages(report);
			Assert.True(pages.Count > 1);
			Assert.Equal(AllCustomers(100), Customers(pages.SelectMany(p => p)));
			Assert.All(pages, page => Assert.Contains("trial version", page[0]));
		}
		[Fact]
		public void BuilderWritesEveryBandOnItsPages() {
			XtraReport report = Plain(Sales(120), new XRPrintingSystem());
			report.CreateDocument();
			List<List<string>> pages = Pages(report);
			Assert.True(pages.Count > 2);
			// The first page must open with TM, RH and PH, in that order, before the first row.
			// Later pages open with TM and PH only. Together with the Single checks below, this
			// pins RH to the first page alone.
			Assert.Equal(new[] { "TM", "RH", "PH", "Customer 1" }, pages[0].Take(4));
			Assert.Equal(AllCustomers(120), Customers(pages.SelectMany(p => p)));
			for(int i = 0; i < pages.Count; i++) {
				List<string> page = pages[i];
				if(i > 0)
					Assert.Equal(new[] { "TM", "PH" }, page.Take(2));
				// The last page must end with RF, PF, BM and every other page with PF, BM, so the
				// count of trailing lines taken is 3 or 2. For example, with three pages, i = 2
				// takes page.Skip(page.Count - 3).
				Assert.Equal(i == pages.Count - 1 ? new[] { "RF", "PF", "BM" } : new[] { "PF", "BM" }, page.Skip(page.Count - (i == pages.Count - 1 ? 3 : 2)));
			}
			// xUnit's Single with a value requires exactly one matching item across all pages.
			Assert.Single(pages.SelectMany(p => p), "RH");
			Assert.Single(pages.SelectMany(p => p), "RF");
		}
		[Fact]
		public void GroupsRepeatHeadersAndSumPerGroup() {
			DataTable table = Sales(120, 24);
			XtraReport report = Plain(table, new XRPrintingSystem());
			// The label spans y 25 to 65, which matches the group header height of 65 set on the
			// next line.
			AddLabel(Group(report, table), "second line", y: 25).Height = 40;
			report.Bands[BandKind.GroupHeader].Height = 65;
			report.CreateDocument();
			List<List<string>> pages = Pages(report);
			// Holds the last region header seen, carried from page to page so that a page starting
			// inside the same region can be detected.
			string region = null;
			foreach(List<string> page in pages) {
				int first = page.FindIndex(line => line.StartsWith("Customer "));
				// "Customer " is nine characters long, so Substring(9) leaves the 1-based row
				// number. For example, "Customer 37" maps to table row 36.
				string firstRegion = (string)table.Rows[int.Parse(page[first].Substring(9)) - 1]["Region"];
				// A continued region's header stands at the top of the page, under the page header.
				if(firstRegion == region)
					Assert.Equal(new[] { region, "second line" }, page.Skip(2).Take(2));
				for(int i = 0; i < page.Count; i++) {
					// Each region header must be followed directly by the "second line" label, and
					// each later customer row must belong to that region.
					if(page[i].StartsWith("Region ")) {
						region = page[i];
						Assert.Equal("second line", page[i + 1]);
					}
					if(page[i].StartsWith("Customer "))
						Assert.Equal(region, table.Rows[int.Parse(page[i].Substring(9)) - 1]["Region"]);
					// "Total\t" is six characters long, so the rest of the line must equal the
					// decimal sum of Amount over that region's table rows.
					if(page[i].StartsWith("Total\t"))
						Assert.Equal(table.Select("Region = '" + region + "'").Sum(r => (decimal)r["Amount"]).ToString(), page[i].Substring(6));
				}
			}
			// The report footer line must carry 7260, which is 120 * 121 / 2, the sum of 1 through
			// 120.
			Assert.Contains("RF\t" + 120 * 121 / 2, pages.Last());
		}
		[Fact]
		public void PageBreakStartsEveryGroupOnNewPageAndSettingsRebuild() {
			DataTable table = Sales(40);
			XtraReport report = Plain(table, new XRPrintingSystem());
			Group(report, table).PageBreak = PageBreak.BeforeBand;
			report.CreateDocument();
			List<List<string>> pages = Pages(report);
			// The break before the first group ends the report header's page too.
			Assert.Equal(5, pages.Count);
			// Pages two to five each start one region, A to D, with its header as the third line.
			for(int i = 0; i < 4; i++)
				Assert.Equal("Region " + (char)('A' + i), pages[i + 1][2]);
			// Setting margins outside a build reaches Document.OnPageSettingsChanged, which
			// rebuilds through the link stored on the document. The test relies on this, since it
			// reads Pages again without calling CreateDocument. Top and bottom margins of 1300
			// each take 2600 of the page height, so the count must pass five.
			report.PrintingSystem.PageSettings.MarginsF = new MarginsF(300, 300, 1300, 1300);
			pages = Pages(report);
			Assert.True(pages.Count > 5);
			Assert.Equal(AllCustomers(40), Customers(pages.SelectMany(p => p)));
		}
		[Fact]
		public void DetailReportWritesChildrenAfterEachParentRow() {
			DataSet data = new DataSet();
			DataTable customers = data.Tables.Add("Customers");
			customers.Columns.Add("Id", typeof(int));
			customers.Columns.Add("Name");
			DataTable orders = data.Tables.Add("Orders");
			orders.Columns.Add("CustomerId", typeof(int));
			orders.Columns.Add("Item");
			customers.Rows.Add(1, "Ann");
			customers.Rows.Add(2, "Bob");
			customers.Rows.Add(3, "Cid");
			orders.Rows.Add(1, "a1");
			orders.Rows.Add(3, "c1");
			// a2 is added after c1, so expecting a1 then a2 under Ann shows that children are
			// taken through the relation, not in table order. Bob has no orders and gets no child
			// lines.
			orders.Rows.Add(1, "a2");
			data.Relations.Add("CustomerOrders", customers.Columns["Id"], orders.Columns["CustomerId"]);
			XtraReport report = new XtraReport();
			report.PrintingSystem = new XRPrintingSystem();
			report.DataSource = data;
			report.DataMember = "Customers";
			AddLabel(AddBand<DetailBand>(report, 25), null, data, "Customers.Name");
			DetailReportBand orderReport = AddBand<DetailReportBand>(report, 0);
			// The member path runs from the parent member through the relation, and the child
			// label's binding extends the same path with the column name.
			orderReport.DataMember = "Customers.CustomerOrders";
			AddLabel(AddBand<DetailBand>(orderReport, 25), null, data, "Customers.CustomerOrders.Item");
			report.CreateDocument();
			Assert.Equal(new[] { "Ann", "a1", "a2", "Bob", "Cid", "c1" }, Pages(report).SelectMany(p => p));
		}
		[Fact]
		public void DetailOfEmptySourcePrintsOnlyWhenAsked() {
			// DataTable.Clone copies the columns without rows, so the detail band has an empty
			// source.
			DataTable table = Sales(4).Clone();
			XtraReport report = new XtraReport();
			report.DataSource = table;
			DetailBand detail = AddBand<DetailBand>(report, 25);
			AddLabel(detail, "row").DataBindings.Add(new XRBinding("Tag", table, "Customer"));
			report.CreateDocument();
			Assert.DoesNotContain("row", Pages(report).SelectMany(p => p));
			// After the flag is set, a second CreateDocument on the same report must print the
			// detail exactly once.
			detail.PrintOnEmptyDataSource = true;
			report.CreateDocument();
			Assert.Single(Pages(report).SelectMany(p => p), "row");
		}
	}
}
