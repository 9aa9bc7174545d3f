/*
 * Holds a proxy configuration: the mode, address, port, domain, user name and password. Every
 * property setter stores the new value and then raises SOLROTIAModelRaisePropertyChangedEvent,
 * passing the property name and new value, so listeners can follow each edit.
 */
using System;
using SOLROTIA.Common;

namespace DPService.Model
{
    public class Proxy
    {
        /// <summary>
        /// Assigning through the property raises the change event, but no handler can be attached
        /// while the object is still being constructed.
        /// </summary>
        public Proxy()
        {
            ProxySet = ProxySetType.NoProxy; //Default
        }

        private ProxySetType proxySet;
        private string proxyAddress;
        private int proxyPort;
        private string proxyDomain;
        private string proxyUser;
        private string proxyPassword;

        public ProxySetType ProxySet
        {
            get
            {
                return proxySet;
            }
            set
            {
                // The event fires on every assignment, even when the new value equals the old one;
                // the other setters behave the same way.
                proxySet = value;
                OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProxySet", value));
            }
        }

        public string ProxyAddress
        {
            get
            {
                return proxyAddress;
            }

            set
            {
                proxyAddress = value;
                OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProxyAddress", value));
            }
        }

        public int ProxyPort
        {
            get
            {
                return proxyPort;
            }

            set
            {
                proxyPort = value;
                OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProxyPort", value));
            }
        }

        public string ProxyDomain
        {
            get
            {
                return proxyDomain;
            }

            set
            {
                proxyDomain = value;
                OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProxyDomain", value));
            }
        }

        public string ProxyUser
        {
            get
            {
                return proxyUser;
            }

            set
            {
                proxyUser = value;
                OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProxyUser", value));
            }
        }

        public string ProxyPassword
        {
            get
            {
                return proxyPassword;
            }

            set
            {
                proxyPassword = value;
                OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProxyPassword", value));
            }
        }

        /// <summary>
        /// Handlers receive the Proxy instance as sender and the property name with its new value
        /// in the event arguments.
        /// </summary>
        public event EventHandler<SOLROTIAModelPropertyChangedEventArgs> SOLROTIAModelRaisePropertyChangedEvent;
        protected virtual void OnSOLROTIAModelRaisePropertyChangedEvent(SOLROTIAModelPropertyChangedEventArgs e)
        {
            // Copying the delegate to a local first means the null check and the call use the same
            // handler list, even if a handler is removed in between.
            EventHandler<SOLROTIAModelPropertyChangedEventArgs> handler = SOLROTIAModelRaisePropertyChangedEvent;
            if (handler != null)
                handler(this, e);
        }
    }
}
