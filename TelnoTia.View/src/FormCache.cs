using System;
using System.Windows.Forms;

using SOLROTIA.Common;

namespace TelnoTia.View
{
    /// <summary>
    /// Deletion of the service cache, total (DeleteCacheTotal) or of the details only
    /// (DeleteCacheDetails). While connections are open on the service nothing can be deleted.
    /// </summary>
    public class FormCache : Form
    {
        private Label labelInfo;
        private Button buttonDeleteTotal;
        private Button buttonDeleteDetails;
        private Button buttonClose;

        public event SOLROTIA_MethodExecute_Handler SOLROTIA_MethodExecute;
        protected virtual void OnSOLROTIA_MethodExecute(SOLROTIA_MethodExecute_EventArgs e)
        {
            // A handler must be attached before either delete button is clicked, because the event
            // is raised without a null check.
            SOLROTIA_MethodExecute(this, e);
        }

        public FormCache(bool existOpenConnection)
        {
            InitializeComponent();
            // Only the two delete buttons are disabled. Close stays usable, so the dialog can
            // always be left.
            this.buttonDeleteTotal.Enabled = !existOpenConnection;
            this.buttonDeleteDetails.Enabled = !existOpenConnection;
            if (existOpenConnection)
                this.labelInfo.Text = "Ci sono connessioni aperte sul servizio: chiudere prima i programmi collegati.";
        }

        /// <summary>
        /// With closeOnSuccess the form closes after a successful answer.
        /// </summary>
        public void MessageResponseMessage(ResponseMessage responseMessage, bool closeOnSuccess)
        {
            ViewTools.ShowResponse(this, responseMessage, this.Text);
            // Status >= 0 counts as success, the same threshold ViewTools.ShowResponse uses to
            // pick the information icon.
            if (closeOnSuccess && responseMessage.Status >= 0)
                this.Close();
        }

        /// <summary>
        /// Shows a connection error; an empty text means none.
        /// </summary>
        public void MessageResponseMessage2(string msgErr)
        {
            if (!string.IsNullOrEmpty(msgErr))
                MessageBox.Show(this, msgErr, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void Delete(string command, string question)
        {
            // No is the default button, so pressing Enter on the question never deletes.
            if (MessageBox.Show(this, question, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                OnSOLROTIA_MethodExecute(new SOLROTIA_MethodExecute_EventArgs(this, command, null));
        }

        /// <summary>
        /// Every button shares x 12 and width 300 with the label, so only the y position changes
        /// between them.
        /// </summary>
        private Button NewButton(string text, int y)
        {
            Button button = new Button();
            button.Text = text;
            button.Location = new System.Drawing.Point(12, y);
            button.Size = new System.Drawing.Size(300, 28);
            this.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Close is also the CancelButton, so Esc closes the dialog with DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelInfo = new Label();
            this.labelInfo.Text = "Cancellazione della cache del servizio.";
            this.labelInfo.Location = new System.Drawing.Point(12, 12);
            this.labelInfo.Size = new System.Drawing.Size(300, 40);
            this.Controls.Add(this.labelInfo);
            this.buttonDeleteTotal = NewButton("Cancella tutta la cache", 58);
            this.buttonDeleteTotal.Name = "buttonDeleteTotal";
            this.buttonDeleteTotal.Click += delegate { Delete("DeleteCacheTotal", "Cancellare tutta la cache del servizio?"); };
            this.buttonDeleteDetails = NewButton("Cancella i dettagli della cache", 92);
            this.buttonDeleteDetails.Name = "buttonDeleteDetails";
            this.buttonDeleteDetails.Click += delegate { Delete("DeleteCacheDetails", "Cancellare i dettagli della cache del servizio?"); };
            this.buttonClose = NewButton("Chiudi", 136);
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.CancelButton = this.buttonClose;
            this.Text = "Cache del servizio";
            this.ClientSize = new System.Drawing.Size(324, 176);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
        }
    }
}
