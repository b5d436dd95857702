/*
 * Stores licences, licence types and licensed modules, records contact details, and picks serial
 * numbers not yet used as a licence key. All work goes through the shared context, and each change
 * method saves at once. GetLicense by key eagerly loads the related entities that the licence
 * generator reads.
 */
using System;
using ZENRITIX.LicenseServer.Data.Model;
using System.Collections.Generic;
using System.Linq;

namespace ZENRITIX.LicenseServer.Data.Repositories
{
    public class LicenseRepository : DataRepository
    {
        public void AddLicense(License _license)
        {
            this.Context.Licenses.Add(_license);
            this.Context.SaveChanges();
        }
        /// <summary>
        /// Single throws if no licence, or more than one, has the key. The system serial number is
        /// set only while the stored value is blank, so a second request cannot replace it. The
        /// e-mail, by contrast, is replaced by any non-empty value, including whitespace.
        /// </summary>
        public void RegisterContact(RegisterContactRequest _request)
        {
            // get the license with the key
            License license = this.Context.Licenses.Single(l => l.Key == _request.Key);
            if (string.IsNullOrWhiteSpace(license.SystemSerialNumber) && !string.IsNullOrWhiteSpace(_request.SerialNumber))
            {
                license.SystemSerialNumber = _request.SerialNumber;
            }
            if (!string.IsNullOrEmpty(_request.ContactEmail))
            {
                license.ContactEmail = _request.ContactEmail;
            }
            this.Context.SaveChanges();
        }
        public void AddLicensedModule(LicensedModule _licensedModule)
        {
            this.Context.LicensedModules.Add(_licensedModule);
            this.Context.SaveChanges();
        }
        public void AddLicenseType(LicenseType _licenseType)
        {
            this.Context.LicenseTypes.Add(_licenseType);
            this.Context.SaveChanges();
        }
        /// <summary>
        /// Copies the editable fields onto the tracked licence, leaving Key, IssueDate and IssuedBy
        /// as stored. An unknown id makes GetLicense return null, so the first assignment throws.
        /// </summary>
        public void UpdateLicense(License _license)
        {
            License license = this.GetLicense(_license.Id);
            license.ClientId = _license.ClientId;
            license.DistributorId = _license.DistributorId;
            license.SerialNumber = _license.SerialNumber;
            license.SystemSerialNumber = _license.SystemSerialNumber;
            license.ProductTypeId = _license.ProductTypeId;
            license.LicenseTypeId = _license.LicenseTypeId;
            license.ExpiryDate = _license.ExpiryDate;
            license.SalesRef = _license.SalesRef;
            license.Notes = _license.Notes;
            license.ContactEmail = _license.ContactEmail;
            license.Hid = _license.Hid;
            license.Revoked = _license.Revoked;
            this.Context.SaveChanges();
        }
        public List<LicenseType> ListLicenseTypes()
        {
            return this.Context.LicenseTypes.ToList();
        }
        public List<License> ListLicenses()
        {
            return this.Context.Licenses.ToList();
        }
        /// <summary>
        /// Returns the navigation collection of the tracked licence itself, not a copy.
        /// </summary>
        public List<LicensedModule> ListLicensedModules(License _license)
        {
            License license = this.Context.Licenses.Single(l => l.Id == _license.Id);
            return license.LicensedModules;
        }
        public void ClearLicensedModules(License _license)
        {
            List<LicensedModule> licensedModules = this.ListLicensedModules(_license);
            // Copying into a separate list first keeps the loop from enumerating the licence's own
            // collection, which Remove can alter during the loop.
            List<LicensedModule> lm = new List<LicensedModule>();
            if (lm != null) {
                lm.AddRange(licensedModules);
                foreach (LicensedModule licensedModule in lm)
                {
                    this.Context.LicensedModules.Remove(licensedModule);
                }
                this.Context.SaveChanges();
            }
        }
        public License GetLicense(string _key)
        {
            // The key is upper-cased before the comparison, so the stored key must be upper case
            // to match, and a null _key throws. The Include calls load the related entities in the
            // same query.
            return this.Context.Licenses.Include("IssuedBy").Include("Product").Include("Client").Include("Distributor").Include("LicenseType").SingleOrDefault(l => l.Key == _key.ToUpper()); ;
        }
        public License GetLicense(int _id)
        {
            return this.Context.Licenses.SingleOrDefault(l => l.Id == _id);
        }
        public LicenseType GetLicenseType(int _id)
        {
            return this.Context.LicenseTypes.Single(l => l.Id == _id);
        }
        /// <summary>
        /// Draws candidates from SerialGenerator.NewSerial until GetLicense finds no licence whose
        /// key equals the upper-cased candidate; each draw costs one query.
        /// </summary>
        public string GenerateSerialNumber()
        {
            License license = null;
            string serialNumber = "";
            do
            {
                serialNumber = SerialGenerator.NewSerial();
                license = this.GetLicense(serialNumber);
            } while (license != null);
            return serialNumber;
        }
    }
}
