/*
 * Shows the counter entries for one selected key at a time in a read-only grid. The full list
 * arrives through Counters. UpdateTabCountersInfo keeps only entries whose
 * CustomerProductLicenseGUID and License match a KeySearch and remembers that key. A later call
 * with null, including the one the Counters setter makes, then filters the new list by the same
 * key. Columns are built by hand before the BindingList and BindingSource are attached to the
 * grid.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using TelnoTia.Model;

using SOLROTIA.Common;

namespace TelnoTia.View
{
    public partial class ucCounters : UserControl
    {
        private BindingSource BindingSourceCountersInfo = new BindingSource();
        private BindingList<CountersInfo> RowsGridCountersInfo = null;
        private BindingList<CountersInfo> ViewGridCountersInfo = null;
       
        /// <summary>
        /// Stays null until the first call with a real key, and until then refreshes do nothing.
        /// </summary>
        private KeySearch keyNodeLast=null;

        private List<CountersInfo> countersInfo;
        public List<CountersInfo> Counters
        {
            get
            {
                return countersInfo;
            }
            set
            {
                // Only a different list reference triggers a refresh. Assigning the same list
                // again after changing its contents leaves the grid as it was, so call
                // UpdateTabCountersInfo(null) instead.
                if (countersInfo != value)
                {
                    countersInfo = value;
                    UpdateTabCountersInfo(null);
                }
            }
        }

        public ucCounters()
        {

            InitializeComponent();

            SetupDataGridCounters();
            SetupDataGridCountersBinding();
        }

        //================================================================================
        #region Grid Setup

        private void SetupDataGridCounters()
        {
            dataGridViewCounters.AutoGenerateColumns = false;
            
            DataGridViewTextBoxColumn descriptionColumn = new DataGridViewTextBoxColumn();
            descriptionColumn.Name = "CounterDescription";
            descriptionColumn.DataPropertyName = "CounterDescription";
            descriptionColumn.HeaderText = TelnoTia.View.Properties.Resources.String301;
            descriptionColumn.Visible = true;
            // Frozen keeps this column and Prog. in place when the grid scrolls sideways. Both are
            // added before the value column, so they sit at the left.
            descriptionColumn.Frozen = true;

            DataGridViewTextBoxColumn progressivoColumn = new DataGridViewTextBoxColumn();
            progressivoColumn.Name = "Progressivo";
            progressivoColumn.DataPropertyName = "Progressivo";
            progressivoColumn.HeaderText = "Prog.";
            progressivoColumn.Frozen = true;
            
            DataGridViewTextBoxColumn valueColumn = new DataGridViewTextBoxColumn();
            valueColumn.Name = "Value";
            valueColumn.DataPropertyName = "Value";
            valueColumn.HeaderText = TelnoTia.View.Properties.Resources.String302;
           
            // Add order sets display order: Prog., then the description, then the value.
            dataGridViewCounters.Columns.Add(progressivoColumn);
            dataGridViewCounters.Columns.Add(descriptionColumn);
            dataGridViewCounters.Columns.Add(valueColumn);
        }

        private void SetupDataGridCountersBinding()
        {
            RowsGridCountersInfo = new BindingList<CountersInfo>();
            ViewGridCountersInfo = new BindingList<CountersInfo>(RowsGridCountersInfo);
            BindingSourceCountersInfo.DataSource = ViewGridCountersInfo;
            dataGridViewCounters.DataSource = BindingSourceCountersInfo;
        }

        #endregion

        public void UpdateTabCountersInfo(KeySearch keyNode)
        {

            if (keyNode == null)
            {
                keyNode = keyNodeLast;
            }

            // With no key passed and none remembered, the grid is left untouched, not cleared.
            if (keyNode == null)
            {
                return;
            }


            RowsGridCountersInfo.Clear();

            if (countersInfo != null)
            {
                foreach (CountersInfo cInfo in countersInfo)
                {
                    try
                    {
                        if (cInfo != null)
                        {
                            // Both fields must match. With a key of GUID G and license L, an entry
                            // with GUID G and license M is dropped.
                            if (cInfo.CustomerProductLicenseGUID == keyNode.customerProductLicenseGUID && cInfo.License == keyNode.license)
                            {
                                RowsGridCountersInfo.Add(cInfo);
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }

            // The key is remembered only after filtering, so the next null call reapplies it to
            // whatever list is assigned then.
            keyNodeLast = keyNode;

            BindingSourceCountersInfo.ResetBindings(false);
        }
    }
}
