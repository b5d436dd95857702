/*
 * Exposes the fill and stroke styling of any shape to the property grid. Colours are converted
 * between WPF and SharpDX formats at this boundary. When a LayoutManager is present, changes go
 * through its ActionManager as SetPropertyAction; otherwise they are written onto the shape
 * directly. Each setter then raises its own change notification.
 */
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.Model;
using ZENRITIX.Data.PropertyDescriptors;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.PropertyGrid;
using System.Windows.Media;

namespace ZENRITIX.CoreModules.Services.Properties {
    public class ShapeProperties : BaseProperties {
        /// <summary>
        /// The wrapped shape, which is also handed to BaseProperties.
        /// </summary>
        protected IShape Shape;
        public LayoutManager LayoutManager { get; private set; }
        /// <summary>
        /// The layoutManager may be null. The colour, width and rendering-mode setters fall back to
        /// writing onto the shape in that case.
        /// </summary>
        public ShapeProperties(IShape shape, LayoutManager layoutManager) : base(shape) {
            this.Shape = shape;
            this.LayoutManager = layoutManager;
        }

        [TranslatableCategoryAttribute("ZENRITIX.CoreModules::Category_Display")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Fill_Shape")]
        [TranslatableDescription("ZENRITIX.CoreModules::Fill_Shape_description")]
        public bool FillShape {
            get {
                // A shape counts as filled whenever it has any fill colour, since null means no
                // fill.
                return Shape.FillColor.HasValue;
            }
            set {
                // Turning fill on keeps an existing colour and uses white only when none is set.
                // Turning it off clears the colour.
                if (value) {
                    if (!Shape.FillColor.HasValue) {
                        Shape.FillColor = SharpDX.Color.White;
                    }
                }
                else {
                    Shape.FillColor = null;
                }

                // This setter changes the shape directly, without an action, and asks the layout
                // to redraw right away.
                LayoutManager.ForceDraw();
            }
        }

        [TranslatableCategoryAttribute("ZENRITIX.CoreModules::Category_Display")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Fill_Colour")]
        [TranslatableDescription("ZENRITIX.CoreModules::Fill_Colour_description")]
        public Color FillColor {
            get {
                if (Shape.FillColor.HasValue) {
                    return Shape.FillColor.Value.ToWpfColor();
                }
                // An unfilled shape shows white in the grid even though it has no fill.
                return Colors.White;
            }
            set {
                if (LayoutManager != null) {
                    // The property name and converted value are handed to SetPropertyAction, which
                    // runs through the ActionManager instead of changing the shape here.
                    LayoutManager.ActionManager.Execute(new SetPropertyAction(this, "FillColor", value.ToSharpDXColor4(), LayoutManager));
                }
                else {
                    Shape.FillColor = (SharpDX.Color)value.ToSharpDXColor4();
                }
                // Raised on both paths so the grid rereads the value.
                RaisePropertyChanged(() => FillColor);
            }
        }

        [TranslatableCategoryAttribute("ZENRITIX.CoreModules::Category_Display")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Stroke_Colour")]
        [TranslatableDescription("ZENRITIX.CoreModules::Stroke_Colour_description")]
        public Color StrokeColor {
            get {
                if (Shape.StrokeColor.HasValue) {
                    return Shape.StrokeColor.Value.ToWpfColor();
                }
                // A shape without a stroke colour also shows white.
                return Colors.White;
            }
            set {
                // Alpha is forced to 255, so strokes are always opaque. For example, ARGB
                // (128,10,20,30) becomes (255,10,20,30). Fill colour keeps its alpha.
                value = Color.FromArgb(255, value.R, value.G, value.B);
                if (LayoutManager != null) {
                    LayoutManager.ActionManager.Execute(new SetPropertyAction(this, "StrokeColor", value.ToSharpDXColor4(), LayoutManager));
                }
                else {
                    Shape.StrokeColor = (SharpDX.Color)value.ToSharpDXColor4();
                }
                RaisePropertyChanged(() => StrokeColor);
            }
        }

        [TranslatableCategoryAttribute("ZENRITIX.CoreModules::Category_Display")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Stroke_Width")]
        [TranslatableDescription("ZENRITIX.CoreModules::Stroke_Width_description")]
        public double StrokeWidth {
            get {
                return Shape.StrokeWidth;
            }
            set {
                // Negative widths are clamped to 0. For example, -2 is stored as 0.
                if (value < 0) {
                    value = 0;
                }
                if (LayoutManager != null) {
                    LayoutManager.ActionManager.Execute(new SetPropertyAction(this, "StrokeWidth", value, LayoutManager));
                }
                else {
                    Shape.StrokeWidth = value;
                }
                RaisePropertyChanged(() => StrokeWidth);
            }
        }

        [TranslatableCategoryAttribute("ZENRITIX.CoreModules::Category_Display")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Stroke_Rendering_Mode")]
        [TranslatableDescription("ZENRITIX.CoreModules::Stroke_Rendering_Mode_description")]
        public StrokeRenderingMode StrokeRenderingMode {
            get {
                return Shape.StrokeRenderingMode;
            }
            set {
                if (LayoutManager != null) {
                    // The enum value is passed unchanged, since no conversion is needed.
                    LayoutManager.ActionManager.Execute(new SetPropertyAction(this, "StrokeRenderingMode", value, LayoutManager));
                }
                else {
                    Shape.StrokeRenderingMode = value;
                }
                RaisePropertyChanged(() => StrokeRenderingMode);
            }
        }

    }
}
