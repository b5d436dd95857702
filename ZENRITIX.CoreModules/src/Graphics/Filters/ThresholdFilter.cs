/*
 * Defines a GPU filter that runs the thresholdfilter effect over a render target with a cutoff and
 * an invert flag. LoadContent must run before Process, which uses the effect it loads. The cutoff
 * is kept on a 0 to 100 scale and saved as XML with invert and Enabled. On load, cutoff and invert
 * must be present, while enabled defaults to true.
 */
using ZENRITIX.Core.Graphics.Filters;
using System.Linq;
using System.Text;
using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;
using SharpDX.Toolkit;
using SharpDX;
using System.Xml.Linq;
using System.Globalization;
using NLog;

namespace ZENRITIX.CoreModules.Graphics.Filters
{
    public class ThresholdFilter : Filter
    {
        #region Constructor
        public ThresholdFilter()
        {
        }
        #endregion

        #region Internal state
        /// <summary>
        /// Starts at 100, which Process turns into a threshold of 1.0.
        /// </summary>
        private double cutoff = 100d;
        private bool invert = false;
        #endregion

        #region Render state        
        Effect thresholdEffect;
        #endregion

        #region Filter implementation
        public override void LoadContent(ContentManager contentManager)
        {
            thresholdEffect = contentManager.Load<Effect>(@"Effects\thresholdfilter");
        }

        public override Filter New()
        {
            return new ThresholdFilter();
        }

        protected override string SerializeParameters()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<parameters>");
            // Invariant culture writes 12.5 as 12.5 on every locale, matching the invariant parse
            // used on load.
            sb.AppendFormat(CultureInfo.InvariantCulture, "<cutoff>{0}</cutoff>", cutoff);
            sb.AppendFormat("<invert>{0}</invert>", invert);
            sb.AppendFormat("<enabled>{0}</enabled>", Enabled);
            sb.AppendFormat("</parameters>");
            return sb.ToString();
        }

        protected override void DeserializeParameters(System.Xml.Linq.XElement parametersElement)
        {
            cutoff = double.Parse(parametersElement.Descendants("cutoff").SingleOrDefault().Value, CultureInfo.InvariantCulture);
            invert = bool.Parse(parametersElement.Descendants("invert").SingleOrDefault().Value);
            XElement enabled = parametersElement.Descendants("enabled").SingleOrDefault();
            Enabled = enabled != null ? bool.Parse(enabled.Value) : true;
        }

        public override string Name
        {
            get
            {
                return "Threshold";
            }
        }

        [FilterParameter(Name = "Cutoff", Minimum = 0, Maximum = 100, Unit = "*")]
        public double Cutoff
        {
            get
            {
                return cutoff;
            }

            set
            {
                cutoff = value;
            }
        }

        [FilterParameter(Name = "Invert")]
        public bool Invert
        {
            get
            {
                return invert;
            }

            set
            {
                invert = value;
            }
        }

        public override void Process(RenderTarget2D renderTarget)
        {
            // Default blend and depth state and no culling are set before each draw so that state
            // left by earlier rendering does not change this pass.
            GraphicsDevice.SetBlendState(GraphicsDevice.BlendStates.Default);
            GraphicsDevice.SetDepthStencilState(GraphicsDevice.DepthStencilStates.Default);
            GraphicsDevice.SetRasterizerState(GraphicsDevice.RasterizerStates.CullNone);

            thresholdEffect.Parameters["Texture"].SetResource(renderTarget);
            thresholdEffect.Parameters["TextureSampler"].SetResource(GraphicsDevice.SamplerStates.PointClamp);
            // Maps the 0 to 100 editor value onto 0 to 1 for the effect; for example, a cutoff of
            // 75 becomes 0.75.
            float fCutoff = (float)cutoff / 100.0f;
            thresholdEffect.Parameters["Threshold"].SetValue(fCutoff);
            // The flag is passed as a float, not a bool: 1.0 when inverted, 0.0 otherwise.
            float fInvert = invert ? 1.0f : 0.0f;
            thresholdEffect.Parameters["Invert"].SetValue(fInvert);
            thresholdEffect.Techniques[0].Passes[0].Apply();
            GraphicsDevice.Quad.Draw();
        }
        #endregion
    }
}
