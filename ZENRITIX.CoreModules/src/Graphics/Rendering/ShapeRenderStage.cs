/*
 * A stage that reports itself as non-data, so LayoutRenderManager runs it on every Render, where
 * it throws NotSupportedException.
 */
using ZENRITIX.CoreModules.Graphics.Shapes;
using ZENRITIX.Data.EF;
using Milabex.Graphics.Direct2D;
using System;

namespace ZENRITIX.CoreModules.Graphics.Rendering {
    public class ShapeRenderStage : ILayoutRenderStage {
        public bool IsDataStage {
            get { return false; }
        }

        public void Render(LayoutRenderContext context) {
            throw new NotSupportedException();
        }
    }
}
