namespace ZENRITIX.Data.Model
{
    /// <summary>
    /// How the renderers scale a view layer's data (read from ViewLayer.MeasurementType). The importers store
    /// MeasurementDataType values in the same column, so these are numbered apart from them.
    /// </summary>
    public enum MeasurementType
    {
        WallThickness = 1000,
        RawValue = 1001
    }
}
