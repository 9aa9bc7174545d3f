namespace TelnoTia.View
{
    partial class ucSockets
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucSockets));
            this.groupBoxMain = new System.Windows.Forms.GroupBox();
            this.dgSocket = new System.Windows.Forms.DataGridView();
            this.groupBoxMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgSocket)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxMain
            // 
            this.groupBoxMain.Controls.Add(this.dgSocket);
            resources.ApplyResources(this.groupBoxMain, "groupBoxMain");
            this.groupBoxMain.Name = "groupBoxMain";
            this.groupBoxMain.TabStop = false;
            // 
            // dgSocket
            // 
            this.dgSocket.AllowUserToAddRows = false;
            this.dgSocket.AllowUserToDeleteRows = false;
            this.dgSocket.AllowUserToResizeRows = false;
            this.dgSocket.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgSocket.BackgroundColor = System.Drawing.Color.White;
            this.dgSocket.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dgSocket.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            resources.ApplyResources(this.dgSocket, "dgSocket");
            this.dgSocket.MultiSelect = false;
            this.dgSocket.Name = "dgSocket";
            this.dgSocket.ReadOnly = true;
            this.dgSocket.RowHeadersVisible = false;
            this.dgSocket.VirtualMode = true;
            // 
            // ucSockets
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxMain);
            this.Name = "ucSockets";
            this.groupBoxMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgSocket)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxMain;
        private System.Windows.Forms.DataGridView dgSocket;
    }
}
