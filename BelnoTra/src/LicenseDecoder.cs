using System;
using System.Xml;

namespace BelnoTra
{
    public class LicenseDecoder
    {
        /// <summary>
        /// Decodes a ElvatroMagaCS licence. The Body text must match the signed hash in
        /// Verify/EncodedHash before it is decrypted. The expiry comes from the encrypted DEImage
        /// attribute on the ElvatroMagaCS Program node, while identity and policy come from the
        /// decrypted body.
        /// </summary>
        private static ElvatroMagaInfo DecodeElvatroMaga(XmlDocument doc)
        {
            ElvatroMagaInfo info = new ElvatroMagaInfo();
            XmlNode nodeBody = doc.SelectSingleNode("//Body");
            if (nodeBody == null) throw new Exception("Licenza non valida");
            XmlNode nodeVerify = doc.SelectSingleNode("//Verify");
            if (nodeVerify == null) throw new Exception("Licenza non valida");
            string body = nodeBody.InnerText;
            string encHash = nodeVerify.Attributes["EncodedHash"].Value;
            CryptoLicPbMgr a = new CryptoLicPbMgr();
            string hash1 = a.ComputeHash(body);
            string hash = a.RSA_Sign_Decode(encHash);
            // If the hash does not match, the check is retried with a fresh manager in Legacy
            // mode. Only if both modes fail is the licence rejected. Whichever manager succeeded
            // stays in "a" and is used to decrypt everything below, so the decryption mode always
            // matches the signature mode.
            if (hash1 != hash)
            {
                a = new CryptoLicPbMgr();
                a.Legacy = true;
                string hasha = a.ComputeHash(body);
                hash = a.RSA_Sign_Decode(encHash);
                if (hasha != hash) throw new Exception("Licenza non valida");
            }
            // Decryption happens only after the hash check has passed on one of the two paths.
            string strl = a.RSA_Crypto_Decode(body);
            XmlDocument docLic = new XmlDocument();
            docLic.LoadXml(strl);
            // The DEImage attribute is read from the outer, signed document, not from the
            // decrypted body. A missing Program node or attribute ends in a NullReferenceException
            // rather than the "Licenza non valida" message.
            string DE = doc.SelectSingleNode("//Program[@KeyName='ElvatroMagaCS']").Attributes["DEImage"].InnerText;
            DE = a.RSA_Crypto_Decode(DE);
            XmlDocument docDE = new XmlDocument();
            docDE.LoadXml(DE);
            XmlNode node = null;
            XmlAttribute attr = null;
            node = docDE.SelectSingleNode("/DEImage/DEItem");
            if (node == null) throw new Exception("Licenza non valida");
            // The date is built from three separate integer attributes. A missing attribute,
            // non-numeric text or an impossible date such as mm="13" throws instead of producing a
            // date.
            info.endDate = new DateTime(int.Parse(node.Attributes["yyyy"].Value), int.Parse(node.Attributes["mm"].Value), int.Parse(node.Attributes["dd"].Value));
            node = docLic.SelectSingleNode("/LicenseBody/Program/Identity");
            if (node == null) throw new Exception("Licenza non valida");
            attr = node.Attributes["BaseIdentity"];
            // The second argument is 1 for the volume identity and 0 for the disk and CPU serials.
            // Any attribute that is absent leaves that field at its default, so the licence is
            // then not bound to that piece of hardware.
            if (attr != null) info.AuthVolumeSerial = a.GetLicInstCode(attr.Value, 1, false);
            attr = node.Attributes["HDSerial"];
            if (attr != null) info.AuthHDSerial = a.GetLicInstCode(attr.Value, 0, false);
            attr = node.Attributes["CPUSerial"];
            if (attr != null) info.AuthCPUSerial = a.GetLicInstCode(attr.Value, 0, false);
            node = docLic.SelectSingleNode("/LicenseBody/Program/Policy");
            if (node == null) throw new Exception("Licenza non valida");
            attr = node.Attributes["PowerUser"];
            if (attr != null) info.PowerUser = attr.Value;
            attr = node.Attributes["Intestazione"];
            if (attr != null) info.Intestazione = attr.Value;
            attr = node.Attributes["IntestazioneBreve"];
            if (attr != null) info.IntestazioneBreve = attr.Value;
            attr = node.Attributes["Importazione"];
            // Feature flags are on for any value other than the exact string "0". For example "1",
            // "yes" and "" all enable the feature, and an absent attribute leaves the default.
            if (attr != null) info.Importazione = (attr.Value != "0");
            attr = node.Attributes["BarCodeAbilitato"];
            if (attr != null) info.BarCodeAbilitato = (attr.Value != "0");
            attr = node.Attributes["OrdiniFornitori"];
            if (attr != null) info.OrdiniFornitori = (attr.Value != "0");
            attr = node.Attributes["EsportazionePDF"];
            if (attr != null) info.EsportazionePDF = (attr.Value != "0");
            attr = node.Attributes["Semilavorati"];
            if (attr != null) info.Semilavorati = (attr.Value != "0");
            return info;
        }

