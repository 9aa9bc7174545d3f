/*
 * Shows a fixed table of socket slots in a read-only grid, one row for each index from 0 to 127.
 * The constructor builds the columns and fills the bound list with placeholder rows of dashes.
 * After that, assigning a new list to Infos updates only the rows whose SocketID that list names.
 * An open socket copies its user, workstation and remote host into its row, a closed socket gets
 * the dashes back, and a null list resets every row before the grid re-reads them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using TelnoTia.Model;
using TelnoTia.View.Properties;
using System.ComponentModel;

namespace TelnoTia.View
{
    public partial class ucSockets : UserControl
    {
        #region Variabili definite;

        /// <summary>
        /// ViewSocket wraps RowsSocket, so both reach the same OpenSocket objects: the rows added
        /// to RowsSocket during setup are the ones the grid shows and UpdateTabSocket edits.
        /// </summary>
        BindingList<OpenSocket> ViewSocket ;
        BindingList<OpenSocket> RowsSocket ;

        List<SocketInfo> infos;
        readonly BindingSource BindingSourceSocket = new BindingSource();

        /// <summary>
        /// Number of placeholder rows; a SocketID at or above this value has no row to update.
        /// </summary>
        int maxConnection = 128;
        bool isServiceLocal = false;

        #endregion

        #region Costructor

        public ucSockets()
        {
            // InitializeComponent must run first, because the next two calls work on the dgSocket
            // it creates.
            this.InitializeComponent();
            this.InitializeGrid();
            this.BindingGrid();
        }

        #endregion

        #region Proprietà

        [Browsable(false)]
        public List<SocketInfo> Infos
        {
            get { return infos; }

            set
            {
                // Only a different list reference triggers a refresh, so changing items inside the
                // same list and assigning it again updates nothing.
                if (infos != value)
                {
                    infos = value;
                    this.UpdateTabSocket();
                }
            }
        }

        public Boolean IsServiceLocal
        {
            get { return isServiceLocal; }
            set
            {

                isServiceLocal = value;
            }
        }
        
        #endregion

        #region Metodi Privati

        private void InitializeGrid()
        {
            // With column generation off, the grid shows only the four columns added below, each
            // bound through DataPropertyName to an OpenSocket property.
            this.dgSocket.AutoGenerateColumns = false;
            var colSockets = new DataGridViewTextBoxColumn();
            colSockets.DataPropertyName = "SocketID";
            colSockets.HeaderText = "Socket";
            
            var UserID = new DataGridViewTextBoxColumn();
            UserID.DataPropertyName = "UserID";
            UserID.HeaderText = Resources.String41;
            
            var colWorkstation = new DataGridViewTextBoxColumn();
            colWorkstation.DataPropertyName = "Workstation";
            colWorkstation.HeaderText = "Workstation";
            
            var colRemoteHost = new DataGridViewTextBoxColumn();
            colRemoteHost.DataPropertyName = "RemoteHost";
            colRemoteHost.HeaderText = Resources.String401;
            
            dgSocket.Columns.Add(colSockets);
            dgSocket.Columns.Add(UserID);
            dgSocket.Columns.Add(colWorkstation);
            dgSocket.Columns.Add(colRemoteHost);
            
        }

        private void BindingGrid()
        {
            this.RowsSocket = new BindingList<OpenSocket>();
            this.ViewSocket = new BindingList<OpenSocket>(RowsSocket);

            // Each row starts with its index as SocketID and dashes in the three text fields, the
            // same dashes UpdateTabSocket writes for a closed socket.
            for (int i = 0; i < maxConnection; i++) {
                RowsSocket.Add(new OpenSocket(i, "--------------------", "--------------------", "--------------------"));
            }

            this.BindingSourceSocket.DataSource = this.ViewSocket;
            this.dgSocket.DataSource = BindingSourceSocket;
        }

        private void UpdateTabSocket()
        {
            if (this.infos != null)
            {
                foreach (SocketInfo si in infos)
                {
                    try
                    {
                        // StringBuilder turns a null field into an empty string, so a null value
                        // is compared and stored as "".
                        StringBuilder UserID = new StringBuilder(si.UserID);
                        StringBuilder WorkStation = new StringBuilder(si.Workstation);
                        StringBuilder RemoteHost = new StringBuilder(si.RemoteHost);
                        // SocketID is used directly as the row index: SocketID 5 edits the sixth
                        // row, while 128 or -1 throws and lands in the catch below.
                        OpenSocket os = ViewSocket[si.SocketID];

                        if (si.Open)
                        {
                            // The fields are written only when at least one of them differs from
                            // the row.
                            if (os.UserID != UserID.ToString() ||
                                os.Workstation != WorkStation.ToString() ||
                                os.RemoteHost != RemoteHost.ToString())
                            {
                                os.UserID = UserID.ToString();
                                os.Workstation = WorkStation.ToString();
                                os.RemoteHost = RemoteHost.ToString();
                            }
                        }
                        else
                        {
                            if (os.UserID != "--------------------" || 
                                os.Workstation != "--------------------" || 
                                os.RemoteHost != "--------------------"
                                )
                            {
                                os.UserID = "--------------------";
                                os.Workstation = "--------------------";
                                os.RemoteHost = "--------------------";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one entry shows its message, and the loop goes on with the
                        // next entry.
                        MessageBox.Show(ex.Message);
                    }
                }
                // The fields were changed on the row objects directly, so the grid is told to
                // re-read every row; false means the columns themselves are unchanged.
                this.BindingSourceSocket.ResetBindings(false);
            }
            else
            {
                // With no list, every row goes back to the placeholder dashes.
                foreach (OpenSocket si in this.ViewSocket)
                {
                    si.UserID = "--------------------";
                    si.Workstation = "--------------------";
                    si.RemoteHost = "--------------------";
                }
                this.BindingSourceSocket.ResetBindings(false);
            }
        }

        #endregion

        #region User Defined Method

        public void SetEnable(Boolean enable)
        {
            // Disabling the control also disables the grid inside it.
            this.Enabled = enable;
        }
        #endregion
    }
}
