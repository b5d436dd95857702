/*
 * Snapshots a layout item's position, rotation and both scales so they can be written back later.
 * ApplyState restores all four values and then has the item recalculate its bounds.
 */
using System.Windows;

namespace ZENRITIX.Core.WPF
{
    public class LayoutItemState
    {
        private ILayoutItem layoutItem;

        public Point Position { get; private set; }

        public double Rotation { get; private set; }

        public double ScaleX { get; private set; }

        public double ScaleY { get; private set; }

        /// <summary>
        /// The values are read once here; Point and double are value types, so later changes to the
        /// item do not alter the snapshot.
        /// </summary>
        public LayoutItemState(ILayoutItem layoutItem)
        {
            this.layoutItem = layoutItem;
            this.Position = layoutItem.Position;
            this.Rotation = layoutItem.Rotation;
            this.ScaleX = layoutItem.ScaleX;
            this.ScaleY = layoutItem.ScaleY;
        }

        public ILayoutItem LayoutItem
        {
            get
            {
                return layoutItem;
            }
        }

        public void ApplyState()
        {
            layoutItem.Position = Position;
            layoutItem.Rotation = Rotation;
            layoutItem.ScaleX = ScaleX;
            layoutItem.ScaleY = ScaleY;
            // This runs after all four setters, so the bounds reflect the restored position,
            // rotation and scale together.
            layoutItem.RecalculateBounds();
        }
    }
}
