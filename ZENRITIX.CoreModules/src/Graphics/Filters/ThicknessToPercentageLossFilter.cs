/*
 * Runs a shader effect as a full-screen quad that reads two inputs at once: the measurement render
 * target passed to Process and the inherited ThicknessTexture, both with point, clamped sampling.
 * RequiresThickness reports true to mark that second input. A default material thickness and an
 * invert flag are handed to the effect. Together with the enabled flag, they round-trip through an
 * XML fragment that SerializeParameters writes and DeserializeParameters reads. LoadContent must
 * run before Process, because the effect is only loaded there.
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
    public class ThicknessToPercentageLossFilter : Filter
    {
        private bool invert;
        /// <summary>
        /// Starts at 10.0 and keeps that value until the setter or DeserializeParameters replaces
        /// it.
        /// </summary>
        private double defaultMaterialThickness = 10.0;

        Effect thicknessToPercentageLossEffect;

        public ThicknessToPercentageLossFilter()
        {
        
        }

        /// <summary>
        /// Returns true unconditionally, signalling that Process depends on ThicknessTexture having
        /// been supplied.
        /// </summary>
        public override bool RequiresThickness
        {
            get { return true; }
        }

        public override void LoadContent(ContentManager contentManager)
        {
            this.thicknessToPercentageLossEffect = contentManager.Load<Effect>(@"Effects\thicknesstopercentagelossfilter");
        }

        public override Filter New()
        {
            return new ThicknessToPercentageLossFilter();
        }

        protected override string SerializeParameters()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("<parameters>");
            // Written with the invariant culture so that the invariant Double.Parse in
            // DeserializeParameters reads it back unchanged; for example, 12.5 stays 12.5.
            sb.AppendFormat(CultureInfo.InvariantCulture, "<defaultmaterialthickness>{0}</defaultmaterialthickness>", this.defaultMaterialThickness);
            sb.AppendFormat("<invert>{0}</invert>", this.invert);
            sb.AppendFormat("<enabled>{0}</enabled>", this.Enabled);
            sb.AppendFormat("</parameters>");
            return sb.ToString();
        }

        protected override void DeserializeParameters(XElement parametersElement)
        {
            // The thickness and invert elements are each required exactly once. Only enabled falls
            // back to true when it is missing.
            this.defaultMaterialThickness = Double.Parse(parametersElement.Descendants("defaultmaterialthickness").SingleOrDefault().Value, CultureInfo.InvariantCulture);
            this.invert = Boolean.Parse(parametersElement.Descendants("invert").SingleOrDefault().Value);
            var enabled = parametersElement.Descendants("enabled").SingleOrDefault();
            // Temporary hack to support older databases
            this.Enabled = (enabled != null) ? Boolean.Parse(enabled.Value) : true;
        }

        public override string Name
        {
            get { return "Thickness - Percentage Loss"; }
        }

        /// <summary>
        /// Minimum 1 and Maximum 100 are metadata only; nothing here clamps the stored value.
        /// </summary>
        [FilterParameter(Name = "Default Material Thickness", Minimum = 1, Maximum = 100)]
        public double DefaultMaterialThickness
        {
            get { return defaultMaterialThickness; }
            set { defaultMaterialThickness = value; }
        }

        [FilterParameter(Name = "Invert")]
        public bool Invert
        {
            get { return invert; }
            set { invert = value; }
        }

        public override void Process(RenderTarget2D renderTarget)
        {
            this.GraphicsDevice.SetBlendState(this.GraphicsDevice.BlendStates.Default);
            this.GraphicsDevice.SetDepthStencilState(this.GraphicsDevice.DepthStencilStates.Default);
            this.GraphicsDevice.SetRasterizerState(this.GraphicsDevice.RasterizerStates.CullNone);

            this.thicknessToPercentageLossEffect.Parameters["MeasurementTexture"].SetResource(renderTarget);
            // Point sampling with clamping reads each texel unfiltered, so measurement and
            // thickness values are not averaged with their neighbours.
            this.thicknessToPercentageLossEffect.Parameters["MeasurementTextureSampler"].SetResource(this.GraphicsDevice.SamplerStates.PointClamp);

            this.thicknessToPercentageLossEffect.Parameters["ThicknessTexture"].SetResource(this.ThicknessTexture);
            this.thicknessToPercentageLossEffect.Parameters["ThicknessTextureSampler"].SetResource(this.GraphicsDevice.SamplerStates.PointClamp);

            var defaultMaterialThickness = (float)this.defaultMaterialThickness;
            this.thicknessToPercentageLossEffect.Parameters["DefaultMaterialThickness"].SetValue(defaultMaterialThickness);
            // The boolean is passed as is, whereas SmoothFilter converts its invert flag to 1 or
            // 0.
            this.thicknessToPercentageLossEffect.Parameters["Invert"].SetValue(this.Invert);

            this.thicknessToPercentageLossEffect.Techniques[0].Passes[0].Apply();
            this.GraphicsDevice.Quad.Draw();
        }
    }
}
