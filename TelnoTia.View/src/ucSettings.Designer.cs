namespace TelnoTia.View
{
    partial class ucSettings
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucSettings));
            this.toolStripMain = new System.Windows.Forms.ToolStrip();
            this.cmdSaveSettings = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdViewLog = new System.Windows.Forms.ToolStripDropDownButton();
            this.cmdViewLogConsole = new System.Windows.Forms.ToolStripMenuItem();
            this.cmdViewLogService = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdDeleteCache = new System.Windows.Forms.ToolStripButton();
            this.cmdExportCache = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdRunSetup = new System.Windows.Forms.ToolStripButton();
            this.panelMain = new System.Windows.Forms.Panel();
            this.groupBoxIP = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxNoProxy = new System.Windows.Forms.RadioButton();
            this.checkBoxManualProxy = new System.Windows.Forms.RadioButton();
            this.checkBoxSystemProxy = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxPort = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxAddress = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label11 = new System.Windows.Forms.Label();
            this.textBoxDomain = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.textBoxPwd = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.textBoxUser = new System.Windows.Forms.TextBox();
            this.groupBoxServices = new System.Windows.Forms.GroupBox();
            this.checkBoxAutoUpdate = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxNoProxyService = new System.Windows.Forms.RadioButton();
            this.checkBoxManualProxyService = new System.Windows.Forms.RadioButton();
            this.checkBoxSystemProxyService = new System.Windows.Forms.RadioButton();
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxPortService = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.textBoxAddressService = new System.Windows.Forms.TextBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.textBoxDomainService = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.textBoxPwdService = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.textBoxUserService = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.TASeconds = new System.Windows.Forms.NumericUpDown();
            this.label26 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.KASeconds = new System.Windows.Forms.NumericUpDown();
            this.toolStripMain.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.groupBoxIP.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxPort)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBoxServices.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxPortService)).BeginInit();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TASeconds)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.KASeconds)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStripMain
            // 
            resources.ApplyResources(this.toolStripMain, "toolStripMain");
            this.toolStripMain.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdSaveSettings,
            this.toolStripSeparator5,
            this.cmdViewLog,
            this.toolStripSeparator11,
            this.cmdDeleteCache,
            this.cmdExportCache,
            this.toolStripSeparator1,
            this.cmdRunSetup});
            this.toolStripMain.Name = "toolStripMain";
            this.toolStripMain.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip_ItemClicked);
            // 
            // cmdSaveSettings
            // 
            resources.ApplyResources(this.cmdSaveSettings, "cmdSaveSettings");
            this.cmdSaveSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdSaveSettings.Image = global::TelnoTia.View.Properties.Resources.disk_blue;
            this.cmdSaveSettings.Name = "cmdSaveSettings";
            // 
            // toolStripSeparator5
            // 
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            // 
            // cmdViewLog
            // 
            resources.ApplyResources(this.cmdViewLog, "cmdViewLog");
            this.cmdViewLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdViewLog.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdViewLogConsole,
            this.cmdViewLogService});
            this.cmdViewLog.Image = global::TelnoTia.View.Properties.Resources.cmdViewLog_Image;
            this.cmdViewLog.Name = "cmdViewLog";
            this.cmdViewLog.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.cmdViewLog_DropDownItemClicked);
            // 
            // cmdViewLogConsole
            // 
            resources.ApplyResources(this.cmdViewLogConsole, "cmdViewLogConsole");
            this.cmdViewLogConsole.Image = global::TelnoTia.View.Properties.Resources.window_dialog;
            this.cmdViewLogConsole.Name = "cmdViewLogConsole";
            // 
            // cmdViewLogService
            // 
            resources.ApplyResources(this.cmdViewLogService, "cmdViewLogService");
            this.cmdViewLogService.Image = global::TelnoTia.View.Properties.Resources.server_lock;
            this.cmdViewLogService.Name = "cmdViewLogService";
            // 
            // toolStripSeparator11
            // 
            resources.ApplyResources(this.toolStripSeparator11, "toolStripSeparator11");
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            // 
            // cmdDeleteCache
            // 
            resources.ApplyResources(this.cmdDeleteCache, "cmdDeleteCache");
            this.cmdDeleteCache.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdDeleteCache.Image = global::TelnoTia.View.Properties.Resources.garbage;
            this.cmdDeleteCache.Name = "cmdDeleteCache";
            // 
            // cmdExportCache
            // 
            resources.ApplyResources(this.cmdExportCache, "cmdExportCache");
            this.cmdExportCache.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdExportCache.Image = global::TelnoTia.View.Properties.Resources.export1;
            this.cmdExportCache.Name = "cmdExportCache";
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // cmdRunSetup
            // 
            resources.ApplyResources(this.cmdRunSetup, "cmdRunSetup");
            this.cmdRunSetup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdRunSetup.Image = global::TelnoTia.View.Properties.Resources.server_client_exchange2;
            this.cmdRunSetup.Name = "cmdRunSetup";
            // 
            // panelMain
            // 
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Controls.Add(this.groupBoxIP);
            this.panelMain.Controls.Add(this.groupBoxServices);
            this.panelMain.Name = "panelMain";
            // 
            // groupBoxIP
            // 
            resources.ApplyResources(this.groupBoxIP, "groupBoxIP");
            this.groupBoxIP.Controls.Add(this.groupBox1);
            this.groupBoxIP.Name = "groupBoxIP";
            this.groupBoxIP.TabStop = false;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.checkBoxNoProxy);
            this.groupBox1.Controls.Add(this.checkBoxManualProxy);
            this.groupBox1.Controls.Add(this.checkBoxSystemProxy);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.textBoxPort);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.textBoxAddress);
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // checkBoxNoProxy
            // 
            resources.ApplyResources(this.checkBoxNoProxy, "checkBoxNoProxy");
            this.checkBoxNoProxy.Name = "checkBoxNoProxy";
            this.checkBoxNoProxy.TabStop = true;
            this.checkBoxNoProxy.UseVisualStyleBackColor = true;
            this.checkBoxNoProxy.CheckedChanged += new System.EventHandler(this.checkBoxNoProxy_CheckedChanged);
            // 
            // checkBoxManualProxy
            // 
            resources.ApplyResources(this.checkBoxManualProxy, "checkBoxManualProxy");
            this.checkBoxManualProxy.Name = "checkBoxManualProxy";
            this.checkBoxManualProxy.TabStop = true;
            this.checkBoxManualProxy.UseVisualStyleBackColor = true;
            this.checkBoxManualProxy.CheckedChanged += new System.EventHandler(this.checkBoxManualProxy_CheckedChanged);
            // 
            // checkBoxSystemProxy
            // 
            resources.ApplyResources(this.checkBoxSystemProxy, "checkBoxSystemProxy");
            this.checkBoxSystemProxy.Name = "checkBoxSystemProxy";
            this.checkBoxSystemProxy.TabStop = true;
            this.checkBoxSystemProxy.UseVisualStyleBackColor = true;
            this.checkBoxSystemProxy.CheckedChanged += new System.EventHandler(this.checkBoxSystemProxy_CheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBoxPort
            // 
            resources.ApplyResources(this.textBoxPort, "textBoxPort");
            this.textBoxPort.Maximum = new decimal(new int[] {
            65536,
            0,
            0,
            0});
            this.textBoxPort.Name = "textBoxPort";
            this.textBoxPort.ValueChanged += new System.EventHandler(this.textBoxAddress_TextChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // textBoxAddress
            // 
            resources.ApplyResources(this.textBoxAddress, "textBoxAddress");
            this.textBoxAddress.Name = "textBoxAddress";
            this.textBoxAddress.TextChanged += new System.EventHandler(this.textBoxAddress_TextChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.textBoxDomain);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.textBoxPwd);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.textBoxUser);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // textBoxDomain
            // 
            resources.ApplyResources(this.textBoxDomain, "textBoxDomain");
            this.textBoxDomain.Name = "textBoxDomain";
            this.textBoxDomain.TextChanged += new System.EventHandler(this.textBoxAddress_TextChanged);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // textBoxPwd
            // 
            resources.ApplyResources(this.textBoxPwd, "textBoxPwd");
            this.textBoxPwd.Name = "textBoxPwd";
            this.textBoxPwd.TextChanged += new System.EventHandler(this.textBoxAddress_TextChanged);
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // textBoxUser
            // 
            resources.ApplyResources(this.textBoxUser, "textBoxUser");
            this.textBoxUser.Name = "textBoxUser";
            this.textBoxUser.TextChanged += new System.EventHandler(this.textBoxAddress_TextChanged);
            // 
            // groupBoxServices
            // 
            resources.ApplyResources(this.groupBoxServices, "groupBoxServices");
            this.groupBoxServices.Controls.Add(this.checkBoxAutoUpdate);
            this.groupBoxServices.Controls.Add(this.checkBox1);
            this.groupBoxServices.Controls.Add(this.groupBox3);
            this.groupBoxServices.Controls.Add(this.label2);
            this.groupBoxServices.Controls.Add(this.label3);
            this.groupBoxServices.Controls.Add(this.TASeconds);
            this.groupBoxServices.Controls.Add(this.label26);
            this.groupBoxServices.Controls.Add(this.label1);
            this.groupBoxServices.Controls.Add(this.KASeconds);
            this.groupBoxServices.Name = "groupBoxServices";
            this.groupBoxServices.TabStop = false;
            // 
            // checkBoxAutoUpdate
            // 
            resources.ApplyResources(this.checkBoxAutoUpdate, "checkBoxAutoUpdate");
            this.checkBoxAutoUpdate.Name = "checkBoxAutoUpdate";
            this.checkBoxAutoUpdate.UseVisualStyleBackColor = true;
            this.checkBoxAutoUpdate.CheckedChanged += new System.EventHandler(this.checkBoxAutoUpdate_CheckedChanged);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.checkBoxNoProxyService);
            this.groupBox3.Controls.Add(this.checkBoxManualProxyService);
            this.groupBox3.Controls.Add(this.checkBoxSystemProxyService);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.textBoxPortService);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.textBoxAddressService);
            this.groupBox3.Controls.Add(this.groupBox4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // checkBoxNoProxyService
            // 
            resources.ApplyResources(this.checkBoxNoProxyService, "checkBoxNoProxyService");
            this.checkBoxNoProxyService.Name = "checkBoxNoProxyService";
            this.checkBoxNoProxyService.TabStop = true;
            this.checkBoxNoProxyService.UseVisualStyleBackColor = true;
            this.checkBoxNoProxyService.CheckedChanged += new System.EventHandler(this.checkBoxNoProxyService_CheckedChanged);
            // 
            // checkBoxManualProxyService
            // 
            resources.ApplyResources(this.checkBoxManualProxyService, "checkBoxManualProxyService");
            this.checkBoxManualProxyService.Name = "checkBoxManualProxyService";
            this.checkBoxManualProxyService.TabStop = true;
            this.checkBoxManualProxyService.UseVisualStyleBackColor = true;
            this.checkBoxManualProxyService.CheckedChanged += new System.EventHandler(this.checkBoxManualProxyService_CheckedChanged);
            // 
            // checkBoxSystemProxyService
            // 
            resources.ApplyResources(this.checkBoxSystemProxyService, "checkBoxSystemProxyService");
            this.checkBoxSystemProxyService.Name = "checkBoxSystemProxyService";
            this.checkBoxSystemProxyService.TabStop = true;
            this.checkBoxSystemProxyService.UseVisualStyleBackColor = true;
            this.checkBoxSystemProxyService.CheckedChanged += new System.EventHandler(this.checkBoxSystemProxyService_CheckedChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // textBoxPortService
            // 
            resources.ApplyResources(this.textBoxPortService, "textBoxPortService");
            this.textBoxPortService.Maximum = new decimal(new int[] {
            65536,
            0,
            0,
            0});
            this.textBoxPortService.Name = "textBoxPortService";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // textBoxAddressService
            // 
            resources.ApplyResources(this.textBoxAddressService, "textBoxAddressService");
            this.textBoxAddressService.Name = "textBoxAddressService";
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.label8);
            this.groupBox4.Controls.Add(this.textBoxDomainService);
            this.groupBox4.Controls.Add(this.label9);
            this.groupBox4.Controls.Add(this.textBoxPwdService);
            this.groupBox4.Controls.Add(this.label10);
            this.groupBox4.Controls.Add(this.textBoxUserService);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // textBoxDomainService
            // 
            resources.ApplyResources(this.textBoxDomainService, "textBoxDomainService");
            this.textBoxDomainService.Name = "textBoxDomainService";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // textBoxPwdService
            // 
            resources.ApplyResources(this.textBoxPwdService, "textBoxPwdService");
            this.textBoxPwdService.Name = "textBoxPwdService";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // textBoxUserService
            // 
            resources.ApplyResources(this.textBoxUserService, "textBoxUserService");
            this.textBoxUserService.Name = "textBoxUserService";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // TASeconds
            // 
            resources.ApplyResources(this.TASeconds, "TASeconds");
            this.TASeconds.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.TASeconds.Minimum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.TASeconds.Name = "TASeconds";
            this.TASeconds.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.TASeconds.ValueChanged += new System.EventHandler(this.TASeconds_ValueChanged);
            // 
            // label26
            // 
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // KASeconds
            // 
            resources.ApplyResources(this.KASeconds, "KASeconds");
            this.KASeconds.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
            this.KASeconds.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.KASeconds.Name = "KASeconds";
            this.KASeconds.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.KASeconds.ValueChanged += new System.EventHandler(this.KASeconds_ValueChanged);
            // 
            // ucSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.toolStripMain);
            this.Name = "ucSettings";
            this.toolStripMain.ResumeLayout(false);
            this.toolStripMain.PerformLayout();
            this.panelMain.ResumeLayout(false);
            this.groupBoxIP.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxPort)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBoxServices.ResumeLayout(false);
            this.groupBoxServices.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxPortService)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TASeconds)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.KASeconds)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolStrip toolStripMain;
        private System.Windows.Forms.ToolStripButton cmdSaveSettings;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.GroupBox groupBoxIP;
        private System.Windows.Forms.GroupBox groupBoxServices;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.NumericUpDown KASeconds;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown TASeconds;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.NumericUpDown textBoxPortService;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBoxAddressService;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBoxDomainService;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox textBoxPwdService;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox textBoxUserService;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton checkBoxNoProxy;
        private System.Windows.Forms.RadioButton checkBoxManualProxy;
        private System.Windows.Forms.RadioButton checkBoxSystemProxy;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown textBoxPort;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBoxAddress;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox textBoxDomain;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox textBoxPwd;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox textBoxUser;
        private System.Windows.Forms.RadioButton checkBoxNoProxyService;
        private System.Windows.Forms.RadioButton checkBoxManualProxyService;
        private System.Windows.Forms.RadioButton checkBoxSystemProxyService;
        private System.Windows.Forms.CheckBox checkBoxAutoUpdate;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripDropDownButton cmdViewLog;
        private System.Windows.Forms.ToolStripMenuItem cmdViewLogConsole;
        private System.Windows.Forms.ToolStripMenuItem cmdViewLogService;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.ToolStripButton cmdDeleteCache;
        private System.Windows.Forms.ToolStripButton cmdExportCache;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton cmdRunSetup;
    }
}
