/*
 * Exposes a marker pin on a layout to scripts and lets them move it. Position is read from the pin
 * through InvertY, and a new value passes through InvertY before it reaches the pin. The setter
 * updates the pin, its marker record and the database, then redraws the layout.
 */
using ZENRITIX.Core.Scripting;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data.EF;
using Milabex.Core;
using System.Windows;

namespace ZENRITIX.CoreModules.Scripting.Facades
{
    public class MarkerScriptFacade : LayoutItemScriptFacade, IMarkerScriptFacade
    {
        public PinShape PinShape { get; private set; }
        /// <summary>
        /// Read through the pin, so it always reflects the pin's current marker.
        /// </summary>
        public Marker Marker
        {
            get
            {
                return this.PinShape.Marker;
            }

        }
        public MarkerScriptFacade(PinShape pinShape, LayoutManager layoutManager) : base(layoutManager)
        {
            this.PinShape = pinShape;
        }

        public Point Position
        {
            get
            {
                return this.PinShape.Position.ToPoint().InvertY();
            }
            set
            {
                using (var controller = new Data.Controllers.ShapeController())
                {
                    // The same InvertY the getter applies is applied here before the value is
                    // copied to the pin's position and the marker's X and Y.
                    value = value.InvertY();
                    this.PinShape.Position = new SharpDX.Vector2((float)value.X, (float)value.Y);
                    this.PinShape.Marker.X = value.X;
                    this.PinShape.Marker.Y = value.Y;
                    // The marker entity is saved after both the pin and the entity carry the new
                    // position.
                    controller.UpdateMarker(this.PinShape.Marker);
                    this.LayoutManager.Renderer.DisplayZoom += 0.000000010f;
                    this.LayoutManager.ForceDraw();
                }
            }
        }

        
    }
}
