/*
 * Shows the text colour of a text area in the property grid. The colour is stored in the shape's
 * FillColor. A null value means no colour is set, and the getter returns it as an empty nullable.
 * Changes always go through the layout's ActionManager.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.EF;
using SharpDX;
using Milabex.Core;
using Milabex.WPF.Core.UndoRedo;
using Milabex.WPF.Localization;
using Milabex.WPF.PropertyGrid;
using System.ComponentModel;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace ZENRITIX.CoreModules.Services.Properties
{
    public class TextShapeProperties : BaseProperties
    {
        private TextAreaShape textShape;
        /// <summary>
        /// Used without a null check, so it must be non-null for TextColor to be set. Unlike
        /// ShapeProperties, there is no direct-write fallback.
        /// </summary>
        private LayoutManager layoutManager;

        public TextShapeProperties(TextAreaShape textShape, LayoutManager layoutManager) : base(textShape)
        {
            this.textShape = textShape;
            this.layoutManager = layoutManager;
        }

        [Category("Display")]
        [DisplayName("Text Color")]
        [Description("The color used to render the text. If no color is specified the default color will selected based on the current background color.")]
        [TranslatableCategoryAttribute("ZENRITIX.CoreModules::Category_Display")]
        [TranslatableDisplayName("ZENRITIX.CoreModules::Text_Colour")]
        [TranslatableDescription("ZENRITIX.CoreModules::Text_Colour_description")]
        [Editor(typeof(ColorPickerTypeEditor), typeof(ColorPickerTypeEditor))]
        public Color? TextColor
        {
            get
            {
                // The text colour lives in the shape's fill colour. No fill means no explicit
                // colour.
                if (textShape.FillColor.HasValue)
                {
                    return textShape.FillColor.Value.ToWpfColor();
                }
                return null;
            }
            set
            {
                if (value.HasValue)
                {
                    // The SharpDX value is passed under the name "FillColor", since that is where
                    // the shape keeps the text colour.
                    layoutManager.ActionManager.Execute(new SetPropertyAction(this, "FillColor", value.Value.ToSharpDXColor4(), layoutManager));
                }
                else
                {
                    // A null value is passed through the same action to clear the colour.
                    layoutManager.ActionManager.Execute(new SetPropertyAction(this, "FillColor", null, layoutManager));
                }

                // Raised after either branch so the grid shows the new state.
                RaisePropertyChanged(() => TextColor);
            }
        }
    }
}
