using System.Drawing;
using System.Windows.Forms;
using SOLROTIA.Core.ProxyWS;

namespace TalveNix
{
    /// <summary>
    /// Proxy dialog of the web service calls, laid out like the proxy panel of the console's
    /// settings: system, no proxy or manual address and port, with optional credentials.
    /// </summary>
    public class FormProxy : Form
    {
        /// <summary>
        /// The three buttons share one group box, so checking one unchecks the others. System
        /// starts checked, matching the Default that a null setup maps to.
        /// </summary>
        private readonly RadioButton checkBoxSystemProxy = new RadioButton { Text = "Proxy di sistema", Location = new Point(12, 20), AutoSize = true, Checked = true };
        private readonly RadioButton checkBoxNoProxy = new RadioButton { Text = "Nessun proxy", Location = new Point(12, 44), AutoSize = true };
        private readonly RadioButton checkBoxManualProxy = new RadioButton { Text = "Proxy manuale", Location = new Point(12, 68), AutoSize = true };
        private readonly TextBox textBoxAddress = new TextBox { Location = new Point(90, 94), Width = 180 };
        /// <summary>
        /// 65535 is the highest TCP port, and the minimum is left at 0.
        /// </summary>
        private readonly NumericUpDown textBoxPort = new NumericUpDown { Location = new Point(90, 120), Width = 80, Maximum = 65535 };
        private readonly TextBox textBoxDomain = new TextBox { Location = new Point(90, 20), Width = 180 };
        private readonly TextBox textBoxUser = new TextBox { Location = new Point(90, 46), Width = 180 };
        private readonly TextBox textBoxPwd = new TextBox { Location = new Point(90, 72), Width = 180, UseSystemPasswordChar = true };

        public FormProxy()
        {
            Text = "Impostazioni proxy";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(310, 310);
            GroupBox groupBox1 = new GroupBox { Text = "Proxy", Location = new Point(10, 8), Size = new Size(290, 152) };
            groupBox1.Controls.AddRange(new Control[] { checkBoxSystemProxy, checkBoxNoProxy, checkBoxManualProxy, Caption("Indirizzo", 97), textBoxAddress, Caption("Porta", 123), textBoxPort });
            GroupBox groupBox2 = new GroupBox { Text = "Autenticazione", Location = new Point(10, 166), Size = new Size(290, 104) };
            groupBox2.Controls.AddRange(new Control[] { Caption("Dominio", 23), textBoxDomain, Caption("Utente", 49), textBoxUser, Caption("Password", 75), textBoxPwd });
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(144, 278) };
            Button cancel = new Button { Text = "Annulla", DialogResult = DialogResult.Cancel, Location = new Point(225, 278) };
            Controls.AddRange(new Control[] { groupBox1, groupBox2, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// y is the label's top inside its group box, a few pixels below its box so the text lines
        /// up. "Indirizzo" at 97 sits beside the address box at 94.
        /// </summary>
        private static Label Caption(string text, int y)
        {
            return new Label { Text = text, Location = new Point(12, y), AutoSize = true };
        }

        /// <summary>
        /// Set with the saved settings (null shows the system proxy); read back from the controls.
        /// </summary>
        public ProxySetup ProxySetupInfo
        {
            get
            {
                // All fields are copied whatever type is chosen. Default is what remains when
                // neither of the other buttons is checked.
                ProxySetup proxySetup = new ProxySetup { ProxyAddress = textBoxAddress.Text, ProxyPort = (int)textBoxPort.Value, ProxyDomain = textBoxDomain.Text, ProxyUser = textBoxUser.Text, ProxyPassword = textBoxPwd.Text, ProxySet = ProxySetType.Default };
                if (checkBoxNoProxy.Checked)
                    proxySetup.ProxySet = ProxySetType.None;
                if (checkBoxManualProxy.Checked)
                    proxySetup.ProxySet = ProxySetType.Manual;
                return proxySetup;
            }
            set
            {
                // A null setup is shown as the system proxy with empty fields.
                ProxySetup proxySetup = value ?? new ProxySetup { ProxySet = ProxySetType.Default };
                textBoxAddress.Text = proxySetup.ProxyAddress;
                // Value throws ArgumentOutOfRangeException for a port outside 0..65535.
                textBoxPort.Value = proxySetup.ProxyPort;
                textBoxDomain.Text = proxySetup.ProxyDomain;
                textBoxUser.Text = proxySetup.ProxyUser;
                textBoxPwd.Text = proxySetup.ProxyPassword;
                // For a type outside the enum no button ends up checked, and the getter then reads
                // it back as Default.
                checkBoxSystemProxy.Checked = proxySetup.ProxySet == ProxySetType.Default;
                checkBoxNoProxy.Checked = proxySetup.ProxySet == ProxySetType.None;
                checkBoxManualProxy.Checked = proxySetup.ProxySet == ProxySetType.Manual;
            }
        }
    }
}
