namespace ZENRITIX.LicenseServer.Data.Model
{
    /// <summary>
    /// A value pair of a license key and Hid; both are null by default.
    /// </summary>
    public struct LicenseRequest
    {
        public string Key { get; set; }

        public string Hid { get; set; }
    }
}
