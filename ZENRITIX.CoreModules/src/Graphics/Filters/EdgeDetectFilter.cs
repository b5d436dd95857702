/*
 * Defines a GPU filter that runs the edgedetectfilter effect over a render target with one
 * threshold value. LoadContent must run before Process, which uses the effect it loads. The editor
 * sees the threshold as GrowthFactor, from 0 to 4, and it is saved as XML together with the
 * Enabled flag.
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
    public class EdgeDetectFilter : Filter
    {
        #region Constructor
        public EdgeDetectFilter()
        {
        }
        #endregion

        #region Internal state
        private double threshold = 0d;
        #endregion

        #region Render state        
        Effect edgeDetectEffect;
        #endregion

        #region Filter implementation
        public override void LoadContent(ContentManager contentManager)
        {
            edgeDetectEffect = contentManager.Load<Effect>(@"Effects\edgedetectfilter");
        }

        public override Filter New()
        {
            return new EdgeDetectFilter();
        }

        protected override string SerializeParameters()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<parameters>");
            // Invariant culture keeps the decimal point a dot, so 0.5 is written as 0.5 on every
            // locale and matches the invariant parse on load.
            sb.AppendFormat(CultureInfo.InvariantCulture, "<threshold>{0}</threshold>", threshold);
            // Written as True or False, which bool.Parse reads back regardless of case.
            sb.AppendFormat("<enabled>{0}</enabled>", Enabled);
            sb.AppendFormat("</parameters>");
            return sb.ToString();
        }

        protected override void DeserializeParameters(System.Xml.Linq.XElement parametersElement)
        {
            // The threshold element must be present; when the enabled element is absent, the
            // filter loads as enabled.
            threshold = double.Parse(parametersElement.Descendants("threshold").SingleOrDefault().Value, CultureInfo.InvariantCulture);            
            XElement enabled = parametersElement.Descendants("enabled").SingleOrDefault();
            Enabled = enabled != null ? bool.Parse(enabled.Value) : true;
        }

        public override string Name
        {
            get
            {
                return "Edge Detect";
            }
        }

        [FilterParameter(Name = "Threshold", Minimum = 0, Maximum = 4)]
        public double GrowthFactor
        {
            get
            {
                return threshold;
            }

            set
            {
                threshold = value;
            }
        }

        public override void Process(RenderTarget2D renderTarget)
        {
            // Default blend and depth state and no culling are set before each draw so that state
            // left by earlier rendering does not change this pass.
            GraphicsDevice.SetBlendState(GraphicsDevice.BlendStates.Default);
            GraphicsDevice.SetDepthStencilState(GraphicsDevice.DepthStencilStates.Default);
            GraphicsDevice.SetRasterizerState(GraphicsDevice.RasterizerStates.CullNone);

            edgeDetectEffect.Parameters["Texture"].SetResource(renderTarget);
            edgeDetectEffect.Parameters["TextureSampler"].SetResource(GraphicsDevice.SamplerStates.PointClamp);
            // The same threshold fills all four components; for example, 1.5 becomes (1.5, 1.5,
            // 1.5, 1.5).
            edgeDetectEffect.Parameters["thresh"].SetValue(new Vector4((float)threshold, (float)threshold, (float)threshold, (float)threshold));

            edgeDetectEffect.Techniques[0].Passes[0].Apply();
            GraphicsDevice.Quad.Draw();
        }
        #endregion
    }
}
