namespace TelnoTia.View
{
    partial class ucConnRequests
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucConnRequests));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dgRequestsModule = new System.Windows.Forms.DataGridView();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgRequestsModule)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.dgRequestsModule);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // dgRequestsModule
            // 
            resources.ApplyResources(this.dgRequestsModule, "dgRequestsModule");
            this.dgRequestsModule.AllowUserToAddRows = false;
            this.dgRequestsModule.AllowUserToDeleteRows = false;
            this.dgRequestsModule.AllowUserToResizeRows = false;
            this.dgRequestsModule.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgRequestsModule.BackgroundColor = System.Drawing.Color.White;
            this.dgRequestsModule.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dgRequestsModule.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgRequestsModule.MultiSelect = false;
            this.dgRequestsModule.Name = "dgRequestsModule";
            this.dgRequestsModule.ReadOnly = true;
            this.dgRequestsModule.RowHeadersVisible = false;
            this.dgRequestsModule.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // ucConnRequests
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "ucConnRequests";
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgRequestsModule)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.DataGridView dgRequestsModule;
    }
}
