/*
 * Mutable value type holding raw bitmap bytes with their width and height, a sample rate and a
 * NoData flag.
 */
using ZENRITIX.Data.EF;
using System.Windows;
using System.Windows.Controls;

namespace ZENRITIX.CoreModules.ViewModels
{
    public struct BScanDataResult
    {
        public byte[] BitmapData;
        public int BitmapWidth;
        public int BitmapHeight;
        public int SampleRate;
        public bool NoData;

    }
}
