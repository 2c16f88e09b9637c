/*
 * Writes detail rows with group breaks. Group field values are recorded from the current row, and
 * each detail row is compared with the next row. When a group field changes, footers are written
 * up to the highest changed level, and the outer loop writes headers again. The unionGHBand field
 * holds the single header whose printing-system union rectangle is currently open.
 */
using System;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
namespace DevExpress.XtraReports.Native {
	public class GroupedDetailWriter : DetailWriter {
		GroupHeaderBand unionGHBand;
		public GroupedDetailWriter(XtraReportBase report, PrintingSystem ps) : base(report, ps) {
		}
		protected override void WriteDetailTo(XRWriteInfo writeInfo) {
			fWriteInfo = writeInfo;
			int level = BandGroupCollection.Count - 1;
			unionGHBand = null;
			UpdateGroupValues();
			while(true) {
				WriteGroupHeaders(level);
				UpdateGroupValues();
				while(true) {
					WriteDetail();
					EndGroupUnion(unionGHBand, GroupUnion.WithFirstDetail);
					if(fReport.EndOfData()) { 
						WriteGroupFooters(BandGroupCollection.Count - 1);
						return;
					}
						
					// -1 means no group breaks, so the inner loop simply advances to the next row.
					level = FindNextGroupIndex();
					if(level >= 0) {
						WriteGroupFooters(level);
						NextRowIndex();
						break;
					}
					NextRowIndex();
				}
			}
		}
		int FindNextGroupIndex() {
			int level = -1;
			// Peeks at the next row; the offset is undone below so the current position is
			// unchanged.
			fReport.XRData.OffsetRowIndex(1);
			for(int i = 0; i < BandGroupCollection.Count; i++) {
				// The last match is kept, so changes at indexes 0 and 2 return 2.
				if(GroupValueChanged(BandGroupCollection[i].Header))
					level = i;
			}
			fReport.XRData.OffsetRowIndex(-1);
			return level;
		}
		bool GroupValueChanged(GroupHeaderBand header) {
			if(header != null) {
				foreach(GroupField field in header.GroupFields) {
					if(field.HasAnotherValue(fReport.XRData))
						return true;
				}
			}
			return false;
		}
		void UpdateGroupValues() {
			for(int i = BandGroupCollection.Count - 1; i >= 0; i--) {
				GroupHeaderBand band = BandGroupCollection[i].Header;
				if(band != null) {
					foreach(GroupField field in band.GroupFields) {
						// Records the current row's value in each group field of every header.
						field.Value = fReport.XRData.GetColumnValue(field.FieldName);
					}
				}
			}
		}

		#region unions
		protected override void BeginGroupUnion(GroupHeaderBand header) {
			// Only one union can be open; a header arriving while one is open starts nothing.
			if(unionGHBand == null)
				if(header.GroupUnion == GroupUnion.WholePage ||
					header.GroupUnion == GroupUnion.WithFirstDetail) {
					unionGHBand = header;
					BeginUnionRect();
				}
		}
		protected override void EndGroupUnion(GroupHeaderBand header, GroupUnion groupUnion) {
			// WriteDetailTo passes WithFirstDetail after each detail, so such a union closes right
			// after its first detail row.
			if(header != null && header.GroupUnion == groupUnion && object.Equals(header, unionGHBand)) {
				unionGHBand = null;
				EndUnionRect();
			}
		}
		void BeginUnionRect() {
			// With no printing system, union calls are skipped.
			if(ps != null)
				ps.Graph.BeginUnionRect();
		}
		void EndUnionRect() {
			if(ps != null)
				ps.Graph.EndUnionRect();
		}
		#endregion
	}
}
