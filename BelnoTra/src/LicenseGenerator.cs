/*
 * Builds license strings for several products and reads back the ElvatroCS kind. The XML
 * generators share one pipeline. They turn the end date into a day count, capped at 30 for trials.
 * They transform the identity serials and encrypt a LicenseBody with a CryptoLicPrMgr. Then they
 * hash and sign that ciphertext and store an encrypted DEImage that ties the body hash to the
 * expiry date. DecodeElvatroLicense reverses this with a CryptoLicPbMgr, trying the current
 * algorithm first and the legacy one second. ExtendLicenseExpirationDate decodes a license and
 * feeds its fields back into the matching generator. Each call builds its own crypto manager, so
 * no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Management;


namespace BelnoTra
{
    /// <summary>
    /// Utility class. Generate licenses locked to volume, HDD and CPU serials.
    /// </summary>
    public class LicenseGenerator
    {

        /// <summary>
        /// Generate a ElvatroCS license using the given policy XML fragment.
        /// </summary>
        /// <param name="AuthVolumeSerial">The volume serial used to lock the client.</param>
        /// <param name="AuthHDSerial">The HDD device serial key used to lock the client.</param>
        /// <param name="AuthCPUSerial">The CPU serial key used to lock the client.</param>
        /// <param name="policyXML">The Policy element to include in the license body.</param>
        /// <returns>A (ready to be printed) string that desrcibes
        /// the license data.</returns>
        public static string ElvatroCS_TEST(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial,
            string policyXML, bool IsTrial, bool useLegacyAlgorythm, DateTime endDate)
        {

            int GGVal;
            DateTime dtmpVal;
            // (endDate - Now).Days truncates toward zero. An end 10 days and 6 hours away gives
            // 10, plus 1 is 11, and the expiry becomes now plus 11 days. An end date already past
            // gives zero or a negative count, so the expiry lands on or before today.
            GGVal = (endDate - DateTime.Now).Days + 1;
            if (IsTrial)
            {
                // The cap applies only to trials, and only lowers the count: a trial asked for 45
                // days gets 30, and one asked for 12 keeps 12.
                if (GGVal > 30)
                {
                    GGVal = 30;
                }
            }
            // Only the year, month and day of this value are written into DEItem below; the time
            // of day is dropped.
            dtmpVal = System.DateTime.Now.AddDays(GGVal);
            // Legacy picks the algorithm for every encrypt, hash and sign in this call. The reader
            // tries the current algorithm first and falls back to legacy, so either choice can be
            // read back.
            CryptoLicPrMgr PrCryptoMag = new CryptoLicPrMgr();
            PrCryptoMag.Legacy = useLegacyAlgorythm;

            // Only the volume serial takes the 0x1 argument. DecodeElvatroLicense undoes each
            // value with GetLicInstCode using the same argument pattern, so a change here must be
            // matched there.
            string InvBaseIdentity = PrCryptoMag.InvertLicInstCode(AuthVolumeSerial, 0x1);
            string InvHDIdentity = PrCryptoMag.InvertLicInstCode(AuthHDSerial);
            string InvCPUIdentity = PrCryptoMag.InvertLicInstCode(AuthCPUSerial);

            
            StringBuilder sbTmp = new StringBuilder();
            sbTmp.Append("<LicenseBody><Program KeyName=\"ElvatroCS\">");
            // The transformed codes are escaped so that a quote, ampersand or angle bracket in
            // them cannot end the attribute early.
            sbTmp.AppendFormat("<Identity BaseIdentity=\"{0}\" HDSerial=\"{1}\" CPUSerial=\"{2}\"/>",
                EscapeXML(InvBaseIdentity), EscapeXML(InvHDIdentity), EscapeXML(InvCPUIdentity));
            // The policy fragment is inserted as raw text. DecodeElvatroLicense reads
            // /LicenseBody/Program/Policy, so for that reader the fragment must be well-formed and
            // contain a Policy element.
            sbTmp.Append(policyXML);
            sbTmp.Append("</Program></LicenseBody>\r\n");

            // The trailing CRLF added above is part of the text that gets encrypted and hashed.
            string strlicTmp = sbTmp.ToString();
            var docTmp = new System.Xml.XmlDocument();
            // The skeleton declares every attribute filled in later. The Attributes[...] lookups
            // below return null for an undeclared attribute, so removing one here makes the
            // matching assignment throw.
            docTmp.LoadXml("<License><Body/><Verify ClientCode=\"\" EncodedHash=\"\"/><Program KeyName=\"\" DEImage=\"\"/></License>");

            // Crittografo il body
            string crStrLic = PrCryptoMag.RSA_Crypto_Encode(strlicTmp);

            // Lo scrivo nel file xml
            docTmp.SelectSingleNode("License/Body").InnerText = crStrLic;

            // Faccio l'hash di body
            string hashSQR = PrCryptoMag.ComputeHash(crStrLic);


            // Cifro l'hash e lo aggiungo nel tag verify
            string encodedHash = PrCryptoMag.RSA_Sign_Encode(hashSQR);
            // The hash is taken over the encrypted body exactly as stored in Body, and then
            // signed. DecodeElvatroLicense recomputes it from Body's InnerText, so Body must never
            // be re-encoded after this point.
            System.Xml.XmlNode verificaLic = docTmp.SelectSingleNode("License/Verify");
            // The signature covers only the encrypted body. Identity, policy and expiry are
            // protected because they live inside that body or, for the expiry, inside DEImage,
            // which carries the same hash.
            verificaLic.Attributes["EncodedHash"].Value = encodedHash;

            // Faccio l'hash del codice cliente e lo grazico nel tag verifica
            string clientCodeR2 = BelnoTra.ElvatroCS.GetLicCliCode(AuthVolumeSerial);
            // When the client code is longer than 15 characters, the 16 characters starting at
            // index 2 are used. Otherwise an empty string is encrypted into ClientCode.
            string HashclientCodeR2 = string.Empty;
            if (clientCodeR2.Length > 15)
            {
                HashclientCodeR2 = clientCodeR2.Substring(2, 16);
            }
            // ClientCode is encrypted but not signed, unlike EncodedHash.
            verificaLic.Attributes["ClientCode"].Value = PrCryptoMag.RSA_Crypto_Encode(HashclientCodeR2);

            // Creo il tag che conterrà i punti di verifica

            string strLocLic2 = "<DEImage LicenseBodyHash=\"{0}\"><DEItem yyyy=\"{1}\" mm=\"{2}\" dd=\"{3}\"/></DEImage>\r\n";

            // The year is padded to four digits, but month and day have no leading zero: month 3
            // gives mm="3", month 11 gives mm="11", and year 987 would give yyyy="0987". Any
            // reader of DEItem must parse these as plain integers.
            string strLocLic = string.Format(strLocLic2, hashSQR, dtmpVal.Year.ToString("0000"), dtmpVal.Month.ToString("#0"), dtmpVal.Day.ToString("#0"));

            // Cifro
            string crStrLoc = PrCryptoMag.RSA_Crypto_Encode(strLocLic);
            // Lo scrivo nel file xml
            System.Xml.XmlNode verificaDE = docTmp.SelectSingleNode("License/Program");
            // The outer Program must carry KeyName="ElvatroCS", because the reader selects the
            // DEImage with //Program[@KeyName='ElvatroCS'].
            verificaDE.Attributes["KeyName"].Value = "ElvatroCS";
            // DEImage is encrypted on its own. Its LicenseBodyHash repeats the signed body hash,
            // which ties this expiry date to this exact body.
            verificaDE.Attributes["DEImage"].Value = crStrLoc;

            // OuterXml writes empty elements as "<X />". The replace compacts them to "<X/>", and
            // a CRLF is appended so the result can be written straight to a file.
            return docTmp.OuterXml.Replace(" />", "/>") + "\r\n";


        }


        /// <summary>
        /// Rebuilds a license with a new end date by decoding it and passing its fields back to the
        /// generator for its runtime type. Every branch sets IsTrial to false, so the 30-day cap
        /// never applies. The type checks run in order and the first match returns. A license whose
        /// decoded type matches none of them gives an empty string.
        /// </summary>
        public static string ExtendLicenseExpirationDate(string license, DateTime endDate)
        {
            string strOut = string.Empty;
            // DecodeUnknown chooses the info type. Any exception it raises passes up to the caller
            // unchanged.
            object decodedLicense = LicenseDecoder.DecodeUnknown(license);
            
            if (decodedLicense is ElvatroInfo)
            {
                bool IsTrial = false;
                ElvatroInfo infos = (ElvatroInfo)decodedLicense;
                // These 29 positional arguments bind to the ElvatroCS overload that takes
                // useLegacyAlgorythm. The algorithm flag reported by the decoder is therefore
                // carried into the new license, and TipologiaSalaGrafica must come before
                // AbilitaXMLFatturaPA here.
                strOut = LicenseGenerator.ElvatroCS(infos.AuthVolumeSerial, infos.AuthHDSerial, infos.AuthCPUSerial, IsTrial,
                    infos.PowerUser, infos.Intestazione, infos.IntestazioneBreve, infos.PasswordDoc, infos.PasswordWhite, infos.PasswordBlack,
                    infos.IntestazioneEC, infos.AbilitazioneQuadro, infos.AbilitazioneTerminalini, infos.NumeroMassimoTerminaliniAbilitati,
                    infos.AbilitazioneScontrini, infos.DivietoStampaComande, infos.PasswordUtente,
                    infos.UsaElvatroHotelServer, infos.UsaElvatroHotelServerConAnteprima, infos.UsaElvatroHotelCustomerPlugin,
                    infos.AbilitazioneElvatroBilancia, infos.AbilitazioneBarCode, infos.AbilitazioneTessereConto,
                    infos.CommentiASeguireEstesi, infos.FattureConElvatroECR, infos.TipologiaSalaGrafica, infos.AbilitaXMLFatturaPA,
                    infos.useLegacyAlgorythm, endDate);
                return strOut;
            }

            if (decodedLicense is ElvatroBookingsInfo)
            {
                bool IsTrial = false;
                ElvatroBookingsInfo infos = (ElvatroBookingsInfo)decodedLicense;
                // A Bookings license is rebuilt through ElvatroBookings, so it gets that method's
                // day count and date string.
                strOut = LicenseGenerator.ElvatroBookings(infos.AuthVolumeSerial, infos.AuthHDSerial, infos.AuthCPUSerial, IsTrial,
                    infos.bContratti, infos.bStampeA4, infos.bStampeCompatte, infos.bElvatro, infos.bContrattiAccordi, endDate);
                return strOut;
            }

			if (decodedLicense is ElvatroFidelityInfo){
				bool IsTrial = false;
				ElvatroFidelityInfo infos = (ElvatroFidelityInfo) decodedLicense;
                // A Fidelity license is always rewritten under the "ElvatroFidelity" key name.
                strOut = LicenseGenerator.ElvatroFidelity(infos.AuthVolumeSerial, infos.AuthHDSerial, infos.AuthCPUSerial,
                    IsTrial, infos.PowerUser, infos.InterfacciamentoElvatro, infos.LettoreSeriale, infos.GestioneCodiciSerialiPerAssociazione,
                    infos.GestioneCISACard, infos.RicicloCard, infos.EmailManager, infos.StampeConElvatroECR, infos.AbilitaHotel, endDate);
				return strOut;
			}

			if (decodedLicense is ElvatroMagaInfo){
				var infos = (ElvatroMagaInfo) decodedLicense;
                const bool IsTrial = false;
                // A Maga license is always rewritten under the "ElvatroMagaCS" key name.
                strOut = LicenseGenerator.ElvatroMagaCS(infos.AuthVolumeSerial, infos.AuthHDSerial, infos.AuthCPUSerial,
                    IsTrial, infos.PowerUser, infos.Importazione, infos.BarCodeAbilitato, infos.OrdiniFornitori, infos.EsportazionePDF,
                    infos.Semilavorati, endDate);
				return strOut;
			}
            // Reached only when the decoded object is none of the four handled types; strOut is
            // still empty.
            return strOut;
        }


        /// <summary>
        /// Utilizzato per la generazione delle licenze unificate.
        /// </summary>
        public static string UnifiedLicense(string volume, string hdd, string cpu, string mac, int min, bool isTrial,
            Nullable<DateTime> expires, Dictionary<string, string> flags, DateTime endDate)
        {
            // An explicit expires value takes precedence over endDate. Either way the day count is
            // computed as in the ElvatroCS generators: whole days remaining plus one.
            int ggVal = 0;
            if (expires.HasValue)
            {
                ggVal = (expires.Value - DateTime.Now).Days + 1;
            }
            else
            {
                ggVal = (endDate - DateTime.Now).Days + 1;
            }
            if (isTrial)
            {
                if (ggVal > 30)
                {
                    ggVal = 30;
                }
            }

            DateTime dtmpVal = System.DateTime.Now.AddDays(ggVal);

            CryptoLicPrMgr PrCryptoMag = new CryptoLicPrMgr();
            // Unified licenses are always produced with the current algorithm; there is no legacy
            // option.
            PrCryptoMag.Legacy = false;


            // The four identities are transformed like the ElvatroCS ones, and only the volume takes
            // the 0x1 argument. MIN is written as a plain number without transformation.
            string InvBaseIdentity = PrCryptoMag.InvertLicInstCode(volume, 0x1);
            string InvHDIdentity = PrCryptoMag.InvertLicInstCode(hdd);
            string InvCPUIdentity = PrCryptoMag.InvertLicInstCode(cpu);
            string InvMACIdentity = PrCryptoMag.InvertLicInstCode(mac);

            StringBuilder sbTmp = new StringBuilder();
            sbTmp.Append("<LicenseBody><Program>");
            sbTmp.AppendFormat("<Identity VOL=\"{0}\" HDD=\"{1}\" CPU=\"{2}\" MAC=\"{3}\" MIN=\"{4}\"/>",
                EscapeXML(InvBaseIdentity),
                EscapeXML(InvHDIdentity),
                EscapeXML(InvCPUIdentity),
                EscapeXML(InvMACIdentity),
                min);

            // Each entry in flags becomes one attribute of Policy, in the dictionary's enumeration
            // order. An empty dictionary yields a bare <Policy/>.
            sbTmp.Append("<Policy");
            foreach (KeyValuePair<string, string> kvp in flags)
            {
                // Each key and value pair is also echoed to the console before it is written.
                Console.WriteLine("{0}, {1}", kvp.Key, kvp.Value);
                string attrValue = EscapeXML(kvp.Value);
                // The key match ignores case, so "bac_intestazione" is treated like
                // "BAC_INTESTAZIONE". The value has already been escaped, and escaping leaves CR
                // and LF alone, so the line-ending normalization still sees the raw breaks.
                if (kvp.Key.ToUpperInvariant() == "BAC_INTESTAZIONE")
                {
                    attrValue = ModificaIntestazione(attrValue);
                }
                // Only the value is escaped. The key is written as-is, so each key must already be
                // a valid XML attribute name for the body to parse when it is decrypted.
                sbTmp.AppendFormat(" {0}=\"{1}\"", kvp.Key, attrValue);
            }
            // Unlike the ElvatroCS body, no CRLF follows </LicenseBody>, so the encrypted text
            // does not end with a line break.
            sbTmp.Append("/></Program></LicenseBody>");
            string strlicTmp = sbTmp.ToString();

            var docTmp = new System.Xml.XmlDocument();
            // This skeleton's Program has no KeyName, unlike the ElvatroCS one. The reader's
            // //Program[@KeyName='ElvatroCS'] lookup does not match it.
            docTmp.LoadXml("<License><Body/><Verify ClientCode=\"\" EncodedHash=\"\"/><Program DEImage=\"\"/></License>");

            // Crittografo il body
            string crStrLic = PrCryptoMag.RSA_Crypto_Encode(strlicTmp);

            // Lo scrivo nel file xml
            docTmp.SelectSingleNode("License/Body").InnerText = crStrLic;

            // Faccio l'hash di body
            string hashSQR = PrCryptoMag.ComputeHash(crStrLic);


            // Cifro l'hash e lo aggiungo nel tag verify
            string encodedHash = PrCryptoMag.RSA_Sign_Encode(hashSQR);
            System.Xml.XmlNode verificaLic = docTmp.SelectSingleNode("License/Verify");
            verificaLic.Attributes["EncodedHash"].Value = encodedHash;

            // Faccio l'hash del codice cliente e lo grazico nel tag verifica
            string clientCodeR2 = BelnoTra.ElvatroCS.GetLicCliCode(volume);
            string HashclientCodeR2 = string.Empty;
            // Same client-code rule as ElvatroCS: a code longer than 15 characters contributes the
            // 16 characters from index 2, otherwise an empty string is encrypted.
            if (clientCodeR2.Length > 15)
            {
                HashclientCodeR2 = clientCodeR2.Substring(2, 16);
            }
            verificaLic.Attributes["ClientCode"].Value = PrCryptoMag.RSA_Crypto_Encode(HashclientCodeR2);

            // Creo il tag che conterrà i punti di verifica

            string strLocLic2 = "<DEImage LicenseBodyHash=\"{0}\"><DEItem yyyy=\"{1}\" mm=\"{2}\" dd=\"{3}\"/></DEImage>\r\n";

            // Same DEItem layout as ElvatroCS: a four-digit year, and month and day with no
            // leading zero.
            string strLocLic = string.Format(strLocLic2, hashSQR, dtmpVal.Year.ToString("0000"), dtmpVal.Month.ToString("#0"), dtmpVal.Day.ToString("#0"));

            // Cifro
            string crStrLoc = PrCryptoMag.RSA_Crypto_Encode(strLocLic);
            // Lo scrivo nel file xml
            System.Xml.XmlNode verificaDE = docTmp.SelectSingleNode("License/Program");
            verificaDE.Attributes["DEImage"].Value = crStrLoc;

            // The same compaction of " />" to "/>" and trailing CRLF as the ElvatroCS output.
            return docTmp.OuterXml.Replace(" />", "/>") + "\r\n";
        }

        /// <summary>
        /// Normalizes line breaks to CRLF and ensures a trailing CRLF. Trace for "A\nB\r\nC": every
        /// LF becomes a pilcrow, giving "A¶B\r¶C". Then "\r¶" becomes CRLF, giving "A¶B\r\nC". Then
        /// each remaining pilcrow becomes CRLF, giving "A\r\nB\r\nC". Finally CRLF is appended,
        /// giving "A\r\nB\r\nC\r\n". The text must not be null, because Contains is called on it
        /// first.
        /// </summary>
        private static string ModificaIntestazione(string text)
        {
            if (text.Contains("\n"))
            {
                // Mapping every LF to a single marker character first lets CRLF and bare LF end up
                // as the same CRLF, instead of CRLF becoming CR CR LF. A pilcrow already present
                // in the input also becomes a line break.
                text = text.Replace('\n', Convert.ToChar(0x00b6));
                text = text.Replace("\r" + Convert.ToChar(0x00b6).ToString(), "\r\n");
                text = text.Replace(Convert.ToChar(0x00b6).ToString(), "\r\n");
            }
            // An empty string becomes a single CRLF, and text already ending in CRLF is left as it
            // is.
            if (!text.EndsWith("\r\n"))
            {
                text = text + "\r\n";
            }
            return text;
        }

        /// <summary>
        /// Derives a hash from a serial. The trimmed serial is doubled, characters at mirrored
        /// positions are swapped, and the result is hashed with the public manager's default
        /// algorithm. Trace for "AB": the doubled text is "ABAB" with length 4. At i=0 positions 0
        /// and 3 swap, giving "BBAA". Then i=2 is not below 4/2, so the loop stops and "BBAA" is
        /// hashed.
        /// </summary>
        public static string ElvatroOrderman(string serial)
        {
            string strTmp = serial.Trim() + serial.Trim();
            int strLen = strTmp.Length;
            char[] textArray = strTmp.ToCharArray();

            // i advances by 2 and stops below half the length, so only every other position in the
            // first half is swapped with its mirror. The middle and odd positions stay put.
            for (int i = 0; i < strLen / 2; i = i + 2)
            {
                string sT1 = strTmp.Substring(i, 1);
                textArray[i] = Convert.ToChar(strTmp.Substring(strLen - (i + 1), 1));
                textArray[strLen - (i + 1)] = Convert.ToChar(sT1);
            }
            strTmp = new string(textArray);

            // Legacy is not set, so the hash uses whatever algorithm the manager starts with.
            CryptoLicPbMgr PrivateCryptoManager = new CryptoLicPbMgr();
            return PrivateCryptoManager.ComputeHash(strTmp);
        }

        /// <summary>
        /// Lettura dei dati della licenza
        /// </summary>
        public static void DecodeElvatroLicense(
            string license,
            ref string AuthVolumeSerial,
            ref string AuthHDSerial,
            ref string AuthCPUSerial,
            ref bool IsTrial,
            ref string PowerUser,
            ref string Intestazione,
            ref string IntestazioneBreve,
            ref string PasswordDoc, ref string PasswordWhite, 
            ref string PasswordBlack,
            ref bool IntestazioneEC,
            ref bool AbilitazioneQuadro,
            ref bool AbilitazioneTerminalini,
            ref int NumeroMassimoTerminaliniAbilitati,
            ref bool AbilitazioneScontrini,
            ref bool DivietoStampaComande,
            ref bool PasswordUtente,
            ref bool UsaElvatroHotelServer,
            ref bool UsaElvatroHotelServerConAnteprima,
            ref bool UsaElvatroHotelCustomerPlugin,
            ref bool AbilitazioneElvatroBilancia,
            ref bool AbilitazioneBarCode,
            ref bool AbilitazioneTessereConto,
            ref bool CommentiASeguireEstesi,
            ref bool FattureConElvatroECR,
            ref bool TipologiaSalaGrafica)
        {
            // ------------------------------------------
            // INIZIO CONTROLLO VERIFICA
            // ------------------------------------------			

            System.Xml.XmlDocument xRet = new System.Xml.XmlDocument();
            // Checks the signature, decrypts the body and copies identity and policy values into
            // the ref arguments. An argument is overwritten only when its attribute exists and is
            // non-empty, so callers must pre-fill defaults. Clearing XmlResolver keeps the parser
            // from fetching any external resource the document references.
            xRet.XmlResolver = null;
            xRet.LoadXml(license);
            // The "//Body" and "//Verify" queries match at any depth and take the first hit, so
            // the outer element names are not checked.
            System.Xml.XmlNode xBody = xRet.SelectSingleNode("//Body");
            if (xBody == null)
            {
                throw new Exception("Licenza non valida");
            }
            System.Xml.XmlNode xVerify = xRet.SelectSingleNode("//Verify");
            if (xVerify == null)
            {
                throw new Exception("Licenza non valida");
            }
            // Polso il corpo del messaggio (criptato)
            string crBody = xBody.InnerText;
            // Polso hash corpo
            string hashSign = xVerify.Attributes["EncodedHash"].Value;
            // Apro oggetto di decodifica
            CryptoLicPbMgr PrCryptoMag = new CryptoLicPbMgr();
            // Calcolo l'hash
            string shash1 = PrCryptoMag.ComputeHash(crBody);
            // Decripto l'hash di firma
            string shash2 = PrCryptoMag.RSA_Sign_Decode(hashSign);
            // Verifico che corrispondano
            if (shash1 != shash2)
            {
                // Potrebbe essere una licenza precedente quindi provo ad applicare il vecchio algoritmo
                PrCryptoMag = new CryptoLicPbMgr();
                // This replaces PrCryptoMag. When the legacy signature matches, the decryption of
                // the body and of DEImage below also uses the legacy algorithm.
                PrCryptoMag.Legacy = true;
                string shash1legacy = PrCryptoMag.ComputeHash(crBody);
                string shash2legacy = PrCryptoMag.RSA_Sign_Decode(hashSign);
                // A mismatch under both algorithms raises the same message as a missing element,
                // so callers cannot tell the two apart.
                if (shash1legacy != shash2legacy)
                {
                    throw new Exception("Licenza non valida");
                }
            }


            // ------------------------------------------
            // INIZIO DECIFRATURA LICENZA DI RICERCA
            // ------------------------------------------			

            // Decripto il contenuto della licenza
            string strSearchLic = PrCryptoMag.RSA_Crypto_Decode(crBody);
            System.Xml.XmlDocument xRet2 = new System.Xml.XmlDocument();
            xRet2.XmlResolver = null;
            // The decrypted body must be well-formed XML; otherwise LoadXml throws an
            // XmlException.
            xRet2.LoadXml(strSearchLic);

            // ------------------------------------------
            // INIZIO LETTURA DELLE LICENZE DI CONTROLLO
            // ------------------------------------------	

            // Leggo il codice "violetto" che lego al diverificatore Encodato RSA
            string crStrLoc = xRet.SelectSingleNode("//Program[@KeyName='ElvatroCS']").Attributes["DEImage"].InnerText;
            // The outer document must contain a Program element with KeyName="ElvatroCS". Without
            // it SelectSingleNode returns null, and the attribute access on that line throws.
            crStrLoc = PrCryptoMag.RSA_Crypto_Decode(crStrLoc);
            System.Xml.XmlDocument xRet3 = new System.Xml.XmlDocument();
            xRet3.XmlResolver = null;
            // DEImage is decrypted with the same manager as the body and must parse as XML,
            // otherwise this call throws.
            xRet3.LoadXml(crStrLoc);

            // ------------------------------------------
            // INIZIO LETTURA IDENTITA' E POLICY
            // ------------------------------------------	

            System.Xml.XmlAttribute nlVal = null;

            // This absolute path requires an Identity element under /LicenseBody/Program. Without
            // it xIdentity is null and the next line throws.
            System.Xml.XmlNode xIdentity = xRet2.SelectSingleNode("/LicenseBody/Program/Identity");
            nlVal = xIdentity.Attributes["BaseIdentity"];                              // Identificativo Volume C:
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    // The 0x1 argument mirrors the InvertLicInstCode(…, 0x1) call used for the
                    // volume serial at generation; HD and CPU use the default, as they did when
                    // written.
                    AuthVolumeSerial = PrCryptoMag.GetLicInstCode(nlVal.Value, 0x1);
                }
            }
            nlVal = xIdentity.Attributes["HDSerial"];                                  // Identificativo HD
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    AuthHDSerial = PrCryptoMag.GetLicInstCode(nlVal.Value);
                }
            }
            nlVal = xIdentity.Attributes["CPUSerial"];                                 // Identificativo CPU
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    AuthCPUSerial = PrCryptoMag.GetLicInstCode(nlVal.Value);
                }
            }

            // A body without a Policy element leaves xPolicy null, and the first Attributes access
            // below throws.
            System.Xml.XmlNode xPolicy = xRet2.SelectSingleNode("/LicenseBody/Program/Policy");

            // String attributes are copied exactly as the parser returns them. XmlDocument has
            // already turned the escaped entities back into characters, so no UnescapeXML call is
            // needed.
            nlVal = xPolicy.Attributes["PowerUser"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    PowerUser = nlVal.Value;
                }
            }
            nlVal = xPolicy.Attributes["Intestazione"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    Intestazione = nlVal.Value;
                }
            }
            nlVal = xPolicy.Attributes["IntestazioneBreve"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    IntestazioneBreve = nlVal.Value;
                }
            }
            nlVal = xPolicy.Attributes["PasswordDoc"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    PasswordDoc = nlVal.Value;
                }
            }
            nlVal = xPolicy.Attributes["PasswordWhite"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    PasswordWhite = nlVal.Value;
                }
            }
            nlVal = xPolicy.Attributes["PasswordBlack"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    PasswordBlack = nlVal.Value;
                }
            }

            // Any non-empty value other than "0" is read as true: "1", "true" and even "00" all
            // enable the flag. The generators write only 1 or 0.
            nlVal = xPolicy.Attributes["IntestazioneEC"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    IntestazioneEC = (nlVal.Value != "0");
                }
            }
            nlVal = xPolicy.Attributes["AbilitazioneQuadro"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    AbilitazioneQuadro = (nlVal.Value != "0");
                }
            }
            nlVal = xPolicy.Attributes["AbilitazioneTerminalini"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    AbilitazioneTerminalini = (nlVal.Value != "0");
                }
            }
            nlVal = xPolicy.Attributes["NumeroMassimoTerminaliniAbilitati"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    // int.Parse uses the current culture. A non-numeric value throws
                    // FormatException, and a value outside the int range throws OverflowException.
                    NumeroMassimoTerminaliniAbilitati = int.Parse(nlVal.Value);
                }
            }
            nlVal = xPolicy.Attributes["AbilitazioneScontrini"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    AbilitazioneScontrini = (nlVal.Value != "0");
                }
            }
            nlVal = xPolicy.Attributes["DivietoStampaComande"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    DivietoStampaComande = (nlVal.Value != "0");
                }
            }
            nlVal = xPolicy.Attributes["PasswordUtente"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    PasswordUtente = (nlVal.Value != "0");
                }
            }
            nlVal = xPolicy.Attributes["UsaElvatroHotelServer"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    UsaElvatroHotelServer = (nlVal.Value != "0");
                }
            }
            nlVal = xPolicy.Attributes["UsaElvatroHotelServerConAnteprima"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    UsaElvatroHotelServerConAnteprima = (nlVal.Value != "0");
                }
            }
            nlVal = xPolicy.Attributes["UsaElvatroHotelCustomerPlugin"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    UsaElvatroHotelCustomerPlugin = (nlVal.Value != "0");
                }
            }
            nlVal = xPolicy.Attributes["AbilitazioneElvatroBilancia"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    AbilitazioneElvatroBilancia = (nlVal.Value != "0");
                }
            }
            nlVal = xPolicy.Attributes["AbilitazioneBarCode"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    AbilitazioneBarCode = (nlVal.Value != "0");
                }
            }
            nlVal = xPolicy.Attributes["AbilitazioneTessereConto"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    AbilitazioneTessereConto = (nlVal.Value != "0");
                }
            }
            nlVal = xPolicy.Attributes["CommentiASeguireEstesi"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    CommentiASeguireEstesi = (nlVal.Value != "0");
                }
            }
            nlVal = xPolicy.Attributes["FattureConElvatroECR"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    FattureConElvatroECR = (nlVal.Value != "0");
                }
            }
            nlVal = xPolicy.Attributes["TipologiaSalaGrafica"];
            if (nlVal != null)
            {
                if (!string.IsNullOrEmpty(nlVal.Value))
                {
                    TipologiaSalaGrafica = (nlVal.Value != "0");
                }
            }
        }

        /// <summary>
        /// Generate a license for use by ElvatroCS for
        /// Elvatro Restaurant Manager.
        /// </summary>
        /// <param name="AuthVolumeSerial">The volume serial used to lock the client.</param>
        /// <param name="AuthHDSerial">The HDD device serial key used to lock the client.</param>
        /// <param name="AuthCPUSerial">The CPU serial key used to lock the client.</param>
        /// <returns>A (ready to be printed) string that desrcibes
        /// the license data.</returns>
        public static string ElvatroCS(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial,
            bool IsTrial, string PowerUser,
            string Intestazione, string IntestazioneBreve,
            string PasswordDoc, string PasswordWhite, string PasswordBlack,
            bool IntestazioneEC,
            bool AbilitazioneQuadro,
            bool AbilitazioneTerminalini,
            int NumeroMassimoTerminaliniAbilitati,
            bool AbilitazioneScontrini,
            bool DivietoStampaComande,
            bool PasswordUtente,
            bool UsaElvatroHotelServer,
            bool UsaElvatroHotelServerConAnteprima,
            bool UsaElvatroHotelCustomerPlugin,
            bool AbilitazioneElvatroBilancia,
            bool AbilitazioneBarCode,
            bool AbilitazioneTessereConto,
            bool CommentiASeguireEstesi,
            bool FattureConElvatroECR,
            bool TipologiaSalaGrafica,
            bool AbilitaXMLFatturaPA,
            bool useLegacyAlgorythm,
            DateTime endDate)
        {

            // Builds the ElvatroCS license through the same pipeline as ElvatroCS_TEST, but writes
            // a fixed Policy element from the individual arguments. The attribute names written
            // here are the ones DecodeElvatroLicense reads back.
            int GGVal;
            DateTime dtmpVal;

            // Example: an end date 29 days and some hours away gives 29 + 1 = 30 days. A trial
            // asking for 90 days is cut to 30 by the cap below.
            GGVal = (endDate - DateTime.Now).Days + 1;
            if (IsTrial)
            {
                if (GGVal > 30)
                {
                    GGVal = 30;
                }
            }
            dtmpVal = System.DateTime.Now.AddDays(GGVal);

            CryptoLicPrMgr PrCryptoMag = new CryptoLicPrMgr();
            PrCryptoMag.Legacy = useLegacyAlgorythm;

            // Only the volume serial takes 0x1, which matches the GetLicInstCode calls in
            // DecodeElvatroLicense.
            string InvBaseIdentity = PrCryptoMag.InvertLicInstCode(AuthVolumeSerial, 0x1);
            string InvHDIdentity = PrCryptoMag.InvertLicInstCode(AuthHDSerial);
            string InvCPUIdentity = PrCryptoMag.InvertLicInstCode(AuthCPUSerial);

            StringBuilder sbTmp = new StringBuilder();
            sbTmp.Append("<LicenseBody><Program KeyName=\"ElvatroCS\">");
            sbTmp.AppendFormat("<Identity BaseIdentity=\"{0}\" HDSerial=\"{1}\" CPUSerial=\"{2}\"/>",
                EscapeXML(InvBaseIdentity), EscapeXML(InvHDIdentity), EscapeXML(InvCPUIdentity));
            // The braces below only group the Policy attributes; they introduce no condition.
            sbTmp.Append("<Policy");
            {
                // A null PowerUser comes back from EscapeXML as null, and AppendFormat writes null
                // as an empty string, giving PowerUser="".
                sbTmp.AppendFormat(" PowerUser=\"{0}\"", EscapeXML(PowerUser));

                // Same normalization as ModificaIntestazione, done here before escaping.
                // Intestazione must not be null, because Contains is called on it.
                if (Intestazione.Contains("\n"))
                {
                    Intestazione = Intestazione.Replace('\n', Convert.ToChar(0x00b6));
                    Intestazione = Intestazione.Replace("\r" + Convert.ToChar(0x00b6).ToString(), "\r\n");
                    Intestazione = Intestazione.Replace(Convert.ToChar(0x00b6).ToString(), "\r\n");
                }
                if (!Intestazione.EndsWith("\r\n"))
                {
                    Intestazione = Intestazione + "\r\n";
                }
                sbTmp.AppendFormat(" Intestazione=\"{0}\"", EscapeXML(Intestazione));
                sbTmp.AppendFormat(" IntestazioneBreve=\"{0}\"", EscapeXML(IntestazioneBreve));
                sbTmp.AppendFormat(" PasswordDoc=\"{0}\"", EscapeXML(PasswordDoc));
                sbTmp.AppendFormat(" PasswordWhite=\"{0}\"", EscapeXML(PasswordWhite));
                sbTmp.AppendFormat(" PasswordBlack=\"{0}\"", EscapeXML(PasswordBlack));
                // Booleans are written as 1 or 0, and the reader treats anything other than "0" as
                // true.
                sbTmp.AppendFormat(" IntestazioneEC=\"{0}\"", (IntestazioneEC ? 1 : 0));
                sbTmp.AppendFormat(" AbilitazioneQuadro=\"{0}\"", (AbilitazioneQuadro ? 1 : 0));
                sbTmp.AppendFormat(" AbilitazioneTerminalini=\"{0}\"", (AbilitazioneTerminalini ? 1 : 0));
                // The count is written as a plain integer, which the reader parses with int.Parse.
                sbTmp.AppendFormat(" NumeroMassimoTerminaliniAbilitati=\"{0}\"", NumeroMassimoTerminaliniAbilitati);
                sbTmp.AppendFormat(" AbilitazioneScontrini=\"{0}\"", (AbilitazioneScontrini ? 1 : 0));
                sbTmp.AppendFormat(" DivietoStampaComande=\"{0}\"", (DivietoStampaComande ? 1 : 0));
                sbTmp.AppendFormat(" PasswordUtente=\"{0}\"", (PasswordUtente ? 1 : 0));
                sbTmp.AppendFormat(" UsaElvatroHotelServer=\"{0}\"", (UsaElvatroHotelServer ? 1 : 0));
                sbTmp.AppendFormat(" UsaElvatroHotelServerConAnteprima=\"{0}\"", (UsaElvatroHotelServerConAnteprima ? 1 : 0));
                sbTmp.AppendFormat(" UsaElvatroHotelCustomerPlugin=\"{0}\"", (UsaElvatroHotelCustomerPlugin ? 1 : 0));
                sbTmp.AppendFormat(" AbilitazioneElvatroBilancia=\"{0}\"", (AbilitazioneElvatroBilancia ? 1 : 0));
                sbTmp.AppendFormat(" AbilitazioneBarCode=\"{0}\"", (AbilitazioneBarCode ? 1 : 0));
                sbTmp.AppendFormat(" AbilitazioneTessereConto=\"{0}\"", (AbilitazioneTessereConto ? 1 : 0));
                sbTmp.AppendFormat(" CommentiASeguireEstesi=\"{0}\"", (CommentiASeguireEstesi ? 1 : 0));
                sbTmp.AppendFormat(" FattureConElvatroECR=\"{0}\"", (FattureConElvatroECR ? 1 : 0));
                sbTmp.AppendFormat(" TipologiaSalaGrafica=\"{0}\"", (TipologiaSalaGrafica ? 1 : 0));
                // AbilitaXMLFatturaPA is written into the body, but DecodeElvatroLicense does not
                // read it back.
                sbTmp.AppendFormat(" AbilitaXMLFatturaPA=\"{0}\"", (AbilitaXMLFatturaPA ? 1 : 0));
            }
            // The trailing CRLF becomes part of the encrypted and hashed body.
            sbTmp.Append("/></Program></LicenseBody>\r\n");

            string strlicTmp = sbTmp.ToString();
            var docTmp = new System.Xml.XmlDocument();
            // Every attribute set below must already be declared in this skeleton, or the
            // Attributes lookup returns null and the assignment throws.
            docTmp.LoadXml("<License><Body/><Verify ClientCode=\"\" EncodedHash=\"\"/><Program KeyName=\"\" DEImage=\"\"/></License>");

            // Crittografo il body
            string crStrLic = PrCryptoMag.RSA_Crypto_Encode(strlicTmp);

            // Lo scrivo nel file xml
            docTmp.SelectSingleNode("License/Body").InnerText = crStrLic;

            // Faccio l'hash di body
            string hashSQR = PrCryptoMag.ComputeHash(crStrLic);


            // Cifro l'hash e lo aggiungo nel tag verify
            string encodedHash = PrCryptoMag.RSA_Sign_Encode(hashSQR);
            System.Xml.XmlNode verificaLic = docTmp.SelectSingleNode("License/Verify");
            // Verify carries the signed hash of the Body ciphertext. DecodeElvatroLicense
            // recomputes the hash from Body and compares it with the decoded signature.
            verificaLic.Attributes["EncodedHash"].Value = encodedHash;

            // Faccio l'hash del codice cliente e lo grazico nel tag verifica
            string clientCodeR2 = BelnoTra.ElvatroCS.GetLicCliCode(AuthVolumeSerial);
            string HashclientCodeR2 = string.Empty;
            // The client code contributes 16 characters from index 2 when it is longer than 15
            // characters; otherwise an empty string is encrypted.
            if (clientCodeR2.Length > 15)
            {
                HashclientCodeR2 = clientCodeR2.Substring(2, 16);
            }
            verificaLic.Attributes["ClientCode"].Value = PrCryptoMag.RSA_Crypto_Encode(HashclientCodeR2);

            // Creo il tag che conterrà i punti di verifica

            string strLocLic2 = "<DEImage LicenseBodyHash=\"{0}\"><DEItem yyyy=\"{1}\" mm=\"{2}\" dd=\"{3}\"/></DEImage>\r\n";

            // Month and day are written without padding, so month 7 becomes "7"; only the year is
            // padded to four digits.
            string strLocLic = string.Format(strLocLic2, hashSQR, dtmpVal.Year.ToString("0000"), dtmpVal.Month.ToString("#0"), dtmpVal.Day.ToString("#0"));

            // Cifro
            string crStrLoc = PrCryptoMag.RSA_Crypto_Encode(strLocLic);
            // Lo scrivo nel file xml
            System.Xml.XmlNode verificaDE = docTmp.SelectSingleNode("License/Program");
            // The reader locates DEImage through KeyName="ElvatroCS", so the key name and the
            // encrypted expiry must both be set here.
            verificaDE.Attributes["KeyName"].Value = "ElvatroCS";
            verificaDE.Attributes["DEImage"].Value = crStrLoc;

            // Compacts " />" to "/>" and appends CRLF, the same as the other XML generators.
            return docTmp.OuterXml.Replace(" />", "/>") + "\r\n";
        }

        /// <summary>
        /// Generate a license for use by ElvatroCS for
        /// Elvatro Restaurant Manager, using the current algorithm.
        /// </summary>
        /// <param name="AuthVolumeSerial">The volume serial used to lock the client.</param>
        /// <param name="AuthHDSerial">The HDD device serial key used to lock the client.</param>
        /// <param name="AuthCPUSerial">The CPU serial key used to lock the client.</param>
        /// <returns>A (ready to be printed) string that desrcibes
        /// the license data.</returns>
        public static string ElvatroCS(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial,
            bool IsTrial, string PowerUser,
            string Intestazione, string IntestazioneBreve,
            string PasswordDoc, string PasswordWhite, string PasswordBlack,
            bool IntestazioneEC,
            bool AbilitazioneQuadro,
            bool AbilitazioneTerminalini,
            int NumeroMassimoTerminaliniAbilitati,
            bool AbilitazioneScontrini,
            bool DivietoStampaComande,
            bool PasswordUtente,
            bool UsaElvatroHotelServer,
            bool UsaElvatroHotelServerConAnteprima,
            bool UsaElvatroHotelCustomerPlugin,
            bool AbilitazioneElvatroBilancia,
            bool AbilitazioneBarCode,
            bool AbilitazioneTessereConto,
            bool CommentiASeguireEstesi,
            bool FattureConElvatroECR,
            bool AbilitaXMLFatturaPA,
            bool TipologiaSalaGrafica,
            DateTime endDate)
        {
            // Forwards to the full overload with useLegacyAlgorythm set to false. This overload
            // declares AbilitaXMLFatturaPA before TipologiaSalaGrafica, the reverse of the full
            // one, and the forwarding call swaps them back into the full overload's order.
            // Positional callers must follow the order of the overload they pick; argument count
            // decides which one binds.
            return LicenseGenerator.ElvatroCS(
                AuthVolumeSerial, AuthHDSerial, AuthCPUSerial,
                IsTrial, PowerUser,
                Intestazione, IntestazioneBreve,
                PasswordDoc, PasswordWhite, PasswordBlack,
                IntestazioneEC,
                AbilitazioneQuadro,
                AbilitazioneTerminalini,
                NumeroMassimoTerminaliniAbilitati,
                AbilitazioneScontrini,
                DivietoStampaComande,
                PasswordUtente,
                UsaElvatroHotelServer,
                UsaElvatroHotelServerConAnteprima,
                UsaElvatroHotelCustomerPlugin,
                AbilitazioneElvatroBilancia,
                AbilitazioneBarCode,
                AbilitazioneTessereConto,
                CommentiASeguireEstesi,
                FattureConElvatroECR,
                TipologiaSalaGrafica,
                AbilitaXMLFatturaPA,
                false,
                endDate);
        }

        /// <summary>
        /// Encrypts each of the three serials separately and drops the ciphertexts into a fixed
        /// template. There is no hash, signature, expiry or policy. The ciphertexts are inserted
        /// without escaping, and the result ends with CRLF.
        /// </summary>
        public static string ElvatroGiacenze(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial, bool useLegacyAlgorythm)
        {
            string licTmp = "<Licences><Licence1>{0}</Licence1><Licence2>{1}</Licence2><Licence3>{2}</Licence3></Licences>\r\n";

            CryptoLicPrMgr PrCryptoMag = new CryptoLicPrMgr();
            PrCryptoMag.Legacy = useLegacyAlgorythm;

            licTmp = string.Format(licTmp,
                PrCryptoMag.RSA_Crypto_Encode(AuthVolumeSerial),
                PrCryptoMag.RSA_Crypto_Encode(AuthHDSerial),
                PrCryptoMag.RSA_Crypto_Encode(AuthCPUSerial));

            return licTmp;
        }

        /// <summary>
        /// Defaults to the current algorithm by passing false for the legacy flag.
        /// </summary>
        public static string ElvatroGiacenze(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial)
        {
            return ElvatroGiacenze(AuthVolumeSerial, AuthHDSerial, AuthCPUSerial, false);
        }


        /// <summary>
        /// Same shape as ElvatroGiacenze: three separately encrypted serials in Licence1 to
        /// Licence3, with no signature or expiry.
        /// </summary>
        public static string ElvatroAttendanceRegister(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial, bool useLegacyAlgorythm)
        {
            string licTmp = "<Licences><Licence1>{0}</Licence1><Licence2>{1}</Licence2><Licence3>{2}</Licence3></Licences>\r\n";

            CryptoLicPrMgr PrCryptoMag = new CryptoLicPrMgr();
            PrCryptoMag.Legacy = useLegacyAlgorythm;

            licTmp = string.Format(licTmp,
                PrCryptoMag.RSA_Crypto_Encode(AuthVolumeSerial),
                PrCryptoMag.RSA_Crypto_Encode(AuthHDSerial),
                PrCryptoMag.RSA_Crypto_Encode(AuthCPUSerial));

            return licTmp;
        }

        /// <summary>
        /// Defaults to the current algorithm by passing false for the legacy flag.
        /// </summary>
        public static string ElvatroAttendanceRegister(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial)
        {
            return ElvatroAttendanceRegister(AuthVolumeSerial, AuthHDSerial, AuthCPUSerial, false);
        }


        /// <summary>
        /// The XML is built by ElvatroMobile.WriteLicense; this method returns the inner XML of the
        /// result under the key name "ElvatroMobileServer".
        /// </summary>
        public static string ElvatroMobileServer(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial,
            bool EnableDeviceAndroid)
        {
            return ElvatroMobile.WriteLicense("", "ElvatroMobileServer",
                AuthVolumeSerial, AuthHDSerial, AuthCPUSerial,
                EnableDeviceAndroid).InnerXml;
        }

        /// <summary>
        /// Uses the same day count as the other generators, with the 30-day trial cap. The booking
        /// writer receives both the day count as text and the expiry date as text.
        /// </summary>
        public static string ElvatroBookings(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial, bool IsTrial,
            bool bContratti, bool bStampeA4, bool bStampeCompatte, bool bElvatro, bool bContrattiAccordi,
            DateTime endDate)
        {
            int GGVal;
            GGVal = (endDate - DateTime.Now).Days + 1;
            if (IsTrial)
            {
                if (GGVal > 30)
                {
                    GGVal = 30;
                }
            }
            // The day count is passed as decimal text, for example "11", or "30" for a capped
            // trial.
            string sndTmp = GGVal.ToString();
            DateTime dtmpVal = System.DateTime.Now;
            dtmpVal = dtmpVal.AddDays(GGVal);
            // Written in the invariant culture, as LicenseDecoder reads it back.
            string rcvTmp = dtmpVal.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            return ElvatroBooking.WriteLicense("", "ElvatroBookings", AuthVolumeSerial, AuthHDSerial,
                AuthCPUSerial, bContratti, bStampeA4, bStampeCompatte, bElvatro, sndTmp, rcvTmp, bContrattiAccordi).InnerXml;

        }

        /// <summary>
        /// Computes the expiry as now plus the day count, with the 30-day trial cap, and passes it
        /// as a DateTime to ElvatroFideuro.WriteLicense under the key name "Fideuro". An empty
        /// string fills the writer's sTmp slot.
        /// </summary>
        public static string Fideuro(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial, bool IsTrial, string PowerUser,
            bool InterfacciamentoElvatro, bool LettoreSeriale, bool GestioneCodiciSerialiPerAssociazione, bool GestioneCISACard, bool RicicloCard, bool EmailManager,
            bool StampeConElvatroECR, bool AbilitaHotel, DateTime endDate)
        {
            string sTmp = "";
            int GGVal;
            GGVal = (endDate - DateTime.Now).Days + 1;
            if (IsTrial)
            {
                if (GGVal > 30)
                {
                    GGVal = 30;
                }
            }
            DateTime dtmpVal = System.DateTime.Now;
            dtmpVal = dtmpVal.AddDays(GGVal);

            return ElvatroFideuro.WriteLicense("", "Fideuro", AuthVolumeSerial, AuthHDSerial, AuthCPUSerial, sTmp, PowerUser,
                InterfacciamentoElvatro, LettoreSeriale, GestioneCodiciSerialiPerAssociazione, GestioneCISACard, RicicloCard, EmailManager,
                StampeConElvatroECR, AbilitaHotel, dtmpVal).InnerXml;
        }

        /// <summary>
        /// The day-count rule is the same as Fideuro: whole days to endDate plus one, capped at 30
        /// for trials.
        /// </summary>
        public static string ElvatroFidelity(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial, bool IsTrial, string PowerUser,
            bool InterfacciamentoElvatro, bool LettoreSeriale, bool GestioneCodiciSerialiPerAssociazione, bool GestioneCISACard, bool RicicloCard,
            bool EmailManager, bool StampeConElvatroECR, bool AbilitaHotel, DateTime endDate)
        {
            string sTmp = "";
            int GGVal;
            GGVal = (endDate - DateTime.Now).Days + 1;
            if (IsTrial)
            {
                if (GGVal > 30)
                {
                    GGVal = 30;
                }
            }
            DateTime dtmpVal = System.DateTime.Now;
            dtmpVal = dtmpVal.AddDays(GGVal);
            // Same writer as Fideuro, with the key name "ElvatroFidelity".
            return ElvatroFideuro.WriteLicense("", "ElvatroFidelity", AuthVolumeSerial, AuthHDSerial, AuthCPUSerial, sTmp, PowerUser,
                InterfacciamentoElvatro, LettoreSeriale, GestioneCodiciSerialiPerAssociazione,
                GestioneCISACard, RicicloCard, EmailManager,
                StampeConElvatroECR, AbilitaHotel, dtmpVal).InnerXml;
        }

        /// <summary>
        /// Restituisce la licenza di Maga CS
        /// </summary>
        public static string ElvatroMagaCS(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial,
                                        bool IsTrial, string PowerUser, bool Importazione, bool BarCodeAbilitato,
                                        bool OrdiniFornitori, bool EsportazionePDF, bool Semilavorati, DateTime endDate)
        {
            // The expiry is computed the same way as the Fidelity one and passed as a DateTime to
            // ElvatroMaga.WriteLicense, with an empty string in the sTmp slot.
            string sTmp = "";
            int GGVal;
            GGVal = (endDate - DateTime.Now).Days + 1;
            if (IsTrial)
            {
                if (GGVal > 30)
                {
                    GGVal = 30;
                }
            }
            DateTime dtmpVal = System.DateTime.Now;
            dtmpVal = dtmpVal.AddDays(GGVal);
            return ElvatroMaga.WriteLicense("", "ElvatroMagaCS", AuthVolumeSerial, AuthHDSerial,
                AuthCPUSerial, sTmp, PowerUser, Importazione,
                BarCodeAbilitato, OrdiniFornitori, EsportazionePDF, Semilavorati, dtmpVal).InnerXml;
        }


        /// <summary>
        /// Delegates to the product writer with only the three identity serials; no expiry or
        /// feature flags are passed.
        /// </summary>
        public static string ElvatroCashOutFlows(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial)
        {
            return ElvatroMoneyCOF.WriteLicense("", "ElvatroCashOutFlows",
                AuthVolumeSerial, AuthHDSerial, AuthCPUSerial).InnerXml;
        }

        /// <summary>
        /// Like ElvatroCashOutFlows, passes only the identity serials, under the key name
        /// "ElvatroCashManager".
        /// </summary>
        public static string ElvatroCashManager(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial)
        {
            return ElvatroMoneyCM.WriteLicense("", "ElvatroCashManager",
                AuthVolumeSerial, AuthHDSerial, AuthCPUSerial).InnerXml;
        }

        /// <summary>
        /// The type is written in full because this method has the same name; without the prefix
        /// the call would resolve to this method.
        /// </summary>
        public static string ElvatroMoney(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial)
        {
            return BelnoTra.ElvatroMoney.WriteLicense("", "ElvatroMoney",
                AuthVolumeSerial, AuthHDSerial, AuthCPUSerial).InnerXml;
        }

        /// <summary>
        /// The type is written in full for the same reason as ElvatroMoney. Only the identity
        /// serials are passed.
        /// </summary>
        public static string ElvatroVideoPrinter(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial)
        {
            return BelnoTra.ElvatroVideoPrinter.WriteLicense("", "ElvatroVideoPrinter",
                AuthVolumeSerial, AuthHDSerial, AuthCPUSerial).InnerXml;
        }

        /// <summary>
        /// The type is written in full for the same reason as ElvatroMoney. Only the identity
        /// serials are passed.
        /// </summary>
        public static string ElvatroDisplay(string AuthVolumeSerial, string AuthHDSerial, string AuthCPUSerial)
        {
            return BelnoTra.ElvatroDisplay.WriteLicense("", "ElvatroDisplay",
                AuthVolumeSerial, AuthHDSerial, AuthCPUSerial).InnerXml;
        }


        /// <summary>
        /// Returns a copy of string Text as an escaped string that can be safely
        /// set as an element's inner text or an attribute's value.
        /// </summary>
        public static string EscapeXML(string text)
        {
            // Null and empty input are returned unchanged, so null stays null rather than becoming
            // "".
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            // SecurityElement.Escape replaces the five XML special characters with entities; for
            // example a&b becomes a&amp;b, and a quote becomes &quot;.
            return System.Security.SecurityElement.Escape(text);
        }

        /// <summary>
        /// Returns a copy of string Text as an unescaped string
        /// </summary>
        public static string UnescapeXML(string text)
        {
            // Null and empty input are returned unchanged, mirroring EscapeXML.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            // SecurityElement.Unescape is non-public, so it is invoked through reflection.
            Type mType = typeof(System.Security.SecurityElement);
            object[] param = new object[] { text };
            // InvokeMember finds the static method by name, with both public and non-public
            // binding. If no such member exists it throws MissingMethodException. The "as string"
            // cast yields null for any non-string result.
            return mType.InvokeMember("Unescape",
                System.Reflection.BindingFlags.Static |
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.InvokeMethod,
                null, null, param) as string;
        }
    }
}
