/*
 * Holds one scan's placement on a layout. The persisted part covers position, scale, rotation,
 * flips, render window and segment and group ids. The runtime-only part, marked NotMapped and
 * XmlIgnore, covers the loaded texture and selection. Changes made through Position, Rotation,
 * Move, Rotate and SetRotation rerun CalculateWorldBounds, which rebuilds the axis-aligned
 * worldBounds from ScaleX, ScaleY, RotationZ and the position and sets DataChanged.
 * RaiseBoundsChanged then notifies subscribers and moves any LinkedShape along. The hit tests
 * check against the local bounds rectangle, which comes from the scan's pixel size in LoadScan or
 * from the scale in RecalculateBounds, whichever ran last.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows;
using System.Xml.Serialization;
using Milabex.Collections;
using SharpDX;
using Milabex.Core;
using System.Linq;
using System.Collections.Generic;
using SharpDX.Direct3D11;
using Buffer = SharpDX.Direct3D11.Buffer;
using Texture2D = SharpDX.Toolkit.Graphics.Texture2D;
using Texture2DBase = SharpDX.Toolkit.Graphics.Texture2DBase;
using Point = System.Windows.Point;
using ZENRITIX.Core.WPF;
using ZENRITIX.Data.Model;

namespace ZENRITIX.Data.EF {
    /// <summary>
    /// Auto-properties without NotMapped become columns. Members marked NotMapped and XmlIgnore
    /// stay out of both the database and the XML output.
    /// </summary>
    [Serializable]
    public class ScanLayoutInfo : ILayoutItem, IQuadObject, ISelectable, IMovable, IRotatable, IGroupable {
        public int Id { get; set; }
        public int ScanId { get; set; }
        public double PositionX { get; set; }
        public double PositionY { get; set; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        public int ZIndex { get; set; }
        public int LayoutId { get; set; }

        public double SizeX { get; set; }
        public double SizeY { get; set; }

        public Guid FileId { get; set; }
        public string SourceType { get; set; }

        /// <summary>
        /// Virtual navigation property. LoadScan keeps its scan in the private scan field and does
        /// not assign this property.
        /// </summary>
        [XmlIgnore]
        public virtual Scan Scan { get; set; }

        [NotMapped, XmlIgnore]
        public virtual Layout Layout { get; set; }

        public double RotationZ { get; set; }
        public DateTime ScanLastWriteTime { get; set; }
        public bool HasMarkers { get; set; }
        public int Direction { get; set; }

        public bool ForceOverlay { get; set; }

        public bool FlipX { get; set; }
        public bool FlipY { get; set; }
        public bool FlipRGBChannels { get; set; }

        public int SegmentCount { get; set; }
        public int SegmentIndex { get; set; }
        public int RenderLayer { get; set; }
        public int ScanGroupId { get; set; }


        /// <summary>
        /// This is a public field, and the XML serializer writes public fields, so XmlIgnore is
        /// what keeps it out of the output.
        /// </summary>
        [NotMapped, XmlIgnore]
        public bool LockTexture;

        [NotMapped, XmlIgnore]
        public IShape LinkedShape;

        public int RenderStartX { get; set; }
        public int RenderEndX { get; set; }
        public int RenderStartY { get; set; }
        public int RenderEndY { get; set; }

        /// <summary>
        /// Shallow copy: the scan field, the textures, TextureData, ParentGroup and
        /// ScanLayoutInfoProperties stay shared with the original. Id is reset to 0 so the copy
        /// carries no database key. BoundsChanged and LinkedShape are cleared so moving the copy
        /// neither notifies the original's subscribers nor moves its shape.
        /// </summary>
        public ScanLayoutInfo Clone() {
            var result = (ScanLayoutInfo)MemberwiseClone();
            result.Id = 0;
            result.BoundsChanged = null;
            result.LinkedShape = null;
            return result;
        }

        /// <summary>
        /// bounds and worldBounds keep the default empty Rect until LoadScan or RecalculateBounds
        /// runs.
        /// </summary>
        public ScanLayoutInfo() { }

        [NotMapped, XmlIgnore]
        public Group ParentGroup { get; set; }
        public event EventHandler BoundsChanged;

        /// <summary>
        /// This is nullable but starts at 0, not null.
        /// </summary>
        public int? GroupId { get; set; } = 0;

        [NotMapped, XmlIgnore]
        public string ScanName { get; set; }
        [NotMapped, XmlIgnore]
        public bool DataMissing { get; set; }
        // for interface ISelectable
        [NotMapped, XmlIgnore]
        public bool CanRotate {
            get { return true; }
        }
        // for texture loading
        [NotMapped, XmlIgnore]
        public bool DataChanged {
            get => dataChanged;
            set => dataChanged = value;
        }

        [NotMapped, XmlIgnore]
        public Texture2DBase Texture {
            get => texture;
            set => texture = value;
        }
        [NotMapped, XmlIgnore]
        public ShaderResourceView DX11Texture {
            get => dx11Texture;
            set => dx11Texture = value;
        }

        [NotMapped, XmlIgnore]
        public float[] TextureData {
            get => textureData;
            set => textureData = value;
        }

        [NotMapped, XmlIgnore]
        public int DataMip {
            get => dataMip;
            set => dataMip = value;
        }

        [NotMapped, XmlIgnore]
        public string PendingLayer {
            get => pendingLayer;
            set => pendingLayer = value;
        }
        [NotMapped, XmlIgnore]
        public int PendingMip {
            get => pendingMip;
            set => pendingMip = value;
        }

        [NotMapped, XmlIgnore]
        public string TextureLayer {
            get => textureLayer;
            set => textureLayer = value;
        }
        [NotMapped, XmlIgnore]
        public int TextureDetailLevel {
            get { return textureMip; }
            set { textureMip = value; }
        }
        /// <summary>
        /// A null scan throws NullReferenceException, because LoadScan reads its Id, Name and size
        /// at once.
        /// </summary>
        public ScanLayoutInfo(Scan scan, Layout layout) {
            LoadScan(scan, layout);
        }

        // for spatial indexing
        [NotMapped, XmlIgnore]
        public Rect WorldBounds {
            get => worldBounds;
            set => worldBounds = value;
        }

        [NotMapped, XmlIgnore]
        public bool IsSelected { get; set; }

        /// <summary>
        /// Replaces the scan-sized bounds with a rectangle the size of the scale. For example,
        /// ScaleX 4 and ScaleY 2 give bounds 4 wide and 2 high at (0, 0), which the hit tests then
        /// use.
        /// </summary>
        public void RecalculateBounds() {
            bounds = new Rect(new Point(0, 0), new Point(ScaleX, ScaleY));
            CalculateWorldBounds();
        }

        /// <summary>
        /// Subscribers run before LinkedShape is updated, so a handler that reads the shape still
        /// sees its old position and rotation. The shape then gets Position through
        /// ToVector2WithInvertedY and the rotation narrowed to float, and Build regenerates it.
        /// </summary>
        public void RaiseBoundsChanged() {
            BoundsChanged?.Invoke(this, EventArgs.Empty);
            if (LinkedShape != null) {
                LinkedShape.Position = Position.ToVector2WithInvertedY();
                LinkedShape.Rotation = (float)Rotation;
                LinkedShape.Build();

            }

        }
        /// <summary>
        /// The bounds here come from the scan's Width and Height, while worldBounds still uses
        /// ScaleX and ScaleY. A null layout leaves LayoutId unchanged.
        /// </summary>
        public void LoadScan(Scan scan, Layout layout) {
            this.scan = scan;

            ScanId = scan.Id;
            ScanName = scan.Name;
            bounds = new Rect(new Point(0, 0), new Point(this.scan.Width, this.scan.Height));
            CalculateWorldBounds();
            if (layout != null) {
                LayoutId = layout.Id;
            }
        }
        /// <summary>
        /// Backing state for the runtime-only properties. The three mip fields start at -1, and the
        /// other fields start at their type's default.
        /// </summary>
        private Scan scan;
        private List<ScanLayer> scanLayers;
        private bool selected;
        private Rect bounds, worldBounds;
        private int textureMip = -1;
        private Texture2DBase texture;
        private string textureLayer;
        private string pendingLayer;
        private int pendingMip = -1;
        private int scanGroupId;
        private bool dataChanged;
        private ShaderResourceView dx11Texture;
        private float[] textureData;
        private int dataMip = -1;
        /// <summary>
        /// Rotates the point back into the shape's frame, then tests it against a box the size of
        /// bounds centred on Position, since bounds has its top-left at (0, 0). For example,
        /// Position (100, 50) with bounds 40 by 20 gives a box from x 80 to 120 and y 40 to 60, so
        /// at Rotation 0 the point (110, 55) is inside.
        /// </summary>
        public bool InActualBounds(Point checkPosition, double displayZoom) {
            var global = UnRotate(checkPosition);
            var r = new Rect(PositionX + bounds.TopLeft.X - bounds.Width / 2, PositionY + bounds.TopLeft.Y - bounds.Height / 2, bounds.Width, bounds.Height);
            return r.Contains(global);
        }

        /// <summary>
        /// Rotates checkPosition about Position by -Rotation. SharpDX's RotationZ takes radians, so
        /// Rotation is used as radians, and the math runs in float.
        /// </summary>
        public Point UnRotate(Point checkPosition) {
            Vector2 cp = new Vector2((float)checkPosition.X, (float)checkPosition.Y);
            // Create a vector for the position
            Vector2 p = new Vector2((float)PositionX, (float)PositionY);

            // Subtract the two vectors to get the offset from the position
            Vector2 normalizedPosition = cp - p;
            Matrix rot = Matrix.RotationZ(-(float)Rotation);
            Vector2 r = (Vector2)Vector2.Transform(normalizedPosition, rot);
            Vector2 shapePoint = p + r;
            return new Point(shapePoint.X, shapePoint.Y);
        }

        /// <summary>
        /// Returns true if the area's top-left point is inside the shape, or if any of the four
        /// shape corners, rotated by +Rotation about Position, falls inside the area. The area is
        /// truncated to integers first, so an x of 10.7 is tested from 10.
        /// </summary>
        public bool InActualBounds(Rect checkBounds, double displayZoom) {
            Point global = new Point(checkBounds.X, checkBounds.Y);
            // Check the top-left position
            if(InActualBounds(global, displayZoom)) return true;

            // Create a Rectangle from the selected area bounds
            var selectedBounds = new SharpDX.Rectangle((int)checkBounds.X, (int)checkBounds.Y, (int)checkBounds.Width, (int)checkBounds.Height);

            // Create a list of corners
            Vector2[] corners = {
                        new Vector2((float)(PositionX +bounds.TopLeft.X - bounds.Width / 2), (float)(PositionY + bounds.TopLeft.Y - bounds.Height / 2)),
                        new Vector2((float)(PositionX + bounds.TopLeft.X + bounds.Width / 2), (float)(PositionY + bounds.TopLeft.Y - bounds.Height / 2)),
                        new Vector2((float)(PositionX + bounds.TopLeft.X - bounds.Width / 2), (float)(PositionY + bounds.TopLeft.Y + bounds.Height / 2)),
                        new Vector2((float)(PositionX + bounds.TopLeft.X + bounds.Width / 2), (float)(PositionY + bounds.TopLeft.Y + bounds.Height / 2))
            };

            // Create a rotation matrix
            Matrix rot = Matrix.RotationZ((float)Rotation);

            // Create a vector for the position
            Vector2 p = new Vector2((float)PositionX, (float)PositionY);

            // Now check if one of the corners of our shape falls within the selected area bounds
            for(int i = 0; i < 4; i++) {
                // Subtract the two vectors to get the offset from the position
                Vector2 normalizedPosition = corners[i] - p;
                Vector2 r = (Vector2)Vector2.Transform(normalizedPosition, rot);
                Vector2 shapePoint = p + r;

                // Check if the area bounds contain this point
                if(selectedBounds.Contains(shapePoint.X, shapePoint.Y)) {
                    // yes? we're done
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get the corners of the shape after rotation|scaling|translate
        /// </summary>
        /// <returns></returns>
        public Vector2[] GetWorldCorners() {
            var corners = new SharpDX.Vector2[] {
                new Vector2(-0.5f, -0.5f),
                new Vector2(0.5f, -0.5f),
                new Vector2(0.5f, 0.5f),
                new Vector2(-0.5f, 0.5f)
            };

            Matrix3x2 rot = Matrix3x2.Rotation((float)(-RotationZ));

            // 2. scale
            // 3. translate
            Vector2 translation = new Vector2((float)PositionX, (float)PositionY);
            // SharpDX multiplies row vectors, so scaling applies first, then rotation, then
            // translation. For example, ScaleX 4, ScaleY 2, RotationZ 0 and position (10, 5) give
            // the corners (8, 4), (12, 4), (12, 6) and (8, 6), with Y not negated.
            Matrix3x2 transform = Matrix3x2.Scaling(new Vector2((float)ScaleX, (float)ScaleY)) * rot * Matrix3x2.Translation(translation);
            for(int i = 0; i < 4; ++i) {
                corners[i] = Matrix3x2.TransformPoint(transform, corners[i]);
            }
            return corners;
        }
        private void CalculateWorldBounds() {
            // The corner order differs from GetWorldCorners, but only the minimum and maximum are
            // kept, so the order has no effect.
            var corners = new SharpDX.Vector3[] {
                new Vector3(-0.5f, -0.5f,0.0f),
                new Vector3(0.5f, -0.5f,0.0f),
                new Vector3(-0.5f, 0.5f,0.0f),
                new Vector3(0.5f, 0.5f,0.0f)
            };
            // First, create the SRT matrix
            Matrix rot = Matrix.RotationZ((float)(-RotationZ));

            // 2. scale
            // 3. translate
            Vector3 translation = new Vector3((float)PositionX, (float)PositionY, 0);
            // With ScaleX 4, ScaleY 2 and RotationZ π/2, the scaled corners (±2, ±1) rotate to
            // (±1, ±2), so the box becomes 2 wide and 4 high.
            Matrix transform = Matrix.Scaling(new Vector3((float)ScaleX, (float)ScaleY, 0)) * rot * Matrix.Translation(translation);


            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;

            // The final Rect negates Y, and the two-point Rect constructor orders its corners. So
            // position (10, 5) with scale 4 by 2 and no rotation yields X 8, Y -6, width 4 and
            // height 2.
            foreach(var wc in corners) {
                Vector2 corner = (Vector2)Vector2.Transform((Vector2)wc, transform);
                // store min and max
                if(corner.X < minX) minX = corner.X;
                if(corner.Y < minY) minY = corner.Y;
                if(corner.X > maxX) maxX = corner.X;
                if(corner.Y > maxY) maxY = corner.Y;
            }

            // axis aligned bounding box
            worldBounds = new Rect(new Point(minX, -minY), new Point(maxX, -maxY));

            dataChanged = true;
        }

        #region IShape members
        [NotMapped, XmlIgnore]
        public Rect Bounds => bounds;

        /// <summary>
        /// Backed by the selected field and separate from the IsSelected auto-property. Nothing
        /// here keeps the two in step.
        /// </summary>
        [NotMapped, XmlIgnore]
        public bool Selected {
            get => selected;
            set => selected = value;
        }
        [NotMapped, XmlIgnore]
        public double Rotation {
            get => RotationZ;
            set {
                // Assigning the current angle, compared exactly as a double, skips the recompute
                // and raises no BoundsChanged.
                if (RotationZ != value) {
                    RotationZ = value;
                    CalculateWorldBounds();
                    RaiseBoundsChanged();
                }
            }
        }

        [NotMapped, XmlIgnore]
        public Point Position {
            get => new Point(PositionX, PositionY);
            set {
                if (PositionX != value.X || PositionY != value.Y) {
                    PositionX = value.X;
                    PositionY = value.Y;
                    CalculateWorldBounds();
                    RaiseBoundsChanged();
                }
            }
        }
        #endregion
        #region ISelectable members
        public void RegenerateContent() { }

        #endregion
        #region IMovable members

        /// <summary>
        /// Writes the coordinates directly, not through Position, and then recomputes and raises
        /// BoundsChanged even when dx and dy are both 0.
        /// </summary>
        public void Move(double dx, double dy) {
            PositionX += dx;
            PositionY -= dy; // y-values are flipped for UI coords
            CalculateWorldBounds();
            RaiseBoundsChanged();
        }
        #endregion
        #region IRotate members

        /// <summary>
        /// Assigning Position may already recompute and raise BoundsChanged with the old angle.
        /// RotationZ is then changed directly, bypassing the Rotation setter, so a second recompute
        /// and event follow.
        /// </summary>
        public void Rotate(double deltaAngle, Point center) {
            Point r = Position.InvertY().Rotate(center, -deltaAngle).InvertY();
            Position = r;
            RotationZ += deltaAngle;
            CalculateWorldBounds();
            RaiseBoundsChanged();
        }
        /// <summary>
        /// Unlike the Rotation setter, this always recomputes and raises BoundsChanged, even when
        /// the angle is unchanged.
        /// </summary>
        public void SetRotation(double angle) {

            RotationZ = angle;
            CalculateWorldBounds();
            RaiseBoundsChanged();
        }
        #endregion
        #region IGroupable members
        public bool AllowRotate() {
            return true;
        }
        /// <summary>
        /// Each Notify method forwards change names to ScanLayoutInfoProperties when one is
        /// attached and does nothing when it is null.
        /// </summary>
        public void NotifyMove() {
            if(ScanLayoutInfoProperties != null) {
                ScanLayoutInfoProperties.RaisePropertyChanged(nameof(PositionX));
                ScanLayoutInfoProperties.RaisePropertyChanged(nameof(PositionY));
            }
        }

        public void NotifyScale() {
            if(ScanLayoutInfoProperties != null) {
                ScanLayoutInfoProperties.RaisePropertyChanged(nameof(PositionX));
                ScanLayoutInfoProperties.RaisePropertyChanged(nameof(PositionY));
                // Width and Height are plain strings because this class has no members by those
                // names, so the compiler cannot check them.
                ScanLayoutInfoProperties.RaisePropertyChanged("Width");
                ScanLayoutInfoProperties.RaisePropertyChanged("Height");
            }
        }
        public void NotifyRotate() {
            if(ScanLayoutInfoProperties != null) {
                ScanLayoutInfoProperties.RaisePropertyChanged(nameof(Rotation));
                ScanLayoutInfoProperties.RaisePropertyChanged(nameof(PositionX));
                ScanLayoutInfoProperties.RaisePropertyChanged(nameof(PositionY));
            }
        }
        /// <summary>
        /// Uses a case-sensitive comparison, so only exactly IMAGE allows scaling, and a null
        /// SourceType gives false.
        /// </summary>
        public bool AllowScale() {
            return SourceType == "IMAGE";
        }
        #endregion
        /// <summary>
        /// Builds the box around the points and returns Rect.GetCenter of it. For example, (0, 0),
        /// (4, 2) and (2, 6) give the box from (0, 0) to (4, 6). An empty array makes Min throw
        /// InvalidOperationException.
        /// </summary>
        public Point GetCenter(Point[] points) {
            double left = (from Point p in points select p.X).Min(),
                   right = (from Point p in points select p.X).Max(),
                   top = (from Point p in points select p.Y).Min(),
                   bottom = (from Point p in points select p.Y).Max();
            return new Rect(left, top, right - left, bottom - top).GetCenter();
        }

        /// <summary>
        /// Takes half the scale with Y negated and rotates it by +Rotation. For example, ScaleX 4
        /// and ScaleY 2 at Rotation 0 give (2, -1).
        /// </summary>
        private Vector2 GetOriginOffset() {
            var relCenter = new Vector2((float)(ScaleX/2),
                            (float)(-ScaleY/2));
            Matrix rot = Matrix.RotationZ((float)Rotation);
            return Vector2.TransformCoordinate(relCenter, rot);
        }
        [NotMapped, XmlIgnore]
        public IScanLayoutInfoProperties ScanLayoutInfoProperties { get; set; }

    }
}
