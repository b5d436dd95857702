/*
 * Shifts an object by x and y deltas; move notification is a separate call.
 */
using System.Windows;

namespace ZENRITIX.Data.Model
{
    public interface IMovable
    {
        void Move(double dX, double dY);
        void NotifyMove();        
    }
}
