/*
 * Exposes one scan placement to a property grid, converting stored millimetres, radians and
 * centre-based positions into the units and conventions shown to the user. Getters read the
 * ScanLayoutInfo directly. Setters for position and size run a move or resize action through the
 * layout manager's ActionManager only when the value changes, while the rotation setter always
 * runs its action. The scan name is read once in the constructor and cached. RenderFront switches
 * the render layer and forces a redraw.
 */
using ZENRITIX.CoreModules.Graphics;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Milabex.WPF.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using System;
using System.ComponentModel;
using System.Windows;
using ZENRITIX.CoreModules.Services.Properties;
using Milabex.Core;
using SharpDX;
using ZENRITIX.Data.Model;
using System.Xml.Serialization;

namespace ZENRITIX.CoreModules.Services
{
  public class ScanLayoutInfoImageProperties : BaseItemProperties, IScanLayoutInfoProperties, IHasProperties
  {
    private Scan scan;
    private ScanLayoutInfo scanLayoutInfo;
    private Vector2 renderOffset;
    private string scanName;
    private double previousX, previousY, previousRotation, previousWidth, previousHeight;

    /// <summary>
    /// The base class receives the placement, its ScanId and the Scan object type; the name comes
    /// from a short-lived ScanController.
    /// </summary>
    public ScanLayoutInfoImageProperties(ScanLayoutInfo scanLayoutInfo, LayoutManager layoutManager) : base(scanLayoutInfo, scanLayoutInfo.ScanId, ObjectType.Scan, layoutManager)
    {
      this.scanLayoutInfo = scanLayoutInfo;
      renderOffset = new Vector2((float)scanLayoutInfo.ScaleX / 2, (float)scanLayoutInfo.ScaleY / 2);

      using (var scanController = new ScanController())
      {
        scan = scanController.GetScan(scanLayoutInfo.ScanId);
        scanName = scan.Name;        
      }
    }

    [Browsable(false)]
    public ScanLayoutInfo ScanLayoutInfo { get => scanLayoutInfo; set => scanLayoutInfo = value; }

    /// <summary>
    /// Rotates the centre-to-corner vector (+half width, -half height) with the scan. Getters
    /// subtract it, so displayed positions refer to the opposite corner, turned with the scan.
    /// Example: width 100, height 40 and no rotation give (50, -20).
    /// </summary>
    private Vector2 GetOriginOffset()
    {
      var offset = new Vector2((float)scanLayoutInfo.ScaleX / 2, (float)-scanLayoutInfo.ScaleY / 2);
      var matrix = Matrix.RotationZ((float)scanLayoutInfo.Rotation);
      return Vector2.TransformCoordinate(offset, matrix);
    }

    public object GetProperties()
    {
      return this;
    }