        /// <summary>
        /// Reads only the ProgramName from a LicenseContainer document so that DecodeUnknown can
        /// pick the right decoder. It returns null when the Auth node has no ProgramName.
        /// </summary>
        private static string SimpleLicenseProbing(XmlDocument doc)
        {
            string licensedProductName = null;
            XmlDocument docAuthorization = new XmlDocument();
            string license = doc.DocumentElement.Attributes["License"].Value;
            string sign = doc.DocumentElement.Attributes["Sign"].Value;
            // When the DSA signature over the License attribute fails, nothing is decrypted and
            // docAuthorization stays empty. The //Auth lookup then finds nothing and the licence
            // is rejected, so a bad signature and a missing Auth node throw the same error.
            if (AuthCheckPubLib.DSAVerifyHash(AuthCheckPubLib.ComputeHash(license), sign))
            {
                string authorization = AuthCheckPubLib.DecryptData(license);
                docAuthorization.LoadXml(authorization);
            }
            XmlNode node = docAuthorization.SelectSingleNode("//Auth");
            if (node == null) throw new Exception("Licenza non valida");
            XmlAttribute attr = node.Attributes["ProgramName"];
            if (attr != null) licensedProductName = attr.Value;
            return licensedProductName;
        }


        /// <summary>
        /// Decodes a ElvatroFidelity licence using the same signed-body scheme, the same Legacy
        /// fallback and the same DEImage expiry handling as ElvatroMagaCS. Only the set of policy
        /// flags differs.
        /// </summary>
        private static ElvatroFidelityInfo DecodeElvatroFidelity(XmlDocument doc)
        {
            ElvatroFidelityInfo info = new ElvatroFidelityInfo();
            XmlNode nodeBody = doc.SelectSingleNode("//Body");
            if (nodeBody == null) throw new Exception("Licenza non valida");
            XmlNode nodeVerify = doc.SelectSingleNode("//Verify");
            if (nodeVerify == null) throw new Exception("Licenza non valida");
            string body = nodeBody.InnerText;
            string encHash = nodeVerify.Attributes["EncodedHash"].Value;
            CryptoLicPbMgr a = new CryptoLicPbMgr();
            string hash1 = a.ComputeHash(body);
            string hash = a.RSA_Sign_Decode(encHash);
            // Retries with the Legacy algorithm. The manager that verified the hash is the one
            // used for decryption.
            if (hash1 != hash)
            {
                a = new CryptoLicPbMgr();
                a.Legacy = true;
                string hasha = a.ComputeHash(body);
                hash = a.RSA_Sign_Decode(encHash);
                if (hasha != hash) throw new Exception("Licenza non valida");
            }
            string strl = a.RSA_Crypto_Decode(body);
            XmlDocument docLic = new XmlDocument();
            docLic.LoadXml(strl);
            // The XPath is keyed on ElvatroFidelity. A document whose Program has another KeyName
            // fails here with a NullReferenceException.
            string DE = doc.SelectSingleNode("//Program[@KeyName='ElvatroFidelity']").Attributes["DEImage"].InnerText;
            DE = a.RSA_Crypto_Decode(DE);
            XmlDocument docDE = new XmlDocument();
            docDE.LoadXml(DE);
            XmlNode node = null;
            XmlAttribute attr = null;
            node = docDE.SelectSingleNode("/DEImage/DEItem");
            if (node == null) throw new Exception("Licenza non valida");
            info.endDate = new DateTime(int.Parse(node.Attributes["yyyy"].Value), int.Parse(node.Attributes["mm"].Value), int.Parse(node.Attributes["dd"].Value));
            node = docLic.SelectSingleNode("/LicenseBody/Program/Identity");
            if (node == null) throw new Exception("Licenza non valida");
            attr = node.Attributes["BaseIdentity"];
            if (attr != null) info.AuthVolumeSerial = a.GetLicInstCode(attr.Value, 1, false);
            attr = node.Attributes["HDSerial"];
            if (attr != null) info.AuthHDSerial = a.GetLicInstCode(attr.Value, 0, false);
            attr = node.Attributes["CPUSerial"];
            if (attr != null) info.AuthCPUSerial = a.GetLicInstCode(attr.Value, 0, false);
            node = docLic.SelectSingleNode("/LicenseBody/Program/Policy");
            if (node == null) throw new Exception("Licenza non valida");
            attr = node.Attributes["PowerUser"];
            if (attr != null) info.PowerUser = attr.Value;
            attr = node.Attributes["Intestazione"];
            if (attr != null) info.Intestazione = attr.Value;
            attr = node.Attributes["IntestazioneBreve"];
            if (attr != null) info.IntestazioneBreve = attr.Value;
            attr = node.Attributes["InterfacciamentoElvatro"];
            if (attr != null) info.InterfacciamentoElvatro = (attr.Value != "0");
            attr = node.Attributes["LettoreSeriale"];
            if (attr != null) info.LettoreSeriale = (attr.Value != "0");
            attr = node.Attributes["GestioneCodiciSerialiPerAssociazione"];
            if (attr != null) info.GestioneCodiciSerialiPerAssociazione = (attr.Value != "0");
            attr = node.Attributes["GestioneCISACard"];
            if (attr != null) info.GestioneCISACard = (attr.Value != "0");
            attr = node.Attributes["RicicloCard"];
            if (attr != null) info.RicicloCard = (attr.Value != "0");
            attr = node.Attributes["EmailManager"];
            if (attr != null) info.EmailManager = (attr.Value != "0");
            attr = node.Attributes["StampeConElvatroECR"];
            if (attr != null) info.StampeConElvatroECR = (attr.Value != "0");
            attr = node.Attributes["AbilitaHotel"];
            if (attr != null) info.AbilitaHotel = (attr.Value != "0");
            return info;
        }


