namespace MilaBex
{
    public enum GateType
    {
        Amplitude,
        TimeOfFlight
    }

    public enum TrackingGate
    {
        No,
        Yes
    }
}
