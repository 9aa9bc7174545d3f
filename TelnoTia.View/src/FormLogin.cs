using System;
using System.Windows.Forms;

using TelnoTia.Model;

namespace TelnoTia.View
{
    /// <summary>
    /// Dialog that hosts ucLogin: OK once ucLogin accepts the codes, Cancel when closed.
    /// </summary>
    public class FormLogin : Form
    {
        private ucLogin ucLoginMain;

        public FormLogin(CustomerPrimary customerPrimaryCurrent)
        {
            this.ucLoginMain = new ucLogin();
            this.ucLoginMain.Dock = DockStyle.Fill;
            this.ucLoginMain.CustomerPrimary = customerPrimaryCurrent;
            this.ucLoginMain.SOLROTIAToolStripItemClicked += new SOLROTIA_ToolStripItemClicked_Handler(this.ucLoginMain_SOLROTIAToolStripItemClicked);
            this.Text = "Accesso";
            // The dialog takes ucLogin's designed size, and Fill docking then keeps the control
            // covering it.
            this.ClientSize = this.ucLoginMain.Size;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Controls.Add(this.ucLoginMain);
        }

        private void ucLoginMain_SOLROTIAToolStripItemClicked(object sender, SOLROTIA_ToolStripItemClicked_EventArgs e)
        {
            // Any value other than "OK" leaves the dialog open. Closing it any other way gives
            // DialogResult.Cancel under ShowDialog.
            if ("OK".Equals(e.Value))
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
    }
}
