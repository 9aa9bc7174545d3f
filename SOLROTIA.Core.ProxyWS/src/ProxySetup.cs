namespace SOLROTIA.Core.ProxyWS
{
    /// <summary>
    /// How the web service is reached: None goes direct, Default through the system proxy, Manual
    /// through the address and port given.
    /// </summary>
    public enum ProxySetType
    {
        None,
        Default,
        Manual
    }

    /// <summary>
    /// Proxy settings of the web service client, saved as XML in Config\Proxy.config.
    /// </summary>
    public class ProxySetup
    {
        public ProxySetType ProxySet { get; set; }
        public string ProxyAddress { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyDomain { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }
    }
}
