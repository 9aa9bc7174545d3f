/*
 * Data carriers for replies passed through Methods.SerializeResponse and SerializeResponseStorage.
 * Response groups the configuration, detail, customer, package and flag lists, all null until
 * assigned. ResponseC holds module details, each with a license GUID, module code, update value
 * and Crc.
 */
using System;
using System.Collections.Generic;

namespace SOLROTIA.Model
{
	[Serializable()]
	public class Response
	{
		public string Version;
		public List<Response_Config>        Configurations;
		public List<Response_ServiceDetail> ServicesDetails;
		public List<Response_ModuleDetail>  ModulesDetails;
		public List<Response_CounterDetail> CountersDetails;
		public List<Response_Customer>      Customers;
        public Dictionary<string, string>   Packages;
		public List<Response_Flag>          Flags;
	}

    [Serializable()]
    public class ResponseC
    {
        public List<Response_ModuleDetailC> ModuleDetailsC;

        /// <summary>
        /// Starts with an empty list, so readers can iterate ModuleDetailsC without a null check.
        /// </summary>
        public ResponseC()
        {
            ModuleDetailsC = new List<Response_ModuleDetailC>();
        }
    }

    [Serializable()]
    public class Response_ModuleDetailC
    {
        public Guid CustomerProductLicenseGUID;
        public string ModulCode;
        public short UpdateValue;
        public string Crc;

        public Response_ModuleDetailC() { }
    }
}
