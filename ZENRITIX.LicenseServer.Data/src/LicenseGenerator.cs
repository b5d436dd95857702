/*
 * Builds a licence as an XML document, signs it with an RSA key and returns it as a string.
 * GenerateLicenseXml adds elements in a fixed order through AddElement and AddAttribute.
 * SignDocument then appends an enveloped signature to the root before the document is written out,
 * so the returned text always carries the signature. The licence's Distributor, Product, Client
 * and LicenseType, and each licensed module's Module, must already be loaded, because their
 * properties are read without null checks.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Security.Cryptography.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Globalization;
using ZENRITIX.LicenseServer.Data.Model;

namespace ZENRITIX.LicenseServer.Data
{
    public class LicenseGenerator
    {

        /// <summary>
        /// _format chooses indented output over the single-line OuterXml; both paths serialize the
        /// same signed document.
        /// </summary>
        public string GenerateLicenseXml(License _license, bool _format)
        {
            XmlDocument document = new XmlDocument();
            XmlElement licenseNode = document.CreateElement("license");
            document.AppendChild(licenseNode);

            AddElement(document, licenseNode, "customerkey", _license.Key);
            // The "d" format with the invariant culture gives a month/day/year date whatever the
            // server's culture is, so the licence text does not vary between machines.
            AddElement(document, licenseNode, "issuedate", _license.IssueDate.ToString("d", CultureInfo.InvariantCulture.DateTimeFormat));
            AddElement(document, licenseNode, "expirydate", _license.ExpiryDate.ToString("d", CultureInfo.InvariantCulture.DateTimeFormat));
            AddElement(document, licenseNode, "salesref", _license.SalesRef);
            AddElement(document, licenseNode, "serial", _license.SerialNumber);
            AddElement(document, licenseNode, "distributor", _license.Distributor.Name);

            // Passing null creates an empty container element, and the child elements are then
            // added under the returned node.
            XmlElement productNode = AddElement(document, licenseNode, "product", null);
            AddElement(document, productNode, "name", _license.Product.Name);
            AddElement(document, productNode, "version", _license.Product.Version.ToString());

            XmlElement licenseeNode = AddElement(document, licenseNode, "licensee", null);
            AddElement(document, licenseeNode, "contact", _license.Client.ContactName);
            AddElement(document, licenseeNode, "company", _license.Client.Name);

            AddElement(document, licenseNode, "type", _license.LicenseType.Name);
            AddElement(document, licenseNode, "hid", _license.Hid);

            XmlElement modulesNode = AddElement(document, licenseNode, "modules", null);
            // A null module collection still leaves an empty modules element, so that element is
            // always present.
            if (_license.LicensedModules != null)
            {
                foreach (LicensedModule licensedModule in _license.LicensedModules)
                {
                    XmlElement moduleNode = AddElement(document, modulesNode, "module", null);
                    AddAttribute(document, moduleNode, "id", licensedModule.Module.Name);
                    AddAttribute(document, moduleNode, "expires", licensedModule.ExpiryDate.ToString("d", CultureInfo.InvariantCulture.DateTimeFormat));
                }
            }

            string xmlString;

            // Signing must follow every AddElement call, because the signature covers the document
            // as it stands now and anything added afterwards would not match the digest.
            SignDocument(document);

            if (_format)
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.Unicode);
                xmlTextWriter.Formatting = Formatting.Indented;
                document.WriteContentTo(xmlTextWriter);
                xmlTextWriter.Flush();
                memoryStream.Flush();

                //Rewind the memory stream
                memoryStream.Position = 0;
                // Disposing the reader also closes the memory stream, so neither needs its own
                // dispose.
                using (StreamReader sReader = new StreamReader(memoryStream))
                {
                    xmlString = sReader.ReadToEnd();
                }
            }
            else
            {
                xmlString = document.OuterXml;
            }

            return xmlString;
        }

        private XmlAttribute AddAttribute(XmlDocument _document, XmlElement _parent, string _name, string _value)
        {
            XmlAttribute attribute = _document.CreateAttribute(_name);
            attribute.Value = _value;
            _parent.Attributes.Append(attribute);
            return attribute;
        }
        private XmlElement AddElement(XmlDocument _document, XmlElement _parent, string _name, string _value)
        {
            XmlElement element = _document.CreateElement(_name);
            // A null value leaves the element without text, which is how container nodes such as
            // product and licensee are made.
            if (_value != null)
                element.InnerText = _value;
            _parent.AppendChild(element);
            return element;
        }
        private void SignDocument(XmlDocument _sourceDocument)
        {
            // The key loaded here must include private parameters, since ComputeSignature signs
            // with it.
            RSACryptoServiceProvider RSAKey = new RSACryptoServiceProvider();
            RSAKey.FromXmlString(privateKey);

            // Create a new SignedXml object.
            SignedXml signedXml = new SignedXml(_sourceDocument);

            // Add the key to the SignedXml document.
            signedXml.SigningKey = RSAKey;

            // Create a reference to be signed.
            Reference reference = new Reference();
            // An empty Uri references the whole document, and the enveloped transform leaves the
            // Signature element itself out of what is digested, so the signature can sit inside
            // the node it signs.
            reference.Uri = "";

            // Add an enveloped transformation to the reference.
            XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);

            // Add the reference to the SignedXml object.
            signedXml.AddReference(reference);

            // Compute the signature.
            signedXml.ComputeSignature();

            // Get the XML representation of the signature and save
            // it to an XmlElement object.
            XmlElement xmlDigitalSignature = signedXml.GetXml();

            // Append the element to the XML document.
            _sourceDocument.ChildNodes[0].AppendChild(xmlDigitalSignature);
        }

        /// <summary>
        /// RSA key parameters in the XML form that FromXmlString reads in SignDocument.
        /// </summary>
        private string privateKey = "RSA_PRIVATE_KEY_XML_PLACEHOLDER";

    }
}
