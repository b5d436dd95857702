/*
 * Keeps the scans placed on a layout in four structures that are meant to stay in step: a list
 * whose order serves as the stacking order, a dictionary keyed by layout entry Id, a dictionary
 * keyed by ScanId, and a quad tree for area queries. Load reads the layout's entries through the
 * data controllers, loads each scan, recalculates its bounds and registers it, then returns the
 * distinct non-image gate layers; Save writes every listed entry back. Point picking narrows
 * candidates with the quad tree and filters them by actual containment. It then chooses one scan
 * by blend mode and samples that scan's cached texture data to report the value under the point.
 * The z-order methods change ZIndex values and renumber the list so that list position and ZIndex
 * agree, with the lowest ZIndex treated as front. Clear must run before any add or query because
 * it creates the quad tree, and the constructor calls it for this reason.
 */
using ZENRITIX.Core.Services;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using ZENRITIX.Data.Model;
using SharpDX.Toolkit;
using SharpDX.Toolkit.Graphics;
using Milabex.Collections;
using Milabex.WPF.Controls;
using Milabex.WPF.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Milabex.Core;
using ZENRITIX.CoreModules.Graphics.Shapes.Items;

namespace ZENRITIX.CoreModules.Graphics
{
    /// <summary>
    /// Scan Manager used for managing a layout.
    /// </summary>
    public class ScanManager
    {
        #region Private Instance Members

        /// <summary>
        /// Keeps all the scans in a spatial index
        /// </summary>
        private QuadTree<ScanLayoutInfo> scanQuadTree;

        /// <summary>
        /// Holds every registered entry in insertion order until a z-order change sorts and
        /// renumbers it; Count, GetScanBounds and Save read it, and ListScans() hands out this same
        /// instance.
        /// </summary>
        private List<ScanLayoutInfo> scanList = new List<ScanLayoutInfo>(1000);
        /// <summary>
        /// Keyed by the layout entry's own Id and used by GetScanByLayoutId.
        /// </summary>
        private Dictionary<Int32, ScanLayoutInfo> scanLayoutDictionary = new Dictionary<Int32, ScanLayoutInfo>(1000);
        /// <summary>
        /// Keyed by ScanId, so AddScanLayoutInfo admits at most one entry per scan and ContainsScan
        /// can answer by scan.
        /// </summary>
        private Dictionary<Int32, ScanLayoutInfo> scanDictionary = new Dictionary<Int32, ScanLayoutInfo>(1000);
        LayoutManager layoutManager;

        #endregion

        #region Constructors
        /// <summary>
        /// Create a new instance of a ScanManager
        /// </summary>
        public ScanManager(LayoutManager layoutManager)
        {
            this.layoutManager = layoutManager;
            // Clear also builds the quad tree, which has no initializer, so any add or query
            // before it would hit a null tree.
            this.Clear();
        }

        #endregion

        #region Public Instance Methods


        /// <summary>
        /// Clear the scans from memory.
        /// </summary>
        public void Clear()
        {
            this.scanList.Clear();
            scanLayoutDictionary.Clear();
            scanDictionary.Clear();
            // The tree is replaced rather than emptied, so entries in the old tree are dropped
            // without any removal calls.
            scanQuadTree = new QuadTree<ScanLayoutInfo>(new System.Windows.Size(400, 400), 20);
        }

        /// <summary>
        /// The number of scans to be displayed.
        /// </summary>
        public int Count
        {
            get { return scanList.Count; }
        }
        /// <summary>
        /// Unions the WorldBounds of every listed scan and returns Rect.Empty when the list is
        /// empty.
        /// </summary>
        public System.Windows.Rect GetScanBounds()
        {
            System.Windows.Rect scanBounds = System.Windows.Rect.Empty;
            foreach (var scan in this.scanList)
            {

                // Union is applied only once a real rectangle is held, so the first scan seeds the
                // result; a scan whose WorldBounds is Empty lets the next scan seed it again.
                if (scanBounds != System.Windows.Rect.Empty)
                {
                    scanBounds.Union(scan.WorldBounds);
                }
                else
                {
                    scanBounds = scan.WorldBounds;
                }
            }
            // Convert world coordinates to viewer coordinate system.
            if (scanBounds != System.Windows.Rect.Empty)
            {
                scanBounds = scanBounds.InvertY();
            }
            return scanBounds;
        }

