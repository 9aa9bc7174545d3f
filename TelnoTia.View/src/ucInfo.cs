/*
 * Shows the status of a connected service in a Windows Forms user control: its start time, its
 * request counters, its host and keep-alive time, and the local machine's IP addresses. Each
 * public setter stores its value and writes it at once into a read-only text box. Toolbar and
 * log-menu clicks are forwarded to the host form through SOLROTIA_ToolStripItemClicked, and the
 * export command first asks for a folder. IsServiceLocal and IsConnectionTrusted together decide
 * which toolbar commands are enabled. The IPDPService setter reads isServiceLocal, so
 * IsServiceLocal should be set first for the local host format to appear.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Net;

using SOLROTIA.Common;

namespace TelnoTia.View
{
	/// <summary>
	/// User Control di visualizzazione delle informazioni relative al servizio
	/// </summary>
	public class ucInfo : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Backing fields that the matching properties mirror into the read-only text boxes on
		/// every set.
		/// </summary>
		private DateTime serviceStartTime = new DateTime();
		private int requestReceived = 0;
		private int requestAccepted = 0;
		private int requestRefused = 0;
		private IPDPS ipDPService = null;
		private bool isServiceLocal = false;
		private bool isConnectionTrusted = false;
		private bool noCheckedEvent = false;
		/// <summary>
		/// Starts as TimeSpan.Zero, so a first MaxTime of zero leaves the keep-alive box untouched.
		/// </summary>
		private TimeSpan maxTime;
		
		private System.Windows.Forms.ToolStripButton cmdSetKeepAlive;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
		private System.Windows.Forms.ToolStripButton cmdDeleteCache;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.GroupBox groupBoxIP;
		private System.Windows.Forms.ListBox listBoxLocalIP;
		private System.Windows.Forms.GroupBox groupBoxRequests;
		private System.Windows.Forms.Label labelRequestReceived;
		private System.Windows.Forms.Label labelRequestDenied;
		private System.Windows.Forms.TextBox textBoxRRic;
		private System.Windows.Forms.TextBox textBoxRRif;
		private System.Windows.Forms.TextBox textBoxRAcc;
		private System.Windows.Forms.Label labelRequestAccepted;
		private System.Windows.Forms.GroupBox groupBoxServices;
		private System.Windows.Forms.Label labelServicesHost;
		private System.Windows.Forms.Label labelServicesStartTime;
		private System.Windows.Forms.TextBox textBoxStartTime;
		private System.Windows.Forms.TextBox textBoxHost;
		private System.Windows.Forms.TextBox textBoxKeepAlive;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ToolStripButton cmdExportCache;
		private System.Windows.Forms.ToolStrip toolStripMain;
		private System.Windows.Forms.ToolStripDropDownButton cmdViewLog;
		private System.Windows.Forms.ToolStripMenuItem cmdViewLogConsole;
		private System.Windows.Forms.ToolStripMenuItem cmdViewLogService;
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Event Handler per notificare le azioni richieste dall'utente utilizzando gli elementi del pannello.  
		/// </summary>
		public event SOLROTIA_ToolStripItemClicked_Handler SOLROTIA_ToolStripItemClicked;

		/// <summary>
		/// Every toolbar and log-menu action goes through here, with the clicked item, this control
		/// and an optional payload.
		/// </summary>
		protected virtual void OnSOLROTIA_ToolStripItemClicked(SOLROTIA_ToolStripItemClicked_EventArgs e)
		{
			this.SOLROTIA_ToolStripItemClicked(this, e);
		}

		/// <summary>
		/// The IP list is filled once here from CheckIP.GetIP, and nothing else in the control adds
		/// to it or refreshes it.
		/// </summary>
		public ucInfo()
		{
			InitializeComponent();
			CheckIP checkIpHelper = new CheckIP();
			List<IPAddress> arrIPAdress = checkIpHelper.GetIP();

			foreach(IPAddress ip in arrIPAdress)
			{
				this.listBoxLocalIP.Items.Add(ip.ToString());
			}
		}

		/// <summary>
		/// Orario di avvio del servizio
		/// </summary>
		[Browsable(false)]
		public DateTime ServiceStartTime
		{
			get{return serviceStartTime;}
			set{serviceStartTime = value;textBoxStartTime.Text = serviceStartTime.ToString();}
		}

		/// <summary>
		/// Richieste ricevute
		/// </summary>
		public int RequestReceived
		{
			get{return requestReceived;}
			set{requestReceived = value;textBoxRRic.Text = Convert.ToString(requestReceived);}
		}

		/// <summary>
		/// Richieste accettate
		/// </summary>
		public int RequestAccepted
		{
			get{return requestAccepted;}
			set{requestAccepted= value;textBoxRAcc.Text = Convert.ToString(requestAccepted);}
		}

		/// <summary>
		/// Richieste rifiutate
		/// </summary>
		public int RequestRefused
		{
			get{return requestRefused;}
			set{requestRefused= value;textBoxRRif.Text = Convert.ToString(requestRefused);}
		}

		/// <summary>
		/// Builds the host text from the service's address and port, and adds a host name in
		/// brackets when one is known.
		/// </summary>
		public IPDPS IPDPService
		{
			get{return ipDPService;}
			set
			{
				// Cleared first, so the previous service's host does not stay visible if the new
				// text cannot be built.
				this.textBoxHost.Text = string.Empty;
				this.ipDPService = value;

				if(this.ipDPService.HostNameOrAddress != null)
				{
					try
					{
						if(this.isServiceLocal)
						{
							// For a local service the bracketed name is this machine's own name
							// from Dns.GetHostName.
							this.textBoxHost.Text = 
								string.Format("{0}:{1} ({2})",this.ipDPService.HostNameOrAddress,this.ipDPService.HostPort,Dns.GetHostName());
						}
						else
						{
							if(this.ipDPService.HostNameOrAddress.Contains(".") || this.ipDPService.HostNameOrAddress.Contains(":"))
							{
								IPHostEntry iphe = null;
								try
								{
									// A failed lookup is swallowed here, which leaves iphe null
									// and selects the "DNS non risolto" text below.
									iphe = Dns.GetHostByName(this.ipDPService.HostNameOrAddress);
								}
								catch
								{}
								if(iphe != null)
								{
									this.textBoxHost.Text = 
										string.Format("{0}:{1} ({2})",this.ipDPService.HostNameOrAddress,this.ipDPService.HostPort,iphe.HostName);
								}
								else
								{
									this.textBoxHost.Text = 
										string.Format("{0}:{1} ({2})",this.ipDPService.HostNameOrAddress,this.ipDPService.HostPort,"DNS non risolto");
								}
							}
							else
							{
								// A plain name with no dot or colon is shown as "name:port"
								// without any lookup.
								this.textBoxHost.Text = 
									string.Format("{0}:{1}",this.ipDPService.HostNameOrAddress,this.ipDPService.HostPort);
							}
						}
					}
					catch
					{
						// If anything in the formatting throws, the text falls back to the plain
						// "host:port" form.
						this.textBoxHost.Text = 
							string.Format("{0}:{1}",this.ipDPService.HostNameOrAddress,this.ipDPService.HostPort);
					}
				}
				else
				{
					this.textBoxHost.Text = string.Empty;
				}
			}
		}

		/// <summary>
		/// Indica se il console manager è collegato ad in servizio locale
		/// </summary>
		[Browsable(false)]
		public bool IsServiceLocal
		{
			get{return isServiceLocal;}
			set
			{
				isServiceLocal = value;
				// Deleting the cache is allowed when the service is local or the connection is
				// trusted, and exporting only when it is local. The IsConnectionTrusted setter
				// recomputes the same states, so the result does not depend on which of the two is
				// set first.
				cmdDeleteCache.Enabled = this.isServiceLocal | this.isConnectionTrusted;
				cmdViewLog.Enabled = true;
				cmdExportCache.Enabled = this.isServiceLocal;
				cmdSetKeepAlive.Enabled = true;
			}
		}

		/// <summary>
		/// Indica se il Console Manager ha richiesto la connessione con canale
		/// cifrato e autenticato.
		/// </summary>
		[Browsable(false)]
		public bool IsConnectionTrusted
		{
			get{return isConnectionTrusted;}
			set
			{
				this.isConnectionTrusted = value;
				this.cmdDeleteCache.Enabled = this.isServiceLocal | this.isConnectionTrusted;
				cmdViewLog.Enabled = true;
				cmdExportCache.Enabled = this.isServiceLocal;
				cmdSetKeepAlive.Enabled = true;
			}
		}

		/// <summary>
		/// Massima durata delle chiamate effettuate.
		/// Se il servizio non riceve richieste entro il tempo indicato entro la stessa rimarrà attivo
		/// altrimenti si spegnerà se la chiamata di spegnimento è effettuata col parametro oncalls==false! 
		/// </summary>
		public TimeSpan MaxTime
		{
			get{return this.maxTime;}
			set
			{
				// The text box is rewritten only on a real change. It uses the hour, minute and
				// second components, so 1:05:30 shows as "1h 5' 30''".
				if(this.maxTime != value)
				{
					this.maxTime = value;
					this.textBoxKeepAlive.Text = string.Format("{0}h {1}' {2}''",this.maxTime.Hours,this.maxTime.Minutes,this.maxTime.Seconds);
				}
			}
		}

		/// <summary>
		/// Returns the chosen folder, or null when the dialog is cancelled or the selected path
		/// does not exist.
		/// </summary>
		private string GetExportDirectory()
		{
			System.Windows.Forms.FolderBrowserDialog dlgExport = new System.Windows.Forms.FolderBrowserDialog();
			dlgExport.Description = "Esportazione della cache del servizio";
			dlgExport.ShowNewFolderButton = true;

			if(dlgExport.ShowDialog() == DialogResult.OK)
			{
				//
				// La directory indicata dovrebbe esistere ma facciamo cmq il controllo
				if(new DirectoryInfo(dlgExport.SelectedPath).Exists)
				{
					return dlgExport.SelectedPath;
				}
			}
			return null;
		}

		private void toolStrip_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{
			string directoryExport;

			// Dispatches on the item's Name. Clicks on the log drop-down button itself or on
			// separators match no case and do nothing here.
			switch(e.ClickedItem.Name)
			{
				case "cmdSetKeepAlive":
				case "cmdDeleteCache":
					// Keep-alive and cache deletion pass no payload, and the host form decides
					// what to do.
					this.OnSOLROTIA_ToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e,this,null));
					break;
				case "cmdExportCache":
					directoryExport = this.GetExportDirectory();
					// A cancelled folder choice raises no event at all, and the export path is the
					// payload.
					if(directoryExport != null)
					{
						this.OnSOLROTIA_ToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e,this,directoryExport));
					}
					break;
			}
		}

		private void cmdViewLog_DropDownItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{
			// The menu is closed before the event is raised, so it is not left open while the host
			// form handles the request.
			this.cmdViewLog.HideDropDown();
			switch(e.ClickedItem.Name)
			{
				case "cmdViewLogConsole":
				case "cmdViewLogService":
					this.OnSOLROTIA_ToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e,this,null));
					break;
			}
		}

		/// <summary>
		/// Shows resource message String20 with a warning icon, owned by this control.
		/// </summary>
		public void MessageAdv()
		{
			System.Windows.Forms.MessageBox.Show(this,TelnoTia.View.Properties.Resources.String20,"",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Exclamation);			
		}
		/// <summary>
		/// Shows resource message String32 with an error icon, owned by this control.
		/// </summary>
		public void MessageSetAutoUpdateError()
		{
			System.Windows.Forms.MessageBox.Show(this,TelnoTia.View.Properties.Resources.String32,"",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Hand);			
		}

		private void checkBoxAutoUpdate_CheckedChanged(object sender, System.EventArgs e)
		{
			if(noCheckedEvent)
			{
				return;
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucInfo));
			this.toolStripMain = new System.Windows.Forms.ToolStrip();
			this.cmdSetKeepAlive = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.cmdViewLog = new System.Windows.Forms.ToolStripDropDownButton();
			this.cmdViewLogConsole = new System.Windows.Forms.ToolStripMenuItem();
			this.cmdViewLogService = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
			this.cmdDeleteCache = new System.Windows.Forms.ToolStripButton();
			this.cmdExportCache = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.panelMain = new System.Windows.Forms.Panel();
			this.groupBoxIP = new System.Windows.Forms.GroupBox();
			this.listBoxLocalIP = new System.Windows.Forms.ListBox();
			this.groupBoxRequests = new System.Windows.Forms.GroupBox();
			this.labelRequestReceived = new System.Windows.Forms.Label();
			this.labelRequestDenied = new System.Windows.Forms.Label();
			this.textBoxRRic = new System.Windows.Forms.TextBox();
			this.textBoxRRif = new System.Windows.Forms.TextBox();
			this.textBoxRAcc = new System.Windows.Forms.TextBox();
			this.labelRequestAccepted = new System.Windows.Forms.Label();
			this.groupBoxServices = new System.Windows.Forms.GroupBox();
			this.textBoxKeepAlive = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.labelServicesHost = new System.Windows.Forms.Label();
			this.labelServicesStartTime = new System.Windows.Forms.Label();
			this.textBoxStartTime = new System.Windows.Forms.TextBox();
			this.textBoxHost = new System.Windows.Forms.TextBox();
			this.toolStripMain.SuspendLayout();
			this.panelMain.SuspendLayout();
			this.groupBoxIP.SuspendLayout();
			this.groupBoxRequests.SuspendLayout();
			this.groupBoxServices.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripMain
			// 
			resources.ApplyResources(this.toolStripMain, "toolStripMain");
			this.toolStripMain.ImageScalingSize = new System.Drawing.Size(24, 24);
			this.toolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdSetKeepAlive,
            this.toolStripSeparator5,
            this.cmdViewLog,
            this.toolStripSeparator11,
            this.cmdDeleteCache,
            this.cmdExportCache,
            this.toolStripSeparator8});
			this.toolStripMain.Name = "toolStripMain";
			this.toolStripMain.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip_ItemClicked);
			// 
			// cmdSetKeepAlive
			// 
			resources.ApplyResources(this.cmdSetKeepAlive, "cmdSetKeepAlive");
			this.cmdSetKeepAlive.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.cmdSetKeepAlive.Image = global::TelnoTia.View.Properties.Resources.date_time_preferences;
			this.cmdSetKeepAlive.Name = "cmdSetKeepAlive";
			// 
			// toolStripSeparator5
			// 
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			// 
			// cmdViewLog
			// 
			resources.ApplyResources(this.cmdViewLog, "cmdViewLog");
			this.cmdViewLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.cmdViewLog.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdViewLogConsole,
            this.cmdViewLogService});
			this.cmdViewLog.Image = global::TelnoTia.View.Properties.Resources.cmdViewLog_Image;
			this.cmdViewLog.Name = "cmdViewLog";
			this.cmdViewLog.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.cmdViewLog_DropDownItemClicked);
			// 
			// cmdViewLogConsole
			// 
			resources.ApplyResources(this.cmdViewLogConsole, "cmdViewLogConsole");
			this.cmdViewLogConsole.Image = global::TelnoTia.View.Properties.Resources.window_dialog;
			this.cmdViewLogConsole.Name = "cmdViewLogConsole";
			// 
			// cmdViewLogService
			// 
			resources.ApplyResources(this.cmdViewLogService, "cmdViewLogService");
			this.cmdViewLogService.Image = global::TelnoTia.View.Properties.Resources.server_lock;
			this.cmdViewLogService.Name = "cmdViewLogService";
			// 
			// toolStripSeparator11
			// 
			resources.ApplyResources(this.toolStripSeparator11, "toolStripSeparator11");
			this.toolStripSeparator11.Name = "toolStripSeparator11";
			// 
			// cmdDeleteCache
			// 
			resources.ApplyResources(this.cmdDeleteCache, "cmdDeleteCache");
			this.cmdDeleteCache.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.cmdDeleteCache.Image = global::TelnoTia.View.Properties.Resources.garbage;
			this.cmdDeleteCache.Name = "cmdDeleteCache";
			// 
			// cmdExportCache
			// 
			resources.ApplyResources(this.cmdExportCache, "cmdExportCache");
			this.cmdExportCache.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.cmdExportCache.Image = global::TelnoTia.View.Properties.Resources.export1;
			this.cmdExportCache.Name = "cmdExportCache";
			// 
			// toolStripSeparator8
			// 
			resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			// 
			// panelMain
			// 
			resources.ApplyResources(this.panelMain, "panelMain");
			this.panelMain.Controls.Add(this.groupBoxIP);
			this.panelMain.Controls.Add(this.groupBoxRequests);
			this.panelMain.Controls.Add(this.groupBoxServices);
			this.panelMain.Name = "panelMain";
			// 
			// groupBoxIP
			// 
			resources.ApplyResources(this.groupBoxIP, "groupBoxIP");
			this.groupBoxIP.Controls.Add(this.listBoxLocalIP);
			this.groupBoxIP.Name = "groupBoxIP";
			this.groupBoxIP.TabStop = false;
			// 
			// listBoxLocalIP
			// 
			resources.ApplyResources(this.listBoxLocalIP, "listBoxLocalIP");
			this.listBoxLocalIP.FormattingEnabled = true;
			this.listBoxLocalIP.Name = "listBoxLocalIP";
			// 
			// groupBoxRequests
			// 
			resources.ApplyResources(this.groupBoxRequests, "groupBoxRequests");
			this.groupBoxRequests.Controls.Add(this.labelRequestReceived);
			this.groupBoxRequests.Controls.Add(this.labelRequestDenied);
			this.groupBoxRequests.Controls.Add(this.textBoxRRic);
			this.groupBoxRequests.Controls.Add(this.textBoxRRif);
			this.groupBoxRequests.Controls.Add(this.textBoxRAcc);
			this.groupBoxRequests.Controls.Add(this.labelRequestAccepted);
			this.groupBoxRequests.Name = "groupBoxRequests";
			this.groupBoxRequests.TabStop = false;
			// 
			// labelRequestReceived
			// 
			resources.ApplyResources(this.labelRequestReceived, "labelRequestReceived");
			this.labelRequestReceived.Name = "labelRequestReceived";
			// 
			// labelRequestDenied
			// 
			resources.ApplyResources(this.labelRequestDenied, "labelRequestDenied");
			this.labelRequestDenied.Name = "labelRequestDenied";
			// 
			// textBoxRRic
			// 
			resources.ApplyResources(this.textBoxRRic, "textBoxRRic");
			this.textBoxRRic.Name = "textBoxRRic";
			this.textBoxRRic.ReadOnly = true;
			// 
			// textBoxRRif
			// 
			resources.ApplyResources(this.textBoxRRif, "textBoxRRif");
			this.textBoxRRif.Name = "textBoxRRif";
			this.textBoxRRif.ReadOnly = true;
			// 
			// textBoxRAcc
			// 
			resources.ApplyResources(this.textBoxRAcc, "textBoxRAcc");
			this.textBoxRAcc.Name = "textBoxRAcc";
			this.textBoxRAcc.ReadOnly = true;
			// 
			// labelRequestAccepted
			// 
			resources.ApplyResources(this.labelRequestAccepted, "labelRequestAccepted");
			this.labelRequestAccepted.Name = "labelRequestAccepted";
			// 
			// groupBoxServices
			// 
			resources.ApplyResources(this.groupBoxServices, "groupBoxServices");
			this.groupBoxServices.Controls.Add(this.textBoxKeepAlive);
			this.groupBoxServices.Controls.Add(this.label1);
			this.groupBoxServices.Controls.Add(this.labelServicesHost);
			this.groupBoxServices.Controls.Add(this.labelServicesStartTime);
			this.groupBoxServices.Controls.Add(this.textBoxStartTime);
			this.groupBoxServices.Controls.Add(this.textBoxHost);
			this.groupBoxServices.Name = "groupBoxServices";
			this.groupBoxServices.TabStop = false;
			// 
			// textBoxKeepAlive
			// 
			resources.ApplyResources(this.textBoxKeepAlive, "textBoxKeepAlive");
			this.textBoxKeepAlive.Name = "textBoxKeepAlive";
			this.textBoxKeepAlive.ReadOnly = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// labelServicesHost
			// 
			resources.ApplyResources(this.labelServicesHost, "labelServicesHost");
			this.labelServicesHost.Name = "labelServicesHost";
			// 
			// labelServicesStartTime
			// 
			resources.ApplyResources(this.labelServicesStartTime, "labelServicesStartTime");
			this.labelServicesStartTime.Name = "labelServicesStartTime";
			// 
			// textBoxStartTime
			// 
			resources.ApplyResources(this.textBoxStartTime, "textBoxStartTime");
			this.textBoxStartTime.Name = "textBoxStartTime";
			this.textBoxStartTime.ReadOnly = true;
			// 
			// textBoxHost
			// 
			resources.ApplyResources(this.textBoxHost, "textBoxHost");
			this.textBoxHost.Name = "textBoxHost";
			this.textBoxHost.ReadOnly = true;
			// 
			// ucInfo
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelMain);
			this.Controls.Add(this.toolStripMain);
			this.Name = "ucInfo";
			this.toolStripMain.ResumeLayout(false);
			this.toolStripMain.PerformLayout();
			this.panelMain.ResumeLayout(false);
			this.groupBoxIP.ResumeLayout(false);
			this.groupBoxRequests.ResumeLayout(false);
			this.groupBoxRequests.PerformLayout();
			this.groupBoxServices.ResumeLayout(false);
			this.groupBoxServices.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
