/*
 * Pooled component holding the mesh an entity shows; Mesh stays null until it is assigned.
 */
using ZENRITIX.Framework.Graphics.Interface;

namespace ZENRITIX.Framework.Graphics
{
    [ComponentPool(InitialSize = 5, IsResizable = true, ResizeSize = 20, IsSupportMultiThread = false)]
    public class MeshHostComponent : ComponentPoolable
    {
        public Mesh Mesh { get; set; }
    }
}
