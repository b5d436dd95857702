/*
 * Values shared across the application. DeviceType: scan sources that are not importer devices
 * (Milabex.Core.DeviceType numbers those); a scan of a plate or a calibration block takes its first
 * gate as the reference gate on reanalysis.
 */
namespace ZENRITIX.Core
{
    public static class Globals
    {
        public enum DeviceType
        {
            Plate = 1000,
            CalibrationBlock = 1001
        }
    }
}
