/*
 * Checks a license XML file against this machine and reads its feature flags. Validate loads the
 * file, checks the Body text against the signed hash in Verify, and decrypts Body into a second
 * document. It then counts how many hardware serials match the Identity entries and checks the
 * DEImage hash and the expiry date. Only after all of these pass does it copy the Policy
 * attributes into Flags, where GetFlagValue reads them. FingerPrint builds the per-machine codes
 * from the same four hardware sources with the same fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace BelnoTra
{
    public class LicenseValidator
    {
        [DllImport("kernel32", SetLastError = true)]
        public static extern uint GetWindowsDirectory(StringBuilder buffer, uint length);

        /// <summary>
        /// Reads into a 260-character buffer and ignores the API's return value, so the result is
        /// whatever text the call wrote into the buffer.
        /// </summary>
        private string WindowsDirectory
        {
            get
            {
                StringBuilder sb = new StringBuilder(260);
                GetWindowsDirectory(sb, 260);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Read only when Validate runs, so changing it after construction changes which file the
        /// next Validate loads.
        /// </summary>
        public String filename { get; set; }
        private Dictionary<string, string> flags = new Dictionary<string, string>();
        public Dictionary<string, string> Flags { get { return flags; } }

        /// <summary>
        /// Assigned in Validate before the expiry test, so after a LicenseExpired result it still
        /// holds the date that failed.
        /// </summary>
        private DateTime dataScadenza;
        public DateTime DataScadenza { get { return this.dataScadenza; } }

        #region Nuove

        public LicenseValidator()
        {
            this.filename = Path.Combine(this.WindowsDirectory, "LineaElvatroLicense.xml");
        }

        public LicenseValidator(String filename)
        {
            this.filename = filename;
        }

        #endregion

        #region public

        /// <summary>
        /// Produces four codes joined by newlines, in the order volume, disk, CPU, MAC. Each source
        /// falls back to its FAKE_ constant when it returns empty or whitespace after trimming.
        /// </summary>
        public string FingerPrint
        {
            get
            {
                CryptoLicPbMgr c = new CryptoLicPbMgr();
                StringBuilder sb = new StringBuilder();

                String serial;

                serial = HWDetector.GetVolumeSerialNumber().Trim();
                if (String.IsNullOrEmpty(serial))
                    serial = FAKE_VOL;

                // Only the volume code passes 1 as the second argument; the other three pass 0.
                sb.AppendLine(c.GetLicInstCode(serial, 1, false));


                serial = HWDetector.GetPhysicalDiskSerialNumber().Trim();
                if (String.IsNullOrEmpty(serial))
                    serial = FAKE_HDD;
                sb.AppendLine(c.GetLicInstCode(serial, 0, false));


                serial = HWDetector.GetProcessorSerial().Trim();
                if (String.IsNullOrEmpty(serial))
                    serial = FAKE_CPU;
                sb.AppendLine(c.GetLicInstCode(serial, 0, false));

                serial = HWDetector.GetMacAddresses().Trim();
                if (String.IsNullOrEmpty(serial))
                    serial = FAKE_MAC;
                // Append rather than AppendLine, so the result has no trailing newline.
                sb.Append(c.GetLicInstCode(serial, 0, false));


                return sb.ToString();
            }
        }

        /// <summary>
        /// Validate skips any Identity attribute equal to one of these, so a license built from a
        /// fallback fingerprint gets no match point for that source.
        /// </summary>
        const string FAKE_VOL = "FAKEVOL0";
        const string FAKE_HDD = "FAKEHDD0";
        const string FAKE_CPU = "FAKECPU0";
        const string FAKE_MAC = "FAKEADAPTER0";

        /// <summary>
        /// Values returned by Validate.
        /// </summary>
        const int OK = 0;
        const int FileNotFound = 1;
        const int InvalidFormat = 2;
        const int FingerPrintWeak = 3;
        const int LicenseExpired = 4;

        const int GenericError = 5;

        public int Validate()
        {
            // Stays GenericError only if no path below assigns a result; every early exit returns
            // directly.
            int ret = GenericError;
            int minmatchvalue = 0;

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the license file are
                // not fetched.
                doc.XmlResolver = null;

                if (File.Exists(this.filename))
                    doc.Load(this.filename);
                else
                    return FileNotFound;

                XmlNode body;
                XmlNode verify;
                XmlNode program;

                body = doc.SelectSingleNode("License/Body");
                verify = doc.SelectSingleNode("License/Verify");
                program = doc.SelectSingleNode("License/Program");

                if (body == null || verify == null || program == null)
                    return InvalidFormat;

                CryptoLicPbMgr c = new CryptoLicPbMgr();

                // The hash of the still-encrypted Body text is reused later, where DEImage's
                // LicenseBodyHash must equal it.
                String hash_text = c.ComputeHash(body.InnerText);

                String hash_sign = c.RSA_Sign_Decode(verify.Attributes["EncodedHash"].Value);

                if (hash_text != hash_sign)
                    return InvalidFormat;

                //'estrazione licenza
                String licBodyXml = c.RSA_Crypto_Decode(body.InnerText);

                // The decrypted body is parsed as its own document, so a malformed result raises
                // XmlException and yields InvalidFormat.
                XmlDocument docLic = new XmlDocument();
                docLic.XmlResolver = null;
                docLic.LoadXml(licBodyXml);

                XmlNode identity = docLic.SelectSingleNode("LicenseBody/Program/Identity");

                if (identity == null)
                    return InvalidFormat;

                //'controllo fingerprint
                string volume_serial = identity.Attributes["VOL"].Value;
                string hd_serial = identity.Attributes["HDD"].Value;
                string cpu_serial = identity.Attributes["CPU"].Value;
                string mac_addresses = identity.Attributes["MAC"].Value;

                // A missing VOL, HDD, CPU, MAC or MIN attribute throws NullReferenceException and
                // ends as GenericError. A non-numeric MIN ends the same way through int.Parse.
                string min_match = identity.Attributes["MIN"].Value;

                // The fallback check uses the untrimmed license value, but the hardware comparison
                // trims both sides.
                if (!String.IsNullOrEmpty(volume_serial))
                    if(volume_serial != FAKE_VOL)
                        if (volume_serial.Trim() == HWDetector.GetVolumeSerialNumber().Trim())
                            minmatchvalue++;
                
                
                if(!String.IsNullOrEmpty(hd_serial))
                    if(hd_serial != FAKE_HDD)
                        if (hd_serial.Trim() == HWDetector.GetPhysicalDiskSerialNumber().Trim())
                            minmatchvalue++;
                
                if(!String.IsNullOrEmpty(cpu_serial))
                    if(cpu_serial != FAKE_CPU)
                        if (cpu_serial.Trim() == HWDetector.GetProcessorSerial().Trim())
                            minmatchvalue++;
                
                if (!String.IsNullOrEmpty(mac_addresses))
                    if (mac_addresses != FAKE_MAC)
                    {
                        // Each side is split on '|' with empty pieces dropped, so "A||B" gives two
                        // entries.
                        string[] chksums = HWDetector.GetMacAddresses().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        string[] licchk = mac_addresses.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                        // Each equal pair adds one, so the MAC source alone can add more than one
                        // point. Example: license "A|B" and hardware "A|B" give 2; with a matching
                        // volume that makes 3, which passes MIN="3". MIN="0" passes with no
                        // matches.
                        foreach (string lc in licchk)
                            foreach (string lchw in chksums)
                                if (lc == lchw)
                                    minmatchvalue++;
                    }

                //Se il licenziatario specifica un valore minimo per il match
                //del fingerprint allora devono coincidere altrimenti non si avvia
                if (minmatchvalue < int.Parse(min_match))
                    return FingerPrintWeak;

                //DigSign
                XmlNode sign = program.Attributes["DEImage"];
                if (sign == null)
                    return InvalidFormat;

                XmlDocument xmldigsign = new XmlDocument();
                xmldigsign.XmlResolver = null;
                // DEImage is decrypted and parsed as XML, and its root must carry LicenseBodyHash.
                xmldigsign.LoadXml(c.RSA_Crypto_Decode(sign.Value));

                sign = xmldigsign.DocumentElement.Attributes["LicenseBodyHash"];
                if (sign == null)
                    return InvalidFormat;

                if (sign.Value != hash_text)
                    return InvalidFormat;

                XmlNode deitem = xmldigsign.SelectSingleNode("//DEItem");
                // A missing DEItem or missing yyyy/mm/dd attribute throws and ends as
                // GenericError; an impossible date such as mm=13 does the same.
                this.dataScadenza = new DateTime(Int32.Parse(deitem.Attributes["yyyy"].Value), Int32.Parse(deitem.Attributes["mm"].Value), Int32.Parse(deitem.Attributes["dd"].Value));

                // The date is at midnight, so a license whose date is today already counts as
                // expired once the day has started.
                if (DataScadenza < DateTime.Now)
                    return LicenseExpired;

                //imposto policy
                XmlNode policy = docLic.SelectSingleNode("LicenseBody/Program/Policy");
                // Flags of an earlier Validate on the same instance are dropped first.
                this.flags.Clear();
                // A missing Policy node throws here and yields GenericError. Because this step
                // comes after Clear, flags from an earlier successful run would already be gone.
                foreach (XmlAttribute attr in policy.Attributes)
                    this.flags.Add(attr.Name, attr.Value);

                ret = OK;

            }
            catch (XmlException ex)
            {
                // Only the message is written; the result code is what the caller sees.
                System.Console.WriteLine(ex.Message);
                ret = InvalidFormat;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                ret = GenericError;
            }

            return ret;
        }

        /// <summary>
        /// Returns an empty string both for an unknown flag and for a flag whose value is empty, so
        /// callers cannot tell the two apart.
        /// </summary>
        public string GetFlagValue(string flag)
        {
            string ret = string.Empty;

            if (Flags.ContainsKey(flag))
                ret = Flags[flag];

            return ret;
        }

        #endregion
    }
}
