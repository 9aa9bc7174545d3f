using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Services.Protocols;
using DPService.Model;
using SOLROTIA.Common;
using SOLROTIA.Core.ProxyWS;
using SOLROTIA.Plugin;
using ProxySetType = SOLROTIA.Core.ProxyWS.ProxySetType;
using ProxySetup = SOLROTIA.Core.ProxyWS.ProxySetup;

namespace DPService.Gateway
{
    /// <summary>
    /// The service's gateway to the activation web service. Start turns a request list
    /// [operation, flag, customerCode, idOld (, contrassegno)] into a SolrotiaService call, trying
    /// the URLs of Constants.UrlWS in order, first with the service's proxy settings and then through
    /// each proxy client registered over UDP; the first server that answers ends the search.
    /// </summary>
    public class WS : IDisposable
    {
        public List<ProxyClientAddress> ProxyClientsAddressList { get; set; }

        /// <summary>
        /// Returns the payload of the answer, or null. response gets the two cache flags, the
        /// detailed message ("...|PASS|" or "...|STOP|") and the short one (PASS or STOP). On a
        /// failure the first flag is set, so the caller keeps and reloads its local data instead of
        /// writing a missing answer over it.
        /// </summary>
        public byte[] Start(List<string> request, byte[] anag, byte[] requestSL, ref List<string> response)
        {
            Constants constants = new Constants();
            List<ProxySetup> proxies = new List<ProxySetup> { ServiceProxy() };
            foreach (ProxyClientAddress proxyClient in ProxyClientsAddressList ?? new List<ProxyClientAddress>())
                proxies.Add(new ProxySetup { ProxySet = ProxySetType.Manual, ProxyAddress = proxyClient.NameOrAddress, ProxyPort = proxyClient.Port });

            string message = "Timeout";
            foreach (string url in constants.UrlWS)
            {
                foreach (ProxySetup proxy in proxies)
                {
                    using (SolrotiaService ws = new SolrotiaService())
                    {
                        ws.Url = url;
                        ws.SetProxy(proxy);
                        try
                        {
                            byte[] result = Call(ws, request, anag, requestSL, constants.BrandName);
                            response = new List<string> { false.ToString(), false.ToString(), "Risposta del servizio di attivazione ricevuta.|PASS|", "PASS" };
                            return result;
                        }
                        catch (SoapException ex)
                        {
                            message = ex.Message;
                            if (ex.Detail != null && ex.Detail.FirstChild != null && ex.Detail.FirstChild.Attributes["px:code"] != null)
                                message = string.Format("Errore : {0} (Codice errore : {1})", ex.Detail.FirstChild.Attributes["px:message"].Value, ex.Detail.FirstChild.Attributes["px:code"].Value);
                            response = new List<string> { true.ToString(), false.ToString(), message + "|STOP|", "STOP" };
                            return null;
                        }
                        catch (Exception ex)
                        {
                            message = ex.Message;
                        }
                    }
                }
            }
            response = new List<string> { true.ToString(), false.ToString(), message + "|STOP|", "STOP" };
            return null;
        }

        private static byte[] Call(SolrotiaService ws, List<string> request, byte[] anag, byte[] requestSL, string brandName)
        {
            switch (request[0].Trim())
            {
                case "GET": return ws.Get2(anag, brandName);
                case "GET3": return ws.Get4(anag, request[4], brandName);
                case "CHECK": return ws.Check2(anag, brandName);
                case "GETOLD": return ws.GetOld2(anag, request[3], brandName);
                case "SET": return ws.Set2(anag, requestSL, brandName);
                case "SETSH": return ws.SetSH2(anag, brandName);
                case "SETC": return ws.SetC2(anag, brandName);
                case "GETC": return ws.GetC2(anag, brandName);
            }
            throw new ArgumentException("Operazione sconosciuta: " + request[0]);
        }

        /// <summary>
        /// The service's own proxy settings (Config\Proxy.config of the service, as the presenter
        /// writes them); null, the program's default, when there are none or they use the config.
        /// </summary>
        private static ProxySetup ServiceProxy()
        {
            try
            {
                using (Utils utils = new Utils("Service"))
                {
                    if (!File.Exists(utils.ProxyFullName.ToString()))
                        return null;
                    Proxy proxy = new Methods(new Main()).DeserializeProxyXML(utils.ProxyFullName);
                    if (proxy.ProxySet == SOLROTIA.Common.ProxySetType.Configurator)
                        return null;
                    return new ProxySetup
                    {
                        ProxySet = proxy.ProxySet == SOLROTIA.Common.ProxySetType.Manual ? ProxySetType.Manual : proxy.ProxySet == SOLROTIA.Common.ProxySetType.Default ? ProxySetType.Default : ProxySetType.None,
                        ProxyAddress = proxy.ProxyAddress,
                        ProxyPort = proxy.ProxyPort,
                        ProxyDomain = proxy.ProxyDomain,
                        ProxyUser = proxy.ProxyUser,
                        ProxyPassword = new EncDec().Decrypt(proxy.ProxyPassword, "PROXY_KEY_PLACEHOLDER")
                    };
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Whether a domain is open on the web service: no operation of the service answers it, so
        /// the domain counts as closed.
        /// </summary>
        public bool ExecCheckIsDomainOpen(string checkDomain)
        {
            return false;
        }

        /// <summary>
        /// Use-of-product data in JSON: no operation of the web service takes it, so nothing is sent.
        /// </summary>
        public void StartUofP(string json)
        {
        }

        public void Dispose()
        {
        }
    }
}
