/*
 * Shows and edits two proxy setups, one for the console and one for the service, plus two timeouts
 * and an auto-update flag, and passes toolbar commands to the host through a single event. The
 * host loads values through the properties below, whose setters fill the controls. Control events
 * then keep the form consistent: the radio choices clear and enable the address fields, checkBox1
 * mirrors the console proxy into the service group, and most edits enable the save button. On
 * save, a new Settings object is built directly from the controls and sent as the event payload,
 * so later edits never flow back into the stored backing values.
 */
namespace TelnoTia.View
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Forms;

    using SOLROTIA.Common;

    using TelnoTia.Model;

    public partial class ucSettings : UserControl
    {
        /// <summary>
        /// Every toolbar and log-menu command reaches the host through this event. The handler
        /// tells commands apart by the clicked item in the event args, and the payload is either a
        /// Settings object, an export folder path, or null.
        /// </summary>
        public event SOLROTIA_ToolStripItemClicked_Handler SOLROTIA_ToolStripItemClicked;
        /// <summary>
        /// These hold the objects last given to the ProxySetupLocal and ProxySetupService setters.
        /// User edits are never written back here, so the getters return what was loaded, not what
        /// is currently on screen.
        /// </summary>
        private ProxySetup proxySetupInfo = new ProxySetup();
        private ProxySetup proxySetupInfoService = new ProxySetup();

        /// <summary>
        /// Backing values for the properties below. Each setter also pushes its value into the
        /// matching controls, which in turn can fire change handlers and enable the save button.
        /// </summary>
        private bool isMinor270;
        private bool isAutoUpdate;
        private TimeSpan maxTime;
        private bool isServiceLocal, isConnectionTrusted;
        private int servicesTimeout;

        /// <summary>
        /// Wraps every command raised by the control. The args carry the original click, this
        /// control and an optional payload.
        /// </summary>
        protected virtual void OnSOLROTIA_ToolStripItemClicked(SOLROTIA_ToolStripItemClicked_EventArgs e)
        {
            SOLROTIA_ToolStripItemClicked(this, e);
        }

        [Browsable(false)]
        public bool IsMinor270
        {
            get
            {
                return isMinor270;
            }
            set
            {
                // When true, both the auto-update checkbox and the service-start timeout are
                // disabled, so the user cannot change those two settings.
                isMinor270 = value;
                checkBoxAutoUpdate.Enabled = !isMinor270;
                TASeconds.Enabled = !isMinor270;
            }
        }
        [Browsable(false)]
        public bool IsAutoUpdate
        {
            get
            {
                return isAutoUpdate;
            }
            set
            {
                isAutoUpdate = value;
                // Assigning Checked fires checkBoxAutoUpdate_CheckedChanged only when the value
                // actually changes, and that handler enables the save button.
                checkBoxAutoUpdate.Checked = isAutoUpdate;
            }
        }

        public TimeSpan MaxTime
        {
            get
            {
                return maxTime;
            }
            set
            {
                // Values below KASeconds.Minimum are raised to it. For example, 5 s is stored as
                // 10 s and KASeconds shows 10. A value above 600 s would be rejected by the
                // NumericUpDown with an exception, so callers must stay within range.
                if (maxTime != value)
                {
                    maxTime = value;
                    if (maxTime.TotalSeconds < (double) KASeconds.Minimum)
                    {
                        maxTime = TimeSpan.FromSeconds((double) KASeconds.Minimum);
                    }
                    KASeconds.Value = Convert.ToInt32(maxTime.TotalSeconds);
                }
            }
        }
        [Browsable(false)]
        public bool IsServiceLocal
        {
            get
            {
                return isServiceLocal;
            }
            set
            {
                isServiceLocal = value;
                // With the assignments that follow, the delete, log, save and setup buttons end up
                // enabled. Only export depends on the flag, and it is available only while the
                // service is local.
                cmdDeleteCache.Enabled = isServiceLocal | isConnectionTrusted;
                // MANAGE OFFLINE
                cmdDeleteCache.Enabled = true;
                cmdViewLog.Enabled = true;
                cmdExportCache.Enabled = isServiceLocal;
                // END MANAGE OFFLINE

                cmdSaveSettings.Enabled = true;
                cmdRunSetup.Enabled = true;
            }
        }
        [Browsable(false)]
        public bool IsConnectionTrusted
        {
            get
            {
                return isConnectionTrusted;
            }
            set
            {
                isConnectionTrusted = value;
                // This mirrors the IsServiceLocal setter, so whichever of the two flags is set
                // last gives the same button state.
                cmdDeleteCache.Enabled = isServiceLocal | isConnectionTrusted;
                // MANAGE OFFLINE
                cmdDeleteCache.Enabled = true;
                cmdViewLog.Enabled = true;
                cmdExportCache.Enabled = isServiceLocal;
                // END MANAGE OFFLINE

                cmdSaveSettings.Enabled = true;
                cmdRunSetup.Enabled = true;
            }
        }
        [Browsable(false)]
        public int ServicesTimeout
        {
            get
            {
                return servicesTimeout;
            }
            set
            {
                servicesTimeout = value;
                // The timeout is clamped to TASeconds.Minimum, so 0 becomes 30 and is also what
                // the getter returns afterwards. Values above 600 exceed the control's maximum and
                // the control rejects them.
                if (servicesTimeout < TASeconds.Minimum)
                {
                    servicesTimeout = (int)TASeconds.Minimum;
                }
                TASeconds.Value = Convert.ToInt32(servicesTimeout);
            }
        }

        public ProxySetup ProxySetupLocal
        {
            get
            {
                return proxySetupInfo;
            }
            set
            {
                // A null value is replaced by an empty ProxySetup, so the getter never returns
                // null after this setter runs.
                proxySetupInfo = value;

                if (proxySetupInfo == null)
                {
                    proxySetupInfo = new ProxySetup();
                }

                // Each assignment fires textBoxAddress_TextChanged. That copies the values to the
                // service group if checkBox1 is checked and enables the save button.
                textBoxAddress.Text = proxySetupInfo.ProxyAddress;
                textBoxPort.Value = proxySetupInfo.ProxyPort;
                textBoxDomain.Text = proxySetupInfo.ProxyDomain;
                textBoxUser.Text = proxySetupInfo.ProxyUser;
                textBoxPwd.Text = proxySetupInfo.ProxyPassword;

                // SISTEMA and DEFAULT both select the system radio. A ProxySet matching none of
                // the three checks leaves the radio choice as it was.
                if (proxySetupInfo.ProxySet == ProxySetType.SISTEMA ||
                    proxySetupInfo.ProxySet == ProxySetType.DEFAULT)
                {
                    checkBoxSystemProxy.Checked = true;
                }

                if (proxySetupInfo.ProxySet == ProxySetType.MANUALE)
                {
                    checkBoxManualProxy.Checked = true;
                }

                if (proxySetupInfo.ProxySet == ProxySetType.NOPROXY)
                {
                    checkBoxNoProxy.Checked = true;
                }

                // Runs last so it compares the fully loaded fields, then decides whether checkBox1
                // starts checked.
                isEqual();
            }
        }

        /// <summary>
        /// Works like ProxySetupLocal but fills the service controls. The service fields have no
        /// change handlers, so filling them copies nothing and does not enable the save button.
        /// </summary>
        public ProxySetup ProxySetupService
        {
            get
            {
                return proxySetupInfoService;
            }
            set
            {
                proxySetupInfoService = value;

                if (proxySetupInfoService == null)
                {
                    proxySetupInfoService = new ProxySetup();
                }

                textBoxAddressService.Text = proxySetupInfoService.ProxyAddress;
                textBoxPortService.Value = proxySetupInfoService.ProxyPort;
                textBoxDomainService.Text = proxySetupInfoService.ProxyDomain;
                textBoxUserService.Text = proxySetupInfoService.ProxyUser;
                textBoxPwdService.Text = proxySetupInfoService.ProxyPassword;

                if (proxySetupInfoService.ProxySet == ProxySetType.SISTEMA ||
                    proxySetupInfoService.ProxySet == ProxySetType.DEFAULT)
                {
                    checkBoxSystemProxyService.Checked = true;
                }

                if (proxySetupInfoService.ProxySet == ProxySetType.MANUALE)
                {
                    checkBoxManualProxyService.Checked = true;
                }

                if (proxySetupInfoService.ProxySet == ProxySetType.NOPROXY)
                {
                    checkBoxNoProxyService.Checked = true;
                }

                // Whichever of the two proxy setters runs last decides checkBox1, and both compare
                // the same pair of field groups.
                isEqual();
            }
        }

        public ucSettings()
        {
            InitializeComponent();
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Checked means the service proxy follows the console proxy: all service inputs are
            // disabled and immediately overwritten with the console values.
            textBoxAddressService.Enabled = !checkBox1.Checked;
            textBoxPortService.Enabled = !checkBox1.Checked;
            textBoxDomainService.Enabled = !checkBox1.Checked;
            textBoxUserService.Enabled = !checkBox1.Checked;
            textBoxPwdService.Enabled = !checkBox1.Checked;
            checkBoxNoProxyService.Enabled = !checkBox1.Checked;
            checkBoxManualProxyService.Enabled = !checkBox1.Checked;
            checkBoxSystemProxyService.Enabled = !checkBox1.Checked;
            CopyFromLocalToService();

            EnableSaveButton(true);
        }

        private void checkBoxSystemProxy_CheckedChanged(object sender, EventArgs e)
        {
            // This fires both when the radio becomes checked and when it becomes unchecked.
            // ClearLocalProxy only empties the fields if No or System is now selected, so leaving
            // System for Manual keeps whatever text is there.
            ClearLocalProxy();
            EnabledLocalProxy(!checkBoxSystemProxy.Checked);
            CopyFromLocalToService();

            EnableSaveButton(true);
        }
        private void checkBoxNoProxy_CheckedChanged(object sender, EventArgs e)
        {
                ClearLocalProxy();
                EnabledLocalProxy(!checkBoxNoProxy.Checked);
                CopyFromLocalToService();
                EnableSaveButton(true);
        }
        private void checkBoxManualProxy_CheckedChanged(object sender, EventArgs e)
        {
            // Selecting Manual does not clear the fields, so any previously typed values reappear
            // and become editable.
            EnabledLocalProxy(checkBoxManualProxy.Checked);
            CopyFromLocalToService();

            EnableSaveButton(true);
        }
        private void checkBoxSystemProxyService_CheckedChanged(object sender, EventArgs e)
        {
            // While checkBox1 is checked, CopyFromLocalToService sets these radios. The guard
            // keeps that copy from clearing or re-enabling the service fields, which must stay
            // disabled and in step with the console group.
            if (!checkBox1.Checked)
            {
                ClearServiceProxy();
                EnabledServiceProxy(!checkBoxSystemProxyService.Checked);
            }
            EnableSaveButton(true);
        }

        private void checkBoxNoProxyService_CheckedChanged(object sender, EventArgs e)
        {
            if (!checkBox1.Checked)
            {
                ClearServiceProxy();
                EnabledServiceProxy(!checkBoxNoProxyService.Checked);
            }
            EnableSaveButton(true);
        }
        private void checkBoxManualProxyService_CheckedChanged(object sender, EventArgs e)
        {
            if (!checkBox1.Checked)
            {
                EnabledServiceProxy(checkBoxManualProxyService.Checked);
            }
            EnableSaveButton(true);
        }

        private void ClearServiceProxy()
        {
            // This only clears when the new choice needs no address. Port 0 is within the
            // control's 0–65536 range.
            if (checkBoxNoProxyService.Checked || checkBoxSystemProxyService.Checked)
            {
                textBoxAddressService.Text = string.Empty;
                textBoxPortService.Value = 0;
                textBoxDomainService.Text = string.Empty;
                textBoxUserService.Text = string.Empty;
                textBoxPwdService.Text = string.Empty;
            }
        }
        
        private void ClearLocalProxy()
        {
            // Emptying these fields triggers textBoxAddress_TextChanged for each one, which also
            // empties the mirrored service fields when checkBox1 is checked.
            if (checkBoxNoProxy.Checked || checkBoxSystemProxy.Checked)
            {
                textBoxAddress.Text = string.Empty;
                textBoxPort.Value = 0;
                textBoxDomain.Text = string.Empty;
                textBoxUser.Text = string.Empty;
                textBoxPwd.Text = string.Empty;
            }
        }

        /// <summary>
        /// Only the five input fields are toggled. The radios themselves stay enabled.
        /// </summary>
        private void EnabledLocalProxy(bool value)
        {
            textBoxAddress.Enabled = value;
            textBoxPort.Enabled = value;
            textBoxDomain.Enabled = value;
            textBoxUser.Enabled = value;
            textBoxPwd.Enabled = value;
        }
        private void EnabledServiceProxy(bool value)
        {
            textBoxAddressService.Enabled = value;
            textBoxPortService.Enabled = value;
            textBoxDomainService.Enabled = value;
            textBoxUserService.Enabled = value;
            textBoxPwdService.Enabled = value;
        }

        private void CopyFromLocalToService()
        {
            // This does nothing unless checkBox1 is checked. Because the three radios are copied
            // one after another, the service group ends with the same selection as the console
            // group.
            if (checkBox1.Checked)
            {
                textBoxAddressService.Text = textBoxAddress.Text;
                textBoxPortService.Value = textBoxPort.Value;
                textBoxDomainService.Text = textBoxDomain.Text;
                textBoxUserService.Text = textBoxUser.Text;
                textBoxPwdService.Text = textBoxPwd.Text;
                checkBoxNoProxyService.Checked = checkBoxNoProxy.Checked;
                checkBoxManualProxyService.Checked = checkBoxManualProxy.Checked;
                checkBoxSystemProxyService.Checked = checkBoxSystemProxy.Checked;
            }
        }

        /// <summary>
        /// This is the shared handler for the console address, port, domain, user and password
        /// controls, wired in the designer.
        /// </summary>
        private void textBoxAddress_TextChanged(object sender, EventArgs e)
        {
            CopyFromLocalToService();
            EnableSaveButton(true);
        }

        private void KASeconds_ValueChanged(object sender, EventArgs e)
        {
            EnableSaveButton(true);
        }

        private void TASeconds_ValueChanged(object sender, EventArgs e)
        {
            EnableSaveButton(true);
        }
        private void checkBoxAutoUpdate_CheckedChanged(object sender, EventArgs e)
        {
            EnableSaveButton(true);
        }

        private void EnableSaveButton(bool value)
        {
            cmdSaveSettings.Enabled = value;
        }
        /// <summary>
        /// checkBox1 is first cleared and then set only on a match. Each real change fires
        /// checkBox1_CheckedChanged: on a match it disables the service inputs and copies the
        /// console values over them. The proxy type is compared only through the No-proxy radio.
        /// </summary>
        private void isEqual()
        {
            checkBox1.Checked = false;
            if (textBoxAddressService.Text == textBoxAddress.Text && textBoxPortService.Value == textBoxPort.Value &&
                textBoxDomainService.Text == textBoxDomain.Text && textBoxUserService.Text == textBoxUser.Text &&
                textBoxPwdService.Text == textBoxPwd.Text && checkBoxNoProxyService.Checked == checkBoxNoProxy.Checked)
            {
                checkBox1.Checked = true;
            }
        }

        private void toolStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The wait cursor covers the synchronous work of the host's handler and is restored
            // after the switch. Items whose names match no case, such as the log drop-down button
            // itself, do nothing.
            Cursor.Current = Cursors.WaitCursor;

            string itemName = e.ClickedItem.Name;
            switch (itemName)
            {
                case "cmdRunSetup":
                    OnSOLROTIA_ToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e, this, null));
                    break;
                case "cmdSaveSettings":
                    // A fresh Settings is built from the controls rather than from the stored
                    // ProxySetup objects, so it reflects what is currently on screen.
                    Settings settingsConsole = new Settings();

                    settingsConsole.ProxySetupLocal = new ProxySetup();
                    settingsConsole.ProxySetupLocal.ProxyDomain = textBoxDomain.Text;
                    settingsConsole.ProxySetupLocal.ProxyAddress = textBoxAddress.Text;
                    settingsConsole.ProxySetupLocal.ProxyUser = textBoxUser.Text;
                    settingsConsole.ProxySetupLocal.ProxyPassword = textBoxPwd.Text;
                    settingsConsole.ProxySetupLocal.ProxyPort = (int)textBoxPort.Value;
                    // SISTEMA is the fallback, and NOPROXY or MANUALE override it when their radio
                    // is checked. With no radio checked, the result is therefore SISTEMA.
                    settingsConsole.ProxySetupLocal.ProxySet = ProxySetType.SISTEMA;
                    if (checkBoxNoProxy.Checked)
                    {
                        settingsConsole.ProxySetupLocal.ProxySet = ProxySetType.NOPROXY;
                    }
                    if (checkBoxManualProxy.Checked)
                    {
                        settingsConsole.ProxySetupLocal.ProxySet = ProxySetType.MANUALE;
                    }

                    settingsConsole.ProxySetupService = new ProxySetup();
                    // With checkBox1 checked, the service setup copies the console object field by
                    // field, including its ProxySet, instead of reading the disabled service
                    // controls.
                    if (checkBox1.Checked)
                    {
                        settingsConsole.ProxySetupService.ProxyDomain = settingsConsole.ProxySetupLocal.ProxyDomain;
                        settingsConsole.ProxySetupService.ProxyAddress = settingsConsole.ProxySetupLocal.ProxyAddress;
                        settingsConsole.ProxySetupService.ProxyUser = settingsConsole.ProxySetupLocal.ProxyUser;
                        settingsConsole.ProxySetupService.ProxyPassword = settingsConsole.ProxySetupLocal.ProxyPassword;
                        settingsConsole.ProxySetupService.ProxyPort = settingsConsole.ProxySetupLocal.ProxyPort;
                        settingsConsole.ProxySetupService.ProxySet = settingsConsole.ProxySetupLocal.ProxySet;
                    }
                    else
                    {
                        settingsConsole.ProxySetupService.ProxyDomain = textBoxDomainService.Text;
                        settingsConsole.ProxySetupService.ProxyAddress = textBoxAddressService.Text;
                        settingsConsole.ProxySetupService.ProxyUser = textBoxUserService.Text;
                        settingsConsole.ProxySetupService.ProxyPassword = textBoxPwdService.Text;
                        settingsConsole.ProxySetupService.ProxyPort = (int) textBoxPortService.Value;
                        settingsConsole.ProxySetupService.ProxySet = ProxySetType.SISTEMA;
                        if (checkBoxNoProxyService.Checked)
                        {
                            settingsConsole.ProxySetupService.ProxySet = ProxySetType.NOPROXY;
                        }
                        if (checkBoxManualProxyService.Checked)
                        {
                            settingsConsole.ProxySetupService.ProxySet = ProxySetType.MANUALE;
                        }
                    }
                    
                    // KASeconds supplies the connection timeout and TASeconds the service-start
                    // timeout. Both are whole seconds within their control ranges.
                    settingsConsole.TimeoutConnSeconds = (int) KASeconds.Value;
                    settingsConsole.TimeoutStartServiceSeconds = (int) TASeconds.Value;
                    settingsConsole.AutoUpdate = checkBoxAutoUpdate.Checked;

                    OnSOLROTIA_ToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e, this, settingsConsole));
                    break;
                case "cmdSetKeepAlive":
                case "cmdDeleteCache":
                    OnSOLROTIA_ToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e, this, null));
                    break;
                case "cmdExportCache":
                    // MANAGE OFFLINE
                    string exportDirectory = GetExportDirectory();
                    if (exportDirectory != null)
                    {                        
                        // MANAGE OFFLINE
                        OnSOLROTIA_ToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e, this, exportDirectory));                        
                    }
                    break;
            }
            Cursor.Current = Cursors.Default;
        }

        private void cmdViewLog_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The menu is closed before raising the event, so it does not stay open while the host
            // handles the click.
            cmdViewLog.HideDropDown();
            switch (e.ClickedItem.Name)
            {
                case "cmdViewLogConsole":
                case "cmdViewLogService":
                    // Both items raise the same event with no payload, and the host distinguishes
                    // them by the clicked item.
                    OnSOLROTIA_ToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e, this, null));
                    break;
            }
        }
        
        // MANAGE OFFLINE 
        private string GetExportDirectory()
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            folderDialog.Description = "Esportazione della cache del servizio";
            folderDialog.ShowNewFolderButton = true;

            // A path is returned only when the user confirms and the folder exists on disk;
            // otherwise the result is null.
            if (folderDialog.ShowDialog() == DialogResult.OK)
            {
                System.IO.DirectoryInfo exportDirectory = new System.IO.DirectoryInfo(folderDialog.SelectedPath);
                if (exportDirectory.Exists)
                {
                    return folderDialog.SelectedPath;
                }
            }
            return null;
        }
        // END MANAGE OFFLINE 

        public void MessageAdv()
        {
            // The message is shown modally, owned by this control, with an empty caption and text
            // taken from the project resources.
            MessageBox.Show(this, Properties.Resources.String20, 
                string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        public void MessageSetAutoUpdateError()
        {
            // Same pattern as MessageAdv, but with the error icon and a different resource string.
            MessageBox.Show(this, Properties.Resources.String32, 
                string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
