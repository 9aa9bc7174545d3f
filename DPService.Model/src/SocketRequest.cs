using System;
using SOLROTIA.Common;

namespace DPService.Model
{
	/// <summary>
	/// Data for one request, with no validation. Unset members keep the type defaults: null
	/// strings, 0 for ints, DateTime.MinValue for dates and Guid.Empty for
	/// CustomerProductLicenseGUID. A "not set" check must compare against those values.
	/// </summary>
	public class SocketRequest
	{
		string command;
		int socketID;
		string remoteHost;
		DateTime dataRichiesta;
		bool warning;
		int hardwareID;
		int randomID; 
		int progClient;
		int sessionID;
		int serverID;
		int progressivoModulo;
		int livelloModulo;
		int customerCode;
		Guid customerProductLicenseGUID;
		int wsID;
        string packageCode;
        DateTime liveFromDate;
        /// <summary>
        /// CurrentDate and LiveFromDate are set independently, and no order between them is
        /// enforced here.
        /// </summary>
        DateTime currentDate;
        string windowUser;
		
		#region Properties
		public string Command
		{
			get { return command; }
			set { command = value; }
		}
		
		public int SocketID
		{
			get { return socketID; }
			set { socketID = value; }
		}
		
		public string RemoteHost 
		{
			get { return remoteHost; }
			set { remoteHost = value; }
		}

		public DateTime DataRichiesta
		{
			get { return dataRichiesta; }
			set { dataRichiesta = value; }
		}
		
		public bool Warning
		{
			get { return warning; }
			set { warning = value; }
		}
		
		public int HardwareID
		{
			get { return hardwareID; }
			set { hardwareID = value; }
		}
		
		public int RandomID
		{
			get { return randomID; }
			set { randomID = value; }
		}

		public int ProgClient
		{
			get { return progClient; }
			set { progClient = value; }
		}
		
		public int SessionID
		{
			get { return sessionID; }
			set { sessionID = value; }
		}
		
		public int ServerID
		{
			get { return serverID; }
			set { serverID = value; }
		}
		
		public int ProgressivoModulo
		{
			get { return progressivoModulo; }
			set { progressivoModulo = value; }
		}
		
		public int LivelloModulo
		{
			get { return livelloModulo; }
			set { livelloModulo = value; }
		}
		
		public int CustomerCode
		{
			get { return customerCode; }
			set { customerCode = value; }
		}
		
		public Guid CustomerProductLicenseGUID
		{
			get { return customerProductLicenseGUID; }
			set { customerProductLicenseGUID = value; }
		}
		
		public int WsID
		{
			get { return wsID; }
			set { wsID = value; }
		}

        public string PackageCode
        {
            get { return packageCode; }
            set { packageCode = value; }
        }
        
        public DateTime LiveFromDate 
        {
            get { return liveFromDate; }
            set { liveFromDate = value; }
        }
        
        public DateTime CurrentDate
        {
            get { return currentDate; }
            set { currentDate = value; }
        }
        
        public string WindowUser
        {
            get { return windowUser; }
            set { windowUser = value; }
        }
        #endregion
	}
}
