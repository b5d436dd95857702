/*
 * Keeps the licence state for the whole process in static fields and acts as a blocking JSON
 * client of the licensing service. Licence XML, read from a file or a string, is checked against
 * the embedded RSA public key, and the signature must cover the whole document. Only then are its
 * fields copied into the statics and checked for machine, product and expiry, and ModuleAvailable
 * answers from that state. All service calls share one HttpClient, and Login sets its Access-Token
 * header, so later calls carry that token. Except for Login, a failed call stores the response
 * body in ErrorMessage and, where it returns a value, returns null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.IO;
using System.Net.Http;
using NLog;
using ZENRITIX.LicenseServer.Data.Model;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace ZENRITIX.LicenseServer.Data
{
    public static class LicensingClient
    {
        /// <summary>
        /// Set true only by ValidateLicense, once signature, machine, product and expiry checks
        /// have all passed. Every load method clears it first, so a failed load leaves it false.
        /// </summary>
        public static bool FoundValidLicense = false;
        /// <summary>
        /// Machine identifier taken from the licence's hid element. The value ANY passes the
        /// machine check on any machine.
        /// </summary>
        public static string LicenseHID = null;

        /// <summary>
        /// Both dates are parsed with the invariant culture, and LoadTrialLicense resets them to
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime LicenseIssueDate;
        public static DateTime LicenseExpiryDate;

        /// <summary>
        /// A product name of ANY matches whatever product is passed to a load method.
        /// </summary>
        public static string LicenseProductName;
        public static string LicenseProductVersion;
        public static string LicenseeName = null;
        public static string LicenseeCompany = null;
        public static string LicenseType = null;
        /// <summary>
        /// Null when the licence has no customerkey element, because that is the only lookup
        /// written with ?.
        /// </summary>
        public static string LicenseKey = null;

        /// <summary>
        /// Mode the application runs in, set by its start from the licence's modules.
        /// </summary>
        public static LicenseMode LicenseMode;

        /// <summary>
        /// Shared last-error text. Failing validations and failing service calls overwrite it, and
        /// no success clears it, so it may still describe an earlier failure.
        /// </summary>
        public static string ErrorMessage;
        /// <summary>
        /// Maps module id to module expiry. It is rebuilt whenever a signature passes and emptied
        /// by LoadReadonlyLicense. LoadTrialLicense leaves it as it was, and it stays null until
        /// one of those runs.
        /// </summary>
        public static Dictionary<string, ModuleInfo> Modules;

        /// <summary>
        /// RSA public key in XML form. Both CheckSignature and ValidateLicense verify against it,
        /// so a licence is accepted only if it was signed with the matching private key.
        /// </summary>
        private static string publicKey = "<RSAKeyValue><Modulus>vCsistBenPxDP/74Dd8BCblkppsp4U6lqnf1pmTLWOOfO/40UwmYSuTvIRDavq0kIfaXE299zIFag6nns/NAwENjy0FpaYE0ZiZF4z/T40xOkkQRNWL0HHz+0fHbS/D7mr8X7hfmQ3dk6FmG7XMCzyzxQ1XkWyTKJox8Bh/RUbc=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Reply from the last successful Login, kept so that Logout can send its token.
        /// </summary>
        private static AuthenticationResponse authenticationResponse;
        /// <summary>
        /// One client for the whole process. Its default headers, including the token Login adds,
        /// apply to every request sent through it.
        /// </summary>
        private static HttpClient httpClient;

        private static Logger logger = LogManager.GetLogger("LicensingClient");

        /// <summary>
        /// Runs once, before the class is first used. It sets the base address that every relative
        /// request path below resolves against and asks for JSON replies.
        /// </summary>
        static LicensingClient()
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri("https://activations.vendor.example/");
            httpClient.DefaultRequestHeaders.Accept.Add(
                new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }

        public static void LoadLicense(string path, string product)
        {
            // Cleared first, so a missing, unreadable or rejected file never keeps the result of
            // an earlier load.
            FoundValidLicense = false;
            var doc = new XmlDocument();
            // With a null resolver, external DTDs and entities named in the licence are not
            // fetched while it loads.
            doc.XmlResolver = null;
            // Throws on a missing file or malformed XML, and the exception reaches the caller with
            // FoundValidLicense already false.
            doc.Load(path);

            ValidateLicense(doc, product);
        }

        /// <summary>
        /// Follows the same steps as LoadLicense, but for licence text already held in memory.
        /// </summary>
        public static void LoadLicenseXML(string xml, string product)
        {
            FoundValidLicense = false;
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            ValidateLicense(doc, product);
        }

        /// <summary>
        /// Clears every licence field and sets the type to Trial. It leaves Modules and
        /// ErrorMessage alone, and because FoundValidLicense stays false, ModuleAvailable answers
        /// false for every module.
        /// </summary>
        public static void LoadTrialLicense()
        {
            FoundValidLicense = false;
            LicenseHID = null;

            LicenseIssueDate = DateTime.MinValue;
            LicenseExpiryDate = DateTime.MinValue;

            LicenseProductName = null;
            LicenseProductVersion = null;
            LicenseeName = null;
            LicenseeCompany = null;
            LicenseType = "Trial";
            LicenseKey = null;
        }

        /// <summary>
        /// Returns to the state without a licence, as after the licence file is deleted; no module
        /// stays available.
        /// </summary>
        public static void LoadReadonlyLicense()
        {
            LoadTrialLicense();
            LicenseType = "Readonly";
            // An empty dictionary rather than null, so the lookup in ModuleAvailable simply finds
            // no entry.
            Modules = new Dictionary<string, ModuleInfo>();
        }

        /// <summary>
        /// True when a valid licence is loaded and lists the module with an expiry not yet passed.
        /// </summary>
        public static bool ModuleAvailable(string module)
        {
            ModuleInfo info;
            // The order of these checks matters: a null module or null Modules returns false
            // before TryGetValue runs, which would throw on a null key. The expiry test is
            // inclusive, so a module whose expiry equals Now is still available and one a second
            // earlier is not.
            return FoundValidLicense && module != null && Modules != null
                && Modules.TryGetValue(module, out info) && DateTime.Now <= info.Expires;
        }

        /// <summary>
        /// Checks licence text on its own. It uses the same key and the same whole-document rule as
        /// ValidateLicense, but loads no fields and changes no state. If the text has no Signature
        /// element, the indexer yields null and SignedXml.LoadXml throws on it.
        /// </summary>
        public static bool CheckSignature(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            RSACryptoServiceProvider key = new RSACryptoServiceProvider();
            key.FromXmlString(publicKey);

            SignedXml verifier = new SignedXml(doc);
            // Only the first Signature element in the XML-DSig namespace is read; any later ones
            // are ignored.
            XmlNode xnode = doc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0];
            verifier.LoadXml((XmlElement)xnode);

            // CheckSignature alone proves only that the referenced content is intact.
            // SignatureCoversDocument also requires that content to be the entire document, so a
            // valid signature over just one element is not accepted.
            return verifier.CheckSignature(key) && SignatureCoversDocument(verifier, doc);
        }

        /// <summary>
        /// Returns true if some reference covers the whole document. An empty URI means the entire
        /// document, and a '#id' URI counts only if that id resolves to the root element;
        /// references without a URI are skipped. Example: a single reference '#lic' on a root
        /// element carrying that id returns true, but if '#lic' names a child element and there is
        /// no other reference, the result is false.
        /// </summary>
        private static bool SignatureCoversDocument(SignedXml verifier, XmlDocument doc)
        {
            foreach (Reference reference in verifier.SignedInfo.References)
            {
                string uri = reference.Uri;
                if (uri == null)
                    continue;
                if (uri.Length == 0)
                    return true;
                if (uri[0] == '#' && doc.DocumentElement != null &&
                    verifier.GetIdElement(doc, uri.Substring(1)) == doc.DocumentElement)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs its checks in the order signature, machine, product, expiry. The first failing
        /// check decides the outcome, and FoundValidLicense is set only when all four pass.
        /// </summary>
        private static void ValidateLicense(XmlDocument licenseDoc, string product)
        {
            // license must be signed
            RSACryptoServiceProvider key = new RSACryptoServiceProvider();
            key.FromXmlString(publicKey);

            var verifier = new SignedXml(licenseDoc);
            XmlNode xnode = licenseDoc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0];
            verifier.LoadXml((XmlElement)xnode);

            // A bad signature sets no ErrorMessage, so callers see only that no valid license was
            // found (FoundValidLicense was cleared by the load), and any earlier message remains.
            if (verifier.CheckSignature(key) && SignatureCoversDocument(verifier, licenseDoc))
            {
                // The fields and Modules are copied before the machine, product and expiry checks.
                // So after a correctly signed but rejected licence they describe that licence
                // while FoundValidLicense stays false. Missing elements or unreadable dates throw
                // from here.
                LoadLicenseDetails(licenseDoc);

                // LicenseHID must be valid
                if (FingerPrint.IsValid(LicenseHID) || LicenseHID == "ANY")
                {
                    // LicenseProductName must match or be ANY
                    if (product == LicenseProductName || LicenseProductName == "ANY")
                    {
                        // Compares inclusively against local time, so an expiry equal to Now still
                        // counts as valid.
                        if (DateTime.Now <= LicenseExpiryDate)
                        {
                            FoundValidLicense = true;
                            return;
                        }
                        else
                        {
                            ErrorMessage = "License has expired";
                            return;
                        }
                    }
                }
                // Reached when the machine check or the product check fails; an expired licence
                // has already returned above.
                ErrorMessage = "License is corrupt or invalid";
            }
        }

        /// <summary>
        /// Copies the signed document into the static fields. The XPath 'license' is relative to
        /// the document node, so the root element must be named license. Every element except
        /// customerkey is required: for a missing one SelectSingleNode returns null and the
        /// InnerText access throws.
        /// </summary>
        private static void LoadLicenseDetails(XmlDocument doc)
        {
            XmlElement license = (XmlElement)doc.SelectSingleNode("license");
            LicenseHID = license.SelectSingleNode("hid").InnerText;
            // The invariant culture makes parsing independent of the machine's regional settings.
            // A string it cannot read throws FormatException.
            LicenseIssueDate = DateTime.Parse(license.SelectSingleNode("issuedate").InnerText, 
                System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat);
            LicenseExpiryDate = DateTime.Parse(license.SelectSingleNode("expirydate").InnerText, 
                System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat);

            LicenseProductName = license.SelectSingleNode("product").SelectSingleNode("name").InnerText;
            LicenseProductVersion = license.SelectSingleNode("product").SelectSingleNode("version").InnerText;
            LicenseeName = license.SelectSingleNode("licensee").SelectSingleNode("contact").InnerText;
            LicenseeCompany = license.SelectSingleNode("licensee").SelectSingleNode("company").InnerText;
            LicenseType = license.SelectSingleNode("type").InnerText;
            LicenseKey = license.SelectSingleNode("customerkey")?.InnerText;

            // A new dictionary, so modules from an earlier licence do not survive into this one.
            Modules = new Dictionary<string, ModuleInfo>();
            foreach (XmlElement module in license.SelectNodes("modules/module"))
            {
                // Dictionary.Add throws ArgumentException on a repeated id, so two module elements
                // sharing an id make the whole load fail. A missing or unreadable expires
                // attribute makes DateTime.Parse throw.
                Modules.Add(module.GetAttribute("id"), new ModuleInfo()
                    {
                            Id = module.GetAttribute("id"),
                            Expires = DateTime.Parse(module.GetAttribute("expires"), 
                                System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat)
                    });
            }
        }


        /// <summary>
        /// operation:  logon
        /// </summary>
        public static bool AutoLogon()
        {
            string username = Environment.UserName;

            return false;
        }

        /// <summary>
        /// Posts the credentials as JSON and blocks until the reply arrives. A non-success status
        /// throws. On success the token is kept and becomes the Access-Token default header for
        /// every later request.
        /// </summary>
        public static AuthenticationResponse Login(string username, string password)
        {
            AuthenticationRequest request = new AuthenticationRequest();
            request.Username = username;
            request.Password = password;

            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/security/login", request).Result;

            if (!response.IsSuccessStatusCode)
                throw new Exception("Login failed");

            authenticationResponse = response.Content.ReadAsAsync<AuthenticationResponse>().Result;
            
            // The old header is removed first; Add appends values, so a second login would
            // otherwise send two tokens.
            httpClient.DefaultRequestHeaders.Remove("Access-Token");
            httpClient.DefaultRequestHeaders.Add("Access-Token", authenticationResponse.AccessToken);

            return authenticationResponse;
        }

        /// <summary>
        /// Sends the contact e-mail registered for the licence key to the service
        /// (LicenseRepository.RegisterContact on its side).
        /// </summary>
        public static void RegisterLicenseContact(string key, string contactEmail, string serialNumber = null)
        {
            // SerialNumber is sent as null when the caller omits it. The method returns nothing,
            // so ErrorMessage is the only sign of a failure.
            RegisterContactRequest request = new RegisterContactRequest() { Key = key, ContactEmail = contactEmail, SerialNumber = serialNumber };
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/licenses/registercontact", request).Result;
            if (!response.IsSuccessStatusCode)
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
        }

        public static void Logout()
        {
            // Requires an earlier successful Login, because authenticationResponse is read without
            // a null check. The token is posted as the JSON body, the reply is not examined, and
            // the Access-Token header stays set.
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/security/logout", authenticationResponse.AccessToken).Result;
        }

        /// <summary>
        /// Like the other list methods, it sends a GET, deserializes the JSON body on success, and
        /// otherwise stores the body text in ErrorMessage and returns null. Null therefore means
        /// the call failed, not that the list is empty.
        /// </summary>
        public static IEnumerable<Product> ListProducts()
        {
            HttpResponseMessage response = httpClient.GetAsync("api/products/listproducts").Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<IEnumerable<Product>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        public static IEnumerable<Module> ListModules()
        {
            HttpResponseMessage response = httpClient.GetAsync("api/products/listmodules").Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<IEnumerable<Module>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }


        /// <summary>
        /// Model.LicenseType is written out in full because, inside this class, the bare name
        /// LicenseType refers to the static string field.
        /// </summary>
        public static IEnumerable<Model.LicenseType> ListLicenseTypes()
        {
            HttpResponseMessage response = httpClient.GetAsync("api/licensetypes/listlicensetypes").Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<IEnumerable<Model.LicenseType>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }


        public static IEnumerable<Model.License> ListLicenses()
        {
            HttpResponseMessage response = httpClient.GetAsync("api/licenses/listlicenses").Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<IEnumerable<Model.License>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }


        /// <summary>
        /// Only the id is posted, so the JSON body is a bare number.
        /// </summary>
        public static License GetLicense(int id)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/licenses/GetLicense", id).Result;
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadAsAsync<License>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }


        public static IEnumerable<LicensedModule> ListLicensedModules(License license)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/licenses/ListLicensedModules", license).Result;
            if (response.IsSuccessStatusCode)
            {
                // The reply is wrapped in ActionResult. When Success is false the method returns
                // null, just as for an HTTP failure, but it leaves ErrorMessage unchanged and
                // drops the reply's Message.
                var result = response.Content.ReadAsAsync<ActionResult<IEnumerable<LicensedModule>>>().Result;
                if (result.Success)
                    return result.Value;
                else
                    return null;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }


        /// <summary>
        /// operation:  AquireLicense
        /// </summary>
        /// <param name="key"></param>
        public static string AquireLicense(string key)
        {
            // Tries each identifier returned by FingerPrint.Value, in the order given, and returns
            // the first licence text that is not blank. It returns null when every identifier
            // fails or the list is empty.
            List<string> HIDs = FingerPrint.Value();
            logger.Trace("AquireLicense got {0} HIDs to check", HIDs.Count);
            foreach (var hid in HIDs)
            {
                logger.Trace("trying to get license for HID {0}", hid);
                LicenseRequest request = new LicenseRequest() { Key = key, Hid = hid };
                HttpResponseMessage response = httpClient.PostAsJsonAsync("api/licenses/aquirelicense", request).Result;
                if (response.IsSuccessStatusCode)
                {
                    var license = response.Content.ReadAsStringAsync().Result;
                    // The body is a JSON string, so deserializing it removes the surrounding
                    // quotes and escapes. A JSON null gives null and the loop moves on to the next
                    // identifier.
                    license = JsonConvert.DeserializeObject<String>(license);
                    if (!String.IsNullOrWhiteSpace(license))
                    {
                        return license;
                    }
                    else
                        logger.Trace("ups did get '{0}'", license);
                }
                else
                {
                    logger.Trace("response {0}", response);
                }
                // Reached both after a non-success status and after a blank licence, so
                // ErrorMessage always holds the body of the latest failed attempt.
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
            }
            return null;
        }

        //testing
        public static string AquireLicense(string key, string testMachineId)
        {
            // Sends a single request for the given identifier instead of the local ones. It
            // returns the body as it arrives, still JSON-quoted, unlike the overload above.
            var hid = testMachineId;
            LicenseRequest request = new LicenseRequest() { Key = key, Hid = hid };

            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/licenses/aquirelicense", request).Result;
            if (response.IsSuccessStatusCode)
            {
                var license = response.Content.ReadAsStringAsync().Result;
                return license;
            }
            ErrorMessage = response.Content.ReadAsStringAsync().Result;
            return null;
        }

        /// <summary>
        /// operation:  ReleaseLicense
        /// </summary>
        /// <param name="key"></param>
        public static bool ReleaseLicense(string key)
        {
            // Tries each local identifier and returns true at the first reply that deserializes to
            // true. A successful reply of false counts as a failure and also puts its body in
            // ErrorMessage.
            foreach (var hid in FingerPrint.Value())
            {
                LicenseRequest request = new LicenseRequest() { Key = key, Hid = hid };

                HttpResponseMessage response = httpClient.PostAsJsonAsync("api/licenses/releaselicense", request).Result;
                if (response.IsSuccessStatusCode)
                {
                    bool result = response.Content.ReadAsAsync<bool>().Result;
                    if (result)
                        return result;
                }
                ErrorMessage = response.Content.ReadAsStringAsync().Result;

            }
            return false;
        }

        public static IEnumerable<Client> ListClients()
        {
            HttpResponseMessage response = httpClient.GetAsync("api/clients/listclients").Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<IEnumerable<Client>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        public static IEnumerable<Distributor> ListDistributors()
        {
            HttpResponseMessage response = httpClient.GetAsync("api/clients/listdistributors").Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<IEnumerable<Distributor>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }


        public static IEnumerable<Model.Role> ListRoles()
        {
            HttpResponseMessage response = httpClient.GetAsync("api/security/listroles").Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<IEnumerable<Model.Role>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }
        /// <summary>
        /// Posts the user to the same path that the overload above reads with a GET, so the two
        /// differ only in method and body.
        /// </summary>
        public static IEnumerable<Model.Role> ListRoles(Model.User user)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/security/listroles", user).Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<IEnumerable<Model.Role>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }


        /// <summary>
        /// Returns the service's ActionResult as it is. Null means the HTTP call failed; a reply
        /// with Success false is returned for the caller to inspect.
        /// </summary>
        public static Model.ActionResult<Model.User> AddUser(Model.User user)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/security/adduser", user).Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<Model.ActionResult<Model.User>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        public static Model.ActionResult<Model.User> UpdateUser(Model.User user)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/security/updateuser", user).Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<Model.ActionResult<Model.User>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        /// <summary>
        /// Returns nothing, so a failure shows only in ErrorMessage; DisableAdmin works the same
        /// way.
        /// </summary>
        public static void EnableAdmin(Model.User user)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/security/enableadmin", user).Result;
            if (!response.IsSuccessStatusCode)
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
            }
        }

        public static void DisableAdmin(Model.User user)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/security/disableadmin", user).Result;
            if (!response.IsSuccessStatusCode)
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
            }
        }

        public static IEnumerable<Model.User> ListUsers()
        {
            HttpResponseMessage response = httpClient.GetAsync("api/security/listusers").Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<IEnumerable<Model.User>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        /// <summary>
        /// Once the licence update succeeds, each listed module is sent as a separate
        /// LicensedModule request, and the update's own Success flag is not checked first. The
        /// results of those requests are ignored apart from ErrorMessage, and the update's result
        /// is returned either way.
        /// </summary>
        public static Model.ActionResult<Model.License> UpdateLicense(Model.License license, List<Model.Module> licensedModules)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/licenses/updatelicense", license).Result;
            if (response.IsSuccessStatusCode)
            {
                var value = response.Content.ReadAsAsync<Model.ActionResult<Model.License>>().Result;

                foreach (var module in licensedModules)
                {
                    var item = new Model.LicensedModule();
                    item.LicenseId = license.Id;
                    item.ModuleId = module.Id;
                    // Every module gets the licence-wide expiry date; no per-module date is taken
                    // from the Module objects.
                    item.ExpiryDate = license.ExpiryDate;

                    AddLicensedModule(item);
                }

                return value;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        public static Model.ActionResult<Model.License> AddLicense(Model.License license)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/licenses/addlicense", license).Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<Model.ActionResult<Model.License>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }


        public static Model.ActionResult<Model.Client> AddClient(Model.Client client)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/clients/addclient", client).Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<Model.ActionResult<Model.Client>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        public static Model.ActionResult<Distributor> AddDistributor(Distributor distributor)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/clients/adddistributor", distributor).Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<Model.ActionResult<Model.Distributor>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        public static Model.ActionResult<Model.Client> UpdateClient(Model.Client client)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/clients/updateclient", client).Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<Model.ActionResult<Model.Client>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        public static Model.ActionResult<Model.Distributor> UpdateDistributor(Model.Distributor distributor)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/clients/updatedistributor", distributor).Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<Model.ActionResult<Model.Distributor>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        public static Model.ActionResult<Model.Product> AddProduct(Model.Product product)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/products/addproduct", product).Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<Model.ActionResult<Model.Product>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        /// <summary>
        /// Removals are sent before additions, each as a separate request. Each added module is
        /// given the product's id before it is sent, which changes the caller's Module objects. The
        /// results of the module calls are ignored apart from ErrorMessage.
        /// </summary>
        public static Model.ActionResult<Model.Product> UpdateProduct(Model.Product product, List<Model.Module> addedModules, List<Model.Module> removedModules)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/products/updateproduct", product).Result;
            if (response.IsSuccessStatusCode)
            {
                var value = response.Content.ReadAsAsync<Model.ActionResult<Model.Product>>().Result;

                foreach (var module in removedModules)
                    RemoveModule(module);        
                foreach (var module in addedModules)
                {
                    module.ProductId = product.Id;
                    AddModule(module);
                }
                return value;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        public static Model.ActionResult<Model.Module> AddModule(Model.Module module)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/products/addmodule", module).Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<Model.ActionResult<Model.Module>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        public static Model.ActionResult<Model.Module> RemoveModule(Model.Module module)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/products/removemodule", module).Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<Model.ActionResult<Model.Module>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        public static Model.ActionResult<Model.LicensedModule> AddLicensedModule(Model.LicensedModule licensedModule)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/licenses/addlicensedmodule", licensedModule).Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<Model.ActionResult<Model.LicensedModule>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        /// <summary>
        /// This overload posts the product to the same path that the parameterless ListModules
        /// reads with a GET.
        /// </summary>
        public static IEnumerable<Model.Module> ListModules(Model.Product product)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/products/listmodules", product).Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<IEnumerable<Model.Module>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }

        /// <summary>
        /// Writes a new 2048-bit RSA key to filename as XML, private parameters included, replacing
        /// any file already there. Validation in this class uses only the embedded public key, so
        /// licences signed with the new key fail the signature checks.
        /// </summary>
        public static void GenerateKeyPair(string filename)
        {
            var rsaKey = new RSACryptoServiceProvider(2048);
            File.WriteAllText(filename, rsaKey.ToXmlString(true));
        }

        /// <summary>
        /// Follows the add pattern: null means the HTTP call failed, and otherwise the service's
        /// ActionResult is returned unchanged.
        /// </summary>
        public static Model.ActionResult<Audit> AddAudit(Audit audit)
        {
            HttpResponseMessage response = httpClient.PostAsJsonAsync("api/audits/addaudit", audit).Result;
            if (response.IsSuccessStatusCode)
            {
                return
                    response.Content.ReadAsAsync<Model.ActionResult<Audit>>().Result;
            }
            else
            {
                ErrorMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
        }
    }
}
