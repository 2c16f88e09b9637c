using System;
using System.Data;
using System.Drawing;
using DevExpress.XtraReports.UI;

// Builds a sales report from a table made here and prints its text export.
// "xr" builds it on an XRPrintingSystem; "preview" opens the preview window.
class Program {
	static XRLabel Label(Band band, int x, int width, string text, string field, DataTable table) {
		XRLabel label = new XRLabel();
		label.Bounds = new Rectangle(x, 0, width, band.Height);
		label.Text = text;
		if(field != null)
			label.DataBindings.Add(new XRBinding("Text", table, field));
		band.Controls.Add(label);
		return label;
	}
	static T AddBand<T>(XtraReport report, int height) where T : Band, new() {
		T band = new T();
		band.Height = height;
		report.Bands.Add(band);
		return band;
	}
	[STAThread]
	static void Main(string[] args) {
		DataTable table = new DataTable("Sales");
		table.Columns.Add("Region", typeof(string));
		table.Columns.Add("Customer", typeof(string));
		table.Columns.Add("Amount", typeof(decimal));
		string[] regions = { "East", "North", "South", "West" };
		for(int i = 0; i < 100; i++)
			table.Rows.Add(regions[i * regions.Length / 100], "Customer " + (i + 1), 10 + i % 7);

		XtraReport report = new XtraReport();
		report.DataSource = table;
		if(Array.IndexOf(args, "xr") >= 0)
			report.PrintingSystem = new XRPrintingSystem();
		Label(AddBand<TopMarginBand>(report, 40), 0, 650, "Sales by region", null, table);
		Label(AddBand<ReportHeaderBand>(report, 60), 0, 650, "Sales report", null, table);
		PageHeaderBand pageHeader = AddBand<PageHeaderBand>(report, 30);
		Label(pageHeader, 0, 300, "Customer", null, table);
		Label(pageHeader, 300, 200, "Amount", null, table);
		GroupHeaderBand groupHeader = AddBand<GroupHeaderBand>(report, 30);
		groupHeader.GroupFields.Add(new GroupField("Region"));
		Label(groupHeader, 0, 300, null, "Region", table);
		DetailBand detail = AddBand<DetailBand>(report, 25);
		Label(detail, 0, 300, null, "Customer", table);
		Label(detail, 300, 200, null, "Amount", table);
		XRLabel sum = Label(AddBand<GroupFooterBand>(report, 30), 300, 200, null, "Amount", table);
		sum.Summary.Running = SummaryRunning.Group;
		Label(AddBand<PageFooterBand>(report, 30), 0, 650, "Page footer", null, table);
		Label(AddBand<BottomMarginBand>(report, 40), 0, 650, "Bottom margin", null, table);

		if(Array.IndexOf(args, "preview") >= 0) {
			report.ShowPreviewDialog();
			return;
		}
		report.CreateDocument();
		report.PrintingSystem.ExportToText(Console.OpenStandardOutput());
	}
}
