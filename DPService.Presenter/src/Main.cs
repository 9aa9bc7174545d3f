/*
 * Acts as the service's front object. The constructor builds one shared model, its methods object
 * and a utility, then hands the same instances to two request handlers: one for console-side
 * commands and one for the rest. Socket frames enter through ExamineInput, which strips the
 * frame's outer bytes, decrypts unless told not to, classifies the command and routes it to one
 * handler by command type; PreExamineInput only peeks at the plain text. Start resets counters and
 * loads the keep-alive interval, database folder and timeout into the shared model. Most other
 * members pass straight through to the utility or model methods, or keep small settings in files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Xml.Serialization;
using SOLROTIA.Common;
using SOLROTIA.Plugin;
using DPService.Model;
using System.Net;
using DPService.Gateway;

namespace DPService.Presenter
{
	/// <summary>
	/// Presenter Gestore di Servizi
	/// </summary>
	public class Main : IDisposable
	{
		/// <summary>
		/// Supplies the brand name given to both handlers and passed as the second argument to
		/// Decrypt in ExamineInput, plus the web-service URL for the console handler.
		/// </summary>
		private SOLROTIA.Plugin.Constants constants = null;

		private DPService.Model.Main modelService = null;

		private DPService.Model.Methods modelServiceMethods = null;

		private Request request = null;

		private RequestFromConsole requestFromConsole = null;

		/// <summary>
		/// Public, and the same instance is handed to both request handlers, so its path properties
		/// are shared by all of them.
		/// </summary>
		public SOLROTIA.Common.Utils utility = null;

		private RequestType requestType = null;

		private SOLROTIA.Common.Serialization serialization = null;

		/// <summary>
		/// Read once in the constructor; GetVersion returns this cached value for the key "Version"
		/// instead of querying again.
		/// </summary>
		private Version serviceVersion = null;

		/// <summary>
		/// Only passed to Initialize in the constructor; Start separately sets the model's
		/// MaxConnection to 128, so the two values are independent.
		/// </summary>
		private int MaxConnection = 64;

		public Main()
		{
			//Constants
			constants = new SOLROTIA.Plugin.Constants();

			// Created before the model because the model's log path is taken from it.
			this.utility = new SOLROTIA.Common.Utils("Service");

			//Model
			modelService = new DPService.Model.Main();
			modelService.LogFullName = this.utility.DirLogFullName.ToString();

			// Receives the same model instance that both handlers get, so counters and state
			// changed through it are the ones the handlers and Start see.
			modelServiceMethods = new DPService.Model.Methods(modelService);
			this.modelServiceMethods.Initialize(this.MaxConnection);

			//Request
			request = new Request();
			request.BrandName = constants.BrandName;
			request.ModelServiceMethods = modelServiceMethods;
			request.ModelService = modelService;
			request.Utility = utility;
			// Each handler gets its own empty proxy list; AddProxyClient2 fills this one and
			// AddProxyClient fills the console handler's list.
			request.ProxyClientsAddressList = new List<DPService.Model.ProxyClientAddress>();

			requestFromConsole = new RequestFromConsole();
			requestFromConsole.UrlWS = constants.UrlWS;
			requestFromConsole.BrandName = constants.BrandName;
			requestFromConsole.ModelServiceMethods = modelServiceMethods;
			requestFromConsole.ModelService = modelService;
			requestFromConsole.Utility = utility;
			requestFromConsole.ProxyClientsAddressList = new List<DPService.Model.ProxyClientAddress>();

			requestType = new RequestType();

			serialization = new SOLROTIA.Common.Serialization();
			// Runs last, after requestFromConsole has its URL, brand, model and utility assigned.
			serviceVersion = requestFromConsole.getVersion("Version");
		}

		#region Method existing utility
		public Version GetVersion()
		{
			return this.GetVersion("Version");
		}
		#endregion
		/// <summary>
		/// The key match is case-insensitive: "version" or "VERSION" return the cached value, while
		/// any other key triggers a fresh lookup on the console handler on every call.
		/// </summary>
		public Version GetVersion(string key)
		{
			if (String.Compare(key, "Version", true) == 0)
			{
				return this.serviceVersion;
			}

			return this.requestFromConsole.getVersion(key);
		}

		#region Method utility string
		public byte[] GetBytes(string stringMessage)
		{
			return this.utility.GetBytes(stringMessage);
		}

		public string GetString(byte[] byteMessage)
		{
			return this.utility.GetString(byteMessage);
		}

		public string GetString(byte[] byteMessage, int index, int count)
		{
			return this.utility.GetString(byteMessage, index, count);
		}
		#endregion

		#region Method ProxyClient
		/// <summary>
		/// Deduplicates by NameOrAddress only, ignoring Port: adding host:80 and then host:81 keeps
		/// just the first entry. Works on the console handler's list, which is the one
		/// GetProxyClient counts.
		/// </summary>
		public void AddProxyClient(ProxyClientAddress proxyClientAddressReceived)
		{
			bool _exist = false;
			this.utility.DebugWrite(string.Format("AddProxyClient ProxyClientsAddressList count: {0}", this.requestFromConsole.ProxyClientsAddressList.Count), true, true);

			foreach (var proxyClientAddressCheck in this.requestFromConsole.ProxyClientsAddressList)
			{
				if (proxyClientAddressCheck.NameOrAddress == proxyClientAddressReceived.NameOrAddress)
				{
					this.utility.DebugWrite(string.Format("AddProxyClient ProxyClientsAddressList - proxyClientAddressCheck.NameOrAddress: {0} esistente", proxyClientAddressCheck.NameOrAddress), true, true);
					_exist = true;
					break;
				}
			}

			if (_exist == false)
			{
				this.utility.DebugWrite(string.Format("Aggiunto proxy client: {0}:{1}", proxyClientAddressReceived.NameOrAddress, proxyClientAddressReceived.Port), true, true);

				this.requestFromConsole.ProxyClientsAddressList.Add(proxyClientAddressReceived);
			}
		}

		/// <summary>
		/// Same check-then-add as AddProxyClient, but on the general handler's list, which
		/// GetProxyClient does not count.
		/// </summary>
		public void AddProxyClient2(ProxyClientAddress proxyClientAddressReceived)
		{
			bool _exist = false;
			this.utility.DebugWrite(string.Format("AddProxyClient ProxyClientsAddressList count: {0}", this.request.ProxyClientsAddressList.Count), true, true);

			foreach (var proxyClientAddressCheck in this.request.ProxyClientsAddressList)
			{
				if (proxyClientAddressCheck.NameOrAddress == proxyClientAddressReceived.NameOrAddress)
				{
					this.utility.DebugWrite(string.Format("AddProxyClient ProxyClientsAddressList - proxyClientAddressCheck.NameOrAddress: {0} esistente", proxyClientAddressCheck.NameOrAddress), true, true);
					_exist = true;
					break;
				}
			}

			if (_exist == false)
			{
				this.utility.DebugWrite(string.Format("Aggiunto proxy client: {0}:{1}", proxyClientAddressReceived.NameOrAddress, proxyClientAddressReceived.Port), true, true);

				this.request.ProxyClientsAddressList.Add(proxyClientAddressReceived);
			}
		}

		public int GetProxyClient()
		{
			this.utility.DebugWrite(string.Format("GetProxyClient ProxyClientsAddressList count: {0}", this.requestFromConsole.ProxyClientsAddressList.Count), true, true);

			return this.requestFromConsole.ProxyClientsAddressList.Count;
		}
		#endregion

		/// <summary>
		/// Reflects the console handler's flag; nothing in this class sets it.
		/// </summary>
		public bool IsServiceStopped { get { return requestFromConsole.IsServiceStopped; } }

		#region Method Install Update
		public bool CheckIsDomainOpen(string checkDomain)
		{
			return requestFromConsole.ExecCheckIsDomainOpen(checkDomain);
		}

		/// <summary>
		/// Peeks at an unencrypted frame and returns true only for GETALLCUSTOMERS or a SOLROTIA_UPDSW;
		/// / SOLROTIA_UPDSWSTREAM; prefix, without dispatching anything.
		/// </summary>
		public bool PreExamineInput(SocketPacketUP socketData)
		{
			bool _isPhStartedPrimary = false;

			// Frames shorter than 4 bytes cannot hold the two leading and two trailing bytes that
			// are stripped, so they yield false.
			if (socketData.DataBufferTotal == null || socketData.DataBufferTotal.Length < 4)
				return _isPhStartedPrimary;

			#region Message lenght
			// Keeps the bytes between the first two and the last two: a 10-byte frame yields 6
			// bytes taken from indices 2 to 7. No decryption is applied, so only plain frames can
			// match.
			Byte[] _dataBuffer = new Byte[socketData.DataBufferTotal.Length - 4];
			Array.Copy(socketData.DataBufferTotal, 2, _dataBuffer, 0, _dataBuffer.Length);
			#endregion
			string CommandMessage = this.BytesToString(_dataBuffer, 0, _dataBuffer.Length);

			// GETALLCUSTOMERS must match exactly; the two update commands only need their prefix,
			// so anything after the semicolon is accepted.
			if (CommandMessage == "GETALLCUSTOMERS")
				_isPhStartedPrimary = true;

			if (CommandMessage.StartsWith("SOLROTIA_UPDSW;"))
				_isPhStartedPrimary = true;

			if (CommandMessage.StartsWith("SOLROTIA_UPDSWSTREAM;"))
				_isPhStartedPrimary = true;

			_dataBuffer = null;

			return _isPhStartedPrimary;
		}

		#region Metodi di utilità stringhe
		/// <summary>
		/// Uses a fresh UTF-8 decoder per call. The char array is sized to the byte count, so when
		/// characters take several bytes the unused tail stays as '\0' characters in the returned
		/// string.
		/// </summary>
		private string BytesToString(byte[] commandByte, int start, int lenght)
		{
			Char[] _arCommand = new Char[lenght];
			System.Text.Encoding.UTF8.GetDecoder().GetChars(commandByte, start, lenght, _arCommand, 0);
			return (new System.Text.StringBuilder(new String(_arCommand))).ToString();
		}
		#endregion

		/// <summary>
		/// PHStarted is only logged. The handler's return value overwrites the caller's
		/// isServicePaused.
		/// </summary>
		public void ExecSynch(ref bool isServicePaused, string PHStarted, bool forceFalse)
		{
			this.utility.DebugWrite(PHStarted, true, true);

			isServicePaused = requestFromConsole.ExecSynch(RequestTypePlus.RequestCheckDT, null, null, true, forceFalse);
		}

		/// <summary>
		/// The result of the handler call is not passed back to the caller.
		/// </summary>
		public void ExecSynchUofP(string PHStarted, bool forceFalse)
		{
			this.utility.DebugWrite(PHStarted, true, true);

			requestFromConsole.ExecSynchUofP(RequestTypePlus.ActivateSoftwareWithAntiCloned, true, forceFalse);
		}

		/// <summary>
		/// Acts only when the local hour is 2 or 3 (greater than 1 and less than 4). The first
		/// product whose EndDate minus one month has passed triggers a forced getRequestCodeLocal
		/// and ends the loop; an EndDate of 30 June gives a threshold of 30 May, so it fires from
		/// then on. Returns false outside that window or when no product qualifies.
		/// </summary>
		public bool NightTime()
		{
            bool _isNight = false;

            this.DebugWrite("NightTime Hour: " + DateTime.Now.Hour.ToString());

            if ((DateTime.Now.Hour > 1) && (DateTime.Now.Hour < 4))
            {
                foreach (ProductsInfo _product in requestFromConsole.ModelService.Products)
                {
                    this.DebugWrite("NightTime EndDate ProductCode: " + _product.ProductCode);
                    this.DebugWrite("NightTime EndDate.AddMonths(-1): " + _product.EndDate.AddMonths(-1));

                    if (DateTime.Now > _product.EndDate.AddMonths(-1))
                    {
                        this.DebugWrite("NightTime getRequestCodeLocal(true)...: " + _product.ProductCode);
                        _isNight = requestFromConsole.getRequestCodeLocal(true);
                        this.DebugWrite("NightTime getRequestCodeLocal(true): " + _isNight.ToString());

                        break;
                    }
                }
            }

            return _isNight;
		}

		/// <summary>
		/// Here isServicePaused is passed by ref into the handler, which may change it, unlike
		/// ExecSynch, where the return value is assigned.
		/// </summary>
		public void ExecSynchSetC(ref bool isServicePaused, string PHStarted)
		{
			this.utility.DebugWrite(PHStarted, true, true);

			requestFromConsole.ExecSynchSetC(RequestTypePlus.RequestCheckUserPSW, null, null, ref isServicePaused, true);
		}

		public void ExecSynchSetS(ref bool isServicePaused, string PHStarted)
		{
			this.utility.DebugWrite(PHStarted, true, true);

			requestFromConsole.ExecSynchSetS(RequestTypePlus.RequestActivation, null, null, ref isServicePaused, true);
		}

		public DPService.Model.Proxy GetModelProxy()
		{
			return this.requestFromConsole.getModelProxy();
		}

		/// <summary>
		/// Fetches the time from the given server through the console handler, then applies it
		/// through the model methods.
		/// </summary>
		public void SetInternalDateNTP(string timeServer)
		{
			this.modelServiceMethods.SetInternalDateNTP(this.requestFromConsole.getDateTime(timeServer));
		}
		#endregion

		#region Metodo principale per l'analisi dei comandi pervenuti
		public void ExamineInput(SocketPacketUP socketData, bool isServiceStopped, bool isServicePaused, bool NoC)
		{
			// Placeholder; both branches below replace it.
			RequestTypePlus _resultCommand = RequestTypePlus.UnAuthorized;

			// Same 4-byte minimum as PreExamineInput; short frames are logged and dropped without
			// any reply from this method.
			if (socketData.DataBufferTotal == null || socketData.DataBufferTotal.Length < 4)
			{
				this.DebugWrite("ExamineInput : Lunghezza messaggio non valida", true, true);
				return;
			}

			StringBuilder _dataStringMessage = new StringBuilder();
			StringBuilder _forceResponse = new StringBuilder();
			#region Message lenght
			Byte[] _dataByteMessage = null;
			Byte[] _dataBuffer = new Byte[socketData.DataBufferTotal.Length - 4];
			Array.Copy(socketData.DataBufferTotal, 2, _dataBuffer, 0, _dataBuffer.Length);
			#endregion

			SocketRequest _socketRequest = new SocketRequest();
			_socketRequest.DataRichiesta = DateTime.Now;
			_socketRequest.RemoteHost = socketData.CurrentSocket.RemoteEndPoint.ToString();
			// SocketID is ClientNumber minus one, so client 1 maps to ID 0.
			_socketRequest.SocketID = socketData.ClientNumber - 1;

			// When NoC is true, the payload is copied as is, leaving _dataBuffer untouched;
			// otherwise it is decrypted with the brand name. Either way, the handlers later
			// receive _dataBuffer, not the decrypted bytes.
			if (NoC == true)
			{
				#region No cryt
				_dataByteMessage = new Byte[_dataBuffer.Length];
				Array.Copy(_dataBuffer, 0, _dataByteMessage, 0, _dataBuffer.Length);
				#endregion
			}
			else
			{
				#region Decrypt 
				_dataByteMessage = this.serialization.Decrypt(_dataBuffer, this.constants.BrandName);
				#endregion
			}

			// A null result from Decrypt is not treated as an error: the frame is classified as
			// ActivateSoftware_WithAntiClone and still dispatched.
			if (_dataByteMessage != null)
			{
				// How classifies the command and fills the text message and a forced response
				// through ref; both are then passed on to the chosen handler.
				_resultCommand = this.requestType.How(_dataByteMessage, _socketRequest, ref _dataStringMessage, ref _forceResponse);
			}
			else
			{
				this.DebugWrite("ExamineInput : Comando non riconosciuto", true, true);
				_resultCommand = RequestTypePlus.ActivateSoftware_WithAntiClone;
			}

			_socketRequest.Command = _resultCommand.ToString();

			#region Inizio connessione LOG
			// These three blocks only log; they do not affect routing.
			if ((_resultCommand == RequestTypePlus.RequestCheckDT) ||
			   (_resultCommand == RequestTypePlus.RequestSync) ||
			   (_resultCommand == RequestTypePlus.RequestCheck) ||
			   (_resultCommand == RequestTypePlus.RequestCheckUserPSW_Analyze) ||
			   (_resultCommand == RequestTypePlus.RequestActivationAOF) ||
			   (_resultCommand == RequestTypePlus.RequestAOF) ||
			   (_resultCommand == RequestTypePlus.RequestCheckAOF) ||
			   (_resultCommand == RequestTypePlus.RequestAOF_ActivationAOF) ||
			   (_resultCommand == RequestTypePlus.ActivateSoftwareAOF_WithAntiClone) ||
			   (_resultCommand == RequestTypePlus.ActivateSoftwareAOFWithAntiCloned))
			{
				this.DebugWrite(string.Format("Attivazione/Sincronizzazione ({0} / {1})", _resultCommand.ToString(), _dataStringMessage), true, true);
			}

			if ((_resultCommand == RequestTypePlus.Update) ||
			  (_resultCommand == RequestTypePlus.UpdateStream))
			{
				this.DebugWrite(string.Format("Installazione Aggiornamento ({0} / {1})", _resultCommand.ToString(), _dataStringMessage), true, true);
			}

			if ((_resultCommand == RequestTypePlus.SoftwareUpdate) ||
			   (_resultCommand == RequestTypePlus.SoftwareUpdateStream))
			{
				this.DebugWrite(string.Format("Installazione Auto-aggiornamento ({0} / {1})", _resultCommand.ToString(), _dataStringMessage), true, true);
			}
			#endregion

			// Listed commands go to the console handler; every other value, including UnAuthorized
			// and ActivateSoftware_WithAntiClone, goes to the general handler.
			switch (_resultCommand)
			{
				case RequestTypePlus.SoftwareUpdate:
				case RequestTypePlus.SoftwareUpdateStream:
				case RequestTypePlus.GetAllCustomers:
				case RequestTypePlus.RequestActivation:
				case RequestTypePlus.RequestActivationPOOLED:
				case RequestTypePlus.RequestCheckPOOLED:
				case RequestTypePlus.RequestSyncPOOLED:
				case RequestTypePlus.RequestCheckDT_POOLED:
				case RequestTypePlus.RequestCheckUserPSW_POOLED:
				case RequestTypePlus.RequestGetVersionAOF:
				case RequestTypePlus.UpdateLauncher:
				case RequestTypePlus.UpdateLauncherStream:
				case RequestTypePlus.Update:
				case RequestTypePlus.UpdateStream:
				case RequestTypePlus.RequestCheckDT:
				case RequestTypePlus.RequestSync:
				case RequestTypePlus.RequestCheck:
				case RequestTypePlus.RequestCheckUserPSW_Analyze:
                case RequestTypePlus.RequestActivationAOF:
                case RequestTypePlus.RequestPOOLED_ActivationAOF:
                case RequestTypePlus.RequestAOF:
                case RequestTypePlus.RequestCheckAOF:
                case RequestTypePlus.RequestAOF_ActivationAOF:
                case RequestTypePlus.RequestAOF_ActivationAOF_POOLED:
				case RequestTypePlus.ActivateSoftwareAOF_WithAntiClone:
                case RequestTypePlus.ActivateSoftwareAOFWithAntiCloned:
				case RequestTypePlus.RequestAOF_CheckAOF:
                case RequestTypePlus.RequestAOF_CheckAOF_POOLED:
                case RequestTypePlus.RequestAOF_JoinAOF:
                case RequestTypePlus.RequestAOF_JoinAOF_POOLED:
                case RequestTypePlus.RequestGetVersion:	
				case RequestTypePlus.RequestPH:
				case RequestTypePlus.RequestCheckIsOpen:
				case RequestTypePlus.RequestCheckIsOpenSendMail:
					this.requestFromConsole.Analyze(_resultCommand, socketData, _socketRequest, _dataBuffer, _dataStringMessage, _forceResponse, isServiceStopped, isServicePaused);
					break;
				default:
					this.request.Analyze(_resultCommand, socketData, _socketRequest, _dataBuffer, _dataStringMessage, _forceResponse, isServiceStopped, isServicePaused);
					break;
			}

			_dataBuffer = null;
			_dataByteMessage = null;
			_dataStringMessage = null;
			_forceResponse = null;
		}
		#endregion

		#region Method version PH
		public void SaveVersionPH(string version)
		{
			this.utility.SaveVersionPH(version);
		}

		public string GetVersionPH()
		{
			return this.utility.GetVersionPH();
		}

		public bool IsVersionPHUpdated(string versionCurrent)
		{
			return this.utility.IsVersionPHUpdated(versionCurrent);
		}
		#endregion

		#region Method Debug
		public void DebugWrite(string bufferLog)
		{
			this.utility.DebugWrite(bufferLog, true, true);
		}

		public void SetSDeleteAllSended(bool isPH)
		{
			this.utility.SetSDeleteAllSended(isPH);
		}

		public bool SetSGetExistSended(bool isPH)
		{
			return this.utility.SetSGetExistSended(isPH);
		}

		public bool SetSGetExistToSend(bool isPH)
		{
			return this.utility.SetSGetExistToSend(isPH);
		}

		public void DebugWrite(string bufferLog, bool forceWrite, bool forceNewLine)
		{
			this.utility.DebugWrite(bufferLog, forceWrite, forceNewLine);
		}

		/// <summary>
		/// Delete file log
		/// </summary>
		public void DeleteLog()
		{
			this.utility.DeleteLog();
		}
		#endregion

		#region Method Service Status
		/// <summary>
		/// ModelService.ServiceStatusFP: stato dell'invio delle richieste di PH
		/// </summary>
		public void SetServiceStatusFP(string value)
		{
			modelService.ServiceStatusFP = value;
		}

		public void AddRequestReceived()
		{
			this.modelServiceMethods.RequestReceivedAdd();
		}

		public void AddRequestAccepted()
		{
			this.modelServiceMethods.RequestAcceptedAdd();
		}
		#endregion

		/// <summary>
		/// Resets all four request counters to zero and records the start time and local endpoint
		/// in the shared model.
		/// </summary>
		public void Start(IPEndPoint endPointLocal, string NameDBParam, string NameDBCustomerParam)
		{
			modelService.ServiceStartTime = DateTime.Now;
			modelService.RequestReceived = 0;
			modelService.RequestAccepted = 0;
			modelService.RequestRefused = 0;
			modelService.RequestQueued = 0;
			modelService.Host = endPointLocal.ToString();
			// Stores the machine's host name with the listening port, while Host above keeps the
			// endpoint text as given.
			modelService.DPServiceIP = new IPDPS() { HostNameOrAddress = Dns.GetHostName(), HostPort = endPointLocal.Port };
			modelService.MaxConnection = 128;

			#region NAT Keep Alive
			// The keep-alive file holds hours;minutes;seconds, so "0;10;0" gives 10 minutes. With
			// exactly three parts the value is used; with any other count, MaxTime is left
			// unchanged. A parse error or a missing file sets 5 minutes and rewrites the file as
			// "0;5;0".
			if (File.Exists(utility.KeepAliveFullName.ToString()))
			{
				try
				{
					string[] _time = File.ReadAllText(utility.KeepAliveFullName.ToString()).Split(new Char[] { ';' });
					if (_time.Length == 3)
					{
						modelService.MaxTime = new TimeSpan(Convert.ToInt32(_time[0]), Convert.ToInt32(_time[1]), Convert.ToInt32(_time[2]));
					}
				}
				catch
				{
					modelService.MaxTime = new TimeSpan(0, 5, 0);

					File.WriteAllText(utility.KeepAliveFullName.ToString(), string.Format("{0};{1};{2}", 0, 5, 0));
				}				
			}
			else
			{
				modelService.MaxTime = new TimeSpan(0, 5, 0);

				File.WriteAllText(utility.KeepAliveFullName.ToString(), string.Format("{0};{1};{2}", 0, 5, 0));
			}
			#endregion

			// LocalDB is the folder containing the database file, not the file path itself.
			modelService.LocalDB = (new FileInfo(utility.DBFullName.ToString())).DirectoryName;
			// Cleared on each Start, so any status set earlier through SetServiceStatusFP is lost.
			modelService.ServiceStatusFP = string.Empty;
			modelService.NameDB = NameDBParam;
			modelService.NameDBCustomer = NameDBCustomerParam;
			// Taken from the timeout currently stored by the model methods.
			modelService.ServicesTimeout = this.GetServicesTimeout();
		}

		public void DeleteDBCache()
		{
			this.utility.DeleteDBCache();
		}

		#region Method Request
		public bool getRequestCodeLocal(bool forceRefresh)
		{
			return this.requestFromConsole.getRequestCodeLocal(forceRefresh);
		}
		#endregion

		#region Method Get DB
		public System.Text.StringBuilder getDBFullName()
		{
			return this.utility.DBFullName;
		}

		public System.Text.StringBuilder getDBStorageFullName()
		{
			return this.utility.DBStorageFullName;
		}

		public DateTime getDBDateTime()
		{
			return this.utility.getDBDateTime();
		}

		public DateTime getDBStorageDateTime()
		{
			return this.utility.getDBStorageDateTime();
		}

		public System.Text.StringBuilder getDBCustomerFullName()
		{
			return this.utility.DbCustomerFullName;
		}

		public StringBuilder GetCacheFullName()
		{
			return this.utility.DirCacheFullName;
		}
		#endregion

		#region Method Port
		/// <summary>
		/// Returns 0 when the file is absent or its content is not an integer; read errors are
		/// swallowed.
		/// </summary>
		public int GetTCPPort()
		{
			int _port = 0;

			try
			{
				if (File.Exists(utility.TCPPortFullName.ToString()))
				{
					_port = Convert.ToInt32(File.ReadAllText(utility.TCPPortFullName.ToString()));
				}
			}
			catch
			{ }

			return _port;
		}

		/// <summary>
		/// Write failures are ignored, so the caller gets no sign when the port was not stored.
		/// </summary>
		public void SetTCPPort(int port)
		{
			try
			{
				File.WriteAllText(utility.TCPPortFullName.ToString(), port.ToString());
			}
			catch
			{ }
		}

		/// <summary>
		/// Same rules as GetTCPPort, using the UDP port file.
		/// </summary>
		public int GetUDPPort()
		{
			int _port = 0;

			try
			{
				if (File.Exists(utility.UDPPortFullName.ToString()))
				{
					_port = Convert.ToInt32(File.ReadAllText(utility.UDPPortFullName.ToString()));
				}
			}
			catch
			{ }

			return _port;
		}

		/// <summary>
		/// As with SetTCPPort, write failures are ignored.
		/// </summary>
		public void SetUDPPort(int port)
		{
			try
			{
				File.WriteAllText(utility.UDPPortFullName.ToString(), port.ToString());
			}
			catch
			{ }
		}
		#endregion

		#region Method Update file
		/// <summary>
		/// Only the marker file's presence matters; its content is never read.
		/// </summary>
		public bool ExistNoAutoUpdate()
		{
			bool _exist = false;
			if (File.Exists(utility.NoAutoUpdateFullName.ToString()))
			{
				_exist = true;
			}

			return _exist;
		}
		#endregion

		#region Method Dir
		public StringBuilder GetSOLROTIAFullName()
		{
			return this.utility.DirFullName;
		}

		public StringBuilder GetLogFullName()
		{
			return this.utility.DirLogFullName;
		}

		/// <summary>
		/// Returns the same path as GetCacheFullName; no directory is created in this method.
		/// </summary>
		public StringBuilder CreateDirCache()
		{
			return this.utility.DirCacheFullName;
		}

		public StringBuilder CreateDirLog()
		{
			return this.utility.DirLogFullName;
		}
		#endregion

		#region Method Services Timeout
		public int GetServicesTimeout()
		{
			return this.modelServiceMethods.GetServicesTimeout();
		}

		public void SetServicesTimeout(int value)
		{
			this.modelServiceMethods.SetServicesTimeout(value);
		}
		#endregion

		#region Method Host Browser
		public void SetHostBrowser(string message)
		{
			modelService.HostBrowser = message;
		}

		public string GetHostBrowser()
		{
			return modelService.HostBrowser;
		}
		#endregion

		#region Host
		public string GetHost()
		{
			return this.modelService.Host;
		}
		#endregion

		#region Method DB
		/// <summary>
		/// Collects distinct PackageCodes in first-seen order and joins them with ';' without a
		/// trailing separator: products A, B, A give "A;B". No products yields an empty builder.
		/// </summary>
		public StringBuilder GetProducts()
		{
			List<string> _products = new List<string>();
			StringBuilder _productsStringBuilder = new StringBuilder(string.Empty);

			if ((this.modelService != null) && (this.modelService.Products != null))
			{
				foreach (ProductsInfo _product in this.modelService.Products)
				{
					if (!_products.Contains(_product.PackageCode))
					{
						_products.Add(_product.PackageCode);
					}
				}

				foreach (string _product in _products)
				{
					_productsStringBuilder.AppendFormat("{0};", _product);
				}

				if (_productsStringBuilder != null && _productsStringBuilder.ToString().EndsWith(";"))
				{
					_productsStringBuilder.Remove(_productsStringBuilder.Length - 1, 1);
				}
			}

			_products.Clear();
			_products = null;

			return _productsStringBuilder;
		}

		/// <summary>
		/// Zero customers give an empty builder, exactly one gives its CustomerCode, and more than
		/// one gives the literal "HOSTING".
		/// </summary>
		public StringBuilder GetCustomers()
		{
			StringBuilder _customerStringBuilder = new StringBuilder(string.Empty);

			if ((this.modelService != null) && (this.modelService.Customers != null))
			{
				if (this.modelService.Customers.Count == 1)
				{
					_customerStringBuilder.AppendFormat("{0}", this.modelService.Customers[0].CustomerCode);
				}

				if (this.modelService.Customers.Count > 1)
				{
					_customerStringBuilder.Append("HOSTING");
				}
			}

			return _customerStringBuilder;
		}
		#endregion

		#region Method Thread
		public void RemoveRequests(int i)
		{
			this.modelServiceMethods.Remove(i);
		}

		public int UpdateSocket(int socketNumber, string remoteEndPoint)
		{
			return this.modelServiceMethods.UpdateSocket(socketNumber, remoteEndPoint);
		}
		#endregion

		/// <summary>
		/// Passes null as the second argument to the model methods' SoftwareUpdate and returns its
		/// integer result unchanged.
		/// </summary>
		public int SoftwareUpdate(System.Text.StringBuilder dirJaldavanUncompFullName)
		{
			return this.modelServiceMethods.SoftwareUpdate(dirJaldavanUncompFullName, null);
		}

		/// <summary>
		/// Helpers that have Dispose are disposed; the model and constants are only dropped. Other
		/// members must not be called afterwards, since the fields they use are null.
		/// </summary>
		public void Dispose()
		{
			if (this.modelService != null)
			{
				this.modelService = null;
			}

			if (this.modelServiceMethods != null)
			{
				this.modelServiceMethods.Dispose();
				this.modelServiceMethods = null;
			}

			if (this.request != null)
			{
				this.request.Dispose();
				this.request = null;
			}

			if (this.requestFromConsole != null)
			{
				this.requestFromConsole.Dispose();
				this.requestFromConsole = null;
			}

			if (this.utility != null)
			{
				this.utility.Dispose();
				this.utility = null;
			}

			if (this.constants != null)
			{
				this.constants = null;
			}

			if (this.requestType != null)
			{
				this.requestType.Dispose();
				this.requestType = null;
			}

			if (this.serialization != null)
			{
				this.serialization.Dispose();
				this.serialization = null;
			}
		}

        /// <summary>
        /// Creates the marker file only if it is absent, so repeated calls leave it unchanged;
        /// IsCheckUpdateTerminate reports completion by its absence.
        /// </summary>
        public void StartCheckAndDwn()
        {
            #region File temporaneo per disabilitare gestione sincronzzazione durante CheckAndDwn
            this.DebugWrite("Create file:" + utility.UpdateOnlineDwnFullName.ToString());

            if (!File.Exists(utility.UpdateOnlineDwnFullName.ToString()))
            {
                File.WriteAllText(utility.UpdateOnlineDwnFullName.ToString(), "CheckAndDwn");
            }
            #endregion
        }

        /// <summary>
        /// True as soon as the marker no longer exists, including when StartCheckAndDwn was never
        /// called.
        /// </summary>
        public bool IsCheckUpdateTerminate()
        {
            return !File.Exists(utility.UpdateOnlineDwnFullName.ToString());
        }
	}
}
