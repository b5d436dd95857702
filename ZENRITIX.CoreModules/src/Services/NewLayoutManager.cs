/*
 * Holds the state of one opened layout, including the layout record, its scan and shape managers,
 * the selection, the action manager and the renderer, and answers point queries against the scans
 * placed on it. GetPrimaryScanAtPoint narrows the scans near a point to C-scans whose actual
 * bounds contain it. It then picks one by blend mode through GetMinScan, GetMaxScan or a
 * lowest-ZIndex fallback. Each of these reads the value under the point with GetDataAtPoint, which
 * maps the point into the scan's data grid and texture and caches the texture's float data on the
 * scan.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.Services.Properties;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using SharpDX.Toolkit.Graphics;
using ZENRITIX.CoreModules.Graphics.Rendering;
using ZENRITIX.CoreModules.Graphics;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using Milabex.WPF.Localization;
using ZENRITIX.Core;
using Milabex.Core;
using System.Windows.Controls;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Core;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.CoreModules.Services.Attributes;
using System.Xml.Serialization;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.Model.Scan;
using ZENRITIX.Data.Model.Scan.Rendering;
using Milabex.WPF.Controls;

namespace ZENRITIX.CoreModules.Services
{
  public class NewLayoutManager 
  {
    public Inspection Inspection { get; private set; }
    public Layout Layout { get; private set; }
    public LayoutSettings Settings { get; private set; }
    public LayoutRenderManager Renderer { get; private set; }
    public MeasurementUnit MeasurementUnit { get; set; }
    public Selection Selection { get; private set; }
    public ActionManager ActionManager { get; private set; }
    public NewScanManager ScanManager { get; private set; }
    public ShapeManager ShapeManager { get; private set; }

    private object layoutLock = new object();

    /// <summary>
    /// Starts in metric units with an empty selection, action history and scan and shape managers;
    /// Layout stays null until LoadLayoutAsync has run.
    /// </summary>
    public NewLayoutManager()
    {
      MeasurementUnit = MeasurementUnit.Metric;
      Selection = new Selection();
      ActionManager = new ActionManager();
      ScanManager = new NewScanManager();
      ShapeManager = new ShapeManager();
    }  

    /// <summary>
    /// Runs LoadLayout inside a task from Task.Factory.StartNew, so Layout is only assigned once
    /// that task finishes and callers should await it before reading Layout.
    /// </summary>
    internal Task LoadLayoutAsync(int layoutId)
    {
      return Task.Factory.StartNew(() =>
      {
        LoadLayout(layoutId);
      }); 
    }

    private void LoadLayout(int layoutId)
    {
      using(var inspectionController = new InspectionController())
      {
        using (var layoutController = new LayoutController())
        {
          Layout = layoutController.GetLayout(layoutId);
        }
      }      
    }

    /// <summary>
    /// Starting from Rect.Empty makes the result exactly the union of the shape, scan and DXF
    /// bounds; with all three empty it stays Empty.
    /// </summary>
    public Rect GetLayoutBounds()
    {
      Rect b = Rect.Empty;
      b.Union(ShapeManager.GetShapeBounds());
      b.Union(ScanManager.Bounds);
      b.Union(Renderer.GetDXFBounds());

      return b;
    }

    public ScanLayoutInfo GetPrimaryScanAtPoint(double qX, double qY, BlendMode blendMode, out float dataValue, out Point dataPosition)
    {
      // Y is negated for the per-scan hit test and data lookup, while the coarse quadtree query
      // below uses qY unchanged.
      Point queryPoint = new Point(qX, -qY);
      // A 2 by 2 rectangle centred on the point gathers candidates, ordered with non-ForceOverlay
      // scans first by descending ZIndex; filteredList keeps that order.
      List<ScanLayoutInfo> l = ScanManager.List(new Rect(qX - 1, qY - 1, 2, 2));
      List<ScanLayoutInfo> filteredList = new List<ScanLayoutInfo>();

      for (int i = 0; i < l.Count; i++)
      {
        // The coarse query can return scans that merely overlap the small rectangle, so only
        // C-scan sources whose actual bounds contain the point at the current zoom are kept.
        if (l[i].SourceType == Scan.CScanSource && l[i].InActualBounds(queryPoint, Renderer.DisplayZoom))
        {
          filteredList.Add(l[i]);
        }
      }

      ScanLayoutInfo scan = null;
      dataValue = 0;
      dataPosition = new Point(0, 0);

      if (filteredList.Count > 0)
      {
        switch (blendMode)
        {
          case BlendMode.Minimum:
            scan = GetMinScan(filteredList, queryPoint, out dataValue, out dataPosition);
            break;
          case BlendMode.Maximum:
            scan = GetMaxScan(filteredList, queryPoint, out dataValue, out dataPosition);
            break;
          default:
            break;
        }

        // Overlay always takes the lowest ZIndex; Minimum falls back to it when GetMinScan found
        // nothing, for example when every value at the point is negative. Maximum without a hit
        // and any other mode return null with value 0.
        if (blendMode == BlendMode.Overlay || (scan == null && blendMode == BlendMode.Minimum && filteredList.Count > 0))
        {
          // The lowest ZIndex is the front scan, since BringToFront renumbers the front scan to 0.
          scan = filteredList.OrderBy(s => s.ZIndex).First();
          if(scan.SourceType == "CSCAN")
		        dataValue = GetDataAtPoint(scan, queryPoint, out dataPosition);
        }
      }

      return scan;
    }

    /// <summary>
    /// Picks the C-scan with the smallest positive value at the point; a zero value is only a
    /// placeholder while nothing is chosen, negatives are never chosen, and the first ForceOverlay
    /// scan wins and stops the loop. Example: values 5, 0, 3 give the third scan and 3; values 0, 0
    /// give the first scan and 0; values -2, -1 give null.
    /// </summary>
    private ScanLayoutInfo GetMinScan(List<ScanLayoutInfo> scans, Point queryPoint, out float dataValue, out Point dataPosition)
    {
      ScanLayoutInfo foundScan = null;
      float foundDataValue = float.MaxValue;
      dataPosition = new Point(0, 0);

      for (int i = 0; i < scans.Count; i++)
      {
        ScanLayoutInfo scan = scans[i];

        if (scan.SourceType == "CSCAN")
        {
          Point dataPos;
          float cScanValue = GetDataAtPoint(scan, queryPoint, out dataPos);

          if (scan.ForceOverlay)
          {
            dataPosition = dataPos;
            foundDataValue = cScanValue;
            foundScan = scan;
            break;
          }
          else
          {
            if (cScanValue > 0 && cScanValue < foundDataValue)
            {
              dataPosition = dataPos;
              foundDataValue = cScanValue;
              foundScan = scan;
            }
            else if (cScanValue == 0 && foundScan == null)
            {
              dataPosition = dataPos;
              foundScan = scan;
            }
          }
        }
      }

      dataValue = foundDataValue;
      // MaxValue here means only a zero-value placeholder was kept, so 0 is reported.
      if (dataValue == float.MaxValue)
        dataValue = 0;

      if (foundScan != null)
        return foundScan;

      dataPosition = new Point(0, 0);
      dataValue = 0;

      return null;
    }


    /// <summary>
    /// Picks the C-scan with the largest value, skipping scans flagged DataMissing, which
    /// GetMinScan does not skip. Starting at float.MinValue lets zero or negative values win when
    /// nothing larger exists, and the first ForceOverlay scan ends the search. Example: values -4,
    /// 2, 1 give the second scan and 2.
    /// </summary>
    private ScanLayoutInfo GetMaxScan(List<ScanLayoutInfo> scans, Point queryPoint, out float dataValue, out Point dataPosition)
    {
      ScanLayoutInfo foundScan = null;
      float foundDataValue = float.MinValue;    
      dataPosition = new Point(0, 0);

      for (int i = 0; i < scans.Count; i++)
      {
        ScanLayoutInfo scan = scans[i];

        if (!scan.DataMissing && scan.SourceType == "CSCAN")
        {
          Point dataPos;
          float cScanValue = GetDataAtPoint(scan, queryPoint, out dataPos);

          if (scan.ForceOverlay)
          {
            dataPosition = dataPos;
            foundDataValue = cScanValue;
            foundScan = scan;
            break;
          }
          else
          {
            if (cScanValue > foundDataValue)
            {
              dataPosition = dataPos;
              foundDataValue = cScanValue;
              foundScan = scan;
            }
          }
        }
      }

      dataValue = foundDataValue;

      if (foundScan != null)
        return foundScan;

      dataPosition = new Point(0, 0);
      dataValue = 0;

      return null;
    }

    /// <summary>
    /// Gets the data value and position at the specified position
    /// </summary>
    public float GetDataAtPoint(ScanLayoutInfo scan, Point queryPoint, out Point dataPosition)
    {
      float dataValue = 0;

      try
      {
        // Position is the scan's centre, so after UnRotate, subtracting half of ScaleX and ScaleY
        // makes pointInsideScan run from 0 to ScaleX and 0 to ScaleY.
        Point unrotatedPoint = scan.UnRotate(queryPoint);
        Point scanOrigin = new Point(scan.Position.X - scan.ScaleX / 2, scan.Position.Y - scan.ScaleY / 2);

        Point pointInsideScan = new Point(unrotatedPoint.X - scanOrigin.X, unrotatedPoint.Y - scanOrigin.Y);
        // Two grids are indexed: dataPos in the SizeX by SizeY sample grid and texel in the
        // texture, whose size can differ. Example: ScaleX 100, SizeX 200 and a point 25 in give
        // dataPos.X 50; with a 100-wide texture, texel.X is 25.
        double normalScaleX = scan.ScaleX / scan.SizeX;
        double normalScaleY = scan.ScaleY / scan.SizeY;

        Point dataPos = new Point((int)(pointInsideScan.X / normalScaleX), (int)(pointInsideScan.Y / normalScaleY));

        if (scan.Texture == null)
        {
          dataPosition = dataPos;
          dataValue = 0;
        }
        else
        {

          double scaleX = scan.ScaleX / scan.Texture.Width;
          double scaleY = scan.ScaleY / scan.Texture.Height;
          Point texel = new Point((int)Math.Floor(pointInsideScan.X / scaleX), (int)Math.Floor(pointInsideScan.Y / scaleY));

          // Direction 0, FlipX and FlipY mirror texel and dataPos together so they stay aligned.
          // Direction 0 with FlipY cancels in Y. Example: with height 100, texel.Y 10 becomes 89.
          if (scan.Direction == 0)
          {
            texel = new Point(texel.X, (scan.Texture.Height - texel.Y) - 1);
            dataPos = new Point(dataPos.X, (scan.SizeY - dataPos.Y) - 1);
          }

          if (scan.FlipX)
          {
            texel = new Point((scan.Texture.Width - texel.X) - 1, texel.Y);
            dataPos = new Point((scan.SizeX - dataPos.X) - 1, dataPos.Y);
          }

          if (scan.FlipY)
          {
            texel = new Point(texel.X, (scan.Texture.Height - texel.Y) - 1);
            dataPos = new Point(dataPos.X, (scan.SizeY - dataPos.Y) - 1);
          }

          // The texture's floats are copied out once and cached on the scan, and are read again
          // only when TextureDetailLevel differs from the level recorded in DataMip; the read
          // holds the render lock.
          if (scan.TextureData == null || scan.TextureDetailLevel != scan.DataMip)
          {
            lock (ToolkitWriteableBitmapHost.RenderLock)
            {
              scan.TextureData = scan.Texture.GetData<float>();
            }
            scan.DataMip = scan.TextureDetailLevel;
          }
          var textureData = scan.TextureData;          
          // Row-major index; an index outside the array gives value 0 while dataPosition is still
          // reported.
          int index = (int)texel.Y * scan.Texture.Width + (int)texel.X; 

          dataPosition = dataPos;
          if (index >= 0 && index < textureData.Length)
          {
            dataValue = textureData[index];
          }
          else
          {
            dataValue = 0;
          }
        }
      }
      catch (Exception ex)
      {
        // Any exception is turned into position (-1, -1) and value 0 instead of propagating.
        dataPosition = new Point(-1, -1);
        dataValue = 0;
      }

      return dataValue;
    }    
  }
}
