namespace TelnoTia.View
{
    partial class ucConnOpen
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucConnOpen));
            this.toolStripMain = new System.Windows.Forms.ToolStrip();
            this.cmdConnLost = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdConnCloseForce = new System.Windows.Forms.ToolStripButton();
            this.groupBoxMain = new System.Windows.Forms.GroupBox();
            this.dgRequestsOpen = new System.Windows.Forms.DataGridView();
            this.toolStripMain.SuspendLayout();
            this.groupBoxMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgRequestsOpen)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStripMain
            // 
            resources.ApplyResources(this.toolStripMain, "toolStripMain");
            this.toolStripMain.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdConnLost,
            this.toolStripSeparator1,
            this.cmdConnCloseForce});
            this.toolStripMain.Name = "toolStripMain";
            this.toolStripMain.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ToolStripMain_ItemClicked);
            // 
            // cmdConnLost
            // 
            resources.ApplyResources(this.cmdConnLost, "cmdConnLost");
            this.cmdConnLost.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdConnLost.Image = global::TelnoTia.View.Properties.Resources.link_delete1;
            this.cmdConnLost.Name = "cmdConnLost";
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // cmdConnCloseForce
            // 
            resources.ApplyResources(this.cmdConnCloseForce, "cmdConnCloseForce");
            this.cmdConnCloseForce.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdConnCloseForce.Name = "cmdConnCloseForce";
            // 
            // groupBoxMain
            // 
            resources.ApplyResources(this.groupBoxMain, "groupBoxMain");
            this.groupBoxMain.Controls.Add(this.dgRequestsOpen);
            this.groupBoxMain.Name = "groupBoxMain";
            this.groupBoxMain.TabStop = false;
            // 
            // dgRequestsOpen
            // 
            resources.ApplyResources(this.dgRequestsOpen, "dgRequestsOpen");
            this.dgRequestsOpen.AllowUserToAddRows = false;
            this.dgRequestsOpen.AllowUserToDeleteRows = false;
            this.dgRequestsOpen.AllowUserToResizeRows = false;
            this.dgRequestsOpen.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.dgRequestsOpen.BackgroundColor = System.Drawing.Color.White;
            this.dgRequestsOpen.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dgRequestsOpen.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgRequestsOpen.MultiSelect = false;
            this.dgRequestsOpen.Name = "dgRequestsOpen";
            this.dgRequestsOpen.ReadOnly = true;
            this.dgRequestsOpen.RowHeadersVisible = false;
            this.dgRequestsOpen.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // ucConnOpen
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxMain);
            this.Controls.Add(this.toolStripMain);
            this.Name = "ucConnOpen";
            this.toolStripMain.ResumeLayout(false);
            this.toolStripMain.PerformLayout();
            this.groupBoxMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgRequestsOpen)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStripMain;
        private System.Windows.Forms.ToolStripButton cmdConnLost;
        private System.Windows.Forms.GroupBox groupBoxMain;
        private System.Windows.Forms.DataGridView dgRequestsOpen;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton cmdConnCloseForce;
    }
}
