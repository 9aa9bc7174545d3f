/*
 * Shows the modules that belong to one license key in an upper grid and, in a lower panel, the
 * socket requests for the selected module. A caller assigns Modules and calls UpdateTabModulesInfo
 * with a key. The matching rows go into a BindingList that the grid shows through a BindingSource.
 * Each selection move raises SOLROTIA_SelectionChanged with the selected row's license GUID and
 * progressive number. A subscriber can answer by calling UpdateModuleRequests, which fills the
 * lower grid and uncollapses its panel. The last key is remembered, so a newly assigned Modules
 * list is filtered again without the caller passing the key.
 */
using SOLROTIA.Common;
using TelnoTia.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TelnoTia.View.Properties;

namespace TelnoTia.View
{
    public partial class ucModules : UserControl
    {

        /// <summary>
        /// Holds the module rows currently shown, already filtered to the last key. Code edits this
        /// list directly; ViewGridModulesInfo wraps it for binding.
        /// </summary>
        BindingList<ModulesInfo> RowsGridModulesInfo;
        /// <summary>
        /// A BindingList built over RowsGridModulesInfo. It uses that list as its storage, so edits
        /// to the inner list show up here but raise no change events through this wrapper, which is
        /// why each update ends with ResetBindings.
        /// </summary>
        BindingList<ModulesInfo> ViewGridModulesInfo;

        /// <summary>
        /// Holds the request rows for the lower grid. It follows the same wrap-and-reset pattern as
        /// the module lists.
        /// </summary>
        BindingList<SocketRequest> RowsGridModulesInfoQueue;
        BindingList<SocketRequest> ViewGridModulesInfoQueue;

        /// <summary>
        /// The key from the most recent UpdateTabModulesInfo call that had a key. It lets a null
        /// key, such as the one passed by the Modules setter, reuse the previous filter.
        /// </summary>
        private KeySearch keyNodeLast;

        private List<ModulesInfo> modulesInfo;
        private List<SocketRequest> requestsQueueModule;

        BindingSource BindingSourceModulesInfo = new BindingSource();
        BindingSource BindingSourceModulesInfoQueue = new BindingSource();

        /// <summary>
        /// Columns must be added before the DataSource is assigned, because AutoGenerateColumns is
        /// turned off inside the setup methods and would otherwise still be on when binding takes
        /// place.
        /// </summary>
        public ucModules()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
            SetupDataGridModules();
            SetupDataGridModulesBinding();
            SetupDataGridViewQueue(false);
            SetupDataGridViewQueueBinding();
        }

        /// <summary>
        /// The full, unfiltered module list. Only the rows that match the current key reach the
        /// grid.
        /// </summary>
        public List<ModulesInfo> Modules
        {
            get { return this.modulesInfo; }
            set
            {
                // The comparison is by reference. Assigning the same list instance again after
                // changing its contents does not refilter the grid; call
                // UpdateTabModulesInfo(null) for that.
                if (this.modulesInfo != value)
                {
                    this.modulesInfo = value;
                    // A null key makes the refresh reuse keyNodeLast. Before any key has been set,
                    // the call returns without touching the grid.
                    UpdateTabModulesInfo(null);
                }
            }
        }

        /// <summary>
        /// The setter only stores the list and does not refresh the lower grid;
        /// UpdateModuleRequests is what fills that grid.
        /// </summary>
        public List<SocketRequest> RequestsQueueModule
        {
            get { return this.requestsQueueModule; }
            set
            {
                if (this.requestsQueueModule != value)
                {
                    this.requestsQueueModule = value;
                }
            }
        }

        #region DataGridViewModules

