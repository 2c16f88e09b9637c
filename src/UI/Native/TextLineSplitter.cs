/*
 * Splits a block of text into horizontal line strips by measuring the region each character
 * occupies within given bounds. ProcessText resets the state and measures the regions in batches
 * of 32. It then drops characters whose region is empty and groups the rest into lines by vertical
 * position. Finally it pads with empty strips above and below so the strips cover the bounds.
 * Results are read through Count and the indexer and stay valid until the next ProcessText call.
 */
using System.Collections;
using System.Drawing;

namespace DevExpress.XtraReports.UI.Native {
	public partial class TextLineSplitter {
		ArrayList textInfoList = new ArrayList();
		string text = string.Empty;
		Graphics gr;
		RectangleF bounds = RectangleF.Empty;
		StringFormat stringFormat;
		Font font;
		public int Count { get { return textInfoList.Count; } }
		public TextInfo this[int index] { get { return (TextInfo)textInfoList[index]; } }
		public TextLineSplitter(Graphics gr, StringFormat stringFormat) {
			this.gr = gr;
			this.stringFormat = stringFormat;
		}
		private void Reset(string text, RectangleF bounds, Font font) {
			textInfoList.Clear();
			this.text = text;
			this.bounds = bounds;
			this.font = font;
		}
		/// <summary>
		/// Removing character i from the text keeps text indices aligned with region indices, which
		/// SplitBounds relies on when it cuts lines with Substring. The index advances only when
		/// nothing is removed.
		/// </summary>
		private void PurgeRegionList(ArrayList regionList) {
			for(int i = 0; i < regionList.Count; )
				if(((Region)regionList[i]).GetBounds(gr).IsEmpty) {
					((Region)regionList[i]).Dispose();
					regionList.RemoveAt(i);
					text = text.Remove(i, 1);
				} else
					i++;
		}
		private ArrayList GetCharacterRegions() {
			ArrayList list = new ArrayList(text.Length);
			// A 70-character text gives two full batches (0–31 and 32–63) and a last batch of 6
			// from index 64. The last batch is requested even when its count is 0.
			int regionCount = text.Length / 32;
			int leftCount = text.Length % 32;
			for(int i = 0; i < regionCount; i++)
				list.AddRange(GetSmallCharacterRegions(i * 32, 32));
			list.AddRange(GetSmallCharacterRegions(regionCount * 32, leftCount));
			return list;
		}
		private void AddTextInfo(float y, float height, int startIndex, int lineLength) {
			AddTextInfo(y, height, text.Substring(startIndex, lineLength));
		}
		private void AddHead() {
			float y = this[0].Bounds.Y;
			float headHeight = y - bounds.Top;
			if(headHeight > 0) {
				// A gap above the first line that is shorter than half that line's height is
				// absorbed into the first strip; a larger gap becomes its own empty strip. For
				// example, with a bounds top of 10 and a first line at 14 of height 12, the gap of
				// 4 is under 6, so the strip becomes Y 10, height 16.
				if(headHeight < this[0].Bounds.Height / 2) {
					TextInfo ti = this[0];
					ti.Bounds.Y -= headHeight;
					ti.Bounds.Height += headHeight;
					// TextInfo is a struct, so the changed copy has to be stored back into the
					// list.
					textInfoList[0] = ti;
				} else
					textInfoList.Insert(0, new TextInfo(new RectangleF(bounds.X, bounds.Y, bounds.Width, y - bounds.Y), string.Empty));
			}
		}
		private void AddTail() {
			float bottom = this[Count - 1].Bounds.Bottom;
			if(bounds.Bottom > bottom)
				AddTextInfo(bottom, bounds.Bottom - bottom, string.Empty);
		}
		private void SplitBounds(ArrayList regionList) {
			if(regionList.Count > 0) {
				int lineLength = 1;
				int indexStart = 0;
				RectangleF rectBounds = ((Region)regionList[0]).GetBounds(gr);
				for(int i = 1; i < regionList.Count; i++) {
					RectangleF nextBounds = ((Region)regionList[i]).GetBounds(gr);
					// A region starting at or below the current line's bottom opens a new line.
					// The finished line's height runs to the next line's top, so each gap between
					// lines belongs to the line above it.
					if(nextBounds.Top >= rectBounds.Bottom) {
						AddTextInfo(rectBounds.Y, nextBounds.Top - rectBounds.Y, indexStart, lineLength);	 
						rectBounds = nextBounds;
						lineLength = 1;
						indexStart = i;
					} else
						lineLength++;
				}
				// The last line keeps its own height. AddTail then pads down to the bounds'
				// bottom, before AddHead may insert at index 0.
				AddTextInfo(rectBounds.Y, rectBounds.Height, indexStart, lineLength);
				AddTail();	
				AddHead();	
			} else
				AddTextInfo(bounds.Y, bounds.Height, string.Empty);
		}
		public void ProcessText(string text, RectangleF bounds, Font font) {
			Reset(text, bounds, font);
			ArrayList regionList = GetCharacterRegions();
			if(regionList != null) {
				try {
					PurgeRegionList(regionList);
					SplitBounds(regionList);
				}
				finally {
					// Remaining regions are disposed even if splitting throws; purged regions were
					// already disposed when they were removed.
					for(int i = 0; i < regionList.Count; i++)
						((Region)regionList[i]).Dispose();
				}
			}
		}
		/// <summary>
		/// One strip's bounds and the text on it. Empty text marks padding above or below the
		/// lines.
		/// </summary>
		public struct TextInfo {
			public RectangleF Bounds;
			public string Text;
			public TextInfo(RectangleF Bounds, string Text) {
				this.Bounds = Bounds;
				this.Text = Text;
			}
		}
	}
}
