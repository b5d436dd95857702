using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ZENRITIX.Core.Events;
using ZENRITIX.CoreModules.Events;
using ZENRITIX.CoreModules.Services;
using ZENRITIX.Data.Controllers;
using ZENRITIX.Data.EF;
using System.Reflection;
using ZENRITIX.CoreModules.ViewModels.Dialogs.Wizards;
using Milabex.Core;
using MilaBex.FileFormats.FMTank;
using System.Windows.Media;
using Font = System.Drawing.Font;
using FontFamily = System.Windows.Media.FontFamily;
using Point = System.Windows.Point;
using SharpDX;
using Milabex.WPF.Services;

using Layout = ZENRITIX.Data.EF.Layout;


namespace ZENRITIX.Floormap.Services.Importers
{
    public static class FloormapCommon
    {

        // Add an additional rectangular plate to the data when different row numbers are missing, for example rows 1 and 3 exist but there is no row 2
        const float MISSING_PLATE_SIZE = 1000f;

        public static void GenerateMissingPlates(Tank tank)
        {
            // Create a lookup for rectangular plates keyed on the row number having a list of plate numbers.
            var rectangularPlateLookup = new Dictionary<int, List<int>>();
            foreach (var plate in tank.Plates)
            {
                var rectPlate = plate as RectangularPlate;
                if (rectPlate is RectangularPlate)
                {
                    if (!rectangularPlateLookup.ContainsKey(rectPlate.Row))
                    {
                        rectangularPlateLookup.Add(rectPlate.Row, new List<int>());
                    }
                    rectangularPlateLookup[rectPlate.Row].Add(rectPlate.PlateNum);
                }
            }

            var maxRow = GetMaxRow(rectangularPlateLookup);

            for (var i = 1; i < maxRow; i++)
            {
                if(!rectangularPlateLookup.ContainsKey(i))
                {
                    CreatePlateForMissingRow(tank, i);
                }
            }
        }


        /// <summary>
        /// Returns the maximum row number for rectangular plates.
        /// </summary>
        /// <param name="rectangularPlateLookup"></param>
        /// <returns></returns>
        private static int GetMaxRow(Dictionary<int, List<int>> rectangularPlateLookup)
        {
            var result = 0;
            foreach (var row in rectangularPlateLookup.Keys)
            {
                if (row > result) result = row;
            }

            return result;
        }

        private static void CreatePlateForMissingRow(Tank tank, int rowNum)
        {
            var plate = new RectangularPlate();
            plate.Orientation = Plate.PlateOrientation.Vertical;
            plate.Mode = Plate.ScanMode.MFLOnly;
            plate.PlateNum = 1;
            plate.Row = rowNum;
            plate.size = new System.Drawing.SizeF(MISSING_PLATE_SIZE, MISSING_PLATE_SIZE);
            plate.IsMissing = true;
            plate.Tracks = new List<Track>();
            tank.Plates.Add(plate);
        }

        public static void CreateTank(Layout layout, Tank tank)
        {
        }

        public static void SetFileProgress(double progress)
        {
            // Notify the UI via the SW prism2 comounication mechanism
            ServiceManager.GetService<IEventAggregator>().GetEvent<FileProgressEvent>().Publish(new FileProgressEventArgs(progress));
        }



