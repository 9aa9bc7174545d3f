/*
 * Holds proxy connection settings and announces each change through
 * SOLROTIAModelRaisePropertyChangedEvent, passing the property name and the new value. Every
 * setter stores the field first and then raises the event, even when the value is unchanged.
 */
using System;
using SOLROTIA.Common;

namespace SOLROTIA.Model
{
	/// <summary>
	/// Oggetto Proxy
	/// </summary>
	/// 
	[Serializable()]
	public class Proxy
	{
		#region Private Filed

		private ProxySetType proxySet;
		private string proxyAddress;
		private int proxyPort;
		private string proxyDomain;
		private string proxyUser; 
		private string proxyPassword;

		#endregion

		#region Constructor

		/// <summary>
		/// Goes through the property setter, but no handler is subscribed yet, so nothing is
		/// notified; BinaryFormatter skips this constructor when Methods.DeserializeProxy restores
		/// a Proxy.
		/// </summary>
		public Proxy()
		{
			this.ProxySet = ProxySetType.noProxy;
		}
		#endregion

		#region Public Properties
					
		// Proprieta: ProxySet
		public ProxySetType ProxySet
		{
			// Setting a property from inside a handler re-enters this path and raises another
			// event, so a handler that writes back to the Proxy must guard against endless
			// recursion.
			set {this.proxySet = value; this.OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProxySet", value));}
			get {return this.proxySet;}
		}
		
		// Proprieta: ProxyAddress
		public string ProxyAddress
		{
			set {this.proxyAddress = value; this.OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProxyAddress", value));}
			get {return this.proxyAddress;}
		}
		
		// Proprieta: ProxyPort
		public int ProxyPort
		{
			set {this.proxyPort = value; this.OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProxyPort", value));}
			get {return this.proxyPort;}
		}
		
		// Proprieta: ProxyDomain
		public string ProxyDomain
		{
			set {this.proxyDomain = value; this.OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProxyDomain", value));}
			get {return this.proxyDomain;}
		}
		
		// Proprieta: ProxyUser
		public string ProxyUser
		{
			set {this.proxyUser = value; this.OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProxyUser", value));}
			get {return this.proxyUser;}
		}
		
		// Proprieta: ProxyPassword
		public string ProxyPassword
		{
			set {this.proxyPassword = value; this.OnSOLROTIAModelRaisePropertyChangedEvent(new SOLROTIAModelPropertyChangedEventArgs("ProxyPassword", value));}
			get {return this.proxyPassword;}
		}
		#endregion

		#region SOLROTIAModelPropertyChangedEvent
		public event EventHandler<SOLROTIAModelPropertyChangedEventArgs> SOLROTIAModelRaisePropertyChangedEvent;
		protected virtual void OnSOLROTIAModelRaisePropertyChangedEvent(SOLROTIAModelPropertyChangedEventArgs e)
		{
			// Copying the delegate to a local before the null check keeps the call valid if the
			// last handler unsubscribes between the check and the invocation.
			EventHandler<SOLROTIAModelPropertyChangedEventArgs> handler = this.SOLROTIAModelRaisePropertyChangedEvent;
			if (handler != null) handler(this, e);
		}
		#endregion
	}
}
