/*
 * Rotates by an amount around a point or to an absolute value; AllowRotate gates rotation.
 */
using System.Windows;

namespace ZENRITIX.Data.Model
{
    public interface IRotatable
    {
        void Rotate(double amount, Point center);
        void SetRotation(double rotation);
        bool AllowRotate();
        void NotifyRotate();
    }
}
