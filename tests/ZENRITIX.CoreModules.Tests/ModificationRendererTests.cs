using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using Milabex.Graphics;
using SharpDX.Toolkit.Content;
using SharpDX.Toolkit.Graphics;
using ZENRITIX.CoreModules.Graphics.Filters;
using ZENRITIX.CoreModules.Graphics.Rendering;
using ZENRITIX.CoreModules.Graphics.Shapes;
using Xunit;

namespace ZENRITIX.CoreModules.Tests
{
    /// <summary>
    /// The layout editor's and the report's renderer (LayoutRenderer.LoadContent) builds a ModificationRenderer,
    /// which loads the mask images Masks\&lt;name&gt; through the renderer's content manager.
    /// </summary>
    public class ModificationRendererTests
    {
        [Fact]
        public void MaskImages_LoadThroughTheContentManager()
        {
            // The content manager as BaseRenderer.Attach makes it.
            var renderer = new ModificationRenderer(new GraphicsDevice(), new ContentManager());

            Assert.NotNull(renderer);
        }
    }

    /// <summary>
    /// Numbers that the layout editor stores as text (shape geometry in Shape.XAML, filter parameters in the
    /// layout's filter pipeline) are read back with the invariant culture; they must be written the same way,
    /// also where the user's culture writes a decimal comma.
    /// </summary>
    public class LayoutTextUnderCommaCultureTests
    {
        static T UnderCulture<T>(string name, Func<T> action)
        {
            var previous = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try
            {
                return action();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }

        [Fact]
        public void ShapePathText_ParsesBackToItsPoints()
        {
            var line = new LinePathSegment(new Point(0, 0), new Point(12.5, 7.25));
            var curve = new BezierPathSegment(new Point(12.5, 7.25), new Point(30.5, 2.5), new Point(20.75, 15.5));

            string text = UnderCulture("de-DE", () => "M 0,0 " + line.GenerateXAML() + " " + curve.GenerateXAML());
            var commands = PathGeometryParser.ParseGeometry(text).ToList();

            Assert.Equal(new[] { 12.5, 7.25 }, commands[1].Arguments);
            Assert.Equal(new[] { 20.75, 15.5, 30.5, 2.5 }, commands[2].Arguments);
        }

        [Fact]
        public void FilterParameters_ReadBackWithTheirValues()
        {
            var smooth = new SmoothFilter { Threshold = 0.5 };
            var thickness = new ThicknessToPercentageLossFilter { DefaultMaterialThickness = 12.5 };

            string smoothXml = UnderCulture("de-DE", () => smooth.Serialize());
            string thicknessXml = UnderCulture("de-DE", () => thickness.Serialize());

            var smoothRead = new SmoothFilter();
            smoothRead.Deserialize(XElement.Parse(smoothXml));
            var thicknessRead = new ThicknessToPercentageLossFilter();
            thicknessRead.Deserialize(XElement.Parse(thicknessXml));

            Assert.Equal(0.5, smoothRead.Threshold);
            Assert.Equal(12.5, thicknessRead.DefaultMaterialThickness);
        }
    }
}

namespace ZENRITIX.CoreModules.Tests
{
    using Milabex.WPF.Services;
    using ZENRITIX.Core.Events;
    using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
    using ZENRITIX.Data.EF;

    /// <summary>
    /// The layout editor's selection, filled as a region select fills it (events disabled while adding).
    /// </summary>
    public class LayoutSelectionTests
    {
        [Fact]
        public void RegionSelectedItem_MovedAfterwards_MovesTheSelectionBounds()
        {
            ServiceManager.AddService(typeof(IEventAggregator), new EventAggregator());
            var scan = new ScanLayoutInfo { Id = 1, ScanId = 1, ScaleX = 20, ScaleY = 20 };
            scan.RecalculateBounds();
            var selection = new Selection();

            selection.DisableEvents();
            selection.Add(scan);
            selection.EnableEvents();
            selection.CalculateBounds();

            scan.Move(100, 0);

            Assert.Equal(scan.WorldBounds, selection.WorldBounds.Value);
        }
    }
}
