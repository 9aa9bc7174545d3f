/*
 * Records one socket entry: the user and workstation, socket ID, remote host, DataRichiesta
 * timestamp and an Open flag. Each property reads or writes its field directly. With no
 * constructor, Open starts false and DataRichiesta at DateTime.MinValue until a caller sets them.
 */
using System;

namespace TelnoTia.Model
{
    public class SocketInfo
    {
        private string userID;
        private string workstation;
        private int socketID;
        private string remoteHost;
        private DateTime dataRichiesta;
        /// <summary>
        /// Open is not derived from SocketID or RemoteHost; it changes only when assigned.
        /// </summary>
        private bool open;


        #region Public Property

        public string UserID
        {
            set { userID = value; }
            get { return userID; }
        }
        public string Workstation
        {
            set { workstation = value; }
            get { return workstation; }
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
        public bool Open
        {
            set { open = value; }
            get { return open; }
        }

        #endregion
    }
}
