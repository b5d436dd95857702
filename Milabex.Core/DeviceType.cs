namespace Milabex.Core
{
    /// <summary>
    /// Devices that produce scans. The values are the device ids that importers store in
    /// Scan.DeviceId / ScanGroup.DeviceId (FM3D 1, Doppler 200/201, TOFD 300/301, ThetaScan 302, OmniScan 400).
    /// </summary>
    public enum DeviceType
    {
        FM3D = 1,
        USLibrary = 10,
        USLibraryTouch = 11,
        ADH_422 = 20,
        ADH_422_Dual = 21,
        ADH_422_Group = 22,
        DopplerIUT = 200,
        DopplerIC = 201,
        TOFD32Camera = 300,
        TOFD128Camera = 301,
        CScanAutomation = 302,
        Minoza = 400,
        Omniscan_MX2 = 401
    }

    public static class DeviceNameProvider
    {
        public static string GetDeviceName(DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.FM3D: return "Floormap 3D";
                case DeviceType.USLibrary: return "US Library";
                case DeviceType.USLibraryTouch: return "US Library Touch";
                case DeviceType.ADH_422: return "ADH 422";
                case DeviceType.ADH_422_Dual: return "ADH 422 Dual";
                case DeviceType.ADH_422_Group: return "ADH 422 Group";
                case DeviceType.DopplerIUT: return "Doppler IUT";
                case DeviceType.DopplerIC: return "Doppler IC";
                case DeviceType.TOFD32Camera: return "TOFD 32 Camera";
                case DeviceType.TOFD128Camera: return "TOFD 128 Camera";
                case DeviceType.CScanAutomation: return "C-Scan Automation";
                case DeviceType.Minoza: return "Minoza";
                case DeviceType.Omniscan_MX2: return "OmniScan MX2";
                default: return "Device " + (int)deviceType;
            }
        }
    }
}