        public static Dictionary<Plate,Group> CreatePlates(Layout layout, Tank tank)
        {
            // In the tank the plate group id is not known.  In the database the group record is created first, then the plate.
            // Hence the lookup association is kept.
            var result = new Dictionary<Plate, Group>();

            using (var groupController = new GroupController())
            using (var pController = new PlateController())
            {
                double NumOfPlates = 0;
                foreach (var pl in tank.Plates)
                {
                    NumOfPlates++;
                    SetFileProgress( NumOfPlates / tank.Plates.Count);
                    PlateInfo plate = null;
                    

                    if (pl is RectangularPlate)
                    {
                        plate = CreateRectangularPlate(pl as RectangularPlate);
                        plate.LayoutId = layout.Id;
                    }

                    if (pl is AnnularPlate)
                    {
                        plate = CreateAnnularPlate(pl as AnnularPlate);
                        plate.LayoutId = layout.Id;
                    }

                    if (plate != null)
                    {
                        // Create the plate.
                        pController.AddPlate(plate);

                        // Create a group, holding the plate, and associat this with the plate.
                        Group group = new Group()
                        {
                            LayoutId = layout.Id,
                            Description = "Plate",
                            Type = (int)ZENRITIX.CoreModules.Services.LayoutItemGroupType.ImportItemGroup,
                            AllowUngroup = false,
                            PrimaryEntityId = plate.Id
                        };

                        switch (plate.PlateType) // 1 - Rectangular, 2 - Annular
                        {
                            case 1:
                                group.PrimaryEntityType = (int)ZENRITIX.Data.Model.ObjectType.RectangularPlate;
                                break;
                            case 2:
                                group.PrimaryEntityType = (int)ZENRITIX.Data.Model.ObjectType.AnnularPlate;
                                break;
                        }

                        groupController.AddGroup(group);



                        // Assign the PlateInfo record to the group
                        plate.GroupId = group.Id;
                        pController.UpdatePlate(plate);

                        // Connect the processed plate to the group id, so the scans can be associated correctly.
                        result.Add(pl, group);
                    }




                }
            }

            return result;

        }

        private static PlateInfo CreateAnnularPlate(AnnularPlate plate)
        {
            var result = new PlateInfo()
            {
                Name = string.Format("A{0:D2}", plate.PlateNum),
                PlateType = 2, // Annular
                MaterialType = (int)ZENRITIX.Data.Model.MaterialType.Steel,
                NominalThickness = plate.Thickness,
                AnnularPlateAnnularLength = plate.AnnularLength,
                AnnularPlateBaseLength = plate.BaseLength,
                AnnularPlateLength = (double)plate.Length,
                AnnularPlateNumber = plate.PlateNum,
                AnnularPlateWidth = (double)plate.Width,
                PositionX = (double)plate.Position.X,
                PositionY = (double)plate.Position.Y,
                Rotation = plate.Rotation,
            };

            switch (plate.Reference)
            {
                case Plate.PlateReference.BottomLeft:
                    result.PlateReference = 3; //3= BottomLeft, 
                    break;
                case Plate.PlateReference.BottomRight:
                    result.PlateReference = 4; //4= BottomRight
                    break;
                case Plate.PlateReference.TopLeft:
                    result.PlateReference = 1;//1= TopLeft
                    break;
                case Plate.PlateReference.TopRight:
                    result.PlateReference = 2;//2= TopRight
                    break;

            }

            result.StrokeWidth = 2.0;

            return result;
        }

        private static PlateInfo CreateRectangularPlate(RectangularPlate plate)
        {
            // Note: the plate length and width may be swapped around depending on the orientation.
            var xLength = Math.Max(plate.size.Width, plate.size.Height); // x is the longest side
            var yLength = Math.Min(plate.size.Width, plate.size.Height); // y is the shortest side

            var result = new PlateInfo()
            {
                Name = string.Format("{0:D2}/{1:D2}", plate.Row, plate.PlateNum),
                PlateType = 1,// Rectangular
                MaterialType = (int)ZENRITIX.Data.Model.MaterialType.Steel,
                NominalThickness = plate.Thickness,
                RectangularPlateNum = plate.PlateNum,
                RectangularPlateRow = plate.Row,
                PositionX = (double)plate.Position.X,
                PositionY = (double)plate.Position.Y,
            };

            switch (plate.Orientation)
            {
                case Plate.PlateOrientation.Vertical:
                    result.RectangularPlateSizeX = xLength;
                    result.RectangularPlateSizeY = yLength;
                    result.PlateOrientation = 1;
                    break;
                case Plate.PlateOrientation.Horizontal:
                    result.RectangularPlateSizeX = yLength;
                    result.RectangularPlateSizeY = xLength;
                    result.PlateOrientation = 2;
                    break;
            }

            switch (plate.Reference)
            {
                case Plate.PlateReference.BottomLeft:
                    result.PlateReference = 3; //3= BottomLeft, 
                    break;
                case Plate.PlateReference.BottomRight:
                    result.PlateReference = 4; //4= BottomRight
                    break;
                case Plate.PlateReference.TopLeft:
                    result.PlateReference = 1;//1= TopLeft
                    break;
                case Plate.PlateReference.TopRight:
                    result.PlateReference = 2; //2= TopRight
                    break;

            }
            result.StrokeWidth = 2.0;

            return result;
        }

