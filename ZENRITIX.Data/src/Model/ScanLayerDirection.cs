namespace ZENRITIX.Data.Model
{
    /// <summary>
    /// ScanLayoutInfo.Direction: the renderer flips a scan's rows (Y) for 0.
    /// </summary>
    public enum ScanLayerDirection
    {
        Horizontal = 0,
        Vertical = 1
    }
}
