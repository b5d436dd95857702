/*
 * Gives a PatchPlate's width, height and corner radius localized labels so a property grid can
 * edit them, with each value read from and written straight to the wrapped plate. Unlike the other
 * property classes, it has no base class, no LayoutManager, no undo action and no redraw call.
 * Values pass through unchanged.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data.EF;
using Milabex.WPF.Localization;

namespace ZENRITIX.CoreModules.Services.Properties
{
	public class PatchPlateProperties
	{
		/// <summary>
		/// This is the only state. The constructor accepts a null plate without a check, and the
		/// failure then comes on the first property access.
		/// </summary>
		private PatchPlate patchPlate;
		public PatchPlateProperties(PatchPlate patchPlate)
		{
			this.patchPlate = patchPlate;

		}

		[TranslatableCategory("ZENRITIX.CoreModules::Layout"), TranslatableDisplayName("ZENRITIX.CoreModules::Width"), TranslatableDescription("ZENRITIX.CoreModules::Patch_plate_width_description")]
		public double Width
		{
			get { return patchPlate.Width; }
			set { patchPlate.Width = value; }
		}

		[TranslatableCategory("ZENRITIX.CoreModules::Layout"), TranslatableDisplayName("ZENRITIX.CoreModules::Height"), TranslatableDescription("ZENRITIX.CoreModules::Patch_plate_height_description")]
		public double Height
		{
			get { return patchPlate.Height; }
			set { patchPlate.Height = value; }
		}

		[TranslatableCategory("ZENRITIX.CoreModules::Layout"), TranslatableDisplayName("ZENRITIX.CoreModules::Corner_radius"), TranslatableDescription("ZENRITIX.CoreModules::Patch_plate_corner_radius_description")]
		public double CornerRadius
		{
			get { return patchPlate.CornerRadius; }
			set { patchPlate.CornerRadius = value; }
		}
	}
}
