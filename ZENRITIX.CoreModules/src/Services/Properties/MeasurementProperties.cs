/*
 * Presents a MeasurementShape's entity in the property grid, passing the shape, the entity's Id
 * and ObjectType.LayoutMeasurement to the base class. EntityId reads the entity's Id on each
 * access, and Browsable(false) hides both EntityId and EntityType from the grid.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data.Model;
using Milabex.WPF.Localization;
using System.ComponentModel;

namespace ZENRITIX.CoreModules.Services.Properties
{
	public class MeasurementProperties : BaseItemProperties, IHasNotes
	{
		private MeasurementShape measurementShape;
		public MeasurementProperties(MeasurementShape measurementShape, LayoutManager layoutManager)
			: base(measurementShape, measurementShape.Entity.Id, ObjectType.LayoutMeasurement, layoutManager)
		{
			this.measurementShape = measurementShape;
		}

		[Browsable(false)]
		public int EntityId
		{
			get { return measurementShape.Entity.Id; }
		}

		[Browsable(false)]
		public ObjectType EntityType
		{
			get { return ObjectType.LayoutMeasurementEnd; }
		}


		[TranslatableCategory("ZENRITIX.CoreModules::Category_general"), TranslatableDisplayName("ZENRITIX.CoreModules::Notes")]
		public string _Notes
		{
			get { return ""; }
			set { }
		}
	}
}
