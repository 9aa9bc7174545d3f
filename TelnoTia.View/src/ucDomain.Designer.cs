namespace TelnoTia.View
{
    partial class ucDomain
    {
        private System.ComponentModel.IContainer components;
        
        private System.Windows.Forms.GroupBox groupBoxMain;
        private System.Windows.Forms.TreeView treeViewDomain;
        private System.Windows.Forms.ImageList imageListTreeView;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton cmdExportDetails;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem esportazioneDettagliToolStripMenuItem;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucDomain));
            this.groupBoxMain = new System.Windows.Forms.GroupBox();
            this.treeViewDomain = new System.Windows.Forms.TreeView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.esportazioneDettagliToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.cmdExportDetails = new System.Windows.Forms.ToolStripButton();
            this.imageListTreeView = new System.Windows.Forms.ImageList(this.components);
            this.groupBoxMain.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxMain
            // 
            resources.ApplyResources(this.groupBoxMain, "groupBoxMain");
            this.groupBoxMain.Controls.Add(this.treeViewDomain);
            this.groupBoxMain.Controls.Add(this.toolStrip1);
            this.groupBoxMain.Name = "groupBoxMain";
            this.groupBoxMain.TabStop = false;
            // 
            // treeViewDomain
            // 
            resources.ApplyResources(this.treeViewDomain, "treeViewDomain");
            this.treeViewDomain.ContextMenuStrip = this.contextMenuStrip1;
            this.treeViewDomain.HideSelection = false;
            this.treeViewDomain.Name = "treeViewDomain";
            this.treeViewDomain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewDomain_AfterSelect);
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.esportazioneDettagliToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // esportazioneDettagliToolStripMenuItem
            // 
            resources.ApplyResources(this.esportazioneDettagliToolStripMenuItem, "esportazioneDettagliToolStripMenuItem");
            this.esportazioneDettagliToolStripMenuItem.Image = global::TelnoTia.View.Properties.Resources.document_up;
            this.esportazioneDettagliToolStripMenuItem.Name = "esportazioneDettagliToolStripMenuItem";
            this.esportazioneDettagliToolStripMenuItem.Click += new System.EventHandler(this.esportazioneDettagliToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.cmdExportDetails});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip1_ItemClicked);
            // 
            // toolStripButton1
            // 
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = global::TelnoTia.View.Properties.Resources.index_refresh;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            //
            // cmdExportDetails
            //
            resources.ApplyResources(this.cmdExportDetails, "cmdExportDetails");
            this.cmdExportDetails.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdExportDetails.Image = global::TelnoTia.View.Properties.Resources.document_up;
            this.cmdExportDetails.Name = "cmdExportDetails";
            this.cmdExportDetails.Click += new System.EventHandler(this.cmdExportDetails_Click);
            // 
            // imageListTreeView
            // 
            this.imageListTreeView.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTreeView.ImageStream")));
            this.imageListTreeView.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListTreeView.Images.SetKeyName(0, "server_network.png");
            this.imageListTreeView.Images.SetKeyName(1, "cubes.png");
            this.imageListTreeView.Images.SetKeyName(2, "cube_blue.png");
            this.imageListTreeView.Images.SetKeyName(3, "cube_green.png");
            this.imageListTreeView.Images.SetKeyName(4, "box_tall.png");
            this.imageListTreeView.Images.SetKeyName(5, "cubes_green.png");
            this.imageListTreeView.Images.SetKeyName(6, "box_tall_gray.png");
            this.imageListTreeView.Images.SetKeyName(7, "warning.png");
            this.imageListTreeView.Images.SetKeyName(8, "stop.png");
            // 
            // ucDomain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxMain);
            this.Name = "ucDomain";
            this.groupBoxMain.ResumeLayout(false);
            this.groupBoxMain.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
