/*
 * Shows the open connections as a read-only grid of SocketRequest rows and turns two toolbar
 * buttons into confirmed requests for the hosting code. The caller assigns RequestsQueueConn, and
 * its setter refills an internal BindingList that the grid reads through a BindingSource. The
 * constructor must build the columns and the binding first, because the refill depends on them.
 * Toolbar clicks show a yes/no prompt and, unless the user answers No, raise
 * SOLROTIA_ToolStripItemClicked carrying either no item or the selected row's request. The
 * remaining public methods only show message boxes or switch the whole control on or off.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

using TelnoTia.Model;

using SOLROTIA.Common;
using Melreno.Mail;
using Melreno.PL.Mail;

namespace TelnoTia.View
{
    public partial class ucConnOpen : UserControl
    {
        private BindingSource BindingSourceRequestConn = new BindingSource();
        /// <summary>
        /// RowsGridRequestConn is the list that gets cleared and filled. ViewGridRequestConn wraps
        /// it, so the grid sees the same items, but changes made through Rows raise no ListChanged
        /// on the view. That is why each refill ends with ResetBindings.
        /// </summary>
        private BindingList<SocketRequest> RowsGridRequestConn = null;
        private BindingList<SocketRequest> ViewGridRequestConn = null;

        private List<SocketRequest> requestsQueueConn;
        /// <summary>
        /// Setting the property replaces the reference and refills the grid at once. Later changes
        /// made inside the same list appear only after UpdateTabRequestConn is called.
        /// </summary>
        public List<SocketRequest> RequestsQueueConn
        {
            get
            {
                return requestsQueueConn;
            }
            set
            {
                requestsQueueConn = value;
                UpdateTabRequestConn();
            }
        }

        private bool isServiceLocal = true;
        public bool IsServiceLocal
        {
            get
            {
                return isServiceLocal;
            } 
            set
            {
                isServiceLocal = value;
                cmdConnLost.Enabled = (isServiceLocal || isConnectionTrusted);
                cmdConnCloseForce.Enabled = (isServiceLocal || isConnectionTrusted);

                cmdConnLost.Enabled = true;
                cmdConnCloseForce.Enabled = true;
            }
        }

        private bool isConnectionTrusted;
        public bool IsConnectionTrusted
        {
            get
            {
                return isConnectionTrusted;
            }
            set
            {
                isConnectionTrusted = value;
                cmdConnLost.Enabled = (isServiceLocal || isConnectionTrusted);
                cmdConnCloseForce.Enabled = (isServiceLocal || isConnectionTrusted);

                cmdConnLost.Enabled = true;
                cmdConnCloseForce.Enabled = true;
            } 
        }

        public ucConnOpen()
        {
            InitializeComponent();

            // InitializeGrid needs dgRequestsOpen, which InitializeComponent creates. BindingGrid
            // must run before any RequestsQueueConn assignment, because UpdateTabRequestConn
            // clears RowsGridRequestConn and would fail while it is still null.
            InitializeGrid(false);
            BindingGrid();
        }

        //================================================================================
        #region SOLROTIA_ToolStripItemClicked

        public event SOLROTIA_ToolStripItemClicked_Handler SOLROTIA_ToolStripItemClicked;
        protected virtual void OnSOLROTIA_ToolStripItemClicked(SOLROTIA_ToolStripItemClicked_EventArgs e)
        {
            // Passes this control as sender, so a handler shared by several controls can tell
            // which one raised the event.
            SOLROTIA_ToolStripItemClicked(this, e);
        }

        #endregion

        //================================================================================
        #region Management ToolStrip Menu Events

        private void ToolStripMain_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Buttons are told apart by their designer Name, so renaming cmdConnLost or
            // cmdConnCloseForce drops them into the default case. Separator clicks also land there
            // and do nothing.
            switch (e.ClickedItem.Name)
            {
                case "cmdConnLost":

                   // Button2 makes No the default, so pressing Enter declines. Any other answer
                   // raises the event with a null item, meaning the request concerns no particular
                   // row.
                   if (MessageBox.Show(this, TelnoTia.View.Properties.Resources.String15, e.ClickedItem.ToolTipText, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.No)
                    {
                        OnSOLROTIA_ToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e, this, null));
                    }
                    break;

                case "cmdConnCloseForce":

                    // MultiSelect is off and selection takes whole rows, so at most one row is
                    // selected and index 0 is the only candidate. Its DataBoundItem is the
                    // SocketRequest shown in that row.
                    if (dgRequestsOpen.SelectedRows != null && dgRequestsOpen.SelectedRows.Count > 0)
                    {
                        if (MessageBox.Show(this, TelnoTia.View.Properties.Resources.String16, e.ClickedItem.ToolTipText, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.No)
                        {
                            OnSOLROTIA_ToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e, this, dgRequestsOpen.SelectedRows[0].DataBoundItem));
                        }
                    }
                    else
                    {
                        // With no row selected the user only gets an information box, and no event
                        // is raised.
                        MessageBox.Show(this, TelnoTia.View.Properties.Resources.String17, e.ClickedItem.ToolTipText, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    break;

                default:
                    break;
            }
        }
 
        #endregion

        //================================================================================
        #region Setup Open Connections Grid 

        private void InitializeGrid(bool autoGenerateColumns)
        {
            // Clearing first lets the method run again without duplicating columns. AllCells here
            // replaces the DisplayedCells mode set in the designer.
            dgRequestsOpen.Columns.Clear();

            dgRequestsOpen.AutoGenerateColumns = autoGenerateColumns;
            dgRequestsOpen.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

            // With auto-generation off, each column reads the SocketRequest property named by its
            // DataPropertyName. Headers come from localized resources, and display order follows
            // the Add calls below.
            if (autoGenerateColumns == false)
            {
                DataGridViewTextBoxColumn remoteHost = new DataGridViewTextBoxColumn();
                remoteHost.Name = "RemoteHost";
                remoteHost.DataPropertyName = "RemoteHost";
                remoteHost.HeaderText = TelnoTia.View.Properties.Resources.String401;

                DataGridViewTextBoxColumn PCName = new DataGridViewTextBoxColumn();
                PCName.Name = "PCName";
                PCName.DataPropertyName = "PCName";
                PCName.HeaderText = TelnoTia.View.Properties.Resources.String402;
                
                DataGridViewTextBoxColumn dataRichiesta = new DataGridViewTextBoxColumn();
                dataRichiesta.Name = "DataRichiesta";
                dataRichiesta.DataPropertyName = "DataRichiesta";
                dataRichiesta.HeaderText = TelnoTia.View.Properties.Resources.String403;

                DataGridViewTextBoxColumn sessionID = new DataGridViewTextBoxColumn();
                sessionID.Name = "SessionID";
                sessionID.DataPropertyName = "SessionID";
                sessionID.HeaderText = TelnoTia.View.Properties.Resources.String404;

                DataGridViewTextBoxColumn customerCode = new DataGridViewTextBoxColumn();
                customerCode.Name = "CustomerCode";
                customerCode.DataPropertyName = "CustomerCode";
                customerCode.HeaderText = TelnoTia.View.Properties.Resources.String405;

                DataGridViewTextBoxColumn WsID = new DataGridViewTextBoxColumn();
                WsID.Name = "WsID";
                WsID.DataPropertyName = "WsID";
                WsID.HeaderText = TelnoTia.View.Properties.Resources.String406;
                
                DataGridViewTextBoxColumn packageCode = new DataGridViewTextBoxColumn();
                packageCode.Name = "PackageCode";
                packageCode.DataPropertyName = "PackageCode";
                packageCode.HeaderText = TelnoTia.View.Properties.Resources.String407;
                
                DataGridViewTextBoxColumn liveFromDate = new DataGridViewTextBoxColumn();
                liveFromDate.Name = "LiveFromDate";
                liveFromDate.DataPropertyName = "LiveFromDate";
                liveFromDate.HeaderText = TelnoTia.View.Properties.Resources.String408;
                
                dgRequestsOpen.Columns.Add(remoteHost);
                dgRequestsOpen.Columns.Add(PCName);
                dgRequestsOpen.Columns.Add(dataRichiesta);
                dgRequestsOpen.Columns.Add(sessionID);
                dgRequestsOpen.Columns.Add(customerCode);
                dgRequestsOpen.Columns.Add(WsID);
                dgRequestsOpen.Columns.Add(packageCode);
                dgRequestsOpen.Columns.Add(liveFromDate);
            }
        }

        private void BindingGrid()
        {
            // The BindingSource sits between the grid and the list, so a whole refill can be
            // announced to the grid with a single ResetBindings call.
            RowsGridRequestConn = new BindingList<SocketRequest>();
            ViewGridRequestConn = new BindingList<SocketRequest>(RowsGridRequestConn);
            BindingSourceRequestConn.DataSource = ViewGridRequestConn;
            dgRequestsOpen.DataSource = BindingSourceRequestConn;
        }

        public void UpdateTabRequestConn()
        {
            // The grid is rebuilt from scratch each time. A null queue leaves it empty and null
            // entries are skipped, so a queue of three items with one null shows two rows.
            RowsGridRequestConn.Clear();

            if (requestsQueueConn != null)
            {
                foreach (SocketRequest socketRequest in requestsQueueConn)
                {
                    try
                    {
                        if (socketRequest != null)
                        {
                            RowsGridRequestConn.Add(socketRequest);
                        }
                    }
                    catch
                    {

                    }
                }
            }

            // false tells the BindingSource that the item type is unchanged, so the grid redraws
            // its rows without rebuilding its columns.
            BindingSourceRequestConn.ResetBindings(false);
        }

        #endregion

        //================================================================================
        #region Various events

        public void MessageAdv()
        {
            MessageBox.Show(this, TelnoTia.View.Properties.Resources.String18, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void MessageNoConnectionTimedout()
        {
            MessageBox.Show(this, TelnoTia.View.Properties.Resources.String19, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public void MessageNoConnectionTimedout1()
        {
            MessageBox.Show(this, TelnoTia.View.Properties.Resources.String19, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }


        /// <summary>
        /// Each message becomes its own line of one box. A Status of 0 or more shows an information
        /// icon, and a negative Status such as -1 shows an error icon with the same text.
        /// </summary>
        public void MessageResponseMessage(ResponseMessage responseMessage)
        {
            StringBuilder strError = new StringBuilder();
            foreach (string message in responseMessage.message)
            {
                strError.AppendLine(message);
            }

            if (responseMessage.Status >= 0)
            {
                MessageBox.Show(this, strError.ToString(), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(this, strError.ToString(), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
       

        /// <summary>
        /// Disabling the UserControl also disables its toolbar and grid, because child controls
        /// follow their parent's Enabled state.
        /// </summary>
        public void SetEnable(bool enable)
        {
            Enabled = enable;
        }
        #endregion

    }
}
