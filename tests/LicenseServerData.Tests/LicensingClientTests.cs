using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using ZENRITIX.LicenseServer.Data;
using ZENRITIX.LicenseServer.Data.Model;

namespace LicenseServerData.Tests
{
    public class LicensingClientTests
    {
        const string Product = "ZENRITIX Reporting";

        [Theory]
        [InlineData("other key")]
        [InlineData("broken signature")]
        [InlineData("missing file")]
        public void LoadLicense_refuses_licence_and_clears_earlier_result(string fault)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            string xml = TestLicenses.Sign(TestLicenses.ForAnyMachine(Product));
            if (fault == "broken signature")
                xml = Regex.Replace(xml, "<SignatureValue>.{8}", "<SignatureValue>AAAAAAAA");
            if (fault != "missing file")
                File.WriteAllText(file, xml);

            // as after an earlier good load
            LicensingClient.FoundValidLicense = true;
            try
            {
                LicensingClient.LoadLicense(file, Product);
            }
            catch (FileNotFoundException)
            {
                Assert.Equal("missing file", fault);
            }
            finally
            {
                File.Delete(file);
            }

            Assert.False(LicensingClient.FoundValidLicense);
            Assert.False(LicensingClient.ModuleAvailable("Standard"));
            Assert.False(LicensingClient.CheckSignature(xml));
        }

        [Fact]
        public void ModuleAvailable_needs_valid_licence_listing_module_not_expired()
        {
            LicensingClient.FoundValidLicense = true;
            LicensingClient.Modules = new Dictionary<string, ModuleInfo>
            {
                { "Standard", new ModuleInfo { Id = "Standard", Expires = DateTime.Now.AddDays(1) } },
                { "SSP", new ModuleInfo { Id = "SSP", Expires = DateTime.Now.AddDays(-1) } },
            };

            Assert.True(LicensingClient.ModuleAvailable("Standard"));
            Assert.False(LicensingClient.ModuleAvailable("SSP"));
            Assert.False(LicensingClient.ModuleAvailable("Full"));
            Assert.False(LicensingClient.ModuleAvailable(null));

            LicensingClient.LoadReadonlyLicense();
            Assert.False(LicensingClient.FoundValidLicense);
            Assert.False(LicensingClient.ModuleAvailable("Standard"));
        }

        [Fact]
        public void Acquiring_licence_online_is_refused_without_server()
        {
            Assert.ThrowsAny<Exception>(() => LicensingClient.Login("licensingclient", "password"));
            Assert.ThrowsAny<Exception>(() => LicensingClient.AquireLicense(SerialGenerator.NewSerial()));
            Assert.False(LicensingClient.FoundValidLicense);
        }

        [Fact]
        public void FingerPrint_lists_this_machines_addresses_and_refuses_blank_hid()
        {
            List<string> addresses = FingerPrint.Value();

            Assert.NotEmpty(addresses);
            Assert.All(addresses, a => Assert.True(FingerPrint.IsValid(a.ToLower())));
            Assert.False(FingerPrint.IsValid(""));
            Assert.False(FingerPrint.IsValid("000000000000"));
        }

        [Fact]
        public void NewSerial_has_five_groups_and_check_digit()
        {
            for (int i = 0; i < 50; i++)
            {
                string serial = SerialGenerator.NewSerial();
                Assert.Matches("^[0-9A-F]{4}(-[0-9A-F]{4}){3}-[0-9A-F]{3}[0-9]$", serial);

                string body = serial.Replace("-", "").Substring(0, 19);
                int sum = 0;
                foreach (char c in body)
                    sum += c;
                Assert.Equal((char)('0' + sum % 10), serial[serial.Length - 1]);
            }
        }
    }
}