        /// <summary>
        /// Load the scans for the given layout.
        /// </summary>
        public List<ScanLayer> Load()
        {
            // Both controllers are disposed when loading ends, including when GetScan or a listing
            // call throws.
            using (LayoutController layoutController = new LayoutController())
            using (ScanController scanController = new ScanController())
            {
                List<ScanLayer> scanLayers = new List<ScanLayer>();

                var list = layoutController.ListScanLayoutInfos(this.layoutManager.Layout);
                double progress = 0;

                foreach (var scanInfo in list)
                {
                    progress++;

                    var scan = scanController.GetScan(scanInfo.ScanId);
                    scanInfo.ScanName = scan.Name;
                    // progress is a double, so the division is not truncated; for the 3rd of 4
                    // entries this reports 75.
                    double percent = (progress / list.Count) * 100;
                    ServiceManager.GetService<IWindowManagerService>().SetWaitProgress(percent);

                    scanInfo.LoadScan(scan, this.layoutManager.Layout);
                    
                    // Each GateName is kept once across all scans, with the first one seen
                    // winning, and layers named Image are left out; the Count check makes this
                    // quadratic in the number of layers.
                    foreach (var layer in scanController.ListScanLayers(scanInfo))
                    {
                        // Check for duplicates
                        if (layer.GateName != "Image" && scanLayers.Count(x => x.GateName == layer.GateName) == 0)
                        {
                            scanLayers.Add(layer);
                        }
                    }/* Recalculate the bounds, because the Scan's Layout MIGHT have a different angle than
                       what was specified when the scan was added to the LayoutInfo. As such,
                       it is virtually gauranteed that the World bounds will be different from
                       what was stored. We have to recalculate it.*/
                    scanInfo.RecalculateBounds();
                    // Registration goes through the renderer's ScanManager property rather than
                    // through this instance's AddScanLayoutInfo directly.
                    this.layoutManager.Renderer.ScanManager.AddScanLayoutInfo(scanInfo);


                }

                return scanLayers;
            }
        }

        /// <summary>
        /// Add the scans to their corresponding groups
        /// </summary>
        /// <param name="layoutManager">The layoutmanager instance</param>
        public void AddScansToGroups(LayoutManager layoutManager)
        {
            // Only entries with a nonzero GroupId whose group the shape manager can find are
            // attached; the parameter, not the constructor's LayoutManager, supplies the lookup.
            foreach (ScanLayoutInfo scanLayerInfo in this.scanList)
            {
                if (scanLayerInfo.GroupId != null)
                {
                    if (scanLayerInfo.GroupId.Value != 0)
                    {
                        // Find the group of this scan
                        GroupShape group = layoutManager.Renderer.ShapeManager.GetGroup(scanLayerInfo.GroupId.Value);
                        if (group != null)
                        {
                            // Add the scan to the group
                            group.GroupedItems.Add(scanLayerInfo);
                        }
                    }
                }
            }
        }





        /// <summary>
        /// Save scans for the current Layout
        /// </summary>
        public void Save()
        {
            // Writes back only the entries currently in scanList; entries taken out through the
            // remove methods are not touched here.
            using (LayoutController layoutController = new LayoutController())
            {
                foreach (ScanLayoutInfo scan in this.scanList)
                {
                    layoutController.UpdateScanLayoutInfo(scan);
                }
            }
        }
        /// <summary>
        /// Returns true if the scan with the given ID' is in the layout.
        /// </summary>
        /// <param name="scan"></param>
        /// <returns></returns>
        public bool ContainsScan(Scan scan)
        {
            // Looks up the scan's Id among the ScanId keys, so this tells whether the scan is
            // placed at all, not whether a particular layout entry exists.
            return this.scanDictionary.ContainsKey(scan.Id);
        }
        /// <summary>
        /// Returns true if a scan with the given ID' is in the layout.
        /// </summary>
        /// <param name="scanId"></param>
        /// <returns></returns>
        public bool ContainsScan(int scanId)
        {
            return this.scanDictionary.ContainsKey(scanId);
        }

