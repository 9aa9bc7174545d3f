/*
 * Handles one decoded client request against the license model and writes back a single encrypted,
 * framed reply on the client's socket. Analyze turns every request except GetDateTime into Suspend
 * when the service is stopped, refreshes the keep-alive time of the matching registered connection
 * for most request types, then switches on the request type, queries or updates
 * ModelServiceMethods and chooses a ResponseTypePlus. It then counts that choice as accepted or
 * refused. SendDataPlus turns the response type into a four-letter token plus the client's
 * identifiers and an optional payload, encrypts it through Serialization using BrandName, wraps it
 * in marker bytes and sends it. Utility, ModelServiceMethods and BrandName must be assigned before
 * Analyze runs, and assigning Utility also reads two flag files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using SOLROTIA.Common;
using DPService.Gateway;
using DPService.Model;

namespace DPService.Presenter
{
	public class Request : IDisposable
	{
		/// <summary>
		/// Passed to every Serialization Crypt and Decrypt call here, so both the socket replies
		/// and the storage file written by WriteDBStorageDetails depend on it.
		/// </summary>
		private string brandName;

		private DPService.Model.Main modelService;

		/// <summary>
		/// Every connection, module, counter and license lookup in Analyze goes through this
		/// object; if it is null, Analyze throws before any reply is sent.
		/// </summary>
		private Methods modelServiceMethods;

		private SOLROTIA.Common.Utils utility;

		private List<ProxyClientAddress> proxyClientAddressList;

		private Random random = null;

		private Serialization serialization;

		/// <summary>
		/// Set only by the Utility setter when the flag file exists. When true, Analyze logs each
		/// request type and SendDataPlus logs each plaintext reply.
		/// </summary>
		private bool debugFP = false;

		/// <summary>
		/// Passed on to AddToUseOfProduct when a module open is accepted or denied; its value is
		/// worked out in the Utility setter.
		/// </summary>
		private bool isCheck = false;

		public string BrandName
		{
			get
			{
				return this.brandName;
			}
			set
			{
				this.brandName = value;
			}
		}

		public DPService.Model.Main ModelService
		{
			get
			{
				return this.modelService;
			}
			set
			{
				this.modelService = value;
			}
		}

		public Methods ModelServiceMethods
		{
			get
			{
				return this.modelServiceMethods;
			}
			set
			{
				this.modelServiceMethods = value;
			}
		}

		public SOLROTIA.Common.Utils Utility
		{
			get
			{
				return this.utility;
			}
			set
			{
				this.utility = value;
				// Flag detection runs only when a non-null utility is assigned; assigning null
				// leaves debugFP and isCheck as they were.
				if (this.utility != null)
				{
					// Only the file's presence matters, not its contents. debugFP is never set
					// back to false, so a later assignment cannot turn the extra logging off.
					if (File.Exists(Path.Combine(utility.DirConfigFullName.ToString(), "debugFP.config")))
					{
						this.debugFP = true;
						this.utility.DebugWrite("debugFP: " + this.debugFP.ToString(), true, true);
					}
					// isCheck ends up false only when the check-alive file exists and its trimmed
					// text is exactly "999". A missing file, any other content or a read failure
					// all leave it true.
					if (File.Exists(this.utility.CheckAliveFullName.ToString()))
					{
						try
						{
							if (File.ReadAllText(this.utility.CheckAliveFullName.ToString()).Trim() == "999")
							{
								this.isCheck = false;
							}
							else
							{
								this.isCheck = true;
							}
						}
						catch (Exception ex)
						{
							// A read failure is logged and falls back to true, the same value used
							// when the file is absent.
							this.utility.DebugWrite("isCheck Exception: " + ex.Message, true, true);
							this.isCheck = true;
						}
					}
					else
					{
						this.isCheck = true;
					}
					this.utility.DebugWrite("isCheck: " + this.isCheck.ToString(), true, true);
				}
			}
		}

		public List<ProxyClientAddress> ProxyClientsAddressList
		{
			get
			{
				return this.proxyClientAddressList;
			}
			set
			{
				this.proxyClientAddressList = value;
			}
		}

		/// <summary>
		/// Only the random source and the serializer are created here; Utility, ModelServiceMethods
		/// and BrandName stay unset until the caller assigns them.
		/// </summary>
		public Request()
		{
			this.random = new Random();
			this.serialization = new Serialization();
		}

		/// <summary>
		/// customerRCA carries a different payload per request type: a customer code for
		/// OpenConnRCA and the primary and sublicense lookups, GUID text for OpenConnInfoRequest,
		/// and integer text for SetCount and SetCountInit. pinCode is read only by the IsValidCheck
		/// cases.
		/// </summary>
		public void Analyze(RequestTypePlus operationTypePlusParam, SocketPacketUP socketData, SocketRequest socketInfo, Byte[] commandByte, StringBuilder customerRCA, StringBuilder pinCode, Boolean isServiceStopped, Boolean isServicePaused)
		{
			RequestTypePlus operatePlus = operationTypePlusParam;
			if (this.debugFP)
			{
				this.utility.DebugWrite(string.Format("Request Analyze:{0}", operatePlus.ToString()), true, true);
			}
			// Both objects are placeholders; the branches that use them overwrite them with the
			// result of a model lookup, and that result may be null.
			SocketRequest socketInfoRemoved = new SocketRequest();
			SocketRequest socketInfoFinded = new SocketRequest();
			// Stays -1 in RequestModuleClose when RemoveModuleGet returns null, which sends the
			// request down the -1 branch and yields CloseConnectionERROR.
			int nrOperation = -1;
			int serverIDSended = 0;
			// A request type with no matching case sends nothing and leaves ERROR here, which
			// falls to the default of the final tally, so neither counter changes.
			ResponseTypePlus howResponse = ResponseTypePlus.ERROR;
			// While stopped, every request except GetDateTime is answered as Suspend, so the
			// client gets a STOP reply carrying the fixed suspension text.
			if(isServiceStopped && operatePlus != RequestTypePlus.GetDateTime)
			{
				operatePlus = RequestTypePlus.Suspend;
			}
			// These five types skip this generic refresh; CheckConnection stamps the new
			// connection itself, and the other four look the connection up by server ID in their
			// own cases. A failed lookup here is only logged and the request still goes ahead.
			if(operatePlus != RequestTypePlus.CheckConnection && operatePlus != RequestTypePlus.CloseConnection && operatePlus != RequestTypePlus.RequestModuleOpen && operatePlus != RequestTypePlus.RequestModuleClose && operatePlus != RequestTypePlus.GetFilesStatus)
			{
				try
				{
					socketInfoFinded = this.modelServiceMethods.FindConnByConn(socketInfo);
					if(socketInfoFinded != null)
					{
						socketInfoFinded.LiveFromDate = DateTime.Now;
						this.utility.DebugWrite("LiveFromDate from " + operatePlus.ToString() + ": " + socketInfoFinded.LiveFromDate.ToString(), true, true);
					}
				}
				catch(Exception ex)
				{
					this.utility.DebugWrite("LiveFromDate Error: " + ex.Message, true, true);
				}
			}
			switch(operatePlus)
			{
				case RequestTypePlus.Suspend:
					{
						this.utility.DebugWrite("--- RequestTypePlus.Suspend ---", true, true);
						howResponse = ResponseTypePlus.ServiceSuspended;
						serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo);
						break;
					}
				// Replies PASS when IsNewInstallation is true and STOP otherwise. Both replies use
				// types that SendDataPlus does not append an extra field to.
				case RequestTypePlus.GetDateTime:
					{
						if(this.modelServiceMethods.IsNewInstallation())
						{
							howResponse = ResponseTypePlus.NewInstallationStatus;
							if(isServiceStopped)
							{
								serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo, "Servizio sospeso.");
							}
							else
							{
								serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo);
							}
						}
						else
						{
							howResponse = ResponseTypePlus.NotNewInstallationStatus;
							if(isServiceStopped)
							{
								serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo, "Servizio sospeso.");
							}
							else
							{
								serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo);
							}
						}
						break;
					}
				// First closes connections idle longer than the maximum keep-alive. If the client
				// already holds a server ID, the entry under that ID is closed too, and only then
				// does the duplicate test run. SendDataPlus assigns a fresh random ServerID for
				// both DUPL and OK. On OK the connection is queued under that ID after the reply
				// has been sent.
				case RequestTypePlus.CheckConnection:
					{
						this.modelServiceMethods.FindAndCloseConnLost(this.modelServiceMethods.GetMaxTimeKeepAlive());
						if(socketInfo.ServerID > 0)
						{
							this.modelServiceMethods.FindAndCloseConnServerID(socketInfo.ServerID);
						}
						if(this.modelServiceMethods.IsConnOpen(socketInfo))
						{
							howResponse = ResponseTypePlus.CheckStatusDUPL;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo);
						}
						else
						{
							howResponse = ResponseTypePlus.CheckStatusOK;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo);
							socketInfo.LiveFromDate = DateTime.Now;
							socketInfo.ServerID = serverIDSended;
							this.modelServiceMethods.AddModuleQueueConn(socketInfo);
						}
						try
						{
							// Failures while syncing the internal dates are swallowed, so they
							// never change the reply that has already been sent.
							this.modelServiceMethods.SetInternalDate(this.utility.getDBStorageDateTime(), socketInfo.CurrentDate, this.utility.getDBDateTime());
						}
						catch
						{
						}
						break;
					}
				// Reuses the installation-status types as its answer: a known server ID gets PASS,
				// an unknown one gets STOP and a log entry with the client's identifiers.
				case RequestTypePlus.GetFilesStatus:
					{
						socketInfoFinded = this.modelServiceMethods.FindConnServerID(socketInfo);
						if(socketInfoFinded != null)
						{
							socketInfoFinded.LiveFromDate = DateTime.Now;
							howResponse = ResponseTypePlus.NewInstallationStatus;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo);
						}
						else
						{
							howResponse = ResponseTypePlus.NotNewInstallationStatus;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo);
							this.LogSocketInfo(socketInfo, ResponseTypePlus.NotNewInstallationStatus.ToString());
						}
						break;
					}
				case RequestTypePlus.CloseConnection:
					{
						// The stored entry is removed from the queue before the CLRS reply is
						// sent. An unknown server ID gets SRVX and is logged.
						socketInfoFinded = this.modelServiceMethods.FindConnServerID(socketInfo);
						if(socketInfoFinded != null)
						{
							howResponse = ResponseTypePlus.CloseStatusOK;
							this.modelServiceMethods.RemoveModuleQueueConn(socketInfoFinded);
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo);
							socketInfoFinded.LiveFromDate = DateTime.Now;
						}
						else
						{
							howResponse = ResponseTypePlus.CloseStatusERROR;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo);
							this.LogSocketInfo(socketInfo, ResponseTypePlus.CloseStatusERROR.ToString());
						}
						break;
					}
				case RequestTypePlus.OpenConnNr:
					{
						// The count goes back as the payload of an INFO reply, for example
						// "INFO;...;3" when three connections are open.
						int connQueueCount = this.modelServiceMethods.NrRequestConnOpen();
						howResponse = ResponseTypePlus.Information;
						serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo, connQueueCount.ToString());
						break;
					}
				case RequestTypePlus.OpenConnRCA:
					{
						string rcainfo = this.modelServiceMethods.RequestConnOpenNr(customerRCA.ToString());
						// Stopped maps to STOP, which carries no extra field, so an empty lookup
						// reaches the client as a bare STOP without the empty string.
						if(string.IsNullOrEmpty(rcainfo))
						{
							howResponse = ResponseTypePlus.Stopped;
						}
						else
						{
							howResponse = ResponseTypePlus.Information;
						}
						serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo, rcainfo);
						break;
					}
				case RequestTypePlus.OpenConnVersion:
					{
						this.utility.DebugWrite("Start OpenConnVersion", true, true);
						string versioninfo = string.Empty;
						// getVersion can throw on file access; any exception becomes a STOP reply
						// instead of leaving the client without an answer.
						try
						{
							versioninfo = this.getVersion("Version");
							if(string.IsNullOrEmpty(versioninfo))
							{
								howResponse = ResponseTypePlus.Stopped;
								versioninfo = string.Empty;
							}
							else
							{
								howResponse = ResponseTypePlus.Information;
							}
						}
						catch
						{
							howResponse = ResponseTypePlus.Stopped;
							versioninfo = string.Empty;
						}
						serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo, versioninfo);
						this.utility.DebugWrite("End OpenConnVersion", true, true);
						break;
					}
				case RequestTypePlus.OpenConnPackages:
					{
						string packagesInfo = this.modelServiceMethods.GetIdentificativi();
						howResponse = ResponseTypePlus.CommandSuccessfull;
						serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo, packagesInfo);
						break;
					}
				case RequestTypePlus.OpenConnHosterRCA:
					{
						string hosterInfo = this.modelServiceMethods.FindHoster();
						howResponse = ResponseTypePlus.Information;
						serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo, hosterInfo);
						break;
					}
				case RequestTypePlus.OpenConnPrimaryRCARequest:
					{
						string primaryInfo = this.modelServiceMethods.FindPrimary(customerRCA.ToString(), socketInfo.PackageCode);
						howResponse = ResponseTypePlus.Information;
						serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo, primaryInfo);
						break;
					}
				case RequestTypePlus.OpenConnSublicenseRequest:
					{
						string subInfo = this.modelServiceMethods.FindSubLicense(customerRCA.ToString(), socketInfo.PackageCode);
						howResponse = ResponseTypePlus.Information;
						serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo, subInfo);
						break;
					}
				case RequestTypePlus.OpenConnInfoRequest:
					{
						// The Guid constructor throws FormatException when customerRCA is not GUID
						// text. Nothing here catches it, so Analyze throws and no reply is sent.
						Guid CustomerProductLicenseGUID = new Guid(customerRCA.ToString());
						string info = this.modelServiceMethods.FindInfo(CustomerProductLicenseGUID);
						howResponse = ResponseTypePlus.Information;
						serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo, info);
						break;
					}
				case RequestTypePlus.RequestModuleOpen:
					{
						// Only a connection already registered by CheckConnection under this
						// server ID may open a module; otherwise the reply is SRVX and the attempt
						// is logged.
						socketInfoFinded = this.modelServiceMethods.FindConnServerID(socketInfo);
						if(socketInfoFinded != null)
						{
							try
							{
								socketInfoFinded.LiveFromDate = DateTime.Now;
								nrOperation = this.modelServiceMethods.AddModule(socketInfo.CustomerProductLicenseGUID, socketInfo.PackageCode, socketInfo.ProgressivoModulo, socketInfo.LivelloModulo);
								// AddModule returning 0 means the module was added. The reply is
								// sent before the module is queued, and the use is recorded as
								// ALIVE; failures while recording are ignored.
								if(nrOperation == 0)
								{
									howResponse = ResponseTypePlus.RequestAccepted;
									serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, howResponse, socketInfo);
									this.modelServiceMethods.AddModuleQueueModule(socketInfo);
									try
									{
										this.utility.AddToUseOfProduct("ALIVE", socketInfo.CustomerProductLicenseGUID.ToString(), socketInfo.CustomerCode.ToString(), socketInfo.PackageCode, socketInfo.ProgressivoModulo.ToString(), this.isCheck);
									}
									catch
									{
									}
								}
								else
								{
									// Any non-zero result first purges stale connections and then
									// replies STOP. The denial is recorded as DENIED with the same
									// isCheck flag.
									howResponse = ResponseTypePlus.OpenConnectionAlreadyOpened;
									this.modelServiceMethods.FindAndCloseConnLost(this.modelServiceMethods.GetMaxTimeKeepAlive());
									serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.OpenConnectionAlreadyOpened, socketInfo);
									try
									{
										this.utility.AddToUseOfProduct("DENIED", socketInfo.CustomerProductLicenseGUID.ToString(), socketInfo.CustomerCode.ToString(), socketInfo.PackageCode, socketInfo.ProgressivoModulo.ToString(), this.isCheck);
									}
									catch
									{
									}
								}
								try
								{
									// Both calls run after either outcome, accepted or denied, and
									// in this order; failures are ignored.
									this.utility.SetSSetToSend(socketInfo.CustomerProductLicenseGUID.ToString(), false);
									this.utility.SetSSetToSend(socketInfo.CustomerProductLicenseGUID.ToString(), true);
								}
								catch
								{
								}
							}
							catch(Exception ex)
							{
								// An exception anywhere in the open sequence is answered as
								// OpenConnectionAlreadyOpened, so the client sees the same STOP
								// reply as a refused open.
								this.utility.DebugWrite("Request Module Cache Error Check : " + ex.Message, true, true);
								howResponse = ResponseTypePlus.OpenConnectionAlreadyOpened;
								serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.OpenConnectionAlreadyOpened, socketInfo);
							}
						}
						else
						{
							howResponse = ResponseTypePlus.OpenConnectionNotAllowed;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.OpenConnectionNotAllowed, socketInfo);
							this.LogSocketInfo(socketInfo, ResponseTypePlus.OpenConnectionNotAllowed.ToString());
						}
						break;
					}
				case RequestTypePlus.RequestModuleClose:
					{
						socketInfoFinded = this.modelServiceMethods.FindConnServerID(socketInfo);
						if(socketInfoFinded != null)
						{
							socketInfoFinded.LiveFromDate = DateTime.Now;
							// RemoveModuleGet returns the stored entry; RemoveModuleCheck runs
							// only when that entry exists.
							socketInfoRemoved = this.modelServiceMethods.RemoveModuleGet(socketInfo);
							if(socketInfoRemoved != null)
							{
								nrOperation = this.modelServiceMethods.RemoveModuleCheck(socketInfo);
							}
							else
							{
								// This -4 is overwritten when the -1 branch below sends its reply,
								// so it never reaches the caller's tally.
								serverIDSended = -4;
							}
							// Mapping of the model's codes: 0 becomes PASS, -1 and -2 become STOP,
							// and -3 becomes SRVX. Any other code sends no reply and leaves
							// howResponse as ERROR.
							switch(nrOperation)
							{
							case 0:
								{
									howResponse = ResponseTypePlus.CloseConnectionOK;
									// The queue removal uses the stored entry returned by
									// RemoveModuleGet, not the incoming request object.
									this.modelServiceMethods.RemoveModuleQueueModule(socketInfoRemoved);
									serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.CloseConnectionOK, socketInfo);
									break;
								}
							case -1:
								{
									howResponse = ResponseTypePlus.CloseConnectionERROR;
									serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.CloseConnectionERROR, socketInfo);
									break;
								}
							case -2:
								{
									howResponse = ResponseTypePlus.CloseConnectionERROR;
									serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.CloseConnectionERROR, socketInfo);
									break;
								}
							case -3:
								{
									howResponse = ResponseTypePlus.CloseConnectionNotAllowed;
									serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.CloseConnectionNotAllowed, socketInfo);
									break;
								}
							default:
								{
									break;
								}
							}
						}
						else
						{
							howResponse = ResponseTypePlus.CloseConnectionNotAllowed;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.CloseConnectionNotAllowed, socketInfo);
							this.LogSocketInfo(socketInfo, ResponseTypePlus.CloseConnectionNotAllowed.ToString());
						}
						break;
					}
				case RequestTypePlus.RequestRegistrationData:
					{
						string CustomerData = null;
						// From here to the counter cases, each lookup follows one pattern: a
						// non-null string goes back as the extra field of an INFO reply, and null
						// gives the matching error type, which SendDataPlus sends as STOP.
						CustomerData = this.modelServiceMethods.GetRegistrationData(socketInfo.CustomerProductLicenseGUID, socketInfo.ProgressivoModulo);
						if(CustomerData != null)
						{
							howResponse = ResponseTypePlus.RegistrationData;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.RegistrationData, socketInfo, CustomerData);
						}
						else
						{
							howResponse = ResponseTypePlus.RegistrationDataError;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.RegistrationDataError, socketInfo);
						}
						break;
					}
				case RequestTypePlus.RequestEndDate:
					{
						string EndDate = null;
						EndDate = this.modelServiceMethods.GetEndDate(socketInfo.CustomerProductLicenseGUID, socketInfo.PackageCode);
						if(EndDate != null)
						{
							howResponse = ResponseTypePlus.EndDate;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.EndDate, socketInfo, EndDate);
						}
						else
						{
							howResponse = ResponseTypePlus.EndDateError;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.EndDateError, socketInfo);
						}
						break;
					}
				case RequestTypePlus.RequestModuleStartDate:
					{
						string ModuleStartDate = null;
						ModuleStartDate = this.modelServiceMethods.GetModuleStartDate(socketInfo.CustomerProductLicenseGUID, socketInfo.PackageCode, socketInfo.ProgressivoModulo);
						if(ModuleStartDate != null)
						{
							howResponse = ResponseTypePlus.ModuleStartDate;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.ModuleStartDate, socketInfo, ModuleStartDate);
						}
						else
						{
							howResponse = ResponseTypePlus.ModuleStartDateError;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.ModuleStartDateError, socketInfo);
						}
						break;
					}
				case RequestTypePlus.RequestEndTime:
					{
						string ModuleEndDate = null;
						ModuleEndDate = this.modelServiceMethods.GetModuleEndDate(socketInfo.CustomerProductLicenseGUID, socketInfo.PackageCode, socketInfo.ProgressivoModulo);
						if(ModuleEndDate != null)
						{
							howResponse = ResponseTypePlus.EndTime;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.EndTime, socketInfo, ModuleEndDate);
						}
						else
						{
							howResponse = ResponseTypePlus.EndTimeError;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.EndTimeError, socketInfo);
						}
						break;
					}
				case RequestTypePlus.RequestCount:
				case RequestTypePlus.RequestCountInit:
				case RequestTypePlus.RequestRemoteCount:
					{
						string ModuleCount = null;
						// The three counter requests share one model call; operatePlus is passed
						// through so the model can tell them apart.
						ModuleCount = this.modelServiceMethods.GetModuleCounter(operatePlus, socketInfo.CustomerProductLicenseGUID, socketInfo.PackageCode, socketInfo.ProgressivoModulo);
						if(ModuleCount != null)
						{
							howResponse = ResponseTypePlus.ModuleCount;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.ModuleCount, socketInfo, ModuleCount);
						}
						else
						{
							howResponse = ResponseTypePlus.ModuleCountError;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.ModuleCountError, socketInfo);
						}
						break;
					}
				case RequestTypePlus.SetCount:
					{
						// Convert.ToInt32 throws on non-numeric text or values outside the Int32
						// range, and nothing catches it, so no reply is sent in that case.
						int UdpCount = Convert.ToInt32(customerRCA.ToString());
						SOLROTIA.Model.ResponseC getDBStorage = new SOLROTIA.Model.ResponseC();
						// The storage file is read whole, decrypted with brandName and
						// deserialized. When the file is absent, an empty ResponseC is passed
						// instead.
						if(File.Exists(utility.DBStorageFullName.ToString()))
						{
							FileInfo fi = new FileInfo(utility.DBStorageFullName.ToString());
							// Convert.ToInt32 throws OverflowException for a file larger than
							// Int32.MaxValue bytes.
							int size = Convert.ToInt32(fi.Length);
							Byte[] byteArray = new Byte[size];
							using(BinaryReader r = new BinaryReader(File.Open(fi.FullName, FileMode.Open)))
							{
								byteArray = r.ReadBytes(size);
								r.Close();
							}
							getDBStorage = new SOLROTIA.Model.Methods().DeserializeResponseStorage(this.serialization.Decrypt(byteArray, this.brandName));
							byteArray = null;
						}
						// SetModuleCounter returns the updated storage bytes, or null on refusal.
						// Those bytes replace the file, and a failed write is swallowed, so the
						// client still gets PASS.
						Byte[] UdpCounter = this.modelServiceMethods.SetModuleCounter(operatePlus, socketInfo.CustomerProductLicenseGUID, socketInfo.PackageCode, socketInfo.ProgressivoModulo, UdpCount, getDBStorage);
						if(UdpCounter != null)
						{
							try
							{
								this.WriteDBStorageDetails(UdpCounter);
							}
							catch
							{
							}
							// howResponse records ModuleCount while the wire reply is PASS. The
							// final tally reads howResponse, so a successful set leaves the
							// accepted counter unchanged.
							howResponse = ResponseTypePlus.ModuleCount;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.RequestAccepted, socketInfo);
						}
						else
						{
							howResponse = ResponseTypePlus.ModuleCountError;
							// A refused set is reported on the wire as
							// OpenConnectionAlreadyOpened, which sends STOP, and is tallied as
							// refused through ModuleCountError.
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.OpenConnectionAlreadyOpened, socketInfo);
						}
						getDBStorage = null;
						break;
					}
				case RequestTypePlus.SetCountInit:
					{
						// Same read, update and write-back flow as SetCount, but through
						// SetModuleCounterInit; the same parse and size exceptions apply.
						int InitCount = Convert.ToInt32(customerRCA.ToString());
						SOLROTIA.Model.ResponseC getDBStorage = new SOLROTIA.Model.ResponseC();
						if(File.Exists(utility.DBStorageFullName.ToString()))
						{
							FileInfo fi = new FileInfo(utility.DBStorageFullName.ToString());
							int size = Convert.ToInt32(fi.Length);
							Byte[] byteArray = new Byte[size];
							using(BinaryReader r = new BinaryReader(File.Open(fi.FullName, FileMode.Open)))
							{
								byteArray = r.ReadBytes(size);
								r.Close();
							}
							getDBStorage = new SOLROTIA.Model.Methods().DeserializeResponseStorage(this.serialization.Decrypt(byteArray, this.brandName));
							byteArray = null;
						}
						Byte[] InitCounter = this.modelServiceMethods.SetModuleCounterInit(operatePlus, socketInfo.CustomerProductLicenseGUID, socketInfo.PackageCode, socketInfo.ProgressivoModulo, InitCount, getDBStorage);
						if(InitCounter != null)
						{
							try
							{
								this.WriteDBStorageDetails(InitCounter);
							}
							catch
							{
							}
							howResponse = ResponseTypePlus.ModuleCount;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.RequestAccepted, socketInfo);
						}
						else
						{
							howResponse = ResponseTypePlus.ModuleCountError;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.OpenConnectionAlreadyOpened, socketInfo);
						}
						getDBStorage = null;
						break;
					}
				case RequestTypePlus.RequestModuleLevel:
					{
						string ModuleLevel = this.modelServiceMethods.GetModulLevel(socketInfo.CustomerProductLicenseGUID, socketInfo.PackageCode, socketInfo.ProgressivoModulo, true);
						if(ModuleLevel != null)
						{
							howResponse = ResponseTypePlus.ModuleLevel;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.ModuleLevel, socketInfo, ModuleLevel);
						}
						else
						{
							howResponse = ResponseTypePlus.ModuleLevelError;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.ModuleLevelError, socketInfo);
						}
						break;
					}
				case RequestTypePlus.RequestModuleEnabled:
					{
						string ModuleEnabled = this.modelServiceMethods.GetServiceEnabled(socketInfo.CustomerProductLicenseGUID, socketInfo.PackageCode, socketInfo.ProgressivoModulo);
						if(ModuleEnabled != null)
						{
							howResponse = ResponseTypePlus.ModuleEnabled;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.ModuleEnabled, socketInfo, ModuleEnabled);
						}
						else
						{
							howResponse = ResponseTypePlus.ModuleEnabledError;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.ModuleEnabledError, socketInfo);
						}
						break;
					}
				case RequestTypePlus.RequestWksNum:
					{
						// Both outcomes use the ModuleEnabled response types, so the wire token is
						// INFO or STOP and the tally counts the result as ModuleEnabled.
						string ModuleWks = this.modelServiceMethods.GetWksNum(socketInfo.CustomerProductLicenseGUID, socketInfo.PackageCode, socketInfo.ProgressivoModulo);
						if(ModuleWks != null)
						{
							howResponse = ResponseTypePlus.ModuleEnabled;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.ModuleEnabled, socketInfo, ModuleWks);
						}
						else
						{
							howResponse = ResponseTypePlus.ModuleEnabledError;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.ModuleEnabledError, socketInfo);
						}
						break;
					}
				case RequestTypePlus.RequestModuleCounters:
					{
						string ModuleCounters = this.modelServiceMethods.GetCounters(socketInfo.CustomerProductLicenseGUID, socketInfo.PackageCode, socketInfo.ProgressivoModulo);
						if(ModuleCounters != null)
						{
							howResponse = ResponseTypePlus.ModuleCounters;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.ModuleCounters, socketInfo, ModuleCounters);
						}
						else
						{
							howResponse = ResponseTypePlus.ModuleCountersError;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.ModuleCountersError, socketInfo);
						}
						break;
					}
				case RequestTypePlus.RequestIsValidCheck:
				case RequestTypePlus.RequestIsValidCheckRegistered:
					{
						// Both request variants run the same PIN check and answer PASS when it
						// holds and STOP when it fails.
						if(modelServiceMethods.isValidCheck(socketInfo.CustomerProductLicenseGUID, pinCode.ToString()))
						{
							howResponse = ResponseTypePlus.RequestIsValidCheckTrue;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.RequestIsValidCheckTrue, socketInfo);
						}
						else
						{
							howResponse = ResponseTypePlus.RequestIsValidCheckFalse;
							serverIDSended = this.SendDataPlus(socketData.CurrentSocket, commandByte, ResponseTypePlus.RequestIsValidCheckFalse, socketInfo);
						}
						break;
					}
			}
			// Tallies the chosen response type. The Information, Stopped, installation-status,
			// ServiceSuspended, ModuleCount and ERROR types appear in neither list, so they change
			// no counter.
			switch(howResponse)
			{
				case ResponseTypePlus.ServiceStarted:
				case ResponseTypePlus.CheckStatusOK:
				case ResponseTypePlus.RequestAccepted:
				case ResponseTypePlus.CloseConnectionOK:
				case ResponseTypePlus.RegistrationData:
				case ResponseTypePlus.EndDate:
				case ResponseTypePlus.WksNum:
				case ResponseTypePlus.ModuleLevel:
				case ResponseTypePlus.ModuleEnabled:
				case ResponseTypePlus.ModuleCounters:
				case ResponseTypePlus.ModuleStartDate:
				case ResponseTypePlus.EndTime:
					{
						this.modelServiceMethods.RequestAcceptedAdd();
						break;
					}
				case ResponseTypePlus.ServiceNotStarted:
				case ResponseTypePlus.CheckStatusERROR:
				case ResponseTypePlus.CheckStatusDUPL:
				case ResponseTypePlus.OpenConnectionAlreadyOpened:
				case ResponseTypePlus.OpenConnectionNotAllowed:
				case ResponseTypePlus.CloseConnectionERROR:
				case ResponseTypePlus.CloseConnectionNotAllowed:
				case ResponseTypePlus.CloseStatusOK:
				case ResponseTypePlus.CloseStatusERROR:
				case ResponseTypePlus.RegistrationDataError:
				case ResponseTypePlus.EndDateError:
				case ResponseTypePlus.WksNumError:
				case ResponseTypePlus.ModuleLevelError:
				case ResponseTypePlus.ModuleEnabledError:
				case ResponseTypePlus.ModuleCountersError:
				case ResponseTypePlus.ModuleCountError:
					{
						this.modelServiceMethods.RequestRefusedAdd();
						break;
					}
				default:
					{
						break;
					}
			}
		}

		/// <summary>
		/// Every exception is swallowed, for example from a null field's ToString, so logging
		/// cannot break the reply path that calls it.
		/// </summary>
		private void LogSocketInfo(SocketRequest socketInfoLog, string title)
		{
			try
			{
				this.utility.DebugWrite(string.Format("*** " + title + "*** -> CustomerProductLicenseGUID: {0}, HardwareID: {1}, SessionID: {2}, RemoteHost: {3}, ServerID: {4}, WindowUser: {5}, WsID: {6}", socketInfoLog.CustomerProductLicenseGUID.ToString(), socketInfoLog.HardwareID.ToString(), socketInfoLog.SessionID.ToString(), socketInfoLog.RemoteHost.ToString(), socketInfoLog.ServerID.ToString(), socketInfoLog.WindowUser.ToString(), socketInfoLog.WsID.ToString()), true, true);
			}
			catch
			{
			}
		}

		public Int32 SendDataPlus(Socket currentSocketInput, Byte[] commandByte, ResponseTypePlus howResponseType, SocketRequest socketInfo)
		{
			// Sends a reply with no extra field; for INFO types SendDataPlus turns the missing
			// value into an empty trailing field.
			return this.SendDataPlus(currentSocketInput, commandByte, howResponseType, socketInfo, null);
		}

		/// <summary>
		/// The plaintext reply is TOKEN;HardwareID;RandomID;ProgClient;ServerID, with one more
		/// field for INFO types or ServiceSuspended. For example, CheckStatusOK with HardwareID
		/// "H1", RandomID 7, ProgClient 2 and a new ServerID of 12345 gives "GOON;H1;7;2;12345". A
		/// type in no token list leaves the token empty, so the text starts with ";".
		/// </summary>
		public Int32 SendDataPlus(Socket currentSocketInput, Byte[] commandByte, ResponseTypePlus howResponseType, SocketRequest socketInfo, String extraValue)
		{
			StringBuilder responseString = new StringBuilder();
			ASCIIEncoding asciiEncoding = new ASCIIEncoding();
			switch(howResponseType)
			{
				case ResponseTypePlus.CheckStatusOK:
					{
						responseString.Append("GOON");
						break;
					}
				case ResponseTypePlus.CheckStatusERROR:
					{
						responseString.Append("NIET");
						break;
					}
				case ResponseTypePlus.CheckStatusDUPL:
					{
						responseString.Append("DUPL");
						break;
					}
				case ResponseTypePlus.CloseStatusOK:
					{
						responseString.Append("CLRS");
						break;
					}
				case ResponseTypePlus.OpenConnectionNotAllowed:
				case ResponseTypePlus.CloseConnectionNotAllowed:
				case ResponseTypePlus.CloseStatusERROR:
					{
						responseString.Append("SRVX");
						break;
					}
				case ResponseTypePlus.RequestAccepted:
				case ResponseTypePlus.CloseConnectionOK:
				case ResponseTypePlus.NewInstallationStatus:
				case ResponseTypePlus.RequestIsValidCheckTrue:
					{
						responseString.Append("PASS");
						break;
					}
				case ResponseTypePlus.CommandSuccessfull:
				case ResponseTypePlus.Information:
				case ResponseTypePlus.ServerInfo:
				case ResponseTypePlus.ClientInfo:
				case ResponseTypePlus.LicenseInfo:
				case ResponseTypePlus.RegistrationData:
				case ResponseTypePlus.EndDate:
				case ResponseTypePlus.WksNum:
				case ResponseTypePlus.ModuleLevel:
				case ResponseTypePlus.ModuleEnabled:
				case ResponseTypePlus.ModuleCounters:
				case ResponseTypePlus.FilesStatus:
				case ResponseTypePlus.InstallationDescription:
				case ResponseTypePlus.ModuleStartDate:
				case ResponseTypePlus.EndTime:
				case ResponseTypePlus.ModuleCount:
					{
						responseString.Append("INFO");
						break;
					}
				case ResponseTypePlus.CommandFailed:
				case ResponseTypePlus.Stopped:
				case ResponseTypePlus.OpenConnectionAlreadyOpened:
				case ResponseTypePlus.CloseConnectionERROR:
				case ResponseTypePlus.RegistrationDataError:
				case ResponseTypePlus.EndDateError:
				case ResponseTypePlus.WksNumError:
				case ResponseTypePlus.ModuleLevelError:
				case ResponseTypePlus.ModuleEnabledError:
				case ResponseTypePlus.ModuleCountersError:
				case ResponseTypePlus.FilesStatusError:
				case ResponseTypePlus.NotNewInstallationStatus:
				case ResponseTypePlus.ModuleStartDateError:
				case ResponseTypePlus.EndTimeError:
				case ResponseTypePlus.RequestIsValidCheckFalse:
				case ResponseTypePlus.ServiceSuspended:
				case ResponseTypePlus.ModuleCountError:
					{
						responseString.Append("STOP");
						break;
					}
				default:
					{
						break;
					}
			}
			// Only the three CheckStatus types get a new ServerID. It is written into socketInfo,
			// so both the caller's object and the return value carry it.
			if(howResponseType == ResponseTypePlus.CheckStatusOK || howResponseType == ResponseTypePlus.CheckStatusERROR || howResponseType == ResponseTypePlus.CheckStatusDUPL)
			{
				int randomServerID = NextServerID();
				socketInfo.ServerID = randomServerID;
			}
			responseString.AppendFormat(";{0};{1};{2};{3}", socketInfo.HardwareID, socketInfo.RandomID, socketInfo.ProgClient, socketInfo.ServerID);
			// The extra field is appended only for the same types that map to INFO. A null value
			// becomes an empty field, so such replies always end with a separator followed by the
			// payload.
			if(howResponseType == ResponseTypePlus.CommandSuccessfull || howResponseType == ResponseTypePlus.Information || howResponseType == ResponseTypePlus.ServerInfo || howResponseType == ResponseTypePlus.ClientInfo || howResponseType == ResponseTypePlus.LicenseInfo || howResponseType == ResponseTypePlus.RegistrationData || howResponseType == ResponseTypePlus.EndDate || howResponseType == ResponseTypePlus.WksNum || howResponseType == ResponseTypePlus.ModuleLevel || howResponseType == ResponseTypePlus.ModuleEnabled || howResponseType == ResponseTypePlus.ModuleCounters || howResponseType == ResponseTypePlus.FilesStatus || howResponseType == ResponseTypePlus.InstallationDescription || howResponseType == ResponseTypePlus.ModuleStartDate || howResponseType == ResponseTypePlus.EndTime || howResponseType == ResponseTypePlus.ModuleCount)
			{
				if(extraValue != null)
				{
					responseString.AppendFormat(";{0}", extraValue);
				}
				else
				{
					responseString.AppendFormat(";{0}", string.Empty);
				}
			}
			// ServiceSuspended replies always carry this fixed text as their last field, whatever
			// extraValue was passed.
			if(howResponseType == ResponseTypePlus.ServiceSuspended)
			{
				responseString.AppendFormat(";{0}", "Servizio sospeso.");
			}
			// ASCIIEncoding replaces every non-ASCII character with '?', so payload text outside
			// ASCII reaches the client altered.
			Byte[] responseByte = asciiEncoding.GetBytes(responseString.ToString());
			Byte[] responseByteCrypted = this.serialization.Crypt(responseByte, this.brandName);
			Byte[] responseByteCryptedForSign = new Byte[responseByteCrypted.Length];
			Array.Copy(responseByteCrypted, 0, responseByteCryptedForSign, 0, responseByteCrypted.Length);
			// The frame is 4 bytes longer than the ciphertext, with 255 and 254 before it and
			// again after it. For example, 10 encrypted bytes give a 14-byte frame with markers at
			// indexes 0, 1, 12 and 13 and the ciphertext at 2 through 11.
			Byte[] responseByteCryptedSigned = new Byte[responseByteCryptedForSign.Length + 4];
			responseByteCryptedSigned[0] = byte.Parse("255");
			responseByteCryptedSigned[1] = byte.Parse("254");
			responseByteCryptedSigned[responseByteCryptedSigned.Length - 2] = byte.Parse("255");
			responseByteCryptedSigned[responseByteCryptedSigned.Length - 1] = byte.Parse("254");
			Array.Copy(responseByteCryptedForSign, 0, responseByteCryptedSigned, 2, responseByteCryptedForSign.Length);
			try
			{
				// A null socket or a send failure is only logged. The method still returns the
				// ServerID, so callers cannot tell whether the reply left.
				if(currentSocketInput != null)
				{
					currentSocketInput.Send(responseByteCryptedSigned);
				}
				else
				{
					this.utility.DebugWrite("SendDataPlus Error : CurrentSocket non istanziato.", true, true);
				}
			}
			catch(Exception ex)
			{
				this.utility.DebugWrite("SendDataPlus Error : " + ex.Message, true, true);
			}
			// Logs the plaintext reply, before encryption, only when the debug flag file was
			// present.
			if(this.debugFP)
			{
				this.utility.DebugWrite(string.Format("SendDataPlus:{0}", responseString.ToString()), true, true);
			}
			responseByte = null;
			responseByteCrypted = null;
			responseByteCryptedForSign = null;
			responseByteCryptedSigned = null;
			// Returns either the fresh ID assigned above or the ID the client already carried.
			return socketInfo.ServerID;
		}

		/// <summary>
		/// Draws four bytes from the cryptographic generator and clears the sign bit, giving 0
		/// through Int32.MaxValue. Int32.MaxValue itself is redrawn, for example when the bytes are
		/// FF FF FF FF (-1 masked to Int32.MaxValue). The result lies between 0 and 2147483646, and
		/// 0 is possible.
		/// </summary>
		private static int NextServerID()
		{
			byte[] buffer = new byte[4];
			int value;
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				do
				{
					rng.GetBytes(buffer);
					value = BitConverter.ToInt32(buffer, 0) & Int32.MaxValue;
				}
				while (value == Int32.MaxValue);
			}
			return value;
		}

		/// <summary>
		/// FileMode.Create replaces the whole storage file with the encrypted bytes, in the same
		/// form that SetCount and SetCountInit decrypt when they read it back.
		/// </summary>
		private void WriteDBStorageDetails(Byte[] responseByte)
		{
			using(FileStream fs = new FileStream(this.getDBStorageFullName().ToString(), FileMode.Create))
			{
				using(BinaryWriter w = new BinaryWriter(fs))
				{
					w.Write(new Serialization().Crypt(responseByte, this.brandName));
					w.Flush();
					w.Close();
				}
			}
		}

		public StringBuilder getDBStorageFullName()
		{
			// Returns the utility's own StringBuilder rather than a copy; this throws if Utility
			// was never assigned.
			return this.utility.DBStorageFullName;
		}

		/// <summary>
		/// Looks next to the executing assembly. VersionUpd.txt wins when both files exist because
		/// it is checked second. The first line starting with key followed by "=", in any letter
		/// case, supplies the text between the first and second "=", trimmed; for example
		/// "VERSION=4.1.0" gives "4.1.0". No file or no matching line gives null.
		/// </summary>
		private string getVersion(string key)
		{
			string resultValue = null;
			FileInfo fileInfoExe = new FileInfo(Assembly.GetExecutingAssembly().Location);
			string pathFile = Path.Combine(fileInfoExe.DirectoryName, "Version.txt");
			string pathFileUpd = Path.Combine(fileInfoExe.DirectoryName, "VersionUpd.txt");
			string foundFile = null;
			if(File.Exists(pathFile))
			{
				foundFile = pathFile;
			}
			if(File.Exists(pathFileUpd))
			{
				foundFile = pathFileUpd;
			}
			if(!string.IsNullOrEmpty(foundFile))
			{
				string[] rows = File.ReadAllLines(foundFile);
				if(rows != null && rows.Length > 0)
				{
					foreach(string row in rows)
					{
						if(row.StartsWith(key + "=", StringComparison.InvariantCultureIgnoreCase))
						{
							resultValue = row.Split('=')[1].Trim();
							break;
						}
					}
				}
			}
			return resultValue;
		}

		/// <summary>
		/// Disposes the serializer and drops both references. A second call does nothing, since
		/// both fields are null after the first.
		/// </summary>
		public void Dispose()
		{
			if (this.random != null)
			{
				this.random = null;
			}
			if (this.serialization != null)
			{
				this.serialization.Dispose();
				this.serialization = null;
			}
		}
	}
}