        /// <summary>
        /// Decodes a LicenseContainer licence for ElvatroBookings. The License attribute holds the
        /// encrypted authorization and Sign holds its DSA signature. Hardware codes are copied as
        /// stored, without passing through GetLicInstCode.
        /// </summary>
        private static ElvatroBookingsInfo DecodeElvatroBookings(XmlDocument doc)
        {
            ElvatroBookingsInfo info = new ElvatroBookingsInfo();
            XmlDocument docAuthorization = new XmlDocument();
            string license = doc.DocumentElement.Attributes["License"].Value;
            string sign = doc.DocumentElement.Attributes["Sign"].Value;
            // Decryption runs only after the signature has been verified. On failure the empty
            // document makes the //Auth check below throw.
            if (AuthCheckPubLib.DSAVerifyHash(AuthCheckPubLib.ComputeHash(license), sign))
            {
                string authorization = AuthCheckPubLib.DecryptData(license);
                docAuthorization.LoadXml(authorization);
            }
            XmlNode node = docAuthorization.SelectSingleNode("//Auth");
            if (node == null) throw new Exception("Licenza non valida");
            XmlAttribute attr = node.Attributes["VolumeSerialInstCode"];
            if (attr != null) info.AuthVolumeSerial = attr.Value;
            attr = node.Attributes["HDSerialInstCode"];
            if (attr != null) info.AuthHDSerial = attr.Value;
            attr = node.Attributes["CPUSerialInstCode"];
            if (attr != null) info.AuthCPUSerial = attr.Value;
            XmlNode nodeP = docAuthorization.SelectSingleNode("//Policy");
            if (nodeP == null) throw new Exception("Licenza non valida");
            attr = nodeP.Attributes["DeadlineDemo"];
            // DeadlineDemo is dd/MM/yyyy in the invariant culture, as LicenseGenerator.ElvatroBookings
            // writes it. Without the attribute, endDate keeps its default value.
            if (attr != null) info.endDate = DateTime.ParseExact(attr.Value, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            attr = nodeP.Attributes["Contratti"];
            if (attr != null) info.bContratti = (attr.Value != "0");
            attr = nodeP.Attributes["ContrattiAccordi"];
            if (attr != null) info.bContrattiAccordi = (attr.Value != "0");
            attr = nodeP.Attributes["StampeA4"];
            if (attr != null) info.bStampeA4 = (attr.Value != "0");
            attr = nodeP.Attributes["StampeCompatte"];
            if (attr != null) info.bStampeCompatte = (attr.Value != "0");
            attr = nodeP.Attributes["InterfacciamentoElvatro"];
            if (attr != null) info.bElvatro = (attr.Value != "0");
            return info;
        }


        /// <summary>
        /// Same container scheme as ElvatroBookings. The only policy flag read is
        /// EnableDeviceAndroid.
        /// </summary>
        private static ElvatroMobileServerInfo DecodeElvatroMobileServer(XmlDocument doc)
        {
            ElvatroMobileServerInfo info = new ElvatroMobileServerInfo();
            XmlDocument docAuthorization = new XmlDocument();
            string license = doc.DocumentElement.Attributes["License"].Value;
            string sign = doc.DocumentElement.Attributes["Sign"].Value;
            if (AuthCheckPubLib.DSAVerifyHash(AuthCheckPubLib.ComputeHash(license), sign))
            {
                string authorization = AuthCheckPubLib.DecryptData(license);
                docAuthorization.LoadXml(authorization);
            }
            XmlNode node = docAuthorization.SelectSingleNode("//Auth");
            if (node == null) throw new Exception("Licenza non valida");
            XmlAttribute attr = node.Attributes["VolumeSerialInstCode"];
            if (attr != null) info.AuthVolumeSerial = attr.Value;
            attr = node.Attributes["HDSerialInstCode"];
            if (attr != null) info.AuthHDSerial = attr.Value;
            attr = node.Attributes["CPUSerialInstCode"];
            if (attr != null) info.AuthCPUSerial = attr.Value;
            XmlNode nodeP = docAuthorization.SelectSingleNode("//Policy");
            if (nodeP == null) throw new Exception("Licenza non valida");
            attr = nodeP.Attributes["EnableDeviceAndroid"];
            if (attr != null) info.EnableDeviceAndroid = (attr.Value != "0");
            return info;
        }

        /// <summary>
        /// Only the signature and hardware codes are used. The Policy node must still be present,
        /// or the licence is rejected.
        /// </summary>
        private static ElvatroDisplayInfo DecodeElvatroDisplay(XmlDocument doc)
        {
            ElvatroDisplayInfo info = new ElvatroDisplayInfo();
            XmlDocument docAuthorization = new XmlDocument();
            string license = doc.DocumentElement.Attributes["License"].Value;
            string sign = doc.DocumentElement.Attributes["Sign"].Value;
            if (AuthCheckPubLib.DSAVerifyHash(AuthCheckPubLib.ComputeHash(license), sign))
            {
                string authorization = AuthCheckPubLib.DecryptData(license);
                docAuthorization.LoadXml(authorization);
            }
            XmlNode node = docAuthorization.SelectSingleNode("//Auth");
            if (node == null) throw new Exception("Licenza non valida");
            XmlAttribute attr = node.Attributes["VolumeSerialInstCode"];
            if (attr != null) info.AuthVolumeSerial = attr.Value;
            attr = node.Attributes["HDSerialInstCode"];
            if (attr != null) info.AuthHDSerial = attr.Value;
            attr = node.Attributes["CPUSerialInstCode"];
            if (attr != null) info.AuthCPUSerial = attr.Value;
            XmlNode nodeP = docAuthorization.SelectSingleNode("//Policy");
            if (nodeP == null) throw new Exception("Licenza non valida");
            return info;
        }

        /// <summary>
        /// Same as ElvatroDisplay: hardware codes only, with a required Policy node.
        /// </summary>
        private static ElvatroVideoPrinterInfo DecodeElvatroVideoPrinter(XmlDocument doc)
        {
            ElvatroVideoPrinterInfo info = new ElvatroVideoPrinterInfo();
            XmlDocument docAuthorization = new XmlDocument();
            string license = doc.DocumentElement.Attributes["License"].Value;
            string sign = doc.DocumentElement.Attributes["Sign"].Value;
            if (AuthCheckPubLib.DSAVerifyHash(AuthCheckPubLib.ComputeHash(license), sign))
            {
                string authorization = AuthCheckPubLib.DecryptData(license);
                docAuthorization.LoadXml(authorization);
            }
            XmlNode node = docAuthorization.SelectSingleNode("//Auth");
            if (node == null) throw new Exception("Licenza non valida");
            XmlAttribute attr = node.Attributes["VolumeSerialInstCode"];
            if (attr != null) info.AuthVolumeSerial = attr.Value;
            attr = node.Attributes["HDSerialInstCode"];
            if (attr != null) info.AuthHDSerial = attr.Value;
            attr = node.Attributes["CPUSerialInstCode"];
            if (attr != null) info.AuthCPUSerial = attr.Value;
            XmlNode nodeP = docAuthorization.SelectSingleNode("//Policy");
            if (nodeP == null) throw new Exception("Licenza non valida");
            return info;
        }

        /// <summary>
        /// Same as ElvatroDisplay: hardware codes only, with a required Policy node.
        /// </summary>
        private static ElvatroMoneyInfo DecodeElvatroMoney(XmlDocument doc)
        {
            ElvatroMoneyInfo info = new ElvatroMoneyInfo();
            XmlDocument docAuthorization = new XmlDocument();
            string license = doc.DocumentElement.Attributes["License"].Value;
            string sign = doc.DocumentElement.Attributes["Sign"].Value;
            if (AuthCheckPubLib.DSAVerifyHash(AuthCheckPubLib.ComputeHash(license), sign))
            {
                string authorization = AuthCheckPubLib.DecryptData(license);
                docAuthorization.LoadXml(authorization);
            }
            XmlNode node = docAuthorization.SelectSingleNode("//Auth");
            if (node == null) throw new Exception("Licenza non valida");
            XmlAttribute attr = node.Attributes["VolumeSerialInstCode"];
            if (attr != null) info.AuthVolumeSerial = attr.Value;
            attr = node.Attributes["HDSerialInstCode"];
            if (attr != null) info.AuthHDSerial = attr.Value;
            attr = node.Attributes["CPUSerialInstCode"];
            if (attr != null) info.AuthCPUSerial = attr.Value;
            XmlNode nodeP = docAuthorization.SelectSingleNode("//Policy");
            if (nodeP == null) throw new Exception("Licenza non valida");
            return info;
        }

        /// <summary>
        /// Decodes a ElvatroCS licence with the signed-body scheme. Unlike the other body decoders,
        /// it also records whether the Legacy algorithm was the one that verified.
        /// </summary>
        private static ElvatroInfo DecodeElvatroCS(XmlDocument doc)
        {
            ElvatroInfo info = new ElvatroInfo();
            XmlNode nodeBody = doc.SelectSingleNode("//Body");
            if (nodeBody == null) throw new Exception("Licenza non valida");
            XmlNode nodeVerify = doc.SelectSingleNode("//Verify");
            if (nodeVerify == null) throw new Exception("Licenza non valida");
            string body = nodeBody.InnerText;
            string encHash = nodeVerify.Attributes["EncodedHash"].Value;
            CryptoLicPbMgr a = new CryptoLicPbMgr();
            string hash1 = a.ComputeHash(body);
            string hash = a.RSA_Sign_Decode(encHash);
            if (hash1 != hash)
            {
                a = new CryptoLicPbMgr();
                a.Legacy = true;
                string hasha = a.ComputeHash(body);
                hash = a.RSA_Sign_Decode(encHash);
                if (hasha != hash) throw new Exception("Licenza non valida");
            }
            string strl = a.RSA_Crypto_Decode(body);
            XmlDocument docLic = new XmlDocument();
            docLic.LoadXml(strl);
            string DE = doc.SelectSingleNode("//Program[@KeyName='ElvatroCS']").Attributes["DEImage"].InnerText;
            DE = a.RSA_Crypto_Decode(DE);
            XmlDocument docDE = new XmlDocument();
            docDE.LoadXml(DE);
            XmlNode node = null;
            XmlAttribute attr = null;
            // This must be read after verification, because "a" may have been replaced by the
            // Legacy manager.
            info.useLegacyAlgorythm = a.Legacy;
            node = docDE.SelectSingleNode("/DEImage/DEItem");
            if (node == null) throw new Exception("Licenza non valida");
            info.endDate = new DateTime(int.Parse(node.Attributes["yyyy"].Value), int.Parse(node.Attributes["mm"].Value), int.Parse(node.Attributes["dd"].Value));
            node = docLic.SelectSingleNode("/LicenseBody/Program/Identity");
            if (node == null) throw new Exception("Licenza non valida");
            attr = node.Attributes["BaseIdentity"];
            if (attr != null) info.AuthVolumeSerial = a.GetLicInstCode(attr.Value, 1, false);
            attr = node.Attributes["HDSerial"];
            if (attr != null) info.AuthHDSerial = a.GetLicInstCode(attr.Value, 0, false);
            attr = node.Attributes["CPUSerial"];
            if (attr != null) info.AuthCPUSerial = a.GetLicInstCode(attr.Value, 0, false);



            node = docLic.SelectSingleNode("/LicenseBody/Program/Policy");
            if (node == null) throw new Exception("Licenza non valida");
            attr = node.Attributes["PowerUser"];
            if (attr != null) info.PowerUser = attr.Value;
            attr = node.Attributes["Intestazione"];
            if (attr != null) info.Intestazione = attr.Value;
            attr = node.Attributes["IntestazioneBreve"];
            if (attr != null) info.IntestazioneBreve = attr.Value;
            attr = node.Attributes["PasswordDoc"];
            if (attr != null) info.PasswordDoc = attr.Value;
            attr = node.Attributes["PasswordWhite"];
            if (attr != null) info.PasswordWhite = attr.Value;
            attr = node.Attributes["PasswordBlack"];
            if (attr != null) info.PasswordBlack = attr.Value;
            attr = node.Attributes["IntestazioneEC"];
            if (attr != null) info.IntestazioneEC = (attr.Value != "0");
            attr = node.Attributes["AbilitazioneQuadro"];
            if (attr != null) info.AbilitazioneQuadro = (attr.Value != "0");
            attr = node.Attributes["AbilitazioneTerminalini"];
            if (attr != null) info.AbilitazioneTerminalini = (attr.Value != "0");
            attr = node.Attributes["NumeroMassimoTerminaliniAbilitati"];
            // Parsed as an integer, so non-numeric text throws and rejects the whole licence. An
            // absent attribute keeps the default.
            if (attr != null) info.NumeroMassimoTerminaliniAbilitati = int.Parse(attr.Value);
            attr = node.Attributes["AbilitazioneScontrini"];
            if (attr != null) info.AbilitazioneScontrini = (attr.Value != "0");
            attr = node.Attributes["DivietoStampaComande"];
            if (attr != null) info.DivietoStampaComande = (attr.Value != "0");
            attr = node.Attributes["PasswordUtente"];
            if (attr != null) info.PasswordUtente = (attr.Value != "0");
            attr = node.Attributes["UsaElvatroHotelServer"];
            if (attr != null) info.UsaElvatroHotelServer = (attr.Value != "0");
            attr = node.Attributes["UsaElvatroHotelServerConAnteprima"];
            if (attr != null) info.UsaElvatroHotelServerConAnteprima = (attr.Value != "0");
            attr = node.Attributes["UsaElvatroHotelCustomerPlugin"];
            if (attr != null) info.UsaElvatroHotelCustomerPlugin = (attr.Value != "0");
            attr = node.Attributes["AbilitazioneElvatroBilancia"];
            if (attr != null) info.AbilitazioneElvatroBilancia = (attr.Value != "0");
            attr = node.Attributes["AbilitazioneBarCode"];
            if (attr != null) info.AbilitazioneBarCode = (attr.Value != "0");
            attr = node.Attributes["AbilitazioneTessereConto"];
            if (attr != null) info.AbilitazioneTessereConto = (attr.Value != "0");
            attr = node.Attributes["CommentiASeguireEstesi"];
            if (attr != null) info.CommentiASeguireEstesi = (attr.Value != "0");
            attr = node.Attributes["FattureConElvatroECR"];
            if (attr != null) info.FattureConElvatroECR = (attr.Value != "0");
            attr = node.Attributes["TipologiaSalaGrafica"];
            if (attr != null) info.TipologiaSalaGrafica = (attr.Value != "0");

            attr = node.Attributes["AbilitaXMLFatturaPA"];
            if (attr != null) info.AbilitaXMLFatturaPA = (attr.Value != "0");
            return info;

        }

        /// <summary>
        /// Dispatches on the root element. Every LicenseContainer is treated as ElvatroBookings
        /// without probing its product name. A License root is dispatched by the KeyName of the
        /// first Program node. Any other root returns null.
        /// </summary>
        public static object Decode(string license)
        {
            object info = null;
            XmlDocument doc = new XmlDocument();
            // Turning off the resolver stops LoadXml from fetching external entities or DTDs named
            // in the licence text.
            doc.XmlResolver = null;
            doc.LoadXml(license);
            if (doc == null) return doc;
            // A root element whose name is neither of the two expected ones falls through and
            // returns null without throwing.
            if (doc.DocumentElement.Name == "LicenseContainer")
            {
                info = DecodeElvatroBookings(doc);
            }
            else if (doc.DocumentElement.Name == "License")
            {
                // Only the first Program node in the document decides the product.
                string s = doc.SelectSingleNode("//Program").Attributes["KeyName"].Value;
                if (s == "ElvatroCS") return DecodeElvatroCS(doc);
                else if (s == "ElvatroFidelity") return DecodeElvatroFidelity(doc);
                else if (s == "ElvatroMagaCS") return DecodeElvatroMaga(doc);
                else throw new Exception("Licenza non gestita");
            }
            return info;
        }

        /// <summary>
        /// The caller names the product, and matching is case-insensitive through ToUpperInvariant.
        /// The licence format must fit that product's decoder, or the decoder rejects it or throws.
        /// A null productName throws NullReferenceException.
        /// </summary>
        public static object DecodeKnown(string productName, string license)
        {
            object info = null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(license);
            if (doc == null) return doc;
            switch (productName.ToUpperInvariant())
            {
                case "ELVATROBOOKINGS": info = DecodeElvatroBookings(doc); break;
                case "ELVATROMOBILESERVER": info = DecodeElvatroMobileServer(doc); break;
                case "ELVATRODISPLAY": info = DecodeElvatroDisplay(doc); break;
                case "ELVATROVIDEOPRINTER": info = DecodeElvatroVideoPrinter(doc); break;
                case "ELVATROMONEY": info = DecodeElvatroMoney(doc); break;
                case "ELVATROCS": info = DecodeElvatroCS(doc); break;
                case "ELVATROFIDELITY": info = DecodeElvatroFidelity(doc); break;
                case "ELVATROMAGACS": info = DecodeElvatroMaga(doc); break;
                default: throw new Exception("Licenza non gestita");
            }
            return info;
        }

        /// <summary>
        /// Finds the product from the licence itself. Container licences are probed for their
        /// ProgramName first, and License documents use the Program KeyName. A probed name outside
        /// the five container products leaves the result null.
        /// </summary>
        public static object DecodeUnknown(string license)
        {
            object info = null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(license);
            if (doc == null) return doc;
            if (doc.DocumentElement.Name == "LicenseContainer")
            {
                // Probing verifies the signature and decrypts the authorization once. The chosen
                // decoder then verifies and decrypts it again.
                string productName = SimpleLicenseProbing(doc);
                Console.WriteLine(productName.ToUpperInvariant());
                switch (productName.ToUpperInvariant())
                {
                    case "ELVATROBOOKINGS": info = DecodeElvatroBookings(doc); break;
                    case "ELVATROMOBILESERVER": info = DecodeElvatroMobileServer(doc); break;
                    case "ELVATRODISPLAY": info = DecodeElvatroDisplay(doc); break;
                    case "ELVATROVIDEOPRINTER": info = DecodeElvatroVideoPrinter(doc); break;
                    case "ELVATROMONEY": info = DecodeElvatroMoney(doc); break;
                }
            }
            else if (doc.DocumentElement.Name == "License")
            {
                string s = doc.SelectSingleNode("//Program").Attributes["KeyName"].Value;
                // The KeyName match is case-sensitive here, unlike the container branch above.
                switch (s)
                {
                    case "ElvatroCS": info = DecodeElvatroCS(doc); break;
                    case "ElvatroFidelity": info = DecodeElvatroFidelity(doc); break;
                    case "ElvatroMagaCS": info = DecodeElvatroMaga(doc); break;
                    default: throw new Exception("Licenza non gestita");
                }
            }
            return info;
        }
    }
}