        /// <summary>
        /// Adds the scan to the renderer.
        /// </summary>
        /// <param name="scan">The scan to add.</param>
        public void AddScanLayoutInfo(ScanLayoutInfo scan)
        {
            // An entry is added only if both its Id and its ScanId are new, which keeps the list,
            // both dictionaries and the quad tree holding the same set; a duplicate is ignored
            // without any error.
            if (!this.scanLayoutDictionary.ContainsKey(scan.Id) && !this.scanDictionary.ContainsKey(scan.ScanId))
            {
                this.scanList.Add(scan);
                this.scanLayoutDictionary.Add(scan.Id, scan);
                this.scanDictionary.Add(scan.ScanId, scan);
                this.scanQuadTree.Insert(scan);
            }
        }

        internal ScanLayoutInfo GetScanByName(string name)
        {
            // Linear search that returns the first entry whose ScanName matches, or null; ScanName
            // is filled in during Load.
            return scanList.FirstOrDefault(scan => scan.ScanName == name);
        }




        /// <summary>
        /// Removes the scan from the renderer.
        /// </summary>
        /// <param name="scan">The scan to remove.</param>
        public void RemoveScanLayoutInfo(ScanLayoutInfo scan)
        {

            // Takes the entry out of all four structures; for the list and the dictionaries, a
            // missing entry is a no-op.
            this.scanQuadTree.Remove(scan);
            this.scanList.Remove(scan);

            this.scanLayoutDictionary.Remove(scan.Id);
            this.scanDictionary.Remove(scan.ScanId);
        }

        /// <summary>
        /// Remove all scans in the current layout that match
        /// this scan.
        /// </summary>
        /// <param name="scan"></param>
        public void RemoveScan(Scan scan)
        {
            // Matches are collected first because removing from scanList while enumerating it
            // would throw.
            List<ScanLayoutInfo> toRemove = new List<ScanLayoutInfo>();
            foreach (var s in this.scanList)
            {
                if (s.ScanId == scan.Id)
                {
                    toRemove.Add(s);
                }
            }
            foreach (var s in toRemove)
            {
                this.RemoveScanLayoutInfo(s);
            }
        }

        /// <summary>
        /// Does the same four removals as RemoveScanLayoutInfo, with the quad tree last.
        /// </summary>
        public void RemoveScan(ScanLayoutInfo scanLayoutInfo)
        {
            this.scanList.Remove(scanLayoutInfo);
            this.scanLayoutDictionary.Remove(scanLayoutInfo.Id);
            this.scanDictionary.Remove(scanLayoutInfo.ScanId);
            this.scanQuadTree.Remove(scanLayoutInfo);
        }



        /// <summary>
        /// Gets a scan by the given layout id.
        /// </summary>
        /// <param name="id">The layout id of the scan.</param>
        /// <returns></returns>
        public ScanLayoutInfo GetScanByLayoutId(Int32 id)
        {
            // Returns null when no entry has this layout id.
            if (this.scanLayoutDictionary.ContainsKey(id))
            {
                return this.scanLayoutDictionary[id];
            }

            return null;
        }


        /// <summary>
        /// Looks up by ScanId, the key ContainsScan uses, and returns null when the scan is absent.
        /// </summary>
        public ScanLayoutInfo GetScanLayoutInfoByScanID(Int32 id)
        {
            if (this.scanDictionary.ContainsKey(id))
            {
                return this.scanDictionary[id];
            }

            return null;
        }


