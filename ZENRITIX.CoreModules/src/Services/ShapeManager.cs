/*
 * Keeps the in-memory shapes of a layout in three places: a main list whose order follows z-order,
 * a quad tree over that list for spatial queries, and a separate list of persistent shapes that is
 * never indexed or saved. Group shapes are also kept in a dictionary keyed by group id. Load reads
 * entities through the plate, shape and group controllers, builds a shape object for each and
 * attaches it to its group. Save walks the main list and writes each entity back according to its
 * object type. CreateGroups is meant to follow Load, because Load fills the group dictionary but
 * does not put group shapes into the main list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.CoreModules.Services
{
    using System.Windows;

    using ZENRITIX.CoreModules.Graphics.Shapes;
    using ZENRITIX.CoreModules.Graphics.Shapes.Items;
    using ZENRITIX.Core.Services;
    using ZENRITIX.Data.Controllers;
    using ZENRITIX.Data.EF;
    using ZENRITIX.Data.Model;
    using Milabex.Collections;
    using Milabex.Core;
    using Milabex.Graphics;
    using Milabex.Graphics.Direct2D;
    using Milabex.WPF.Services;

    public class ShapeManager
    {
        /// <summary>
        /// Spatial index over the same shapes as the main list; ListShapes(Rect) queries it. Clear
        /// replaces it with a new, empty tree.
        /// </summary>
        private QuadTree<IShape> shapeQuadTree;
        /// <summary>
        /// Shapes added with persistent set to true. They stay out of the quad tree and are not
        /// emptied by Clear. ListShapes(Rect) returns them whatever the bounds, and Save and the
        /// z-order methods ignore them.
        /// </summary>
        private List<IShape> persistentShapes = new List<IShape>(100);
        /// <summary>
        /// Main shape list. AddShape inserts at index 0, and after RemapZIndex each shape's
        /// position equals its ZIndex. ForwardOne relies on that match.
        /// </summary>
        private List<IShape> shapeList = new List<IShape>(1000);
        /// <summary>
        /// Group shapes keyed by Group.Id, filled by Load and AddGroup. GetGroup looks groups up
        /// here while shapes are being attached to them.
        /// </summary>
        private Dictionary<int, GroupShape> groups = new Dictionary<int, GroupShape>();
        /// <summary>
        /// Running pin number. GetNextMarkerIndex increments it before returning it, and
        /// RenumberPins resets it. Clear leaves it unchanged.
        /// </summary>
        private int currentMarkerIndex;

        /// <summary>
        /// Clear creates the first quad tree. Without this call shapeQuadTree would be null and the
        /// first AddShape would fail.
        /// </summary>
        public ShapeManager()
        {
            this.Clear();    
        }

        /// <summary>
        /// Returns the single shape of type T whose entity has the same ObjectType and Id as the
        /// given entity. SingleOrDefault throws if two shapes match, and gives null when none
        /// match.
        /// </summary>
        public T GetShapeFromEntity<T>(IShapeEntity shapeEntity)
        {
            return  (T)(object)this.shapeList.Where(shape => shape is T && shape.Entity.ObjectType == shapeEntity.ObjectType && shape.Entity.Id == shapeEntity.Id).SingleOrDefault();
        }

        /// <summary>
        /// Empties the main list and the group dictionary and starts a fresh quad tree. Persistent
        /// shapes and the marker counter are kept.
        /// </summary>
        public void Clear()
        {
            this.shapeList.Clear();
            this.groups.Clear();
            this.shapeQuadTree = new QuadTree<IShape>(new Size(100, 100), 20);
        }

        /// <summary>
        /// Passes the display zoom to every PinShape in the main list. Persistent pins are not
        /// updated here.
        /// </summary>
        public void UpdateFixedShapes(double displayZoom)
        {
            foreach (IShape shape in this.shapeList)
            {
                if (shape is PinShape)
                {
                    (shape as PinShape).Update(displayZoom);
                }
            }
        }

        /// <summary>
        /// Rebuilds only shapes whose ObjectType is Pin, in both the main and the persistent list;
        /// AutoPin shapes are not rebuilt.
        /// </summary>
        public void RebuildShapes()
        {
            foreach (IShape shape in this.shapeList)
            {
                if (shape.ObjectType == ObjectType.Pin)
                {
                    shape.Build();
                }
            }

            foreach (IShape shape in this.persistentShapes)
            {
                if (shape.ObjectType == ObjectType.Pin)
                {
                    shape.Build();
                }
            }
        }

        /// <summary>
        /// Refreshes content windows only for content-bearing shapes whose WorldBounds intersect
        /// the affected rectangle, so shapes outside that area keep their current window.
        /// </summary>
        public void RecalculateShapeContent(Rect affectedBounds)
        {
            foreach (IShape shape in this.shapeList)
            {
                IHasContent contentShape = shape as IHasContent;
                if (contentShape != null)
                {
                    if (shape.WorldBounds.IntersectsWith(affectedBounds))
                    {
                        contentShape.RefreshContentWindow();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the content window of every content-bearing shape in the main list.
        /// </summary>
        public void CloseContentWindows()
        {
            foreach (IShape shape in this.shapeList)
            {
                IHasContent contentShape = shape as IHasContent;
                if (contentShape != null)
                {
                    contentShape.RemoveContentWindow();
                }
            }    
        }

        /// <summary>
        /// Refreshes every content window in the main list with no bounds test, unlike
        /// RecalculateShapeContent.
        /// </summary>
        public void RefreshContentWindows()
        {
            foreach (IShape shape in this.shapeList)
            {
                IHasContent contentShape = shape as IHasContent;
                if (contentShape != null)
                {
                    contentShape.RefreshContentWindow();
                }
            }
        }

        /// <summary>
        /// Writes each main-list shape's entity back through the controller for its type; the using
        /// blocks dispose the three controllers in reverse order. The entity is cast to the type
        /// its ObjectType implies, so a mismatched entity throws InvalidCastException. Object types
        /// with no case are skipped.
        /// </summary>
        public void Save()
        {
            using (PlateController plateController = new PlateController())
            {
                using (ShapeController shapeController = new ShapeController())
                {
                    using (GroupController groupController = new GroupController())
                    {
                        foreach (IShape shape in this.shapeList)
                        {
                            switch (shape.ObjectType)
                            {
                                case ObjectType.Shape:
                                case ObjectType.Cad:
                                    {
                                        // Runs before UpdateShape, so whatever it writes into the
                                        // entity is included in the update.
                                        if (shape is PathGeometryShape)
                                        {
                                            (shape as PathGeometryShape).SyncXAMLToEntity();
                                        }

                                        shapeController.UpdateShape((Shape)shape.Entity);
                                    }
                                    break;

                                case ObjectType.Area:
                                    {
                                        shapeController.UpdateArea((Area)shape.Entity);
                                    }
                                    break;

                                case ObjectType.Pin:
                                case ObjectType.AutoPin:
                                    {
                                        shapeController.UpdateMarker((Marker)shape.Entity);
                                    }
                                    break;

                                case ObjectType.Measurement:
                                    {
                                        shapeController.UpdateMeasurement((Measurement)shape.Entity);
                                    }
                                    break;

                                case ObjectType.BScan:
                                    {
                                        shapeController.UpdateBScan((BScan)shape.Entity);
                                    }
                                    break;

                                case ObjectType.Plate:
                                case ObjectType.AnnularPlate:
                                    {
                                        plateController.UpdatePlate((PlateInfo)shape.Entity);
                                    }
                                    break;

                                case ObjectType.Track:
                                    {
                                        plateController.UpdateTrack((TrackInfo)shape.Entity);
                                    }
                                    break;

                                case ObjectType.Group:
                                    {
                                        groupController.UpdateGroup((Group)shape.Entity);
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                }
            }       
        }

        /// <summary>
        /// Pre-increment: after a reset to 0, the first call returns 1.
        /// </summary>
        public int GetNextMarkerIndex()
        {
            this.currentMarkerIndex++;

            return this.currentMarkerIndex;
        }

        /// <summary>
        /// Order matters here: groups are read first so that every later GetGroup call can find
        /// them. A duplicate group id keeps the first group. Each entity list then becomes shapes
        /// whose bounds are computed before AddShape indexes them. A null or zero GroupId means
        /// ungrouped, and an id with no loaded group is ignored.
        /// </summary>
        public void Load(LayoutManager layoutManager, bool isLegacyLayout)
        {
            using (PlateController plateController = new PlateController())
            {
                using (ShapeController shapeController = new ShapeController())
                {
                    using (GroupController groupController = new GroupController())
                    {
                        // Group shapes only enter the dictionary here; CreateGroups later nests
                        // them and adds them to the main list.
                        foreach (Group group in groupController.ListGroups(layoutManager.Layout))
                        {
                            GroupShape groupShape = new GroupShape(group, layoutManager);
                            if (!this.groups.ContainsKey(groupShape.Group.Id))
                            {
                                this.groups.Add(groupShape.Group.Id, groupShape);                                
                            }
                        }

                        foreach (Shape shapeEntity in shapeController.ListShapes(layoutManager.Layout))
                        {
                            // Entities with blank XAML produce no shape. XAML starting with an XML
                            // declaration is built as an XAMLShape, and anything else is parsed as
                            // geometry commands.
                            if (!String.IsNullOrWhiteSpace(shapeEntity.XAML))
                            {
                                if (shapeEntity.XAML.StartsWith("<?xml"))
                                {
                                    XAMLShape shape = new XAMLShape(layoutManager);
                                    shape.Paths = PathParser.Parse(layoutManager.Renderer.Direct2DSurface.D2DFactory, shapeEntity.XAML);
                                    shape.Position = new SharpDX.Vector2((float)shapeEntity.PositionX, (float)shapeEntity.PositionY);
                                    shape.Rotation = (float)shapeEntity.Rotation;
                                    shape.Scale = new SharpDX.Vector2((float)shapeEntity.ScaleX, (float)shapeEntity.ScaleY);
                                    shape.Entity = shapeEntity;
                                    // This shape goes straight to the renderer and is not added to
                                    // the main list or the quad tree, so Save, z-order and spatial
                                    // queries never see it.
                                    layoutManager.Renderer.AddShape(shape);
                                    // Saves pending changes on the shape controller's context once
                                    // for each XAML shape.
                                    shapeController.Entities.SaveChanges();
                                    if (shape != null)
                                    {
                                        if (shapeEntity.GroupId.HasValue)
                                        {
                                            if (shapeEntity.GroupId.Value != 0)
                                            {
                                                GroupShape groupShape = this.GetGroup(shapeEntity.GroupId.Value);
                                                if (groupShape != null)
                                                {
                                                    groupShape.GroupedItems.Add(shape);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Geometry text becomes a command sequence that
                                    // ProcessGeometryCommands turns into shapes and registers
                                    // itself.
                                    IEnumerable<GeometryCommand> commands = PathGeometryParser.ParseGeometry(shapeEntity.XAML);
                                    ProcessGeometryCommands(shapeEntity, layoutManager, commands);
                                    
                                }
                            }
                        }

                        // Areas, modifications, B-scans, markers and measurements below all follow
                        // the same steps: build, compute bounds, add, then attach to the group.
                        foreach (Area areaShape in shapeController.ListAreas(layoutManager.Layout))
                        {
                            AreaShape shape = new AreaShape(areaShape, layoutManager);
                            shape.CalculateBounds();
                            this.AddShape(shape);
                            if (shape.GroupId.HasValue)
                            {
                                if (shape.GroupId.Value != 0)
                                {
                                    GroupShape groupShape = this.GetGroup(shape.GroupId.Value);
                                    if (groupShape != null)
                                    {
                                        groupShape.GroupedItems.Add(shape);
                                    }
                                }
                            }
                        }

                        foreach (Modification modificationShape in shapeController.ListModifications(layoutManager.Layout))
                        {
                            ModificationShape shape = new ModificationShape(modificationShape, layoutManager);
                            shape.CalculateBounds();
                            this.AddShape(shape);
                            if (shape.GroupId.HasValue)
                            {
                                if (shape.GroupId.Value != 0)
                                {
                                    GroupShape groupShape = this.GetGroup(shape.GroupId.Value);
                                    if (groupShape != null)
                                    {
                                        groupShape.GroupedItems.Add(shape);
                                    }
                                }
                            }
                        }

                        foreach (BScan scanShape in shapeController.ListBScans(layoutManager.Layout))
                        {
                            SectionShape shape = new SectionShape(scanShape, layoutManager);
                            shape.CalculateBounds();
                            this.AddShape(shape);
                            if (shape.GroupId.HasValue)
                            {
                                if (shape.GroupId.Value != 0)
                                {
                                    GroupShape groupShape = this.GetGroup(shape.GroupId.Value);
                                    if (groupShape != null)
                                    {
                                        groupShape.GroupedItems.Add(shape);
                                    }
                                }
                            }
                        }

                        foreach (Marker markerShape in shapeController.ListMarkers(layoutManager.Layout))
                        {
                            PinShape shape = new PinShape(markerShape, layoutManager);
                            shape.CalculateBounds();
                            this.AddShape(shape);
                            if (shape.GroupId.HasValue)
                            {
                                if (shape.GroupId.Value != 0)
                                {
                                    GroupShape groupShape = this.GetGroup(shape.GroupId.Value);
                                    if (groupShape != null)
                                    {
                                        groupShape.GroupedItems.Add(shape);
                                    }
                                }
                            }
                        }

                        foreach (Measurement measurementShape in shapeController.ListMeasurements(layoutManager.Layout))
                        {
                            // Legacy layouts store measurement Y values with the opposite sign.
                            // The values are negated and written back at once, so the stored
                            // entity is converted. Passing true again for the same layout would
                            // flip them back.
                            if (isLegacyLayout)
                            {
                                measurementShape.StartY = -measurementShape.StartY;
                                measurementShape.EndY = -measurementShape.EndY;

                                shapeController.UpdateMeasurement(measurementShape);
                            }

                            MeasurementShape shape = new MeasurementShape(measurementShape, layoutManager);
                            shape.CalculateBounds();
                            this.AddShape(shape);
                            if (shape.GroupId.HasValue)
                            {
                                if (shape.GroupId.Value != 0)
                                {
                                    GroupShape groupShape = this.GetGroup(shape.GroupId.Value);
                                    if (groupShape != null)
                                    {
                                        groupShape.GroupedItems.Add(shape);
                                    }
                                }
                            }
                        }

                        foreach (PlateInfo cadShape in plateController.ListPlates(layoutManager.Layout))
                        {
                            BaseShape shape = null;
                            // Only annular and rectangular plates get a shape; a Track plate type
                            // or any other value leaves shape null, and the entity is skipped.
                            switch ((PlateType)cadShape.PlateType)
                            {
                                case PlateType.Annular:
                                    shape = new AnnularPlateShape(cadShape, layoutManager);
                                    break;

                                case PlateType.Rectangular:
                                    shape = new RectangularPlateShape(cadShape, layoutManager);
                                    break;

                                case PlateType.Track:
                                    break;
                            }

                            if (shape != null)
                            {
                                shape.CalculateBounds();
                                this.AddShape(shape);
                                if (shape.GroupId.HasValue)
                                {
                                    if (shape.GroupId.Value != 0)
                                    {
                                        GroupShape groupShape = this.GetGroup(shape.GroupId.Value);
                                        if (groupShape != null)
                                        {
                                            groupShape.GroupedItems.Add(shape);
                                            // Group bounds are recalculated after each plate is
                                            // added so the group encloses it; the earlier shape
                                            // kinds leave this to CreateGroups.
                                            groupShape.CalculateBounds();
                                        }
                                    }
                                }
                            }
                        }

                        foreach (TrackInfo cadShape in plateController.ListTracks(layoutManager.Layout))
                        {
                            TrackShape shape = new TrackShape(cadShape, layoutManager);
                            shape.CalculateBounds();
                            this.AddShape(shape);                            
                            // The group id is read from the track entity rather than from the
                            // shape.
                            if (cadShape.GroupId.HasValue)
                            {
                                if (cadShape.GroupId.Value != 0)
                                {
                                    GroupShape groupShape = this.GetGroup(cadShape.GroupId.Value);
                                    if (groupShape != null)
                                    {
                                        groupShape.GroupedItems.Add(shape);
                                        groupShape.CalculateBounds();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renumbers every Pin and AutoPin shape from 1, walking the main list in reverse. Because
        /// AddShape inserts at the front, the earliest-added pin comes last and gets 1. With the
        /// list [C, B, A] the result is A=1, B=2, C=3. Each marker is saved and its content window
        /// refreshed. Afterwards the counter equals the pin count, so GetNextMarkerIndex continues
        /// the sequence.
        /// </summary>
        public void RenumberPins()
        {
            this.currentMarkerIndex = 0;
            IEnumerable<IShape> items = this.shapeList.Where(s => s.ObjectType == ObjectType.Pin || s.ObjectType == ObjectType.AutoPin);
            using (ShapeController shapeController = new ShapeController())
            {
                foreach (IShape shape in items.Reverse())
                {
                    PinShape pinShape = shape as PinShape;
                    if (pinShape != null)
                    {
                        this.currentMarkerIndex++;
                        pinShape.Marker.Index = this.currentMarkerIndex;
                        shapeController.UpdateMarker(pinShape.Marker);
                        pinShape.RefreshContentWindow();
                    }
                }
            }
        }

        /// <summary>
        /// First pass nests each group into its parent group, found through the group's own
        /// GroupId. Second pass recalculates every group's bounds and adds to the main list only
        /// groups with non-empty bounds and at least one item. A group that is empty or has no
        /// extent is never drawn or saved.
        /// </summary>
        public void CreateGroups()
        {
            foreach (GroupShape shape in this.groups.Values)
            {
                if (shape.GroupId.HasValue)
                {
                    if (shape.GroupId.Value != 0)
                    {
                        GroupShape groupShape = this.GetGroup(shape.GroupId.Value);
                        if (groupShape != null)
                        {
                            groupShape.GroupedItems.Add(shape);
                            groupShape.CalculateBounds();
                        }
                    }
                }
            }

            foreach (GroupShape shape in this.groups.Values)
            {
                shape.CalculateBounds();
                if (!shape.Bounds.IsEmpty)
                {
                    if (shape.GroupedItems.Count > 0)
                    {
                        this.AddShape(shape);
                    }
                }
            }
        }

        /// <summary>
        /// Matching shapes are collected first and removed afterwards, because removing from
        /// shapeList inside its own foreach would throw.
        /// </summary>
        internal void RemoveShapeForView(View selectedView)
        {
            List<IShape> itemsToRemove = new List<IShape>();
            foreach (IShape shape in this.shapeList)
            {
                if (shape.Entity.ViewId == selectedView.Id)
                {
                    itemsToRemove.Add(shape);
                }
            }

            itemsToRemove.ForEach(shape => this.RemoveShape(shape));            
        }

        private void ProcessGeometryCommands(Shape shapeEntity, LayoutManager layoutManager, IEnumerable<GeometryCommand> commands)
        {
            Point pathPoint = new Point(0, 0);
            Point point1 = new Point(0, 0);
            Point point2 = new Point(0, 0);

            IShape shape = null;
            try
            {
                foreach (GeometryCommand command in commands)
                {
                    switch (command.CommandType)
                    {
                            case CommandType.ROUNDEDRECTANGLE:
                                // Arguments 0 to 3 are the two corners; arguments 4 and 5 are the
                                // corner radii.
                                point1 = new Point(command.Arguments[0], command.Arguments[1]);
                                point2 = new Point(command.Arguments[2], command.Arguments[3]);
                                
                                shape = new NewRoundedRectangleGeometryShape(layoutManager, shapeEntity)
                                {
                                    TopLeft = point1,
                                    BottomRight = point2,
                                    StrokeWidth = shapeEntity.StrokeWidth,
                                    StrokeColor = ColorHelper.FromHTMLFormattedString(shapeEntity.StrokeColor),
                                    FillColor = ColorHelper.FromHTMLFormattedString(shapeEntity.FillColor),
                                    ZIndex = shapeEntity.ZIndex,
                                    RadiusX = command.Arguments[4],
                                    RadiusY = command.Arguments[5]
                                };

                                pathPoint = point2;
                                break;


                        case CommandType.RECTANGLE:
                                point1 = new Point(command.Arguments[0], command.Arguments[1]);
                                point2 = new Point(command.Arguments[2], command.Arguments[3]);
                                shape = new NewRectangleGeometryShape(layoutManager, shapeEntity)
                                {
                                    TopLeft = point1,
                                    BottomRight = point2,
                                    StrokeWidth = shapeEntity.StrokeWidth,
                                    StrokeColor = ColorHelper.FromHTMLFormattedString(shapeEntity.StrokeColor),
                                    FillColor = ColorHelper.FromHTMLFormattedString(shapeEntity.FillColor),
                                    ZIndex = shapeEntity.ZIndex
                                };
                                pathPoint = point2;
                                break;

                        case CommandType.ELLIPSE:
                                point1 = new Point(command.Arguments[0], command.Arguments[1]);
                                shape = new EllipseGeometryShape(layoutManager, shapeEntity)
                                {
                                    Center = point1,
                                    StrokeWidth = shapeEntity.StrokeWidth,
                                    StrokeColor = ColorHelper.FromHTMLFormattedString(shapeEntity.StrokeColor),
                                    FillColor = ColorHelper.FromHTMLFormattedString(shapeEntity.FillColor),
                                    ZIndex = shapeEntity.ZIndex,
                                    RadiusX = command.Arguments[2],
                                    RadiusY = command.Arguments[3]
                                };
                                this.AddShape(shape);
                                break;

                            // A new PATH replaces the shape held in the variable and restarts the
                            // pen at its first two arguments.
                            case CommandType.PATH: //Start path/point
                                pathPoint = new Point(command.Arguments[0], command.Arguments[1]);
                                shape = new PathGeometryShape(layoutManager, shapeEntity);
                                break;

                            case CommandType.BEZIER:
                                // Arguments 2 and 3 are the end point that becomes the new pen
                                // position; arguments 0 and 1 are passed as the segment's third
                                // point.
                                point2 = new Point(command.Arguments[2], command.Arguments[3]);
                                (shape as PathGeometryShape).PathSegments.Add(new BezierPathSegment(pathPoint, point2, new Point(command.Arguments[0], command.Arguments[1])));
                                pathPoint = point2;
                                break;

                            case CommandType.LINE: //Line
                                // If a LINE or BEZIER comes before any PATH, the cast yields null
                                // and the call throws; the catch below then reports it.
                                point2 = new Point(command.Arguments[0], command.Arguments[1]);
                                (shape as PathGeometryShape).PathSegments.Add(new LinePathSegment(pathPoint, point2));
                                pathPoint = point2;
                                break;
                        }
                }

            }
            catch (Exception ex)
            {
                // Any exception, such as a missing argument or a segment with no path, is shown as
                // a warning instead of stopping the load. Processing then continues with whatever
                // shape had been built before the failure.
                Milabex.WPF.Services.ServiceManager.GetService<IWindowManagerService>().ShowWarning("Error loading shape : " + ex.Message);
            }

            // Path shapes take their stroke, fill and closed flag from the entity. They are built
            // and added only here, after all their segments have been collected.
            if (shape != null)
            {
                if (shape is PathGeometryShape)
                {
                    shape.StrokeWidth = shapeEntity.StrokeWidth;
                    shape.StrokeColor = ColorHelper.FromHTMLFormattedString(shapeEntity.StrokeColor);
                    shape.FillColor = ColorHelper.FromHTMLFormattedString(shapeEntity.FillColor);
                    ((PathGeometryShape)shape).IsClosedPath = shapeEntity.IsClosedPath;
                    shape.Build();
                    this.AddShape(shape);
                }

                // Groupable shapes join their group under the same rule as in Load: a null or zero
                // GroupId, or an id with no loaded group, leaves the shape ungrouped.
                if (shape is IGroupable)
                {
                    if (shapeEntity.GroupId.HasValue)
                    {
                        if (shapeEntity.GroupId.Value != 0)
                        {
                            GroupShape groupShape = this.GetGroup(shapeEntity.GroupId.Value);
                            if (groupShape != null)
                            {
                                groupShape.GroupedItems.Add(shape as IGroupable);
                            }
                        }
                    }
                }
            }
        }  

        /// <summary>
        /// Counts the main list only; persistent shapes are not included.
        /// </summary>
        public int Count
        {
            get { return this.shapeList.Count; }
        }
        
        /// <summary>
        /// Returns null when no group has this id.
        /// </summary>
        public GroupShape GetGroup(int id)
        {
            if (this.groups.ContainsKey(id))
            {
                return this.groups[id];
            }

            return null;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if a group with the same id is already
        /// registered; the shape is then not added.
        /// </summary>
        public void AddGroup(GroupShape groupShape)
        {
            this.groups.Add(groupShape.Group.Id, groupShape);
            this.AddShape(groupShape);
        }

        /// <summary>
        /// Removes the group from both the dictionary and the shape list, so GetGroup no longer
        /// finds it.
        /// </summary>
        public void RemoveGroup(GroupShape groupShape)
        {
            this.groups.Remove(groupShape.Group.Id);
            this.RemoveShape(groupShape);
        }

        /// <summary>
        /// Persistent shapes go to their own list without spatial indexing. All others are inserted
        /// at index 0 and into the quad tree. ZIndex is left as it is, so list order and ZIndex can
        /// differ until RemapZIndex runs.
        /// </summary>
        public void AddShape(IShape shape, bool persistent = false)
        {
            if (persistent)
            {
                this.persistentShapes.Add(shape);
            }
            else
            {
                this.shapeList.Insert(0, shape);
                this.shapeQuadTree.Insert(shape);
            }
        }

        /// <summary>
        /// The persistent list is checked first; any other shape is taken out of both the quad tree
        /// and the main list.
        /// </summary>
        public void RemoveShape(IShape shape)
        {
            if (this.persistentShapes.Contains(shape))
            {
                this.persistentShapes.Remove(shape);
            }
            else
            {
                this.shapeQuadTree.Remove(shape);
                this.shapeList.Remove(shape);
            }
        }

        /// <summary>
        /// Persistent shapes come first regardless of the bounds. Quad tree hits follow with the
        /// highest ZIndex first.
        /// </summary>
        public List<IShape> ListShapes(Rect bounds)
        {
            List<IShape> shapes = new List<IShape>();            
            List<IShape> foundShapes = this.shapeQuadTree.Query(bounds, int.MaxValue);
            shapes.AddRange(this.persistentShapes);
            shapes.AddRange(foundShapes.OrderByDescending(i => i.ZIndex).ToList());

            return shapes;
        }

        /// <summary>
        /// Returns a new list, so callers can change it without affecting the manager's own lists.
        /// </summary>
        public List<IShape> ListShapes(bool includePersistent = true)
        {
            List<IShape> shapes = new List<IShape>();
            if (includePersistent)
            {
                shapes.AddRange(this.persistentShapes);
            }

            shapes.AddRange(this.shapeList);
            return shapes;
        }

        /// <summary>
        /// Sorts by ZIndex and renumbers from 0, so list position and ZIndex match again. OrderBy
        /// is stable, so equal values keep their relative order. For example, ZIndex values [-1, 0,
        /// 2, 5] become [0, 1, 2, 3].
        /// </summary>
        private void RemapZIndex()
        {
            this.shapeList =  this.shapeList.OrderBy(i => i.ZIndex).ToList();

            for (int i = 0; i < this.shapeList.Count; i++)
            {
                this.shapeList[i].ZIndex = i;
            }
        }

        /// <summary>
        /// Gives the shape a ZIndex one below the first shape's, then remaps. If the first shape
        /// has 0, the moved shape gets -1 and then 0, and every other shape shifts up by one. On an
        /// empty list only the ZIndex is set; the shape is not added.
        /// </summary>
        public void BringToFront(IShape scan)
        {
            if (this.shapeList.Count > 0)
            {
                IShape firstShape = this.shapeList[0];
                if (scan != firstShape)
                {
                    scan.ZIndex = firstShape.ZIndex - 1;
                    this.shapeList.Remove(scan);
                    this.shapeList.Insert(0, scan);
                    this.RemapZIndex();
                }
            }
            else
            {
                scan.ZIndex = 0;
            }
        }

        /// <summary>
        /// Swaps ZIndex with the shape just after it in the list, then remaps. The last shape is
        /// left as it is. A shape not in the list gives IndexOf -1, so the swap is made with the
        /// first shape.
        /// </summary>
        public void BackOne(IShape scan)
        {
            int index = this.shapeList.IndexOf(scan);
            if (index < this.shapeList.Count - 1)
            {
                IShape nextShape = this.shapeList[index + 1];
                int zindex = scan.ZIndex;
                scan.ZIndex = nextShape.ZIndex;
                nextShape.ZIndex = zindex;
                this.RemapZIndex();
            }
        }

        /// <summary>
        /// Uses the shape's ZIndex as its list index, which holds only while RemapZIndex has kept
        /// the two equal. For example, a shape with ZIndex 3 swaps with shapeList[2]. A shape
        /// already at 0 is left unchanged.
        /// </summary>
        public void ForwardOne(IShape shape)
        {
            int index = shape.ZIndex;
            if (index > 0)
            {
                IShape nextShape = this.shapeList[index - 1];
                int zindex = shape.ZIndex;
                shape.ZIndex = nextShape.ZIndex;
                nextShape.ZIndex = zindex;
                this.RemapZIndex();
            }
        }

        /// <summary>
        /// Gives the shape a ZIndex one above the last shape's, and the remap then sorts it to the
        /// end. On an empty list only the ZIndex is set.
        /// </summary>
        public void SendToBack(IShape scan)
        {
            if (this.shapeList.Count > 0)
            {
                IShape lastShape = this.shapeList[this.shapeList.Count - 1];
                if (scan != lastShape)
                {
                    scan.ZIndex = lastShape.ZIndex + 1;
                    this.RemapZIndex();
                }
            }
            else
            {
                scan.ZIndex = 0;
            }
        }

        /// <summary>
        /// Combines the WorldBounds of every main-list shape, leaving out persistent shapes. While
        /// the result is still empty, the next shape's bounds replace it instead of being unioned.
        /// Rect is a struct, so Union changes the local copy. InvertY runs only on a non-empty
        /// result, and an empty list returns Rect.Empty.
        /// </summary>
        public Rect GetShapeBounds()
        {
            Rect result = Rect.Empty;            
            foreach (IShape shape in this.shapeList)
            {
                if (result != Rect.Empty)
                {
                    result.Union(shape.WorldBounds);
                }
                else
                {
                    result = shape.WorldBounds;
                }
            }

            if (result != Rect.Empty)
            {
                result = result.InvertY();
            }
            return result;
        }
    }
}
