/*
 * Tests for the printing layer and the report helpers. HTML export must hold, page by page, every
 * label text that the page lists show, for both the base and the report printing system.
 * TableHelper must scale rows and cells to a target size, with the last one taking the rounding
 * remainder. TextLineSplitter must split wrapped text into stacked lines, and BandFactory must
 * create a band for every band kind.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UI.Native;
using Xunit;
using static ReportEngine.Tests.TestReports;

namespace ReportEngine.Tests {
	public class ExportAndHelperTests {
		[Fact]
		public void ExportsHoldEveryLabelPageByPage() {
			foreach(PrintingSystem ps in new[] { new PrintingSystem(), new XRPrintingSystem() }) {
				XtraReport report = Plain(Sales(60), ps);
				report.CreateDocument();
				List<List<string>> pages = Pages(report);
				// ExportToHtml opens each page with this div prefix, so splitting on it gives one
				// piece per page. Skip(1) drops the "<html><body>" text before the first page.
				string[] htmlPages = Export(ps, (system, stream) => system.ExportToHtml(stream)).Split(new[] { "<div style=\"position:relative" }, 0).Skip(1).ToArray();
				Assert.True(pages.Count > 1);
				Assert.Equal(pages.Count, htmlPages.Length);
				for(int i = 0; i < pages.Count; i++)
					Assert.All(pages[i].SelectMany(line => line.Split('\t')), text => Assert.Contains(">" + text + "</div>", htmlPages[i]));
			}
		}
		/// <summary>
		/// Builds an XRTableRow of the given size with the given children. It serves as both row
		/// and cell in the layout checks below.
		/// </summary>
		static XRControl Control(int width, int height, params XRControl[] children) {
			XRControl control = new XRTableRow();
			control.Size = new Size(width, height);
			foreach(XRControl child in children)
				control.Controls.Add(child);
			return control;
		}
		[Fact]
		public void TableHelperStretchesRowsAndCellsToSize() {
			// Rows 10 and 30 high (40 in total) scale to 80 as 20 and 60, and each row widens to
			// 80. The cells of the first row, 10 and 30 wide, scale the same way to 20 and 60 and
			// take the row's height of 20.
			XRControl[] rows = { Control(50, 10, Control(10, 10), Control(30, 10)), Control(50, 30, Control(50, 30)) };
			TableHelper.ArrangeRows(rows, new Size(80, 80), 100);
			Assert.Equal(new Rectangle(0, 0, 80, 20), rows[0].Bounds);
			Assert.Equal(new Rectangle(0, 20, 80, 60), rows[1].Bounds);
			Assert.Equal(new Rectangle(0, 0, 20, 20), rows[0].Controls[0].Bounds);
			Assert.Equal(new Rectangle(20, 0, 60, 20), rows[0].Controls[1].Bounds);
			// Rounding leaves 33 + 33, so the last row and cell take what is left.
			XRControl[] thirds = { Control(10, 10), Control(10, 10), Control(10, 10) };
			TableHelper.ArrangeCells(thirds, new Size(100, 5), 100);
			Assert.Equal(new[] { 0, 33, 66 }, thirds.Select(cell => cell.Bounds.X));
			Assert.Equal(34, thirds[2].Width);
			// Reused as rows, three heights of 10 scaled to 100 give Y positions 0, 33 and 66. The
			// last row is 34 high, and every width becomes the target's 7.
			TableHelper.ArrangeRows(thirds, new Size(7, 100), 100);
			Assert.Equal(new[] { 0, 33, 66 }, thirds.Select(row => row.Bounds.Y));
			Assert.Equal(new Size(7, 34), thirds[2].Size);
		}
		[Fact]
		public void TextLineSplitterSplitsTextIntoLines() {
			string text = "The quick brown fox jumps over the lazy dog, then sleeps.";
			using(Bitmap bitmap = new Bitmap(1, 1))
			using(Graphics gr = Graphics.FromImage(bitmap))
			using(Font font = new Font(FontFamily.GenericSansSerif, 10))
			using(StringFormat format = new StringFormat()) {
				TextLineSplitter splitter = new TextLineSplitter(gr, format);
				// A width of 90 forces the sentence to wrap, and a height of 300 leaves room below
				// the text.
				RectangleF bounds = new RectangleF(5, 10, 90, 300);
				splitter.ProcessText(text, bounds, font);
				List<TextLineSplitter.TextInfo> lines = Enumerable.Range(0, splitter.Count).Select(i => splitter[i]).ToList();
				Assert.True(lines.Count > 3);
				// Spaces where the text wraps take no room and are dropped.
				Assert.Equal(text.Replace(" ", ""), string.Concat(lines.Select(line => line.Text)).Replace(" ", ""));
				// The joined lines must be shorter than the input, which shows the wrapping spaces
				// were removed rather than kept.
				Assert.True(string.Concat(lines.Select(line => line.Text)).Length < text.Length);
				Assert.Equal(bounds.Top, lines[0].Bounds.Top);
				// The room left below the text becomes a final empty line whose bottom reaches the
				// bottom of the bounds.
				Assert.Equal(string.Empty, lines.Last().Text);
				Assert.Equal(bounds.Bottom, lines.Last().Bounds.Bottom);
				// The lines must be stacked without gaps: each top equals the previous bottom to
				// three decimal places.
				for(int i = 1; i < lines.Count; i++)
					Assert.Equal(lines[i - 1].Bounds.Bottom, lines[i].Bounds.Top, 3);
				// Centred text leaves a gap above its first line; the gap becomes an empty line.
				format.LineAlignment = StringAlignment.Center;
				splitter.ProcessText("short", bounds, font);
				// Centred text yields an empty line both above and below "short".
				Assert.Equal(new[] { "", "short", "" }, Enumerable.Range(0, splitter.Count).Select(i => splitter[i].Text));
			}
		}
		[Fact]
		public void BandFactoryMakesEachKindOfBand() {
			BandFactory factory = new BandFactory();
			// Each kind must give a band reporting that kind, except None, which must give null.
			// Comparing nullable kinds covers both cases in one assertion.
			foreach(BandKind kind in Enum.GetValues(typeof(BandKind))) {
				Band band = factory.CreateInstance(kind);
				Assert.Equal(kind == BandKind.None ? null : (BandKind?)kind, band == null ? null : (BandKind?)band.BandKind);
			}
		}
	}
}
