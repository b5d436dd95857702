namespace Milabex.IO.AScan
{
    /// <summary>
    /// How a gate finds its trigger point. The names come from the devices whose gates are imported;
    /// GateCalculator evaluates Level (Amplitude), InterfaceLevel, Fixed, Flank, OmniFlank, Threshold (Coincidence), Peak, OmniPeak and BScanPeakDetect.
    /// Stored by value in A-scan headers: add new names at the end.
    /// </summary>
    public enum AScanGateType
    {
        None,
        Level,
        InterfaceLevel,
        Fixed,
        Flank,
        OmniFlank,
        Threshold,
        Peak,
        OmniPeak,
        BScanPeakDetect,
        AmplitudeTOF,
        AmplitudeFlankTOF,
        FlankTOF,
        FlankToPeak,
        Crest,
        DeadZone,
        Depth,
        Index,
        Interface,
        InterfaceFlank,
        InterfaceTOF,
        IFMeasure,
        LeftFlank,
        RightFlank,
        BjErrorFlank,
        HalfWave,
        Height_And_Width,
        Height_And_Width_And_Sync,
        FollowGate_H_And_W,
        FollowGate_W,
        IPSAmplitude,
        IPSAmplitudeInverted,
        IPSFixed,
        IPSFlankBoth,
        IPSFlankNegative,
        IPSFlankPositive,
        IPSPeakMinimum,
        IPSPeakNegative,
        IPSPeakPositive,
        LogicOr,
        MaxHeight_of_Gate100Gate200,
        MaxHeight_of_Gate100Gate200_And_Sync,
        PeakAmplitude,
        PeakTof,
        RFPeak,
        RFZeroCrossing,
        RefBlock,
        Responses,
        Silver,
        ThresholdGate,
        Time_Of_Flight,
        Trough,
        Width,
        Width_And_Sync,
        Zero,
        // Other devices' names for the same gate types
        Amplitude = Level,
        Coincidence = Threshold
    }

    /// <summary>The result of the last evaluation of a gate.</summary>
    public enum AScanGateStatus
    {
        Invalid,
        Valid,
        Tracking,
        Out_of_Range,
        OK,
        Not_Calculated,
        Not_Triggered,
        No_Reference_Gate
    }

    public enum AScanMathOperation
    {
        None,
        Add,
        Subtract,
        Subtraction = Subtract
    }

    /// <summary>
    /// The value of a gate result that a gate program reads; the value is the index into the
    /// gate result of OpenCLGateCalculator (START_IDX, FLANK_IDX, PEAK_IDX, PEAK_AMPLITUDE, MAX_AMPLITUDE, TRIGGERED).
    /// </summary>
    public enum GateMeasurementMode
    {
        ReferenceStart = 0,
        Flank = 1,
        Peak = 2,
        PeakAmp = 3,
        Max = 4,
        Triggered = 6
    }
}
