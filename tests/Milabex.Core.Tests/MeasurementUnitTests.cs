using Milabex.Core;
using Xunit;

namespace Milabex.Core.Tests
{
    public class MeasurementUnitTests
    {
        [Fact]
        public void Metric_converts_millimetres_to_small_and_large_units_and_back()
        {
            Assert.Equal(1234.5, MeasurementUnit.Metric.ToSmallUnitFromMM(1234.5));
            Assert.Equal(1.2345, MeasurementUnit.Metric.ToLargeUnitFromMM(1234.5), 10);
            Assert.Equal(1234.5, MeasurementUnit.Metric.ToMMFromLargeUnit(1.2345), 10);
            Assert.Equal(1.23, MeasurementUnit.Metric.ToLargeUnitFromMM(1234.5, 2));
        }

        [Fact]
        public void Imperial_converts_millimetres_to_inches_and_feet_and_back()
        {
            Assert.Equal(2.0, MeasurementUnit.Imperial.ToSmallUnitFromMM(50.8), 10);
            Assert.Equal(50.8, MeasurementUnit.Imperial.ToMMFromSmallUnit(2.0), 10);
            Assert.Equal(10.0, MeasurementUnit.Imperial.ToLargeUnitFromMM(3048), 10);
            Assert.Equal(3048, MeasurementUnit.Imperial.ToMMFromLargeUnit(10.0), 10);
        }

        [Fact]
        public void Label_text_uses_the_large_unit_from_the_threshold_on()
        {
            Assert.Equal("2.5 m", MeasurementUnit.Metric.GetLabelText(2500, 0.1));
            Assert.Equal("50 mm", MeasurementUnit.Metric.GetLabelText(50, 0.1));
            Assert.Equal("10 ft", MeasurementUnit.Imperial.GetLabelText(3048, 0.1));
            Assert.Equal("1 in", MeasurementUnit.Imperial.GetLabelText(25.4, 0.1));
        }
    }
}
