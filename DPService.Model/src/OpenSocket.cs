/*
 * Bindable record of one socket's id, user, workstation and remote host. Each property setter
 * stores its value, then raises PropertyChanged with that property's name so subscribers can
 * refresh.
 */
using System.ComponentModel;

namespace DPService.Model
{
    public class OpenSocket : INotifyPropertyChanged
    {
        private int socketID;
        private string userID;
        private string workstation;
        private string remoteHost;

        /// <summary>
        /// Assigns the backing fields directly, so no PropertyChanged event fires while the object
        /// is being built.
        /// </summary>
        public OpenSocket(int par_socketID, string par_userID, string par_workstation, string par_remoteHost)
        {
            socketID = par_socketID;
            userID = par_userID;
            workstation = par_workstation;
            remoteHost = par_remoteHost;
        }

        public event PropertyChangedEventHandler PropertyChanged;       
        /// <summary>
        /// The event is raised on every set, even when the new value equals the old one.
        /// </summary>
        public int SocketID { get { return socketID; } set { socketID = value; NotifyPropertyChanged("SocketID"); } }
        public string UserID { get { return userID; } set { userID = value; NotifyPropertyChanged("UserID"); } }
        public string Workstation { get { return workstation; } set { workstation = value; NotifyPropertyChanged("Workstation"); } }
        public string RemoteHost { get { return remoteHost; } set { remoteHost = value; NotifyPropertyChanged("RemoteHost"); } }

        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
