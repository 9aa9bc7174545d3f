/*
 * Finds servers over UDP and lets the user pick one. StartMulticast or StartUnicast sends the
 * probe "{ServiceNameShort}|CLIENT|EXTFIND" and posts a receive on the same socket. OnReceiveUDP
 * then adds each EXTSERVER reply to SOLROTIAServers and posts the next receive until Stop sets
 * stopBroadcast and closes the socket. clientSocket, epServer and byteData are shared between
 * SendUDP and that callback. ServiceNameShort and SOLROTIADefaultBroadcastPort must be set before
 * starting, and Display must be called afterwards to show what arrived. Choosing a row fills the
 * address and port boxes; saving copies them into Address and Port and raises
 * SOLROTIAToolStripItemClicked.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using SOLROTIA.Common;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;
using System.Threading;
using System.IO;
using System.Net.NetworkInformation;

namespace TelnoTia.View
{
    public partial class ucBroadcast : UserControl
    {
        public ucBroadcast()
        {
            // InitializeComponent must run first, because it creates dgSocket; InitializeGrid then
            // adds columns to it and BindingGrid binds it.
            InitializeComponent();
            // ServiceNameShort is still null here, so the Name column header gets only the
            // resource prefix and a space. Setting the property later does not change that header.
            InitializeGrid();
            BindingGrid();
            toolStripLabel1.Text = "";
        }
        #region Variaveis

        /// <summary>
        /// Sits between the grid and ViewSocket. Display calls ResetBindings on it to refresh the
        /// grid after rows are added.
        /// </summary>
        private BindingSource BindingSourceSocket = new BindingSource();

        /// <summary>
        /// The list Display fills with servers. ViewSocket wraps it, so rows added here reach the
        /// grid only through the ResetBindings call in Display.
        /// </summary>
        private BindingList<SOLROTIAServer> RowsSocket;
        private BindingList<SOLROTIAServer> ViewSocket;

        /// <summary>
        /// Filled by OnReceiveUDP on an I/O thread and read by Display and the Search methods on
        /// the UI thread. Duplicates are kept out by comparing all five fields.
        /// </summary>
        public List<SOLROTIAServer> SOLROTIAServers = new List<SOLROTIAServer>();

        /// <summary>
        /// Written by Stop on the caller's thread and read by OnReceiveUDP to decide whether to
        /// post another receive.
        /// </summary>
        private bool stopBroadcast;

        private Socket clientSocket;
        /// <summary>
        /// Starts as the probe target. Each EndReceiveFrom and BeginReceiveFrom overwrites it by
        /// ref with the endpoint a reply came from.
        /// </summary>
        private EndPoint epServer;
        /// <summary>
        /// The 1024-byte receive buffer. It is replaced before each receive, so a reply is decoded
        /// from a fresh buffer whose unused bytes are zero.
        /// </summary>
        private byte[] byteData;

        private delegate void AddAddRowToGridDelegate(SOLROTIAServer item);
        
        /// <summary>
        /// Group the StartMulticast probe is sent to. Servers must join this group and listen on
        /// SOLROTIADefaultBroadcastPort.
        /// </summary>
        IPAddress mcastAddress = IPAddress.Parse(new SOLROTIA.Plugin.Constants().MulticastGroup);

        public List <IPAddress>IPs;

        public event SOLROTIA_ToolStripItemClicked_Handler SOLROTIAToolStripItemClicked;
        protected virtual void OnSOLROTIAToolStripItemClicked(SOLROTIA_ToolStripItemClicked_EventArgs e)
        {
            SOLROTIAToolStripItemClicked(this, e);
        }
        public event SOLROTIAMessageChangedHandler SOLROTIAMessageChanged;
        protected virtual void OnSOLROTIAMessageChanged(SOLROTIAMessageChangedEventArgs e)
        {
            SOLROTIAMessageChanged(this, e);
        }
        #endregion Variaveis

        #region Propertys

        private string address;
        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        /// <summary>
        /// Name or address of the server to preselect in Display, compared case-insensitively. If
        /// it contains a dot, Display turns on the IP view.
        /// </summary>
        public string CurrentServer;

        private int port;
        public int Port
        {
            get { return port; }
            set { port = value; }
        }
        private string serviceNameShort;
        [System.ComponentModel.Browsable(false)]
        public string ServiceNameShort
        {
            get { return serviceNameShort; }
            set { 
                // A null value is stored, but the label keeps its previous text.
                serviceNameShort = value;
                if (serviceNameShort != null)
                {
                    label1.Text = string.Format(TelnoTia.View.Properties.Resources.String35 + " {0} " + TelnoTia.View.Properties.Resources.String40, serviceNameShort);
                }
            }
        }

        private int defaultBroadcastPort;
        /// <summary>
        /// The UDP port both probes are sent to. It must be set before StartUnicast or
        /// StartMulticast, since the endpoint is built from it at that moment.
        /// </summary>
        public int SOLROTIADefaultBroadcastPort
        {
            get { return defaultBroadcastPort; }
            set
            {
                defaultBroadcastPort = value;
            }
        }

        #endregion Propertys

        #region Metodos Privados

        public void StartUnicast(IPAddress ip)
        {
            // Clears the flag so the receive loop keeps going after an earlier Stop.
            stopBroadcast = false;
            InitializeUDPUnicast(ip);

            // The same probe text as StartMulticast, but sent to one address, such as a subnet
            // broadcast from GetSubnetMasks.
            SendUDP(string.Format("{0}|CLIENT|EXTFIND", this.ServiceNameShort));
        }

        public void StartMulticast()
        {
            stopBroadcast = false;
            InitializeUDPMulticast();
            SendUDP(string.Format("{0}|CLIENT|EXTFIND", this.ServiceNameShort));
        }

        public void Stop()
        {
            // Setting this stops OnReceiveUDP from posting another receive.
            stopBroadcast = true;
            // The pause gives a callback already running time to see the flag before the socket
            // closes. A receive still pending when Close runs fails inside its callback, and the
            // catch there ends the loop.
            Thread.Sleep(500);
            if (clientSocket != null)
            {
                // A socket that only used SendTo is not connected, so Shutdown is skipped and the
                // socket is just closed.
                if (clientSocket.Connected)
                {
                    clientSocket.Shutdown(SocketShutdown.Both);
                }
                clientSocket.Close();
                clientSocket = null;
            }

        }
        private void InitializeGrid()
        {
            // Only the five columns below are shown. Each DataPropertyName must match a
            // SOLROTIAServer property, and the Name values are the keys Display and the event
            // handlers use to read cells.
            dgSocket.AutoGenerateColumns = false;

            DataGridViewTextBoxColumn DataGridViewPlugIn = new DataGridViewTextBoxColumn();
            DataGridViewPlugIn.Name = "Name";
            DataGridViewPlugIn.DataPropertyName = "Name";
            DataGridViewPlugIn.HeaderText = TelnoTia.View.Properties.Resources.String35 + " " + this.ServiceNameShort;

            DataGridViewTextBoxColumn DataGridViewMethod = new DataGridViewTextBoxColumn();
            DataGridViewMethod.Name = "Port";
            DataGridViewMethod.DataPropertyName = "Port";
            DataGridViewMethod.HeaderText = TelnoTia.View.Properties.Resources.String36;

            DataGridViewTextBoxColumn DataGridViewDescription = new DataGridViewTextBoxColumn();
            DataGridViewDescription.Name = "Address";
            DataGridViewDescription.DataPropertyName = "Address";
            DataGridViewDescription.HeaderText = TelnoTia.View.Properties.Resources.String37;

            DataGridViewTextBoxColumn DataGridViewPlugInId = new DataGridViewTextBoxColumn();
            DataGridViewPlugInId.Name = "Products";
            DataGridViewPlugInId.DataPropertyName = "Products";
            DataGridViewPlugInId.HeaderText = TelnoTia.View.Properties.Resources.String38;

            DataGridViewTextBoxColumn DataGridViewAuthor = new DataGridViewTextBoxColumn();
            DataGridViewAuthor.Name = "Customers";
            DataGridViewAuthor.DataPropertyName = "Customers";
            DataGridViewAuthor.HeaderText = TelnoTia.View.Properties.Resources.String39;


            dgSocket.Columns.Add(DataGridViewPlugIn);
            dgSocket.Columns.Add(DataGridViewMethod);
            dgSocket.Columns.Add(DataGridViewDescription);
            dgSocket.Columns.Add(DataGridViewPlugInId);
            dgSocket.Columns.Add(DataGridViewAuthor);

        }

        private void BindingGrid()
        {
            // A new pair of lists is built on every call, so each Display starts from an empty
            // grid instead of adding to old rows.
            RowsSocket = new BindingList<SOLROTIAServer>();
            // This BindingList wraps RowsSocket instead of copying it, so the rows added to
            // RowsSocket are what the grid shows.
            ViewSocket = new BindingList<SOLROTIAServer>(RowsSocket);
            BindingSourceSocket.DataSource = ViewSocket;
            dgSocket.DataSource = BindingSourceSocket;
        }

        private void InitializeUDPUnicast(IPAddress ipsBroadcast)
        {
            clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // A TTL of 50 applies only to multicast. DontRoute keeps the probe on directly
            // attached networks.
            clientSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 50);
            clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1);
            // Needed for the send to be allowed when ipsBroadcast is a broadcast address such as
            // 192.168.1.255.
            clientSocket.EnableBroadcast = true;
            IPEndPoint ipServer = new IPEndPoint(ipsBroadcast, this.SOLROTIADefaultBroadcastPort);
            epServer = (EndPoint)ipServer;
        }

        /// <summary>
        /// Builds a socket aimed at the multicast group instead of a broadcast address. Broadcast
        /// is not enabled here, because the target is the group.
        /// </summary>
        private void InitializeUDPMulticast()
        {
            clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            IPEndPoint ipServer = new IPEndPoint(mcastAddress, this.SOLROTIADefaultBroadcastPort);
            epServer = (EndPoint)ipServer;
            clientSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 50);
            clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1);
        }

        private void SendUDP(string msgSend)
        {
            DebugWrite(string.Format("SendUDP({0})", msgSend));

            byte[] byData = GetBytes(msgSend);
            // Send failures are swallowed in OnSendUDP. When the send fails, no reply arrives and
            // SOLROTIAServers stays unchanged.
            clientSocket.BeginSendTo(byData, 0, byData.Length, SocketFlags.None, epServer,
              new AsyncCallback(OnSendUDP), null);
            // The receive is posted on the same socket right after the send, so replies addressed
            // to the port the probe left from are caught. Only one receive is outstanding at a
            // time.
            byteData = new byte[1024];
            clientSocket.BeginReceiveFrom(byteData, 0, byteData.Length, SocketFlags.None,
            ref epServer, new AsyncCallback(OnReceiveUDP), null);
        }

        private byte[] GetBytes(string stringMessage)
        {
            return GetEnc().GetBytes(stringMessage);
        }

        private string GetString(byte[] byteMessage)
        {
            return GetEnc().GetString(byteMessage);
        }

        private string GetString(byte[] byteMessage, Int32 index, Int32 count)
        {
            return GetEnc().GetString(byteMessage, index, count);
        }

        /// <summary>
        /// Sender and servers must use the same encoding. Code page 1252 is tried first; if
        /// GetEncoding throws, for example because that code page isn't registered, UTF-8 is used
        /// instead.
        /// </summary>
        private System.Text.Encoding GetEnc()
        {
            System.Text.Encoding enc = null;

            try
            {
                enc = System.Text.Encoding.GetEncoding(1252);
            }
            catch (Exception)
            {
                try
                {
                    enc = System.Text.Encoding.UTF8;
                }
                catch (Exception)
                {
                    enc = System.Text.Encoding.ASCII;
                }
            }
            return enc;
        }

        private void OnSendUDP(IAsyncResult ar)
        {
            try
            {
                clientSocket.EndSendTo(ar);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles one reply and then posts the next receive, so replies keep arriving until
        /// stopBroadcast is set. It runs on an I/O thread, not the UI thread, and only adds to
        /// SOLROTIAServers; the grid shows new entries on the next Display. Any exception is caught and
        /// no further receive is posted, so a malformed reply ends listening.
        /// </summary>
        private void OnReceiveUDP(IAsyncResult ar)
        {
            // Any failure below, from a closed socket to a bad port number, lands in the empty
            // catch and ends listening.
            try
            {
                clientSocket.EndReceiveFrom(ar, ref epServer);
                // The whole 1024-byte buffer is decoded, not just the bytes received. The text
                // therefore ends in NUL characters, which are stripped from the name, products and
                // customers fields below.
                string message = GetString(byteData, 0, byteData.Length);

                DebugWrite(string.Format("OnReceiveUDP({0})", message));
                string[] msgs;
                msgs = message.Split('|');
                // A reply needs at least five '|' fields: service, "EXTSERVER", host:port list, an
                // unused field, and name. Products and customers are optional sixth and seventh
                // fields.
                if (msgs.Length >= 5)
                {
                    if (msgs[0] == this.ServiceNameShort && msgs[1] == "EXTSERVER")
                    {
                        DebugWrite(string.Format("OnReceiveUDP({0})", message));
                        string[] msgHostPorts = msgs[2].Split(';');
                        foreach (string srv in msgHostPorts)
                        {
                            SOLROTIAServer solrotiaServer = new SOLROTIAServer();
                            StringBuilder sb = new StringBuilder(msgs[4]);
                            solrotiaServer.Name = sb.Replace("\0", string.Empty).ToString();
                            if (msgs.Length >= 6)
                            {
                                sb = new StringBuilder(msgs[5]);
                                solrotiaServer.Products = sb.Replace("\0", string.Empty).ToString();
                                sb = null;
                            }
                            if (msgs.Length >= 7)
                            {
                                sb = new StringBuilder(msgs[6]);
                                solrotiaServer.Customers = sb.Replace("\0", string.Empty).ToString();
                                sb = null;
                            }
                            string[] message1 = srv.Split(':');
                            // An entry without a colon keeps a null Address and port 0, but it is
                            // still added to the list.
                            if (message1.Length >= 2)
                            {
                                solrotiaServer.Address = message1[0].ToString();
                                solrotiaServer.Port = Convert.ToInt32(message1[1].ToString());
                            }
                            // An entry is skipped only when all five fields match an existing one.
                            // The same host reporting different products is added again.
                            if (this.SOLROTIAServers.Find(delegate(SOLROTIAServer sk) { return sk.Address == solrotiaServer.Address
                                && sk.Name == solrotiaServer.Name
                                && sk.Port == solrotiaServer.Port
                                && sk.Products == solrotiaServer.Products
                                && sk.Customers == solrotiaServer.Customers;
                            }) == null)
                            {
                                this.SOLROTIAServers.Add(solrotiaServer);
                            }
                            solrotiaServer = null;
                        }
                       
                    }
                }
                // Posting the next receive only after the current reply is handled keeps exactly
                // one receive outstanding.
                if (!this.stopBroadcast)
                {
                    this.byteData = new byte[1024];
                    this.clientSocket.BeginReceiveFrom(this.byteData, 0, byteData.Length, SocketFlags.None,
                      ref this.epServer, new AsyncCallback(this.OnReceiveUDP), null);
                }
            }
            catch
            {
            }
        }

        #endregion Metodos Privados

        #region Metodos Publicos


        /// <summary>
        /// Procura servidores na maquina Local
        /// </summary>
        /// <returns></returns>
        public SOLROTIAServer SearchLocalMachine()
        {
            SOLROTIAServer solrotiaServerLocal = null;
            DebugWrite(string.Format("SearchLocalMachine({0})", "..."));
            if (this.SOLROTIAServers != null)
            {
                foreach (SOLROTIAServer solrotiaServer in this.SOLROTIAServers)
                {
                    DebugWrite(string.Format("solrotiaServer.Address({0})", solrotiaServer.Address));
                    DebugWrite(string.Format("Dns.GetHostName()({0})", Dns.GetHostName()));
                    // Matches only entries whose Address is a host name equal to this machine's,
                    // ignoring case. Entries given as IP addresses are never returned here.
                    if (string.Compare(solrotiaServer.Address, Dns.GetHostName(), true) == 0)
                    {
                        DebugWrite(string.Format("solrotiaServerLocal({0})", solrotiaServerLocal));
                        solrotiaServerLocal = solrotiaServer;
                        break;
                    }
                }
            }
            return solrotiaServerLocal;
        }

        /// <summary>
        /// retorna quando tem uma unica maquina na LAN
        /// </summary>
        /// <returns></returns>
        public SOLROTIAServer SearchOneMachine()
        {
            SOLROTIAServer solrotiaServerLocal = null;
            // Returns null if zero or several servers were found, so a caller can auto-pick only
            // when there is exactly one.
            if (this.SOLROTIAServers != null && this.SOLROTIAServers.Count == 1)
            {
                solrotiaServerLocal = this.SOLROTIAServers[0];
            }
            return solrotiaServerLocal;
        }

        /// <summary>
        /// Procura na SOLROTIAServers o addressToSearch.
        /// </summary>
        /// <param name="addressToSearch">Address a ser procurado</param>
        /// <returns>Servidor encontrado ou null</returns>
        public SOLROTIAServer SearchByDUSAddress(string addressToSearch)
        {
            SOLROTIAServer solrotiaServerLocal = null;
            if (this.SOLROTIAServers != null)
            {
                foreach (SOLROTIAServer solrotiaServer in this.SOLROTIAServers)
                {
                    // Case-insensitive, returning the first match in list order, which Display may
                    // have sorted by Name.
                    if (string.Compare(solrotiaServer.Address, addressToSearch, true) == 0)
                    {
                        solrotiaServerLocal = solrotiaServer;
                        break;
                    }
                }
            }
            return solrotiaServerLocal;
        }

        public void Display()
        {

            // Rebinds to new empty lists, so calling Display again, for instance from the
            // checkbox, does not duplicate rows.
            this.BindingGrid();
            /*
             * Caso Excessão
             * */
            if (this.SOLROTIAServers == null || this.SOLROTIAServers.Count <= 0)
            {
                this.SOLROTIAServers = new List<SOLROTIAServer>();
                SOLROTIAServer solrotiaServer = new SOLROTIAServer();
                solrotiaServer.Name = "127.0.0.1";
                solrotiaServer.Address = "127.0.0.1";
                solrotiaServer.Port = new SOLROTIA.Plugin.Constants().ServicePortTCPDefault;
                this.SOLROTIAServers.Add(solrotiaServer);
            }
            if (this.SOLROTIAServers != null && this.SOLROTIAServers.Count > 0)
            {
                this.SOLROTIAServers.Sort(delegate(SOLROTIAServer p1, SOLROTIAServer p2) { return p1.Name.CompareTo(p2.Name); });
            }
            // Rows are added to the wrapped list, which raises no change events; ResetBindings
            // below makes the grid pick them up.
            foreach (SOLROTIAServer SOLROTIAServer in this.SOLROTIAServers)
            {
                this.RowsSocket.Add(SOLROTIAServer);
            }
            if (this.SOLROTIAServers != null && this.SOLROTIAServers.Count > 0)
            {
                this.BindingSourceSocket.ResetBindings(false);
            }
            this.dgSocket.Focus();

            // Setting Checked raises CheckedChanged, which runs Display again with the IP view on
            // before this call continues.
            if (CurrentServer != null && CurrentServer.Contains("."))
            {
                this.checkBoxViewIP.Checked = true;
            }

            if (!this.checkBoxViewIP.Checked)
            {
                foreach (DataGridViewRow row in this.dgSocket.Rows)
                {
                    try
                    {
                        if (row.Cells["Address"].Value != System.DBNull.Value)
                        {
                            int count = 0;
                            foreach (char car in row.Cells["Address"].Value.ToString().ToCharArray())
                            {
                                if (car == '.')
                                {
                                    count++;
                                }
                            }
                            if (count >= 3)
                            {
                                // A row holding the current cell can't be made invisible, so the
                                // current cell is cleared first.
                                this.dgSocket.CurrentCell = null;
                                row.Visible = false;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }


            if (CurrentServer != null)
            {
                foreach (DataGridViewRow row in this.dgSocket.Rows)
                {


                    // Selects the first row whose Name or Address equals CurrentServer, ignoring
                    // case. SelectionChanged then copies that row into the address and port boxes.
                    if (row.Cells["Name"].Value.ToString().ToUpper() == CurrentServer.ToUpper() || row.Cells["Address"].Value.ToString().ToUpper() == CurrentServer.ToUpper())
                    {
                        try
                        {
                            this.dgSocket.CurrentCell = null;
                            row.Selected = true;
                            this.dgSocket.CurrentCell = row.Cells[0];
                            break;
                        }
                        catch
                        {
                        }
                    }
                }
            }
             
        }


        public List<IPAddress> GetSubnetMasks()
        {

            List<IPAddress> sub_masks = new List<IPAddress>();

            List<IPAddress> ips = new CheckIP().GetIP();

            if (ips != null && ips.Count == 1 && ips[0].ToString() == "127.0.0.1")
            {
                sub_masks.Add(ips[0]);
                ips = null;
                return sub_masks;
            }

            
            foreach (IPAddress ip in ips)
            {
                foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (UnicastIPAddressInformation ip2 in n.GetIPProperties().UnicastAddresses)
                    {
                        if (ip2.Address.ToString() == ip.ToString() && ip2.IPv4Mask != null)
                        {
                            byte[] ipAdressBytes = ip2.Address.GetAddressBytes();
                            byte[] subnetMaskBytes = ip2.IPv4Mask.GetAddressBytes();

                            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                            {
                                // Raised, for example, when a 16-byte IPv6 address is paired with
                                // a 4-byte mask.
                                throw new ArgumentException("Lengths of IP address and subnet mask do not match.");
                            }

                            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
                            for (int i = 0; i < broadcastAddress.Length; i++)
                            {
                                broadcastAddress[i] = (byte)(ipAdressBytes[i] | (subnetMaskBytes[i] ^ 255));
                            }
                            sub_masks.Add(new IPAddress(broadcastAddress));
                        }
                    }
                }
            }
            ips = null;
            return sub_masks;
        }


        #endregion Metodos Publicos

        #region Eventos Controles

        private void dgSocket_SelectionChanged(object sender, EventArgs e)
        {
            if (this.dgSocket.SelectedRows != null && this.dgSocket.SelectedRows.Count > 0)
            {
                // Keeps the address and port boxes in step with the selected row, so saving sends
                // the user's choice.
                this.textBoxAddress.Text = this.dgSocket.SelectedRows[0].Cells["Address"].Value.ToString();
                this.textBoxPort.Text = this.dgSocket.SelectedRows[0].Cells["Port"].Value.ToString();
            }
        }

        //Specifies that the "KeyPress" event accept only numbers.
        private void txtNumeric_KeyPress(object sender, KeyPressEventArgs e)
        {
            // KeyChar 8 is backspace, kept so digits can still be deleted.
            if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != 8) { e.Handled = true; }
        }

        private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Name == "cmdSaveServer")
            {
                int portValue;
                // Port text that isn't a whole number cancels the save silently, so Address and
                // Port keep their old values.
                if (!int.TryParse(this.textBoxPort.Text, out portValue))
                {
                    return;
                }
                this.Address = this.textBoxAddress.Text;
                this.Port = portValue;
                // Address and Port are set before the event, so a handler can read them from the
                // sender.
                OnSOLROTIAToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e, this,"Save"));
            }
        }

        private void dgSocket_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                // Enter on the grid acts like the save button.
                this.cmdSaveServer.PerformClick();
                e.Handled = true;
            }

        }

        private void dgSocket_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                // Marking Enter handled on key-down stops the grid from moving to the next row
                // before the key-up saves the row the user chose.
                e.Handled = true;
            }

        }

        private void dgSocket_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double-click on the column header has row index -1 and is ignored.
            if (e.RowIndex == -1)
            {
                return;
            }
            this.textBoxAddress.Text = this.dgSocket.Rows[e.RowIndex].Cells["Address"].Value.ToString();
            this.textBoxPort.Text = this.dgSocket.Rows[e.RowIndex].Cells["Port"].Value.ToString();
            this.cmdSaveServer.PerformClick();
        }

        #endregion Eventos Controles

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Rebuilds the grid so rows with dotted IP addresses are shown or hidden to match the
            // checkbox.
            Display();
        }

        public void DebugWrite(string bufferLog)
        {

            try
            {
                // One log file per day, named BROADCAST_yyyy-MM-dd.LOG, in the user's Personal
                // folder. Any failure is swallowed, so logging never interrupts discovery, even
                // when called from the receive callback.
                StringBuilder sbLogFullNameDay = new StringBuilder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), string.Format("{1}_{0}.LOG", DateTime.Now.ToString("yyyy-MM-dd"), "BROADCAST")));
                int count = 0;
                count++;
                if (count != 100)
                {
                    bufferLog = DebugWrite(bufferLog, true, sbLogFullNameDay);
                }
            }
            catch
            {
            }
        }
        private string DebugWrite(string bufferLog, bool forceNewLine, StringBuilder sbLogFullNameDay)
        {
            // Every line is prefixed with the time as HH.mm.ss.fff and a semicolon, and the file
            // is opened in append mode on each call.
            bufferLog = DateTime.Now.ToString("HH.mm.ss.fff") + ";" + bufferLog;

            using (StreamWriter sw = new StreamWriter(sbLogFullNameDay.ToString(), true))
            {
                if (forceNewLine)
                {
                    sw.WriteLine(bufferLog);
                }
                else
                {
                    sw.Write(bufferLog);
                }
            }
            return bufferLog;
        }

    }
    /// <summary>
    /// One discovered or fallback server row. Its property names are the grid's DataPropertyName
    /// values and are also the fields compared when deciding whether a reply is a duplicate.
    /// </summary>
    public class SOLROTIAServer
    {
        string name;
        int port;
        string address;
        string products;
        string customers;

        public SOLROTIAServer()
        {
            this.name = null;
            this.port = 0;
            this.address = null;
            this.products = null;
            this.customers = null;
        }
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        public int Port
        {
            get { return this.port; }
            set { this.port = value; }
        }

        public string Address
        {
            get { return this.address; }
            set { this.address = value; }
        }

        public string Products
        {
            get { return this.products; }
            set { this.products = value; }
        }

        public string Customers
        {
            get { return this.customers; }
            set { this.customers = value; }
        }

    }
}
