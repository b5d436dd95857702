/*
 * Runs a loaded shader effect over an input render target as a full-screen quad, passing it a
 * threshold, a 0/1 direction flag and the width of one texel. LoadContent has to run before
 * Process, because the effect field stays null until then. The threshold, invert flag and enabled
 * flag round-trip through a small XML fragment: SerializeParameters writes it and
 * DeserializeParameters reads it back.
 */
using ZENRITIX.Core.Graphics.Filters;
using SharpDX;
using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;
using System;
using System.Data.Entity;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace ZENRITIX.CoreModules.Graphics.Filters
{
    public class SmoothFilter : Filter
    {
        private double threshold;
        private bool invert;

        Effect smoothEffect;

        public SmoothFilter()
        {
        
        }

        public override void LoadContent(ContentManager contentManager)
        {
            this.smoothEffect = contentManager.Load<Effect>(@"Effects\smoothfilter");
        }

        public override Filter New()
        {
            return new SmoothFilter();
        }

        protected override string SerializeParameters()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("<parameters>");
            // The invariant culture keeps the decimal point as '.', matching the invariant
            // Double.Parse in DeserializeParameters, so 2.5 is written as 2.5 and never as 2,5.
            sb.AppendFormat(CultureInfo.InvariantCulture, "<threshold>{0}</threshold>", this.threshold);
            sb.AppendFormat("<invert>{0}</invert>", this.invert);
            sb.AppendFormat("<enabled>{0}</enabled>", this.Enabled);
            sb.AppendFormat("</parameters>");
            return sb.ToString();
        }

        protected override void DeserializeParameters(XElement parametersElement)
        {
            // Threshold and invert must each appear exactly once, because SingleOrDefault throws
            // when an element repeats. Unlike enabled, they have no fallback when they are absent.
            this.threshold = Double.Parse(parametersElement.Descendants("threshold").SingleOrDefault().Value, CultureInfo.InvariantCulture);
            this.invert = Boolean.Parse(parametersElement.Descendants("invert").SingleOrDefault().Value);
            var enabled = parametersElement.Descendants("enabled").SingleOrDefault();
            // Temporary hack to support older databases
            this.Enabled = (enabled != null) ? Boolean.Parse(enabled.Value) : true;
        }

        public override string Name
        {
            get { return "Smooth"; }
        }

        /// <summary>
        /// The 0 to 100 range is attribute metadata only; the setter stores any value unchanged.
        /// </summary>
        [FilterParameter(Name = "Threshold", Minimum = 0, Maximum = 100, Unit = "")]
        public double Threshold
        {
            get { return threshold; }
            set { threshold = value; }
        }

        [FilterParameter(Name = "Invert")]
        public bool Invert
        {
            get { return invert; }
            set { invert = value; }
        }

        public override void Process(RenderTarget2D renderTarget)
        {
            // Blend, depth and culling are reset so that state left by an earlier draw does not
            // carry over, and CullNone lets the quad draw whatever its winding.
            this.GraphicsDevice.SetBlendState(this.GraphicsDevice.BlendStates.Default);
            this.GraphicsDevice.SetDepthStencilState(this.GraphicsDevice.DepthStencilStates.Default);
            this.GraphicsDevice.SetRasterizerState(this.GraphicsDevice.RasterizerStates.CullNone);

            this.smoothEffect.Parameters["Texture"].SetResource(renderTarget);
            this.smoothEffect.Parameters["TextureSampler"].SetResource(this.GraphicsDevice.SamplerStates.PointClamp);
            this.smoothEffect.Parameters["Threshold"].SetValue((float)(this.threshold));
            this.smoothEffect.Parameters["Direction"].SetValue(this.invert ? 1 : 0);

            // This is derived from the width only. A 512-pixel-wide target gives 1/512, about
            // 0.00195, which is one pixel step in texture coordinates.
            var texelSize = 1.0f / (renderTarget.Width);
            this.smoothEffect.Parameters["TexelSize"].SetValue(texelSize);

            smoothEffect.Techniques[0].Passes[0].Apply();
            this.GraphicsDevice.Quad.Draw();
        }
    }
}
