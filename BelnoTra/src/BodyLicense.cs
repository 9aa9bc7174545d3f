using System;
using System.Xml;

namespace BelnoTra
{
    /// <summary>
    /// Writes a licence in the signed-body format of LicenseGenerator.ElvatroCS (current algorithm),
    /// the format LicenseDecoder reads for ElvatroMagaCS and ElvatroFidelity: encrypted Body, signed
    /// hash in Verify/EncodedHash, expiry in Program/@DEImage tied to the body hash.
    /// </summary>
    internal static class BodyLicense
    {
        internal static XmlDocument Write(string keyName, string authVolumeSerial, string authHDSerial, string authCPUSerial, string policy, DateTime endDate)
        {
            CryptoLicPrMgr c = new CryptoLicPrMgr();
            string body = string.Format("<LicenseBody><Program KeyName=\"{0}\"><Identity BaseIdentity=\"{1}\" HDSerial=\"{2}\" CPUSerial=\"{3}\"/><Policy{4}/></Program></LicenseBody>\r\n",
                keyName, LicenseGenerator.EscapeXML(c.InvertLicInstCode(authVolumeSerial, 0x1)),
                LicenseGenerator.EscapeXML(c.InvertLicInstCode(authHDSerial)), LicenseGenerator.EscapeXML(c.InvertLicInstCode(authCPUSerial)), policy);
            string crBody = c.RSA_Crypto_Encode(body);
            string hash = c.ComputeHash(crBody);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<License><Body/><Verify ClientCode=\"\" EncodedHash=\"\"/><Program KeyName=\"\" DEImage=\"\"/></License>");
            doc.SelectSingleNode("License/Body").InnerText = crBody;
            doc.SelectSingleNode("License/Verify/@EncodedHash").Value = c.RSA_Sign_Encode(hash);
            doc.SelectSingleNode("License/Verify/@ClientCode").Value = c.RSA_Crypto_Encode(ElvatroCS.GetLicCliCode(authVolumeSerial).Substring(2, 16));
            doc.SelectSingleNode("License/Program/@KeyName").Value = keyName;
            doc.SelectSingleNode("License/Program/@DEImage").Value = c.RSA_Crypto_Encode(string.Format(
                "<DEImage LicenseBodyHash=\"{0}\"><DEItem yyyy=\"{1:0000}\" mm=\"{2}\" dd=\"{3}\"/></DEImage>\r\n", hash, endDate.Year, endDate.Month, endDate.Day));
            return doc;
        }

        internal static string Flag(string name, bool value)
        {
            return string.Format(" {0}=\"{1}\"", name, value ? 1 : 0);
        }
    }

    public static class ElvatroMaga
    {
        public static XmlDocument WriteLicense(string sTmp0, string keyName, string authVolumeSerial, string authHDSerial, string authCPUSerial,
            string sTmp, string powerUser, bool importazione, bool barCodeAbilitato, bool ordiniFornitori, bool esportazionePDF, bool semilavorati, DateTime endDate)
        {
            return BodyLicense.Write(keyName, authVolumeSerial, authHDSerial, authCPUSerial,
                " PowerUser=\"" + LicenseGenerator.EscapeXML(powerUser) + "\"" + BodyLicense.Flag("Importazione", importazione) + BodyLicense.Flag("BarCodeAbilitato", barCodeAbilitato)
                + BodyLicense.Flag("OrdiniFornitori", ordiniFornitori) + BodyLicense.Flag("EsportazionePDF", esportazionePDF) + BodyLicense.Flag("Semilavorati", semilavorati), endDate);
        }
    }

    public static class ElvatroFideuro
    {
        public static XmlDocument WriteLicense(string sTmp0, string keyName, string authVolumeSerial, string authHDSerial, string authCPUSerial,
            string sTmp, string powerUser, bool interfacciamentoElvatro, bool lettoreSeriale, bool gestioneCodiciSerialiPerAssociazione,
            bool gestioneCISACard, bool ricicloCard, bool emailManager, bool stampeConElvatroECR, bool abilitaHotel, DateTime endDate)
        {
            return BodyLicense.Write(keyName, authVolumeSerial, authHDSerial, authCPUSerial,
                " PowerUser=\"" + LicenseGenerator.EscapeXML(powerUser) + "\"" + BodyLicense.Flag("InterfacciamentoElvatro", interfacciamentoElvatro)
                + BodyLicense.Flag("LettoreSeriale", lettoreSeriale) + BodyLicense.Flag("GestioneCodiciSerialiPerAssociazione", gestioneCodiciSerialiPerAssociazione)
                + BodyLicense.Flag("GestioneCISACard", gestioneCISACard) + BodyLicense.Flag("RicicloCard", ricicloCard) + BodyLicense.Flag("EmailManager", emailManager)
                + BodyLicense.Flag("StampeConElvatroECR", stampeConElvatroECR) + BodyLicense.Flag("AbilitaHotel", abilitaHotel), endDate);
        }
    }
}
