/*
 * Shows a read-only grid of SocketRequest items, with columns the DataGridView generates from the
 * item type. Assigning RequestsQueueModule refills an internal BindingList, which the grid reads
 * through a BindingSource the constructor sets up, then resets the bindings so the grid redraws.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using TelnoTia.Model;

namespace TelnoTia.View
{
    public partial class ucConnRequests : UserControl
    {
        private BindingSource BindingSourceRequestModule = new BindingSource();
        private BindingList<SocketRequest> ViewGridRequestModule = null;
        private BindingList<SocketRequest> RowsGridRequestModule = null;

        private List<SocketRequest> requestsQueueModule = null;
        /// <summary>
        /// Browsable(false) keeps the property out of the designer's property grid, so it is set
        /// only from code at run time.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public List<SocketRequest> RequestsQueueModule
        {
            get
            {
                return requestsQueueModule;
            }
            set
            {
                requestsQueueModule = value;
                UpdateGrid();
            }
        }


        public ucConnRequests()
        {
            InitializeComponent();

            InitializeGrid(false);
            BindingGrid();

        }

        //================================================================================
        #region Management ToolStrip Menu Events

        private void ToolStripMain_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            switch (e.ClickedItem.Name)
            {
                case "cmdConnLost":

                    break;
            }
        }

        
        #endregion

        //================================================================================
        #region Connections Grid

        private void InitializeGrid(bool autoGenerateColumns)
        {
            // With auto-generation on, one column appears for each public property of
            // SocketRequest once the data source is bound.
            dgRequestsModule.AutoGenerateColumns = true;
        }

        private void BindingGrid()
        {
            RowsGridRequestModule = new BindingList<SocketRequest>();
            ViewGridRequestModule = new BindingList<SocketRequest>(RowsGridRequestModule);

            BindingSourceRequestModule.DataSource = ViewGridRequestModule;
            dgRequestsModule.DataSource = BindingSourceRequestModule;
        }


        private void UpdateGrid()
        {
            // Null entries are skipped and a null list leaves the grid empty. Because the view
            // wraps the rows list, the ResetBindings at the end is what makes the grid show the
            // new contents.
            RowsGridRequestModule.Clear();

            if (requestsQueueModule != null)
            {
                foreach (SocketRequest socketRequest in requestsQueueModule)
                {
                    try
                    {
                        if (socketRequest != null)
                        {
                            RowsGridRequestModule.Add(socketRequest);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            BindingSourceRequestModule.ResetBindings(false);
        }
        #endregion


        public void SetEnable(bool enable)
        {
            Enabled = enable;
        }
    }
}
