using System;

namespace ZENRITIX.Data.Model
{
    [Flags]
    public enum RenderLayer
    {
        Back = 1,
        Front = 2,
        Label = 4,
        Overlay = 8
    }
}
