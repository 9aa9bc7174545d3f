/*
 * Serializable command message exchanged as bytes through Methods.SerializeSocketRequest and
 * DeserializeSocketRequest. It bundles a command string with socket, host, hardware, session,
 * server, client, workstation, customer, license and package identifiers, plus module data and
 * timestamps. Each value is a plain get/set property with no validation. The serializer writes the
 * private fields rather than the properties, so the field names are part of the byte format.
 */
using System;
using SOLROTIA.Common;

namespace SOLROTIA.Model
{
    [Serializable]
    public class SocketRequest : object 
    {
        /// <summary>
        /// Any string, including null, is stored and round-trips through the serializer unchanged;
        /// no set of valid commands is enforced here.
        /// </summary>
        private string command;
        public string Command
        {
            get { return command; }
            set { command = value; }
        }

        private int socketID;
        public int SocketID
        {
            get { return socketID; }
            set { socketID = value; }
        }
        
        // per identificare la macchina
        // assegnato dal macchina stessa
        private string remoteHost;
        public string RemoteHost
        {
            get { return remoteHost; }
            set { remoteHost = value; }
        }

        // per risolvere problemi di redundanza ho aggiunto
        // il campo per identificare il momento in cui la richieta
        // e' stata fatta
        private DateTime dataRichiesta;
        /// <summary>
        /// Stays DateTime.MinValue if the sender never sets it, and a reader cannot tell that apart
        /// from an explicit minimum date.
        /// </summary>
        public DateTime DataRichiesta
        {
            get { return dataRichiesta; }
            set { dataRichiesta = value; }
        }

        private bool warning;
        public bool Warning
        {
            get { return warning; }
            set { warning = value; }
        }

        /// <summary>
        /// HardwareID, RandomID and the other int identifiers below read as 0 when unset, so 0
        /// cannot be told apart from a real zero id.
        /// </summary>
        private int hardwareID;
        public int HardwareID
        {
            get { return hardwareID; }
            set { hardwareID = value; }
        }

        private int randomID;
        public int RandomID
        {
            get { return randomID; }
            set { randomID = value; }
        }

        private int progClient;
        public int ProgClient
        {
            get { return progClient; }
            set { progClient = value; }
        }

        private int sessionID;
        public int SessionID
        {
            get { return sessionID; }
            set { sessionID = value; }
        }

        private int serverID;
        public int ServerID
        {
            get { return serverID; }
            set { serverID = value; }
        }
        
        private int progressivoModulo;
        public int ProgressivoModulo
        {
            get { return progressivoModulo; }
            set { progressivoModulo = value; }
        }

        private int livelloModulo;
        public int LivelloModulo
        {
            get { return livelloModulo; }
            set { livelloModulo = value; }
        }

        private int customerCode;
        public int CustomerCode
        {
            get { return customerCode; }
            set { customerCode = value; }
        }

        /// <summary>
        /// Stays Guid.Empty until assigned; Response_Config and Response_ModuleDetailC carry a
        /// field of the same name and type.
        /// </summary>
        private Guid customerProductLicenseGUID;
        public Guid CustomerProductLicenseGUID
        {
            get { return customerProductLicenseGUID; }
            set { customerProductLicenseGUID = value; }
        }

        private int wsID;
        public int WsID
        {
            get { return wsID; }
            set { wsID = value; }
        }

        private string packageCode;
        public string PackageCode
        {
            get { return packageCode; }
            set { packageCode = value; }
        }

        /// <summary>
        /// Defaults to DateTime.MinValue when unset, like DataRichiesta.
        /// </summary>
        private DateTime liveFromDate;
        public DateTime LiveFromDate
        {
            get { return liveFromDate; }
            set { liveFromDate = value; }
        }

        private string windowUser;
        public string WindowUser
        {
            get { return windowUser; }
            set { windowUser = value; }
        }
    }
}
