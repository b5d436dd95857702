using System;
using ProtoBuf;

namespace MilaBex.AForgeHelper
{
    /// <summary>
    /// A pixel of a watershed segmentation: its place, the basin (label) it belongs to and its
    /// grey level.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class WatershedPixel
    {
        [ProtoMember(1)]
        public int X;
        [ProtoMember(2)]
        public int Y;
        [ProtoMember(3)]
        public int Label;
        [ProtoMember(4)]
        public int Height;

        public WatershedPixel()
        {
            Label = WatershedCommon.INIT;
        }

        public WatershedPixel(int x, int y, int height)
        {
            X = x;
            Y = y;
            Height = height;
            Label = WatershedCommon.INIT;
        }
    }
}