        /// <summary>
        /// Lists all scans within the given bounds.
        /// </summary>
        /// <param name="bounds">The bounds to query</param>
        /// <returns>The list of scans.</returns>
        public List<ScanLayoutInfo> ListScans(System.Windows.Rect bounds)
        {
            // The second OrderBy becomes the primary key, and because LINQ ordering is stable it
            // keeps descending ZIndex within each group: ZIndex 1, 3, 2 with ForceOverlay false,
            // false, true comes out as 3, 1, 2, with forced-overlay scans last.
            return this.scanQuadTree
                .Query(bounds, int.MaxValue)
                .OrderByDescending(s => s.ZIndex)
                .OrderBy(s => s.ForceOverlay)
                .ToList<ScanLayoutInfo>();            
        }




        /// <summary>
        /// List all scans.
        /// </summary>
        /// <returns></returns>
        public List<ScanLayoutInfo> ListScans()
        {
            // Returns the live list rather than a copy, so caller changes bypass the dictionaries
            // and quad tree; a z-order change also assigns a new list, so an earlier result stops
            // tracking it.
            return this.scanList;
        }

        /// <summary>
        /// Get the scan that best fits the query
        /// </summary>
        /// <param name="qX"></param>
        /// <param name="qY"></param>
        /// <returns></returns>
        public ScanLayoutInfo GetPrimaryScanAtPoint(double qX, double qY, BlendMode blendMode, out float dataValue, out System.Windows.Point dataPosition)
        {
            // Only the containment test and the data sampling use this Y-negated point; the quad
            // tree query below uses qX and qY unchanged.
            var queryPoint = new System.Windows.Point(qX, -qY);


            // A 2 by 2 box centred on the query point narrows the candidates; they arrive in
            // ListScans order, and trueContains keeps that order.
            List<ScanLayoutInfo> scans = ListScans(new System.Windows.Rect((qX - 1), (qY - 1), 2, 2));

            // Remove the ones that do not actually contain our point
            List<ScanLayoutInfo> trueContains = new List<ScanLayoutInfo>();
            for (int i = 0; i < scans.Count; i++)
            {
                // A candidate must have the Scan.CScanSource source and pass InActualBounds at the
                // current display zoom.
                if ((scans[i].SourceType == Scan.CScanSource) && scans[i].InActualBounds(queryPoint, this.layoutManager.Renderer.DisplayZoom))
                    trueContains.Add(scans[i]);
            }

            // With no containing scan, the method returns null with dataValue 0 and dataPosition
            // (0,0).
            ScanLayoutInfo primaryScan = null;
            dataValue = 0;
            dataPosition = new System.Windows.Point(0,0);

            if (trueContains.Count > 0)
            {
                switch (blendMode)
                {
                    case BlendMode.Minimum:
                        primaryScan = GetMinScan(trueContains, queryPoint, out dataValue, out dataPosition);
                        break;

                    case BlendMode.Maximum:
                        primaryScan = GetMaxScan(trueContains, queryPoint, out dataValue, out dataPosition);
                        break;
                }

                // Fallback to overlay
                if (blendMode == BlendMode.Overlay || (primaryScan == null && blendMode == BlendMode.Minimum && trueContains.Count > 0))
                {
                    // Overlay, or Minimum when GetMinScan found nothing, falls back to the lowest
                    // ZIndex, the position BringToFront gives; a null from Maximum stays null, and
                    // any other blend mode also returns null.
                    primaryScan = trueContains.OrderBy(s => s.ZIndex).First();
                    // Data is read only for CSCAN sources; for any other source dataValue stays 0.
                    if (primaryScan.SourceType == "CSCAN")
                        dataValue = this.GetDataAtPoint(primaryScan, queryPoint, out dataPosition);
                }
            }



            return primaryScan;
        }

