/*
 * Gathers the state of a running service in one remotable object. It holds request counters, host
 * and log settings, database names, a timeout, service flags, queues of SocketRequest items and
 * lists of the per-license info objects. Because it derives from MarshalByRefObject, another
 * application domain reached through remoting reads and writes the live instance through a proxy.
 * Each property is a plain get/set over its field; nothing here increments counters, creates lists
 * or locks.
 */
namespace SOLROTIA.Model
{
    using System;
    using System.Collections.Generic;
    using SOLROTIA.Common;

    [Serializable]
    public class Main : MarshalByRefObject
    {
        #region Members
        string serviceStatusFP;
        DateTime serviceStartTime;
        /// <summary>
        /// The four request counters change only through their setters, so whatever code counts
        /// requests must read, add and write back itself.
        /// </summary>
        int requestReceived;
        int requestQueued;
        int requestAccepted;
        int requestRefused;
        int maxConnection;
        string host;
        string hostBrowser;
        string logFullName;
        string localDB;
        /// <summary>
        /// Here the customer code is a string, whereas the model classes hold CustomerCode as an
        /// int, so moving between them needs a conversion.
        /// </summary>
        string customerCode;
        string requestType;
        /// <summary>
        /// None of the list fields is initialised, so each reads null until a caller assigns a
        /// list.
        /// </summary>
        List<SocketRequest> requests;
        List<SocketRequest> requestsQueueConn;
        List<SocketRequest> requestsQueueModule;
        List<SocketInfo> infos;
        List<ModulesInfo> modulesInfo;
        List<ServicesInfo> servicesInfo;
        List<CountersInfo> countersInfo;
        List<DomainInfo> domainInfo;
        List<CustomersInfo> customersInfo;
        List<ProductsInfo> productsInfo;
        CustomerPrimary customerPrimary;
        /// <summary>
        /// A TimeSpan, so it is TimeSpan.Zero until it is set.
        /// </summary>
        TimeSpan maxTime;
        string nameDB;
        string nameDBCustomer;
        IPDPS dpServiceIP;
        bool isServiceLocal;
        bool isAutoUpdate;
        int servicesTimeout;
        #endregion Members

        #region Properties
        public string ServiceStatusFP { get { return serviceStatusFP; } set { serviceStatusFP = value; } }
        public DateTime ServiceStartTime { get { return serviceStartTime; } set { serviceStartTime = value; } }
        public int RequestReceived { get { return requestReceived; } set { requestReceived = value; } }
        public int RequestQueued { get { return requestQueued; } set { requestQueued = value; } }
        public int RequestAccepted { get { return requestAccepted; } set { requestAccepted = value; } }
        public int RequestRefused { get { return requestRefused; } set { requestRefused = value; } }
        public int MaxConnection { get { return maxConnection; } set { maxConnection = value; } }
        public string Host { get { return host; } set { host = value; } }
        public string HostBrowser { get { return hostBrowser; } set { hostBrowser = value; } }
        public string LogFullName { get { return logFullName; } set { logFullName = value; } }
        public string LocalDB { get { return localDB; } set { localDB = value; } }
        public string CustomerCode { get { return customerCode; } set { customerCode = value; } }
        public string RequestType { get { return requestType; } set { requestType = value; } }
        /// <summary>
        /// The getters return the stored list itself, not a copy. Adding to or removing from the
        /// returned list changes this Main's state directly.
        /// </summary>
        public List<SocketRequest> Requests { get { return requests; } set { requests = value; } }
        public List<SocketRequest> RequestsQueueConn { get { return requestsQueueConn; } set { requestsQueueConn = value; } }
        public List<SocketRequest> RequestsQueueModule { get { return requestsQueueModule; } set { requestsQueueModule = value; } }
        public List<SocketInfo> Infos { get { return infos; } set { infos = value; } }
        /// <summary>
        /// Property names differ from their fields here and below: Modules, Services, Counters,
        /// Domain, Customers and Products wrap modulesInfo, servicesInfo, countersInfo, domainInfo,
        /// customersInfo and productsInfo.
        /// </summary>
        public List<ModulesInfo> Modules { get { return modulesInfo; } set { modulesInfo = value; } }
        public List<ServicesInfo> Services { get { return servicesInfo; } set { servicesInfo = value; } }
        public List<CountersInfo> Counters { get { return countersInfo; } set { countersInfo = value; } }
        public List<DomainInfo> Domain { get { return domainInfo; } set { domainInfo = value; } }
        public List<CustomersInfo> Customers { get { return customersInfo; } set { customersInfo = value; } }
        public List<ProductsInfo> Products { get { return productsInfo; } set { productsInfo = value; } }
        /// <summary>
        /// Exposes the single CustomerPrimary held in the customerPrimary field. That class is not
        /// MarshalByRefObject, so a remote reader receives a copy.
        /// </summary>
        public CustomerPrimary CustomerPrimaryCurrent { get { return customerPrimary; } set { customerPrimary = value; } }
        public TimeSpan MaxTime { get { return maxTime; } set { maxTime = value; } }
        public string NameDB { get { return nameDB; } set { nameDB = value; } }
        public string NameDBCustomer { get { return nameDBCustomer; } set { nameDBCustomer = value; } }
        public IPDPS DPServiceIP { get { return dpServiceIP; } set { dpServiceIP = value; } }
        public bool IsServiceLocal { get { return isServiceLocal; } set { isServiceLocal = value; } }
        public bool IsAutoUpdate { get { return isAutoUpdate; } set { isAutoUpdate = value; } }
        public int ServicesTimeout { get { return servicesTimeout; } set { servicesTimeout = value; } }
        #endregion Properties
    }
}
