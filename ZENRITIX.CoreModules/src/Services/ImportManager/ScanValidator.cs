/*
 * Decides whether a scan stored in a package can be imported under the current license, reading
 * the scan's attribute tags from the package and license state from LicensingClient. CanImportScan
 * returns false with a reason in ValidationError. It checks, in order, for a valid license, the
 * full module, then the SSP module, then the free module.
 */
using ZENRITIX.CoreModules.Services.Exporters;
using ZENRITIX.Data.EF;
using ZENRITIX.LicenseServer.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ZENRITIX.CoreModules.Services.ImportManager
{
    /// <summary>
    /// Detect scans that cannot be imported
    /// </summary>
    public class ScanValidator
    {
        const string SWIFT_HARDWARE_PRODUCT = "Swift";
        const string FLOORMAP_HARDWARE_PRODUCT = "Floormap";

        const string FULL_LICENSE_MODULE = "Standard";
        const string SSP_LICENSE_MODULE = "SSP";
        const string FREE_LICENSE_MODULE = "Free";

        public ScanValidator()
        {
        }

        /// <summary>
        /// Set only when a scan is rejected; a true result leaves any earlier message in place.
        /// </summary>
        public string ValidationError
        {
            get;
            private set;
        }

        public bool CanImportScan(ZENRITIXPackage _package, string _scanURI)
        {
            // Tags are read before any license check, so a failure reading the package surfaces
            // even when no license is found.
            List<AttributeTag> tags = _package.DeserializeListFromPartXML<AttributeTag>(_scanURI, "attribute");

            if (!LicensingClient.FoundValidLicense)
            {
                ValidationError = "No valid license found";
                return false;
            }

            // import any data with a full license
            if (LicensingClient.ModuleAvailable(FULL_LICENSE_MODULE))
            {
                return true;
            }

            // Scans without a DataState tag are treated as legacy data and are accepted only under
            // the full module checked above.
            if (tags.Count(t => t.Tag == "DataState") == 0)
            {
                ValidationError = "SSP/Free licenses do not support legacy data";
                return false;
            }

            // Each of these four tags must appear exactly once with a parseable value, or Single
            // or Parse throws out of this method instead of returning false.
            string hardware = tags.Single(t => t.Tag == "HardwareProduct").Value;
            WarningDelay warning = (WarningDelay)int.Parse(tags.Single(t => t.Tag == "DataState").Value);
            int licenseType = int.Parse(tags.Single(t => t.Tag == "LicenseType").Value);
            DateTime maintenance = DateTime.Parse(tags.Single(t => t.Tag == "ExpirationDate").Value, CultureInfo.InvariantCulture);

            // The SSP module accepts a scan only when the license also holds a module named by the
            // scan's HardwareProduct tag value.
            if (LicensingClient.ModuleAvailable(SSP_LICENSE_MODULE))
            {
                if (!LicensingClient.ModuleAvailable(hardware))
                {
                    ValidationError = string.Format("SPP license does not support '{0}'", hardware);
                    return false;
                }

                return true;
            }

            // Under the free module both checks must pass: the hardware must equal
            // SWIFT_HARDWARE_PRODUCT, and the data state must not be Expired.
            if (LicensingClient.ModuleAvailable(FREE_LICENSE_MODULE))
            {
                // free version only supports swift data
                if (hardware != SWIFT_HARDWARE_PRODUCT)
                {
                    ValidationError = "Only Swift data supported in free version";
                    return false;
                }

                if (warning == WarningDelay.Expired)
                {
                    ValidationError = "Data not aquired under valid maintenance contract";
                    return false;
                }

                return true;
            }

            ValidationError = "License type is not supported";
            return false;
        }
    }
}
