/*
 * Adapts a modification shape for the property grid, exposing its name, intensity, offset, mask
 * and modification types, custom mask path and size. Each edit is sent as an EditPropertyAction on
 * the modification record through the layout manager's ActionManager, so a layout manager is
 * required for any write. Mask and modification types are stored as ints on the record and cast to
 * their enums when read. Width and height are derived from the start and end coordinates, and
 * writing them moves only the end point.
 */
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.Model;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.PropertyGrid;
using System.ComponentModel;

namespace ZENRITIX.CoreModules.Services.Properties
{
    public class ModificationProperties : BaseItemProperties, IHasNotes
	{
		private ModificationShape modificationShape;

		/// <summary>
		/// The modification's Id and ObjectType.Anomaly become the base item's id and type.
		/// </summary>
		public ModificationProperties(ModificationShape modificationShape, LayoutManager layoutManager) :
			base(modificationShape, modificationShape.Modification.Id, ObjectType.Anomaly, layoutManager)
		{
			this.modificationShape = modificationShape;
		}

		// Searchable properties
		[Browsable(false)]
		public int EntityId => modificationShape.Modification.Id;

		[Browsable(false)]
		public ObjectType EntityType => ObjectType.Anomaly;

		// User defined properties
		[TranslatableCategory("ZENRITIX.CoreModules::Category_general")]
		[TranslatableDisplayName("ZENRITIX.CoreModules::Notes")]
		public string _Notes
		{
			get
			{
				return "";
			}
			set
			{
			}
		}

		[TranslatableCategory("ZENRITIX.CoreModules::Category_general")]
		[TranslatableDisplayName("ZENRITIX.CoreModules::Name")]
		public string Name
		{
			get { return modificationShape.Modification.Name; }
			set
			{
				if (modificationShape.Modification.Name != value)
					LayoutManager.ActionManager.Execute(new EditPropertyAction<string>(LayoutManager, this, modificationShape.Modification, () => modificationShape.Modification.Name, value), true);
			}
		}
		
		/// <summary>
		/// The custom editor type controls how the grid edits this value; the empty description
		/// leaves no help text.
		/// </summary>
		[Category("Modification Settings")]
		[DisplayName("Intensity")]
		[Editor(typeof(ModificationIntensityDoubleEditor), typeof(PropertyEditor))]
		[Description("")]
		public double Intensity
		{
			get { return modificationShape.Modification.Intensity; }
			set
			{
				if (modificationShape.Modification.Intensity != value)
					LayoutManager.ActionManager.Execute(new EditPropertyAction<double>(LayoutManager, this, modificationShape.Modification, () => modificationShape.Modification.Intensity, value), true);
			}
		}

		[Category("Modification Settings")]
		[DisplayName("Offset")]
		[Editor(typeof(ModificationOffsetDoubleEditor), typeof(PropertyEditor))]
		[Description("")]
		public double Offset
		{
			get { return modificationShape.Modification.Offset; }
			set
			{
				if (modificationShape.Modification.Offset != value)
					LayoutManager.ActionManager.Execute(new EditPropertyAction<double>(LayoutManager, this, modificationShape.Modification, () => modificationShape.Modification.Offset, value), true);
			}
		}

		public MaskType MaskType
		{
			// The record holds an int, so the comparison below is made on the int, and the action
			// edits the int member.
			get { return (MaskType)modificationShape.Modification.MaskType; }
			set
			{
				if (modificationShape.Modification.MaskType != (int)value)
					LayoutManager.ActionManager.Execute(new EditPropertyAction<int>(LayoutManager, this, modificationShape.Modification, () => modificationShape.Modification.MaskType, (int)value), true);
			}
		}

		public ModificationType ModificationType
		{

			get { return (ModificationType)modificationShape.Modification.ModificationType; }
			set
			{
				if (modificationShape.Modification.ModificationType != (int)value)
					LayoutManager.ActionManager.Execute(new EditPropertyAction<int>(LayoutManager, this, modificationShape.Modification, () => modificationShape.Modification.ModificationType, (int)value), true);
			}
		}

		public string CustomMaskPath
		{
			get { return modificationShape.Modification.CustomMaskPath; }
			set
			{
				if (modificationShape.Modification.CustomMaskPath != value)
					LayoutManager.ActionManager.Execute(new EditPropertyAction<string>(LayoutManager, this, modificationShape.Modification, () => modificationShape.Modification.CustomMaskPath, value), true);
			}
		}

		public double Width
		{
			// Width is the span between the start and end X coordinates, so an end point left of
			// the start gives a negative width.
			get { return modificationShape.Modification.EndX - modificationShape.Modification.StartX; }
			set
			{
				// Sizes below 1 are raised to 1, so a shape cannot collapse to zero or negative
				// width through this setter.
				if (value < 1)
					value = 1;

				// StartX stays fixed and EndX moves; for example StartX 10 with width 0.5 becomes
				// EndX 11. There is no equality check here, so an action runs even when the width
				// is unchanged.
				LayoutManager.ActionManager.Execute(new EditPropertyAction<double>(LayoutManager, this, modificationShape.Modification, () => modificationShape.Modification.EndX, modificationShape.Modification.StartX + value), true);
				// Bounds are recalculated after the action so the shape's extent matches the new
				// end coordinate.
				modificationShape.CalculateBounds();
			}
		}

		public double Height
		{
			get { return modificationShape.Modification.EndY - modificationShape.Modification.StartY; }
			set
			{
				if (value < 1)
					value = 1;

				// As with Width, StartY stays fixed and EndY becomes StartY plus the clamped
				// height, and the bounds are recalculated afterwards.
				LayoutManager.ActionManager.Execute(new EditPropertyAction<double>(LayoutManager, this, modificationShape.Modification, () => modificationShape.Modification.EndY, modificationShape.Modification.StartY + value), true);
				modificationShape.CalculateBounds();
			}
		}

		// System defined properties
		[Browsable(false)]
		public TagProperties SystemProperties { get; set; }
	}
}
