namespace ZENRITIX.MFLi3000.Services.Importers
{
    /// <summary>
    /// Codes of Scan.ScanDirection: the renderers flip a scan of direction 0 vertically.
    /// </summary>
    public enum ScanDirection
    {
        Inward = 0,
        Outward = 1
    }
}
