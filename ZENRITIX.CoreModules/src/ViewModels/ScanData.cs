/*
 * Mutable value type pairing a ScanLayoutInfo with a point position and a float value.
 */
using ZENRITIX.Data.EF;
using System.Windows;

namespace ZENRITIX.CoreModules.ViewModels
{
    public struct ScanData
    {
        public ScanLayoutInfo ScanLayoutInfo;
        public Point DataPosition;
        public float DataValue;
    }
}
