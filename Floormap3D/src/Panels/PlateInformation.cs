namespace Floormap3D.Panels
{
	/// <summary>
	/// One line of the plate information PnlScan shows: the plate's name and whether its scans are
	/// complete and valid.
	/// </summary>
	public class PlateInformation
	{
		public string Plate;
		public bool Valid;
	}
}
