/*
 * Keeps an ordered list of render stages. On Render it builds a target, then runs every stage in
 * the order the stages were added, skipping stages that report IsDataStage when renderData is
 * false.
 */
using ZENRITIX.Core;
using ZENRITIX.CoreModules.Graphics.Filters;
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data;
using ZENRITIX.Data.EF;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Toolkit.Graphics;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using System.Collections.Generic;
using System.Windows;
using Point = System.Windows.Point;

namespace ZENRITIX.CoreModules.Graphics.Rendering {
    public class LayoutRenderManager {

        private double displayZoom;
        private Point displayCenter;
        
        private object renderLock = new object();

        /// <summary>
        /// Stages run in insertion order. Adding the same stage twice makes it render twice per
        /// call.
        /// </summary>
        private List<ILayoutRenderStage> renderPipeline = new List<ILayoutRenderStage>();

        public LayoutRenderManager(GraphicsDevice graphicsDevice) {
            BuildRenderPipeline();
        }

        private void BuildRenderPipeline() {

        }

        public void AddRenderStage(ILayoutRenderStage renderStage) {
            renderPipeline.Add(renderStage);
        }

        public Texture2DBase Render(LayoutRenderContext context, bool renderData) {
            
            var renderTarget = BuildRenderTarget(context);

            // render
            foreach (var renderStage in renderPipeline) {
                // With renderData false, a stage whose IsDataStage is true is skipped. With
                // renderData true, IsDataStage is not read at all, because the || short-circuits.
                if (renderData || !renderStage.IsDataStage) {
                    renderStage.Render(context);
                }
            }

            // Returns the value from BuildRenderTarget, not anything the stages produced.
            return renderTarget;
        }

        private Texture2DBase BuildRenderTarget(LayoutRenderContext context) {
            return null;
        }

        public double DisplayZoom {
            get {
                return displayZoom;
            }
        }

        public Point DisplayCenter {
            get {
                return displayCenter;
            }
            
        }

        public Rect GetDXFBounds() {
            return Rect.Empty;
        }
    }
}
