using System.Collections.Generic;
using MilaBex.SignalProcessing;
using Xunit;

namespace MilaBex.Tests
{
    public class SignalProcessingTests
    {
        [Fact]
        public void CurveFitShapesEveryStripeOfAThinPlate()
        {
            var data = new double[2, 256];
            for (var row = 0; row < 2; row++)
                for (var col = 0; col < 256; col++)
                    data[row, col] = 1;
            var stored = new Dictionary<string, double[,]> { { "in", data } };
            var filter = new CurveFitFilter("in", "out", CurveFitFilter.CurveType.Flat);
            filter.SetThickness(6m);

            filter.ApplyFilter(ref stored, 4);

            // Below 8 mm the curve is exponential with a = 0.7: 1.7 at a stripe's edges.
            Assert.Equal(1.7, stored["out"][0, 0], 6);
            Assert.Equal(1.7, stored["out"][1, 192], 6);
        }

        [Fact]
        public void CombineTwoBatchesAveragesNegativeReadings()
        {
            var data = new double[1, 128];
            for (var col = 0; col < 64; col++)
            {
                data[0, col] = -2;
                data[0, col + 64] = 4;
            }
            var stored = new Dictionary<string, double[,]> { { "in", data } };

            new CombineTwoBatches("in", "out", 0, 1, false, CombineTwoBatches.CombineType.Average).ApplyFilter(ref stored, 2);

            Assert.Equal(1.0, stored["out"][0, 64]);
        }
    }
}