        /// <summary>
        /// Get scan having minimum value at this point.
        /// </summary>
        /// <param name="scans"></param>
        /// <param name="queryPoint"></param>
        /// <returns></returns>
        private ScanLayoutInfo GetMinScan(List<ScanLayoutInfo> scans, System.Windows.Point queryPoint, out float dataValue, out System.Windows.Point dataPosition)
        {
            // Picks the smallest positive value, except that the first forced-overlay scan wins
            // outright and stops the loop; a zero value is taken only while nothing else is
            // chosen. For values 0, 5, 3 the target moves from the first scan to the second and
            // then the third, and dataValue is 3.
            ScanLayoutInfo target = null;
            float min = float.MaxValue;
            dataPosition = new System.Windows.Point(0, 0);
            for (int i = 0; i < scans.Count; i++)
            {
                ScanLayoutInfo scan = scans[i];
                if (scan.SourceType == "CSCAN")
                {
                    // Why min vs max? The user wants to see the result
                    // of blending the smallest indications. 
                    // Always show a scan that is set to display overlay
                    // even when it contains a smaller value.
                    System.Windows.Point sp;
                    float value = GetDataAtPoint(scan, queryPoint, out sp);
                    // A forced-overlay scan's value is used as it is, even when it is zero or
                    // negative.
                    if (scan.ForceOverlay)
                    {
                        dataPosition = sp;
                        min = value;
                        target = scan;
                        break;
                    }
                    else if (value > 0 && value < min)
                    {
                        dataPosition = sp;
                        min = value;
                        target = scan;
                    }
                    else if (value == 0 && target == null)
                    {
                        dataPosition = sp;
                        target = scan;
                    }
                }
            }
            dataValue = min;
            // min still at float.MaxValue means no positive value was chosen, as when only a
            // zero-valued scan matched, so 0 is reported.
            if (dataValue == float.MaxValue)
            {
                dataValue = 0;
            }
            if (target != null)
            {
                return target;
            }
            else
            {
                // A null result makes GetPrimaryScanAtPoint fall back to overlay in Minimum mode.
                dataPosition = new System.Windows.Point(0, 0);
                dataValue = 0;
                return null;
            }
        }

        /// <summary>
        /// Get scan having maximum value at this point.
        /// </summary>
        /// <param name="scans"></param>
        /// <param name="queryPoint"></param>
        /// <returns></returns>
        private ScanLayoutInfo GetMaxScan(List<ScanLayoutInfo> scans, System.Windows.Point queryPoint, out float dataValue, out System.Windows.Point dataPosition)
        {
            // Unlike GetMinScan, this skips entries flagged DataMissing, lets any value above
            // float.MinValue win (negatives included), and keeps the earlier scan on a tie. For
            // values 2, 7, 7 it picks the second scan with 7.
            ScanLayoutInfo target = null;
            float max = float.MinValue;
            dataPosition = new System.Windows.Point(0, 0);
            for (int i = 0; i < scans.Count; i++)
            {
                ScanLayoutInfo scan = scans[i];
                if (!scan.DataMissing && scan.SourceType == "CSCAN")
                {
                    // Always show a scan that is set to display overlay
                    // even when it contains a smaller value.
                    System.Windows.Point sp;
                    float value = GetDataAtPoint(scan, queryPoint, out sp);
                    if (scan.ForceOverlay)
                    {
                        dataPosition = sp;
                        max = value;
                        target = scan;
                        break;
                    }
                    else if (value > max)
                    {
                        dataPosition = sp;
                        max = value;
                        target = scan;
                    }
                }

            }
            dataValue = max;
            if (target != null)
            {
                return target;
            }
            else
            {
                dataPosition = new System.Windows.Point(0, 0);
                dataValue = 0;
                return null;
            }
        }

