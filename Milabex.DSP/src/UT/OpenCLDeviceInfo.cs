/*
 * Pairs an OpenCL platform with one of its devices; ToString gives the trimmed device name.
 */
using Cloo;

namespace Milabex.DSP.UT
{
    public class OpenCLDeviceInfo
    {
        public ComputePlatform Platform { get; set; }
        public ComputeDevice Device { get; set; }

        public override string ToString()
        {
            return Device.Name.Trim();
        }
    }
}