        private void SetupDataGridModules()
        {
            // With auto-generation off, only the columns built below appear, even though
            // ModulesInfo may expose more properties.
            dataGridViewModules.AutoGenerateColumns = false;

            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
            col.Name = "Modulo";
            col.DataPropertyName = "ModuleCode";
            col.HeaderText = Resources.String110; //"Modulo";
            col.Visible = false;
            // Progressivo, the hidden module code and the description are frozen, and they are
            // added first so the frozen block sits at the left edge, ahead of every unfrozen
            // column.
            col.Frozen = true;

            DataGridViewTextBoxColumn col1 = new DataGridViewTextBoxColumn();
            col1.Name = "ModuleDescription";
            col1.DataPropertyName = "ModuleDescription";
            col1.HeaderText = Resources.String110; //"Modulo";
            col1.Visible = true;
            col1.Frozen = true;

            // The hidden key columns still bind their values into each row's cells while staying
            // out of view.
            DataGridViewTextBoxColumn col2 = new DataGridViewTextBoxColumn();
            col2.Name = "DomainCode";
            col2.DataPropertyName = "DomainCode";
            col2.HeaderText = "DomainCode";
            col2.Visible = false;

            DataGridViewTextBoxColumn col3 = new DataGridViewTextBoxColumn();
            col3.Name = "GroupCode";
            col3.DataPropertyName = "GroupCode";
            col3.HeaderText = "GroupCode";
            col3.Visible = false;

            DataGridViewTextBoxColumn col4 = new DataGridViewTextBoxColumn();
            col4.Name = "CustomerCode";
            col4.DataPropertyName = "CustomerCode";
            col4.HeaderText = "CustomerCode";
            col4.Visible = false;

            DataGridViewTextBoxColumn col5 = new DataGridViewTextBoxColumn();
            col5.Name = "CustomerProductLicenseGUID";
            col5.DataPropertyName = "CustomerProductLicenseGUID";
            col5.HeaderText = "CustomerProductLicenseGUID";
            col5.Visible = false;

            DataGridViewTextBoxColumn col6 = new DataGridViewTextBoxColumn();
            col6.Name = "PackageCode";
            col6.DataPropertyName = "PackageCode";
            col6.HeaderText = "PackageCode";
            col6.Visible = false;

            DataGridViewTextBoxColumn col7 = new DataGridViewTextBoxColumn();
            col7.Name = "Progressivo";
            col7.DataPropertyName = "Progressivo";
            col7.HeaderText = Resources.String111; //"Prog.";
            col7.Frozen = true;

            DataGridViewTextBoxColumn col8 = new DataGridViewTextBoxColumn();
            col8.Name = "Level";
            col8.DataPropertyName = "Level";
            col8.HeaderText = Resources.String112; //"Livello";

            DataGridViewTextBoxColumn col9 = new DataGridViewTextBoxColumn();
            col9.Name = "WSNumber";
            col9.DataPropertyName = "WSNumber";
            col9.HeaderText = "Num. WS";

            DataGridViewTextBoxColumn col10 = new DataGridViewTextBoxColumn();
            col10.Name = "WSNumberBusy";
            col10.DataPropertyName = "WSNumberBusy";
            col10.HeaderText = Resources.String113; //"Num. WS in uso";

            DataGridViewTextBoxColumn col11 = new DataGridViewTextBoxColumn();
            col11.Name = "DocNumber";
            col11.DataPropertyName = "DocNumber";
            col11.HeaderText = "Nr. doc.";

            DataGridViewTextBoxColumn col12 = new DataGridViewTextBoxColumn();
            col12.Name = "DocNumberUsed";
            col12.DataPropertyName = "DocNumberUsed";
            col12.HeaderText = Resources.String114; //"Nr. doc. usati";

            DataGridViewTextBoxColumn col13 = new DataGridViewTextBoxColumn();
            col13.Name = "ValidFrom";
            col13.DataPropertyName = "ValidFrom";
            col13.HeaderText = Resources.String115; //"Valido dal";

            DataGridViewTextBoxColumn col14 = new DataGridViewTextBoxColumn();
            col14.Name = "ValidTo";
            col14.DataPropertyName = "ValidTo";
            col14.HeaderText = Resources.String116; //"Valido al";

            // The addition order, not the variable numbering, sets the display order: Progressivo
            // comes first, then the module code and description, then the hidden keys, then level,
            // workstation counts, document counts and validity dates.
            dataGridViewModules.Columns.Add(col7);
            dataGridViewModules.Columns.Add(col);
            dataGridViewModules.Columns.Add(col1);
            dataGridViewModules.Columns.Add(col2);
            dataGridViewModules.Columns.Add(col3);
            dataGridViewModules.Columns.Add(col4);
            dataGridViewModules.Columns.Add(col5);
            dataGridViewModules.Columns.Add(col6);
            dataGridViewModules.Columns.Add(col8);
            dataGridViewModules.Columns.Add(col9);
            dataGridViewModules.Columns.Add(col10);
            dataGridViewModules.Columns.Add(col11);
            dataGridViewModules.Columns.Add(col12);
            dataGridViewModules.Columns.Add(col13);
            dataGridViewModules.Columns.Add(col14);

        }

        private void SetupDataGridModulesBinding()
        {

            RowsGridModulesInfo = new BindingList<ModulesInfo>();
            ViewGridModulesInfo = new BindingList<ModulesInfo>(RowsGridModulesInfo);

            BindingSourceModulesInfo.DataSource = ViewGridModulesInfo;
            dataGridViewModules.DataSource = BindingSourceModulesInfo;

            BindingSourceModulesInfo.PositionChanged += BindingSourceModulesInfo_PositionChanged;

        }