        public static void CreateTracks(ZENRITIX.Data.EF.Layout layout, Tank tank, Dictionary<Plate,Group> plateGroups)
        {
            using (var pController = new PlateController())
            {
                double NumOfPlates = 0;
                foreach (var plate in tank.Plates)
                {
                    NumOfPlates++;
                    SetFileProgress(NumOfPlates / tank.Plates.Count);
                    var annularRotationMatrix = SharpDX.Matrix.Identity;
                    var centerPosition = SharpDX.Vector2.Zero;

                    var annularPlate = plate as AnnularPlate;
                    var rectPlate = plate as RectangularPlate;


                    if (annularPlate is AnnularPlate)
                    {
                        annularRotationMatrix = SharpDX.Matrix.RotationZ(-plate.Rotation);
                        var diff = ((double)annularPlate.Length - (double)annularPlate.BaseLength) / 2;
                        var a = Math.Asin(diff / (double)annularPlate.AnnularLength);
                        var b = diff / Math.Tan(a);

                        // Calculate a new position which represents the center of the plate (Save for future use)
                        
                        centerPosition = (SharpDX.Vector2)SharpDX.Vector2.Transform(new SharpDX.Vector2((float)diff, (float)-b), annularRotationMatrix);
                    }



                   
                    var plateGroup = plateGroups[plate];

                    // rotation for tracks in horizontal plates
                    SharpDX.Matrix trackRotationMatrix = SharpDX.Matrix.Identity;

                    // matrix for determining orientation of track
                    SharpDX.Matrix orientationMatrix = SharpDX.Matrix.Identity;
                    
                    if (rectPlate is RectangularPlate)
                    {
                        // plate dimensions
                        float plateWidth = 0;
                        float plateHeight = 0;
                        
                        switch (plate.Orientation)
                        {
                            case Plate.PlateOrientation.Vertical:
                                plateWidth = Math.Max(rectPlate.size.Width, rectPlate.size.Height);
                                plateHeight = Math.Min(rectPlate.size.Width, rectPlate.size.Height);
                                break;
                            case Plate.PlateOrientation.Horizontal:
                                plateWidth = Math.Min(rectPlate.size.Width, rectPlate.size.Height);
                                plateHeight = Math.Max(rectPlate.size.Width, rectPlate.size.Height);
                                break;

                        }
                        
                        trackRotationMatrix = SharpDX.Matrix.RotationZ((float)-Math.PI / 2) * SharpDX.Matrix.Scaling(1, -1, 1);
                        
                        // default is bottom left to top right
                        switch (plate.Reference)
                        {
                            case Plate.PlateReference.BottomLeft:
                                // no extra translation required.
                                break;
                            case Plate.PlateReference.BottomRight:
                                orientationMatrix = SharpDX.Matrix.Scaling(-1, 1, 1) * SharpDX.Matrix.Translation(plateWidth, 0, 0);
                                break;
                            case Plate.PlateReference.TopLeft:
                                orientationMatrix = SharpDX.Matrix.Scaling(1, -1, 1) * SharpDX.Matrix.Translation(0, plateHeight, 0);
                                break;
                            case Plate.PlateReference.TopRight:
                                orientationMatrix = SharpDX.Matrix.Scaling(-1, -1, 1) * SharpDX.Matrix.Translation(plateWidth, plateHeight, 0);
                                break;
                        }



                    }

                    // Create a track for each SW track.
                    var i = 1;
                    foreach (var track in plate.Tracks)
                    {

                        SharpDX.Vector2 trackStart = new SharpDX.Vector2(track.Position.X, track.Position.Y);
                        SharpDX.Vector2 trackEnd = new SharpDX.Vector2(track.End.X, track.End.Y);

                        if (plate.Orientation == Plate.PlateOrientation.Horizontal)
                        {
                            // Need to rotate both start and end of the track about the z axis.
                            trackStart = (SharpDX.Vector2)SharpDX.Vector2.Transform(trackStart, trackRotationMatrix);
                            trackEnd = (SharpDX.Vector2)SharpDX.Vector2.Transform(trackEnd, trackRotationMatrix);                            

                        }

                        // Now do the orientation, to ensure the zero point is always top-left 
                        // hence we can just add then in any order now, and the start - end positions sit correctly on the plate.
                        trackStart = (SharpDX.Vector2)SharpDX.Vector2.Transform(trackStart, orientationMatrix);
                        trackEnd = (SharpDX.Vector2)SharpDX.Vector2.Transform(trackEnd, orientationMatrix);

                        // Cache details ready for processing, this doesn't include
                        // the position of the plate, which will be offset within the tank at
                        // a later stage.
                        

                        if (annularPlate is AnnularPlate)
                        {
                            // The annular plates have a rotation - so we just need to add the rotation matrix applied to position.
                            
                            trackStart = centerPosition + (SharpDX.Vector2)SharpDX.Vector2.Transform(trackStart, annularRotationMatrix);
                            trackEnd = centerPosition + (SharpDX.Vector2)SharpDX.Vector2.Transform(trackEnd, annularRotationMatrix);
                        }

                        

                        track.PlateStart = trackStart;
                        track.PlateEnd = trackEnd;

                        // Now calculate the global position of the track (relative to the plate and annular ring) so the scans 
                        // can be positioned correctly.
                        
                        // Position the track appropriately from the plate position.
                        trackStart = trackStart + new SharpDX.Vector2(plate.Position.X, plate.Position.Y);
                        trackEnd = trackEnd + new SharpDX.Vector2(plate.Position.X, plate.Position.Y);

                        track.LayoutStart = trackStart;
                        track.LayoutEnd = trackEnd;

                        var dbtrack = new ZENRITIX.Data.EF.TrackInfo()
                        {
                            LayoutId = layout.Id,
                            GroupId = plateGroup.Id,                             
                            PositionX = trackStart.X,
                            PositionY = trackStart.Y,
                            EndX = trackEnd.X,
                            EndY = trackEnd.Y,
                            Width = track.Width,
                            
                        };

                        pController.AddTrack(dbtrack);
                        i++;

                    }
                }
            }
            
        }

