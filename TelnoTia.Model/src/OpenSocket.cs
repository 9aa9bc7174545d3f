/*
 * Holds one open socket's ID, user, workstation and remote host as a bindable record. Each setter
 * stores its value and then raises PropertyChanged with the property's name. The constructor
 * writes the backing fields directly, so building an instance raises no events.
 */
using System.ComponentModel;

namespace TelnoTia.Model
{
    public class OpenSocket : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private int socketID;
        public int SocketID
        {
            get { return socketID; }
            set
            {
                socketID = value;
                // Raised on every assignment, even when the new value equals the old one.
                this.NotifyPropertyChanged("SocketID");
            }
        }

        private string userID;
        public string UserID
        {
            get { return userID; }
            set
            {
                userID = value;
                this.NotifyPropertyChanged("UserID");
            }
        }

        private string workstation;
        public string Workstation
        {
            get { return workstation; }
            set
            {
                workstation = value;
                this.NotifyPropertyChanged("Workstation");
            }
        }

        private string remoteHost;
        public string RemoteHost
        {
            get { return remoteHost; }
            set
            {
                remoteHost = value;
                this.NotifyPropertyChanged("RemoteHost");
            }
        }

        public OpenSocket(int par_socketID, string par_userID, string par_workstation, string par_remoteHost)
        {
            this.socketID = par_socketID;
            this.userID = par_userID;
            this.workstation = par_workstation;
            this.remoteHost = par_remoteHost;
        }

        private void NotifyPropertyChanged(string name)
        {
            // The event is null while nobody has subscribed, so invoking it unchecked would throw
            // NullReferenceException.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
