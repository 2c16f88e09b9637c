// Stand-in for the outside printing library: the printing system, its page settings, units and
// brick graphics, written from what the report engine calls; not the library itself.
using System;
using System.Drawing;

namespace DevExpress.XtraPrinting {
	public enum TextAlignment { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
	public static class GraphicsDpi {
		public const float Document = 300f;
		public static float UnitToDpi(GraphicsUnit unit) {
			switch(unit) {
				case GraphicsUnit.Inch: return 1f;
				case GraphicsUnit.Point: return 72f;
				case GraphicsUnit.Millimeter: return 25.4f;
				case GraphicsUnit.Display: return 100f;
				case GraphicsUnit.Pixel: return 96f;
			}
			return Document;
		}
	}
	public static class GraphicsUnitConverter {
		public static float Convert(float value, float fromDpi, float toDpi) {
			return value * toDpi / fromDpi;
		}
		public static RectangleF Convert(RectangleF rect, float fromDpi, float toDpi) {
			return new RectangleF(Convert(rect.X, fromDpi, toDpi), Convert(rect.Y, fromDpi, toDpi), Convert(rect.Width, fromDpi, toDpi), Convert(rect.Height, fromDpi, toDpi));
		}
	}
	public class BrickStyle {
		public static readonly Font DefaultFont = new Font(FontFamily.GenericSansSerif, 9.75f);
	}
	public class MarginsF {
		public float Left, Right, Top, Bottom;
		public MarginsF(float left, float right, float top, float bottom) {
			Left = left; Right = right; Top = top; Bottom = bottom;
		}
	}
	/// <summary>
	/// Page size and margins in document units. A change made outside Begin()...End() tells the
	/// document, which builds again.
	/// </summary>
	public class XtraPageSettings {
		PrintingSystem ps;
		SizeF pageSize = new SizeF(2550, 3300);
		MarginsF margins = new MarginsF(300, 300, 300, 300);
		internal XtraPageSettings(PrintingSystem ps) {
			this.ps = ps;
		}
		public SizeF PageSize { get { return pageSize; } set { pageSize = value; Changed(); } }
		public MarginsF MarginsF { get { return margins; } set { margins = value; Changed(); } }
		void Changed() {
			if(!ps.building)
				ps.Document.OnPageSettingsChanged();
		}
	}
	public class BrickGraphics {
		PrintingSystem ps;
		GraphicsUnit pageUnit = GraphicsUnit.Document;
		internal BrickGraphics(PrintingSystem ps) {
			this.ps = ps;
		}
		public GraphicsUnit PageUnit { get { return pageUnit; } set { pageUnit = value; } }
		/// <summary>
		/// Moves the rect, given in PageUnit, by the document's base offset and hands the brick to
		/// the document.
		/// </summary>
		public void DrawBrick(Brick brick, RectangleF rect) {
			Document doc = ps.Document;
			rect = GraphicsUnitConverter.Convert(rect, GraphicsDpi.UnitToDpi(pageUnit), GraphicsDpi.Document);
			rect.Offset(doc.BaseOffset);
			if(doc.CorrectImportBrickBounds)
				rect.Width = Math.Max(0, Math.Min(rect.Width, doc.UsefulPageRect.Width - rect.X));
			CustomBrick custom = brick as CustomBrick;
			if(custom != null)
				custom.Rect = rect;
			doc.AddBrick(brick);
		}
		public void BeginUnionRect() {
			ps.Document.BeginUnion();
		}
		public void EndUnionRect() {
			ps.Document.EndUnion();
		}
	}
	public partial class PrintingSystem : IDisposable {
		Document document;
		BrickGraphics graph;
		XtraPageSettings pageSettings;
		PreviewForm previewForm;
		internal bool building;
		public PrintingSystem() {
			graph = new BrickGraphics(this);
			pageSettings = new XtraPageSettings(this);
		}
		public Document Document { get { if(document == null) document = CreateDocument(); return document; } }
		public BrickGraphics Graph { get { return graph; } }
		public XtraPageSettings PageSettings { get { return pageSettings; } }
		public PreviewForm PreviewForm {
			get {
				if(previewForm == null || previewForm.IsDisposed)
					previewForm = new PreviewForm(this);
				return previewForm;
			}
		}
		protected virtual Document CreateDocument() {
			return new Document(this);
		}
		public void ClearContent() {
			Document.ClearContent();
		}
		public void Begin() {
			building = true;
		}
		public void End() {
			building = false;
			Document.End();
		}
		public void InsertPageBreak(float pos) {
			Document.InsertPageBreak(pos);
		}
		public virtual void Dispose() {
			if(previewForm != null)
				previewForm.Dispose();
		}
	}
}
