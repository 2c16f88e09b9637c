namespace DevExpress.XtraReports.UI.Native {
	/// <summary>
	/// Lists nine positions, each pairing a horizontal and a vertical placement.
	/// </summary>
	public enum TextRotation {
		LeftTop,
		CenterTop,
		RightTop,
		LeftCenter,
		CenterCenter,
		RightCenter,
		LeftBottom,
		CenterBottom,
		RightBottom
	}
}