        /// <summary>
        /// Runs on every selection move and is also called directly after each refresh. The request
        /// panel is collapsed first and reopened only if the request grid still has rows once the
        /// event handlers return. A handler that calls UpdateModuleRequests during the event
        /// therefore decides whether the panel shows.
        /// </summary>
        void BindingSourceModulesInfo_PositionChanged(object sender, EventArgs e)
        {
            // On Unix this method never changes Panel2Collapsed, so the panel keeps whatever state
            // it already had. The designer starts it collapsed.
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                // Hide User requests
                splitContainer1.Panel2Collapsed = true;
            }
            // Position is -1 when the filtered list is empty. In that case no event is raised and
            // the panel stays collapsed.
            if (BindingSourceModulesInfo.Position >= 0)
            {
                ModulesInfo moduleSel = (ModulesInfo)BindingSourceModulesInfo[BindingSourceModulesInfo.Position];

                KeySearchModule solrotiaKeySearchModuleParam = new KeySearchModule();
                solrotiaKeySearchModuleParam.customerProductLicenseGUID = moduleSel.CustomerProductLicenseGUID;
                solrotiaKeySearchModuleParam.progModule = moduleSel.Progressivo;

                OnSOLROTIA_DataGridViewModules_SelectionChanged(new SOLROTIA_DataGridViewModules_SelectionChangedArgs(solrotiaKeySearchModuleParam));

                // The check looks at the grid's rows, not at any list. Requests left over from an
                // earlier selection also reopen the panel if no handler refreshed them.
                if (Environment.OSVersion.Platform != PlatformID.Unix &&
                    dataGridViewModuleQueue != null &&
                    dataGridViewModuleQueue.Rows != null &&
                    dataGridViewModuleQueue.Rows.Count > 0)
                {
                    // Display User requests
                    splitContainer1.Panel2Collapsed = false;
                }

                solrotiaKeySearchModuleParam = null;

            }
        }

        /// <summary>
        /// Rebuilds the upper grid from the Modules list, keeping only rows whose
        /// CustomerProductLicenseGUID and License both equal the key's values. For example, with
        /// five modules of which two carry the key's GUID and license, the grid shows those two.
        /// </summary>
        public void UpdateTabModulesInfo(KeySearch keyNode)
        {

            if (keyNode == null) keyNode = keyNodeLast;
            // With no key given and none remembered, the grid keeps its current rows. It is not
            // cleared.
            if (keyNode == null) return;

            RowsGridModulesInfo.Clear();
            if (modulesInfo != null)
            {
                foreach (ModulesInfo moduleRow in modulesInfo)
                {

                    // An exception while comparing a row skips just that row, and the loop
                    // continues with the rest.
                    try
                    {
                        if(moduleRow != null && moduleRow.CustomerProductLicenseGUID == keyNode.customerProductLicenseGUID && moduleRow.License == keyNode.license) // Same user/license
                            RowsGridModulesInfo.Add(moduleRow);
                    }
                    catch { }
                }
            }
            // The key is remembered only after a successful filter, so later null-key calls reuse
            // it.
            keyNodeLast = keyNode;
            // A reset is needed because rows were added to the inner list, which does not notify
            // the wrapping view. The argument false tells listeners that the item shape is
            // unchanged and only the values need to be reloaded.
            BindingSourceModulesInfo.ResetBindings(false);
            // The handler is called directly so subscribers get the selection for the refreshed
            // rows even if the position index did not change, for example when it stays at 0.
            BindingSourceModulesInfo_PositionChanged(new object(), new EventArgs());
        }

        #endregion

        #region DataGridViewQueue
        /// <summary>
        /// Clears all columns first, so calling it again replaces the layout instead of appending
        /// to it. Passing true lets binding create one column per SocketRequest property; the
        /// constructor passes false.
        /// </summary>
        private void SetupDataGridViewQueue(Boolean autoGenerateColumns)
        {

            dataGridViewModuleQueue.Columns.Clear();

            dataGridViewModuleQueue.AutoGenerateColumns = autoGenerateColumns;
            if (!autoGenerateColumns)
            {

                DataGridViewTextBoxColumn col3 = new DataGridViewTextBoxColumn();
                col3.Name = "RemoteHost";
                col3.DataPropertyName = "RemoteHost";
                col3.HeaderText = "Indirizzo IP";

                DataGridViewTextBoxColumn col4 = new DataGridViewTextBoxColumn();
                col4.Name = "PCName";
                col4.DataPropertyName = "PCName";
                col4.HeaderText = "Nome PC\\Utente";

                DataGridViewTextBoxColumn col5 = new DataGridViewTextBoxColumn();
                col5.Name = "DataRichiesta";
                col5.DataPropertyName = "DataRichiesta";
                col5.HeaderText = "Data Richiesta";

                DataGridViewTextBoxColumn col6 = new DataGridViewTextBoxColumn();
                col6.Name = "SessionID";
                col6.DataPropertyName = "SessionID";
                col6.HeaderText = "Sessione";

                DataGridViewTextBoxColumn col7 = new DataGridViewTextBoxColumn();
                col7.Name = "CustomerCode";
                col7.DataPropertyName = "CustomerCode";
                col7.HeaderText = "Codice Cliente";

                DataGridViewTextBoxColumn col8 = new DataGridViewTextBoxColumn();
                col8.Name = "CustomerProductLicenseGUID";
                col8.DataPropertyName = "CustomerProductLicenseGUID";
                col8.HeaderText = "GUID Licenza Cliente/Prodotto";

                DataGridViewTextBoxColumn col9 = new DataGridViewTextBoxColumn();
                col9.Name = "WsID";
                col9.DataPropertyName = "WsID";
                col9.HeaderText = "Workstation";

                DataGridViewTextBoxColumn col10 = new DataGridViewTextBoxColumn();
                col10.Name = "PackageCode";
                col10.DataPropertyName = "PackageCode";
                col10.HeaderText = "Prodotto";

                DataGridViewTextBoxColumn col12 = new DataGridViewTextBoxColumn();
                col12.Name = "LiveFromDate";
                col12.DataPropertyName = "LiveFromDate";
                col12.HeaderText = "Data ultimo accesso";

                dataGridViewModuleQueue.Columns.Add(col3);
                dataGridViewModuleQueue.Columns.Add(col4);
                dataGridViewModuleQueue.Columns.Add(col5);
                dataGridViewModuleQueue.Columns.Add(col6);
                dataGridViewModuleQueue.Columns.Add(col7);
                dataGridViewModuleQueue.Columns.Add(col8);
                dataGridViewModuleQueue.Columns.Add(col9);
                dataGridViewModuleQueue.Columns.Add(col10);
                dataGridViewModuleQueue.Columns.Add(col12);
            }
        }

        private void SetupDataGridViewQueueBinding()
        {

            RowsGridModulesInfoQueue = new BindingList<SocketRequest>();
            ViewGridModulesInfoQueue = new BindingList<SocketRequest>(RowsGridModulesInfoQueue);

            BindingSourceModulesInfoQueue.DataSource = ViewGridModulesInfoQueue;
            dataGridViewModuleQueue.DataSource = BindingSourceModulesInfoQueue;

        }

        /// <summary>
        /// Replaces the lower grid's rows with the given requests. A null or empty list empties the
        /// grid but does not collapse the panel; only the selection handler collapses it.
        /// </summary>
        public void UpdateModuleRequests(List<SocketRequest> socketRequestByModule)
        {

            RowsGridModulesInfoQueue.Clear();

            if (socketRequestByModule != null && socketRequestByModule.Count > 0)
            {
                if (Environment.OSVersion.Platform != PlatformID.Unix)
                {
                    // Display User requests
                    splitContainer1.Panel2Collapsed = false;
                }

                foreach (SocketRequest socketQueueRow in socketRequestByModule)
                    RowsGridModulesInfoQueue.Add(socketQueueRow);
            }
            // Same reason as for the module grid: rows were added to the wrapped inner list, so
            // the view must be told to reload.
            BindingSourceModulesInfoQueue.ResetBindings(false);
        }
        #endregion

        #region Event workers

        /// <summary>
        /// Raised from the selection handler with the selected module's license GUID and
        /// progressive number, and only while the upper grid has a current row.
        /// </summary>
        public event SOLROTIA_DataGridViewModules_SelectionChangedHandler SOLROTIA_SelectionChanged;

        /// <summary>
        /// Raises SOLROTIA_SelectionChanged only when at least one handler is attached.
        /// </summary>
        protected virtual void OnSOLROTIA_DataGridViewModules_SelectionChanged(SOLROTIA_DataGridViewModules_SelectionChangedArgs e)
        {
            if (SOLROTIA_SelectionChanged != null)
            {
                SOLROTIA_SelectionChanged(this,e);
            }
        }

        #endregion
    }
    #region Class SOLROTIA_DataGridViewModules_SelectionChangedArgs
    /// <summary>
    /// Carries the key of the newly selected module to SOLROTIA_SelectionChanged handlers. The
    /// property is settable, so a handler can replace the key object after receiving it.
    /// </summary>
    public class SOLROTIA_DataGridViewModules_SelectionChangedArgs : EventArgs
    {
        private KeySearchModule solrotiaKeySearchModule;
        public SOLROTIA_DataGridViewModules_SelectionChangedArgs(KeySearchModule solrotiaKeySearchModuleParam)
        {
            this.solrotiaKeySearchModule = solrotiaKeySearchModuleParam;
        }
        public KeySearchModule SOLROTIAKeySearchModule
        {
            get { return this.solrotiaKeySearchModule; }
            set { this.solrotiaKeySearchModule = value; }
        }
    }
    #endregion

}
