/*
 * Exposes a plate's name, nominal thickness, reference point and orientation to the property grid,
 * reading each one from the wrapped PlateInfo. Only Name is writable, and edits to it go through a
 * SetPropertyAction on the ActionManager, followed by a change notification.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using System.ComponentModel;

namespace ZENRITIX.CoreModules.Services.Properties
{
	public class PlateProperties : BaseItemProperties
	{
		/// <summary>
		/// Protected so that derived property classes can read the plate directly.
		/// </summary>
		protected PlateInfo plateInfo;
		public PlateProperties(PlateInfo plateInfo, LayoutManager layoutManager)
			: base(plateInfo, plateInfo.Id, plateInfo.ObjectType, layoutManager)
		{
			this.plateInfo = plateInfo;
		}

		[Category("General")]
		public string Name
		{
			get { return plateInfo.Name; }
			set
			{
				// Follows the same path as IsClosedPath: the action names this property and
				// carries the new value and the manager.
				LayoutManager.ActionManager.Execute(new SetPropertyAction(this, nameof(Name), value, LayoutManager), true);
				RaisePropertyChanged(() => Name);
			}
		}

		[Category("General")]
		public double NominalThickness
		{
			get { return plateInfo.NominalThickness; }
		}

		[Category("Layout"), DisplayName("Plate Reference")]
		public PlateReferencePoint PlateReference
		{
			// The stored value is cast to the PlateReferencePoint enum for display; a C# enum cast
			// does not validate, so an out-of-range stored value still converts without error.
			get { return (PlateReferencePoint)plateInfo.PlateReference; }
		}

		[Category("Layout"), DisplayName("Orientation")]
		public PlateOrientation Orientation
		{
			get { return (PlateOrientation)plateInfo.PlateOrientation; }
		}
	}
}
