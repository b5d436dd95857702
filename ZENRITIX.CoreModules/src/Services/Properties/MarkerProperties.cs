/*
 * Wraps the marker of a PinShape for the property grid. The base class receives the shape, the
 * marker's Id and ObjectType.Marker. EntityId and EntityType report that same Id and type, and
 * Browsable(false) keeps both off the grid while leaving them readable in code.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data.Model;
using Milabex.WPF.Localization;
using System.ComponentModel;

namespace ZENRITIX.CoreModules.Services.Properties
{
	public class MarkerProperties : BaseItemProperties, IHasNotes
	{
		private PinShape pinShape;
		public MarkerProperties(PinShape pinShape, LayoutManager layoutManager)
			: base(pinShape, pinShape.Marker.Id, ObjectType.Marker, layoutManager)
		{
			this.pinShape = pinShape;
		}

		[Browsable(false)]
		public int EntityId
		{
			get { return pinShape.Marker.Id; }
		}

		[Browsable(false)]
		public ObjectType EntityType
		{
			get { return ObjectType.Marker; }
		}
	

		[TranslatableCategory("ZENRITIX.CoreModules::Category_general"), TranslatableDisplayName("ZENRITIX.CoreModules::Notes")]
		public string _Notes
		{
			get { return ""; }
			set { }
		}
	}
}
