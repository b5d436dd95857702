/*
 * Pooled per-entity draw settings: lighting, shadow casting and the default material are on, while
 * vertex colours and texturing are off until set.
 */
using Milabex.Graphics;
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    [ComponentPool(InitialSize = 5, IsResizable = true, ResizeSize = 20, IsSupportMultiThread = false)]
    public class MeshRendererComponent : ComponentPoolable
    {
        public bool VertexColorEnabled { get; set; }
        public bool TextureEnabled { get; set; }
        public bool LightingEnabled { get; set; } = true;
        public Material Material { get; set; } = Material.Default;
        public bool CastShadows { get; set; } = true;
    }
}
