using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using Xunit;

// Mono's GDI+ text layout is not safe to use from several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReportEngine.Tests {
	/// <summary>
	/// Builds the reports and data the tests share, and reads a built report's text export.
	/// </summary>
	static class TestReports {
		/// <summary>
		/// Rows sorted by region ("Region A", "Region B", ...); amounts 1, 2, 3, ... so every
		/// total is known.
		/// </summary>
		public static DataTable Sales(int rows, int regions = 4) {
			DataTable table = new DataTable("Sales");
			table.Columns.Add("Region", typeof(string));
			table.Columns.Add("Customer", typeof(string));
			table.Columns.Add("Amount", typeof(decimal));
			for(int i = 0; i < rows; i++)
				table.Rows.Add("Region " + (char)('A' + i * regions / rows), "Customer " + (i + 1), i + 1);
			return table;
		}
		public static T AddBand<T>(XtraReportBase report, int height) where T : Band, new() {
			T band = new T();
			band.Height = height;
			report.Bands.Add(band);
			return band;
		}
		public static XRLabel AddLabel(Band band, string text, object dataSource = null, string field = null, int x = 0, int y = 0) {
			XRLabel label = new XRLabel();
			label.Bounds = new Rectangle(x, y, 200, 25);
			label.Text = text;
			if(field != null)
				label.DataBindings.Add(new XRBinding("Text", dataSource, field));
			band.Controls.Add(label);
			return label;
		}
		/// <summary>
		/// Letter page with 100-unit margins: TM, RH, PH, a detail row per customer, PF, BM, RF.
		/// </summary>
		public static XtraReport Plain(DataTable table, PrintingSystem ps) {
			XtraReport report = new XtraReport();
			if(ps != null)
				report.PrintingSystem = ps;
			report.DataSource = table;
			AddLabel(AddBand<TopMarginBand>(report, 50), "TM", x: 300);
			AddLabel(AddBand<ReportHeaderBand>(report, 25), "RH");
			AddLabel(AddBand<PageHeaderBand>(report, 25), "PH");
			AddLabel(AddBand<DetailBand>(report, 25), null, table, "Customer");
			AddLabel(AddBand<PageFooterBand>(report, 25), "PF");
			AddLabel(AddBand<BottomMarginBand>(report, 50), "BM");
			AddLabel(AddBand<ReportFooterBand>(report, 25), "RF");
			return report;
		}
		/// <summary>
		/// Adds a group on Region with a header showing it, a footer with the group's running sum
		/// and a report footer line with the report's.
		/// </summary>
		public static GroupHeaderBand Group(XtraReport report, DataTable table) {
			GroupHeaderBand header = AddBand<GroupHeaderBand>(report, 25);
			header.GroupFields.Add(new GroupField("Region"));
			AddLabel(header, null, table, "Region");
			GroupFooterBand footer = AddBand<GroupFooterBand>(report, 25);
			AddLabel(footer, "Total");
			AddLabel(footer, null, table, "Amount", 300).Summary.Running = SummaryRunning.Group;
			ReportFooterBand reportFooter = (ReportFooterBand)report.Bands[BandKind.ReportFooter];
			AddLabel(reportFooter, null, table, "Amount", 300).Summary.Running = SummaryRunning.Report;
			return header;
		}
		public static string Export(PrintingSystem ps, Action<PrintingSystem, Stream> export) {
			MemoryStream stream = new MemoryStream();
			export(ps, stream);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
		/// <summary>
		/// The text export's lines, page by page.
		/// </summary>
		public static List<List<string>> Pages(XtraReport report) {
			List<List<string>> pages = new List<List<string>>();
			foreach(string line in Export(report.PrintingSystem, (ps, s) => ps.ExportToText(s)).Split('\n').Select(l => l.TrimEnd('\r'))) {
				if(line.StartsWith("-- page "))
					pages.Add(new List<string>());
				else if(line.Length > 0)
					pages[pages.Count - 1].Add(line);
			}
			return pages;
		}
		public static IEnumerable<string> Customers(IEnumerable<string> lines) {
			return lines.Where(line => line.StartsWith("Customer ")).Select(line => line.Split('\t')[0]);
		}
	}
}
