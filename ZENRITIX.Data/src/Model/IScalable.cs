/*
 * Scales about an anchor point with separate x and y factors; AllowScale gates scaling.
 */
using System.Windows;

namespace ZENRITIX.Data.Model
{
    public interface IScalable
    {
        bool AllowScale();
        void ApplyScale(Point anchorPoint, double scaleX, double scaleY);
        void NotifyScale();
    }
}
