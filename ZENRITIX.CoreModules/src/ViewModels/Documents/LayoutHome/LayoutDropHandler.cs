/*
 * Lets prefabs be dragged onto the layout. DragOver allows a copy only past a 20-unit margin. Drop
 * builds a XAMLShape from the prefab's XAML, places it at the world position under the pointer and
 * adds it through the undoable action manager.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.CoreModules.ViewModels.Tools;
using Milabex.Graphics.Direct2D;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.DragDrop;


namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome
{
	public class LayoutDropHandler : IDropTarget
	{
		private LayoutManager layoutManager;

		public LayoutDropHandler(LayoutManager layoutManager)
		{
			this.layoutManager = layoutManager;
		}

		public void DragOver(IDropInfo dropInfo)
		{
			// Positions of 20 or less on either axis are refused, matching the 20-unit offset that
			// Drop subtracts.
			if (dropInfo.DropPosition.X > 20 && dropInfo.DropPosition.Y > 20)
			{
				dropInfo.Effects = System.Windows.DragDropEffects.Copy;
			}
			else
			{
				dropInfo.Effects = System.Windows.DragDropEffects.None;
			}
		}

		public void Drop(IDropInfo dropInfo)
		{
			dropInfo.Effects = System.Windows.DragDropEffects.None;

			// Data that is not a Prefab is ignored, and nothing is added.
			var prefab = dropInfo.Data as Prefab;

			if (prefab != null)
			{
				var shape = new XAMLShape(layoutManager);

				shape.Paths = PathParser.Parse(layoutManager.Renderer.Direct2DSurface.D2DFactory, prefab.XAML);

				// A drop at (120, 70) becomes (100, 50) before conversion to world coordinates.
				var dropPosition = new System.Windows.Point(dropInfo.DropPosition.X - 20, dropInfo.DropPosition.Y - 20);

				DropXamlShape(shape, dropPosition, prefab.XAML);
			}
		}

		private void DropXamlShape(XAMLShape shape, System.Windows.Point dropPosition, string shapeXAML)
		{
			var worldPosition = layoutManager.Renderer.GetWorldPosition(dropPosition);

			shape.Position = new SharpDX.Vector2((float)worldPosition.X, (float)worldPosition.Y);
			shape.Rotation = 0;
			shape.Scale = new SharpDX.Vector2(1);
			((Data.EF.Shape)shape.Entity).XAML = shapeXAML;

			layoutManager.ActionManager.Execute(new AddShapeAction(layoutManager, shape), true);

			// Redraws after the shape is added so that it appears at once.
			layoutManager.ForceDraw();
		}
	}
}
