using System.Collections.Generic;
using System.Linq;
using Milabex.DSP;
using Xunit;

namespace Milabex.DSP.Tests
{
    public class SignalTests
    {
        /// <summary>A-scan of <paramref name="length"/> samples with triangular echoes (position, amplitude) 4 samples wide.</summary>
        public static byte[] EchoTrain(int length, params int[] positionsAndAmplitudes)
        {
            var data = new byte[length];
            for (int i = 0; i < positionsAndAmplitudes.Length; i += 2)
            {
                int position = positionsAndAmplitudes[i], amplitude = positionsAndAmplitudes[i + 1];
                for (int d = -4; d <= 4; d++)
                    data[position + d] = (byte)(amplitude * (4 - System.Math.Abs(d)) / 4);
            }
            return data;
        }

        [Fact]
        public void PeakDetect_finds_the_echoes_of_an_echo_train()
        {
            var buffer = new SignalBuffer1D<byte>(EchoTrain(200, 40, 220, 90, 150, 140, 80));
            List<DataPoint1D<byte>> minima, maxima;

            buffer.PeakDetect(5, false, out minima, out maxima);

            Assert.Equal(new[] { 40, 90, 140 }, maxima.Select(p => p.X).ToArray());
            Assert.Equal(new byte[] { 220, 150, 80 }, maxima.Select(p => p.Value).ToArray());
            Assert.Equal(0, minima[0].Value);
        }

        [Fact]
        public void PeakDetect_with_a_percentage_ignores_echoes_below_it()
        {
            var buffer = new SignalBuffer1D<byte>(EchoTrain(200, 40, 200, 90, 60, 140, 150));
            List<DataPoint1D<byte>> minima, maxima;

            buffer.PeakDetect(ThreshHoldPercent.Percent50, true, false, out minima, out maxima);

            Assert.Equal(new[] { 40, 140 }, maxima.Select(p => p.X).ToArray());
        }

        [Fact]
        public void SampleRate_ToHz_maps_the_codes_and_scales_raw_values()
        {
            Assert.Equal(50, SampleRate.ToHz(0));
            Assert.Equal(25, SampleRate.ToHz(1));
            Assert.Equal(12.5, SampleRate.ToHz(2));
            Assert.Equal(6.25, 3.ToHz());
            Assert.Equal(12.5, SampleRate.ToHz(12500));
        }
    }
}
