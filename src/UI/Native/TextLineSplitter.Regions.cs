using System.Drawing;

namespace DevExpress.XtraReports.UI.Native {
	public partial class TextLineSplitter {
		/// <summary>
		/// Measures count characters from start, one region each.
		/// </summary>
		private Region[] GetSmallCharacterRegions(int start, int count) {
			if(count == 0)
				return new Region[0];
			CharacterRange[] ranges = new CharacterRange[count];
			for(int i = 0; i < count; i++)
				ranges[i] = new CharacterRange(start + i, 1);
			using(StringFormat format = (StringFormat)stringFormat.Clone()) {
				format.SetMeasurableCharacterRanges(ranges);
				return gr.MeasureCharacterRanges(text, font, bounds, format);
			}
		}
		private void AddTextInfo(float y, float height, string text) {
			textInfoList.Add(new TextInfo(new RectangleF(bounds.X, y, bounds.Width, height), text));
		}
	}
}
