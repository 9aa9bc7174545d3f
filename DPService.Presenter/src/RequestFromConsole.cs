/*
 * Serves requests that a management console sends over a socket. Analyze switches on the request
 * type and answers each one with a pipe-delimited status text such as "...|PASS|" or "...|STOP|",
 * framed by ToSend or ToSendMessage and written by currentSocketSend. License requests build a
 * binary-serialized customer request with a getRequestCode variant, and CallWS passes it to the
 * web-service gateway; the gateway's flags decide whether the model is rebuilt from the encrypted
 * cache files (getRequestCodeLocal) or the new response is written and loaded (LoadResponseWS,
 * WriteDB, WriteCache). UpdateShared turns a response into the lists held by ModelService. Callers
 * set socketDataRAC and isWithDetails before CallWS, which replies on that socket and then clears
 * it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Configuration;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;
using SOLROTIA.Plugin;
using SOLROTIA.Common;
using SOLROTIA.Model;
using DPService.Model;
using DPService.Gateway;
using SocketRequest = DPService.Model.SocketRequest;
using DomainInfo = DPService.Model.DomainInfo;
using Proxy = DPService.Model.Proxy;
using ModulesInfo = DPService.Model.ModulesInfo;
using ServicesInfo = DPService.Model.ServicesInfo;
using CountersInfo = DPService.Model.CountersInfo;
using CustomersInfo = DPService.Model.CustomersInfo;
using ProductsInfo = DPService.Model.ProductsInfo;

namespace DPService.Presenter
{
    public class RequestFromConsole : IDisposable
    {
        /// <summary>
        /// Selects the reply format used by CallWS and the ExecSynch paths: true sends the long
        /// framed reply built by ToSend (data block plus encrypted text such as "Errore
        /// FP.|STOP|"), false sends the short one from ToSendMessage (just "PASS" or "STOP").
        /// Analyze resets it to true on every call, and some cases then set it to false before
        /// calling CallWS.
        /// </summary>
        private bool isWithDetails = true;
        /// <summary>
        /// Socket kept for the deferred reply that CallWS sends once the gateway has answered. The
        /// cases that call CallWS store the console socket here first; CallWS sends its final
        /// message on it and sets it back to null, so each stored socket gets at most one reply.
        /// When it is null at that point, CallWS sends nothing.
        /// </summary>
        private SocketPacketUP socketDataRAC;
        /// <summary>
        /// Set only by LoadResponseWS on its forceRefresh path, from the result of WriteDB: it
        /// becomes true when UpdateShared reported a failed fingerprint check on the new response,
        /// and false otherwise.
        /// </summary>
        private bool isServiceStopped;
        public bool IsServiceStopped { get { return isServiceStopped; } }

        /// <summary>
        /// Read once by the constructor from the version text file next to the assembly. It is sent
        /// as Crc in every customer request and returned to the console by the GetVersion case; it
        /// stays 0.0 when no file or no matching line is found.
        /// </summary>
        private Version serviceVersion = new Version();

        /// <summary>
        /// Passed as the key argument to every Crypt and Decrypt call in this class, for socket
        /// replies, cache files and incoming command payloads, so it must be set before any request
        /// is handled and must match the value used by the other side.
        /// </summary>
        private string brandName;
        public string BrandName
        {
            get { return brandName; }
            set { brandName = value; }
        }

        /// <summary>
        /// Shared model state: the primary customer and the domain, module, service, counter,
        /// customer and product lists. UpdateShared replaces all of those lists, and several
        /// getRequestCode variants overwrite CustomerPrimaryCurrent.
        /// </summary>
        private DPService.Model.Main modelService;
        public DPService.Model.Main ModelService
        {
            get { return modelService; }
            set { modelService = value; }
        }

        private DPService.Model.Methods modelServiceMethods;
        public DPService.Model.Methods ModelServiceMethods
        {
            get { return modelServiceMethods; }
            set { modelServiceMethods = value; }
        }

        /// <summary>
        /// Nearly every handler logs through this object and reads its file paths, so it has to be
        /// assigned before Analyze or any Exec method runs.
        /// </summary>
        private Utils utility;
        public Utils Utility
        {
            get { return this.utility; }
            set
            {
                this.utility = value;
                // Turns on the verbose trace used by Analyze when a debugFP.config file exists in
                // the configuration directory. The flag is only ever switched on here, so
                // assigning a Utility later without that file does not turn it off again.
                if (this.utility != null && File.Exists(Path.Combine(this.utility.DirConfigFullName.ToString(), "debugFP.config")))
                {
                    this.debugFP = true;
                    this.utility.DebugWrite("debugFP: " + debugFP.ToString(), true);
                }
            }
        }

		private string [] urlWS;
		public string[] UrlWS
		{
			get {return urlWS;}
			set {urlWS = value;}
		}

		/// <summary>
		/// Handed to each gateway instance created in CallWS and Call_WebService before its first
		/// call.
		/// </summary>
		private List<ProxyClientAddress> proxyClientAddressList;
		public List<ProxyClientAddress> ProxyClientsAddressList
		{
			get {return proxyClientAddressList;}
			set {proxyClientAddressList = value;}
		}
		
		/// <summary>
		/// Long-lived instance used to decrypt the cache files and encrypt short replies; released
		/// by Dispose. Other methods create their own Serialization instance per call.
		/// </summary>
		private Serialization serialization;
		/// <summary>
		/// Enables the extra trace line at the start of Analyze; only the Utility setter sets it.
		/// </summary>
		private bool debugFP;
		public RequestFromConsole()
        {
            this.serialization = new Serialization();
            // getVersion writes nothing to the log, so it can run here before Utility has been
            // assigned.
            this.serviceVersion = this.getVersion("Version");
        }

		/// <summary>
		/// Asks timeServer for any HTTP response and returns the time from its Date header, going
		/// through the proxy stored in the proxy file. A failing request or a missing or unparsable
		/// header throws out of the method, since nothing here catches it.
		/// </summary>
		public DateTime getDateTime(string timeServer)
		{
            // Placeholder only; it is always replaced by the parsed header value or the method
            // throws before returning.
            DateTime networkDateTime = DateTime.Now;

			HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(timeServer);
            //Proxy
            Proxy modelServiceProxy = this.getModelProxy();
            // Only the Default and Manual proxy settings change the request; None and Configurator
            // leave whatever proxy the request was created with.
            if (modelServiceProxy != null && (modelServiceProxy.ProxySet == ProxySetType.Default || modelServiceProxy.ProxySet == ProxySetType.Manual))
            {
                // On Unix the Default setting does not install the system proxy, while Manual is
                // still applied below.
                if (System.Environment.OSVersion.Platform != PlatformID.Unix)
                {
                    if (modelServiceProxy.ProxySet == ProxySetType.Default)
                        httpWebRequest.Proxy = WebRequest.GetSystemWebProxy();
                }
                if (modelServiceProxy.ProxySet == ProxySetType.Manual)
                {
                    httpWebRequest.Proxy = new WebProxy(modelServiceProxy.ProxyAddress, modelServiceProxy.ProxyPort);
                }
                // Credentials are attached only when a user name is stored; a non-empty domain
                // selects the three-argument NetworkCredential overload, otherwise the domain is
                // left out. They are set on whichever proxy the request holds at this point.
                if (modelServiceProxy.ProxyUser != null && modelServiceProxy.ProxyUser != string.Empty)
                {
                    if (modelServiceProxy.ProxyDomain != null && modelServiceProxy.ProxyDomain != string.Empty)
                    {
                        httpWebRequest.Proxy.Credentials = new NetworkCredential(modelServiceProxy.ProxyUser, modelServiceProxy.ProxyPassword, modelServiceProxy.ProxyDomain);
                    }
                    else
                    {
                        httpWebRequest.Proxy.Credentials = new NetworkCredential(modelServiceProxy.ProxyUser, modelServiceProxy.ProxyPassword);
                    }
                }
            }
            modelServiceProxy = null;

            WebResponse webResponse = httpWebRequest.GetResponse();
            // Convert.ToDateTime parses the header text, which carries a GMT marker, and returns
            // it converted to local time.
            networkDateTime = Convert.ToDateTime(webResponse.Headers["Date"]);
            webResponse.Close();
            httpWebRequest = null;
            return networkDateTime;
        }

        /// <summary>
        /// Entry point for one console request. operationTypePlus chooses the case; extraData
        /// carries ';'-separated fields whose useful values start at index 1 (the no-details
        /// activation uses ',' instead); commandByte carries an encrypted payload for the cases
        /// that need one. Most cases reply directly on socketData, while license cases hand the
        /// socket to CallWS, which replies after the gateway call. Debug and the two test-mail
        /// types send no reply at all.
        /// </summary>
        public void Analyze(RequestTypePlus operationTypePlus, SocketPacketUP socketData, SocketRequest socketInfo, byte[] commandByte, StringBuilder extraData, StringBuilder pinCode, bool isServiceStop, bool isServicePausedParam)
        {
            if (debugFP) { this.utility.DebugWrite(string.Format("RequestFromConsole Analyze:{0}", operationTypePlus.ToString()), true); }
			
			bool isAllOk = true;

            byte[] requestCodeC = null;
            byte[] requestSL = null;
            StringBuilder sb = new StringBuilder();
            StringBuilder message = new StringBuilder();
            StringBuilder extraDataResponse = new StringBuilder();
            string[] str1 = null;
			string[] str2 = null;
            byte[] requestObjectDecrypted;
            byte[] requestObjectDecrypted1;
            // Holds the byte count returned by currentSocketSend (-1 when sending failed); in
            // Details_Lock it first holds the UpdateSocket result.
            int currentSocketSendByte = 0;
			
			// Reset on each request so a short-format setting left by an earlier request does not
			// carry over.
			isWithDetails = true;

            switch (operationTypePlus)
            {
                // Removes the detail cache, the customer cache and the keep-alive cache, after
                // which DeleteCache reloads the model from whatever remains. On failure the model
                // is reloaded once more before answering STOP, so the in-memory state matches the
                // files left on disk.
                case RequestTypePlus.CacheDeleteNoKa://4
                    //elimina la cache anagrafica e il ka
                    try
                    {
                        this.DeleteCache(true);
                        message.Append("Cache cancellata.|PASS|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    catch
                    {
                        this.getRequestCodeLocal(true);
                        message.Append("Errore nella cancellazione della cache.|STOP|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    break;
                // Same as the case above but DeleteCache(false) keeps the customer and keep-alive
                // files, so the primary customer survives the reload.
                case RequestTypePlus.Post_CacheDeleteAll://5
                    //elimina la cache anagrafica ma non il ka
                    try
                    {
                        this.DeleteCache(false);
                        message.Append("Cache cancellata.|PASS|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    catch
                    {
                        this.getRequestCodeLocal(true);
                        message.Append("Errore nella cancellazione della cache.|STOP|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    break;
                // Fields 1 to 3 of extraData are year, month and day; they name the file
                // PService_yyyy-MM-dd.LOG in the log directory. A missing field, non-numeric text
                // or an impossible date throws and is answered with STOP.
                case RequestTypePlus.LogLoad://6
                    try
                    {
                        string[] txtDate = extraData.ToString().Split(new char[] { ';' });
                        int yy1 = Convert.ToInt32(txtDate[1]);
                        int mm1 = Convert.ToInt32(txtDate[2]);
                        int dd1 = Convert.ToInt32(txtDate[3]);
                        DateTime dtLog = new DateTime(yy1, mm1, dd1);
                        sb = new StringBuilder(Path.Combine(this.utility.DirLogFullName.ToString(), string.Format("PService_{0}.LOG", dtLog.ToString("yyyy-MM-dd"))));

                        if (File.Exists(sb.ToString()))
                        {
                            message.Append("|PASS|");
                            // The log bytes travel in the encrypted data block of the reply and
                            // the status text in the message block.
                            currentSocketSendByte = currentSocketSend(socketData, ToSend(File.ReadAllBytes(sb.ToString()), message));
                        }
                        else
                        {
                            message.Append("File di log non esistente.|STOP|");
                            currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                        }
                    }
                    catch
                    {
                        message.Append("Errore nella richiesta del file di log.|STOP|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    break;
				// Closes the connections that have been silent longer than the keep-alive limit
				// read from the model methods.
				case RequestTypePlus.Details_KeepAliveOperationDelete://39
                    //rimuove la connessioni mute da piu' di ??? secondi, configurabile in kavd
                    try
                    {
                        this.modelServiceMethods.FindAndCloseConnLost(this.modelServiceMethods.GetMaxTimeKeepAlive());
                        message.Append("Connessioni scadute chiuse.|PASS|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    catch
                    {
                        message.Append("Errore nella chiusura delle connessioni scadute.|STOP|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    break;
				case RequestTypePlus.Details_KeepAliveDelete://40
                    //rimuove connessione data in input, da DPSC e Remote, in caso di chiusura del processo da parte dell'utente
                    try
                    {
                        // The decrypted payload starts with a fixed text prefix that is cut off
                        // before deserializing: with a 12-character prefix, 112 decrypted bytes
                        // leave a 100-byte socket request. A payload shorter than the prefix gives
                        // a negative array size, which throws and is answered with STOP.
                        byte[] objToDeserializeX = new Serialization().Decrypt(commandByte, this.brandName);
                        requestObjectDecrypted1 = new byte[objToDeserializeX.Length - "SOLROTIA_CC;".Length];
                        Array.Copy(objToDeserializeX, "SOLROTIA_CC;".Length, requestObjectDecrypted1, 0, requestObjectDecrypted1.Length);
						this.modelServiceMethods.FindAndCloseConnForce(new SOLROTIA.Model.Methods().DeserializeSocketRequest(requestObjectDecrypted1));
                        message.Append("Connessione chiusa.|PASS|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    catch
                    {
                        message.Append("Errore nella chiusura della connessione.|STOP|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    break;
				case RequestTypePlus.Details_Lock://9
					try
                    {
                        // UpdateSocket marks the calling socket as the console; its result is -2
                        // when another console already holds the lock, -1 on refusal, and any
                        // other value is taken as success.
                        currentSocketSendByte = modelServiceMethods.UpdateSocket(socketInfo.SocketID, "CONSOLE", "CONSOLE");
						if (currentSocketSendByte == -2)
                        {
							// The LOCK marker lets the console tell an existing lock apart from a
							// plain refusal.
							message.Append("Una SOLROTIA Console risulta essere gia' collegata.|LOCK|");
                        	currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
						}
						else
						{
							if (currentSocketSendByte == -1) { message.Append("STOP|"); }
							else { message.Append("PASS|"); }
							currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
						}
                    }
                    catch (Exception ex)
                    {
                        // The exception text is kept as the service status so it can be shown
                        // later, and the console only receives STOP.
                        this.modelService.ServiceStatusFP = ex.Message;
                        message.Append("STOP|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                break;
				// Sends the customer list with NoC set: no data block, and the text goes out as
				// plain ASCII between the two marker bytes instead of being encrypted.
				case RequestTypePlus.Import://2
                    //Visualizza Anagrafici
                    sb = this.modelServiceMethods.GetAllCustomers();
                    currentSocketSendByte = currentSocketSend(socketData, ToSend(sb, true));
                    break;
				case RequestTypePlus.Export_AutoUpdate://58
                    try
                    {
                        // extraData must be the text "True" or "False" (any case); other text
                        // makes Convert.ToBoolean throw and is answered with STOP.
                        if (this.modelServiceMethods.SetAutoUpdate(Convert.ToBoolean(extraData.ToString())))
                        {
                            message.Append("PASS|");
                            currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                        }
                        else
                        {
                            message.Append("STOP|");
                            currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                        }
                    }
                    catch (Exception)
                    {
                        message.Append("STOP|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    break;
                // The serialized model is sent in both branches; STOP only flags that the command
                // payload or the serialization came back empty.
                case RequestTypePlus.Import_DBService://15
                    requestCodeC = this.modelServiceMethods.SerializeModelService();
                    byte[] responseToSend = null;
                    if (commandByte.Length == 0 || requestCodeC.Length == 0)
                    {
                        message.Append("STOP|");
                        responseToSend = ToSend(requestCodeC, message);
                        currentSocketSendByte = currentSocketSend(socketData, responseToSend);
                    }
                    else
                    {
                        message.Append("PASS|");
                        responseToSend = ToSend(requestCodeC, message);
                        currentSocketSendByte = currentSocketSend(socketData, responseToSend);
                    }
                    requestCodeC = null;
                    responseToSend = null;
                    break;
				case RequestTypePlus.Import_DBProxy://16
                    // Same pattern as the case above for the stored proxy settings. Reading them
                    // through getModelProxy also creates the proxy file when it is missing or
                    // unreadable.
                    requestCodeC = this.modelServiceMethods.SerializeProxy(this.getModelProxy());
                    if (commandByte.Length == 0 || requestCodeC.Length == 0)
                    {
                        message.Append("STOP|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(requestCodeC, message));
                    }
                    else
                    {
                        message.Append("PASS|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(requestCodeC, message));
                    }
                    requestCodeC = null;
                    break;
                case RequestTypePlus.Export_DBServiceUpdate://17
                    // SoftwareUpdate returns 0 on success; any other code is logged with the
                    // model's error message and answered with STOP.
                    int intUpdate = modelServiceMethods.SoftwareUpdate(extraData, socketInfo.RemoteHost);
                    if (intUpdate != 0)
                    {
                        utility.DebugWrite("Error : " + intUpdate.ToString(), true);
                        utility.DebugWrite("Error Message : " + modelServiceMethods.ErrorMessage, true);
                        message.Append("STOP|");
                        // With NoC and an empty but non-null array the data block is just the four
                        // marker bytes, and the text is plain ASCII; "STOP|" therefore gives 4 +
                        // (5 + 4) = 13 bytes.
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(new byte[0], message, true));
                    }
                    else
                    {
                        message.Append("PASS|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(new byte[0], message, true));
                    }
                    break;
				case RequestTypePlus.Details_KeepAliveUpdateTimeSpan://52
                    //memorizza il timespan massimo per togliere dalla memoria le connessioni mute non eliminate correttamente
                    str1 = extraData.ToString().Split(new char[] { ';' });
                    int h = Convert.ToInt32(str1[1]);
                    int m = Convert.ToInt32(str1[2]);
                    int ss = Convert.ToInt32(str1[3]);
                    this.modelService.MaxTime = new TimeSpan(h, m, ss);
                    File.WriteAllText(this.utility.KeepAliveFullName.ToString(), string.Format("{0};{1};{2}", h, m, ss));
                    this.utility.DebugWrite(RequestTypePlus.Details_KeepAliveUpdateTimeSpan + this.modelService.MaxTime.ToString(), true);
                    this.AddRequestAccepted();
                    message.Append("PASS|");
                    currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    break;
				case RequestTypePlus.Post_ServiceTimeoutUpdate://53
                    // Field 1 is the new timeout as an integer; it is applied in memory first, and
                    // the result of the registry write alone decides between PASS and STOP.
                    str1 = extraData.ToString().Split(new char[] { ';' });
                    this.modelService.ServicesTimeout = Convert.ToInt32(str1[1]);
                    this.modelServiceMethods.SetServicesTimeout(this.modelService.ServicesTimeout);
                    if (this.modelServiceMethods.SetRegistryServicesPipeTimeout())
                    {
                        this.utility.DebugWrite(RequestTypePlus.Post_ServiceTimeoutUpdate + this.modelService.ServicesTimeout.ToString(), true);
                        // The accepted-request counter is increased only when the registry write
                        // succeeded.
                        this.AddRequestAccepted();
                        message.Append("PASS|");
                    }
                    else
                    {
                        this.utility.DebugWrite(RequestTypePlus.Post_ServiceTimeoutUpdate + " Exception " + this.modelService.ServicesTimeout.ToString(), true);
                        message.Append("STOP|");
                    }
                    currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                break;
				case RequestTypePlus.Export_Proxy://38
					// Fields 1 to 6 are proxy type name, address, port, domain, user and password.
					// The type is matched against the enum names exactly; text matching none of
					// them leaves the ProxySetup default. A missing field or a non-numeric port
					// throws out of Analyze with no reply.
					str1 = extraData.ToString().Split(new char[] { ';' });

                    ProxySetup proxyC = new ProxySetup();

                    if (Convert.ToString(str1[1]) == ProxySetType.None.ToString())
                    {
                        proxyC.ProxySet = ProxySetType.None;
                    }

                    if (Convert.ToString(str1[1]) == ProxySetType.Default.ToString())
                    {
                        proxyC.ProxySet = ProxySetType.Default;
                    }

                    if (Convert.ToString(str1[1]) == ProxySetType.Configurator.ToString())
                    {
                        proxyC.ProxySet = ProxySetType.Configurator;
                    }

                    if (Convert.ToString(str1[1]) == ProxySetType.Manual.ToString())
                    {
                        proxyC.ProxySet = ProxySetType.Manual;
                    }

                    proxyC.ProxyAddress = Convert.ToString(str1[2]);
                    proxyC.ProxyPort = Convert.ToInt32(str1[3]);
                    proxyC.ProxyDomain = Convert.ToString(str1[4]);
                    proxyC.ProxyUser = Convert.ToString(str1[5]);
                    proxyC.ProxyPassword = Convert.ToString(str1[6]);

                    // The stored proxy is read, all its fields are replaced by the incoming ones,
                    // and setModelProxy encrypts the password and writes the file.
                    Proxy modelServiceProxy = this.getModelProxy();

                    modelServiceProxy.ProxySet = proxyC.ProxySet;
                    modelServiceProxy.ProxyAddress = proxyC.ProxyAddress;
                    modelServiceProxy.ProxyPort = proxyC.ProxyPort;
                    modelServiceProxy.ProxyDomain = proxyC.ProxyDomain;
                    modelServiceProxy.ProxyUser = proxyC.ProxyUser;
                    modelServiceProxy.ProxyPassword = proxyC.ProxyPassword;
                    this.setModelProxy(modelServiceProxy);

                    // Every value except the password is logged.
                    this.utility.DebugWrite(RequestTypePlus.Export_Proxy + "|" + modelServiceProxy.ProxySet.ToString() + "|" + modelServiceProxy.ProxyAddress.ToString() + "|" + modelServiceProxy.ProxyPort + "|" + modelServiceProxy.ProxyDomain.ToString() + "|" + modelServiceProxy.ProxyUser.ToString(), true);

                    // Rewrites the application's own configuration file: any existing defaultProxy
                    // under system.net is removed, and only the Configurator setting adds a new
                    // one. Failures here are only logged, and the console still gets PASS because
                    // the proxy file has already been saved.
                    try
                    {
                        bool modified = false;

                        System.Xml.XmlNode xmlSystemNetNode = null;
                        System.Xml.XmlNode xmlDefaultProxyNode = null;
                        XmlDocument xmlDoc = new System.Xml.XmlDocument();
                        // With no resolver, loading the configuration does not fetch external
                        // resources such as DTDs.
                        xmlDoc.XmlResolver = null;

                        string fn = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                        xmlDoc.Load(fn);

                        // Search through the XmlDocument for the "defaultProxy" XmlNode.
                        foreach (XmlNode xmlNode1 in xmlDoc.ChildNodes)
                        {
                            if (string.Compare(xmlNode1.Name, "configuration", true) == 0)
                            {
                                foreach (XmlNode xmlNode2 in xmlNode1.ChildNodes)
                                {
                                    if (string.Compare(xmlNode2.Name, "system.net", true) == 0)
                                    {
                                        xmlSystemNetNode = xmlNode2;
                                        foreach (XmlNode xmlNode3 in xmlNode2.ChildNodes)
                                        {
                                            if (string.Compare(xmlNode3.Name, "defaultProxy", true) == 0)
                                            {
                                                xmlDefaultProxyNode = xmlNode3;
                                                break;
                                            }
                                        }
                                        // Removal happens only after the inner loop has finished,
                                        // so the child list is not changed while it is being
                                        // enumerated.
                                        if (xmlDefaultProxyNode != null)
                                        {
                                            modified = true;
                                            xmlNode2.RemoveChild(xmlDefaultProxyNode);
                                        }
                                    }
                                }
                            }
                        }

                        // A system.net element is created when absent, but that alone does not set
                        // modified; it is saved only when a defaultProxy is also removed or added.
                        if (xmlSystemNetNode == null)
                        {
                            XmlNode xmlSystemNetNode1 = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, "system.net", null);
                            xmlSystemNetNode = xmlDoc.DocumentElement.AppendChild(xmlSystemNetNode1);
                        }

                        // Add the "defaultProxy" node to the XmlDocument.
                        if (xmlSystemNetNode != null && (proxyC.ProxySet == ProxySetType.Configurator))
                        {
                            modified = true;
                            XmlNode xmlDefaultProxyNode1 = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, "defaultProxy", null);

                            XmlNode xmlNode1 = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, "proxy", null);
                            XmlNode xmlNode2 = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, "bypasslist", null);
                            XmlNode xmlNode3 = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, "module", null);

                            XmlAttribute xmlAttribute4 = xmlDoc.CreateAttribute("enabled");
                            xmlAttribute4.Value = false.ToString();
                            XmlAttribute xmlAttribute5 = xmlDoc.CreateAttribute("useDefaultCredentials");
                            xmlAttribute5.Value = false.ToString();

                            xmlDefaultProxyNode1.Attributes.Append(xmlAttribute4);
                            xmlDefaultProxyNode1.Attributes.Append(xmlAttribute5);
                            xmlDefaultProxyNode1.AppendChild(xmlNode1);
                            xmlDefaultProxyNode1.AppendChild(xmlNode2);
                            xmlDefaultProxyNode1.AppendChild(xmlNode3);

                            xmlSystemNetNode.AppendChild(xmlDefaultProxyNode1);
                        }

                        // Save the configuration file.
                        if (modified)
                        {
                            // The edited document is written both over the running configuration
                            // file and to a copy named after ConfigFullName plus ".proxy"; when
                            // ConfigFullName is null the copy path is just ".proxy", relative to
                            // the current directory.
                            xmlDoc.Save(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
                            xmlDoc.Save(this.utility.ConfigFullName?.ToString() + ".proxy");
                            // Force a reload of the changed section. This 
                            // makes the new settings available immediately.
                            ConfigurationManager.RefreshSection("system.net");
                            // Both section names are refreshed so the new proxy settings are read
                            // on the next access instead of the cached ones.
                            ConfigurationManager.RefreshSection("defaultProxy");
                        }
                    }
                    catch (Exception e)
                    {
                        this.utility.DebugWrite("ConfigurationManager ERROR: " + e.Message);
                    }

                    modelServiceProxy = null;
                    this.AddRequestAccepted();
                    message.Append("Impostazioni proxy salvate.|PASS|");
                    currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    break;
				case RequestTypePlus.Check:
                    this.utility.DebugWrite(operationTypePlus.ToString(), true);
                    this.isWithDetails = true;
                    // The reply is sent later by CallWS, which needs the socket and the format
                    // stored in these fields.
                    this.socketDataRAC = socketData;
                    isAllOk = true;
                    // The fingerprint result comes back through isAllOk; when it failed, CallWS
                    // answers "Errore FP.|STOP|" without calling the gateway.
                    requestCodeC = getRequestCode(extraData, false, ref isAllOk, true);
                    this.CallWS(operationTypePlus, requestCodeC, null, -1, -1, string.Empty, isAllOk, true);
                    break;
				case RequestTypePlus.Post_Activation:
				case RequestTypePlus.Post_ActivationPlus:
                    this.utility.DebugWrite(operationTypePlus.ToString(), true);
                    this.isWithDetails = true;
                    this.socketDataRAC = socketData;
                    isAllOk = true;
                    // Built from the console fields (iSsynch false), which also replaces
                    // CustomerPrimaryCurrent with the customer described in extraData before the
                    // gateway is called.
                    requestCodeC = this.getRequestCode(extraData, false, ref isAllOk);
                    this.CallWS(operationTypePlus, requestCodeC, null, -1, -1, string.Empty, isAllOk, true);
                    break;
				case RequestTypePlus.Post_ActivationOLDX102019://26
                    this.utility.DebugWrite(operationTypePlus.ToString(), true);
                    // This activation uses the comma-separated input and the short reply format.
                    this.isWithDetails = false;
                    this.socketDataRAC = socketData;
                    isAllOk = true;
                    requestCodeC = this.getRequestCodeForActivation_NoDetails(extraData, false, ref isAllOk);
                    this.CallWS(operationTypePlus, requestCodeC, null, -1, -1, string.Empty, isAllOk, true);
                    break;
				case RequestTypePlus.Post_WSRestartDelete://59
				case RequestTypePlus.Post_WSRestartDeletePlus://60
                    this.utility.DebugWrite(operationTypePlus.ToString(), true);
                    isWithDetails = true;
                    this.socketDataRAC = socketData;
                    isAllOk = true;
                    requestCodeC = this.getRequestCode(extraData, false, ref isAllOk);
                    // The extra marker comes from fields 18 and 19 and is added as the fifth
                    // element of the GET3 request; with fewer than 20 fields it is null.
                    string contrassegno = this.getRequestCodeConAss(extraData);
                    this.CallWS(operationTypePlus, requestCodeC, null, -1, -1, contrassegno, isAllOk, true);
                    break;
				case RequestTypePlus.Put_Sync:
                    this.utility.DebugWrite(RequestTypePlus.Put_Sync.ToString(), true);
                    this.isWithDetails = true;
                    this.socketDataRAC = socketData;
                    isAllOk = true;
                    // Built from the stored primary customer, so a customer must already be
                    // loaded; CustomerCode 0 means none is.
                    requestCodeC = this.getRequestCode(extraData, true, ref isAllOk);
                    if (this.modelService.CustomerPrimaryCurrent.CustomerCode != 0)
                    {
                        requestObjectDecrypted = new Serialization().Decrypt(commandByte, this.brandName);
                        // The decrypted command starts with a fixed text prefix that is cut off;
                        // the remainder is passed to the gateway as the requestSL payload. The
                        // reply to the console comes from CallWS through socketDataRAC.
                        requestSL = new byte[requestObjectDecrypted.Length - "SOLROTIA_RSL;".Length];
                        Array.Copy(requestObjectDecrypted, "SOLROTIA_RSL;".Length, requestSL, 0, requestSL.Length);
                        this.CallWS(RequestTypePlus.Put_Sync, requestCodeC, requestSL, -1, -1, string.Empty, isAllOk, true);
                        message.Append("Richiesta sotto licenza importata|PASS|");
                    }
                    else
                    {
                        message.Append("Data Anagrafici non presenti.|STOP|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    break;
                case RequestTypePlus.Import_FingerPrint:
                    //Esegue l'importazione fingerprint
                    if (File.Exists(this.utility.ProtectionServerFullName.ToString()) && File.ReadAllLines(this.utility.ProtectionServerFullName.ToString()).Length >= 2)
                    {
						str1 = File.ReadAllLines(this.utility.ProtectionServerFullName.ToString());
						if (str1 != null && str1.Length >= 2)
                        {
							try
                            {
                                // Lines "123" and "456" give the reply "123;456|PASS|".
                                message.AppendFormat("{0};{1}|", str1[0].Trim(), str1[1].Trim());
                                message.Append("PASS|");
                                currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                            }
                            catch
                            {
                                message.Append("STOP|");
                                currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                            }
                        }
                        str1 = null;
                    }
                    else
                    {
                        message.Append("STOP|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    break;
                case RequestTypePlus.GetVersion:
                    //Esegue l'importazione Version
                    this.utility.DebugWrite("Start GetVersion", true);
                    try
                    {
                        // Answers with the service version and the share values read from the
                        // registry.
                        message.Append(GetMelrenoShare(this.serviceVersion.ToString()));
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    catch
                    {
                        message.Append("STOP|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    this.utility.DebugWrite("End GetVersion", true);
                    break;
                case RequestTypePlus.Put:
                    //Importazione modulo
                    this.utility.DebugWrite(string.Format("IsRequestConnOpen(forceFalse: {0})", true), true);
                    // Importing modules is refused while connections are open; the argument forces
                    // the check.
                    if (this.modelServiceMethods.IsRequestConnOpen(true))
                    {
                        message.Append("Risultano delle connessioni aperte.|STOP|");
                        currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                    }
                    else
                    {
                        // Set to false here, so both branches below that test it send the short
                        // "STOP".
                        this.isWithDetails = false;
                        this.utility.DebugWrite(RequestTypePlus.Put.ToString(), true);
                        this.socketDataRAC = socketData;
                        if (this.modelService.CustomerPrimaryCurrent.CustomerCode != 0)
                        {
                            // Each line of the module log has the form "guid|module|error"; a
                            // malformed GUID or number throws out of Analyze.
                            string[] responseDataLoadModule = this.utility.DebugLoadModule();
                            if (responseDataLoadModule != null)
                            {
                                List<CustomerS> customerSList = new List<CustomerS>();
                                CustomerS customerS = new CustomerS();
                                foreach (string dataMod in responseDataLoadModule)
                                {
                                    customerS = new CustomerS();
                                    string[] d = dataMod.Split(new char[] { '|' });
                                    customerS.CustomerProductLicenseGUID = new Guid(d[0]);
                                    customerS.Module = Convert.ToInt32(d[1]);
                                    customerS.Error = Convert.ToInt32(d[2]);
                                    customerSList.Add(customerS);
                                }
                                responseDataLoadModule = null;
                                // The module list is sent as SETSH with isAllOk true and
                                // forceRefresh false, so no fingerprint check blocks it.
                                this.CallWS(RequestTypePlus.Put, new SOLROTIA.Model.Methods().SerializeCustomerS(customerSList), null, -1, -1, string.Empty, true, false);
                            }
                            else
                            {
                                if (this.isWithDetails)
                                {
                                    message.Append("Il file del log dei moduli non e' stato trovato.|STOP|");
                                    currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                                }
                                else
                                {
                                    message.Append("STOP");
                                    currentSocketSendByte = currentSocketSend(socketData, ToSendMessage(message));
                                }
                            }
                        }
                        else
                        {
                            if (this.isWithDetails)
                            {
                                message.Append("Data Anagrafici non presenti.|STOP|");
                                currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                            }
                            else
                            {
                                message.Append("STOP");
                                currentSocketSendByte = currentSocketSend(socketData, ToSendMessage(message));
                            }
                        }
                    }
                    break;
                case RequestTypePlus.Post_ExtQueryOLD://41
                case RequestTypePlus.Post_ExtQueryPlus://42
                    //richiesta di moduli
                    ExecSynch(operationTypePlus, socketData, extraData, false, false);
                    break;
                case RequestTypePlus.Post_OLD://43
                case RequestTypePlus.Post_OLDPlus://44
                    // The customer code and hardware ID of the connection that sent the request
                    // are used, not fields from extraData.
                    ExecSynch2(operationTypePlus, socketData, extraData, socketInfo.CustomerCode, socketInfo.HardwareID, false);
                    break;
                case RequestTypePlus.Get://28
                    this.utility.DebugWrite(RequestTypePlus.Get.ToString(), true);
                    isAllOk = true;
                    // The request is returned to the console instead of going to the gateway; a
                    // failed fingerprint still answers PASS and only changes the text.
                    requestCodeC = this.getRequestCode(extraData, false, ref isAllOk);
                    if (isAllOk)
                    {
                        message.Append("Certificato Esportato|PASS|");
                    }
                    else
                    {
                        message.Append("Certificato Esportato con FP error|PASS|");
                    }
                    currentSocketSendByte = currentSocketSend(socketData, ToSend(requestCodeC, message));
                    break;
				case RequestTypePlus.GetOld://29
	                // Field 1 of extraData is the customer code used to build the old-format
	                // request.
	                str2 = extraData.ToString().Split(new char[] { ';' });
	                int customerCodeParam = Convert.ToInt32(str2[1]);
					
					this.utility.DebugWrite(RequestTypePlus.GetOld.ToString(), true);
	                requestCodeC = this.getRequestCodeOld(customerCodeParam, ref isAllOk);
	                if (isAllOk)
	                {
	                    message.Append("Certificato Esportato|PASS|");
	                }
	                else
	                {
	                    message.Append("Certificato Esportato con FP error|PASS|");
	                }
	                currentSocketSendByte = currentSocketSend(socketData, ToSend(requestCodeC, message));
	            break;
                case RequestTypePlus.GetOldPlus://30
                    this.utility.DebugWrite(RequestTypePlus.GetOldPlus.ToString(), true);
                    requestObjectDecrypted1 = new Serialization().Decrypt(commandByte, this.brandName);
                    // The cut covers the prefix literal's length plus one separator character:
                    // with a 15-character prefix, 116 decrypted bytes leave 100 bytes of response.
                    requestSL = new byte[requestObjectDecrypted1.Length - (("SOLROTIA_CERT_I".Length) + 1)];
                    Array.Copy(requestObjectDecrypted1, "SOLROTIA_CERT_I".Length + 1, requestSL, 0, requestSL.Length);
                    // forceRefresh is true, so the imported response goes through WriteDB: storage
                    // merge, model rebuild and cache rewrite.
                    this.LoadResponseWS(requestSL, null, true);
                    message.Append("Certificato importato|PASS|");
                    requestSL = null;
                    currentSocketSendByte = currentSocketSend(socketData, ToSend(message));
                break;
                // These request types get no reply at all.
                case RequestTypePlus.Debug:
                    break;
                case RequestTypePlus.Post_TestMail:
                case RequestTypePlus.Post_TestMailPost:
                    break;
            }
            requestCodeC = null;
            requestSL = null;
            sb = null;
            message = null;
            extraDataResponse = null;
            str1 = null;
            requestSL = null;
			str2 = null;
        }

        private StringBuilder GetMelrenoShare(string versionPS)
        {
            StringBuilder response = new StringBuilder();

            string registryShareName = string.Empty;
            string registrySharePath = string.Empty;
            string registrySharePathFull = string.Empty;//SharePathFull
            string registrySharePathFullResult = string.Empty;

            try
            {
                string RegistryWy = new Constants().RegistryWy;
                registryShareName = SOLROTIA.Common.MyRegistry.GetRegKey(Registry.LocalMachine, "Software", RegistryWy, "ShareName");
                registrySharePath = SOLROTIA.Common.MyRegistry.GetRegKey(Registry.LocalMachine, "Software", RegistryWy, "SharePath");
                registrySharePathFull = SOLROTIA.Common.MyRegistry.GetRegKey(Registry.LocalMachine, "Software", RegistryWy, "SharePathFull");
            }
            catch (Exception e)
            {
                this.utility.DebugWrite("Errore SharePathFull: " + e.Message, true);
            }

            // Missing values become empty text so the formatted reply keeps its four ';'-separated
            // positions.
            if (string.IsNullOrEmpty(registryShareName)) { registryShareName = string.Empty; }
            if (string.IsNullOrEmpty(registrySharePath)) { registrySharePath = string.Empty; }
            if (string.IsNullOrEmpty(registrySharePathFull)) { registrySharePathFull = string.Empty; }
            registrySharePathFullResult = registrySharePathFull;

            this.utility.DebugWrite(string.Format("registryShareName: {0} - registrySharePath: {1} - registrySharePathFull: {2} - registrySharePathFullResult: {3}", registryShareName, registrySharePath, registrySharePathFull, registrySharePathFullResult), true);

            response.AppendFormat("{0};{1};{2};{3}|", versionPS.Trim(), registryShareName, registrySharePath, registrySharePathFullResult);
            response.Append("PASS|");
            registryShareName = null;
            registrySharePath = null;
            registrySharePathFull = null;
            return response;
        }

		/// <summary>
		/// Sends a JSON body to the gateway on a fresh instance that the using block disposes;
		/// nothing comes back to the caller and no socket reply is sent.
		/// </summary>
		private void Call_WebService(RequestTypePlus operationTypePlus, string jsonData)
        {
            this.utility.DebugWrite("Call_WebService... " + operationTypePlus.ToString());
          
			//USING SCOPE FOR DISPOSE---------
            using (WS webServiceRestC = new WS())
            {
                this.utility.DebugWrite("Set ProxyClientsAddressList... ");
                webServiceRestC.ProxyClientsAddressList = this.proxyClientAddressList;

                webServiceRestC.StartUofP(jsonData);
            }
	        this.utility.DebugWrite("End Call_WebService.");
        }
		
		/// <summary>
		/// Runs one license exchange. When isAllOk is false the gateway is not called and only an
		/// error reply is sent. Otherwise it builds the gateway command lists for the request type,
		/// calls the gateway, and from the answer either reloads the model from the cache files or
		/// stores the new response and rebuilds the model, then replies on socketDataRAC.
		/// forceRefresh chooses between a full rebuild (WriteDB) and a plain cache rewrite.
		/// </summary>
		private void CallWS(RequestTypePlus operationTypePlus, byte[] anagByte, byte[] requestSL, int customerCodeParam, int idOld, string contrassegno, bool isAllOk, bool forceRefresh)
        {
			//se non e' tutto ok manda messaggio di errore
            string message = null;
            string message2 = null;
            if (!isAllOk)
            {
                message = "Errore FP.|STOP|";
                message2 = "STOP";
                // No stored socket means the failure is not reported to anyone.
                if (this.socketDataRAC != null)
                {
                    if (this.isWithDetails)
                    {
                        this.currentSocketSend(this.socketDataRAC, this.ToSend(new StringBuilder(message)));
                    }
                    else
                    {
                        this.currentSocketSend(this.socketDataRAC, this.ToSendMessage(new StringBuilder(message2)));
                    }
                    this.socketDataRAC = null;
                }
            }
            else
            {
                byte[] responseDataByte = null;
				byte[] responseDataByteC=null;
				List<string> requestGetListC = new List<string>();
				List<string> responseGetListC = new List<string>();
				List<string> requestSetListC = new List<string>();
                List<string> responseSetListC = new List<string>();
				List<string> requestSetHelperByteListC = new List<string>();
                List<string> responseSetHelperByteListC = new List<string>();
                bool isResponseCacheC=false;
                bool isResponseCacheCH=false;

                // Each command list holds the command name, a flag, a customer code and an ID;
                // only the old-format requests carry real values here, the others use "-1" for
                // both.
                if(operationTypePlus==RequestTypePlus.Post_OLD || operationTypePlus==RequestTypePlus.Post_OLDPlus)
                {
                    requestGetListC.Add("GETOLD");
                    requestGetListC.Add(false.ToString());
                    requestGetListC.Add(customerCodeParam.ToString());
                    requestGetListC.Add(idOld.ToString());
                }

                if(operationTypePlus==RequestTypePlus.Post_Activation || operationTypePlus==RequestTypePlus.Post_ActivationOLDX102019
                         || operationTypePlus==RequestTypePlus.Post_ExtQueryOLD || operationTypePlus==RequestTypePlus.Post_ExtQueryPlus)
                {
                    requestGetListC.Add("GET");
                    requestGetListC.Add(false.ToString());
                    requestGetListC.Add("-1");
                    requestGetListC.Add("-1");

                    // With storage enabled two more gateway calls follow the main one: a SETC
                    // helper and a GETC whose bytes feed the storage merge in WriteDB.
                    if (new Constants().IsStorageEnabled)
                    {
                        requestSetHelperByteListC.Add("SETC");
                        requestSetHelperByteListC.Add(false.ToString());
                        requestSetHelperByteListC.Add("-1");
                        requestSetHelperByteListC.Add("-1");

                        requestSetListC.Add("GETC");
                        requestSetListC.Add(false.ToString());
                        requestSetListC.Add("-1");
                        requestSetListC.Add("-1");
                    }
                }

                if(operationTypePlus==RequestTypePlus.Check)
                {
                    requestGetListC.Add("CHECK");
                    requestGetListC.Add(false.ToString());
                    requestGetListC.Add("-1");
                    requestGetListC.Add("-1");
                }

                // The Plus variants differ from the plain ones only in the second element, true
                // instead of false, for GET and GETC.
                if(operationTypePlus==RequestTypePlus.Post_ActivationPlus)
                {
                    requestGetListC.Add("GET");
                    requestGetListC.Add(true.ToString());
                    requestGetListC.Add("-1");
                    requestGetListC.Add("-1");

                    if (new Constants().IsStorageEnabled)
                    {
                        requestSetHelperByteListC.Add("SETC");
                        requestSetHelperByteListC.Add(false.ToString());
                        requestSetHelperByteListC.Add("-1");
                        requestSetHelperByteListC.Add("-1");

                        requestSetListC.Add("GETC");
                        requestSetListC.Add(true.ToString());
                        requestSetListC.Add("-1");
                        requestSetListC.Add("-1");
                    }
                }

                // GET3 carries the marker built from extraData as a fifth element.
                if(operationTypePlus==RequestTypePlus.Post_WSRestartDelete)
                {
                    requestGetListC.Add("GET3");
                    requestGetListC.Add(false.ToString());
                    requestGetListC.Add("-1");
                    requestGetListC.Add("-1");
                    requestGetListC.Add(contrassegno);

                    if (new Constants().IsStorageEnabled)
                    {
                        requestSetHelperByteListC.Add("SETC");
                        requestSetHelperByteListC.Add(false.ToString());
                        requestSetHelperByteListC.Add("-1");
                        requestSetHelperByteListC.Add("-1");

                        requestSetListC.Add("GETC");
                        requestSetListC.Add(false.ToString());
                        requestSetListC.Add("-1");
                        requestSetListC.Add("-1");
                    }
                }

                if(operationTypePlus==RequestTypePlus.Post_WSRestartDeletePlus)
                {
                    requestGetListC.Add("GET3");
                    requestGetListC.Add(true.ToString());
                    requestGetListC.Add("-1");
                    requestGetListC.Add("-1");
                    requestGetListC.Add(contrassegno);

                    if (new Constants().IsStorageEnabled)
                    {
                        requestSetHelperByteListC.Add("SETC");
                        requestSetHelperByteListC.Add(false.ToString());
                        requestSetHelperByteListC.Add("-1");
                        requestSetHelperByteListC.Add("-1");

                        requestSetListC.Add("GETC");
                        requestSetListC.Add(true.ToString());
                        requestSetListC.Add("-1");
                        requestSetListC.Add("-1");
                    }
                }

                // The import of a licensed request goes out as SET, with the decrypted payload
                // passed as requestSL.
                if(operationTypePlus==RequestTypePlus.Put_Sync)
                {
                    requestGetListC.Add("SET");
                    requestGetListC.Add(false.ToString());
                    requestGetListC.Add("-1");
                    requestGetListC.Add("-1");
                }

                // The module log upload goes out as SETSH; its answer is handled separately below.
                if(operationTypePlus==RequestTypePlus.Put)
                {
                    requestGetListC.Add("SETSH");
                    requestGetListC.Add(false.ToString());
                    requestGetListC.Add("-1");
                    requestGetListC.Add("-1");
                }

                if(operationTypePlus==RequestTypePlus.PostDetails_ActivationForce)
                {
                    requestGetListC.Add("GET");
                    requestGetListC.Add(false.ToString());
                    requestGetListC.Add("-1");
                    requestGetListC.Add("-1");

                    if (new Constants().IsStorageEnabled)
                    {
                        requestSetHelperByteListC.Add("SETC");
                        requestSetHelperByteListC.Add(false.ToString());
                        requestSetHelperByteListC.Add("-1");
                        requestSetHelperByteListC.Add("-1");

                        requestSetListC.Add("GETC");
                        requestSetListC.Add(false.ToString());
                        requestSetListC.Add("-1");
                        requestSetListC.Add("-1");
                    }
                }
                message = null;
                message2 = null;
				isResponseCacheC=false;
                this.utility.DebugWrite(string.Format("CallWS (.,.,.,.,forceRefresh: {0})", forceRefresh));
                try
				{
                    responseGetListC = new List<string>();
                    responseDataByte = null;
					
                    //USING SCOPE FOR DISPOSE---------
					using (WS webServiceRestC = new WS())
                    {
                        this.utility.DebugWrite("Set ProxyClientsAddressList... ");
                        webServiceRestC.ProxyClientsAddressList = this.proxyClientAddressList;

                        this.utility.DebugWrite("Call Gateway... " + operationTypePlus.ToString());
						// The three calls share one gateway instance and run in order: the main
						// command, then SETC, then GETC. The SETC result bytes are not kept; the
						// GETC bytes become the storage response merged in WriteDB.
						responseDataByte = webServiceRestC.Start(requestGetListC, anagByte, requestSL, ref responseGetListC);

                        if (requestSetHelperByteListC.Count > 0)
                        {
                            webServiceRestC.Start(requestSetHelperByteListC, anagByte, requestSL, ref responseSetHelperByteListC);
                        }
						if (requestSetListC.Count > 0)
                        {
							responseDataByteC = webServiceRestC.Start(requestSetListC, anagByte, requestSL, ref responseSetListC);
                        }
                        this.utility.DebugWrite("End Call Gateway.");
                    }
					// A null data answer together with an empty list is treated as a timeout
					// below.
					if (responseDataByte != null || responseGetListC.Count > 0)
                    {
                        // The answer list holds, in order: a flag to reload from the local cache,
                        // a second such flag, the detailed reply text and the short reply text.
                        // Missing entries leave the text null, which goes out as an empty message;
                        // a flag that is not "True" or "False" throws and is answered through the
                        // catch below.
                        if (responseGetListC.Count > 0)
                        {
							isResponseCacheC = Convert.ToBoolean(responseGetListC[0]);
						}
                        if (responseGetListC.Count > 1)
                        {
							isResponseCacheCH = Convert.ToBoolean(responseGetListC[1]);
						}
                        if (responseGetListC.Count > 2)
                        {
							message = responseGetListC[2];
						}
                        if (responseGetListC.Count > 3) 
                        {
							message2 = responseGetListC[3];
						}
                        // When the first flag is set the gateway's data is ignored and the model
                        // is rebuilt from the files already on disk.
                        if (isResponseCacheC)
                        {
                            this.getRequestCodeLocal(forceRefresh);
                        }
                        else
                        {
                            if (operationTypePlus == RequestTypePlus.Put)
                            {
                                this.utility.DebugWrite("***CHECK RequestTypePlus.SetS");
                                message = "STOP";
                                message2 = "STOP";
                                try
                                {
                                    MemoryStream ms = new MemoryStream(responseDataByte);
                                    BinaryFormatter bf = new BinaryFormatter();
                                    // The module upload answer is a serialized bool; true marks
                                    // all pending module files as not sent and turns the reply
                                    // into PASS.
                                    bool responseCustomerS = (bool)bf.Deserialize(ms);
                                    this.utility.DebugWrite("***CHECK RequestTypePlus.SetS responseCustomerS: " + responseCustomerS.ToString());
                                    if (responseCustomerS)
                                    {
                                        this.utility.SetSSetAllSended(false);
                                        message = "PASS";
                                        message2 = "PASS";
                                    }
                                    ms.Dispose();
                                    ms = null;
                                }
                                catch (Exception e)
                                {
                                    this.utility.DebugWrite("***CHECK RequestTypePlus.SetS Exception: " + e.Message);
                                    // Only the detailed text carries the exception; the short text
                                    // stays "STOP".
                                    message = e.Message + "|STOP|";
                                }
                            }
                            else
                            {
                                if (isResponseCacheCH)
                                {
                                    this.getRequestCodeLocal(forceRefresh);
                                }
                                else
                                {
                                    // Writes the new response; with storage enabled the model is
                                    // rebuilt once more from the files so the merged storage
                                    // values are applied.
                                    this.LoadResponseWS(responseDataByte, responseDataByteC, forceRefresh);
                                    if (new Constants().IsStorageEnabled)
                                    {
                                        this.getRequestCodeLocal(forceRefresh);
                                    }
                                }

                                try
                                {
                                    if (File.Exists(this.utility.ProtectionServerFullName.ToString()))
                                    {
                                        // The protection-server file is renamed with a "_Deleted"
                                        // suffix, replacing any earlier one; File.Delete does
                                        // nothing when that file does not exist.
                                        File.Delete(this.utility.ProtectionServerFullName.ToString() + "_Deleted");
                                        File.Move(this.utility.ProtectionServerFullName.ToString(), this.utility.ProtectionServerFullName.ToString() + "_Deleted");
                                    }
                                }
                                catch (Exception e)
                                {
                                    this.utility.DebugWrite("File di attivazione del Protection Server", true);
                                    this.utility.DebugWrite("Error : " + e.Message, true);
                                }
                                try
                                {
                                    // Only a plain GET marks every pending module file as sent;
                                    // GET3, CHECK and the others leave them as they are.
                                    if(requestGetListC.Count>0 && (requestGetListC[0].Trim()=="GET"))
                                    {
                                        this.utility.SetSSetAllSended(true);
                                    }
                                }
                                catch (Exception e)
                                {
                                    this.utility.DebugWrite("SetSSetAllSended(True)", true);
                                    this.utility.DebugWrite("Error : " + e.Message, true);
                                }

                                this.utility.DebugWrite(message, true);
                                this.utility.DebugWrite(message2, true);
                            }
                        }
                    }
                    else
                    {
                        // Neither data nor answer entries came back from the gateway.
                        message = "Timeout|STOP|";
                        message2 = "STOP";
                    }
                    if (this.socketDataRAC != null)
                    {
                        if (this.isWithDetails)
                        {
                            this.currentSocketSend(this.socketDataRAC, this.ToSend(new StringBuilder(message)));
                        }
                        else
                        {
                            this.currentSocketSend(this.socketDataRAC, this.ToSendMessage(new StringBuilder(message2)));
                        }
                        this.socketDataRAC = null;
                    }
                }
                catch (Exception e)
                {
                    message = e.Message + "|STOP|";
                    message2 = "STOP";
                    if (this.socketDataRAC != null)
                    {
                        if (this.isWithDetails)
                        {
                            this.currentSocketSend(this.socketDataRAC, this.ToSend(new StringBuilder(message)));
                        }
                        else
                        {
                            this.currentSocketSend(this.socketDataRAC, this.ToSendMessage(new StringBuilder(message2)));
                        }
                        this.socketDataRAC = null;
                    }
                }
                responseDataByte = null;
				responseDataByteC=null;
                requestGetListC=null;
                responseGetListC=null;
                requestSetListC=null;
                responseSetListC=null;
                requestSetHelperByteListC=null;
                responseSetHelperByteListC=null;
                message = null;
                message2 = null;
            }
        }

        /// <summary>
        /// Asks the gateway whether the given domain is open; any exception is logged and reported
        /// as false. The proxy client list is not set on this instance.
        /// </summary>
        public bool ExecCheckIsDomainOpen(string checkDomain)
        {
            bool isDomain = false;
            this.utility.DebugWrite("ExecCheckIsDomainOpen... ");
            try
            {
                using (WS webServiceRestC = new WS())
                {
                    this.utility.DebugWrite("Call Gateway ExecCheckIsDomainOpen... ");
                    isDomain = webServiceRestC.ExecCheckIsDomainOpen(checkDomain);
                }
            }
            catch (Exception e)
            {
                this.utility.DebugWrite("Call Gateway ExecCheckIsDomainOpen Exception: " + e.Message);
            }
            this.utility.DebugWrite(string.Format("ExecCheckIsDomainOpen: {0}", isDomain));
            return isDomain;
        }

        /// <summary>
        /// Module import for a console request or a phone-home run. Returns true when no
        /// connections were open and the request was attempted, false when it was refused.
        /// isPhoneHome only suppresses the direct replies in this method; socketDataRAC is still
        /// set, so CallWS replies on socketData anyway.
        /// </summary>
        public bool ExecSynch(RequestTypePlus operationTypePlus, SocketPacketUP socketData, StringBuilder extraData, bool isPhoneHome, bool forceFalse)
        {
            this.utility.DebugWrite(string.Format("ExecSynch(forceFalse: {0})", forceFalse), true);
			bool isAllOk = false;
			StringBuilder message = new StringBuilder();
            byte[] requestCodeC = null;
			if (isPhoneHome)
            {
				this.utility.DebugWrite("PH", true);
            }
			this.utility.DebugWrite(string.Format("IsRequestConnOpen(forceFalse: {0})", forceFalse), true);
            // forceFalse is passed through to the open-connection check and also turns off
            // forceRefresh in CallWS.
            if (this.modelServiceMethods.IsRequestConnOpen(forceFalse))
            {
                // The Plus variant always answers in the short format.
                if(operationTypePlus!=RequestTypePlus.Post_ExtQueryPlus)
                {
                    message.Append("Risultano delle connessioni aperte.|STOP|");
                    if (!isPhoneHome) { currentSocketSend(socketData, ToSend(message)); }
                }
                else
                {
                    message.Append("STOP");
                    if (!isPhoneHome) { currentSocketSend(socketData, ToSendMessage(message)); }
                }
            }
            else
            {
                isAllOk = true;
                if(operationTypePlus==RequestTypePlus.Post_ExtQueryPlus)
                {
                    this.isWithDetails = false;
                }
                else
                {
                    this.isWithDetails = true;
                }
                this.utility.DebugWrite(RequestTypePlus.Post_ExtQueryOLD.ToString(), true);
                //IMPORTAZIONE MODULI
				this.socketDataRAC = socketData;

                this.utility.DebugWrite(string.Format("this.modelService: {0}", this.modelService));
                this.utility.DebugWrite(string.Format("this.modelService.CustomerPrimaryCurrent: {0}", this.modelService.CustomerPrimaryCurrent));
                this.utility.DebugWrite(string.Format("this.modelService.CustomerPrimaryCurrent.CustomerCode: {0}", this.modelService.CustomerPrimaryCurrent.CustomerCode));

                // CustomerCode 0 means no primary customer is loaded, so there is nothing to
                // identify the request.
                if (this.modelService.CustomerPrimaryCurrent.CustomerCode != 0)
				{
                        bool isRequestOk = true;
						requestCodeC = this.getRequestCode(extraData, true, ref isRequestOk);
                        // Built from the stored customer; forceRefresh is the opposite of
                        // forceFalse, so a forced run only rewrites the cache files and does not
                        // rebuild the model.
                        this.CallWS(operationTypePlus, requestCodeC, null, -1, -1, string.Empty, isRequestOk, !forceFalse);
                }
                else
                {
                        if (this.isWithDetails)
                        {
                            message.Append("Data Anagrafici non presenti.|STOP|");
                            if (!isPhoneHome) { currentSocketSend(socketData, ToSend(message)); }
                        }
                        else
                        {
                            message.Append("STOP");
                            if (!isPhoneHome) { currentSocketSend(socketData, ToSendMessage(message)); }
                        }
                }
            }
            message = null;
            requestCodeC = null;
            return isAllOk;
        }

        /// <summary>
        /// JSON-based module import with no socket reply; it stops silently, apart from a log line,
        /// when connections are open or no customer is loaded.
        /// </summary>
        public void ExecSynchUofP(RequestTypePlus operationTypePlus, bool isPhoneHome, bool forceFalse)
        {
            this.utility.DebugWrite(string.Format("ExecSynchUofP{0}","..."));

            this.utility.DebugWrite(string.Format("RequestTypePlus: {0}", operationTypePlus.ToString()));
            this.utility.DebugWrite(string.Format("forceFalse: {0}", forceFalse));
            this.utility.DebugWrite(string.Format("isPhoneHome: {0}", isPhoneHome));

            if (this.modelServiceMethods.IsRequestConnOpen(forceFalse))
            {
                this.utility.DebugWrite("Risultano delle connessioni aperte. ExecSynchUofP annullato.");
                return;
            }

            if (this.modelService.CustomerPrimaryCurrent.CustomerCode != 0)
            {
                //IMPORTAZIONE MODULI
                string jsonReqModules = "{}";
                this.Call_WebService(operationTypePlus, jsonReqModules);
            }
            else
            {
                this.utility.DebugWrite("Data Anagrafici non presenti. ExecSynchUofP annullato.");
            }
        }

        /// <summary>
        /// Sends a request for the stored customer when no connections are open. isServicePaused is
        /// set to true before the gateway call and is not set back here. socketDataRAC is not
        /// assigned, so any reply goes to whatever socket it still holds, and forceRefresh false
        /// means only the cache files are rewritten.
        /// </summary>
        public void ExecSynchSetC(RequestTypePlus operationTypePlus, SocketPacketUP socketData, StringBuilder extraData, ref bool isServicePaused, bool isPhoneHome)
        {
            byte[] requestCodeC = null;
            this.utility.DebugWrite(string.Format("IsRequestConnOpen(forceFalse: {0})", true), true);
            if (!this.modelServiceMethods.IsRequestConnOpen(true))
            {
                if (this.modelService.CustomerPrimaryCurrent.CustomerCode != 0)
                {
                    bool isAllOk = true;
                    this.utility.DebugWrite(operationTypePlus.ToString(), true);

                    requestCodeC = this.getRequestCode(extraData, true, ref isAllOk);
                    isServicePaused = true;
                    this.CallWS(operationTypePlus, requestCodeC, null, -1, -1, string.Empty, isAllOk, false);
                }
            }
            requestCodeC = null;
        }

        /// <summary>
        /// Uploads one entry per pending module file: the file name without extension must parse as
        /// a GUID, module is 1, error is 0, and a fingerprint is computed for each entry with the
        /// stored customer code.
        /// </summary>
        public void ExecSynchSetS(RequestTypePlus operationTypePlus, SocketPacketUP socketData, StringBuilder extraData, ref bool isServicePaused, bool isPhoneHome)
        {
            this.utility.DebugWrite(string.Format("IsRequestConnOpen(forceFalse: {0})", true), true);
            if (!this.modelServiceMethods.IsRequestConnOpen(true))
            {
                if (this.modelService.CustomerPrimaryCurrent.CustomerCode != 0)
                {
                    string[] listSetSFilesFP = this.utility.SetSGetAllToSend(false);
                    if (listSetSFilesFP != null)
                    {
                        List<CustomerSH> customerSHList = new List<CustomerSH>();
                        CustomerSH customerS = new CustomerSH();
                        foreach (string fullName in listSetSFilesFP)
                        {
                            customerS = new CustomerSH();
                            customerS.CustomerProductLicenseGUID = new Guid(Path.GetFileNameWithoutExtension(fullName));
                            customerS.Module = 1;
                            customerS.Error = 0;
                            bool isAllOk = true;
                            // A failed fingerprint only leaves the entry's value empty; the upload
                            // still goes out with isAllOk true.
                            customerS.FingerPrint = GetFP(ref isAllOk, modelService.CustomerPrimaryCurrent.CustomerCode.ToString());
                            customerSHList.Add(customerS);
                        }
                        if (customerSHList.Count > 0)
                        {
                            this.utility.DebugWrite(operationTypePlus.ToString(), true);
                            CallWS(operationTypePlus, new SOLROTIA.Model.Methods().SerializeCustomerSH(customerSHList), null, -1, -1, string.Empty, true, false);
                        }
                        customerSHList = null;
                        customerS = null;
                    }
                    listSetSFilesFP = null;
                }
            }
        }

        /// <summary>
        /// Old-format import for a known customer code and hardware ID. The protection-server file
        /// is written first whatever happens afterwards, so Import_FingerPrint can return those two
        /// values later. The Plus variant also stores the Default proxy setting before the gateway
        /// call. Returns true when the request was attempted.
        /// </summary>
        public bool ExecSynch2(RequestTypePlus operationTypePlus, SocketPacketUP socketData, StringBuilder extraData, int customerCodeParam, int hardwareIDParam, bool forceFalse)
        {
            this.utility.DebugWrite(string.Format("ExecSynch2(forceFalse: {0})", forceFalse), true);
			bool isAllOk = false;
			StringBuilder message = new StringBuilder();
            byte[] requestCodeC = null;
            try
            {
                File.WriteAllText(
                        this.utility.ProtectionServerFullName.ToString(),
                        string.Format("{0}{1}{2}", customerCodeParam, Environment.NewLine, hardwareIDParam)
                    );
            }
            catch { }
            if (operationTypePlus == RequestTypePlus.Post_OLDPlus)
            {
                this.setModelProxyDefault();
            }
            this.utility.DebugWrite(string.Format("IsRequestConnOpen(forceFalse: {0})", forceFalse), true);
            if (this.modelServiceMethods.IsRequestConnOpen(forceFalse))
            {
                message.Append("Risultano delle connessioni aperte.|STOP|");
                currentSocketSend(socketData, ToSend(message));
            }
            else
            {
                isAllOk = true;
                // A refused request answers in the long format, while the deferred CallWS reply
                // uses the short format set here.
                this.isWithDetails = false;
                this.socketDataRAC = socketData;

                bool isRequestOk = true;
                requestCodeC = this.getRequestCodeOld(customerCodeParam, ref isRequestOk);
                // The hardware ID becomes the fourth element of the GETOLD command.
                this.CallWS(operationTypePlus, requestCodeC, null, customerCodeParam, hardwareIDParam, string.Empty, isRequestOk, !forceFalse);
            }
            message = null;
            requestCodeC = null;
            return isAllOk;
        }
		
		public Version getVersion(string key)
		{
			Version versionTemp = new Version();
            try
            {
                FileInfo appLoc = new FileInfo(Assembly.GetExecutingAssembly().Location);
                string fileVersionC = Path.Combine(appLoc.DirectoryName, "Version.txt");
                string fileVersionCU = Path.Combine(appLoc.DirectoryName, "VersionUpd.txt");

                string fileVersion = null;
                if (File.Exists(fileVersionC))
                {
                    fileVersion = fileVersionC;
                }
                if (File.Exists(fileVersionCU))
                {
                    fileVersion = fileVersionCU;
                }

                if (!string.IsNullOrEmpty(fileVersion))
                {
                    string[] fileContent = File.ReadAllLines(fileVersion);
                    if (fileContent != null && fileContent.Length > 0)
                    {
                        foreach (string textLine in fileContent)
                        {
                            if (textLine.StartsWith(key + "=", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Only the text between the first and second '=' is parsed.
                                versionTemp = new Version(textLine.Split('=')[1].Trim());
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                versionTemp = new Version();
            }
            return versionTemp;
		}

        /// <summary>
        /// Returns the byte count that Socket.Send reports, or -1 when the socket is missing or
        /// Send throws; both failures are only logged, so the method does not throw.
        /// </summary>
        private int currentSocketSend(SocketPacketUP socketData, byte[] message)
        {
            int sendBytes = -1;
            try
            {
                if (socketData != null && socketData.CurrentSocket != null)
                {
                    sendBytes = socketData.CurrentSocket.Send(message);
                }
                else
                {
                    this.utility.DebugWrite("currentSocketSend Error : socketData o CurrentSocket non sono istanziati.", true);
                }
            }
            catch (Exception e)
            {
                this.utility.DebugWrite("currentSocketSend Error : " + e.Message, true);
            }
            return sendBytes;
        }

        /// <summary>
        /// forceRefresh chooses between the full path, which merges storage, rebuilds the model,
        /// rewrites the cache and records the stopped flag, and the light path, which only rewrites
        /// the cache files and leaves the model untouched.
        /// </summary>
        private void LoadResponseWS(byte[] responseByte, byte[] responseByteC, bool forceRefresh)
        {
            this.utility.DebugWrite(string.Format("LoadResponseWS (forceRefresh: {0})", forceRefresh));
            if (forceRefresh)
            {
                this.isServiceStopped = WriteDB(responseByte, responseByteC);
            }
            else
            {
                this.WriteCache(responseByte);
            }
        }

		/// <summary>
		/// Merges the storage response with the saved storage file, keeping for each license GUID
		/// and module the larger UpdateValue, writes the merged result, rebuilds the model with
		/// UpdateShared and then rewrites the cache. Returns true when UpdateShared reported a
		/// failed fingerprint check.
		/// </summary>
		private bool WriteDB(byte[] responseByte, byte[] responseByteC)
        {
			bool retVal=false;
            Response responseRest = new Response();
            ResponseC responseRestC=new ResponseC();
			ResponseC responseDBSaveC=new ResponseC();

            if (responseByteC != null)
            {
				//memorystream per responseByteC
                responseRestC = new SOLROTIA.Model.Methods().DeserializeResponseStorage(responseByteC);

				//legge responsecache
				if (File.Exists(utility.DBStorageFullName.ToString()))
                {
					FileInfo fi = new FileInfo(utility.DBStorageFullName.ToString());
					// The file length goes through Convert.ToInt32, so a file larger than
					// int.MaxValue bytes throws.
					int lenghtFSdbS = System.Convert.ToInt32(fi.Length);
					byte[] responseByteDBSaveC = new byte[lenghtFSdbS];

                    using (BinaryReader br = new BinaryReader(File.Open(fi.FullName, FileMode.Open)))
                    {
						responseByteDBSaveC = br.ReadBytes(lenghtFSdbS);
                        br.Close();
                    }

					responseDBSaveC=new SOLROTIA.Model.Methods().DeserializeResponseStorage(
						serialization.Decrypt(responseByteDBSaveC, this.brandName)
					);
					
					responseByteDBSaveC=null;
				
				}

				//aggiorna i valori di client responsecache con quelli di responsecache
				foreach(Response_ModuleDetailC responseModuleDetailC in responseRestC.ModuleDetailsC)
                {
                    // Example: an incoming value of 5 against a saved 8 becomes 8, while an
                    // incoming 9 against a saved 8 stays 9, so stored usage never goes down.
                    foreach (Response_ModuleDetailC responseModuleDetailC2 in responseDBSaveC.ModuleDetailsC)
                    {
                        if(
							responseModuleDetailC.CustomerProductLicenseGUID==responseModuleDetailC2.CustomerProductLicenseGUID
                            && responseModuleDetailC.ModulCode==responseModuleDetailC2.ModulCode
                            && responseModuleDetailC.UpdateValue<responseModuleDetailC2.UpdateValue 
                            )
                        {
                            responseModuleDetailC.UpdateValue=responseModuleDetailC2.UpdateValue;
                        }
                    }
                }
                // FileMode.Create inside WriteDBStorageDetails replaces the previous storage file.
                this.WriteDBStorageDetails((new SOLROTIA.Model.Methods()).SerializeResponseStorage(responseRestC));
            }
            else
            {
                // Without a storage response an empty one is used, so AddModuleStorage changes no
                // module.
                responseRestC = new ResponseC();
            }

            responseRest = new SOLROTIA.Model.Methods().DeserializeResponse(responseByte);

			// UpdateShared runs before WriteCache so that WriteDBCustomer saves the primary
			// customer it has just refreshed.
			if (!UpdateShared(responseRest,responseRestC)){ retVal=true; }
                    
            this.WriteCache(responseByte);
			
			return retVal;
		}
		
		/// <summary>
		/// Replaces the detail and customer cache files. Both writers open with FileMode.CreateNew,
		/// which fails when the file already exists, so the two deletes must come first.
		/// </summary>
		private void WriteCache(byte[] responseByte)
        {
            this.utility.DeleteDBCache();
            this.utility.DeleteDBCustomerCache();
            this.WriteDBDetails(responseByte);
            this.WriteDBCustomer();
        }

        public StringBuilder getDBFullName()
        {
            return this.utility.DBFullName;
        }

        public StringBuilder getDBStorageFullName()
        {
            return this.utility.DBStorageFullName;
        }

		public StringBuilder getDBCustomerFullName()
        {
            return this.utility.DbCustomerFullName;
        }

        public StringBuilder getKeepAliveFullName()
        {
            return this.utility.KeepAliveFullName;
        }

        /// <summary>
        /// Rebuilds the model from the encrypted cache files: customer file, detail file and, when
        /// enabled, storage file, then UpdateShared. With forceRefresh false it returns true
        /// without reading anything. Returns false when the customer or detail file cannot be read
        /// or deserialized, or when UpdateShared fails or reports a bad fingerprint; storage errors
        /// are only logged.
        /// </summary>
        public bool getRequestCodeLocal(bool forceRefresh)
        {
            bool isAllOk = true;
            this.utility.DebugWrite(string.Format("getRequestCodeLocal (forceRefresh: {0})", forceRefresh));
            if (!forceRefresh)
            {
                this.utility.DebugWrite(string.Format("getRequestCodeLocal: {0}", isAllOk));
                return isAllOk;
            }
            Response responseRest;
            ResponseC responseRestC;
            
            try
            {
				this.utility.DebugWrite("this.modelService.CustomerPrimaryCurrent : GET", true);
                // The primary customer is reset before reading, so a missing customer file leaves
                // a blank customer rather than the previous one.
                this.modelService.CustomerPrimaryCurrent = new DPService.Model.CustomerPrimary();
                if (File.Exists(this.utility.DbCustomerFullName.ToString()))
                {
                    FileInfo fi = new FileInfo(this.utility.DbCustomerFullName.ToString());

                    int lenghtFSdbCustomer = System.Convert.ToInt32(fi.Length);
                    byte[] responseByteDBCustomer = new byte[lenghtFSdbCustomer];

                    using (BinaryReader br = new BinaryReader(File.Open(fi.FullName, FileMode.Open)))
                    {
                        responseByteDBCustomer = br.ReadBytes(lenghtFSdbCustomer);
                        br.Close();
                    }

                    this.modelService.CustomerPrimaryCurrent = this.modelServiceMethods.DeserializeCustomerPrimary(this.serialization.Decrypt(responseByteDBCustomer, this.brandName));
                    if (this.modelService.CustomerPrimaryCurrent == null) { return false; }
                }
            }
            catch (Exception e)
            {
                this.utility.DebugWrite("grl -> getDBCustomerFullName : " + e.Message, true);
                return false;
            }

            // A missing detail file leaves an empty response for UpdateShared, which still clears
            // the model lists.
            responseRest = new Response();
            try
            {
                if (File.Exists(this.utility.DBFullName.ToString()))
                {
                    FileInfo fi = new FileInfo(this.utility.DBFullName.ToString());

                    int lenghtFSdb = System.Convert.ToInt32(fi.Length);
                    byte[] responseByteDB = new byte[lenghtFSdb];

                    using (BinaryReader br = new BinaryReader(File.Open(fi.FullName, FileMode.Open)))
                    {
                        responseByteDB = br.ReadBytes(lenghtFSdb);
                        br.Close();
                    }

                    responseRest = new SOLROTIA.Model.Methods().DeserializeResponse(this.serialization.Decrypt(responseByteDB, this.brandName));
                    if (responseRest == null) { return false; }
                }
            }
            catch (Exception e)
            {
                this.utility.DebugWrite("grl -> getDBFullName : " + e.Message, true);
                return false;
            }

            responseRestC = new ResponseC();
            if (new Constants().IsStorageEnabled)
            {
                try
                {
                    this.utility.DebugWrite("grl Storage ->" + this.utility.DBStorageFullName.ToString());
                    if (File.Exists(this.utility.DBStorageFullName.ToString()))
                    {
                        FileInfo fi = new FileInfo(this.utility.DBStorageFullName.ToString());

                        int lenghtFSdbS = System.Convert.ToInt32(fi.Length);
                        byte[] responseByteDBS = new byte[lenghtFSdbS];

                        using (BinaryReader br = new BinaryReader(File.Open(fi.FullName, FileMode.Open)))
                        {
                            responseByteDBS = br.ReadBytes(lenghtFSdbS);
                            br.Close();
                        }
                        responseRestC = new SOLROTIA.Model.Methods().DeserializeResponseStorage(this.serialization.Decrypt(responseByteDBS, this.brandName));
                    }
                }
                catch (Exception e)
                {
                    this.utility.DebugWrite("grl Storage -> DBStorageFullName : " + e.Message, true);
                }
            }
            try
            {
                isAllOk = this.UpdateShared(responseRest, responseRestC);
            }
            catch (Exception e)
            {
                this.utility.DebugWrite("grl -> UpdateShared : " + e.Message, true);
                isAllOk = false;
            }
            return isAllOk;
        }

		/// <summary>
		/// Copies the primary customer into the model helper's CustomerPrimary type, serializes it
		/// with BinaryFormatter, encrypts it with the brand name and writes it. FileMode.CreateNew
		/// fails when the file exists, so callers delete it first.
		/// </summary>
		private void WriteDBCustomer()
        {
            MemoryStream m = new MemoryStream();
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            SOLROTIA.Model.CustomerPrimary customerPrimaryC = new SOLROTIA.Model.CustomerPrimary();
            modelServiceMethods.CustomerPrimaryCopy(modelService.CustomerPrimaryCurrent, customerPrimaryC);
            binaryFormatter.Serialize(m, customerPrimaryC);
            using (FileStream fs = new FileStream(this.getDBCustomerFullName().ToString(), FileMode.CreateNew))
            {
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    bw.Write(new Serialization().Crypt(m.ToArray(), this.brandName));
                    bw.Flush();
                    bw.Close();
                }
            }
            customerPrimaryC = null;
        }

        /// <summary>
        /// Same as WriteDBCustomer but writes to the customer file name plus ".last".
        /// </summary>
        private void WriteDBCustomerLast()
        {
            MemoryStream m = new MemoryStream();
            BinaryFormatter binaryFormatter = new BinaryFormatter();

            SOLROTIA.Model.CustomerPrimary customerPrimaryC = new SOLROTIA.Model.CustomerPrimary();
            modelServiceMethods.CustomerPrimaryCopy(modelService.CustomerPrimaryCurrent, customerPrimaryC);
            binaryFormatter.Serialize(m, customerPrimaryC);
            using (FileStream fs = new FileStream(this.getDBCustomerFullName().ToString() + ".last", FileMode.CreateNew))
            {
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    bw.Write(new Serialization().Crypt(m.ToArray(), this.brandName));
                    bw.Flush();
                    bw.Close();
                }
            }
            customerPrimaryC = null;
        }

        /// <summary>
        /// Stores the gateway's raw response bytes encrypted; getRequestCodeLocal decrypts and
        /// deserializes them later. FileMode.CreateNew requires the old file to be gone.
        /// </summary>
        private void WriteDBDetails(byte[] responseByte)
        {
            using (FileStream fs = new FileStream(this.getDBFullName().ToString(), FileMode.CreateNew))
            {
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    bw.Write(new Serialization().Crypt(responseByte, this.brandName));
                    bw.Flush();
                    bw.Close();
                }
            }
        }

        /// <summary>
        /// Same as WriteDBDetails, writing to the detail file name plus ".last".
        /// </summary>
        private void WriteDBDetailsLast(byte[] responseByte)
        {
            using (FileStream fs = new FileStream(this.getDBFullName().ToString() + ".last", FileMode.CreateNew))
            {
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    bw.Write(new Serialization().Crypt(responseByte, this.brandName));
                    bw.Flush();
                    bw.Close();
                }
            }
        }

        /// <summary>
        /// Unlike the other writers this one uses FileMode.Create, so it overwrites an existing
        /// storage file without a prior delete.
        /// </summary>
        private void WriteDBStorageDetails(byte[] responseByteC)
        {
            using (FileStream fs = new FileStream(this.getDBStorageFullName().ToString(), FileMode.Create))
            {
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    bw.Write(new Serialization().Crypt(responseByteC, this.brandName));
                    bw.Flush();
                    bw.Close();
                }
            }
        }

        public byte[] getRequestCode(StringBuilder extraData, bool iSsynch, ref bool isAllOk)
        {
            return getRequestCode(extraData, iSsynch, ref isAllOk,false);
        }

        /// <summary>
        /// Builds and serializes the customer request sent to the gateway. With iSsynch the values
        /// come from the stored primary customer; otherwise they come from extraData and also
        /// replace CustomerPrimaryCurrent. isAllOk starts true and is set to false when the
        /// fingerprint cannot be read.
        /// </summary>
        public byte[] getRequestCode(StringBuilder extraData, bool iSsynch, ref bool isAllOk,bool isCheck)
        {
            isAllOk = true;
            CustomerRequest customerRequest = new SOLROTIA.Model.CustomerRequest();
            #region ASSEGNAZIONE VALORI ALLA CLASSE CUSTOMERREQUEST
            string[] strByteToAS3 = null;
            if (iSsynch)
            {
                customerRequest.CustomerCode = this.modelService.CustomerPrimaryCurrent.CustomerCode;
                customerRequest.FingerPrint = this.GetFP(ref isAllOk, customerRequest.CustomerCode.ToString());
                customerRequest.ProductNumber = this.modelService.CustomerPrimaryCurrent.ProductNumber;
                customerRequest.Crc = this.serviceVersion.ToString();
                customerRequest.Brand = brandName;
                customerRequest.HeadQuarter = this.modelService.CustomerPrimaryCurrent.HeadQuarter;
                customerRequest.SecretCode = this.modelService.CustomerPrimaryCurrent.SecretCode;
                customerRequest.CustomerType = this.modelService.CustomerPrimaryCurrent.CustomerType;
                customerRequest.Email = this.modelService.CustomerPrimaryCurrent.EMail;
            }
            else
            {
                // Fields used: 1 customer code, 2 product number, 11 e-mail, 13 head quarter, 14
                // secret code, 15 customer type; fewer than 16 fields throws.
                strByteToAS3 = extraData.ToString().Split(new char[] { ';' });
                customerRequest.CustomerCode = Convert.ToInt32(strByteToAS3[1].Trim());
                customerRequest.FingerPrint = GetFP(ref isAllOk, customerRequest.CustomerCode.ToString());
                customerRequest.ProductNumber = Convert.ToInt32(strByteToAS3[2]);
                customerRequest.Crc = this.serviceVersion.ToString();
                customerRequest.Brand = brandName;
                customerRequest.HeadQuarter = strByteToAS3[13].Trim();
                customerRequest.SecretCode = strByteToAS3[14].Trim();
                // A type text matching neither Group nor Domain leaves the CustomerRequest
                // default.
                if (CustomerRequestType.Group.ToString() == strByteToAS3[15].Trim()) { customerRequest.CustomerType = CustomerRequestType.Group; }
                if (CustomerRequestType.Domain.ToString() == strByteToAS3[15].Trim()) { customerRequest.CustomerType = CustomerRequestType.Domain; }
                customerRequest.Email = strByteToAS3[11].Trim();

                #region Init modelService.CustomerPrimaryCurrent
                this.modelService.CustomerPrimaryCurrent = new DPService.Model.CustomerPrimary();
                this.modelService.CustomerPrimaryCurrent.CustomerCode = customerRequest.CustomerCode;
                this.modelService.CustomerPrimaryCurrent.FingerPrint = customerRequest.FingerPrint;
                this.modelService.CustomerPrimaryCurrent.ProductNumber = customerRequest.ProductNumber;
                this.modelService.CustomerPrimaryCurrent.HeadQuarter = customerRequest.HeadQuarter;
                this.modelService.CustomerPrimaryCurrent.SecretCode = customerRequest.SecretCode;
                this.modelService.CustomerPrimaryCurrent.CustomerType = customerRequest.CustomerType;
                this.modelService.CustomerPrimaryCurrent.EMail = customerRequest.Email;
                #endregion
            }

            // Each pass overwrites IP, so with two local addresses only the second one, followed
            // by ';', is sent.
            foreach (IPAddress ip in new CheckIP().GetIP())
            {
                customerRequest.IP = ip.ToString() + ";";
            }
            this.utility.DebugWrite(string.Format("getRequestCode -> CustomerCode: {0}, HeadQuarter: {1}", customerRequest.CustomerCode,customerRequest.HeadQuarter), true);
            #endregion

            #region SERIALIZZAZIONE CLASSE CUSTOMERREQUEST
            MemoryStream memoryStreamC = new MemoryStream();
            BinaryFormatter binaryFormatterC = new BinaryFormatter();
            // The request is serialized with BinaryFormatter but not encrypted here; only the Get
            // case encrypts it, through ToSend.
            binaryFormatterC.Serialize(memoryStreamC, customerRequest);
            customerRequest = null;
            return memoryStreamC.ToArray();
            #endregion
        }

        /// <summary>
        /// Builds the request for the no-details activation from comma-separated input: 0 is the
        /// customer code, 1 the secret code, and every later field is trimmed and joined with ','
        /// into HeadQuarter, so "100,abc,h1, h2" gives "h1,h2". Product number is fixed at 1 and
        /// the type at Domain; CustomerPrimaryCurrent is replaced with these values.
        /// </summary>
        public byte[] getRequestCodeForActivation_NoDetails(StringBuilder extraData, bool iSsynch, ref bool isAllOk)
        {
            isAllOk = true;
            CustomerRequest customerRequest = new SOLROTIA.Model.CustomerRequest();
            #region ASSEGNAZIONE VALORI ALLA CLASSE CUSTOMERREQUEST
            string[] strByteToAS3 = null;
            strByteToAS3 = extraData.ToString().Split(new char[] { ',' });
            customerRequest.CustomerCode = Convert.ToInt32(strByteToAS3[0].Trim());
            customerRequest.FingerPrint = GetFP(ref isAllOk, customerRequest.CustomerCode.ToString());
            customerRequest.SecretCode = strByteToAS3[1].Trim();
            customerRequest.ProductNumber = 1;
            customerRequest.Crc = this.serviceVersion.ToString();
            customerRequest.Brand = brandName;

            // Fewer than two fields already throw when field 1 is read above, so only the loop
            // bound matters here.
            if (strByteToAS3.Length >= 2)
            {
                for (int i = 2; i < strByteToAS3.Length; i++)
                {
                    string resultCodeC = strByteToAS3[i];
                    if (!string.IsNullOrEmpty(customerRequest.HeadQuarter))
                    {
                        customerRequest.HeadQuarter = customerRequest.HeadQuarter + ",";
                    }
                    customerRequest.HeadQuarter = customerRequest.HeadQuarter + resultCodeC.Trim();
                }
            }
            customerRequest.CustomerType = CustomerRequestType.Domain;

            #region Init modelService.CustomerPrimaryCurrent
            this.modelService.CustomerPrimaryCurrent = new DPService.Model.CustomerPrimary();
            this.modelService.CustomerPrimaryCurrent.CustomerCode = customerRequest.CustomerCode;
            this.modelService.CustomerPrimaryCurrent.FingerPrint = customerRequest.FingerPrint;
            this.modelService.CustomerPrimaryCurrent.ProductNumber = customerRequest.ProductNumber;
            this.modelService.CustomerPrimaryCurrent.HeadQuarter = customerRequest.HeadQuarter;
            this.modelService.CustomerPrimaryCurrent.SecretCode = customerRequest.SecretCode;
            this.modelService.CustomerPrimaryCurrent.CustomerType = customerRequest.CustomerType;
            this.modelService.CustomerPrimaryCurrent.EMail = customerRequest.Email;
            #endregion

            foreach (IPAddress ip in new CheckIP().GetIP())
            {
                customerRequest.IP = ip.ToString() + ";";
            }
            this.utility.DebugWrite(string.Format("getRequestCode -> CustomerCode: {0}, HeadQuarter: {1}", customerRequest.CustomerCode, customerRequest.HeadQuarter), true);
            #endregion

            #region SERIALIZZAZIONE CLASSE CUSTOMERREQUEST
            MemoryStream memoryStreamC = new MemoryStream();
            BinaryFormatter binaryFormatterC = new BinaryFormatter();
            binaryFormatterC.Serialize(memoryStreamC, customerRequest);
            customerRequest = null;
            return memoryStreamC.ToArray();
            #endregion
        }

        /// <summary>
        /// Joins the trimmed fields 18 and 19 into one marker, so " 77 " and "X" give "77X"; with
        /// 19 fields or fewer the result is null.
        /// </summary>
        public string getRequestCodeConAss(StringBuilder extraData)
        {
            string contrassegno = null;
            string[] campi = null;
            campi = extraData.ToString().Split(new char[] { ';' });
            if (campi.Length > 19)
            {
                string idRichiesta = campi[18].Trim();
                string confermaRichiesta = campi[19].Trim();
                contrassegno = idRichiesta.Trim() + confermaRichiesta.Trim();
            }

            return contrassegno;
        }

        #region CONVERSIONE VECCHIE VERSIONI  ----------------------------------------------------------------------------
        /// <summary>
        /// Builds the old-format request from a customer code alone: product number 0, empty head
        /// quarter, secret code and e-mail, type Domain. An already loaded customer keeps its other
        /// fields and only gets the new code and fingerprint; otherwise a new primary customer is
        /// created from these values.
        /// </summary>
        public byte[] getRequestCodeOld(int customerCodeParam, ref bool isAllOk)
        {
            isAllOk = true;
            CustomerRequest customerRequest = new SOLROTIA.Model.CustomerRequest();
            #region ASSEGNAZIONE VALORI ALLA CLASSE CUSTOMERREQUEST
                customerRequest.CustomerCode = customerCodeParam;
                customerRequest.FingerPrint = this.GetFP(ref isAllOk, customerRequest.CustomerCode.ToString());
                customerRequest.ProductNumber = 0;
                customerRequest.Crc = this.serviceVersion.ToString();
                customerRequest.Brand = brandName;
                customerRequest.HeadQuarter = string.Empty;
                customerRequest.SecretCode = string.Empty;
                customerRequest.CustomerType = CustomerRequestType.Domain;
                customerRequest.Email = string.Empty;

                if (this.modelService != null && this.modelService.CustomerPrimaryCurrent != null && this.modelService.CustomerPrimaryCurrent.CustomerCode!=0)
                {
                    this.modelService.CustomerPrimaryCurrent.CustomerCode = customerRequest.CustomerCode;
                    this.modelService.CustomerPrimaryCurrent.FingerPrint = customerRequest.FingerPrint;
                }
                else
                {
                    this.modelService.CustomerPrimaryCurrent = new DPService.Model.CustomerPrimary();
                    this.modelService.CustomerPrimaryCurrent.CustomerCode = customerRequest.CustomerCode;
                    this.modelService.CustomerPrimaryCurrent.FingerPrint = customerRequest.FingerPrint;
                    this.modelService.CustomerPrimaryCurrent.ProductNumber = customerRequest.ProductNumber;
                    this.modelService.CustomerPrimaryCurrent.HeadQuarter = customerRequest.HeadQuarter;
                    this.modelService.CustomerPrimaryCurrent.SecretCode = customerRequest.SecretCode;
                    this.modelService.CustomerPrimaryCurrent.CustomerType = customerRequest.CustomerType;
                    this.modelService.CustomerPrimaryCurrent.EMail = customerRequest.Email;
                }

                foreach (IPAddress ip in new CheckIP().GetIP())
                {
                    customerRequest.IP = ip.ToString() + ";";
                }
                this.utility.DebugWrite(string.Format("getRequestCodeOld -> CustomerCode: {0}", customerRequest.CustomerCode), true);
            #endregion

            #region SERIALIZZAZIONE CLASSE CUSTOMERREQUEST
            MemoryStream memoryStreamC = new MemoryStream();
            BinaryFormatter binaryFormatterC = new BinaryFormatter();
            binaryFormatterC.Serialize(memoryStreamC, customerRequest);
            customerRequest = null;
            return memoryStreamC.ToArray();
            #endregion
        }
        #endregion

        /// <summary>
        /// Builds the fingerprint text "V1|I§V2" from the two fingerprint variants and the info
        /// string, so "a", "b" and "c" give "a|b§c". Any exception leaves the result empty and sets
        /// isAllOk to false; the method never sets isAllOk to true, so the caller's starting value
        /// is kept on success.
        /// </summary>
        private string GetFP(ref bool isAllOk,string codcli)
        {
            utility.DebugWrite("*** Generazione cache...");
            utility.DebugWrite("*** Generazione cache codcli: " + codcli);
            utility.DebugWrite("FPI|GetFP isAllOk:" + isAllOk.ToString(), true);
            
            string FP = string.Empty;
            string FPI1 = string.Empty;
            string FPV1 = string.Empty;
            string FPV2 = string.Empty;
            Melreno.PS.FingerprintManager fingerprintManagerC = new Melreno.PS.FingerprintManager();
            try
            {
                utility.DebugWrite("*** GFP 1...");
                FPV1 = fingerprintManagerC.GetFingerprint("1");
                if (!string.IsNullOrEmpty(fingerprintManagerC.Log)) { utility.DebugWrite("FPI|*** GFP 1 Log: " + fingerprintManagerC.Log); }

                utility.DebugWrite("*** GFP 2...");
                FPV2 = fingerprintManagerC.GetFingerprint("2");
                if (!string.IsNullOrEmpty(fingerprintManagerC.Log)) { utility.DebugWrite("FPI|*** GFP 2 Log: " + fingerprintManagerC.Log); }

                utility.DebugWrite("*** GI...");
                FPI1 = fingerprintManagerC.GetInfos();
                if (!string.IsNullOrEmpty(fingerprintManagerC.Log)) { utility.DebugWrite("FPI|*** GI Log: " + fingerprintManagerC.Log); }
                utility.DebugWrite("*** merge 1 + 2 + I...");
                FP = FPV1 + "|" + FPI1 + "§" + FPV2;
            }
            catch (Exception ex)
            {
                isAllOk = false;
                utility.DebugWrite("Exception:" + ex.Message, true);
            }

            if (isAllOk) { utility.DebugWrite("*** Generazione cache riuscita."); }
            else { utility.DebugWrite("*** Generazione cache FALLITA."); }

            return FP;
        }

        private bool ValFP(string fp, bool isFPStandarMode,string codcli)
        {
            utility.DebugWrite("*** Verifica cache...", true);
            utility.DebugWrite("*** Verifica cache: " + codcli, true);
            
            bool retVal = true;
            string fpTempTot = string.Empty;
            string fpV1 = string.Empty;
            string fpI1 = string.Empty;
            string fpVI2 = string.Empty;
            Melreno.PS.FingerprintManager fingerprintManagerC = new Melreno.PS.FingerprintManager();

            try
            {
                if (string.IsNullOrEmpty(fp))
                {
                    retVal = false;
                    utility.DebugWrite("*** Cache vuota.", true);
                }
                else
                {
                    // Missing parts stay empty: text without '§' has no V2, and text without '|'
                    // has no info part.
                    string[] fpSplit = fp.Split(new char[] { '§' });
                    if (fpSplit.Length > 0)
                    {
                        fpTempTot = fpSplit[0];
                    }
                    if (fpSplit.Length > 1)
                    {
                        fpVI2 = fpSplit[1];
                    }
                    string[] fpSplit2 = fpTempTot.Split(new char[] { '|' });
                    if (fpSplit2.Length > 0)
                    {
                        fpV1 = fpSplit2[0];
                    }
                    if (fpSplit2.Length > 1)
                    {
                        fpI1 = fpSplit2[1];
                    }

                    utility.DebugWrite("FPI|ValFP fp: " + fp);
                    utility.DebugWrite("FPI|ValFP fpV1: " + fpV1);
                    utility.DebugWrite("FPI|ValFP fpI1: " + fpI1);
                    utility.DebugWrite("FPI|ValFP fpV2: " + fpVI2);

                    string validationFingerprintItemC = fingerprintManagerC.ValidateFingerprint(fpVI2, isFPStandarMode, fpI1);
                    if (!string.IsNullOrEmpty(fingerprintManagerC.Log)) { utility.DebugWrite("FPI|*** ValFP 2 Log: " + fingerprintManagerC.Log); }
                    if (string.IsNullOrEmpty(validationFingerprintItemC))
                    {
                        utility.DebugWrite("*** Cache 2 NON valida.");
                        string validationFingerprintItemCTemp = fingerprintManagerC.ValidateFingerprint(fpV1, isFPStandarMode, fpI1);
                        if (!string.IsNullOrEmpty(fingerprintManagerC.Log)) { utility.DebugWrite("FPI|*** ValFP 1 Log: " + fingerprintManagerC.Log); }
                        if (string.IsNullOrEmpty(validationFingerprintItemCTemp))
                        {
                            utility.DebugWrite("*** Cache 1 NON valida.");
                            retVal = false;
                        }
                        else { utility.DebugWrite("*** Cache 1 valida."); }
                    }
                    else { utility.DebugWrite("*** Cache 2 valida."); }
                }
            }
            catch (Exception exc) { utility.DebugWrite("*** Generazione cache FALLITA Exception: " + exc.Message); }
            if (retVal) { utility.DebugWrite("*** Cache valida."); }
            else { utility.DebugWrite("*** Cache NON valida."); }
            return retVal;
        }

		/// <summary>
		/// Counts a received request in the model's statistics.
		/// </summary>
		public void AddRequestReceived()
        {
            modelServiceMethods.RequestReceivedAdd();
		}

        /// <summary>
        /// Counts an accepted request; Analyze calls it only after settings have been applied.
        /// </summary>
        public void AddRequestAccepted()
        {
            modelServiceMethods.RequestAcceptedAdd();
		}

        #region ToSend
        public byte[] ToSend(byte[] responseDecrypted)
        {
            return ToSend(responseDecrypted,null,false);
        }
		public byte[] ToSend(StringBuilder message)
        {
            return ToSend(null, message,false);
        }

        public byte[] ToSend(StringBuilder message, bool NoC)
        {
            return ToSend(null, message, NoC);
        }

        public byte[] ToSend(byte[] responseDecrypted, StringBuilder message)
        {
            return ToSend(responseDecrypted, message, false);
        }

        /// <summary>
        /// Builds a reply of two framed blocks, data first and message second, each with two marker
        /// bytes before and after its content. Normally the data is encrypted (or left empty when
        /// null) and the message is encrypted too. With NoC a null data array gives no data block
        /// at all, a non-null one gives only the empty four-byte frame without its bytes, and the
        /// message is plain ASCII.
        /// </summary>
        public byte[] ToSend(byte[] responseDecrypted, StringBuilder message, bool NoC)
        {
            byte[] toSend_byteClass = null;
            byte[] toSend_msgCrypt = null;
            if (NoC)
            {
                if (responseDecrypted == null) { toSend_byteClass = new byte[0]; }
                else
                {
                    toSend_byteClass = new byte[4];
                    toSend_byteClass[0] = 0xFF;
                    toSend_byteClass[1] = 0xFE;
                    toSend_byteClass[toSend_byteClass.Length - 2] = 0xFF;
                    toSend_byteClass[toSend_byteClass.Length - 1] = 0xFE;
                }
                toSend_msgCrypt = ToSendMessage(message, NoC);
            }
            else
            {
                toSend_byteClass = ToSendClass(responseDecrypted);
                toSend_msgCrypt = ToSendMessage(message, NoC);
            }

            // With null data, "PASS|" encrypting to n bytes gives 4 + (n + 4) bytes in total.
            byte[] toSend = new byte[toSend_byteClass.Length + toSend_msgCrypt.Length];
            Array.Copy(toSend_byteClass, 0, toSend, 0, toSend_byteClass.Length);
            Array.Copy(toSend_msgCrypt, 0, toSend, toSend_byteClass.Length, toSend_msgCrypt.Length);

            toSend_byteClass = null;
            toSend_msgCrypt = null;
            utility.DebugWrite(string.Format("FPI|ToSend:{0}", message?.ToString()), true);
            return toSend;
        }

        private byte[] ToSendMessage(StringBuilder message)
        {
            return ToSendMessage(message, false);
        }

        /// <summary>
        /// Frames a text message with two marker bytes before and after; NoC leaves the ASCII bytes
        /// as they are, otherwise they are encrypted with the brand name. A null message gives just
        /// the four marker bytes, and "STOP" with NoC gives eight bytes.
        /// </summary>
        private byte[] ToSendMessage(StringBuilder message, bool NoC)
        {
            byte[] toSend_byteMessage=null;
            byte[] toSend_msgCrypt=null;

            if (message == null)
            {
                toSend_byteMessage = new byte[0];
                toSend_msgCrypt = new byte[0];
            }
            else
            {
                // ASCIIEncoding replaces characters outside ASCII with '?', so accented letters in
                // a message do not survive.
                toSend_byteMessage = new ASCIIEncoding().GetBytes(message.ToString());
                if (NoC)
                {
                    toSend_msgCrypt = new byte[toSend_byteMessage.Length];
                    Array.Copy(toSend_byteMessage, 0, toSend_msgCrypt, 0, toSend_byteMessage.Length);
                }
                else
                {
                    toSend_msgCrypt = this.serialization.Crypt(toSend_byteMessage, this.brandName);
                }
            }
            // The content starts at offset 2, between the leading and trailing marker pairs.
            byte[] toSend = new byte[toSend_msgCrypt.Length + 4];
            toSend[0] = 0xFF;
            toSend[1] = 0xFE;
            toSend[toSend.Length - 2] = 0xFF;
            toSend[toSend.Length - 1] = 0xFE;
            Array.Copy(toSend_msgCrypt, 0, toSend, 2, toSend_msgCrypt.Length);

            toSend_byteMessage = null;
            toSend_msgCrypt = null;
            utility.DebugWrite(string.Format("FPI|ToSendMessage:{0}", message?.ToString()), true);
            return toSend;
        }

        /// <summary>
        /// Encrypts a data block and frames it like ToSendMessage; null data gives a four-byte
        /// frame with nothing inside.
        /// </summary>
        private byte[] ToSendClass(byte[] responseDecrypted)
        {
            byte[] toSend = null;
            byte[] responseCrypt = null;
            if (responseDecrypted == null)
            {
                responseDecrypted = new byte[0];
                responseCrypt = new byte[0];
            }
            else
            {
                responseCrypt = new Serialization().Crypt(responseDecrypted, this.brandName);
            }

            toSend = new byte[responseCrypt.Length + 4];
            toSend[0] = 0xFF;
            toSend[1] = 0xFE;
            toSend[toSend.Length - 2] = 0xFF;
            toSend[toSend.Length - 1] = 0xFE;
            Array.Copy(responseCrypt, 0, toSend, 2, responseCrypt.Length);
            responseDecrypted = null;
            responseCrypt = null;
            return toSend;
        }
        #endregion

		/// <summary>
		/// Rebuilds the model lists from a gateway response. All six lists are cleared first, so a
		/// response without configurations leaves them empty. Customers are added, each
		/// configuration gets a DomainInfo plus its products, modules, services and counters, and
		/// the first standard-license fingerprint decides the result. Returns false when that check
		/// fails or a standard configuration has no fingerprint.
		/// </summary>
		public bool UpdateShared(Response responseWS, ResponseC responseC)
        {
			bool isAllOk = true;
			Response_Customer response_Customer = null;
            Response_Customer response_CustomerP = null;
			this.modelService.Modules = new List<ModulesInfo>();
            this.modelService.Services = new List<ServicesInfo>();
            this.modelService.Counters = new List<CountersInfo>();
            this.modelService.Customers = new List<CustomersInfo>();
			this.modelService.Products = new List<ProductsInfo>();
			this.modelService.Domain = new List<DomainInfo>();
			int configCode = -1;
			
			if (responseWS.Configurations!=null)
			{
	            foreach (Response_Customer response_Customer_Item in responseWS.Customers)
	            {
	                AddCustomer(response_Customer_Item);
	            }
	            // A standard configuration without a group becomes its own group: customer 500
	            // with group -1 gets group 500 and is then treated as the group boss below.
	            foreach (Response_Config response_Config_Item in responseWS.Configurations.FindAll(delegate(Response_Config sk) { return sk.License == LicenseType.Standard && sk.GroupCode == -1; }))
	            {
	                response_Config_Item.GroupCode = response_Config_Item.CustomerCode;
	            }
	            bool isCheckFPStandTest = false;
	            bool isCheckFPStandTest2 = false;
	            bool isFPStandarMode = false;
	            this.utility.DebugWrite(string.Format("isFPStandarMode: {0}", isFPStandarMode));
	            foreach (Response_Config response_Config_Item in responseWS.Configurations)
	            {
                    if (!isCheckFPStandTest2)
                    {
                        // Once a standard configuration with a fingerprint is seen, no later
                        // configuration is checked. An invalid result is retried by this loop:
                        // ValFP is called up to eight times, with a two-second pause after each
                        // failure, and stops at the first success.
                        for (int iii = 0; iii < 8; iii++)
                        {
                            if (response_Config_Item.License == LicenseType.Standard && !isCheckFPStandTest)
                            {
                                if (!string.IsNullOrEmpty(response_Config_Item.FingerPrint))
                                {
                                    isCheckFPStandTest2 = true;
                                    string codcli = "";
                                    try
                                    {
                                        // The customer code of the first configuration is passed
                                        // to ValFP only for its log lines.
                                        codcli = responseWS.Configurations[0].CustomerCode.ToString();
                                    }
                                    catch (Exception exxx)
                                    {
                                        this.utility.DebugWrite("codcli: " + exxx.Message, true);
                                    }
                                    isAllOk = ValFP(response_Config_Item.FingerPrint, isFPStandarMode, codcli);
                                    isCheckFPStandTest = isAllOk;
				                    if (!isAllOk)
				                    {
					                    this.utility.DebugWrite("Cache non valida (Sleep 2'')", true);
					                    //Cache non valida!!!
					                    System.Threading.Thread.Sleep(2000);
				                    }
                                }
                                else
                                {
                                    isAllOk = false;
                                }
                            }
                        }
                    }
                        // Links this configuration to its module, service and counter detail rows.
                        configCode = response_Config_Item.ConfigCode;
		                DomainInfo domainInfo = new DomainInfo();
		                domainInfo.DomainCode = response_Config_Item.DomainCode;
		                domainInfo.DomainDescription = string.Empty;
		                domainInfo.GroupCode = response_Config_Item.GroupCode;
		                domainInfo.GroupDescription = string.Empty;
		                domainInfo.CustomerCode = response_Config_Item.CustomerCode;
		                domainInfo.CustomerDescription = string.Empty;
		                domainInfo.ProductCode = string.Empty;
		                domainInfo.ProductDescription = string.Empty;
		                domainInfo.PackageCode = response_Config_Item.PackageCode.Trim().ToUpper();
		                domainInfo.PackageDescription = string.Empty;
		                domainInfo.License = response_Config_Item.License;
                        domainInfo.RequestSLNumber = response_Config_Item.RequestSLNumber;
                        domainInfo.RequestSLType = response_Config_Item.RequestSLType;
                        domainInfo.CustomerProductLicenseGUID = response_Config_Item.CustomerProductLicenseGUID;

                        #region DOMAIN, GRP, CUSTOMER, PRODUCT, PACKAGE
                        if (domainInfo.DomainCode > 0)
		                {
                            response_Customer = FindCustomer(responseWS, response_Config_Item.DomainCode);
                            domainInfo.DomainDescription = response_Customer.CompanyName;
		                }

						if (domainInfo.GroupCode > 0)
		                {
                            response_Customer = FindCustomer(responseWS, response_Config_Item.GroupCode);
                            domainInfo.GroupDescription = response_Customer.CompanyName;
		                }
						
						if (domainInfo.CustomerCode != 0)
		                {
                            response_Customer = FindCustomer(responseWS, domainInfo.CustomerCode);
                            domainInfo.CustomerDescription = response_Customer.CompanyName;
                            domainInfo.SecretCode = response_Customer.SecretCode;
		                }

						if (domainInfo.ProductCode != null)
		                {
		                    domainInfo.ProductDescription = string.Empty;
		                }

						if (domainInfo.PackageCode != null)
		                {
                            // The description is looked up with the package code as received, not
                            // the trimmed upper-case copy kept in domainInfo.
                            if (responseWS.Packages.ContainsKey(response_Config_Item.PackageCode))
                            {
								domainInfo.PackageDescription = responseWS.Packages[response_Config_Item.PackageCode];
							}
		                }
                        #endregion

                        // The group boss refreshes the primary customer: from the domain customer
                        // when a domain is set, otherwise from response_Customer, which holds the
                        // last lookup made above.
                        if (domainInfo.GroupCode == domainInfo.CustomerCode && domainInfo.License == LicenseType.Standard)
                        {
                            domainInfo.IsGroupBoss = true;
                            if (domainInfo.DomainCode > 0)
                            {
                                response_CustomerP = FindCustomer(responseWS, response_Config_Item.DomainCode);
                                UpdateCustomerPrimaryCurrent(response_CustomerP, response_Config_Item);
                            }
                            else
                            {
                                UpdateCustomerPrimaryCurrent(response_Customer, response_Config_Item);
                            }
                        }
                        else
                        {
                            domainInfo.IsGroupBoss = false;
                        }

                        // Modules go before services and counters; AddModules applies the storage
                        // values to every module added so far, including those of earlier
                        // configurations.
                        AddProducts(response_Config_Item, domainInfo);
                        AddModules(responseWS, responseC, configCode, domainInfo);
                        AddServices(responseWS, configCode, domainInfo);
                        AddCounters(responseWS, configCode, domainInfo);

                        this.modelService.Domain.Add(domainInfo);
	            }
			}
            else
            {
				this.utility.DebugWrite("Configurazione vuota.", true);
            }
			
			return isAllOk;
        }
		
		/// <summary>
		/// Adds one product entry per configuration, with the package code trimmed and upper-cased
		/// and an empty product code.
		/// </summary>
		private void AddProducts(Response_Config response_Config, DomainInfo domainInfo)
        {
            ProductsInfo productsInfo = new ProductsInfo();

            productsInfo.DomainCode = response_Config.DomainCode;
            productsInfo.GroupCode = response_Config.GroupCode;
            productsInfo.CustomerCode = response_Config.CustomerCode;
			productsInfo.CustomerProductLicenseGUID = domainInfo.CustomerProductLicenseGUID;
			productsInfo.PackageCode = response_Config.PackageCode.Trim().ToUpper();
            productsInfo.ProductCode = string.Empty;
            productsInfo.ProductNumber = response_Config.ProductNumber;
			productsInfo.EndDate = response_Config.EndDate;
            this.modelService.Products.Add(productsInfo);
            productsInfo = null;
        }
	
		/// <summary>
		/// Adds the counters of one configuration. Rows are sorted by Progressive, and the highest
		/// non-negative value N sets the loop range 1..N. Only slots that have a row are added, so
		/// rows 1 and 3 give counters 1 and 3 and no entry for 2; rows with a negative progressive
		/// are never added.
		/// </summary>
		private void AddCounters(Response responseWS, int configCode, DomainInfo domainInfo)
        {
            List<Response_CounterDetail> counters_Details = responseWS.CountersDetails.FindAll(
                delegate(Response_CounterDetail sk) { return sk.ConfigCode == configCode; }
            );
            if (counters_Details.Count > 0)
            {
                counters_Details.Sort(delegate(Response_CounterDetail p1, Response_CounterDetail p2) { return p1.Progressive.CompareTo(p2.Progressive); });
                Response_CounterDetail response_CounterDetailMax = counters_Details.FindLast(
                    delegate(Response_CounterDetail sk) { return sk.Progressive >= 0; }
                );
                if (response_CounterDetailMax == null)
                {
                    response_CounterDetailMax = new Response_CounterDetail();
                    response_CounterDetailMax.Progressive = 0;
                }

                int prog = 0;
                for (int i = 1; i <= response_CounterDetailMax.Progressive; i++)
                {
                    CountersInfo counterInfo = new CountersInfo();
                    prog++;
                    Response_CounterDetail response_CounterDetail = counters_Details.Find(
                        delegate(Response_CounterDetail sk) { return sk.Progressive == prog; }
                    );
					
					bool isForceAdd=false;
					if(response_CounterDetail!=null)
					{
						counterInfo.DomainCode = domainInfo.DomainCode;
						counterInfo.GroupCode = domainInfo.GroupCode;
						counterInfo.CustomerCode = domainInfo.CustomerCode;
						counterInfo.CustomerProductLicenseGUID= domainInfo.CustomerProductLicenseGUID;
						counterInfo.PackageCode = domainInfo.PackageCode.Trim().ToUpper();
						counterInfo.ProductCode = domainInfo.ProductCode;
						counterInfo.License = domainInfo.License;
						counterInfo.CounterCode = response_CounterDetail.CounterCode;
	                    counterInfo.CounterDescription = string.Empty;
	
	                    Response_Flag response_Flag = getFlag(responseWS, domainInfo.PackageCode, FlagType.Counter, prog);
	                    if (response_Flag != null)
	                    {
	                        counterInfo.CounterDescription = response_Flag.Description;
	                    }
						// The counter value is cast to int.
						counterInfo.Value = (int)response_CounterDetail.CounterValue;
						counterInfo.Progressivo = response_CounterDetail.Progressive;
					}
					else
					{
						isForceAdd=true;
						counterInfo.DomainCode = domainInfo.DomainCode;
						counterInfo.GroupCode = domainInfo.GroupCode;
						counterInfo.CustomerCode = domainInfo.CustomerCode;
						counterInfo.CustomerProductLicenseGUID= domainInfo.CustomerProductLicenseGUID;
						counterInfo.PackageCode = domainInfo.PackageCode.Trim().ToUpper();
						counterInfo.ProductCode = domainInfo.ProductCode;
						counterInfo.License = domainInfo.License;
						counterInfo.CounterCode = string.Empty;
	                    counterInfo.CounterDescription = string.Empty;
	
	                    Response_Flag response_Flag = getFlag(responseWS, domainInfo.PackageCode, FlagType.Counter, prog);
	                    if (response_Flag != null)
	                    {
	                        counterInfo.CounterDescription = response_Flag.Description;
	                    }
						counterInfo.Value = 0;
						counterInfo.Progressivo = prog;
					}
						
					bool isNoTyCounter=true;
                    if (domainInfo.License == LicenseType.Trial)
                    {
                        if (isForceAdd) { isNoTyCounter = false; }
                    }

                    if (isNoTyCounter && !isForceAdd)
                    {
                        this.modelService.Counters.Add(counterInfo);
                    }
                }
			}  
        }

        /// <summary>
        /// Adds the services of one configuration over at least 16 slots. A slot without a row
        /// becomes a disabled entry with an empty code, added only within the first 16 slots and
        /// never for Trial licenses. For a Standard license with rows 2 and 20 this gives 17
        /// entries: 15 disabled ones (1 and 3 to 16) plus services 2 and 20.
        /// </summary>
        private void AddServices(Response responseWS, int configCode, DomainInfo domainInfo)
        {
            List<Response_ServiceDetail> services_Details = responseWS.ServicesDetails.FindAll(
                delegate(Response_ServiceDetail sk) { return sk.ConfigCode == configCode; }
            );
            if (services_Details != null)
            {
                services_Details.Sort(delegate(Response_ServiceDetail p1, Response_ServiceDetail p2) { return p1.Progressive.CompareTo(p2.Progressive); });
                Response_ServiceDetail response_ServiceDetailMax = services_Details.FindLast(
                    delegate(Response_ServiceDetail sk) { return sk.Progressive >= 0; }
                );
                if (response_ServiceDetailMax == null || (response_ServiceDetailMax != null && response_ServiceDetailMax.Progressive < 16))
                {
                    response_ServiceDetailMax = new Response_ServiceDetail();
                    response_ServiceDetailMax.Progressive = 16;
                }

                int prog = 0;
                for (int i = 1; i <= response_ServiceDetailMax.Progressive; i++)
                {
                    ServicesInfo serviceInfo = new ServicesInfo();
                    prog++;
                    Response_ServiceDetail response_ServiceDetail = services_Details.Find(
                        delegate(Response_ServiceDetail sk) { return sk.Progressive == prog; }
                    );
					bool isForceAdd=false;
					if(response_ServiceDetail!=null)
					{
						serviceInfo.DomainCode = domainInfo.DomainCode;
						serviceInfo.GroupCode = domainInfo.GroupCode;
						serviceInfo.CustomerCode = domainInfo.CustomerCode;
						serviceInfo.CustomerProductLicenseGUID= domainInfo.CustomerProductLicenseGUID;
						serviceInfo.PackageCode = domainInfo.PackageCode.Trim().ToUpper();
						serviceInfo.ProductCode = domainInfo.ProductCode;
						serviceInfo.License = domainInfo.License;
						serviceInfo.ServiceCode = response_ServiceDetail.ServiceCode;
	                    serviceInfo.ServiceDescription = string.Empty;
	
	                    Response_Flag response_Flag = getFlag(responseWS, domainInfo.PackageCode, FlagType.Service, prog);
	                    if (response_Flag != null)
	                    {
	                        serviceInfo.ServiceDescription = response_Flag.Description;
	                    }
	                    serviceInfo.IsEnabled = response_ServiceDetail.IsEnabled;
                        serviceInfo.Progressivo = response_ServiceDetail.Progressive;
					}
					else
					{
						isForceAdd=true;
						serviceInfo.DomainCode = domainInfo.DomainCode;
						serviceInfo.GroupCode = domainInfo.GroupCode;
						serviceInfo.CustomerCode = domainInfo.CustomerCode;
						serviceInfo.CustomerProductLicenseGUID= domainInfo.CustomerProductLicenseGUID;
						serviceInfo.PackageCode = domainInfo.PackageCode.Trim().ToUpper();
						serviceInfo.ProductCode = domainInfo.ProductCode;
						serviceInfo.License = domainInfo.License;
						serviceInfo.ServiceCode = string.Empty;
	                    serviceInfo.ServiceDescription = string.Empty;
	
	                    Response_Flag response_Flag = getFlag(responseWS, domainInfo.PackageCode, FlagType.Service, prog);
	                    if (response_Flag != null)
	                    {
	                        serviceInfo.ServiceDescription = response_Flag.Description;
	                    }
	                    serviceInfo.IsEnabled = false;
                        serviceInfo.Progressivo = prog;
					}
					bool isNoTyService=true;
                    if (domainInfo.License == LicenseType.Trial)
                    {
                        if (isForceAdd) { isNoTyService = false; }
                    }

                    if (isNoTyService)
                    {
                        if (!isForceAdd || prog <= 16)
                        {
                            this.modelService.Services.Add(serviceInfo);
                        }
                    }
                }
			}  
        }

		/// <summary>
		/// Returns the first flag whose trimmed package code equals packageCode exactly (case
		/// included), with the given type and progressive, or null.
		/// </summary>
		private Response_Flag getFlag(Response responseWS, string packageCode, FlagType flagType, int prog)
        {
			return responseWS.Flags.Find(
                delegate(Response_Flag sk) { return sk.PackageCode.Trim() == packageCode && sk.CodeType == flagType && sk.Progressive == prog; }
            );
		}
	
		/// <summary>
		/// The storage pass adjusts the modules added by the standard pass, so the order matters.
		/// </summary>
		private void AddModules(Response responseWS, ResponseC responseC, int configCode, DomainInfo domainInfo)
        {
			AddModuleStandard(responseWS, configCode, domainInfo);
			AddModuleStorage(responseC, configCode, domainInfo);
		}
		
		/// <summary>
		/// For each module already in the model, the first storage row with the same license GUID
		/// and module code raises DocNumberUsed to that row's UpdateValue when it is larger: 0 with
		/// a stored 12 becomes 12, while a stored 0 leaves it unchanged.
		/// </summary>
		private void AddModuleStorage(ResponseC responseC, int configCode, DomainInfo domainInfo)
        {
			if (responseC==null){return;}
			if (responseC.ModuleDetailsC==null){return;}
			foreach(ModulesInfo modulesInfo in modelService.Modules)
			{
				foreach(Response_ModuleDetailC responseC_ModuleDetail in responseC.ModuleDetailsC)
				{
					if(modulesInfo.CustomerProductLicenseGUID==responseC_ModuleDetail.CustomerProductLicenseGUID
						&&modulesInfo.ModuleCode==responseC_ModuleDetail.ModulCode)
					{
						if(responseC_ModuleDetail.UpdateValue <=modulesInfo.DocNumberUsed){break;}
						modulesInfo.DocNumberUsed = (int)responseC_ModuleDetail.UpdateValue;
						break;
					}
				}
			}	
		}
	
        /// <summary>
        /// Adds the modules of one configuration over at least 38 slots. Found rows start with no
        /// documents or workstations in use; a slot without a row becomes an empty-coded entry with
        /// zero limits valid up to DateTime.MaxValue. Trial licenses skip those empty entries and
        /// slots 37 and 38.
        /// </summary>
        private void AddModuleStandard(Response responseWS, int configCode, DomainInfo domainInfo)
        {
            List<Response_ModuleDetail> modules_Details = responseWS.ModulesDetails.FindAll(
                delegate(Response_ModuleDetail sk) { return sk.ConfigCode == configCode; }
            );
            if (modules_Details != null)
            {
                modules_Details.Sort(delegate(Response_ModuleDetail p1, Response_ModuleDetail p2) { return p1.Progressive.CompareTo(p2.Progressive); });
                Response_ModuleDetail response_ModuleDetailMax = modules_Details.FindLast(
                    delegate(Response_ModuleDetail sk) { return sk.Progressive >= 0; }
                );
                if (response_ModuleDetailMax == null || (response_ModuleDetailMax != null && response_ModuleDetailMax.Progressive < 38))
                {
                    response_ModuleDetailMax = new Response_ModuleDetail();
                    response_ModuleDetailMax.Progressive = 38;
                }

                int prog = 0;
                bool isFoundExtLic = false;
                for (int i = 1; i <= response_ModuleDetailMax.Progressive; i++)
                {
                    ModulesInfo moduleInfo = new ModulesInfo();
                    prog++;
                    Response_ModuleDetail response_ModuleDetail = modules_Details.Find(
                        delegate(Response_ModuleDetail sk) { return sk.Progressive == prog; }
                    );
					bool isForceAdd=false;
					if(response_ModuleDetail!=null)
					{
						moduleInfo.DomainCode = domainInfo.DomainCode;
						moduleInfo.GroupCode = domainInfo.GroupCode;
						moduleInfo.CustomerCode = domainInfo.CustomerCode;
						moduleInfo.CustomerProductLicenseGUID= domainInfo.CustomerProductLicenseGUID;
						moduleInfo.PackageCode = domainInfo.PackageCode.Trim().ToUpper();
						moduleInfo.ProductCode = domainInfo.ProductCode;
						moduleInfo.License = domainInfo.License;
						
						moduleInfo.ModuleCode = response_ModuleDetail.ModuleCode;
	                    moduleInfo.ModuleDescription = string.Empty;
	
	                    Response_Flag response_Flag = getFlag(responseWS, domainInfo.PackageCode, FlagType.Module, prog);
	                    if (response_Flag != null)
	                    {
	                        moduleInfo.ModuleDescription = response_Flag.Description;
	                    }
	
	                    moduleInfo.Level = (int)response_ModuleDetail.LevelNumber;
	                    moduleInfo.WSNumber = (int)response_ModuleDetail.WSNumber;
	                    moduleInfo.DocNumber = (int)response_ModuleDetail.DocNumber;
	                    moduleInfo.DocNumberUsed = 0;
	                    moduleInfo.ValidFrom = response_ModuleDetail.ValidFrom;
	                    moduleInfo.ValidTo = response_ModuleDetail.ValidTo;
	                    moduleInfo.WSNumberBusy = 0;
						moduleInfo.Progressivo = response_ModuleDetail.Progressive;
					}
					else
					{
						isForceAdd=true;
						moduleInfo.DomainCode = domainInfo.DomainCode;
						moduleInfo.GroupCode = domainInfo.GroupCode;
						moduleInfo.CustomerCode = domainInfo.CustomerCode;
						moduleInfo.CustomerProductLicenseGUID= domainInfo.CustomerProductLicenseGUID;
						moduleInfo.PackageCode = domainInfo.PackageCode.Trim().ToUpper();
						moduleInfo.ProductCode = domainInfo.ProductCode;
						moduleInfo.License = domainInfo.License;
						
						moduleInfo.ModuleCode =string.Empty;
	                    moduleInfo.ModuleDescription = string.Empty;
	
	                    Response_Flag response_Flag = getFlag(responseWS,domainInfo.PackageCode, FlagType.Module, prog);
	                    if (response_Flag != null)
	                    {
	                        moduleInfo.ModuleDescription = response_Flag.Description;
	                    }
	
	                    moduleInfo.Level = 0;
	                    moduleInfo.WSNumber = 0;
	                    moduleInfo.DocNumber = 0;
	                    moduleInfo.DocNumberUsed = 0;
	                    moduleInfo.ValidFrom = new DateTime(1899, 12, 30);
	                    moduleInfo.ValidTo = DateTime.MaxValue;
	                    moduleInfo.WSNumberBusy = 0;
						moduleInfo.Progressivo = prog;
					}
											
					bool isNoTyModule=true;
                    if (domainInfo.License == LicenseType.Trial)
                    {
                        if (isForceAdd) { isNoTyModule = false; }
                        if (moduleInfo.Progressivo == 37 || moduleInfo.Progressivo == 38) { isNoTyModule = false; }
                    }

                    if (isNoTyModule)
                    {
                        // & binds tighter than ||, so an empty entry is added only within the
                        // first 38 slots and after some earlier slot has been added. For rows at 3
                        // and 5: slots 1 and 2 are skipped, 3 is added, then 4 and 6 to 38 are
                        // added as empty entries.
                        if (!isForceAdd || prog <= 38 & isFoundExtLic)
                        {
                            this.modelService.Modules.Add(moduleInfo);
                            if (prog <= 38)
                            {
                                isFoundExtLic = true;
                            }
						}
                    }
                }
			}
        }

        /// <summary>
        /// Copies one gateway customer into the model's customer list, field by field.
        /// </summary>
        private void AddCustomer(Response_Customer response_Customer)
        {
            CustomersInfo customerInfo = new CustomersInfo();

            customerInfo.CustomerCode = response_Customer.CustomerCode;
            customerInfo.CompanyName = response_Customer.CompanyName;
            customerInfo.Address = response_Customer.Address;
            customerInfo.NumAddress = response_Customer.NumAddress;
            customerInfo.ZIPCode = response_Customer.ZIPCode;
            customerInfo.City = response_Customer.City;
            customerInfo.Province = response_Customer.Province;
            customerInfo.VAT = response_Customer.Vat;
            customerInfo.PrefixTelephone = response_Customer.PrefixTelephone;
            customerInfo.Telephone = response_Customer.Telephone;
            customerInfo.PrefixFax = response_Customer.PrefixFax;
            customerInfo.Fax = response_Customer.Fax;
            customerInfo.EMail = response_Customer.EMail;
            customerInfo.FiscalCode = response_Customer.FiscalCode;

            customerInfo.SecretCode = response_Customer.SecretCode;
            this.modelService.Customers.Add(customerInfo);
        }

        /// <summary>
        /// Overwrites the primary customer with the gateway customer and the configuration's
        /// product number, head quarter and type, creating the model or the customer first when
        /// missing. Country is cleared and the fingerprint is not touched.
        /// </summary>
        private void UpdateCustomerPrimaryCurrent(Response_Customer response_Customer, Response_Config response_ConfigParam)
        {
            if (this.modelService == null)
            {
                this.modelService = new DPService.Model.Main();
            }
            if (this.modelService != null && this.modelService.CustomerPrimaryCurrent == null)
            {
                this.modelService.CustomerPrimaryCurrent = new DPService.Model.CustomerPrimary();
            }
            this.modelService.CustomerPrimaryCurrent.CustomerCode = response_Customer.CustomerCode;
            this.modelService.CustomerPrimaryCurrent.ProductNumber = response_ConfigParam.ProductNumber;
            this.modelService.CustomerPrimaryCurrent.CompanyName = response_Customer.CompanyName;
            this.modelService.CustomerPrimaryCurrent.Address = response_Customer.Address;
            this.modelService.CustomerPrimaryCurrent.City = response_Customer.City;
            this.modelService.CustomerPrimaryCurrent.CAP = response_Customer.ZIPCode;
            this.modelService.CustomerPrimaryCurrent.Province = response_Customer.Province;
            this.modelService.CustomerPrimaryCurrent.Country = string.Empty;
            this.modelService.CustomerPrimaryCurrent.Telephon = response_Customer.Telephone;
            this.modelService.CustomerPrimaryCurrent.Fax = response_Customer.Fax;
            this.modelService.CustomerPrimaryCurrent.EMail = response_Customer.EMail;
            this.modelService.CustomerPrimaryCurrent.PartitaIVA = response_Customer.Vat;
            this.modelService.CustomerPrimaryCurrent.HeadQuarter = response_ConfigParam.HeadQuarter;
            this.modelService.CustomerPrimaryCurrent.SecretCode = response_Customer.SecretCode;
            this.modelService.CustomerPrimaryCurrent.CustomerType = response_ConfigParam.CustomerRequestType;

            this.modelService.CustomerPrimaryCurrent.NumAddress = response_Customer.NumAddress;
            this.modelService.CustomerPrimaryCurrent.FiscalCode = response_Customer.FiscalCode;
        }
		
		/// <summary>
		/// Customer code 0 gives a new empty customer; any other code returns the matching customer
		/// from the response, or null when it is absent.
		/// </summary>
		private Response_Customer FindCustomer(Response responseWS, int customer)
        {
            Response_Customer ret = new Response_Customer();
            if (customer != 0)
            {
                ret = responseWS.Customers.Find(
                    delegate(Response_Customer sk) { return sk.CustomerCode == customer; }
                );
            }
            return ret;
        }

        /// <summary>
        /// Returns the stored proxy settings with the password decrypted. A missing or unreadable
        /// file is replaced with a default Proxy, which is also what the caller receives.
        /// </summary>
        public Proxy getModelProxy()
        {
            Proxy modelServiceProxy = new Proxy();
            if (File.Exists(this.utility.ProxyFullName.ToString()))
            {
                try
                {
                    modelServiceProxy = this.modelServiceMethods.DeserializeProxyXML(this.utility.ProxyFullName);
                    modelServiceProxy.ProxyPassword = new EncDec().Decrypt(modelServiceProxy.ProxyPassword, "PROXY_KEY_PLACEHOLDER");
                }
                catch
                {
                    this.modelServiceMethods.SerializeProxyXML(modelServiceProxy, this.utility.ProxyFullName);
                }
            }
            else
            {
                this.modelServiceMethods.SerializeProxyXML(modelServiceProxy, this.utility.ProxyFullName);
            }
            return modelServiceProxy;
        }

        /// <summary>
        /// Reads the stored settings like getModelProxy but never writes the file, and returns them
        /// with ProxySet forced to Default; a read failure gives a default Proxy.
        /// </summary>
        public Proxy getModelProxyDefault()
        {
            Proxy modelServiceProxy = new Proxy();
            if (File.Exists(this.utility.ProxyFullName.ToString()))
            {
                try
                {
                    modelServiceProxy = this.modelServiceMethods.DeserializeProxyXML(this.utility.ProxyFullName);
                    modelServiceProxy.ProxyPassword = new EncDec().Decrypt(modelServiceProxy.ProxyPassword, "PROXY_KEY_PLACEHOLDER");
                }
                catch { }
            }
            modelServiceProxy.ProxySet = ProxySetType.Default;
            return modelServiceProxy;
        }

        /// <summary>
        /// Keeps the stored address and credentials and only switches the saved setting to Default.
        /// </summary>
        private void setModelProxyDefault()
        {
            Proxy modelServiceProxy = getModelProxy();
            modelServiceProxy.ProxySet = ProxySetType.Default;
            setModelProxy(modelServiceProxy);
        }

        /// <summary>
        /// Encrypts the password on the object passed in, so that object holds the encrypted text
        /// afterwards. When encrypting or writing fails, a default Proxy is written instead and the
        /// previous settings are lost.
        /// </summary>
        private void setModelProxy(Proxy modelServiceProxy)
        {
            try
            {
                modelServiceProxy.ProxyPassword = new EncDec().Encrypt(modelServiceProxy.ProxyPassword, "PROXY_KEY_PLACEHOLDER");
                this.modelServiceMethods.SerializeProxyXML(modelServiceProxy, this.utility.ProxyFullName);
            }
            catch
            {
                this.modelServiceMethods.SerializeProxyXML(new DPService.Model.Proxy(), this.utility.ProxyFullName);
            }
        }

        /// <summary>
        /// Deletes the detail cache, and with total also the customer and keep-alive caches, then
        /// reloads the model from whatever files remain so memory matches disk.
        /// </summary>
        private void DeleteCache(bool total)
        {
            this.utility.DeleteDBCache();
            if (total)
            {
                this.utility.DeleteDBCustomerCache();
                this.utility.DeleteKACache();
            }
            this.getRequestCodeLocal(true);
        }

        /// <summary>
        /// Releases only the shared Serialization instance; the field is nulled, so a second call
        /// does nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.serialization != null)
            {
                this.serialization.Dispose();
                this.serialization = null;
            }
        }
    }
}
