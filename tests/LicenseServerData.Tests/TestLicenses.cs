using System;
using System.Collections.Generic;
using System.IO;
using BindingFlags = System.Reflection.BindingFlags;
using ZENRITIX.LicenseServer.Data;
using ZENRITIX.LicenseServer.Data.Model;

namespace LicenseServerData.Tests
{
    /// <summary>
    /// Licences signed with a key pair made here by GenerateKeyPair: never the vendor's key, so
    /// the client must refuse everything made with it.
    /// </summary>
    static class TestLicenses
    {
        public static readonly string KeyPairXml = MakeKeyPair();

        static string MakeKeyPair()
        {
            string file = Path.GetTempFileName();
            LicensingClient.GenerateKeyPair(file);
            string xml = File.ReadAllText(file);
            File.Delete(file);
            return xml;
        }

        /// <summary>
        /// The generator holds its signing key in a private field; the test key is put there.
        /// </summary>
        public static string Sign(License license)
        {
            var generator = new LicenseGenerator();
            typeof(LicenseGenerator).GetField("privateKey", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(generator, KeyPairXml);
            return generator.GenerateLicenseXml(license, true);
        }

        /// <summary>
        /// A licence that would pass every other check: any machine, the caller's product, one
        /// year left, module "Standard".
        /// </summary>
        public static License ForAnyMachine(string product)
        {
            var license = new License
            {
                Key = SerialGenerator.NewSerial(),
                IssueDate = DateTime.Today,
                ExpiryDate = DateTime.Today.AddYears(1),
                Hid = "ANY",
                SalesRef = "S-1",
                SerialNumber = "SN-1",
                Distributor = new Distributor { Name = "Distributor" },
                Product = new Product { Name = product, Version = "2" },
                Client = new Client { Name = "Company", ContactName = "Contact" },
                LicenseType = new LicenseType { Name = "Perpetual" },
            };
            license.LicensedModules = new List<LicensedModule>
            {
                new LicensedModule { Module = new Module { Name = "Standard" }, ExpiryDate = license.ExpiryDate }
            };
            return license;
        }
    }
}
