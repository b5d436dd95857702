/*
 * Gate settings read by the CPU simulation and copied as a struct array to the OpenCL kernel.
 * Flags combine bitwise, so a gate can be tracking and floating at once.
 */
using System;

namespace Milabex.DSP.UT
{
    [Flags]
    public enum OpenCLGateFlags : byte
    {
        None = 0,
        Tracking = 1,
        Floating = 2
    }

    public struct OpenCLGateInfo
    {
        public byte Level;
        public uint Start;
        public uint End;
        public OpenCLGateFlags GateFlags;
        public byte TrackGate;
        public byte TrackValue;
        public uint TrackOffset;
        public float MinFloatPercentage;
        public float FlankAdjustment;
        public byte FlankIndex;
        public float DPSPercentage;
    }

}
