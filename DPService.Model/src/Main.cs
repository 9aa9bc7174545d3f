using System;
using System.Collections.Generic;
using SOLROTIA.Common;

namespace DPService.Model
{
    /// <summary>
    /// Shared service state: counters, settings and request and info lists. Properties only store
    /// and return values, and nothing here locks. Callers updating counters or lists from several
    /// threads must synchronize themselves.
    /// </summary>
    public class Main
    {
        string serviceStatusFP;
        /// <summary>
        /// Defaults to DateTime.MinValue until set, so any span measured from it before then
        /// reaches back to year 1.
        /// </summary>
        DateTime serviceStartTime;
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
        /// This is a string here, while CustomerPrimary.CustomerCode and SocketRequest.CustomerCode
        /// are ints.
        /// </summary>
        string customerCode;
        string requestType;
        /// <summary>
        /// All lists start null. Setters replace the reference rather than copying the list, so
        /// every holder of it shares the same instance.
        /// </summary>
        List<SocketRequest> requests;
        /// <summary>
        /// There are three separate SocketRequest lists. Moving a request between them means
        /// removing it from one and adding it to another; these properties do neither.
        /// </summary>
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
        /// TimeSpan.Zero until assigned.
        /// </summary>
        TimeSpan maxTime;
        string nameDB;
        string nameDBCustomer;
        IPDPS dpServiceIP;
        bool isServiceLocal;
        int servicesTimeout;
                        
        #region Properties
        public string ServiceStatusFP
        {
            get {return serviceStatusFP ;}
            set {serviceStatusFP  = value;}
        }
        public DateTime ServiceStartTime
        {
            get { return serviceStartTime; }
            set { serviceStartTime = value; }
        }
        public int RequestReceived
        {
            get { return requestReceived; }
            set { requestReceived = value; }
        }
        public int RequestQueued
        {
            get { return requestQueued; }
            set { requestQueued = value; }
        }
        public int RequestAccepted
        {
            get { return requestAccepted; }
            set { requestAccepted = value; }
        }
        public int RequestRefused
        {
            get { return requestRefused; }
            set { requestRefused = value; }
        }
        public int MaxConnection
        {
            get { return maxConnection; }
            set { maxConnection = value; }
        }
        public string Host
        {
            get { return host; }
            set { host = value; }
        }
        public string HostBrowser
        {
            get { return hostBrowser; }
            set { hostBrowser = value; }
        }
        public string LogFullName
        {
            get { return logFullName; }
            set { logFullName = value; }
        }
        public string LocalDB
        {
            get { return localDB; }
            set { localDB = value; }
        }
        public string CustomerCode
        {
            get { return customerCode; }
            set { customerCode = value; }
        }
        public string RequestType
        {
            get { return requestType; }
            set { requestType = value; }
        }
        public List<SocketRequest> Requests
        {
            get { return requests; }
            set { requests = value; }
        }
        public List<SocketRequest> RequestsQueueConn
        {
            get { return requestsQueueConn; }
            set { requestsQueueConn = value; }
        }
        public List<SocketRequest> RequestsQueueModule
        {
            get { return requestsQueueModule; }
            set { requestsQueueModule = value; }
        }
        public List<SocketInfo> Infos
        {
            get { return infos; }
            set { infos = value; }
        }
        public List<ModulesInfo> Modules
        {
            get { return modulesInfo; }
            set { modulesInfo = value; }
        }
        public List<ServicesInfo> Services
        {
            get { return servicesInfo; }
            set { servicesInfo = value; }
        }
        public List<CountersInfo> Counters
        {
            get { return countersInfo; }
            set { countersInfo = value; }
        }
        public List<DomainInfo> Domain
        {
            get { return domainInfo; }
            set { domainInfo = value; }
        }
        public List<CustomersInfo> Customers
        {
            get { return customersInfo; }
            set { customersInfo = value; }
        }
        public List<ProductsInfo> Products
        {
            get { return productsInfo; }
            set { productsInfo = value; }
        }
        public CustomerPrimary CustomerPrimaryCurrent
        {
            get { return customerPrimary; }
            set { customerPrimary = value; }
        }
        public TimeSpan MaxTime
        {
            get { return maxTime; }
            set { maxTime = value; }
        }
        public string NameDB
        {
            get { return nameDB; }
            set { nameDB = value; }
        }
        public string NameDBCustomer
        {
            get { return nameDBCustomer; }
            set { nameDBCustomer = value; }
        }
        public IPDPS DPServiceIP
        {
            get { return dpServiceIP; }
            set { dpServiceIP = value; }
        }
        public bool IsServiceLocal
        {
            get { return isServiceLocal; }
            set { isServiceLocal = value; }
        }
        public int ServicesTimeout
        {
            get { return servicesTimeout; }
            set { servicesTimeout = value; }
        }
        #endregion
    }
}
