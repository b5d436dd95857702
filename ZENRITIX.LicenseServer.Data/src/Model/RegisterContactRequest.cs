/*
 * Carries a licence key and contact details for LicenseRepository.RegisterContact.
 */
namespace ZENRITIX.LicenseServer.Data.Model
{
    public struct RegisterContactRequest
    {
        public string Key;
        public string SerialNumber;
        public string ContactEmail;
    }
}
