using SharpDX;
using System;
using System.ComponentModel;

namespace Milabex.Graphics
{
    [Serializable]
    public class Material
    {
        /// <summary>
        /// Gets or sets the diffuse color.
        /// </summary>
        public Color DiffuseColor { get; set; } = Color.LightGray;

        [Browsable(false)]
        internal string DiffuseMapPath;

        [Browsable(false)]
        internal string NormalMapPath;

        /// <summary>
        /// Gets the default material.
        /// </summary>
        /// <value>The default.</value>
        public static Material Default { get; } = new Material();
    }
}
