using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using Milabex.WPF.Services;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Core.Services;
using Milabex.WPF.Core.UndoRedo;

namespace ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.UserActions
{
  /// <summary>
  /// User action for entering the coordinates of a profile line for the layout.
  /// </summary>
  public class AddSectionUserAction : BaseLayoutUserAction
  {
    private const int MAX_SECTION_LENGTH = 4000;
    private const int MIN_SECTION_LENGTH = 10;

    private Cursor sectionCursor;
    private SectionShape sectionShape;
    private BScan section;
    private BScanType bscanType;
    private ShapeDisplayMode shapeDisplayMode;
    private bool snapHorizontalVertical;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="layoutManager">Rendering manager</param>
    /// <param name="layoutHomeViewModel">Layout home view model.</param>
    public AddSectionUserAction(LayoutManager layoutManager, LayoutHomeViewModel layoutHomeViewModel, 
      BScanType bscanType, ShapeDisplayMode shapeDisplayMode) : base(layoutManager, layoutHomeViewModel)
    {
      this.bscanType = bscanType;
      this.shapeDisplayMode = shapeDisplayMode;
      LoadCursor();
    }

    /// <summary>
    /// Load the add profile cursor.
    /// </summary>
    private void LoadCursor()
    {
      Uri uri = new Uri("/ZENRITIX.CoreModules;component/Views/Images/Cursors/section.cur", UriKind.Relative);
      StreamResourceInfo info = Application.GetResourceStream(uri);
      sectionCursor = new Cursor(info.Stream);
    }

    /// <summary>
    /// Start the user action.
    /// </summary>
    public override void Start()
    {
      ViewModel.DoSetToolMode("None");
      ViewModel.ActiveCursor = sectionCursor;
      LayoutManager.Selection.Clear();
      ViewModel.CursorQueryEnabled = false;

      snapHorizontalVertical = ServiceManager.GetService<IConfigurationCache>().
        GetParameterValue<bool>(UserContext.ActiveUser, "param_EnableBScanProfileSnap");
    }

    /// <summary>
    /// Finish the user action.
    /// </summary>
    public override void Finish()
    {
      ViewModel.DoSetToolMode("Select");
    }

    /// <summary>
    /// Mouse down.
    /// </summary>
    /// <param name="args">Mouse event arguments.</param>
    public override void MouseDown(MouseButtonEventArgs args)
    {
      if (args.ChangedButton == MouseButton.Right)
      {
        Finish();
      }
      else if (args.ChangedButton == MouseButton.Left)
      {
        CaptureMouse(args.Source);
        Point screenPoint = args.GetPosition(args.Source as IInputElement);
        screenPoint = new Point(screenPoint.X - 20, screenPoint.Y - 20);
        Point worldPosition = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(screenPoint), IsKeyPressed(Key.System));
        section = new BScan()
        {
          GroupId = 0,
          StartX = worldPosition.X,
          StartY = -worldPosition.Y,
          EndX = worldPosition.X,
          EndY = -worldPosition.Y,
          LayoutId = LayoutManager.Layout.Id,
          Type = (int)bscanType
        };

        if (shapeDisplayMode == ShapeDisplayMode.View)
          section.ViewId = ViewModel.ActiveView.Id;
        
        sectionShape = new SectionShape(section, LayoutManager);
        LayoutManager.Renderer.DesignShape = sectionShape;
      }
    }

    /// <summary>
    /// Mouse move.
    /// </summary>
    /// <param name="args">Mouse event arguments.</param>
    public override void MouseMove(MouseEventArgs args)
    {
      if (sectionShape != null)
      {
        Point screenPoint = args.GetPosition(args.Source as IInputElement);
        screenPoint = new Point(screenPoint.X - 20, screenPoint.Y - 20);
        Point worldPosition = LayoutManager.Renderer.GridManager.SnapToGrid(LayoutManager.Renderer.GetWorldPosition(screenPoint), IsKeyPressed(Key.System));

        // Snap horizontal or vertical.
        if (snapHorizontalVertical)
        {
          double pixelSize = 1.0f / ViewModel.LayoutManager.Settings.DisplayZoom;
          double deltaX = Math.Abs(section.StartX - worldPosition.X) * pixelSize;
          double deltaY = Math.Abs((-section.StartY) - worldPosition.Y) * pixelSize;
          if (deltaX > 50 && deltaX >= deltaY)
            worldPosition.Y = -section.StartY;
          else if (deltaY > 50)
            worldPosition.X = section.StartX;
        }

        var startPosition = new SharpDX.Vector2((float) section.StartX, (float) section.StartY);

        // Don't allow section lines longer than the maximum value.
        SharpDX.Vector2 currentPosition = new SharpDX.Vector2((float) worldPosition.X, (float) -worldPosition.Y);
        if ((currentPosition - startPosition).Length() < MAX_SECTION_LENGTH)
        {
          section.EndX = worldPosition.X;
          section.EndY = -worldPosition.Y;
        }

        // Fake a repaint to get the side view shapes moving.
        ViewModel.ForceDraw();
      }
    }

    /// <summary>
    /// Mouse up.
    /// </summary>
    /// <param name="args">Mouse event arguments.</param>
    public override void MouseUp(MouseButtonEventArgs args)
    {
      ReleaseMouse(args.Source);
      if (sectionShape == null)
        return;
      LayoutManager.Renderer.DesignShape = null;
      sectionShape.CalculateBounds();

      // Add the action shape if the shape is large enough. This will prevent small shapes from briefly being outlined which
      // can actually cause sudden changes to the layout home status bar results.
      var startPosition = new SharpDX.Vector2((float) section.StartX, (float) section.StartY);
      var endPosition = new SharpDX.Vector2((float)section.EndX, (float)section.EndY);
      if ((endPosition - startPosition).Length() > MIN_SECTION_LENGTH)
        LayoutManager.ActionManager.Execute(new AddShapeAction(LayoutManager, sectionShape), true);
      Finish();
    }
  }
}
