/*
 * Holds the serializable PatchShape enum, where Square is zero and so the default.
 */
using System;
using System.Drawing.Drawing2D;

namespace FloormapVS
{
    [Serializable]
    public class Patch
    {
        [Serializable]
        public enum PatchShape
        {
            Square,
            Tombstone
        }
    }
}
