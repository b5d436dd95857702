namespace MilaBex.FileFormats.FMTank
{
    /// <summary>
    /// What a prove-up (field verification) records. The program lists them in this order.
    /// </summary>
    public enum ProveUpType
    {
        ReScan,
        TopSurfacePits,
        Dents,
        SmallPatchPlates,
        Weldments,
        CorrosionUHS,
        PercentageAdjustment
    }
}