    /// <summary>
    /// Gets and sets the PositionX of the object.
    /// </summary>
    [TranslatableCategory("ZENRITIX.CoreModules::Category_Layout")]
    [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_X_description")]
    public double PositionX
    {
      get
      {
        // Example in metric with no rotation: centre X 150 mm and width 100 give 100 mm before
        // conversion to the large unit.
        var offset = GetOriginOffset();        
        return LayoutManager.MeasurementUnit.ToLargeUnitFromMM(scanLayoutInfo.PositionX - offset.X);
      }
      set
      {
        var offset = GetOriginOffset();
        // Reverses the getter to get the new centre in millimetres, then moves by the difference
        // instead of writing PositionX.
        double newValue = LayoutManager.MeasurementUnit.ToMMFromLargeUnit(value) + offset.X;

        if (scanLayoutInfo.PositionX != newValue)
        {
          var dx = newValue - scanLayoutInfo.PositionX;
          Selection selection = new Selection(scanLayoutInfo);
          selection.CalculateBounds();
          // A one-item selection with freshly calculated bounds is moved by dx only through
          // ActionManager.
          LayoutManager.ActionManager.Execute(new MoveSelectionAction(LayoutManager, selection, selection.WorldBounds.Value, dx, 0));
        }
      }
    }

    /// <summary>
    /// Gets and sets the PositionY of the object.
    /// </summary>
    [TranslatableCategory("ZENRITIX.CoreModules::Category_Layout")]
    [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_Y_description")]
    public double PositionY
    {
      get
      {
        var offset = GetOriginOffset();
        // Y is negated for display, so displayed values grow opposite to the stored coordinate.
        return -LayoutManager.MeasurementUnit.ToLargeUnitFromMM(scanLayoutInfo.PositionY - offset.Y);
      }
      set
      {
        var offset = GetOriginOffset();
        // The display sign is undone before adding the offset, and the stored-coordinate delta is
        // passed negated to the move action.
        double newValue = -LayoutManager.MeasurementUnit.ToMMFromLargeUnit(value) + offset.Y;
        if (scanLayoutInfo.PositionY != newValue)
        {
          var dy = newValue - scanLayoutInfo.PositionY;
          Selection selection = new Selection(scanLayoutInfo);
          selection.CalculateBounds();
          LayoutManager.ActionManager.Execute(new MoveSelectionAction(LayoutManager, selection, selection.WorldBounds.Value, 0, -dy));
        }
      }
    }
    
    /// <summary>
    /// Gets or sets the width of the scan. 
    /// </summary>
    [TranslatableCategory("ZENRITIX.CoreModules::Category_Layout")]
    [TranslatableDisplayName("ZENRITIX.CoreModules::Width")]
    [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_Width_description")]
    public double Width
    {
      get
      {
        // Sizes use the small unit, while positions use the large unit.
        return LayoutManager.MeasurementUnit.ToSmallUnitFromMM(scanLayoutInfo.ScaleX);
      }
      set
      {
        double newValue = LayoutManager.MeasurementUnit.ToMMFromSmallUnit(value);

        if (scanLayoutInfo.ScaleX != newValue)
        {
          // Passing the current ScaleY changes only the width.
          LayoutManager.ActionManager.Execute(new SetScanSizeAction(LayoutManager, scanLayoutInfo, newValue, scanLayoutInfo.ScaleY));
        }
      }
    }

    /// <summary>
    /// Gets or sets the height of the scan. 
    /// </summary>
    [TranslatableCategory("ZENRITIX.CoreModules::Category_Layout")]
    [TranslatableDisplayName("ZENRITIX.CoreModules::Height")]
    [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_Height_description")]
    public double Height
    {
      get
      {
        return LayoutManager.MeasurementUnit.ToSmallUnitFromMM(scanLayoutInfo.ScaleY);
      }
      set
      {
        double newValue = LayoutManager.MeasurementUnit.ToMMFromSmallUnit(value);

        if (scanLayoutInfo.ScaleY != newValue)
        {
          LayoutManager.ActionManager.Execute(new SetScanSizeAction(LayoutManager, scanLayoutInfo, scanLayoutInfo.ScaleX, newValue));
        }
      }
    }

    /// <summary>
    /// Gets or sets the rotation of the scan. 
    /// </summary>
    [TranslatableCategory("ZENRITIX.CoreModules::Category_Layout")]
    [TranslatableDisplayName("ZENRITIX.CoreModules::Rotation")]
    [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_Rotation_description")]
    public double Rotation
    {
      get
      {
        // Stored radians become degrees in [0, 360) rounded to one decimal: -π/2 gives -90, which
        // becomes 270.
        float r = MathUtil.RadiansToDegrees((float)scanLayoutInfo.Rotation) % 360;
        if (r < 0)
          r += 360;
        return Math.Round(r, 1);
      }
      set
      {
        // The action takes a delta about the centre of the world bounds, not an absolute angle.
        // Example: current π/2 and a new value of 180 give π/2.
        var center = scanLayoutInfo.WorldBounds.GetCenter();
        var rotation = MathUtil.DegreesToRadians((float)value % 360) - (float)scanLayoutInfo.Rotation;
        var scanSelection = new Selection(scanLayoutInfo);
        scanSelection.CalculateBounds();
        LayoutManager.ActionManager.Execute(new AddSelectionRotationAction(LayoutManager, scanSelection, rotation, center));
      }
    }

    /// <summary>
    /// Gets the name of the scan. 
    /// </summary>
    [TranslatableCategory("ZENRITIX.CoreModules::Category_general")]
    [TranslatableDisplayName("ZENRITIX.CoreModules::Name")]
    [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_Name_description")]
    public string Name
    {
      get
      {
        return scanName;
      }
    }

    /// <summary>
    /// Gets or sets whether the scan will be rendered on the front of the layout, ignoring layering order.
    /// </summary>
    [TranslatableCategory("ZENRITIX.CoreModules::Category_Layout")]
    [TranslatableDisplayName("ZENRITIX.CoreModules::RenderFront")]
    [TranslatableDescription("ZENRITIX.CoreModules::ScanLayoutInfo_RenderFront_description")]
    public bool RenderFront
    {
      get
      {
        // Layer 2 means front; clearing the flag always sets layer 1, whatever the layer was
        // before.
        return scanLayoutInfo.RenderLayer == 2;
      }
      set
      {
        if (value)
        {
          scanLayoutInfo.RenderLayer = 2;
        }
        else
        {
          scanLayoutInfo.RenderLayer = 1;
        }
        // The layer is written directly rather than through ActionManager, and ForceDraw makes the
        // change visible.
        LayoutManager.ForceDraw();
      }
    }
  }
}
