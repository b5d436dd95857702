/*
 * Exposes a thickness texture with a private setter. Reading IsDataStage or calling Render throws
 * NotSupportedException, so a LayoutRenderManager holding this stage throws whatever renderData
 * is.
 */
using ZENRITIX.Data.EF;
using SharpDX;
using SharpDX.Toolkit.Graphics;
using Milabex.Core;
using Milabex.Graphics.Direct2D;
using System;

namespace ZENRITIX.CoreModules.Graphics.Rendering {
    public class ThicknessRenderStage : ILayoutRenderStage {

        public Texture2DBase ThicknessTexture { get; private set; }

        public bool IsDataStage {
            get {
                throw new NotSupportedException();
            }
        }

        public void Render(LayoutRenderContext context) {
            throw new NotSupportedException();
        }
    }
}
