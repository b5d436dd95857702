using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Effort.Provider;
using Xunit;
using ZENRITIX.LicenseServer.Data;
using ZENRITIX.LicenseServer.Data.Model;
using ZENRITIX.LicenseServer.Data.Repositories;

namespace LicenseServerData.Tests
{
    /// <summary>
    /// Stands an in-memory Effort database in for the server's: the context's connection string
    /// (App.config) becomes the id of a persistent Effort database, whose schema is made once.
    /// </summary>
    public class EffortDatabase : DbConfiguration, IDbConnectionFactory
    {
        public EffortDatabase()
        {
            SetDefaultConnectionFactory(this);
        }

        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            return Effort.DbConnectionFactory.CreatePersistent(nameOrConnectionString);
        }

        static EffortDatabase()
        {
            EffortProviderConfiguration.RegisterProvider();
            DbConfiguration.SetConfiguration(new EffortDatabase());
            using (var repository = new ProductRepository())
                ((IObjectContextAdapter)repository.Context).ObjectContext.CreateDatabase();
        }

        public static void EnsureCreated()
        {
        }
    }

    public class LicenseDatabaseTests
    {
        public LicenseDatabaseTests()
        {
            EffortDatabase.EnsureCreated();
        }

        [Fact]
        public void Repositories_add_and_find_product_licence_with_modules_and_client()
        {
            var products = new ProductRepository();
            var licenses = new LicenseRepository();
            var clients = new ClientRepository();
            var accounts = new AccountRepository();

            var product = new Product { Name = "FM3Di", Version = "3" };
            products.AddProduct(product);
            var scanning = new Module { ProductId = product.Id, Name = "FM3Di Scanning" };
            products.AddModule(scanning);
            products.AddModule(new Module { ProductId = product.Id, Name = "FM3Di Desktop" });

            var client = new Client { Name = "Tank Company", ContactName = "Contact", ExternalReference = "C-1" };
            clients.AddClient(client);
            var distributor = new Distributor { Name = "Distributor", ContactName = "Contact", ExternalReference = "D-1" };
            clients.AddDistributor(distributor);
            var type = new LicenseType { Name = "Perpetual" };
            licenses.AddLicenseType(type);
            accounts.Context.Roles.Add(new Role { Name = "Admin" });
            var user = new User { Username = "issuer", Roles = new List<Role> { accounts.Context.Roles.Local.Single() } };
            accounts.AddUser(user);

            string key = licenses.GenerateSerialNumber();
            var license = new License
            {
                Key = key, Hid = "ANY", IssueDate = DateTime.Today, ExpiryDate = DateTime.Today.AddYears(1),
                ProductTypeId = product.Id, ClientId = client.Id, DistributorId = distributor.Id,
                LicenseTypeId = type.Id, IssuedById = user.Id,
            };
            licenses.AddLicense(license);
            licenses.AddLicensedModule(new LicensedModule { LicenseId = license.Id, ModuleId = scanning.Id, ExpiryDate = license.ExpiryDate });
            licenses.RegisterContact(new RegisterContactRequest { Key = key, SerialNumber = "SYS-1", ContactEmail = "contact@example.com" });

            Assert.Equal("FM3Di", products.GetProduct(product.Id).Name);
            Assert.Equal(new[] { "FM3Di Scanning", "FM3Di Desktop" }, products.ListModules(product).Select(m => m.Name));
            Assert.True(clients.ClientExists("Tank Company"));
            Assert.False(clients.ClientExists("Tank Company", client.Id));
            Assert.Equal("Admin", accounts.ListRoles(accounts.GetUser("issuer")).Single().Name);

            License found = licenses.GetLicense(key.ToLower());
            Assert.Equal("Tank Company", found.Client.Name);
            Assert.Equal("contact@example.com", found.ContactEmail);
            Assert.Equal("SYS-1", found.SystemSerialNumber);
            Assert.Equal("FM3Di Scanning", licenses.ListLicensedModules(found).Single().Module.Name);
            Assert.Null(licenses.GetLicense("XXXX-XXXX-XXXX-XXXX-XXXX"));
        }

        [Fact]
        public void GenerateLicenseXml_signs_whole_licence_with_its_key()
        {
            License license = TestLicenses.ForAnyMachine("FM3Di");
            var doc = new XmlDocument();
            doc.LoadXml(TestLicenses.Sign(license));

            Assert.Equal(license.Key, doc.SelectSingleNode("license/customerkey").InnerText);
            Assert.Equal("FM3Di", doc.SelectSingleNode("license/product/name").InnerText);
            Assert.Equal("Standard", ((XmlElement)doc.SelectSingleNode("license/modules/module")).GetAttribute("id"));

            var key = new RSACryptoServiceProvider();
            key.FromXmlString(TestLicenses.KeyPairXml);
            var verifier = new SignedXml(doc);
            verifier.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            Assert.True(verifier.CheckSignature(key));
            Assert.Equal("", ((Reference)verifier.SignedInfo.References[0]).Uri);
        }
    }
}
