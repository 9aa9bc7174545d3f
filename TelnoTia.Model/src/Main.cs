/*
 * Holds the runtime state of a service and its monitor: request counters, connection limits, host
 * names, request queues, lists of modules, services, counters, domains, customers and products,
 * plus database, proxy and protection-server settings. Most setters publish changes through one
 * property-changed event whose arguments carry the property name and new value. Setters fall into
 * three groups: some raise only when the value differs, some raise on every assignment, and a few
 * never raise. DPServiceIP also resolves its host and updates IsServiceLocal, which raises its own
 * event first.
 */
namespace TelnoTia.Model
{
	using System;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using System.Net;
	using System.Net.Sockets;

	using SOLROTIA.Common;
	using SOLROTIA.Common.Data;

	/// <summary>
	/// Descrizione di riepilogo per Main.
	/// </summary>
	public class Main
	{
		private string serviceStatusFP;
		private DateTime serviceStartTime;
		/// <summary>
		/// Request counters are replaced, not incremented, by their setters, and each change raises
		/// one event carrying the new count.
		/// </summary>
		private int requestReceived;
		private int requestQueued;
		private int requestAccepted;
		private int requestRefused;
		private int maxConnection;
		private string host;
		private string hostBrowser;
		private string logFullName;
		private string localDB;
		private string customerCode, requestType;
		/// <summary>
		/// Requests is stored silently, while the two queue lists raise events when replaced.
		/// </summary>
		private List <SocketRequest> requests, requestsQueueConn, requestsQueueModule;
		private List <SocketInfo> infos;
		private List <ModulesInfo> modulesInfo;
		private List <ServicesInfo> servicesInfo;
		private List <CountersInfo> countersInfo;
		private List <DomainInfo> domainInfo;
		private List <CustomersInfo>customersInfo;        
		private List <ProductsInfo> productsInfo;
		private CustomerPrimary customerPrimary;
		private TimeSpan maxTime;
		private string nameDB;
		private string nameDBCustomer;
		private SOLROTIA.Common.IPDPS dpServiceIP;
		private bool isServiceLocal;
		private bool isConnectionTrusted;
		private bool isProtectionServerEnabled;
		private string protectionServerCustomerCode;
		private string protectionServerHWid;
		private bool isConnectToServiceBroken;
		private bool isAutoUpdate;
		private SOLROTIA.Common.ProxySetup proxySetupLocal;
		private SOLROTIA.Common.ProxySetup proxySetupService;
		private int servicesTimeout;

		/// <summary>
		/// Raises the event on every assignment, even when the same status is set again, so
		/// listeners see repeats.
		/// </summary>
		public string ServiceStatusFP
		{
			set
			{
				this.serviceStatusFP = value;

				OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ServiceStatusFP", value));
			}
			get
			{
				return serviceStatusFP;
			}
		}

		public DateTime ServiceStartTime
		{
			set
			{
				// Compared by value, so an equal DateTime raises no event.
				if (serviceStartTime != value)
				{
					this.serviceStartTime = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ServiceStartTime", value));
				}
			}
			get
			{
				return serviceStartTime;
			}
		}

		public int RequestReceived
		{
			set
			{
				// Assigning the current value does nothing: going from 5 to 5 raises nothing, and
				// going from 5 to 6 raises once.
				if (requestReceived != value)
				{
					this.requestReceived = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("RequestReceived", value));
				}
			}
			get
			{
				return requestReceived;
			}
		}

