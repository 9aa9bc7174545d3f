/*
 * Plain record describing one socket connection: the user, the workstation, the socket number, the
 * remote host, a DataRichiesta timestamp and an open flag. The setters store values without any
 * checks.
 */
using System;

namespace DPService.Model
{
    /// <summary>
    /// Marked Serializable so instances can go through .NET serializers that require this
    /// attribute.
    /// </summary>
    [Serializable]
    public class SocketInfo
    {
        private string userID;

        public string UserID
        {
            get { return userID; }
            set { userID = value; }
        }
        private string workstation;

        public string Workstation
        {
            get { return workstation; }
            set { workstation = value; }
        }
        private int socketID;

        public int SocketID
        {
            get { return socketID; }
            set { socketID = value; }
        }
        private string remoteHost;

        public string RemoteHost
        {
            get { return remoteHost; }
            set { remoteHost = value; }
        }
        private DateTime dataRichiesta;

        public DateTime DataRichiesta
        {
            get { return dataRichiesta; }
            set { dataRichiesta = value; }
        }
        private bool open;

        public bool Open
        {
            get { return open; }
            set { open = value; }
        }
    }
}