        private static void WriteImportMessage(string format, params object[] args)
        {
            var message = string.Format(format, args);
            ServiceManager.GetService<IEventAggregator>().GetEvent<ProgressMessageEvent>().Publish(new ProgressMessageEventArgs(message, ProgressMessageType.Information));
        }


        public static Dictionary<Plate, Group> CreateSegments(ZENRITIX.Data.EF.Inspection inspection, ZENRITIX.Data.EF.Layout layout, Tank tank, Dictionary<Plate, Group> plateGroups, ZENRITIX.CoreModules.Services.ImportResult importResult, bool simsFlag)
        {
            // detail the database plate group for the supplied data set
            // to ensure the scans get associatd to the correct plate (after rotation and positioning has been applied.)
            var result = new Dictionary<Plate, Group>();

            using (var lController = new LayoutController())
            using (var gController = new GroupController())
            using (var sController = new ScanController())
            {

                // create a new database group for the plates
                var annularGroup = new Group()
                {
                    LayoutId = layout.Id,
                    Description = "Annular ring",
                    Type = (int)ZENRITIX.CoreModules.Services.LayoutItemGroupType.UserItemGroup,
                    AllowUngroup = true
                };
                gController.AddGroup(annularGroup);

                int TotalNumOfScans = 0;
                double NumOfScans = 0;
                foreach (var plate in tank.Plates)
                {

                    NumOfScans++;
                    SetFileProgress(NumOfScans/tank.Plates.Count);
                    // Create a group (child of the plate) to organize scans for each plate.
                    var plateScanGroup = new Group()
                    {
                        LayoutId = layout.Id,
                        Description = "Plate and scans",
                        AllowUngroup = false,
                        Type = (int)ZENRITIX.CoreModules.Services.LayoutItemGroupType.ImportItemGroup,
                        PrimaryEntityId = plateGroups[plate].Id,
                        PrimaryEntityType = (int)ZENRITIX.Data.Model.ObjectType.Group,
                    };
                    gController.AddGroup(plateScanGroup);
                    result.Add(plate, plateScanGroup);

                    // Link the scan group to the plate
                    plateGroups[plate].GroupId = plateScanGroup.Id;
                    gController.UpdateGroup(plateGroups[plate]);

                  
                    // For annular plates create a group for all plate and have it associated to the parent group.
                    // The parent group then can have the 'ungroup' option for color mapping for each plate.
                    if (plate is AnnularPlate)
                    {
                        plateScanGroup.GroupId = annularGroup.Id;
                        gController.UpdateGroup(plateScanGroup);
                    }



                    foreach (var track in plate.Tracks)
                    {

                        // Calculate an angle based on the orientation of the track.  This is used to adjust the rotation for segments that face the wrong way.
                        var trackOrientation = track.LayoutEnd - track.LayoutStart;
                        var trackAngle = new SharpDX.Vector2(trackOrientation.X, -trackOrientation.Y).ToAngle() + Math.PI/2;
                        trackOrientation.Normalize();

                        var i = 1;
                        foreach (var seg in track.Segments)
                        {

                            // segments of length 0mm are ignored.
                            // Some segments have a negative start position.
                            //  example: BM1E0003B_039.ivs, plate 1-2, track 3 is offset a bit so the segments have -100 start position.
                            // So for the floormap to be displayed correctly these need to be ignored,
                             // so a scan isn't created to occupy the same space as another.
                            // however in some tests if this is done there are less scans
                            var halfScannedLength = (int)(seg.ScannedLength / 2d);
                            var startX = (int)seg.StartX;

                            // reuse this flag for checking scan.width for the caster test
                            if (simsFlag)
                            {
                                if (halfScannedLength <= 0) continue;
                                if (startX < 0) continue;

                            }
                            else
                            {

                                if (halfScannedLength <= 0 || startX < 0) continue;
                            }
                            


                            // Check this is valid for annular plates
                            if (!simsFlag)
                            {
                                var rPlate = plate as RectangularPlate;
                                if (rPlate is RectangularPlate && (halfScannedLength > rPlate.size.Width || startX > rPlate.size.Width))
                                {
                                    // some scans are out of bounds for the plate.
                                    continue;
                                }

                            }

                            var scan = sController.GetScan(seg.ScanId);

                            var item = new Data.EF.ScanLayoutInfo
                            {
                                FileId = seg.FileId,
                                ScaleX = scan.Width,
                                ScaleY = scan.Height,
                                SizeX = scan.DataWidth,
                                SizeY = scan.DataHeight,
                                ScanId = scan.Id,
                                LayoutId = layout.Id,
                                ScanLastWriteTime = DateTime.Now,
                                SourceType = "CSCAN",                                
                            };

                            importResult.LayoutItems.Add(item);

                            // Position the scan appropriately.
                            var position = track.LayoutStart + (trackOrientation * (float)seg.StartX);
                            item.PositionX = position.X;
                            item.PositionY = (-position.Y) - item.ScaleY / 2;

                            item.Rotate(trackAngle, new Point(position.X, position.Y));

                            // If the scan was read backwards then it also
                            // needs and additional rotation of 180 degress applied to it.
                            if (seg.Reverse)
                            {
                                item.Rotate(Math.PI, new Point(position.X, position.Y));
                            }

                            

                            item.GroupId = plateScanGroup.Id;
                            item.FlipX = true;

                            lController.AddScanLayoutInfo(item);

                            i += 1;
                            TotalNumOfScans++;

                        }

                    }
                }
                WriteImportMessage("Created {0} segments", TotalNumOfScans);


            }


            return result;
        }

    }
}
