namespace BelnoTra
{
    /// <summary>
    /// Client code of an ElvatroCS licence, written in its Verify/ClientCode attribute.
    /// </summary>
    public static class ElvatroCS
    {
        /// <summary>
        /// The client code is the licence hash (40 hex digits) of the volume installation code.
        /// </summary>
        public static string GetLicCliCode(string authVolumeSerial)
        {
            return new CryptoLicPbMgr().ComputeHash(authVolumeSerial);
        }
    }
}
