/*
 * Keeps the in-memory state of a licence and connection service and answers queries on it. Every
 * method reads or changes the lists held by the shared Main object passed to the constructor:
 * connection requests, module-check requests, socket slots, modules, services, counters, domains,
 * customers and products. Initialize must run first to create those lists and the socket slots.
 * Seats are then claimed through AddModule, which raises WSNumberBusy, and released through
 * RemoveModuleQueueConn, RemoveAllModuleForConn and RemoveModuleCheck, which lower it again. Query
 * methods return pipe-separated or fixed-width strings built from the lists. Further helpers copy
 * state by reflection to and from the shared model types for serialization, keep an internal clock
 * that only moves forward, and manage timeout and auto-update settings on disk and in the
 * registry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using SOLROTIA.Model;
using System.Net.Sockets;
using System.IO;
using SOLROTIA.Common;
using SOLROTIA.Plugin;

namespace DPService.Model {
	/// <summary>
	/// Holds no state of its own apart from the internal clock and the error message; everything
	/// else is read from and written to the Main instance. Dispose only drops references and closes
	/// nothing.
	/// </summary>
	public class Methods : IDisposable {
		private Main modelService;
		private Utils utils;
		Constants constants;
		/// <summary>
		/// SoftwareUpdate clears this at its start and sets it when an exception is caught, so
		/// after a call it holds that call's last exception message, or is empty.
		/// </summary>
		public string errorMessage;
		public string ErrorMessage {
			get {
				return this.errorMessage;
			}
			set {
				this.errorMessage = value;
			}
		}

		/// <summary>
		/// Starts at construction time and is only ever raised by SetInternalDate. checkM tests
		/// module validity windows against this value, not against the live clock.
		/// </summary>
		private System.DateTime internalDate = System.DateTime.Now;
		/// <summary>
		/// Stays at MinValue until SetInternalDateNTP is called, so before that it can never win
		/// the comparison in SetInternalDate.
		/// </summary>
		private System.DateTime internalDateNTP = System.DateTime.MinValue;

		/// <summary>
		/// The lists on the shared Main are created by Initialize, not here, so Initialize must be
		/// called before the lookup methods touch them.
		/// </summary>
		public Methods(Main modelServiceParam) {
			this.utils = new Utils("Service");
			this.constants = new Constants();
			this.modelService = modelServiceParam;
		}

		#region Avvio

		#region FindAllConnLost()
		/// <summary>
		/// Matches queued module checks on licence GUID, package code and module progressive only;
		/// List.FindAll returns a new list, empty when nothing matches.
		/// </summary>
		public List<SocketRequest> FindQueueForModule(string domainCode, string groupCode, Guid customerCode, string productCode, int progModule) {
			return modelService.RequestsQueueModule.FindAll((sk => sk.CustomerProductLicenseGUID == customerCode &&
																sk.PackageCode == productCode &&
																sk.ProgressivoModulo == progModule));
		}

		/// <summary>
		/// A connection counts as lost when its LiveFromDate is strictly older than maxTime. For
		/// example, with maxTime of 5 minutes, an entry last seen 6 minutes ago is returned, while
		/// one seen exactly 5 minutes ago is not. RequestConnOpenNr uses the matching &lt;= test
		/// for "active".
		/// </summary>
		public List<SocketRequest> FindAllConnLost(TimeSpan maxTime) {
			return modelService.RequestsQueueConn.FindAll((sk => ((DateTime.Now - sk.LiveFromDate) > maxTime)));
		}

		/// <summary>
		/// Every listed field must be equal, so only a request identical field by field to a queued
		/// one is found. List.Find returns the first such entry, or null.
		/// </summary>
		public SocketRequest FindConnToForce(SOLROTIA.Model.SocketRequest paramSocketRequest) {
			return modelService.RequestsQueueConn.Find((sk => sk.Command == paramSocketRequest.Command &&
															sk.CustomerCode == paramSocketRequest.CustomerCode &&
															sk.CustomerProductLicenseGUID == paramSocketRequest.CustomerProductLicenseGUID &&
															sk.DataRichiesta == paramSocketRequest.DataRichiesta &&
															sk.HardwareID == paramSocketRequest.HardwareID &&
															sk.LiveFromDate == paramSocketRequest.LiveFromDate &&
															sk.LivelloModulo == paramSocketRequest.LivelloModulo &&
															sk.PackageCode == paramSocketRequest.PackageCode &&
															sk.ProgClient == paramSocketRequest.ProgClient &&
															sk.ProgressivoModulo == paramSocketRequest.ProgressivoModulo &&
															sk.RandomID == paramSocketRequest.RandomID &&
															sk.RemoteHost == paramSocketRequest.RemoteHost &&
															sk.ServerID == paramSocketRequest.ServerID &&
															sk.SessionID == paramSocketRequest.SessionID &&
															sk.SocketID == paramSocketRequest.SocketID &&
															sk.Warning == paramSocketRequest.Warning &&
															sk.WsID == paramSocketRequest.WsID));
		}

		private List<SocketRequest> FindAllConnServerID(int serverID) {
			return modelService.RequestsQueueConn.FindAll((sk => sk.ServerID == serverID));
		}

		/// <summary>
		/// Uses the service-wide MaxTime as the threshold, so the count changes as soon as
		/// SetMaxTimeKeepAlive changes it.
		/// </summary>
		public int NumFindAllConnLost() {
			int result = 0;
			List<SocketRequest> resultSocketRequest = FindAllConnLost(modelService.MaxTime);
			if (resultSocketRequest != null) {
				result = resultSocketRequest.Count;
			}
			resultSocketRequest = null;
			return result;
		}
		#endregion

		#region Initialize
		/// <summary>
		/// Replaces every list with a new empty one. Any queued connection, module entry, licence
		/// data or socket state held before is dropped, so calling this again resets the service.
		/// </summary>
		public void Initialize(int maxSockets) {
			SocketInfo socketInfoTo;
			int numSocket;

			modelService.Requests = new List<SocketRequest>();
			modelService.RequestsQueueConn = new List<SocketRequest>();
			modelService.RequestsQueueModule = new List<SocketRequest>();
			modelService.Infos = new List<SocketInfo>();
			modelService.Modules = new List<ModulesInfo>();
			modelService.Services = new List<ServicesInfo>();
			modelService.Counters = new List<CountersInfo>();
			modelService.Domain = new List<DomainInfo>();
			modelService.Customers = new List<CustomersInfo>();
			modelService.Products = new List<ProductsInfo>();
			modelService.CustomerPrimaryCurrent = new CustomerPrimary();
			// Caps the slot count. For example, 600 gives 510 slots numbered 0 to 509. Zero or a
			// negative value gives no slots at all, and every later FindSocketByID then returns
			// null.
			if (maxSockets > 510) {
				maxSockets = 510;
			}
			// Slots are created closed and keep their SocketID for life. UpdateSocket(int, string)
			// opens a slot and Remove closes it, so socket numbers used elsewhere must stay below
			// the count built here.
			for (numSocket = 0; numSocket < maxSockets; numSocket++) {
				socketInfoTo = new SocketInfo();
				socketInfoTo.SocketID = numSocket;
				socketInfoTo.DataRichiesta = System.DateTime.Now;
				socketInfoTo.UserID = System.String.Empty;
				socketInfoTo.Workstation = System.String.Empty;
				socketInfoTo.Open = false;
				socketInfoTo.RemoteHost = System.String.Empty;
				modelService.Infos.Add(socketInfoTo);
			}
		}
		#endregion

		#region ServiceStarting
		public void RequestReceivedAdd() {
			modelService.RequestReceived++;
		}
		public void RequestAcceptedAdd() {
			modelService.RequestAccepted++;
		}
		public void RequestRefusedAdd() {
			modelService.RequestRefused++;
		}
		#endregion
		#endregion

		#region Richiesta

		#region FindAndCloseConnLost()
		/// <summary>
		/// FindAll returns a separate list, so RemoveModuleQueueConn can remove entries from
		/// RequestsQueueConn inside this loop without breaking the enumeration. Each lost
		/// connection is logged before its module seats and the connection itself are released.
		/// </summary>
		public void FindAndCloseConnLost(TimeSpan maxTime) {
			List<SocketRequest> resultSocketRequest;
			resultSocketRequest = FindAllConnLost(maxTime);
			if (resultSocketRequest != null) {
				foreach (SocketRequest socketInfoConnDBReset in resultSocketRequest) {
					this.LogSocketInfo(socketInfoConnDBReset, "FindAllConnLost");
					RemoveModuleQueueConn(socketInfoConnDBReset);
				}
			}
			resultSocketRequest = null;
		}

		/// <summary>
		/// Removes at most one connection, the first exact match found by FindConnToForce; nothing
		/// happens when there is none.
		/// </summary>
		public void FindAndCloseConnForce(SOLROTIA.Model.SocketRequest socketRequestConnToFind) {
			SocketRequest resultSocketRequest;
			resultSocketRequest = FindConnToForce(socketRequestConnToFind);
			if (resultSocketRequest != null) {
				RemoveModuleQueueConn(resultSocketRequest);
			}
			resultSocketRequest = null;
		}

		/// <summary>
		/// Closes every connection tagged with the server ID, together with their module entries.
		/// Unlike FindAndCloseConnLost, it writes no log lines.
		/// </summary>
		public void FindAndCloseConnServerID(int serverID) {
			List<SocketRequest> resultSocketRequest;

			resultSocketRequest = FindAllConnServerID(serverID);
			if (resultSocketRequest != null) {
				foreach (SocketRequest socketInfoConnDBReset in resultSocketRequest) {
					RemoveModuleQueueConn(socketInfoConnDBReset);
				}
			}
			resultSocketRequest = null;
		}

		#endregion

		#region RemoveModuleQueueConn()
		/// <summary>
		/// Module entries of the connection are released first, lowering the busy seat counts, and
		/// then the connection itself is removed from the connection queue.
		/// </summary>
		public int RemoveModuleQueueConn(SocketRequest socketRequest) {
			int result = 0;

			RemoveAllModuleForConn(socketRequest);

			//Rimozione della connessione
			modelService.RequestsQueueConn.Remove(socketRequest);
			LogSocketInfo(socketRequest, "RemoveModuleQueueConn");

			return result;
		}

		/// <summary>
		/// Any exception raised while building the line, for example a null RemoteHost or
		/// WindowUser, is caught and discarded, so logging cannot interrupt the removal or lookup
		/// that called it.
		/// </summary>
		private void LogSocketInfo(SocketRequest socketInfoLog, String title)
		{
			try
			{
				utils.DebugWrite(System.String.Format("*** " + title + " *** -> CustomerProductLicenseGUID: {0}, HardwareID: {1}, SessionID: {2}, RemoteHost: {3}, ServerID: {4}, WindowUser: {5}, WsID: {6}, LiveFromDate: {7}", socketInfoLog.CustomerProductLicenseGUID.ToString(), socketInfoLog.HardwareID.ToString(), socketInfoLog.SessionID.ToString(), socketInfoLog.RemoteHost.ToString(), socketInfoLog.ServerID.ToString(), socketInfoLog.WindowUser.ToString(), socketInfoLog.WsID.ToString(), socketInfoLog.LiveFromDate.ToString()), true, true);
			}
			catch { }
		}

		#endregion

		#region RemoveAllModuleForConn()
		/// <summary>
		/// Selects module-queue entries by licence GUID, hardware, session and server only. Package
		/// and module progressive are not matched, so every module held by that session is
		/// released.
		/// </summary>
		public void RemoveAllModuleForConn(SocketRequest socketInfo) {
			List<SocketRequest> resultSocketRequest;
			resultSocketRequest = modelService.RequestsQueueModule.FindAll((sk => sk.CustomerProductLicenseGUID == socketInfo.CustomerProductLicenseGUID &&
																			sk.HardwareID == socketInfo.HardwareID &&
																			sk.SessionID == socketInfo.SessionID &&
																			sk.ServerID == socketInfo.ServerID));
			if (resultSocketRequest != null) {
				SocketRequest resultSocketRequestFind = null;
				foreach (SocketRequest socketInfoConnDBReset in resultSocketRequest) {
					int result = 0;
					// RemoveModuleGet looks up the module and its queue entry again. When either
					// is missing, -4 is set here and the entry is left in the queue.
					resultSocketRequestFind = RemoveModuleGet(socketInfoConnDBReset);
					if (resultSocketRequestFind != null) {
						result = RemoveModuleCheck(socketInfoConnDBReset);
					}
					else {
						result = -4;
					}
					// An entry leaves the module queue only when RemoveModuleCheck returned 0,
					// meaning its seat was actually released. On -2, -3 or -4 the entry stays
					// queued.
					if (result == 0) {
						RemoveModuleQueueModule(resultSocketRequestFind);
					}
				}
				resultSocketRequestFind = null;
			}
			resultSocketRequest = null;
		}
		#endregion

		#region RemoveModuleQueueModule()
		/// <summary>
		/// List.Remove removes only the first element that Equals the argument; a second identical
		/// entry would stay in the queue.
		/// </summary>
		public int RemoveModuleQueueModule(SocketRequest socketRequest) {
			int result = 0;

			//Rimozione della coda di verifica modulo
			modelService.RequestsQueueModule.Remove(socketRequest);
			return result;
		}
		#endregion

		#region RemoveModuleCheck()
		/// <summary>
		/// Verifica che sia presente nella coda delle richieste MODULE, lo identifica come SN che è andato in accepted, 
		/// e che il contatore dei moduli bustati è positivo.
		/// </summary>
		/// <param name="socketInfo"></param>
		/// <returns></returns>
		public int RemoveModuleCheck(SocketRequest socketInfo) {
			int result = 0;
			// The result codes are: 0 when the seat count was lowered, -2 when the count is
			// already below 1, -3 when FindModule returns null (no match, or more than one), and
			// -4 when no queue entry matches. For example, a WSNumberBusy of 3 becomes 2 on
			// success.
			ModulesInfo moduleInfo = FindModule(socketInfo.CustomerProductLicenseGUID, socketInfo.PackageCode, 
													socketInfo.ProgressivoModulo, socketInfo.LivelloModulo);
			if (moduleInfo != null) {
				if (moduleInfo.WSNumberBusy < 1) {
					result = -2; //Modulo zero
				}
				else {
					if (modelService.RequestsQueueModule.Find((sk => sk.CustomerProductLicenseGUID == socketInfo.CustomerProductLicenseGUID &&
														  sk.ProgressivoModulo == socketInfo.ProgressivoModulo &&
														  sk.HardwareID == socketInfo.HardwareID &&
														  sk.ServerID == socketInfo.ServerID &&
														  sk.SessionID == socketInfo.SessionID
														  )) == null) {
						result = -4; //Modulo non valido
					}
					else {
						moduleInfo.WSNumberBusy = moduleInfo.WSNumberBusy - 1;
					}
				}
			}
			else {
				result = -3; //Modulo non trovato
			}
			moduleInfo = null;
			return result;
		}

		/// <summary>
		/// Uses the same module lookup and the same five-key queue search as RemoveModuleCheck. A
		/// non-null result therefore means that method can only still fail with -2, as long as the
		/// lists are not changed in between.
		/// </summary>
		public SocketRequest RemoveModuleGet(SocketRequest socketInfo) {
			SocketRequest socketRequest = null;
			if (FindModule(socketInfo.CustomerProductLicenseGUID, socketInfo.PackageCode, 
								socketInfo.ProgressivoModulo, socketInfo.LivelloModulo) != null) {
				socketRequest = modelService.RequestsQueueModule.Find((sk => sk.CustomerProductLicenseGUID == socketInfo.CustomerProductLicenseGUID &&
															  sk.ProgressivoModulo == socketInfo.ProgressivoModulo &&
															  sk.HardwareID == socketInfo.HardwareID &&
															  sk.ServerID == socketInfo.ServerID &&
															  sk.SessionID == socketInfo.SessionID
															  ));
			}
			return socketRequest;
		}
		#endregion

		/// <summary>
		/// Only non-Primary modules with the given GUID and progressive, and a Level at least the
		/// one requested, are considered; packageCode does not enter the filter.
		/// </summary>
		public ModulesInfo FindModule(Guid customerProductLicenseGUID, String packageCode, int progModule, int level) {
			List<ModulesInfo> resultModules = null;
			ModulesInfo result = null;

			resultModules = modelService.Modules.FindAll((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID &&
																sk.Progressivo == progModule &&
																sk.License != LicenseType.Primary &&
																(sk.Level >= level)));

			// Exactly one match is required. For example, two modules with the same progressive at
			// Levels 2 and 3 give two matches for a requested level of 1, so the result is null. A
			// requested level of 3 matches only the Level 3 module, which is returned.
			if ((resultModules != null) && (resultModules.Count == 1)) {
				result = resultModules[0];
			}
			resultModules = null;
			return result;
		}

		/// <summary>
		/// Returns 0 when no single customer is found, so a customer code of 0 cannot be told apart
		/// from "not found".
		/// </summary>
		public int FindCustomer(int customer) {
			int result = 0;
			CustomersInfo resultCustomerInfo = FindCustomerClass(customer);
			if (resultCustomerInfo != null) {
				result = resultCustomerInfo.CustomerCode;
			}
			resultCustomerInfo = null;
			return result;
		}

		/// <summary>
		/// With an empty GUID, the secret is checked against the customer whose CustomerCode equals
		/// the DomainCode of the first domain entry. Otherwise it is checked against the SecretCode
		/// of the first domain entry with that GUID. The comparison is ordinal string equality, and
		/// an empty domain list gives false.
		/// </summary>
		public bool isValidCheck(Guid customerGUID, String secretCode) {
			bool result = false;
			List<DomainInfo> resultSG;
			if (customerGUID == default(System.Guid)) {
				if (modelService != null && modelService.Domain != null && modelService.Domain.Count > 0) {
					CustomersInfo resultCustomerInfo = modelService.Customers.Find((sk => sk.CustomerCode == modelService.Domain[0].DomainCode));

					if (resultCustomerInfo != null && resultCustomerInfo.SecretCode == secretCode) {
						result = true;
					}
					resultCustomerInfo = null;
				}
			}
			else {
				resultSG = modelService.Domain.FindAll((sk => sk.CustomerProductLicenseGUID == customerGUID));
				if (resultSG != null && resultSG.Count > 0 && resultSG[0].SecretCode == secretCode) {
					result = true;
				}
				resultSG = null;
			}
			return result;
		}

		public String FindPackage(Guid customerProductLicenseGUID, String packageCode) {
			string result = null;
			List<ProductsInfo> resultProductsInfo = new List<ProductsInfo>();
			// An explicit package code wins unless it is null, empty or "0". Those three values
			// mean "work it out from the products", which succeeds only when exactly one product
			// exists for the licence; otherwise the result is null.
			if (packageCode != null && packageCode != System.String.Empty && packageCode != "0") {
				result = packageCode;
			}
			else {
				resultProductsInfo = modelService.Products.FindAll((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID));
				if (resultProductsInfo != null && resultProductsInfo.Count == 1) {
					result = resultProductsInfo[0].PackageCode;
				}
			}
			resultProductsInfo = null;
			return result;
		}

		/// <summary>
		/// A customer code of 0 means "the only customer": that customer is returned only when the
		/// list holds exactly one entry. A nonzero code must match exactly one customer, so
		/// duplicate codes give null.
		/// </summary>
		public CustomersInfo FindCustomerClass(int customer) {
			List<CustomersInfo> resultCustomer = null;
			CustomersInfo result = null;
			if (customer != 0) {
				resultCustomer = modelService.Customers.FindAll((sk => sk.CustomerCode == customer));
			}
			else {
				if (modelService.Customers != null && modelService.Customers.Count == 1) {
					resultCustomer = modelService.Customers;
				}
			}
			if ((resultCustomer != null) && (resultCustomer.Count == 1)) {
				result = resultCustomer[0];
			}
			resultCustomer = null;
			return result;
		}

		/// <summary>
		/// With an empty GUID, the first domain entry whose DomainCode is not -1 is used, and its
		/// DomainCode is matched against CustomerCode. With a GUID, the domain entry's CustomerCode
		/// is matched instead. In both cases exactly one customer must match.
		/// </summary>
		public CustomersInfo FindCustomerClass(System.Guid customerLicenseProductGUID) {
			List<CustomersInfo> resultCustomer = null;
			List<DomainInfo> resultDomainInfo = null;
			CustomersInfo result = null;
			if (customerLicenseProductGUID == default(System.Guid)) {
				resultDomainInfo = modelService.Domain.FindAll(sk => sk.DomainCode != -1);
				if (resultDomainInfo != null && resultDomainInfo.Count > 0) {
					resultCustomer = modelService.Customers.FindAll((sk => sk.CustomerCode == resultDomainInfo[0].DomainCode));
				}
			}
			else {
				resultDomainInfo = modelService.Domain.FindAll((sk => sk.CustomerProductLicenseGUID == customerLicenseProductGUID));
				if (resultDomainInfo != null && resultDomainInfo.Count > 0) {
					resultCustomer = modelService.Customers.FindAll((sk => sk.CustomerCode == resultDomainInfo[0].CustomerCode));
				}
			}
			if ((resultCustomer != null) && (resultCustomer.Count == 1)) {
				result = resultCustomer[0];
			}
			resultCustomer = null;
			resultDomainInfo = null;
			return result;
		}

		/// <summary>
		/// Drops every pending request on that socket number and marks the slot closed. The slot
		/// itself stays in Infos so UpdateSocket can reopen it.
		/// </summary>
		public void Remove(Int32 socketNumber) {
			if (!isValidToken(new byte[]{ })) {
				return;
			}

			modelService.Requests.RemoveAll((sk => sk.SocketID == socketNumber));
			SocketInfo resultSocketInfo = FindSocketByID(socketNumber);
			if (resultSocketInfo != null) {
				resultSocketInfo.Open = false;
			}
			resultSocketInfo = null;
		}

		#region AddModule()
		/// <summary>
		/// Aggiunge un modulo e ne verifica la possibilità
		/// </summary>
		/// <param name="customer"></param>
		/// <param name="packageCode"></param>
		/// <param name="progModule"></param>
		/// <param name="level"></param>
		/// <returns></returns>
		public int AddModule(Guid customer, String packageCode, int progModule, int level) {
			int result = 0;
			// FindModule returns null both for no match and for several matches, and both are
			// reported here as -3. Otherwise checkM runs with update set to true, so a passing
			// check also claims a seat.
			ModulesInfo resultModules = FindModule(customer, packageCode, progModule, level);
			if (resultModules != null) {
				result = checkM(level, result, resultModules, true);
			}
			else {
				result = -3; //MODULO NON TROVATO
			}
			resultModules = null;
			return result;
		}
		/// <summary>
		/// Controlla semplicemente i moduli senza aggiornare il count 
		/// </summary>
		/// <param name="customer"></param>
		/// <param name="packageCode"></param>
		/// <param name="progModule"></param>
		/// <param name="level"></param>
		/// <returns></returns>
		public int CheckModule(Guid customer, String packageCode, int progModule, int level) {
			int result = 0;
			ModulesInfo resultModules = FindModule(customer, packageCode, progModule, level);
			result = checkM(level, result, resultModules, false);
			resultModules = null;
			return result;
		}
		/// <summary>
		/// The checks run in order. The level must be from 1 up to module.Level, or -1 is returned.
		/// internalDate must fall inclusively between ValidFrom and ValidTo, or -4 is returned.
		/// Busy seats must be fewer than WSNumber, or -2 is returned. For example, with WSNumber 5
		/// and 4 busy, a call with update raises the count to 5, and the next call returns -2. The
		/// incoming result is what is returned when every check passes; callers pass 0.
		/// </summary>
		private int checkM(int level, int result, ModulesInfo module, bool update) {
			if (level > 0 && level <= module.Level) {
				if (this.internalDate >= module.ValidFrom && this.internalDate <= module.ValidTo) {
					if (module.WSNumberBusy >= module.WSNumber) {
						result = -2;
					}
					else {
						if (update) {
							module.WSNumberBusy = module.WSNumberBusy + 1;
						}
					}
				}
				else {
					result = -4;
				}
			}
			else {
				result = -1; //Level non valido	
			}
			return result;
		}
		#endregion
		#endregion

		#region QueueRequest

		#region AddQueue()
		/// <summary>
		/// Appends without checking for duplicates. IsConnOpen is the method that detects an
		/// existing entry with the same licence, hardware and session.
		/// </summary>
		public void AddModuleQueueConn(SocketRequest socketRequest) {
			modelService.RequestsQueueConn.Add(socketRequest);
			LogSocketInfo(socketRequest, "AddModuleQueueConn");
		}

		/// <summary>
		/// Entries added here are what RemoveAllModuleForConn, RemoveModuleGet and
		/// RemoveModuleCheck later look up by licence, hardware, session and server.
		/// </summary>
		public void AddModuleQueueModule(SocketRequest socketRequest) {
			modelService.RequestsQueueModule.Add(socketRequest);
		}
		#endregion

		#endregion

		#region Data

		#region GetEndDate()
		public string GetEndDate(Guid customerProductLicenseGUID, String packageCode) {
			String endDate = null;
			List<ProductsInfo> resultProducts = null;

			if (packageCode != null && packageCode != System.String.Empty && packageCode != "0") {
				resultProducts = modelService.Products.FindAll((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID));
			}
			else {
				resultProducts = modelService.Products.FindAll((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID));
			}
			// Builds a compact date from the first product of the licence: a four-digit year
			// followed by a two-digit month and a two-digit day, with no separators. The result is
			// null when the licence has no products.
			if ((resultProducts != null) && (resultProducts.Count > 0)) {
				endDate = resultProducts[0].EndDate.Year.ToString("0000");
				endDate = endDate + resultProducts[0].EndDate.Month.ToString("00");
				endDate = endDate + resultProducts[0].EndDate.Day.ToString("00");
			}
			resultProducts = null;
			return endDate;
		}

		public string GetModuleStartDate(Guid customerProductLicenseGUID, String packageCode, int progressivo) {
			String startDate = null;
			ModulesInfo resultModule = null;

			// Takes the first module with this GUID and progressive, whatever its licence type or
			// level, unlike FindModule, which excludes Primary and needs a unique match.
			resultModule = modelService.Modules.Find((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.Progressivo == progressivo));

			if (resultModule != null) {
				startDate = resultModule.ValidFrom.Year.ToString("0000");
				startDate = startDate + resultModule.ValidFrom.Month.ToString("00");
				startDate = startDate + resultModule.ValidFrom.Day.ToString("00");
			}
			resultModule = null;
			return startDate;
		}

		public string GetModuleEndDate(Guid customerProductLicenseGUID, String packageCode, int progressivo) {
			String endDate = null;
			ModulesInfo resultModule = null;

			// Same lookup as GetModuleStartDate; returns ValidTo in the same digits-only format,
			// or null when no module is found.
			resultModule = modelService.Modules.Find((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.Progressivo == progressivo));

			if (resultModule != null) {
				endDate = resultModule.ValidTo.Year.ToString("0000");
				endDate = endDate + resultModule.ValidTo.Month.ToString("00");
				endDate = endDate + resultModule.ValidTo.Day.ToString("00");
			}
			resultModule = null;
			return endDate;
		}

		public string GetModuleCounter(RequestTypePlus operationTypePlus, Guid customerProductLicenseGUID, String packageCode, int progressivo) {
			String counter = null;
			ModulesInfo resultModule = null;

			resultModule = modelService.Modules.Find((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.Progressivo == progressivo));

			if (resultModule != null) {
				// "Residuo" is the remaining count. For example, DocNumber 100 and DocNumberUsed
				// 30 give "70". Any other operation type leaves the result null.
				switch (operationTypePlus) {
					case RequestTypePlus.GetModuleCounter:
						counter = resultModule.DocNumber.ToString();
						break;
					case RequestTypePlus.GetModuleCounterUsed:
						counter = resultModule.DocNumberUsed.ToString();
						break;
					case RequestTypePlus.GetModuleCounterResiduo:
						counter = (resultModule.DocNumber - resultModule.DocNumberUsed).ToString();
						break;
				}
			}
			resultModule = null;
			return counter;
		}

		public byte[] SetModuleCounter(RequestTypePlus operationTypePlus, Guid customerProductLicenseGUID, String packageCode, int progressivo, int value, SOLROTIA.Model.ResponseC responseC) {
			byte[] response = null;
			ModulesInfo resultModule = null;
			SOLROTIA.Model.Methods methods = new SOLROTIA.Model.Methods();

			resultModule = modelService.Modules.Find((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.Progressivo == progressivo));

			// Documents are consumed only if the remaining count stays at or above zero. For
			// example, with DocNumber 100 and 95 used, a value of 5 brings the used count to 100,
			// while 6 is refused and null is returned.
			if ((resultModule != null) && ((resultModule.DocNumber - resultModule.DocNumberUsed - value) >= 0)) {
				SOLROTIA.Model.ResponseC responseCNew = new SOLROTIA.Model.ResponseC();
				SOLROTIA.Model.Response_ModuleDetailC responseModuleDetailCNew = new SOLROTIA.Model.Response_ModuleDetailC();
				// The in-memory used count is updated before the response is built, so the new
				// value is kept even if serialization later throws.
				resultModule.DocNumberUsed = resultModule.DocNumberUsed + value;
				foreach (SOLROTIA.Model.Response_ModuleDetailC responseModuleDetailCMain in responseC.ModuleDetailsC) {
					responseModuleDetailCNew = new SOLROTIA.Model.Response_ModuleDetailC();
					responseModuleDetailCNew.CustomerProductLicenseGUID = responseModuleDetailCMain.CustomerProductLicenseGUID;
					responseModuleDetailCNew.ModulCode = responseModuleDetailCMain.ModulCode;
					responseModuleDetailCNew.UpdateValue = responseModuleDetailCMain.UpdateValue;
					responseModuleDetailCNew.Crc = responseModuleDetailCMain.Crc;
					// Every detail of the incoming response is copied into a new response. Only
					// the detail whose GUID and module code match this module gets the new used
					// count as its UpdateValue, cast to short; the caller's responseC is left
					// unchanged.
					if (responseModuleDetailCMain.CustomerProductLicenseGUID == resultModule.CustomerProductLicenseGUID && responseModuleDetailCMain.ModulCode == resultModule.ModuleCode) {
						responseModuleDetailCNew.UpdateValue = (short)resultModule.DocNumberUsed;
					}
					// aggiungere moduli in ResponseC
					responseCNew.ModuleDetailsC.Add(responseModuleDetailCNew);
				}
				response = methods.SerializeResponseStorage(responseCNew);
			}
			resultModule = null;
			return response;
		}

		/// <summary>
		/// Serializes the given response as it is, without touching any module counter.
		/// </summary>
		public byte[] SetModuleAllCounter(SOLROTIA.Model.ResponseC responseC) {
			SOLROTIA.Model.Methods methods = new SOLROTIA.Model.Methods();
			byte[] response = methods.SerializeResponseStorage(responseC);
			return response;
		}

		public byte[] SetModuleCounterInit(RequestTypePlus operationTypePlus, Guid customerProductLicenseGUID, String packageCode, int progressivo, int value, SOLROTIA.Model.ResponseC responseC) {
			byte[] response = null;
			ModulesInfo resultModule = null;
			SOLROTIA.Model.Methods methods = new SOLROTIA.Model.Methods();

			resultModule = modelService.Modules.Find((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.Progressivo == progressivo));
			if (resultModule != null) {
				SOLROTIA.Model.ResponseC responseCNew = new SOLROTIA.Model.ResponseC();
				SOLROTIA.Model.Response_ModuleDetailC responseModuleDetailCNew = new SOLROTIA.Model.Response_ModuleDetailC();
				// Sets the used count to an absolute value, allowed only from the current used
				// count up to DocNumber. For example, with 30 used and DocNumber 100, a value of
				// 50 is accepted, while 20 or 101 is refused and null is returned.
				if (value >= resultModule.DocNumberUsed && value <= resultModule.DocNumber) {
					resultModule.DocNumberUsed = value;
					foreach (SOLROTIA.Model.Response_ModuleDetailC responseModuleDetailCMain in responseC.ModuleDetailsC) {
						responseModuleDetailCNew = new SOLROTIA.Model.Response_ModuleDetailC();
						responseModuleDetailCNew.CustomerProductLicenseGUID = responseModuleDetailCMain.CustomerProductLicenseGUID;
						responseModuleDetailCNew.ModulCode = responseModuleDetailCMain.ModulCode;
						responseModuleDetailCNew.UpdateValue = responseModuleDetailCMain.UpdateValue;
						responseModuleDetailCNew.Crc = responseModuleDetailCMain.Crc;
						if (responseModuleDetailCMain.CustomerProductLicenseGUID == resultModule.CustomerProductLicenseGUID && 
							responseModuleDetailCMain.ModulCode == resultModule.ModuleCode) {
							responseModuleDetailCNew.UpdateValue = (short)resultModule.DocNumberUsed;
						}
						// aggiungere moduli in ResponseC
						responseCNew.ModuleDetailsC.Add(responseModuleDetailCNew);
					}
					response = methods.SerializeResponseStorage(responseCNew);
				}
			}
			resultModule = null;
			return response;
		}

		public List<DomainInfo> GetAllCustomerPrimary() {
			return modelService.Domain.FindAll((sk => sk.License == LicenseType.Primary));
		}
		public List<DomainInfo> GetAllPackageCodePrimary(Guid customerProductLicenseGUIDPrimary) {
			return modelService.Domain.FindAll((sk => sk.License == LicenseType.Primary && sk.CustomerProductLicenseGUID == customerProductLicenseGUIDPrimary));
		}
		/// <summary>
		/// Matches on GroupCode only; the result can be empty but never null.
		/// </summary>
		public List<DomainInfo> GetAllCustomerSL(int customerCodePrimary, string packageCode) {
			return modelService.Domain.FindAll(sk => sk.GroupCode == customerCodePrimary);
		}

		public string GetCounters(Guid customerProductLicenseGUID, String packageCode, int progModule) {
			String counters = null;
			List<CountersInfo> resultCounters = null;

			// A progModule of 0 means all non-Primary counters of the licence. A specific
			// progressive is honoured only when a usable package code is given.
			if (packageCode != null && packageCode != System.String.Empty && packageCode != "0") {
				if (progModule == 0) {
					resultCounters = modelService.Counters.FindAll((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.License != LicenseType.Primary));
				}
				else {
					resultCounters = modelService.Counters.FindAll((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.Progressivo == progModule && sk.License != LicenseType.Primary));
				}
			}
			else {
				resultCounters = modelService.Counters.FindAll((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.License != LicenseType.Primary));
			}
			// List.FindAll never returns null, so this always runs. Values keep list order and
			// each is followed by ";". For example, counters 5, 0 and 12 give "5;0;12;", and no
			// counters give an empty string.
			if (resultCounters != null) {
				StringBuilder sb = new StringBuilder();
				resultCounters.ForEach(counter => { sb.Append(counter.Value.ToString()); sb.Append(";"); });
				counters = sb.ToString();
			}

			resultCounters = null;
			return counters;
		}

		public String GetModulLevel(Guid customerProductLicenseGUID, String packageCode, int progressivo, bool translateProduct) {
			String result = null;
			List<ModulesInfo> resultModules = null;

			// A progressivo of 0 selects all non-Primary modules of the licence; any other value
			// narrows the result to that one module.
			if (progressivo == 0) {
				resultModules = modelService.Modules.FindAll((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.License != LicenseType.Primary));
			}
			else {
				resultModules = modelService.Modules.FindAll((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.License != LicenseType.Primary && sk.Progressivo == progressivo));
			}

			if (resultModules != null) {
				// Sorting by progressive gives clients one position per module. List.Sort is not
				// stable, so entries with equal progressives may come out in either order.
				resultModules.Sort(new Comparison<ModulesInfo>(delegate(ModulesInfo p1, ModulesInfo p2) { return p1.Progressivo.CompareTo(p2.Progressivo); }));
				result = System.String.Empty;
				resultModules.ForEach(module => {
					// Module 38 at Level 3, when translateProduct is set, is written as the
					// character at index WSNumber in the digits-then-letters string. For example,
					// WSNumber 12 gives "C", while values outside 5 to 35 give "0". Every other
					// module writes its Level digits, so a Level of 10 or more takes two
					// characters and shifts the positions that follow.
					if (module.Progressivo == 38 && translateProduct) {
						if (module.Level == 3) {
							if (module.WSNumber > 4 && module.WSNumber < 36) {
								result = result + "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".Substring(module.WSNumber, 1);
							}
							else {
								result = result + "0";
							}
						} else {
							result = result + module.Level.ToString("0");
						}
					} else {
						result = result + module.Level.ToString("0");
					}
				});
			}
			resultModules = null;
			return result;
		}

		public String GetServiceEnabled(Guid customerProductLicenseGUID, String packageCode, int progressivo) {
			String result = null;
			List<ServicesInfo> resultServices = null;

			if (progressivo == 0) {
				resultServices = modelService.Services.FindAll((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.License != LicenseType.Primary));
			}
			else {
				resultServices = modelService.Services.FindAll((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.License != LicenseType.Primary && sk.Progressivo == progressivo));
			}
			if (resultServices != null) {
				resultServices.Sort(new Comparison<ServicesInfo>(delegate(ServicesInfo p1, ServicesInfo p2) { return p1.Progressivo.CompareTo(p2.Progressivo); }));
				result = System.String.Empty;
				// One character per service in progressive order, "1" for enabled and "0" for
				// disabled. For example, three services, on, off, on, give "101".
				resultServices.ForEach(service => {
					if (service.IsEnabled) {
						result = result + "1";
					}
					else {
						result = result + "0";
					}
				});
			}
			resultServices = null;
			return result;
		}

		public String GetWksNum(Guid customerProductLicenseGUID, String packageCode, int progressivo) {
			String result = null;
			List<ModulesInfo> resultModules = null;

			if (progressivo == 0) {
				resultModules = modelService.Modules.FindAll((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.License != LicenseType.Primary));
			}
			else {
				resultModules = modelService.Modules.FindAll((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID && sk.License != LicenseType.Primary && sk.Progressivo == progressivo));
			}

			if (resultModules != null) {
				resultModules.Sort(new Comparison<ModulesInfo>(delegate(ModulesInfo p1, ModulesInfo p2) { return p1.Progressivo.CompareTo(p2.Progressivo); }));
				result = System.String.Empty;
				// Each module gives its seat count padded to three digits. For example, seat
				// counts 5 and 12 give "005012"; a value above 999 writes more digits and shifts
				// the fixed width.
				resultModules.ForEach(module => {
					result = result + module.WSNumber.ToString("000");
				});
			}
			resultModules = null;
			return result;
		}

		public string GetRegistrationData(Guid customer, int prog) {
			String result = null;
			// The prog argument picks one registration field. The listed codes return an empty
			// string, any code not listed returns null, and an unknown customer also gives null.
			CustomersInfo resultCustomerInfo = FindCustomerClass(customer);
			if (resultCustomerInfo != null) {
                switch (prog) {
                    case 1:
                    case 3:
                    case 8:
                    case 14:
                    case 16:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                        result = System.String.Empty;
                        break;
                    case 2:
                        result = resultCustomerInfo.CustomerCode.ToString();
                        break;
                    case 4:
                        result = resultCustomerInfo.CompanyName;
                        break;
                    case 5:
                        result = resultCustomerInfo.Address;
                        break;
                    case 6:
                        result = resultCustomerInfo.City;
                        break;
                    case 7:
                        result = resultCustomerInfo.Province;
                        break;
                    case 9:
                        result = resultCustomerInfo.ZIPCode;
                        break;
                    case 10:
                        result = resultCustomerInfo.Telephone;
                        break;
                    case 11:
		   				// The Fax field can hold two parts separated by "|": the part before the
		   				// pipe is returned here, and case 926 returns the trimmed part after it.
		   				result = resultCustomerInfo.Fax;
						if (!System.String.IsNullOrEmpty(result)) {
							String[] fax = result.Split(Convert.ToChar("|"));
							if (fax != null && fax.Length > 0)
								result = fax[0];
						}
                        break;
                    case 12:
                        result = resultCustomerInfo.EMail;
                        break;
                    case 13:
                        result = resultCustomerInfo.VAT;
                        break;
                    case 15:
                        result = resultCustomerInfo.NumAddress;
                        break;
                    case 17:
                        result = resultCustomerInfo.PrefixTelephone;
                        break;
                    case 18:
                        result = resultCustomerInfo.PrefixFax;
                        break;
                    case 24:
                        result = resultCustomerInfo.Version;
                        break;
                    case 25:
                        // Only the Hours, Minutes and Seconds parts are written, without padding
                        // and without days. For example, 5 minutes 30 seconds gives "0:5:30".
                        result = System.String.Format("{0}:{1}:{2}",
                        this.modelService.MaxTime.Hours,
                        this.modelService.MaxTime.Minutes,
                        this.modelService.MaxTime.Seconds);
                        break;
                    case 26:
                        // The date from the database helper is written in the same digits-only
                        // year, month, day form as the other date getters.
                        System.DateTime dt = this.utils.getDBDateTimeLast();
                        result = dt.Year.ToString("0000");
                        result = result + dt.Month.ToString("00");
                        result = result + dt.Day.ToString("00");
                        break;
                    case 27:
                        result = this.modelService.ServicesTimeout.ToString();
                        break;
                    case 28:
                        if (this.modelService != null && this.modelService.CustomerPrimaryCurrent != null && this.modelService.CustomerPrimaryCurrent.HeadQuarter != null) {
                            result = this.modelService.CustomerPrimaryCurrent.HeadQuarter;
                        }
                        else {
                            result = "";
                        }
                        break;
                    case 926:
                        // Falls back to a fixed literal when Fax is empty or holds no second part
                        // after the pipe.
                        result = resultCustomerInfo.Fax;
                         if (!String.IsNullOrEmpty(result)) {
                             String[] fax = result.Split(Convert.ToChar("|"));
                             if (fax != null && fax.Length > 1) {
                                 result = fax[1].Trim();
                             }
                             else {
                                 result = "18991230";
                             }
                         }
                         else {
                            result = "18991230";
                         }
                        break;
                }
			}
			resultCustomerInfo = null;

			return result;
		}
		#endregion

		#region Coda Richieste
		/// <summary>
		/// Returns the live queue itself rather than a copy, so a caller that changes the list
		/// changes the service state.
		/// </summary>
		public List<SocketRequest> FindAllConnOpen() {
			if (modelService != null && modelService.RequestsQueueConn != null) {
				return modelService.RequestsQueueConn;
			}
			else {
				return new List<SocketRequest>();
			}
		}
		public int NrRequestConnOpen() {
			if (modelService != null && modelService.RequestsQueueConn != null) {
				return modelService.RequestsQueueConn.Count;
			}
			else {
				return 0;
			}
		}
		/// <summary>
		/// Takes a 1-based position as text. Anything that does not parse becomes 0 and, like an
		/// out-of-range position, yields an empty string.
		/// </summary>
		public String RequestConnOpenNr(String _prRequestConnOpen) {
			int prRequestConnOpen = 0;

			try {
				prRequestConnOpen = Convert.ToInt32(_prRequestConnOpen);
			} catch { }

			String result = String.Empty;

			if (modelService != null &&
					modelService.RequestsQueueConn != null &&
					prRequestConnOpen > 0 &&
					prRequestConnOpen <= modelService.RequestsQueueConn.Count) {
				try {
					String productName = String.Empty;
					try {
						DomainInfo domainInfo = modelService.Domain.Find(sk => sk.CustomerProductLicenseGUID == modelService.RequestsQueueConn[prRequestConnOpen - 1].CustomerProductLicenseGUID);
						if (domainInfo != null) {
							productName = domainInfo.PackageDescription;
							domainInfo = null;
						}
					} catch { }

					bool isConnectionActive = true;
					try
					{
						// An entry is active while its age is at most MaxTime, the same threshold
						// FindAllConnLost uses with > for "lost".
						isConnectionActive = ((System.DateTime.Now - modelService.RequestsQueueConn[prRequestConnOpen - 1].LiveFromDate) <= modelService.MaxTime);
					}
					catch (Exception ex)
					{
						utils.DebugWrite("Check isConnectionActive Exception:" + ex.Message, true, true);
						this.LogSocketInfo(modelService.RequestsQueueConn[prRequestConnOpen - 1], "Check isConnectionActive Exception");
					}
					// Eight pipe-separated fields: licence GUID, remote host, host and Windows
					// user joined by a backslash, customer code, package code, product
					// description, session ID, and "True" or "False" for activity.
					result = modelService.RequestsQueueConn[prRequestConnOpen - 1].CustomerProductLicenseGUID.ToString()
					+ "|" + modelService.RequestsQueueConn[prRequestConnOpen - 1].RemoteHost
					+ "|" + modelService.RequestsQueueConn[prRequestConnOpen - 1].RemoteHost + "\\" + modelService.RequestsQueueConn[prRequestConnOpen - 1].WindowUser
					+ "|" + modelService.RequestsQueueConn[prRequestConnOpen - 1].CustomerCode
					+ "|" + modelService.RequestsQueueConn[prRequestConnOpen - 1].PackageCode
					+ "|" + productName
					+ "|" + modelService.RequestsQueueConn[prRequestConnOpen - 1].SessionID
					+ "|" + isConnectionActive;
				}
				catch {
					// On any failure, eight empty fields (seven pipes) are returned, so a client
					// splitting on "|" still sees the same field count.
					result = String.Empty
					+ "|" + String.Empty
					+ "|" + String.Empty
					+ "|" + String.Empty
					+ "|" + String.Empty
					+ "|" + String.Empty
					+ "|" + String.Empty
					+ "|" + String.Empty;
				}
			}
			else {
				return String.Empty;
			}
			return result;
		}
		/// <summary>
		/// Cuts everything from the first ":" to drop a port; an IPv6 address would be cut at its
		/// first colon. A reverse DNS lookup gives the host name, and an empty string is returned
		/// when parsing or lookup fails.
		/// </summary>
		private string FromIPToPCName(String ipAddressString) {
			string result = String.Empty;
			try {
				if (ipAddressString.Contains(":")) {
					ipAddressString = ipAddressString.Split(':')[0];
				}
				result = System.Net.Dns.GetHostEntry(System.Net.IPAddress.Parse(ipAddressString)).HostName;
			}
			catch {
				try {
					//Tenta a convertire da stringa a ip
					if (ipAddressString.Contains(":")) {
						ipAddressString = ipAddressString.Split(':')[0];
					}
					result = System.Net.Dns.GetHostEntry(System.Net.IPAddress.Parse(ipAddressString)).HostName;
				}
				catch { }
			}
			return result;
		}
		/// <summary>
		/// Check if exists any request
		/// </summary>
		/// <param name="forceFalse"></param>
		/// <returns></returns>
		public bool IsRequestConnOpen(bool forceFalse) {
			// Passing true short-circuits to false. Otherwise the result is true whenever any
			// connection is queued; SoftwareUpdate passes false.
			if (forceFalse) {
				return false;
			}
			else {
				if (modelService != null && modelService.RequestsQueueConn != null && modelService.RequestsQueueConn.Count > 0) {
					return true;
				}
				else {
					return false;
				}
			}
		}

		/// <summary>
		/// Check if the connection exist
		/// </summary>
		/// <param name="socketRequestConn"></param>
		/// <returns></returns>
		public bool IsConnOpen(SocketRequest socketRequestConn) {
			// An existing connection is one with the same licence GUID, hardware and session;
			// server and package are ignored. When one is found, the incoming request and every
			// queued connection are written to the debug log.
			bool resultFind = false;

			SocketRequest socketRequestConnFind = modelService.RequestsQueueConn.Find((sk => sk.CustomerProductLicenseGUID == socketRequestConn.CustomerProductLicenseGUID &&
																				sk.HardwareID == socketRequestConn.HardwareID &&
																				sk.SessionID == socketRequestConn.SessionID
																				));
			if (socketRequestConnFind != null) {
				try {
					this.LogSocketInfo(socketRequestConn, "CONNESSIONE DUPLICATA");
					foreach (SocketRequest socketRequestConnFindLog in modelService.RequestsQueueConn) {
						this.LogSocketInfo(socketRequestConnFindLog, "SocketRequest in memory");
					}
				}
				catch { }
				resultFind = true;
			}

			return resultFind;
		}

		/// <summary>
		/// Check new installation
		/// </summary>
		public bool IsNewInstallation() {
			// True only when the service object exists and modules, services and counters are all
			// empty or null. A null service object gives false.
			if (modelService != null)
				if ((modelService.Modules != null && modelService.Modules.Count > 0) ||
					(modelService.Services != null && modelService.Services.Count > 0) ||
					(modelService.Counters != null && modelService.Counters.Count > 0)) {
					return false;
				}
				else {
					return true;
				}
			else {
				return false;
			}
		}

		/// <summary>
		/// Find connection for DB
		/// </summary>
		/// <param name="socketRequestConn"></param>
		/// <returns></returns>
		public SocketRequest FindConnServerID(SocketRequest socketRequestConn) {
			// Matches on five keys, including package and server, while FindConnByConn below uses
			// only hardware, session and server and ignores licence and package.
			SocketRequest socketInfoFind = modelService.RequestsQueueConn.Find((sk => sk.CustomerProductLicenseGUID == socketRequestConn.CustomerProductLicenseGUID &&
																			sk.PackageCode == socketRequestConn.PackageCode &&
																			sk.HardwareID == socketRequestConn.HardwareID &&
																			sk.SessionID == socketRequestConn.SessionID &&
																			sk.ServerID == socketRequestConn.ServerID));

			return socketInfoFind;
		}

		/// <summary>
		/// Find connection for Socket
		/// </summary>
		/// <param name="socketRequestConn"></param>
		/// <returns></returns>
		public SocketRequest FindConnByConn(SocketRequest socketRequestConn) {
			SocketRequest socketInfoFind = modelService.RequestsQueueConn.Find((sk => sk.HardwareID == socketRequestConn.HardwareID &&
																			sk.SessionID == socketRequestConn.SessionID &&
																			sk.ServerID == socketRequestConn.ServerID));

			return socketInfoFind;
		}

		#endregion

		/// <summary>
		/// Every customer is preceded by a pipe, so the text starts with "|". For example, two
		/// customers give "|12|NameA|15|NameB".
		/// </summary>
		public StringBuilder GetAllCustomers() {
			StringBuilder result = new StringBuilder();
			foreach (CustomersInfo customerInfo in modelService.Customers) {
				result.AppendFormat("|{0}|{1}", customerInfo.CustomerCode, customerInfo.CompanyName);
			}
			return result;
		}
        public String GetIdentificativi() {
            if (modelService != null && modelService.CustomerPrimaryCurrent != null &&
                    modelService.CustomerPrimaryCurrent.HeadQuarter != null) {
                return modelService.CustomerPrimaryCurrent.HeadQuarter;
            }
            else {
                return "";
            }
        }

		/// <summary>
		/// Uses the first domain entry whose DomainCode is not -1. Its code is joined by a pipe to
		/// the text of a new empty Guid; an empty string is returned when there is no such entry.
		/// </summary>
		public String FindHoster() {
			String result = String.Empty;
			DomainInfo resultDomainInfo = modelService.Domain.Find(sk => sk.DomainCode != -1);
			if (resultDomainInfo != null) {
				result = result + resultDomainInfo.DomainCode.ToString() + "|" + new Guid().ToString();
			}
			resultDomainInfo = null;
			return result;
		}

		public String FindPrimary(String customerLicenseProductHoster, String packageCode) {
			string result = string.Empty;
			List<DomainInfo> resultListPrimary = new List<DomainInfo>();
			// Selects domain entries whose License is the enum's default value and whose package
			// matches. Each gives a triplet of group code, GUID and product number, and the
			// triplets are joined by "|", so every entry adds three fields.
			resultListPrimary = modelService.Domain.FindAll((sk => sk.License == default(LicenseType) && sk.PackageCode == packageCode));
			
			bool firsttime = true;
			ProductsInfo resultProductInfo = null;
			foreach (DomainInfo domainOfOne in resultListPrimary) {
				if (!firsttime) {
					result = result + "|";
				}
				result = result + domainOfOne.GroupCode.ToString() + "|" + domainOfOne.CustomerProductLicenseGUID.ToString();

                resultProductInfo = modelService.Products.Find((sk => sk.CustomerProductLicenseGUID == domainOfOne.CustomerProductLicenseGUID && sk.PackageCode == packageCode));
				
				if (resultProductInfo != null) {
					result = result + "|" + resultProductInfo.ProductNumber.ToString();
				}
				else {
					// The product-number field is left empty rather than skipped, which keeps
					// three fields per entry. For example, "g|guid|" is written when the product
					// is missing.
					result = result + "|";
				}
				firsttime = false;
			}
			resultProductInfo = null;
			return result;
		}

		/// <summary>
		/// Richiede le sublicense (in forma | separate) del pacchetto code; se customerLicenseProductPrimary è vuoto restituisce tutte quelle del pacchetto, altrimenti solo quelle della primaria indicata.
		/// </summary>
		/// <param name="customerLicenseProductPrimary"></param>
		/// <param name="packageCode"></param>
		/// <returns></returns>
		public String FindSubLicense(String customerLicenseProductPrimary, String packageCode) {
			Guid customerLicenseProductPrimaryGuid = new Guid();
			DomainInfo domainInfoPrimary = new DomainInfo();
			List<DomainInfo> resultListSubLicense = null;
			ProductsInfo resultProductInfo = null;
			// A null or empty primary means every sublicence of the package. Otherwise the text is
			// parsed as a Guid, which throws FormatException if it is malformed.
			if (customerLicenseProductPrimary != null && customerLicenseProductPrimary != System.String.Empty) {
				customerLicenseProductPrimaryGuid = new Guid(customerLicenseProductPrimary);
			}
			if (customerLicenseProductPrimary != null && customerLicenseProductPrimary != System.String.Empty) {
				domainInfoPrimary = modelService.Domain.Find((sk => sk.CustomerProductLicenseGUID == customerLicenseProductPrimaryGuid));
				// Sublicences of a given primary are those sharing its DomainCode and GroupCode
				// for the same package. Triplets are customer code, GUID and product number,
				// joined like FindPrimary.
				resultListSubLicense = modelService.Domain.FindAll((sk => sk.License == LicenseType.SubLicense && sk.DomainCode == domainInfoPrimary.DomainCode && 
					sk.GroupCode == domainInfoPrimary.GroupCode && sk.PackageCode == packageCode));
			}
			else {
				resultListSubLicense = modelService.Domain.FindAll((sk => sk.License == LicenseType.SubLicense && sk.PackageCode == packageCode));
			}
			String result = String.Empty;
			bool firsttime = true;
			foreach (DomainInfo domainOfOne in resultListSubLicense) {
				if (!firsttime) {
					result = result + "|";
				}
				result = result + domainOfOne.CustomerCode.ToString() + "|" + domainOfOne.CustomerProductLicenseGUID.ToString();
				resultProductInfo = modelService.Products.Find((sk => sk.CustomerProductLicenseGUID == domainOfOne.CustomerProductLicenseGUID && sk.PackageCode == packageCode));
				if (resultProductInfo != null) {
					result = result + "|" + resultProductInfo.ProductNumber.ToString();
				}
				else {
					result = result + "|";
				}
				firsttime = false;
			}
			resultListSubLicense = null;
			resultProductInfo = null;
			return result;
		}

		public String FindInfo(Guid customerProductLicenseGUID) {
			List<CustomersInfo> resultCustomerInfo = null;
			DomainInfo domainInfo = null;
			String result = String.Empty;

			// An empty GUID resolves to the first domain entry whose DomainCode is not -1, matched
			// against CustomerCode, as in FindCustomerClass. The result is "company|VAT|fiscal
			// code|email", or an empty string when no customer is found.
			if (customerProductLicenseGUID != default(System.Guid)) {
				domainInfo = modelService.Domain.Find((sk => sk.CustomerProductLicenseGUID == customerProductLicenseGUID));
				if (domainInfo != null) {
					resultCustomerInfo = modelService.Customers.FindAll((sk => sk.CustomerCode == domainInfo.CustomerCode));
				}
			}
			else {
				domainInfo = modelService.Domain.Find(sk => sk.DomainCode != -1);
				if (domainInfo != null) {
					resultCustomerInfo = modelService.Customers.FindAll((sk => sk.CustomerCode == domainInfo.DomainCode));
				}
			}

			if (resultCustomerInfo != null && resultCustomerInfo.Count > 0) {
				result = result + resultCustomerInfo[0].CompanyName + "|";
				result = result + resultCustomerInfo[0].VAT + "|";
				result = result + resultCustomerInfo[0].FiscalCode + "|";
				result = result + resultCustomerInfo[0].EMail;
			}

			resultCustomerInfo = null;
			domainInfo = null;
			return result;
		}
		#endregion

		#region Socket

		/// <summary>
		/// This value is the threshold used by FindAllConnLost, NumFindAllConnLost,
		/// RequestConnOpenNr and GetRegistrationData case 25.
		/// </summary>
		public void SetMaxTimeKeepAlive(System.TimeSpan maxTime) {
			modelService.MaxTime = maxTime;
		}

		public System.TimeSpan GetMaxTimeKeepAlive() {
			return modelService.MaxTime;
		}

		public List<SocketInfo> FindAllOpenSocket() {
			return modelService.Infos.FindAll((sk => sk.Open == true));
		}

		/// <summary>
		/// Update data about the client who require the open socket
		/// </summary>
		/// <param name="socketID"></param>
		/// <param name="uid"></param>
		/// <param name="wks"></param>
		/// <returns>
		/// Zero if the update is ok 
		/// Negative number in a error
		/// </returns>
		public int UpdateSocket(int socketID, String uid, String wks) {
			// The CONSOLE/CONSOLE pair is searched among open slots before this slot is changed,
			// so it can find this very slot. On a clash the user and workstation are still
			// written, but -2 is kept; a missing slot turns the result into -1, whatever happened
			// before.
			int result = 0;
			if (uid == "CONSOLE" && wks == "CONSOLE" && FindSocketByUidWks(uid, wks) != null) {
				result = -2;
			}
			SocketInfo resultSocketInfo = FindSocketByID(socketID);
			if (resultSocketInfo != null) {
				resultSocketInfo.UserID = uid;
				resultSocketInfo.Workstation = wks;
				if (result != -2) {
					result = 0;//OK, uncheck as console
				}
			}
			else {
				result = -1; //Socket non trovato
			}
			resultSocketInfo = null;
			return result;
		}
		/// <summary>
		/// Opens only a closed slot, resetting the user and workstation, stamping the time and
		/// storing the remote endpoint. An open slot gives -2 and is left as it is, and an unknown
		/// number gives -1.
		/// </summary>
		public int UpdateSocket(int socketNumber, System.String remoteEndPoint) {
			int result = 0;
			SocketInfo resultSocketInfo = FindSocketByID(socketNumber);
			if (resultSocketInfo != null) {
				if (resultSocketInfo.Open == false) {
					resultSocketInfo.DataRichiesta = System.DateTime.Now;
					resultSocketInfo.UserID = System.String.Empty;
					resultSocketInfo.Workstation = System.String.Empty;
					resultSocketInfo.Open = true;
					resultSocketInfo.RemoteHost = remoteEndPoint;
				}
				else {
					result = -2;//socket già aperto
				}
			}
			else {
				result = -1; //Socket non trovato
			}
			resultSocketInfo = null;
			return result;
		}
		public SocketInfo FindSocketByID(int socketID) {
			return modelService.Infos.Find((sk => sk.SocketID == socketID));
		}
		public SocketInfo FindSocketByUidWks(String uid, String wks) {
			return modelService.Infos.Find((sk => sk.Workstation == wks && sk.UserID == uid && sk.Open == true));
		}
		protected bool isValidToken(byte[] token) {
			return true;
		}
		#endregion

		#region Serialize\Deserialize
		/// <summary>
		/// Null input gives null. Otherwise the bytes are read into the shared model type and then
		/// copied by property name into the local CustomerPrimary.
		/// </summary>
		public CustomerPrimary DeserializeCustomerPrimary(Byte[] CustomerPrimaryParam) {
			CustomerPrimary result = null;
			if (CustomerPrimaryParam != null) {
				SOLROTIA.Model.CustomerPrimary model = new SOLROTIA.Model.Methods().DeserializeCustomerPrimary(CustomerPrimaryParam);
				result = new CustomerPrimary();
				ClassCopy(model, result);
				model = null;
			}
			return result;
		}
		public byte[] SerializeCustomerPrimary() {
			SOLROTIA.Model.CustomerPrimary model = new SOLROTIA.Model.CustomerPrimary();
			ClassCopy(modelService.CustomerPrimaryCurrent, model);
			return new SOLROTIA.Model.Methods().SerializeCustomerPrimary(model);
		}

		/// <summary>
		/// Copies each readable property of the deserialized shared model onto the property of the
		/// same name on a new Main. Values are assigned as they are, so list properties are not
		/// converted element by element.
		/// </summary>
		public Main DeserializeModelService(byte[] modelServiceParam) {
			SOLROTIA.Model.Main model = new SOLROTIA.Model.Methods().DeserializeModelShared(modelServiceParam);
			Main result = new Main();
			System.Reflection.PropertyInfo[] properties;

			properties = model.GetType().GetProperties();
			foreach (System.Reflection.PropertyInfo property in properties) {
				if (property.CanRead) {
					System.Reflection.PropertyInfo propertyResult = result.GetType().GetProperty(property.Name);
					if (propertyResult.CanWrite) {
						propertyResult.SetValue(result, property.GetValue(model, null), null);
					}
				}
			}
			model = null;
			return result;
		}
		/// <summary>
		/// Scalar fields are copied one by one and each list is rebuilt element by element in the
		/// shared types through ClassCopy. Only Customers, Products and CustomerPrimaryCurrent are
		/// checked for null, so the other lists must already exist, as they do after Initialize.
		/// </summary>
		public byte[] SerializeModelService() {
			SOLROTIA.Model.Main model = new SOLROTIA.Model.Main();
			model.ServiceStatusFP = modelService.ServiceStatusFP;
			model.ServiceStartTime = modelService.ServiceStartTime;
			model.RequestReceived = modelService.RequestReceived;
			model.RequestQueued = modelService.RequestQueued;
			model.RequestAccepted = modelService.RequestAccepted;
			model.RequestRefused = modelService.RequestRefused;
			model.MaxConnection = modelService.MaxConnection;
			model.Host = modelService.Host;
			model.HostBrowser = modelService.HostBrowser;
			model.LogFullName = modelService.LogFullName;
			model.LocalDB = modelService.LocalDB;
			model.CustomerCode = modelService.CustomerCode;
			model.RequestType = modelService.RequestType;

			model.Requests = new System.Collections.Generic.List<SOLROTIA.Model.SocketRequest>();
			foreach (SocketRequest skFrom in modelService.Requests) {
				SOLROTIA.Model.SocketRequest skTo = new SOLROTIA.Model.SocketRequest();
				SocketRequestCopy(skFrom, skTo);
				model.Requests.Add(skTo);
			}

			model.RequestsQueueConn = new System.Collections.Generic.List<SOLROTIA.Model.SocketRequest>();
			foreach (SocketRequest skFrom in modelService.RequestsQueueConn) {
				SOLROTIA.Model.SocketRequest skTo = new SOLROTIA.Model.SocketRequest();
				SocketRequestCopy(skFrom, skTo);
				model.RequestsQueueConn.Add(skTo);
			}

			model.RequestsQueueModule = new System.Collections.Generic.List<SOLROTIA.Model.SocketRequest>();
			foreach (SocketRequest skFrom in modelService.RequestsQueueModule) {
				SOLROTIA.Model.SocketRequest skTo = new SOLROTIA.Model.SocketRequest();
				SocketRequestCopy(skFrom, skTo);
				model.RequestsQueueModule.Add(skTo);
			}

			model.Infos = new System.Collections.Generic.List<SOLROTIA.Model.SocketInfo>();
			foreach (SocketInfo skFrom in modelService.Infos) {
				SOLROTIA.Model.SocketInfo skTo = new SOLROTIA.Model.SocketInfo();
				SocketInfoCopy(skFrom, skTo);
				model.Infos.Add(skTo);
			}

			model.Modules = new System.Collections.Generic.List<SOLROTIA.Model.ModulesInfo>();
			foreach (ModulesInfo skFrom in modelService.Modules) {
				SOLROTIA.Model.ModulesInfo skTo = new SOLROTIA.Model.ModulesInfo();
				ModulesInfoCopy(skFrom, skTo);
				model.Modules.Add(skTo);
			}

			model.Services = new System.Collections.Generic.List<SOLROTIA.Model.ServicesInfo>();
			foreach (ServicesInfo skFrom in modelService.Services) {
				SOLROTIA.Model.ServicesInfo skTo = new SOLROTIA.Model.ServicesInfo();
				ServicesInfoCopy(skFrom, skTo);
				model.Services.Add(skTo);
			}

			model.Counters = new System.Collections.Generic.List<SOLROTIA.Model.CountersInfo>();
			foreach (CountersInfo skFrom in modelService.Counters) {
				SOLROTIA.Model.CountersInfo skTo = new SOLROTIA.Model.CountersInfo();
				CountersInfoCopy(skFrom, skTo);
				model.Counters.Add(skTo);
			}

			model.Domain = new System.Collections.Generic.List<SOLROTIA.Model.DomainInfo>();
			foreach (DomainInfo skFrom in modelService.Domain) {
				SOLROTIA.Model.DomainInfo skTo = new SOLROTIA.Model.DomainInfo();
				DomainInfoCopy(skFrom, skTo);
				model.Domain.Add(skTo);
			}

			model.Customers = new System.Collections.Generic.List<SOLROTIA.Model.CustomersInfo>();
			if (modelService.Customers != null) {
				foreach (CustomersInfo skFrom in modelService.Customers) {
					SOLROTIA.Model.CustomersInfo skTo = new SOLROTIA.Model.CustomersInfo();
					CustomersInfoCopy(skFrom, skTo);
					model.Customers.Add(skTo);
				}
			}

			model.Products = new System.Collections.Generic.List<SOLROTIA.Model.ProductsInfo>();
			if (modelService.Products != null) {
				foreach (ProductsInfo skFrom in modelService.Products) {
					SOLROTIA.Model.ProductsInfo skTo = new SOLROTIA.Model.ProductsInfo();
					ProductsInfoCopy(skFrom, skTo);
					model.Products.Add(skTo);
				}
			}

			model.CustomerPrimaryCurrent = new SOLROTIA.Model.CustomerPrimary();
			if (modelService.CustomerPrimaryCurrent != null) {
				CustomerPrimaryCopy(modelService.CustomerPrimaryCurrent, model.CustomerPrimaryCurrent);
			}
			
			model.MaxTime = modelService.MaxTime;
			model.NameDB = modelService.NameDB;
			model.NameDBCustomer = modelService.NameDBCustomer;
			IPDPS dpServiceIP = new IPDPS();
			dpServiceIP.HostNameOrAddress = modelService.DPServiceIP.HostNameOrAddress;
			dpServiceIP.HostPort = modelService.DPServiceIP.HostPort;
			model.DPServiceIP = dpServiceIP;
			model.IsServiceLocal = modelService.IsServiceLocal;
			// Auto-update is reported as off whenever the marker file exists, whatever Main holds;
			// SetAutoUpdate creates and deletes that file.
			model.IsAutoUpdate = System.IO.File.Exists(utils.NoAutoUpdateFullName.ToString()) ? false : true;
			model.ServicesTimeout = modelService.ServicesTimeout;

			byte[] result = new SOLROTIA.Model.Methods().SerializeModelShared(model);
			model = null;
			return result;
		}

		/// <summary>
		/// Each of these wrappers only fixes the parameter types; the copy itself is ClassCopy's
		/// property-name matching.
		/// </summary>
		private void SocketRequestCopy(SocketRequest skFrom, SOLROTIA.Model.SocketRequest skTo) {
			ClassCopy(skFrom, skTo);
		}
		private void SocketInfoCopy(SocketInfo skFrom, SOLROTIA.Model.SocketInfo skTo) {
			ClassCopy(skFrom, skTo);
		}
		private void ModulesInfoCopy(ModulesInfo skFrom, SOLROTIA.Model.ModulesInfo skTo) {
			ClassCopy(skFrom, skTo);
		}
		private void ServicesInfoCopy(ServicesInfo skFrom, SOLROTIA.Model.ServicesInfo skTo) {
			ClassCopy(skFrom, skTo);
		}
		private void CountersInfoCopy(CountersInfo skFrom, SOLROTIA.Model.CountersInfo skTo) {
			ClassCopy(skFrom, skTo);
		}
		private void DomainInfoCopy(DomainInfo skFrom, SOLROTIA.Model.DomainInfo skTo) {
			ClassCopy(skFrom, skTo);
		}
		private void CustomersInfoCopy(CustomersInfo skFrom, SOLROTIA.Model.CustomersInfo skTo) {
			ClassCopy(skFrom, skTo);
		}
		private void ProductsInfoCopy(ProductsInfo skFrom, SOLROTIA.Model.ProductsInfo skTo) {
			ClassCopy(skFrom, skTo);
		}
		public void CustomerPrimaryCopy(CustomerPrimary skFrom, SOLROTIA.Model.CustomerPrimary skTo) {
			ClassCopy(skFrom, skTo);
		}

		/// <summary>
		/// Enabling removes the marker file, resetting its attributes to Archive first so a
		/// read-only file can be deleted. Disabling creates the file with a short text. The result
		/// is false only when an exception was caught.
		/// </summary>
		public bool SetAutoUpdate(bool valueAutoUpdate) {
			bool result = false;
			try {
				this.utils.DebugWrite("SetAutoUpdate to:" + valueAutoUpdate.ToString(), true, true);
				if (valueAutoUpdate) {
					if (System.IO.File.Exists(this.utils.NoAutoUpdateFullName.ToString())) {
						System.IO.File.SetAttributes(this.utils.NoAutoUpdateFullName.ToString(), System.IO.FileAttributes.Archive);
						System.IO.File.Delete(this.utils.NoAutoUpdateFullName.ToString());
					}
				}
				else {
					if (!System.IO.File.Exists(this.utils.NoAutoUpdateFullName.ToString())) {
						System.IO.File.AppendAllText(this.utils.NoAutoUpdateFullName.ToString(), "Aggiornamenti automatici del servizio disabilitati");
					}
				}
				result = true;
			}
			catch (Exception ex) {
				this.utils.DebugWrite("SetAutoUpdate Exception:" + ex.Message, true, true);
			}

			return result;
		}

		/// <summary>
		/// Aggiornamento del software
		/// </summary>
		public int SoftwareUpdate(StringBuilder dirJaldavanUncompFullName, String remoteHost) {
			// Result codes: -3 when any of the listed processes is running, -2 when connections
			// are open or the response file cannot be written, -1 on an exception, and 0 when the
			// updater was started.
			this.errorMessage = System.String.Empty;
			int result = 0;

			StringBuilder fileResponseResult = new StringBuilder(System.IO.Path.Combine(dirJaldavanUncompFullName.ToString(), "SOLROTIA.EXE.response"));
			StringBuilder fileLogJaldavan = new StringBuilder(System.IO.Path.Combine(dirJaldavanUncompFullName.ToString(), "Setup.log"));
			StringBuilder message = new StringBuilder();
			try {
				this.utils.DebugWrite("SoftwareUpdate", true, true);

				//Check all process
				if (new CheckIP().IsProcessOpen(constants.DPSnames)) {
					this.utils.DebugWrite("IsProcessOpen True", true, true);
					result = -3;
					message.Append("Alcuni programmi da aggiornare, risultano in esecuzione.");
				}

				//Check open requests
				if (result == 0) {
					bool forceFalse = false;
					this.utils.DebugWrite(System.String.Format("IsRequestConnOpen({0})", forceFalse), true, true);
					if (IsRequestConnOpen(forceFalse)) {
						this.utils.DebugWrite("IsRequestConnOpen True", true, true);
						result = -2;
						message.Append("Esistono delle connessioni aperte.");
					}
					else {
						// An old response file is deleted before the updater starts, so any file
						// left afterwards belongs to this run.
						if (System.IO.File.Exists(fileResponseResult.ToString())) {
							System.IO.File.Delete(fileResponseResult.ToString());
						}
						this.utils.DebugWrite("updateSoftware.Start True", true, true);
						UpdateSoftware updateSoftware = new UpdateSoftware();
						updateSoftware.Utility = this.utils;
						message.Append(updateSoftware.Start(dirJaldavanUncompFullName.ToString()).ToString());
						updateSoftware = null;
					}
				}
			}
			catch (Exception ex) {
				this.utils.DebugWrite("SoftwareUpdate Error message " + ex.Message, true, true);
				result = -1;
				message.Append(ex.Message);
				this.errorMessage = ex.Message;
			}
			// The response file is written even after a failure, so whoever reads it always finds
			// ResultCode and ErrorMessage. A failure here overwrites the result with -2.
			try {
				System.IO.File.WriteAllText(fileResponseResult.ToString(), System.String.Format("[ResponseResult]{0}", System.Environment.NewLine));
				System.IO.File.AppendAllText(fileResponseResult.ToString(), System.String.Format("ResultCode={0}{1}", result.ToString(), System.Environment.NewLine));
				System.IO.File.AppendAllText(fileResponseResult.ToString(), System.String.Format("ErrorMessage={0}{1}", message.ToString(), System.Environment.NewLine));
				
				// Setup.log is overwritten only when the update started and the updater returned
				// some text.
				if (result == 0 && !System.String.IsNullOrEmpty(message.ToString())) {
					System.IO.File.WriteAllText(fileLogJaldavan.ToString(), System.String.Format("[ResponseResult]{0}", System.Environment.NewLine));
					System.IO.File.AppendAllText(fileLogJaldavan.ToString(), System.String.Format("ResultCode={0}{1}", result.ToString(), System.Environment.NewLine));
				}
			}
			catch (Exception ex) {
				this.utils.DebugWrite("Scrittura solrotia.exe.response " + ex.Message, true, true);
				result = -2;
				message.Append(ex.Message);
				this.errorMessage = ex.Message;
			}
			message = null;
			fileResponseResult = null;
			return result;
		}

		/// <summary>
		/// Binary round trip through the shared Proxy type with property-name copying; the XML
		/// variants below use the shared library's object serializer with a file path.
		/// </summary>
		public byte[] SerializeProxy(Proxy modelProxyParam) {
			SOLROTIA.Model.Proxy model = new SOLROTIA.Model.Proxy();
			ClassCopy(modelProxyParam, model);
			return new SOLROTIA.Model.Methods().SerializeProxy(model);
		}

		public Proxy DeserializeProxy(byte[] modelSharedProxyParam) {
			SOLROTIA.Model.Proxy model = new SOLROTIA.Model.Methods().DeserializeProxy(modelSharedProxyParam);
			Proxy result = new Proxy();
			ClassCopy(model, result);
			model = null;
			return result;
		}

		/// <summary>
		/// Passes the local Proxy straight to the serializer without copying it to the shared type,
		/// while DeserializeProxyXML reads back the shared type and then copies it.
		/// </summary>
		public void SerializeProxyXML(Proxy modelProxyParam, StringBuilder fullName) {
			new SOLROTIA.Model.Methods().SerializeObject(modelProxyParam, fullName);
		}

		public Proxy DeserializeProxyXML(StringBuilder fullName) {
			SOLROTIA.Model.Proxy model = (SOLROTIA.Model.Proxy)new SOLROTIA.Model.Methods().DeserializeObject(fullName, typeof(SOLROTIA.Model.Proxy));
			Proxy result = new Proxy();
			ClassCopy(model, result);
			model = null;
			return result;
		}

		/// <summary>
		/// Walks the public properties of the source's runtime type and writes each one to a
		/// writable property of the same name on the target; missing or read-only targets are
		/// skipped. Values are assigned, not cloned, so reference-typed properties end up shared,
		/// and PropertyInfo.SetValue throws if the types do not fit.
		/// </summary>
		private void ClassCopy(Object skFrom, Object skTo) {
			System.Reflection.PropertyInfo[] properties;

			properties = skFrom.GetType().GetProperties();
			foreach (System.Reflection.PropertyInfo property in properties) {
				if (property.CanRead) {
					System.Reflection.PropertyInfo propertyResult = skTo.GetType().GetProperty(property.Name);
					if (propertyResult != null && propertyResult.CanWrite) {
						propertyResult.SetValue(skTo, property.GetValue(skFrom, null), null);
					}
				}
			}
		}

		/// <summary>
		/// Setta la data internal orario locale, orario da connessione DB, orario di richiesta connessione client, orario del server NTP, se esiste una variazione incrementale di rispetto all'orario locale
		/// </summary>
		/// <param name="dt"></param>
		/// <param name="dtClient"></param>
		public void SetInternalDate(System.DateTime dt, System.DateTime dtClient, System.DateTime dtCache) {
			// internalDate becomes the largest of its current value, the local clock, dt,
			// dtClient, dtCache and the NTP date, so it never moves back. For example, if the
			// local clock is an hour behind the stored value and dtClient is two minutes ahead of
			// it, the result is dtClient.
			if (System.DateTime.Now > this.internalDate) {
				this.internalDate = System.DateTime.Now;
			}
			if (dt > this.internalDate) {
				this.internalDate = dt;
			}
			if (dtClient > this.internalDate) {
				this.internalDate = dtClient;
			}
			if (dtCache > this.internalDate) {
				this.internalDate = dtCache;
			}
			if (this.internalDateNTP > this.internalDate) {
				this.internalDate = this.internalDateNTP;
			}
			utils.DebugWrite("id: " + this.internalDate.ToString());
		}

		/// <summary>
		/// Setta la data dell' orario del server NTP
		/// </summary>
		/// <param name="dt"></param>
		public void SetInternalDateNTP(System.DateTime dtNTP) {
			// Only stored here; it takes part in the comparison the next time SetInternalDate
			// runs.
			this.internalDateNTP = dtNTP;
			utils.DebugWrite("id set: " + dtNTP.ToString());
		}
		#endregion

		#region Dispose()
		/// <summary>
		/// Only clears references, so any method that uses the service object or utils after this
		/// throws NullReferenceException.
		/// </summary>
		public void Dispose() {
			modelService = null;
			utils = null;
			constants = null;
		}
		#endregion

		/// <summary>
		/// Writes the value in seconds as plain text to the config file, where GetServicesTimeout
		/// reads it. Failures are only logged, and the in-memory ServicesTimeout is not changed
		/// here.
		/// </summary>
		public void SetServicesTimeout(int servicesTimeout) {
			try {
				System.IO.File.WriteAllText(System.IO.Path.Combine(utils.DirConfigFullName.ToString(), "ServicesTimeout.config"), servicesTimeout.ToString());
			}
			catch(Exception ex) {
				utils.DebugWrite("SetServicesTimeout Exception: " + ex.Message);
			}
			utils.DebugWrite("SetServicesTimeout: " + servicesTimeout.ToString() + " ''");
		}

		public int GetServicesTimeout() {
			// 30 is returned when the file is missing or its content cannot be converted to an
			// integer.
			int result = 30; 

			try {
				if (System.IO.File.Exists(System.IO.Path.Combine(utils.DirConfigFullName.ToString(), "ServicesTimeout.config"))) {
					result = Convert.ToInt32(System.IO.File.ReadAllText(System.IO.Path.Combine(utils.DirConfigFullName.ToString(), "ServicesTimeout.config")));
				}
			}
			catch (Exception ex) {
				utils.DebugWrite("GetServicesTimeout Exception: " + ex.Message);
			}
			utils.DebugWrite("GetServicesTimeout: " + result.ToString() + " ''");
			return result;
		}

		public bool SetRegistryServicesPipeTimeout() {
			bool result = false;
			try {
				// The config value is in seconds and the registry value in milliseconds. For
				// example, 30 becomes 30000, which is also the value assumed when the registry
				// entry is absent.
				int servicesTimeoutTmp = GetServicesTimeout();
				int servicesTimeoutRegistry = 30000;
				int servicesTimeout = servicesTimeoutTmp * 1000;
				// This is the Windows ServicesPipeTimeout value under
				// HKLM\SYSTEM\CurrentControlSet\Control. The key is opened writable, which needs
				// administrative rights; any failure, including a missing parent key, is caught
				// and yields false.
				Microsoft.Win32.RegistryKey adkRegistry64 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM").OpenSubKey("CurrentControlSet").OpenSubKey("Control", true);
				if (adkRegistry64 != null) {
					Object keyObj = adkRegistry64.GetValue("ServicesPipeTimeout");
					if (keyObj != null) {
						servicesTimeoutRegistry = Convert.ToInt32(keyObj);
					}
					// The value is written only when it differs from the stored one, so repeated
					// calls with the same setting leave the registry untouched.
					if (servicesTimeout != servicesTimeoutRegistry) {
						this.utils.DebugWrite("SetValue to ServicesPipeTimeout: " + servicesTimeout.ToString() + " ms");
						adkRegistry64.SetValue("ServicesPipeTimeout", servicesTimeout);
					}
					adkRegistry64.Close();
				}
				result = true;
			}
			catch (Exception ex) {
				this.utils.DebugWrite("SetRegistryServicesPipeTimeout: " + ex.Message);
			}
			return result;
		}
	}
}
