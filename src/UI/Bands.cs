using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UI.Native;

namespace DevExpress.XtraReports.UI {
	public enum BandKind { None, TopMargin, ReportHeader, PageHeader, GroupHeader, Detail, DetailReport, GroupFooter, ReportFooter, PageFooter, BottomMargin }
	public enum PageBreak { None, BeforeBand, AfterBand }
	public enum GroupUnion { None, WholePage, WithFirstDetail }
	public abstract class Band : XRControl {
		PageBreak pageBreak = PageBreak.None;
		public abstract BandKind BandKind { get; }
		public PageBreak PageBreak { get { return pageBreak; } set { pageBreak = value; } }
		public virtual bool ContainsGrouping() {
			return false;
		}
		/// <summary>
		/// Draws the controls at the document's offset, then moves the offset below them. On an
		/// XRDocument whose builder is not writing this band, the builder gets the band instead.
		/// </summary>
		public virtual void WriteContent(XRWriteInfo writeInfo) {
			PrintingSystem ps = writeInfo.PrintingSystem;
			XRDocument document = ps.Document as XRDocument;
			if(document != null && document.builder != null && document.builder.CurrentBand != this) {
				WriteToBuilder(document.builder);
				return;
			}
			if(!Visible) return;
			if(pageBreak == PageBreak.BeforeBand)
				ps.InsertPageBreak(0);
			WriteControls(writeInfo);
			if(pageBreak == PageBreak.AfterBand)
				ps.InsertPageBreak(GraphicsUnitConverter.Convert(Height, Dpi, GraphicsDpi.Document));
			ps.Document.UpdateBaseOffset();
		}
		void WriteToBuilder(XRDocument.Builder builder) {
			XtraReport report = Report as XtraReport;
			int index = report == null ? -1 : report.Bands.GroupCollection.FindIndex(group => group.Header == this || group.Footer == this);
			if(index < 0)
				builder.WriteBand(this);
			else if(this is GroupHeaderBand)
				builder.CreateGroupHeaderBand(this, index, report.XRData.RowIndex);
			else
				builder.CreateGroupFooterBand(this, index, report.XRData.RowIndex);
		}
		/// <summary>
		/// Draws the controls as if the document's vertical offset were 0.
		/// </summary>
		public virtual void WriteContentWithoutVerticalSpan(XRWriteInfo writeInfo) {
			Document document = writeInfo.PrintingSystem.Document;
			PointF offset = document.BaseOffset;
			document.BaseOffset = new PointF(offset.X, 0);
			try {
				WriteControls(writeInfo);
			} finally {
				document.BaseOffset = offset;
			}
		}
		void WriteControls(XRWriteInfo writeInfo) {
			foreach(XRControl control in Controls)
				if(control.Visible)
					writeInfo.Write(control, control.GetViewDataInternal());
		}
	}
	public class TopMarginBand : Band {
		public override BandKind BandKind { get { return BandKind.TopMargin; } }
	}
	public class BottomMarginBand : Band {
		public override BandKind BandKind { get { return BandKind.BottomMargin; } }
	}
	public class ReportHeaderBand : Band {
		public override BandKind BandKind { get { return BandKind.ReportHeader; } }
	}
	public class ReportFooterBand : Band {
		public override BandKind BandKind { get { return BandKind.ReportFooter; } }
	}
	public class PageHeaderBand : Band {
		public override BandKind BandKind { get { return BandKind.PageHeader; } }
	}
	public class PageFooterBand : Band {
		public override BandKind BandKind { get { return BandKind.PageFooter; } }
	}
	public class DetailBand : Band {
		bool printOnEmptyDataSource;
		public override BandKind BandKind { get { return BandKind.Detail; } }
		public bool PrintOnEmptyDataSource { get { return printOnEmptyDataSource; } set { printOnEmptyDataSource = value; } }
	}
	public class GroupHeaderBand : Band {
		List<GroupField> groupFields = new List<GroupField>();
		GroupUnion groupUnion = GroupUnion.None;
		int level;
		public override BandKind BandKind { get { return BandKind.GroupHeader; } }
		public List<GroupField> GroupFields { get { return groupFields; } }
		public GroupUnion GroupUnion { get { return groupUnion; } set { groupUnion = value; } }
		/// <summary>
		/// 0 is the innermost group, written next to the detail.
		/// </summary>
		public int Level { get { return level; } set { level = value; } }
		public override bool ContainsGrouping() {
			return groupFields.Count > 0;
		}
	}
	public class GroupFooterBand : Band {
		int level;
		public override BandKind BandKind { get { return BandKind.GroupFooter; } }
		public int Level { get { return level; } set { level = value; } }
	}
	public class GroupField {
		string fieldName;
		object value;
		public GroupField(string fieldName) {
			this.fieldName = fieldName;
		}
		public string FieldName { get { return fieldName; } }
		public object Value { get { return value; } set { this.value = value; } }
		public bool HasAnotherValue(IXRData xrData) {
			return !Object.Equals(value, xrData.GetColumnValue(fieldName));
		}
	}
	public class XRGroup {
		GroupHeaderBand header;
		GroupFooterBand footer;
		public GroupHeaderBand Header { get { return header; } internal set { header = value; } }
		public GroupFooterBand Footer { get { return footer; } internal set { footer = value; } }
	}
	public class XRGroupCollection : List<XRGroup> {
	}
	public class BandCollection : XRControlCollection {
		public BandCollection(XtraReportBase owner) : base(owner) {
		}
		public Band this[BandKind bandKind] {
			get {
				foreach(Band band in this)
					if(band.BandKind == bandKind)
						return band;
				return null;
			}
		}
		/// <summary>
		/// Group header and footer bands paired by level; index 0 is the innermost group.
		/// </summary>
		public XRGroupCollection GroupCollection {
			get {
				SortedDictionary<int, XRGroup> groups = new SortedDictionary<int, XRGroup>();
				foreach(Band band in this) {
					GroupHeaderBand header = band as GroupHeaderBand;
					GroupFooterBand footer = band as GroupFooterBand;
					if(header == null && footer == null) continue;
					int level = header != null ? header.Level : footer.Level;
					if(!groups.ContainsKey(level))
						groups[level] = new XRGroup();
					if(header != null)
						groups[level].Header = header;
					else
						groups[level].Footer = footer;
				}
				XRGroupCollection collection = new XRGroupCollection();
				collection.AddRange(groups.Values);
				return collection;
			}
		}
	}
}
