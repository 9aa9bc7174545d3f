using System.Net;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace SOLROTIA.Core.ProxyWS
{
    /// <summary>
    /// SOAP client of the activation web service (RequestCode.asmx). Each call sends the request
    /// certificate and the brand, and returns the certificate bytes; a refusal comes back as a
    /// SoapException whose Detail.FirstChild carries the attributes px:code and px:message.
    /// </summary>
    [WebServiceBinding(Name = "RequestCodeSoap", Namespace = SolrotiaService.Ns)]
    public class SolrotiaService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Every SOAP action below is this namespace plus the method name, and the same namespace
        /// wraps each request and response.
        /// </summary>
        public const string Ns = "http://tempuri.org/";

        /// <summary>
        /// Applies the saved proxy settings; null keeps the default proxy of the program's config.
        /// </summary>
        public void SetProxy(ProxySetup proxySetup)
        {
            // Without saved settings, the proxy the client already has is kept.
            if (proxySetup == null)
                return;
            // A WebProxy with no address sends requests direct.
            if (proxySetup.ProxySet == ProxySetType.None)
                Proxy = new WebProxy();
            if (proxySetup.ProxySet == ProxySetType.Default)
                Proxy = WebRequest.GetSystemWebProxy();
            if (proxySetup.ProxySet == ProxySetType.Manual)
                Proxy = new WebProxy(proxySetup.ProxyAddress, proxySetup.ProxyPort);
            // Credentials are attached only when a user name is given, and a null domain is sent
            // as empty. The null check covers a ProxySet outside the three values when no proxy
            // was set before.
            if (Proxy != null && !string.IsNullOrEmpty(proxySetup.ProxyUser))
                Proxy.Credentials = new NetworkCredential(proxySetup.ProxyUser, proxySetup.ProxyPassword, proxySetup.ProxyDomain ?? string.Empty);
        }

        /// <summary>
        /// Check2 and Check4 are the check calls made before the real download. The 4 variants add
        /// the contract code between the request and the brand.
        /// </summary>
        [SoapDocumentMethod(Ns + "Check2", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] Check2([XmlElement(DataType = "base64Binary")] byte[] request, string brandName)
        {
            // The object array must list the arguments in the method's parameter order. Index 0 of
            // the result is the returned value. A server refusal is thrown as SoapException rather
            // than returned.
            return (byte[])Invoke("Check2", new object[] { request, brandName })[0];
        }

        [SoapDocumentMethod(Ns + "Check4", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] Check4([XmlElement(DataType = "base64Binary")] byte[] request, string contrassegno, string brandName)
        {
            return (byte[])Invoke("Check4", new object[] { request, contrassegno, brandName })[0];
        }

        [SoapDocumentMethod(Ns + "Get2", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] Get2([XmlElement(DataType = "base64Binary")] byte[] request, string brandName)
        {
            return (byte[])Invoke("Get2", new object[] { request, brandName })[0];
        }

        [SoapDocumentMethod(Ns + "Get4", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] Get4([XmlElement(DataType = "base64Binary")] byte[] request, string contrassegno, string brandName)
        {
            return (byte[])Invoke("Get4", new object[] { request, contrassegno, brandName })[0];
        }

        /// <summary>
        /// GetOld2 sends the hardware id in place of a contract code.
        /// </summary>
        [SoapDocumentMethod(Ns + "GetOld2", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] GetOld2([XmlElement(DataType = "base64Binary")] byte[] request, string hwId, string brandName)
        {
            return (byte[])Invoke("GetOld2", new object[] { request, hwId, brandName })[0];
        }

        // The service's data calls (DPService.Gateway): sub-licence request, usage records and counters.
        [SoapDocumentMethod(Ns + "Set2", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] Set2([XmlElement(DataType = "base64Binary")] byte[] request, [XmlElement(DataType = "base64Binary")] byte[] requestSL, string brandName)
        {
            // Two base64 payloads are sent here, the request and the sub-licence request, in this
            // order.
            return (byte[])Invoke("Set2", new object[] { request, requestSL, brandName })[0];
        }

        [SoapDocumentMethod(Ns + "SetSH2", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] SetSH2([XmlElement(DataType = "base64Binary")] byte[] request, string brandName)
        {
            return (byte[])Invoke("SetSH2", new object[] { request, brandName })[0];
        }

        [SoapDocumentMethod(Ns + "SetC2", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] SetC2([XmlElement(DataType = "base64Binary")] byte[] request, string brandName)
        {
            return (byte[])Invoke("SetC2", new object[] { request, brandName })[0];
        }

        [SoapDocumentMethod(Ns + "GetC2", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] GetC2([XmlElement(DataType = "base64Binary")] byte[] request, string brandName)
        {
            return (byte[])Invoke("GetC2", new object[] { request, brandName })[0];
        }
    }
}
