using System.IO;
using Milabex.DSP.UT;
using Xunit;

namespace Milabex.DSP.Tests
{
    public class OpenCLTests
    {
        [Fact]
        public void Without_an_OpenCL_device_none_is_offered_and_reset_is_harmless()
        {
            var calculator = new OpenCLGateCalculator();

            Assert.Empty(calculator.GetDevices());
            calculator.Reset();
            calculator.ClearData();
        }

        [Fact]
        public void The_reprocess_kernel_ships_in_the_library()
        {
            using (var stream = typeof(OpenCLGateCalculator).Assembly.GetManifestResourceStream("Milabex.DSP.UT.OpenCLGateCalculatorKernel.cl"))
            {
                Assert.NotNull(stream);
                Assert.Contains("__kernel void ReprocessKernel", new StreamReader(stream).ReadToEnd());
            }
        }
    }
}
