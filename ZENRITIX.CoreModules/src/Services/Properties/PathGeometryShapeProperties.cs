/*
 * Adds an IsClosedPath toggle on top of the shape properties of a PathGeometryShape.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;

namespace ZENRITIX.CoreModules.Services.Properties
{
	public class PathGeometryShapeProperties : ShapeProperties
	{
		private PathGeometryShape pathGeometryShape;

		public PathGeometryShapeProperties(PathGeometryShape shape, LayoutManager layoutManager)
			: base(shape, layoutManager)
		{
			pathGeometryShape = shape;
		}


		public bool IsClosedPath
		{
			get => pathGeometryShape.IsClosedPath;
			set
			{
				// The change is routed through the ActionManager as a SetPropertyAction that names
				// this property and carries the new value. The change notification is raised
				// afterwards so the grid rereads the getter.
				LayoutManager.ActionManager.Execute(new SetPropertyAction(this, nameof(IsClosedPath), value, LayoutManager), true);
				RaisePropertyChanged(() => IsClosedPath);
			}
		}
	}
}