        /// <summary>
        /// Maps a world point to a data cell and a texture texel of one scan, returns the texel
        /// value and reports the cell through dataPosition; any failure inside returns 0 with
        /// dataPosition (-1,-1).
        /// </summary>
        public float GetDataAtPoint(ScanLayoutInfo scan, System.Windows.Point queryPoint, out System.Windows.Point dataPosition)
        {
            try
            {
                // Undoes the scan's rotation so the steps below can treat the scan as axis-aligned
                // around Position.
                System.Windows.Point uncriticalPoint = scan.UnRotate(queryPoint);

                // Position is treated as the centre and ScaleX/ScaleY as the world extent, so the
                // corner lies half a scale back on each axis.
                System.Windows.Point bottomLeftCorner = new System.Windows.Point(scan.Position.X - (scan.ScaleX / 2),
                    scan.Position.Y - (scan.ScaleY / 2));

                System.Windows.Point relativePoint = new System.Windows.Point(
                    (uncriticalPoint.X - bottomLeftCorner.X),
                    (uncriticalPoint.Y - bottomLeftCorner.Y));

                // Gives world units per data cell. Example: Position (10,10), Scale 4 by 2 and
                // Size 100 by 50 give corner (8,9) and a step of 0.04; the unrotated point (9,9.5)
                // is relative (1,0.5) and lands in cell (25,12).
                double stepX = scan.ScaleX / scan.SizeX;
                double stepY = scan.ScaleY / scan.SizeY;


                System.Windows.Point dataPoint = new System.Windows.Point(
                    (int)(relativePoint.X / stepX),
                    (int)(relativePoint.Y / stepY)
                    );

                // Without a texture, the cell is returned before the direction and flip
                // corrections below, with the value 0.
                if (scan.Texture == null)
                {
                    dataPosition = dataPoint;
                    return 0;
                }

                int textureWidth = scan.Texture.Width;
                int textureHeight = scan.Texture.Height;

                // The texture can have fewer texels than there are data cells: in the example
                // above, a texture 50 texels wide gives a step of 0.08, so x samples texel 12.
                // Floor here differs from the truncating casts above for points left of or below
                // the corner.
                double textureStepX = scan.ScaleX / textureWidth;
                double textureStepY = scan.ScaleY / textureHeight;

                System.Windows.Point textureSampleLocation = new System.Windows.Point(
                    (int)System.Math.Floor(relativePoint.X / textureStepX),
                    (int)System.Math.Floor(relativePoint.Y / textureStepY)
                    );

                // Direction 0 mirrors the rows, so with SizeY 50 cell row 12 becomes 37; FlipY
                // mirrors them again, so Direction 0 together with FlipY cancels out.
                if (scan.Direction == 0)
                {
                    textureSampleLocation = new System.Windows.Point(
                        textureSampleLocation.X,
                        (scan.Texture.Height - textureSampleLocation.Y - 1)
                    );
                    dataPoint = new System.Windows.Point(dataPoint.X, scan.SizeY - dataPoint.Y - 1);
                }
                
                // FlipX mirrors the texel column and the cell column in the same way.
                if (scan.FlipX)
                {
                    textureSampleLocation = new System.Windows.Point(
                        (scan.Texture.Width - textureSampleLocation.X - 1),
                        textureSampleLocation.Y
                        );

                    dataPoint = new System.Windows.Point(scan.SizeX - dataPoint.X - 1, dataPoint.Y);
                }

                if (scan.FlipY)
                {
                    textureSampleLocation = new System.Windows.Point(
                        textureSampleLocation.X,
                        (scan.Texture.Height - textureSampleLocation.Y - 1)
                        );

                    dataPoint = new System.Windows.Point(dataPoint.X, scan.SizeY - dataPoint.Y - 1);
                }
                


                // Texture data is read back once and cached on the scan; it is read again only
                // when TextureDetailLevel differs from the level recorded in DataMip for the
                // cached copy.
                if (scan.TextureData == null || scan.TextureDetailLevel != scan.DataMip)
                {
                    // The read-back holds the render lock, so it cannot run at the same time as
                    // other code that holds that lock.
                    lock (ToolkitWriteableBitmapHost.RenderLock)
                        scan.TextureData = scan.Texture.GetData<float>();

                    scan.DataMip = scan.TextureDetailLevel;
                }


                float[] data = scan.TextureData;
                
                // Row-major index into the cached floats using the texture width; an index outside
                // the array gives 0, while dataPosition still reports the cell.
                int textureIndex = (int)textureSampleLocation.Y * scan.Texture.Width + (int)textureSampleLocation.X;

                dataPosition = dataPoint;

                if (textureIndex >= 0 && (textureIndex < data.Length))
                {
                    return data[textureIndex];
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the un-rotation or the read-back, yields the
                // value 0 and the (-1,-1) marker position.
                dataPosition = new System.Windows.Point(-1, -1);

                return 0;
            }
        }

        /// <summary>
        /// Sorts by ZIndex, with ties keeping list order, and renumbers from 0 to n-1 so that
        /// ZIndex matches list position; this assigns a new list to scanList. ZIndex -1, 0, 1
        /// becomes 0, 1, 2.
        /// </summary>
        private void RemapZIndex()
        {
            this.scanList = this.scanList.OrderBy(i => i.ZIndex).ToList();
            for (int i = 0; i < this.scanList.Count; i++)
            {
                this.scanList[i].ZIndex = i;
            }
        }

        /// <summary>
        /// Gives the scan a ZIndex one below the entry at position 0, then renumbers, which puts
        /// the scan at position 0 with ZIndex 0. From ZIndex 0, 1, 2, moving the third scan gives
        /// it 0 and the others 1 and 2. On an empty list it only sets ZIndex 0 and does not add the
        /// scan.
        /// </summary>
        public void BringToFront(ScanLayoutInfo scan)
        {
            if (this.scanList.Count > 0)
            {

                var lastScan = this.scanList[0];
                if (scan != lastScan)
                {
                    scan.ZIndex = lastScan.ZIndex - 1;
                    this.scanList.Remove(scan);
                    this.scanList.Insert(0, scan);
                    RemapZIndex();
                }
            }
            else
            {
                scan.ZIndex = 0;
            }
        }

        /// <summary>
        /// Swaps ZIndex with the next entry in the list and renumbers; the last entry is left
        /// alone.
        /// </summary>
        public void BackOne(ScanLayoutInfo scan)
        {
            var currentIndex = this.scanList.IndexOf(scan);
            if (currentIndex < this.scanList.Count - 1)
            {
                var otherScan = this.scanList[currentIndex + 1];
                var newIndex = scan.ZIndex;

                scan.ZIndex = otherScan.ZIndex;
                otherScan.ZIndex = newIndex;

                RemapZIndex();
            }
        }
        
        /// <summary>
        /// Swaps ZIndex with the previous entry and renumbers; the first entry, or a scan not in
        /// the list, is left alone.
        /// </summary>
        public void ForwardOne(ScanLayoutInfo scan)
        {
            var currentIndex = this.scanList.IndexOf(scan);
            if (currentIndex > 0)
            {
                var topScan = this.scanList[currentIndex - 1];
                var newIndex = scan.ZIndex;

                scan.ZIndex = topScan.ZIndex;
                topScan.ZIndex = newIndex;

                RemapZIndex();
            }
        }

        /// <summary>
        /// Gives the scan a ZIndex one past the last entry's, so renumbering moves it to the end;
        /// if the scan is already last nothing changes, and on an empty list only ZIndex 0 is set.
        /// </summary>
        public void SendToBack(ScanLayoutInfo scan)
        {
            if (this.scanList.Count > 0)
            {

                var lastScan = this.scanList[this.scanList.Count - 1];
                if (scan != lastScan)
                {
                    scan.ZIndex = lastScan.ZIndex + 1;
                    RemapZIndex();
                }
            }
            else
            {
                scan.ZIndex = 0;
            }     
        }


        #endregion
    }

}
