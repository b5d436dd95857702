/*
 * Defines a GPU filter shown as Enhance Discontinuity that runs the growfilter effect over a
 * render target with a radius and a direction flag. LoadContent must be called before Process,
 * which uses the effect it loads. The growth factor and invert are saved as XML with Enabled; on
 * load both must be present.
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
    public class GrowDefectFilter : Filter
    {
        #region Constructor
        public GrowDefectFilter()
        {
        }
        #endregion

        #region Internal state
        private double growthFactor = 0d;
        private bool invert = false;
        #endregion

        #region Render state        
        Effect growEffect;
        #endregion

        #region Filter implementation
        public override void LoadContent(ContentManager contentManager)
        {
            growEffect = contentManager.Load<Effect>(@"Effects\growfilter");
        }

        public override Filter New()
        {
            return new GrowDefectFilter();
        }

        protected override string SerializeParameters()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<parameters>");
            // Invariant culture writes 2.5 as 2.5 on every locale, matching the invariant parse in
            // DeserializeParameters.
            sb.AppendFormat(CultureInfo.InvariantCulture, "<growthfactor>{0}</growthfactor>", growthFactor);
            sb.AppendFormat("<invert>{0}</invert>", invert);
            sb.AppendFormat("<enabled>{0}</enabled>", Enabled);
            sb.AppendFormat("</parameters>");
            return sb.ToString();
        }

        protected override void DeserializeParameters(System.Xml.Linq.XElement parametersElement)
        {
            growthFactor = double.Parse(parametersElement.Descendants("growthfactor").SingleOrDefault().Value, CultureInfo.InvariantCulture);
            invert = bool.Parse(parametersElement.Descendants("invert").SingleOrDefault().Value);
            XElement enabled = parametersElement.Descendants("enabled").SingleOrDefault();
            // A missing enabled element leaves the filter enabled.
            Enabled = enabled != null ? bool.Parse(enabled.Value) : true;
        }

        public override string Name
        {
            get
            {
                return "Enhance Discontinuity";
            }
        }

        [FilterParameter(Name = "Growth factor", Minimum = 0, Maximum = 4, Unit = "")]
        public double GrowthFactor
        {
            get
            {
                return growthFactor;
            }

            set
            {
                growthFactor = value;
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
            // Default blend and depth state and no culling are set on each call so that state left
            // by earlier rendering does not change this pass.
            GraphicsDevice.SetBlendState(GraphicsDevice.BlendStates.Default);
            GraphicsDevice.SetDepthStencilState(GraphicsDevice.DepthStencilStates.Default);
            GraphicsDevice.SetRasterizerState(GraphicsDevice.RasterizerStates.CullNone);

            growEffect.Parameters["Texture"].SetResource(renderTarget);
            growEffect.Parameters["TextureSampler"].SetResource(GraphicsDevice.SamplerStates.PointClamp);
            // Passes the Width and Height from the Filter base as a Vector2; a 1024 by 768 filter
            // sends (1024, 768).
            growEffect.Parameters["InputSize"].SetValue(new SharpDX.Vector2(Width, Height));
            // The growth factor goes in as the radius without scaling and is narrowed to float;
            // the editor range is 0 to 4.
            growEffect.Parameters["Radius"].SetValue((float)growthFactor);
            // Sent as integer 1 when inverted and 0 otherwise, unlike ThresholdFilter, which sends
            // its flag as a float.
            growEffect.Parameters["Direction"].SetValue(invert ? 1 : 0);

            // Only the first pass of the first technique is applied, and a quad is then drawn with
            // it.
            growEffect.Techniques[0].Passes[0].Apply();
            GraphicsDevice.Quad.Draw();
        }
        #endregion
    }
}
