namespace TelnoTia.View
{
    partial class ucModules
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dataGridViewModules = new System.Windows.Forms.DataGridView();
            this.groupBoxRequestUser = new System.Windows.Forms.GroupBox();
            this.dataGridViewModuleQueue = new System.Windows.Forms.DataGridView();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewModules)).BeginInit();
            this.groupBoxRequestUser.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewModuleQueue)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dataGridViewModules);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.groupBoxRequestUser);
            this.splitContainer1.Panel2.Padding = new System.Windows.Forms.Padding(3);
            this.splitContainer1.Panel2Collapsed = true;
            this.splitContainer1.Size = new System.Drawing.Size(587, 388);
            this.splitContainer1.SplitterDistance = 233;
            this.splitContainer1.TabIndex = 12;
            // 
            // dataGridViewModules
            // 
            this.dataGridViewModules.AllowUserToAddRows = false;
            this.dataGridViewModules.AllowUserToDeleteRows = false;
            this.dataGridViewModules.AllowUserToResizeRows = false;
            this.dataGridViewModules.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridViewModules.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewModules.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridViewModules.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewModules.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewModules.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewModules.MultiSelect = false;
            this.dataGridViewModules.Name = "dataGridViewModules";
            this.dataGridViewModules.ReadOnly = true;
            this.dataGridViewModules.RowHeadersVisible = false;
            this.dataGridViewModules.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewModules.ShowCellErrors = false;
            this.dataGridViewModules.ShowCellToolTips = false;
            this.dataGridViewModules.Size = new System.Drawing.Size(587, 388);
            this.dataGridViewModules.TabIndex = 11;
            // 
            // groupBoxRequestUser
            // 
            this.groupBoxRequestUser.Controls.Add(this.dataGridViewModuleQueue);
            this.groupBoxRequestUser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxRequestUser.Location = new System.Drawing.Point(3, 3);
            this.groupBoxRequestUser.Name = "groupBoxRequestUser";
            this.groupBoxRequestUser.Padding = new System.Windows.Forms.Padding(5);
            this.groupBoxRequestUser.Size = new System.Drawing.Size(144, 40);
            this.groupBoxRequestUser.TabIndex = 1;
            this.groupBoxRequestUser.TabStop = false;
            this.groupBoxRequestUser.Text = "Richieste del modulo";
            // 
            // dataGridViewModuleQueue
            // 
            this.dataGridViewModuleQueue.AllowUserToAddRows = false;
            this.dataGridViewModuleQueue.AllowUserToDeleteRows = false;
            this.dataGridViewModuleQueue.AllowUserToResizeRows = false;
            this.dataGridViewModuleQueue.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridViewModuleQueue.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewModuleQueue.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridViewModuleQueue.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewModuleQueue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewModuleQueue.Location = new System.Drawing.Point(5, 18);
            this.dataGridViewModuleQueue.MultiSelect = false;
            this.dataGridViewModuleQueue.Name = "dataGridViewModuleQueue";
            this.dataGridViewModuleQueue.ReadOnly = true;
            this.dataGridViewModuleQueue.RowHeadersVisible = false;
            this.dataGridViewModuleQueue.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewModuleQueue.ShowCellErrors = false;
            this.dataGridViewModuleQueue.ShowEditingIcon = false;
            this.dataGridViewModuleQueue.ShowRowErrors = false;
            this.dataGridViewModuleQueue.Size = new System.Drawing.Size(134, 17);
            this.dataGridViewModuleQueue.TabIndex = 12;
            // 
            // ucModules
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "ucModules";
            this.Size = new System.Drawing.Size(587, 388);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewModules)).EndInit();
            this.groupBoxRequestUser.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewModuleQueue)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.DataGridView dataGridViewModules;
        private System.Windows.Forms.GroupBox groupBoxRequestUser;
        private System.Windows.Forms.DataGridView dataGridViewModuleQueue;
    }
}
