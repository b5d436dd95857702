namespace MilaBex.FileFormats.FMTank
{
    /// <summary>
    /// Layout version written at the start of the project's binary records.
    /// </summary>
    public enum FileFormatVersion
    {
        V1,
        V2
    }
}
