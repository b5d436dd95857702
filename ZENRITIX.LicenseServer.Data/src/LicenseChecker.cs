/*
 * Decides whether this machine holds a license signed with the fixed public key and records the
 * result in FoundValidLicense. Run uses license.xml in the working directory if it exists.
 * Otherwise AquireLicense first requests a license from a license service, sending a fixed key and
 * this machine's CPU id, and writes the reply to that file. ValidateLicense checks the XML
 * signature and then compares the license's hid with the Base64 CPU id from GetCPUId. Within this
 * class, the flag only ever changes from false to true.
 */
namespace ZENRITIX.LicenseServer.Data
{
    using System;
    using System.IO;
    using System.Net.Http;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Xml;

    public static class LicenseChecker
    {
        /// <summary>
        /// Callers read this after Run, and it becomes true only when both the signature and the
        /// hid match.
        /// </summary>
        public static bool FoundValidLicense = false;

        /// <summary>
        /// This RSA public key is in .NET XML form, and only signatures made with its matching
        /// private key pass ValidateLicense.
        /// </summary>
        static string publicKey = "<RSAKeyValue><Modulus>vCsistBenPxDP/74Dd8BCblkppsp4U6lqnf1pmTLWOOfO/40UwmYSuTvIRDavq0kIfaXE299zIFag6nns/NAwENjy0FpaYE0ZiZF4z/T40xOkkQRNWL0HHz+0fHbS/D7mr8X7hfmQ3dk6FmG7XMCzyzxQ1XkWyTKJox8Bh/RUbc=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        public static void Run()
        {
            XmlDocument license = null;

            if (File.Exists("license.xml"))
            {
                license = LoadLicense();
            }
            else
            {
                // If AquireLicense wrote nothing, the file is still missing, and LoadLicense
                // throws when it tries to load it.
                AquireLicense("XXXX-XXXX-XXXX-XXXX-XXXX");
                license = LoadLicense();
            }

            ValidateLicense(license);
        }

        static XmlDocument LoadLicense()
        {
            XmlDocument license = new XmlDocument();
            // A null resolver keeps parsing from fetching external DTDs or entities.
            license.XmlResolver = null;
            license.Load("license.xml");

            return license;
        }

        static void ValidateLicense(XmlDocument licenseDoc)
        {
            RSACryptoServiceProvider rsaPublicKey = new RSACryptoServiceProvider();
            rsaPublicKey.FromXmlString(publicKey);

            SignedXml signedLicense = new SignedXml(licenseDoc);
            // Only the first Signature element in the XML-DSig namespace is used for verification.
            XmlNode nodeList = licenseDoc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0];

            signedLicense.LoadXml((XmlElement)nodeList);

            if (signedLicense.CheckSignature(rsaPublicKey))
            {
                string cpuId = GetCPUId();
                // The path "hid" is relative to the document node, so it matches only when hid is
                // the root element.
                string hid = licenseDoc.SelectSingleNode("hid").InnerText;

                // The comparison is ordinal and case-sensitive, so the hid must equal the Base64
                // text exactly.
                if (cpuId == hid)
                {
                    FoundValidLicense = true;
                }
            }
        }

        static string GetCPUId()
        {
            byte[] cpuId = CpuID.Invoke(1);
            // This Base64 text is both what AquireLicense sends and what ValidateLicense compares.
            return System.Convert.ToBase64String(cpuId);
        }

        static void AquireLicense(string key)
        {
            HttpClient client = new HttpClient();
            client.BaseAddress = new System.Uri("http://localhost:51382");
            
            string hid = GetCPUId();
            // Escaping keeps Base64 characters such as + and / intact in the query string.
            string uri = string.Format("api/license/aquire?key={0}&hid={1}", Uri.EscapeDataString(key ?? string.Empty), Uri.EscapeDataString(hid ?? string.Empty));
            // Reading .Result blocks the caller until the response arrives.
            var response = client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
            {
                //Get the response
                var hResponse = response.Content.ReadAsStringAsync().Result;

                // A body of the literal text null is treated as no license, so the file is left
                // untouched.
                if (hResponse != "null")
                {
                    //Write it to the file
                    using (var sw = new StreamWriter("license.xml"))
                    {
                        sw.Write(hResponse);
                        sw.Flush();
                        sw.Close();
                    }
                }
            }
        }
    }

    public class LicenseException : Exception
    {
        public LicenseException(string message) : base(message)
        {
        }
    }
}
