using System;
using System.Windows;
using Milabex.WPF.Services;
using Xunit;
using ZENRITIX.Core.Events;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome;
using ZENRITIX.CoreModules.ViewModels.Documents.LayoutHome.Actions;
using ZENRITIX.Data.Model;

namespace ZENRITIX.CoreModules.Tests
{
    /// <summary>
    /// The undo step that a scale drag records on mouse up (ScaleSelectionUserAction.MouseUp) for a selection
    /// the drag has already scaled.
    /// </summary>
    public class ApplySelectionScaleActionTests
    {
        class ScalableItem : ISelectable, IScalable
        {
            public double ScaleX = 1, ScaleY = 1;
            public bool IsSelected { get; set; }
            public Rect WorldBounds { get; set; } = new Rect(0, 0, 10, 10);
            public event EventHandler BoundsChanged { add { } remove { } }
            public bool InActualBounds(Point point, double zoom) => false;
            public int ZIndex { get; set; }
            public int? GroupId { get; set; } = 0;
            public bool AllowScale() => true;
            public void ApplyScale(Point anchorPoint, double scaleX, double scaleY) { ScaleX *= scaleX; ScaleY *= scaleY; }
            public void NotifyScale() { }
        }

        [Fact]
        public void RecordingTheScale_LeavesTheScaledItemsAsTheDragLeftThem()
        {
            ServiceManager.AddService(typeof(IEventAggregator), new EventAggregator());
            var item = new ScalableItem { ScaleX = 2, ScaleY = 2 };
            var selection = new Selection();
            selection.Add(item);

            new ApplySelectionScaleAction(null, selection, 2, 2, new Point(0, 0));

            Assert.Equal(2, item.ScaleX);
            Assert.Equal(2, item.ScaleY);
        }
    }
}
