using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using BelnoTra;
using Xunit;

namespace Suite.Tests
{
    /// <summary>BelnoTra (013): licences issued for this machine's fingerprint, decoded and validated.</summary>
    public class BelnoTraTests
    {
        private static string[] FingerPrint()
        {
            string[] lines = new LicenseValidator("unused.xml").FingerPrint.Split('\n');
            Assert.Equal(4, lines.Length);
            return lines;
        }

        private static string ElvatroCS(string[] fp, bool isTrial, DateTime endDate)
        {
            return LicenseGenerator.ElvatroCS(fp[0], fp[1], fp[2], isTrial, "admin", "Ditta Srl", "Ditta", "", "", "", false, false, true, 2,
                true, false, false, false, false, false, false, true, false, false, false, false, false, endDate);
        }

        private static int Validate(string license)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, license);
            try { return new LicenseValidator(file).Validate(); }
            finally { File.Delete(file); }
        }

        [Fact]
        public void ElvatroCS_trial_licence_decodes_by_its_product_name_bound_to_this_volume_and_capped_at_30_days()
        {
            string[] fp = FingerPrint();
            string license = ElvatroCS(fp, true, DateTime.Now.AddDays(90));

            ElvatroInfo info = (ElvatroInfo)LicenseDecoder.DecodeKnown("ElvatroCS", license);

            Assert.Equal(fp[0], info.AuthVolumeSerial);
            Assert.Equal(2, info.NumeroMassimoTerminaliniAbilitati);
            Assert.True(info.AbilitazioneBarCode);
            Assert.Equal(DateTime.Today.AddDays(30), info.endDate);
        }

        [Fact]
        public void A_licence_whose_body_was_changed_is_refused()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ElvatroCS(FingerPrint(), false, DateTime.Now.AddDays(90)));
            XmlNode body = doc.SelectSingleNode("License/Body");
            body.InnerText = (body.InnerText[0] == '1' ? "2" : "1") + body.InnerText.Substring(1);

            Exception ex = Assert.Throws<Exception>(() => LicenseDecoder.DecodeUnknown(doc.OuterXml));
            Assert.Equal("Licenza non valida", ex.Message);
        }

        [Fact]
        public void Extending_a_trial_licence_reissues_it_past_the_trial_cap()
        {
            string extended = LicenseGenerator.ExtendLicenseExpirationDate(ElvatroCS(FingerPrint(), true, DateTime.Now.AddDays(90)), DateTime.Now.AddDays(200));

            Assert.Equal(DateTime.Today.AddDays(200), ((ElvatroInfo)LicenseDecoder.Decode(extended)).endDate);
        }

        [Fact]
        public void Maga_and_Fidelity_licences_decode_by_their_product_names()
        {
            string[] fp = FingerPrint();
            string maga = LicenseGenerator.ElvatroMagaCS(fp[0], fp[1], fp[2], false, "admin", true, false, true, false, true, DateTime.Now.AddDays(60));
            string fidelity = LicenseGenerator.ElvatroFidelity(fp[0], fp[1], fp[2], true, "admin", false, true, false, false, false, true, false, false, DateTime.Now.AddDays(60));

            ElvatroMagaInfo magaInfo = (ElvatroMagaInfo)LicenseDecoder.DecodeKnown("ElvatroMagaCS", maga);
            ElvatroFidelityInfo fidelityInfo = (ElvatroFidelityInfo)LicenseDecoder.DecodeKnown("ElvatroFidelity", fidelity);

            Assert.Equal(fp[0], magaInfo.AuthVolumeSerial);
            Assert.True(magaInfo.OrdiniFornitori && !magaInfo.BarCodeAbilitato);
            Assert.Equal(DateTime.Today.AddDays(60), magaInfo.endDate);
            Assert.True(fidelityInfo.LettoreSeriale && fidelityInfo.EmailManager && !fidelityInfo.AbilitaHotel);
            Assert.Equal(DateTime.Today.AddDays(30), fidelityInfo.endDate);
        }

        [Fact]
        public void Container_licences_are_neither_issued_nor_accepted()
        {
            string[] fp = FingerPrint();
            Assert.Throws<NotSupportedException>(() => LicenseGenerator.ElvatroMoney(fp[0], fp[1], fp[2]));
            Assert.Throws<NotSupportedException>(() => LicenseGenerator.ElvatroBookings(fp[0], fp[1], fp[2], false, true, true, true, true, true, DateTime.Now.AddDays(60)));

            string container = "<LicenseContainer License=\"AAAA\" Sign=\"BBBB\"/>";
            Exception ex = Assert.Throws<Exception>(() => LicenseDecoder.DecodeKnown("ElvatroMoney", container));
            Assert.Equal("Licenza non valida", ex.Message);
        }

        [Fact]
        public void Giacenze_licence_holds_the_three_serials_encrypted()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(LicenseGenerator.ElvatroGiacenze("VOL123", "HDD456", "CPU789"));

            Assert.Equal("HDD456", new CryptoLicPbMgr().RSA_Crypto_Decode(doc.SelectSingleNode("Licences/Licence2").InnerText));
        }

        [Fact]
        public void Orderman_key_is_the_hash_of_the_mirrored_doubled_serial()
        {
            Assert.Equal(new CryptoLicPbMgr().ComputeHash("bbaa"), LicenseGenerator.ElvatroOrderman(" ab "));
        }

        [Fact]
        public void Unified_licence_for_this_machine_validates_twice_and_gives_its_flags()
        {
            string[] fp = FingerPrint();
            string file = Path.GetTempFileName();
            File.WriteAllText(file, LicenseGenerator.UnifiedLicense(fp[0], fp[1], fp[2], fp[3], 2, false, null,
                new Dictionary<string, string> { { "Modulo", "3" } }, DateTime.Now.AddDays(90)));
            LicenseValidator validator = new LicenseValidator(file);

            try
            {
                Assert.Equal(0, validator.Validate());
                Assert.Equal(0, validator.Validate());
            }
            finally { File.Delete(file); }
            Assert.Equal("3", validator.GetFlagValue("Modulo"));
            Assert.Equal(DateTime.Today.AddDays(90), validator.DataScadenza);
        }

        [Fact]
        public void Unified_licence_for_other_hardware_or_expired_is_refused()
        {
            string[] fp = FingerPrint();
            CryptoLicPbMgr c = new CryptoLicPbMgr();
            string other = LicenseGenerator.UnifiedLicense(c.GetLicInstCode("1A2B3C4D", 1), c.GetLicInstCode("DISK0001"), c.GetLicInstCode("CPU0001"),
                c.GetLicInstCode("0A0B0C0D0E0F"), 1, false, null, new Dictionary<string, string>(), DateTime.Now.AddDays(90));
            string expired = LicenseGenerator.UnifiedLicense(fp[0], fp[1], fp[2], fp[3], 1, false, null, new Dictionary<string, string>(), DateTime.Now.AddDays(-5));

            Assert.Equal(3, Validate(other));
            Assert.Equal(4, Validate(expired));
            Assert.Equal(1, new LicenseValidator(Path.Combine(Path.GetTempPath(), "missing-licence.xml")).Validate());
        }
    }
}
