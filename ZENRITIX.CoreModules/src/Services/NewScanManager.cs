/*
 * Keeps the scans placed on a layout in four collections updated together: a quadtree for area
 * queries, lookups by placement Id and by ScanId, and a list holding layer order. Load reads each
 * placement of a layout through the data controllers and passes it to Add. Remove undoes Add in
 * all four collections. A lower ZIndex is further in front. The reordering methods change ZIndex
 * values, and RemapZIndex re-sorts the list and renumbers it 0, 1, 2 and so on.
 */
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using Milabex.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace ZENRITIX.CoreModules.Services
{
  public class NewScanManager
  {
    private QuadTree<ScanLayoutInfo> scanQuadTree;
    private Dictionary<int, ScanLayoutInfo> scanLayoutDictionary;
    private Dictionary<int, ScanLayoutInfo> scanDictionary;
    private List<ScanLayoutInfo> scanList;    

    public Rect Bounds { get; private set; } = Rect.Empty;

    public NewScanManager()
    {
      scanQuadTree = new QuadTree<ScanLayoutInfo>(new System.Windows.Size(500, 500), 10);
      scanDictionary = new Dictionary<int, ScanLayoutInfo>();
      scanLayoutDictionary = new Dictionary<int, ScanLayoutInfo>();
      scanList = new List<ScanLayoutInfo>();
    }

    public void Load(Layout layout)
    {
      using (var layoutController = new LayoutController())
      {
        using (var scanController = new ScanController())
        {
          var scanInfos = layoutController.ListScanLayoutInfos(layout);
          foreach (var scanInfo in scanInfos)
          {
            var scan = scanController.GetScan(scanInfo.ScanId);
            scanInfo.LoadScan(scan, layout);
            Add(scanInfo);
          }
        }
      }
    }

    public void Add(ScanLayoutInfo scan)
    {
      // A repeated Id is ignored; ScanId must also be unused, since Dictionary.Add throws on an
      // existing key.
      if (!scanLayoutDictionary.ContainsKey(scan.Id))
      {
        scanLayoutDictionary.Add(scan.Id, scan);
        scanDictionary.Add(scan.ScanId, scan);
        scanQuadTree.Insert(scan);
        scanList.Add(scan);
      }
    }

    public void Remove(ScanLayoutInfo scan)
    {
      if (scanLayoutDictionary.ContainsKey(scan.Id))
      {
        scanQuadTree.Remove(scan);
        scanList.Remove(scan);
        scanLayoutDictionary.Remove(scan.Id);
        scanDictionary.Remove(scan.ScanId);
      }
    }

    public bool ContainsScan(Scan scan)
    {
      return scanDictionary.ContainsKey(scan.Id);
    }

    public bool ContainsScan(int scanId)
    {
      return scanDictionary.ContainsKey(scanId);
    }

    public List<ScanLayoutInfo> List(Rect bounds)
    {
      // OrderBy is stable, so non-ForceOverlay scans come before ForceOverlay ones, each group by
      // descending ZIndex, that is back to front.
      return scanQuadTree.Query(bounds, int.MaxValue).OrderByDescending(s => s.ZIndex).OrderBy(s => s.ForceOverlay).ToList();
    }

    public List<ScanLayoutInfo> List()
    {
      return scanList.OrderByDescending(s => s.ZIndex).OrderBy(s => s.ForceOverlay).ToList();
    }

    private void RemapZIndex()
    {
      // Sorting first makes list order follow ZIndex, even for scans appended by Add or given new
      // values by the callers below.
      scanList = scanList.OrderBy(i => i.ZIndex).ToList();
      for (int i = 0; i < scanList.Count; i++)
      {
        scanList[i].ZIndex = i;
      }
    }

    public void BringToFront(ScanLayoutInfo scan)
    {
      if (scanList.Count > 0)
      {
        var frontScan = scanList[0];
        if (scan != frontScan)
        {
          // Example: A 0, B 1, C 2; bringing C to front sets it to -1, and renumbering gives C 0,
          // A 1, B 2.
          scan.ZIndex = frontScan.ZIndex - 1;
          scanList.Remove(scan);
          scanList.Insert(0, scan);
          RemapZIndex();
        }
      }
      else
      {
        // With an empty list the scan only gets ZIndex 0 and is not added to the list.
        scan.ZIndex = 0;
      }
    }

    public void BackOne(ScanLayoutInfo scan)
    {
      int index = scanList.IndexOf(scan);
      // Swaps ZIndex with the scan just behind it; the last scan is left as it is.
      if (index < scanList.Count - 1)
      {
        var next = scanList[index + 1];
        var tempZIndex = scan.ZIndex;
        scan.ZIndex = next.ZIndex;
        next.ZIndex = tempZIndex;
        RemapZIndex();
      }
    }

    public void ForwardOne(ScanLayoutInfo scan)
    {
      int index = scanList.IndexOf(scan);
      if (index > 0)
      {
        var next = scanList[index - 1];
        var tempZIndex = scan.ZIndex;
        scan.ZIndex = next.ZIndex;
        next.ZIndex = tempZIndex;
        RemapZIndex();
      }
    }

    public void SendToBack(ScanLayoutInfo scan)
    {
      if (scanList.Count > 0)
      {
        var lastScan = scanList[scanList.Count - 1];
        if (scan != lastScan)
        {
          // One past the last value makes RemapZIndex's sort move the scan to the end.
          scan.ZIndex = lastScan.ZIndex + 1;
          RemapZIndex();
        }
      }
      else
      {
        scan.ZIndex = 0;
      }
    }
  }
}
