/*
 * Checks report paging, preview and link lookup by reading what a built report produces: its text
 * export split into pages, its HTML export, or the pixels of the preview control. The paging tests
 * build the shared Plain report, then change margins, group unions or page breaks and rebuild it
 * with CreateDocument before reading pages again. The preview test runs once with a plain
 * PrintingSystem and once with an XRPrintingSystem. The lookup test checks that ReportLink picks
 * the link whose printable type fits a control best, and that registering and unregistering a link
 * changes that choice.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrintingLinks;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UI;
using Xunit;
using static ReportEngine.Tests.TestReports;

namespace ReportEngine.Tests {
	public class LinkTests {
		[Fact]
		public void ReportLinkPagesBandsWithTrialNotice() {
			XtraReport report = Plain(Sales(120), null);
			report.CreateDocument();
			List<List<string>> pages = Pages(report);
			Assert.True(pages.Count > 2);
			Assert.Equal(Enumerable.Range(1, 120).Select(i => "Customer " + i), Customers(pages.SelectMany(p => p)));
			for(int i = 0; i < pages.Count; i++) {
				List<string> page = pages[i];
				// A page's first line is the top margin, where the notice and the "TM" label share
				// one tab-separated line; sorting by length and reversing puts the longer notice
				// first whatever the column order.
				Assert.Equal(new[] { "This application was created using the trial version of the XtraReports.", "TM" }, page[0].Split('\t').OrderBy(s => s.Length).Reverse());
				// Only the first page carries the report header, and it comes before the page
				// header.
				Assert.Equal(i == 0 ? new[] { "RH", "PH" } : new[] { "PH" }, page.Skip(1).Take(i == 0 ? 2 : 1));
				// The report footer prints on the last page above the page footer and bottom
				// margin, so that page ends with three lines instead of two.
				Assert.Equal(i == pages.Count - 1 ? new[] { "RF", "PF", "BM" } : new[] { "PF", "BM" }, page.Skip(page.Count - (i == pages.Count - 1 ? 3 : 2)));
			}
			// The notice spans the client width: 650 hundredths of an inch, 624 pixels.
			Assert.Contains("width:624px", Export(report.PrintingSystem, (ps, s) => ps.ExportToHtml(s)).Split(new[] { "<div" }, 0).First(div => div.Contains("trial version")));
			// The printing system's margins are three times finer than the report's hundredths of
			// an inch: a top of 600 reads back as 200, and the wider margins leave less room per
			// page.
			report.PrintingSystem.PageSettings.MarginsF = new MarginsF(300, 300, 600, 600);
			Assert.Equal(200, report.Margins.Top);
			Assert.True(Pages(report).Count > pages.Count);
			// A report marked as a subreport source is built without the notice.
			report.IsSubreportSource = true;
			report.CreateDocument();
			Assert.DoesNotContain(Pages(report).SelectMany(p => p), line => line.Contains("trial"));
		}
		[Fact]
		public void PlainPagingKeepsBricksUnionsAndBreaks() {
			// With 120 rows and 24 regions, row i falls in region 'A' + i * 24 / 120, so each
			// region holds exactly 5 customers.
			DataTable table = Sales(120, 24);
			XtraReport report = Plain(table, null);
			Group(report, table).GroupUnion = GroupUnion.WholePage;
			report.CreateDocument();
			List<List<string>> pages = Pages(report);
			// 900 units less page header and footer hold 34 rows; each group of 5 stays on one page.
			Assert.All(pages, page => Assert.InRange(page.Count(line => line != "PH" && line != "PF" && line != "BM" && !line.Contains("TM")), 1, 34));
			// The first and last customer of each region must sit together on exactly one page.
			Assert.All(table.Rows.Cast<DataRow>().GroupBy(row => row["Region"]), group => Assert.Single(pages, page => page.Contains((string)group.First()["Customer"]) && page.Contains((string)group.Last()["Customer"])));
			((GroupHeaderBand)report.Bands[BandKind.GroupHeader]).GroupUnion = GroupUnion.None;
			// With no union and a break after every detail band, each customer gets a page of its
			// own; pages without customers, such as one holding only the footers, are filtered out
			// before counting.
			report.Bands[BandKind.Detail].PageBreak = PageBreak.AfterBand;
			report.CreateDocument();
			Assert.Equal(Enumerable.Repeat(1, 120), Pages(report).Select(page => Customers(page).Count()).Where(count => count > 0));
		}
		[Fact]
		public void PreviewShowsPagesWithReportSettings() {
			// The same checks must hold for both printing system types.
			foreach(PrintingSystem ps in new[] { new PrintingSystem(), new XRPrintingSystem() }) {
				XtraReport report = Plain(Sales(60), ps);
				report.ReportUnit = ReportUnit.TenthsOfAMillimeter;
				report.ShowPreviewMarginLines = false;
				report.ShowPreview();
				PreviewForm form = ps.PreviewForm;
				Assert.True(form.Visible);
				Assert.True(ps.Document.Pages.Count > 1);
				Assert.Equal(string.Format("Preview: {0} pages, 85 x 110 mm", ps.Document.Pages.Count), form.Text);
				Assert.False(form.PrintControl.ShowPageMargins);
				// Margin lines are drawn in a blue tone, so with margin lines off no pixel of that
				// tone may appear.
				Assert.Equal(0, CountPixels(form.PrintControl, c => c.B > 96 && c.R < 64 && c.G < 64));
				// The labels' text is drawn in black.
				Assert.NotEqual(0, CountPixels(form.PrintControl, c => c.R == c.G && c.G == c.B && c.R < 128));
				form.PrintControl.ShowPageMargins = true;
				Assert.NotEqual(0, CountPixels(form.PrintControl, c => c.B > 96 && c.R < 64 && c.G < 64));
				form.Close();
				// Switching back to hundredths of an inch makes the title give the size in inches.
				report.ReportUnit = ReportUnit.HundredthsOfAnInch;
				report.ShowPreviewMarginLines = true;
				string text = null;
				// ShowPreviewDialog blocks until the form closes, so the Shown handler records the
				// title and closes the form itself; without it the test would never return.
				ps.PreviewForm.Shown += (sender, e) => {
					text = ps.PreviewForm.Text;
					Assert.True(ps.PreviewForm.PrintControl.ShowPageMargins);
					ps.PreviewForm.Close();
				};
				report.ShowPreviewDialog();
				Assert.EndsWith("8.5 x 11 in", text);
			}
		}
		/// <summary>
		/// Renders the control into a bitmap of its own size and tests every pixel, column by
		/// column, with GetPixel.
		/// </summary>
		static int CountPixels(Control control, Func<Color, bool> match) {
			using(Bitmap bitmap = new Bitmap(control.Width, control.Height)) {
				control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
				int count = 0;
				for(int x = 0; x < bitmap.Width; x++)
					for(int y = 0; y < bitmap.Height; y++)
						if(match(bitmap.GetPixel(x, y)))
							count++;
				return count;
			}
		}
		/// <summary>
		/// Has no link of its own, so lookup must fall back to the link registered for TreeView.
		/// </summary>
		class TreeViewSubclass : TreeView {
		}
		/// <summary>
		/// Declares the subclass as its printable type, which makes it a closer fit than
		/// TreeViewLink once registered.
		/// </summary>
		class TreeViewSubclassLink : Link {
			public override Type PrintableObjectType { get { return typeof(TreeViewSubclass); } }
		}
		/// <summary>
		/// Implementing IPrintable is what gives this Button a link; a plain Button gets none.
		/// </summary>
		class PrintableButton : Button, IPrintable {
		}
		[Fact]
		public void GetLinkOfFindsMostFittingRegisteredLink() {
			Assert.IsType<DataGridLink>(ReportLink.GetLinkOf(new DataGridView()));
			Assert.IsType<TreeViewLink>(ReportLink.GetLinkOf(new TreeView()));
			Assert.IsType<ListViewLink>(ReportLink.GetLinkOf(new ListView()));
			Assert.IsType<XRPrintableComponentLink>(ReportLink.GetLinkOf(new PrintableButton()));
			Assert.Null(ReportLink.GetLinkOf(new Button()));
			Assert.IsType<TreeViewLink>(ReportLink.GetLinkOf(new TreeViewSubclass()));
			TreeViewSubclassLink link = new TreeViewSubclassLink();
			// Registering the same link twice and registering null are both accepted; a single
			// unregister then brings back TreeViewLink.
			ReportLink.RegisterLink(link);
			ReportLink.RegisterLink(link);
			ReportLink.RegisterLink(null);
			Assert.Same(link, ReportLink.GetLinkOf(new TreeViewSubclass()));
			ReportLink.UnregisterLink(link);
			Assert.IsType<TreeViewLink>(ReportLink.GetLinkOf(new TreeViewSubclass()));
		}
	}
}
