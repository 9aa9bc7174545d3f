/*
 * Bundles the data of one socket request: the PC name, a Command string, socket and remote host
 * details, several numeric IDs, ProgressivoModulo and LivelloModulo, customer and license keys,
 * the package, a LiveFromDate and a window user. It is a mutable container in which each property
 * reads and writes its own field. Command is not parsed, and no fields are checked against each
 * other. With no constructor, strings start null, ints 0, Warning false and both dates
 * DateTime.MinValue.
 */
using System;

namespace TelnoTia.Model
{
    /// <summary>
    /// SocketRequest shares the SocketID, RemoteHost and DataRichiesta names with SocketInfo but
    /// has no type relation to it, so values pass between the two only by copying field by field.
    /// </summary>
    public class SocketRequest
    {
        private string pcName;
        /// <summary>
        /// Command is kept as free text, and nothing here limits it to known values, so an empty or
        /// null command is stored as is.
        /// </summary>
        private string command;
        private int socketID;
        private string remoteHost;
        private DateTime dataRichiesta;
        private bool warning;
        /// <summary>
        /// HardwareID, RandomID, ProgClient, SessionID and ServerID are plain ints with no
        /// generation logic. RandomID is not filled with a random number by this class and stays 0
        /// until set.
        /// </summary>
        private int hardwareID;
        private int randomID;
        private int progClient;
        private int sessionID;
        private int serverID;
        private int progressivoModulo;
        private int livelloModulo;
        private int customerCode;
        /// <summary>
        /// CustomerCode and CustomerProductLicenseGUID are stored separately, and nothing here
        /// checks that the GUID belongs to that customer.
        /// </summary>
        private Guid customerProductLicenseGUID;
        private int wsID;
        private string packageCode;
        private DateTime liveFromDate;
        private string windowUser;


        #region Public Property

        public string PCName
        {
            set { pcName = value; }
            get { return pcName; }
        }
        public string Command
        {
            set { command = value; }
            get { return command; }
        }
        public int SocketID
        {
            set { socketID = value; }
            get { return socketID; }
        }
        public string RemoteHost
        {
            set { remoteHost = value; }
            get { return remoteHost; }
        }
        public DateTime DataRichiesta
        {
            set { dataRichiesta = value; }
            get { return dataRichiesta; }
        }
        public bool Warning
        {
            set { warning = value; }
            get { return warning; }
        }
        public int HardwareID
        {
            set { hardwareID = value; }
            get { return hardwareID; }

        }
        public int RandomID
        {
            set { randomID = value; }
            get { return randomID; }
        }

        public int ProgClient
        {
            set { progClient = value; }
            get { return progClient; }
        }
        public int SessionID
        {
            set { sessionID = value; }
            get { return sessionID; }
        }
        public int ServerID
        {
            set { serverID = value; }
            get { return serverID; }
        }
        public int ProgressivoModulo
        {
            set { progressivoModulo = value; }
            get { return progressivoModulo; }
        }
        public int LivelloModulo
        {
            set { livelloModulo = value; }
            get { return livelloModulo; }
        }

        public int CustomerCode
        {
            set { customerCode = value; }
            get { return customerCode; }
        }

        public Guid CustomerProductLicenseGUID
        {
            set { customerProductLicenseGUID = value; }
            get { return customerProductLicenseGUID; }
        }


        public int WsID
        {
            set { wsID = value; }
            get { return wsID; }
        }

        public string PackageCode
        {
            set { packageCode = value; }
            get { return packageCode; }
        }

        public DateTime LiveFromDate
        {
            set { liveFromDate = value; }
            get { return liveFromDate; }
        }

        public string WindowUser
        {
            set { windowUser = value; }
            get { return windowUser; }
        }

        #endregion

    }
}