		public int RequestQueued
		{
			set
			{
				if (requestQueued != value)
				{
					this.requestQueued = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("RequestQueued", value));
				}
			}
			get
			{
				return requestQueued;
			}
		}

		public int RequestAccepted
		{
			set
			{
				if (requestAccepted != value)
				{
					this.requestAccepted = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("RequestAccepted", value));
				}
			}
			get
			{
				return requestAccepted;
			}
		}

		public int RequestRefused
		{
			set
			{
				if (requestRefused != value)
				{
					this.requestRefused = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("RequestRefused", value));
				}
			}
			get
			{
				return requestRefused;
			}
		}

		public int MaxConnection
		{
			set
			{
				if (maxConnection != value)
				{
					this.maxConnection = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("MaxConnection", value));
				}
			}
			get
			{
				return maxConnection;
			}
		}

		public string Host
		{
			set
			{
				if (host != value)
				{
					this.host = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("Host", value));
				}
			}
			get
			{
				return host;
			}
		}

		public string HostBrowser
		{
			set
			{
				if (hostBrowser != value)
				{
					this.hostBrowser = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("HostBrowser", value));
				}
			}
			get
			{
				return hostBrowser;
			}
		}

		/// <summary>
		/// LogFullName, LocalDB, CustomerCode and RequestType only store the value and raise no
		/// event, so listeners must read them directly.
		/// </summary>
		public string LogFullName
		{
			set
			{
				if (logFullName != value)
				{
					this.logFullName = value;
				}
			}
			get
			{
				return logFullName;
			}
		}

		public string LocalDB
		{
			set
			{
				if (localDB != value)
				{
					this.localDB = value;
				}
			}
			get
			{
				return localDB;
			}
		}

		public string CustomerCode
		{
			set
			{
				if (customerCode != value)
				{
					customerCode = value;
				}
			}
			get
			{
				return customerCode;
			}
		}

		public string RequestType
		{
			set
			{
				if (requestType != value)
				{
					requestType = value;
				}
			}
			get
			{
				return requestType;
			}
		}
		
		/// <summary>
		/// Silent like the settings above, unlike the queue lists that follow.
		/// </summary>
		public List <SocketRequest> Requests
		{
			set
			{
				if(requests != value)
				{
					requests = value;
				}
			}
			get
			{
				return requests;
			}
		}

		public List <SocketRequest> RequestsQueueConn
		{
			set
			{
				// List properties compare references. Assigning a new list raises the event, but
				// adding to or removing from the current list does not, so callers must replace
				// the list to notify listeners.
				if (requestsQueueConn != value)
				{
					requestsQueueConn = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("RequestsQueueConn", value));
				}
			}
			get
			{
				return requestsQueueConn;
			}
		}

		public List <SocketRequest> RequestsQueueModule
		{
			set
			{
				if (requestsQueueModule != value)
				{
					requestsQueueModule = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("RequestsQueueModule", value));
				}
			}
			get
			{
				return requestsQueueModule;
			}
		}

		public List <SocketInfo> Infos
		{
			set
			{
				if (infos != value)
				{
					infos = value;
			
					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("Infos", value));
				}
			}
			get
			{
				return infos;
			}
		}

		public List <ModulesInfo> Modules
		{
			set
			{
				if (modulesInfo != value)
				{
					modulesInfo = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("Modules", value));
				}
			}
			get
			{
				return modulesInfo;
			}
		}

		public List <ServicesInfo> Services
		{
			set
			{
				if (servicesInfo != value)
				{
					servicesInfo = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("Services", value));
				}
			}
			get
			{
				return servicesInfo;
			}
		}

		public List <CountersInfo> Counters
		{
			set
			{
				if (countersInfo != value)
				{
					countersInfo = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("Counters", value));
				}
			}
			get
			{
				return countersInfo;
			}
		}

		public List <DomainInfo> Domain
		{
			set
			{
				if (domainInfo != value)
				{
					domainInfo = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("Domain", value));
				}
			}
			get
			{
				return domainInfo;
			}
		}

		public List <CustomersInfo> Customers
		{
			set
			{
				if (customersInfo != value)
				{
					customersInfo = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("Customers", value));
				}
			}
			get
			{
				return customersInfo;
			}
		}

		public List <ProductsInfo> Products
		{
			set
			{
				if (productsInfo != value)
				{
					productsInfo = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("Products", value));
				}
			}
			get
			{
				return productsInfo;
			}
		}

		public CustomerPrimary CustomerPrimaryCurrent
		{
			set
			{
				// Compared by reference, since CustomerPrimary defines no equality of its own, so
				// a new object with the same data still raises.
				if (customerPrimary != value)
				{
					customerPrimary = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("CustomerPrimaryCurrent", value));
				}
			}
			get
			{
				return customerPrimary;
			}
		}

		public TimeSpan MaxTime
		{
			set
			{
				// TimeSpan is compared by value, so an equal duration raises nothing.
				if(maxTime != value)
				{
					maxTime = value;
			
					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("MaxTime", value));
				}
			}
			get
			{
				return maxTime;
			}
		}

		public string NameDB
		{
			set
			{
				// Strings are compared by content, so an equal string from another source raises
				// nothing.
				if (nameDB != value)
				{
					nameDB = value;

					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("NameDB", value));
				}
			}
			get
			{
				return nameDB;
			}
		}

		public string NameDBCustomer
		{
			set
			{
				if(nameDBCustomer != value)
				{
					nameDBCustomer = value;
			
					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("NameDBCustomer", value));
				}
			}
			get
			{
				return nameDBCustomer;
			}
		}
		public SOLROTIA.Common.IPDPS DPServiceIP
		{
			set
			{
				// Stored before the check, so the getter returns the new value even when the host
				// is null and nothing else happens.
				dpServiceIP = value;

				// With a null host the lookup and the event are skipped, and IsServiceLocal keeps
				// its previous value.
				if(dpServiceIP.HostNameOrAddress != null)
				{
					bool _isLocal = false;

					IPAddress[] dpServiceIP_;
					// A name that cannot be resolved is treated as having no addresses, which
					// leaves the service marked as not local.
					try
					{
						dpServiceIP_ = Dns.GetHostAddresses(dpServiceIP.HostNameOrAddress);
					}
					catch(SocketException)
					{
						dpServiceIP_ = new IPAddress[0];
					}
					// The addresses from CheckIP are matched against the resolved ones using
					// IPAddress equality.
					List<IPAddress> localIP_ = new CheckIP().GetIP();

					foreach(IPAddress ip in dpServiceIP_)
					{
						if(IPAddress.IsLoopback(ip))
						{
							_isLocal = true;
							break;
						}

						// Other addresses count only if they are IPv4 and present in the local
						// list, so a non-loopback IPv6 address never sets the flag.
						if(ip.AddressFamily == AddressFamily.InterNetwork && localIP_.Contains(ip))
						{
							_isLocal = true;
							break;
						}
					}

					// Assigned through the property so that IsServiceLocal raises its own event
					// before the one below.
					IsServiceLocal = _isLocal;

					// The event name is "IPDPService", not the property name, so listeners must
					// match that string.
					OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("IPDPService", dpServiceIP));
					
					localIP_.Clear();
					localIP_ = null;
				}
			}
			get
			{
				return dpServiceIP;
			}
		}

		/// <summary>
		/// Raises on every assignment, including the one from the DPServiceIP setter, so a repeated
		/// host check still notifies listeners.
		/// </summary>
		public bool IsServiceLocal
		{
			set
			{
				isServiceLocal = value;

				OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("IsServiceLocal", value));
			}
			get
			{

				return isServiceLocal;
			}
		}

		/// <summary>
		/// This and the remaining settings raise the event on every assignment with no change
		/// check.
		/// </summary>
		public bool IsConnectionTrusted
		{
			set
			{
				isConnectionTrusted = value;

				OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("IsConnectionTrusted", value));
			}
			get
			{
				return isConnectionTrusted;
			}
		}

		public bool IsProtectionServerEnabled
		{
			set
			{
				isProtectionServerEnabled = value;

				OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("IsProtectionServerEnabled", value));
			}
			get
			{
				return isProtectionServerEnabled;
			}
		}

		public string ProtectionServerCustomerCode
		{
			set
			{
				protectionServerCustomerCode = value;

				OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProtectionServerCustomerCode", value));
			}
			get
			{
				return protectionServerCustomerCode;
			}
		}

		public string ProtectionServerHWid
		{
			set
			{
				protectionServerHWid = value;

				OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProtectionServerHWid", value));
			}
			get
			{
				return protectionServerHWid;
			}
		}

		public bool IsConnectToServiceBroken
		{
			set
			{
				isConnectToServiceBroken = value;

				OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("IsConnectToServiceBroken", value));
			}
			get
			{
				return isConnectToServiceBroken;
			}
		}

		public bool IsAutoUpdate
		{
			set
			{
				isAutoUpdate = value;

				OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("IsAutoUpdate", value));
			}
			get
			{
				return isAutoUpdate;
			}
		}

		public SOLROTIA.Common.ProxySetup ProxySetupLocal
		{
			set
			{
				proxySetupLocal = value;

				OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProxySetupLocal", value));
			}
			get
			{
				return proxySetupLocal;
			}
		}

		public SOLROTIA.Common.ProxySetup ProxySetupService
		{
			set
			{
				proxySetupService = value;

				OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProxySetupService", value));
			}
			get
			{
				return proxySetupService;
			}
		}

		public int ServicesTimeout
		{
			set
			{
				servicesTimeout = value;

				OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ServicesTimeout", value));
			}
			get
			{
				return servicesTimeout;
			}
		}

        #region --- Events ----

		/// <summary>
		/// Handlers receive the model as sender and an argument with the property name and new
		/// value.
		/// </summary>
		public event EventHandler<SOLROTIAModelPropertyChangedEventArgs> SOLROTIAModelRaisePropertyChangedEvent;

		/// <summary>
		/// Protected and virtual, so a derived class can intercept or extend every notification
		/// raised by the setters.
		/// </summary>
		protected virtual void OnSOLROTIAModelRaisePropertyChangedEvent(SOLROTIAModelPropertyChangedEventArgs e)
		{
			// Copying the delegate first means a handler removed on another thread between the
			// null check and the call cannot cause a NullReferenceException.
			EventHandler<SOLROTIAModelPropertyChangedEventArgs> handler = SOLROTIAModelRaisePropertyChangedEvent;

			if (handler != null)
			{
				// Handlers run synchronously on the thread that called the setter, so a slow
				// handler delays that setter.
				handler(this, e);
			}
		}

		#endregion
	}
}
