namespace Milabex
{
    /// <summary>A document that shows lengths in a <see cref="Milabex.Core.MeasurementUnit"/>; ItemId names its item.</summary>
    public interface IMeasurementHost
    {
        int ItemId { get; }
    }
}
