/*
 * Computes and stores a layout position for every scan of an import, taking the scans in the order
 * GetSortedScans gives. With AutoTile the scans go into a grid that advances along X or Y. With
 * TileRepeat it wraps to a new row or column after RepeatCount tiles. Without AutoTile a scan uses
 * its stored reference point, is stacked as a segment, or gets a default place. Segments of one
 * well (SegmentCount > 1) stack downward and share a single grid cell. Each position is the scan's
 * centre with Y negated, shifted by ImportOffset and saved through one LayoutController.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;

#endregion

namespace ZENRITIX.CoreModules.Services
{
    public static class AutoTiler
    {
        public static void TileScans(ImportOptions options, ImportResult importResult)
        {
            using (var lc = new LayoutController())
            {
                var scanLayoutInfos = GetSortedScans(options, importResult);

                // offsetX and offsetY are the grid cursor, and k counts the finished tiles in the
                // current row or column. wellOffsetY is the summed height of the earlier segments
                // of the current well, and lastHeight is the height of the previous scan.
                double offsetX = 0;
                double offsetY = 0;
                int k = 0;
                double wellOffsetY = 0;
                double lastHeight = 0;
                foreach (var scanLayoutInfo in scanLayoutInfos)
                {
                    if (options.AutoTile)
                    {
                        if (scanLayoutInfo.SegmentCount > 1)
                        {
                            // Segment 0 restarts the stack and each later segment sits below the
                            // one before. For example, with segment heights 10 and 12, segment 0
                            // gets wellOffsetY 0 and segment 1 gets 10.
                            if (scanLayoutInfo.SegmentIndex == 0)
                            {
                                wellOffsetY = 0;
                            }
                            else if (scanLayoutInfo.SegmentIndex > 0)
                            {
                                wellOffsetY += lastHeight;
                            }
                        }
                        else
                        {
                            wellOffsetY = 0;
                        }

                        // The position is the scan's centre, with Y negated so that rows grow
                        // downward. For example, at cursor (0, 0) a 100 by 50 scan is centred at
                        // (50, -25).
                        scanLayoutInfo.Position = new Point(offsetX + scanLayoutInfo.Scan.Width/2,
                                                            -(offsetY + wellOffsetY + scanLayoutInfo.Scan.Height/2));

                        // Only a single scan or the last segment of a well moves the cursor, so
                        // every segment of a well stays in the same column.
                        if (scanLayoutInfo.SegmentCount <= 1 ||
                            scanLayoutInfo.SegmentCount > 1 && scanLayoutInfo.SegmentIndex == scanLayoutInfo.SegmentCount - 1)
                        {
                            // An Orientation other than "Horizontal" or "Vertical" leaves the
                            // cursor where it is.
                            switch (options.Orientation)
                            {
                                case "Horizontal":
                                    // The step is ScaleX minus the overlap, not Width. For
                                    // example, ScaleX 100 and TileOverlapX 10 put the next tile 90
                                    // further along.
                                    offsetX += scanLayoutInfo.ScaleX - options.TileOverlapX;

                                    // k is incremented at the bottom of the loop, so k ==
                                    // RepeatCount - 1 marks the last tile of a row. Setting k to
                                    // -1 makes that increment bring it back to 0. With RepeatCount
                                    // 3, the tiles have k = 0, 1 and 2, and the wrap happens at 2.
                                    if (options.TileRepeat && k == options.RepeatCount - 1)
                                    {
                                        offsetX = 0;
                                        // The row step adds the stack offset of the last tile's
                                        // final segment to one tile's ScaleY minus the overlap.
                                        offsetY += wellOffsetY + (scanLayoutInfo.ScaleY - options.TileOverlapY);
                                        k = -1;
                                    }

                                    break;
                                case "Vertical":
                                    offsetY += scanLayoutInfo.ScaleY - options.TileOverlapY;

                                    if (options.TileRepeat && k == options.RepeatCount - 1)
                                    {
                                        offsetY = 0;
                                        offsetX += scanLayoutInfo.ScaleX - options.TileOverlapX;
                                        k = -1;
                                    }

                                    break;
                            }
                        }
                    }
                    else
                    {
                        // A stored reference point is taken as the scan's top-left corner.
                        if (scanLayoutInfo.Scan.RefX != null && scanLayoutInfo.Scan.RefY != null)
                        {
                            scanLayoutInfo.Position =
                                new Point(scanLayoutInfo.Scan.RefX.Value + scanLayoutInfo.Scan.Width/2,
                                          -(scanLayoutInfo.Scan.RefY.Value + scanLayoutInfo.Scan.Height/2));
                        }
                        else if (scanLayoutInfo.SegmentCount > 0)
                        {
                            if (scanLayoutInfo.SegmentIndex == 0)
                            {
                                wellOffsetY = 0;
                            }
                            else if (scanLayoutInfo.SegmentIndex > 0)
                            {
                                wellOffsetY += lastHeight;
                            }
                            scanLayoutInfo.Position = new Point(scanLayoutInfo.Scan.Width/2,
                                                                -(wellOffsetY + scanLayoutInfo.Scan.Height/2));
                        }
                        else
                        {
                            // Scans whose DeviceId is 302 are placed exactly at the origin instead
                            // of being centred on it.
                            if (scanLayoutInfo.Scan.DeviceId == 302)
                            {
                                scanLayoutInfo.Position = new Point(0, 0);
                            }
                            else
                            {
                                scanLayoutInfo.Position = new Point(scanLayoutInfo.Scan.Width/2, -scanLayoutInfo.Scan.Height/2);
                            }
                        }    
                    }

                    // ImportOffset is added in every mode. ImportManagerService sets it from the
                    // layout's custom origin, with Y already negated.
                    scanLayoutInfo.Position = new Point(scanLayoutInfo.Position.X + options.ImportOffset.X,
                                                        scanLayoutInfo.Position.Y + options.ImportOffset.Y);
                    // k counts whole wells, so only a single scan or a final segment increments
                    // it.
                    if (scanLayoutInfo.SegmentCount <= 1 ||
                        scanLayoutInfo.SegmentIndex == scanLayoutInfo.SegmentCount - 1)
                    {
                        ++k;
                    }
                    // The height is read here because Scan is set to null on the next line, before
                    // the item is saved.
                    lastHeight = scanLayoutInfo.Scan.Height;
                    scanLayoutInfo.Scan = null;
                    lc.UpdateScanLayoutInfo(scanLayoutInfo);
                }
            }
        }

        /// <summary>
        /// Returns only the ScanLayoutInfo items, in import order unless SortByCreationDate is set.
        /// In that case they are ordered by ScanLastWriteTime, ascending or descending.
        /// SortByFileName is not consulted here.
        /// </summary>
        private static List<ScanLayoutInfo> GetSortedScans(ImportOptions options, ImportResult importResult)
        {
            IEnumerable<ScanLayoutInfo> scanLayoutInfos = from x in importResult.LayoutItems
                                                          where x is ScanLayoutInfo
                                                          select (ScanLayoutInfo) x;

            if (options.SortDescending)
            {
                if (options.SortByCreationDate)
                {
                    // Two orderby clauses compile to OrderBy followed by another OrderBy. The last
                    // one, ScanLastWriteTime, becomes the primary key. Because OrderBy is stable,
                    // scans with equal times keep their ascending SegmentIndex order.
                    scanLayoutInfos = from s in scanLayoutInfos orderby s.SegmentIndex 
                                      orderby s.ScanLastWriteTime descending select s;
                }
            }
            else
            {
                if (options.SortByCreationDate)
                {
                    scanLayoutInfos = from s in scanLayoutInfos orderby s.SegmentIndex 
                                      orderby s.ScanLastWriteTime select s;
                }
            }
            return scanLayoutInfos.ToList();
        }
    }
}
