// REFUSAL STAND-IN, not the real code: container licences (LicenseContainer) are signed and encrypted
// with the maker's DSA key pair, which this project does not hold, and no key is made for them.
// AuthCheckPubLib therefore verifies no signature (DSAVerifyHash is always false, so every container
// licence is refused) and the container writers refuse to issue a licence. Licence checks stay in force.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace BelnoTra
{
    /// <summary>DSA verification and decryption of container licences: refuses, see the top of the file.</summary>
    public static class AuthCheckPubLib
    {
        public static string ComputeHash(string data)
        {
            using (SHA1 sha = SHA1.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(data)));
        }

        /// <summary>Without the maker's public key no signature verifies.</summary>
        public static bool DSAVerifyHash(string hash, string sign)
        {
            return false;
        }

        public static string DecryptData(string data)
        {
            throw new NotSupportedException(ContainerWriter.NoKey);
        }
    }

    internal static class ContainerWriter
    {
        internal const string NoKey = "Chiave di firma delle licenze container non disponibile: the signing key of container licences is not available.";

        internal static XmlDocument Refuse(string keyName)
        {
            throw new NotSupportedException(keyName + ": " + NoKey);
        }
    }

    public static class ElvatroMobile
    {
        public static XmlDocument WriteLicense(string sTmp, string keyName, string authVolumeSerial, string authHDSerial, string authCPUSerial, bool enableDeviceAndroid)
        { return ContainerWriter.Refuse(keyName); }
    }

    public static class ElvatroBooking
    {
        public static XmlDocument WriteLicense(string sTmp, string keyName, string authVolumeSerial, string authHDSerial, string authCPUSerial,
            bool bContratti, bool bStampeA4, bool bStampeCompatte, bool bElvatro, string days, string endDate, bool bContrattiAccordi)
        { return ContainerWriter.Refuse(keyName); }
    }

    public static class ElvatroMoney
    {
        public static XmlDocument WriteLicense(string sTmp, string keyName, string authVolumeSerial, string authHDSerial, string authCPUSerial)
        { return ContainerWriter.Refuse(keyName); }
    }

    public static class ElvatroMoneyCOF
    {
        public static XmlDocument WriteLicense(string sTmp, string keyName, string authVolumeSerial, string authHDSerial, string authCPUSerial)
        { return ContainerWriter.Refuse(keyName); }
    }

    public static class ElvatroMoneyCM
    {
        public static XmlDocument WriteLicense(string sTmp, string keyName, string authVolumeSerial, string authHDSerial, string authCPUSerial)
        { return ContainerWriter.Refuse(keyName); }
    }

    public static class ElvatroVideoPrinter
    {
        public static XmlDocument WriteLicense(string sTmp, string keyName, string authVolumeSerial, string authHDSerial, string authCPUSerial)
        { return ContainerWriter.Refuse(keyName); }
    }

    public static class ElvatroDisplay
    {
        public static XmlDocument WriteLicense(string sTmp, string keyName, string authVolumeSerial, string authHDSerial, string authCPUSerial)
        { return ContainerWriter.Refuse(keyName); }
    }
}
