namespace Floormap3D.Controls
{
	/// <summary>
	/// Values of PlateDisplay.DataType for the calibrated and filtered views. The raw views follow:
	/// 4 raw MFL peaks, 5 raw STARS peaks.
	/// </summary>
	public static class DisplayType
	{
		public const int Measured = 0;
		public const int Top = 1;
		public const int Bottom = 2;
	}

	/// <summary>
	/// PlateDisplay.DataType for the filtered top and bottom sets compared.
	/// </summary>
	public static class FilteredDisplayType
	{
		public const int Compare = 3;
	}
}
