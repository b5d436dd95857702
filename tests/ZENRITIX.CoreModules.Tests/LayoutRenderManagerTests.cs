using System.Collections.Generic;
using ZENRITIX.CoreModules.Graphics.Rendering;
using Xunit;

namespace ZENRITIX.CoreModules.Tests
{
    public class LayoutRenderManagerTests
    {
        private class Stage : ILayoutRenderStage
        {
            public List<string> Rendered;
            public string Name;
            public bool IsDataStage { get; set; }
            public void Render(LayoutRenderContext context) { Rendered.Add(Name); }
        }

        [Fact]
        public void Render_WithoutData_SkipsTheDataStages()
        {
            var rendered = new List<string>();
            var manager = new LayoutRenderManager(null);
            manager.AddRenderStage(new Stage { Rendered = rendered, Name = "grid" });
            manager.AddRenderStage(new Stage { Rendered = rendered, Name = "modifications", IsDataStage = true });

            manager.Render(new LayoutRenderContext(), false);
            manager.Render(new LayoutRenderContext(), true);

            Assert.Equal(new[] { "grid", "grid", "modifications" }, rendered);
        }
    }
}
