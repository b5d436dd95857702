/*
 * Defines surface data codes with explicit, non-sequential values; Bottom is zero, so every
 * unassigned field defaults to it.
 */
using System;

namespace FloormapVS
{
   public class SurfaceSetting
    {
        public SurfaceSetting()
        {
        }

        [Serializable]
        public enum SurfaceDataSetting
        {
            TopAndBottom = 0x96,
            Bottom = 0,
            Top = 100,
            ProveUp = 200
        }
    }
}
