// Stand-in for the outside printing library: links, which write a printable thing into a
// printing system's document area by area; not the library itself.
using System;
using System.Windows.Forms;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraPrinting {
	public interface IPrintable {
	}
	public class LinkBase : IDisposable {
		protected PrintingSystem ps;
		public LinkBase() {
		}
		public LinkBase(PrintingSystem ps) {
			this.ps = ps;
		}
		/// <summary>
		/// Writes each area with the document set to that area's list: the page header and footer
		/// margins, the detail header and footer, and the flow of report header, detail and report
		/// footer.
		/// </summary>
		public virtual void CreateDocument() {
			ps.Begin();
			BeforeCreate();
			ApplyPageSettings();
			ps.Document.link = this;
			CreateArea(Document.PageHeadArea, CreatePageHeader);
			CreateArea(Document.PageFootArea, CreatePageFooter);
			CreateArea(Document.FlowArea, CreateReportHeader);
			ps.Document.reportHeaderEnd = ps.Document.Bricks.Count;
			CreateArea(Document.DetailHeaderArea, CreateDetailHeader);
			CreateArea(Document.FlowArea, CreateDetail);
			CreateArea(Document.DetailFooterArea, CreateDetailFooter);
			CreateArea(Document.FlowArea, CreateReportFooter);
			AfterCreate();
			ps.End();
		}
		void CreateArea(int area, Action<BrickGraphics> create) {
			ps.Document.area = area;
			create(ps.Graph);
		}
		public virtual void ShowPreview() {
			ps.PreviewForm.Show();
		}
		public virtual void ShowPreviewDialog(IWin32Window owner) {
			ps.PreviewForm.ShowDialog(owner);
		}
		protected internal virtual void ApplyPageSettings() { }
		protected internal virtual void UpdatePageSettings() { }
		protected virtual void BeforeCreate() { }
		protected virtual void AfterCreate() { }
		protected virtual void CreatePageHeader(BrickGraphics graph) { }
		protected virtual void CreatePageFooter(BrickGraphics graph) { }
		protected virtual void CreateReportHeader(BrickGraphics graph) { }
		protected virtual void CreateDetailHeader(BrickGraphics graph) { }
		protected virtual void CreateDetail(BrickGraphics graph) { }
		protected virtual void CreateDetailFooter(BrickGraphics graph) { }
		protected virtual void CreateReportFooter(BrickGraphics graph) { }
		public void Dispose() {
			Dispose(true);
		}
		protected virtual void Dispose(bool disposing) { }
	}
	/// <summary>
	/// A link that prints objects of one type.
	/// </summary>
	public abstract class Link : LinkBase {
		public abstract Type PrintableObjectType { get; }
	}
	public class PrintableComponentLink : Link {
		public override Type PrintableObjectType { get { return typeof(IPrintable); } }
	}
}

namespace DevExpress.XtraPrintingLinks {
	public class DataGridLink : Link {
		bool useDataGridView;
		public bool UseDataGridView { get { return useDataGridView; } set { useDataGridView = value; } }
		public override Type PrintableObjectType { get { return useDataGridView ? typeof(DataGridView) : typeof(DataGrid); } }
	}
	public class TreeViewLink : Link {
		public override Type PrintableObjectType { get { return typeof(TreeView); } }
	}
	public class ListViewLink : Link {
		public override Type PrintableObjectType { get { return typeof(ListView); } }
	}
}
