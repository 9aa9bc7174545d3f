using System;
using System.Windows.Forms;

using SOLROTIA.Common;

namespace TelnoTia.View
{
    /// <summary>
    /// Log viewer of the console or of the service: the log of the chosen day is asked to the
    /// presenter (LoadLogConsole or LoadLog, with the date as value) and shown with DisplayLog.
    /// </summary>
    public class FormLogs : Form
    {
        private bool isConsole;
        private ToolStrip toolStripMain;
        private ToolStripButton cmdLoadLog;
        private DateTimePicker dateTimePickerLog;
        private TextBox textBoxLog;

        public event SOLROTIA_MethodExecute_Handler SOLROTIA_MethodExecute;
        protected virtual void OnSOLROTIA_MethodExecute(SOLROTIA_MethodExecute_EventArgs e)
        {
            // A handler must be attached before Visualizza is clicked, because the event is raised
            // without a null check.
            SOLROTIA_MethodExecute(this, e);
        }

        public FormLogs(bool isConsole)
        {
            // Set before InitializeComponent, which takes the window title from it.
            this.isConsole = isConsole;
            InitializeComponent();
        }

        public void DisplayLog(string log)
        {
            this.textBoxLog.Text = log;
        }

        /// <summary>
        /// With closeOnSuccess the form closes after a successful answer.
        /// </summary>
        public void MessageResponseMessage(ResponseMessage responseMessage, bool closeOnSuccess)
        {
            ViewTools.ShowResponse(this, responseMessage, this.Text);
            if (closeOnSuccess && responseMessage.Status >= 0)
                this.Close();
        }

        private void LoadLog()
        {
            // The old text is cleared first, so a failed request leaves the box empty instead of
            // showing another day's log.
            this.textBoxLog.Text = string.Empty;
            // Only the date part is sent, so the value is always midnight of the chosen day.
            OnSOLROTIA_MethodExecute(new SOLROTIA_MethodExecute_EventArgs(this, this.isConsole ? "LoadLogConsole" : "LoadLog", this.dateTimePickerLog.Value.Date));
        }

        private void InitializeComponent()
        {
            this.dateTimePickerLog = new DateTimePicker();
            this.dateTimePickerLog.Format = DateTimePickerFormat.Short;
            this.dateTimePickerLog.Width = 120;
            this.cmdLoadLog = new ToolStripButton("Visualizza", Properties.Resources.document_refresh);
            this.cmdLoadLog.Name = "cmdLoadLog";
            this.cmdLoadLog.Click += delegate { LoadLog(); };
            this.toolStripMain = new ToolStrip();
            this.toolStripMain.Items.AddRange(new ToolStripItem[] { new ToolStripLabel("Giorno"), new ToolStripControlHost(this.dateTimePickerLog), this.cmdLoadLog });
            this.textBoxLog = new TextBox();
            this.textBoxLog.Name = "textBoxLog";
            this.textBoxLog.Multiline = true;
            this.textBoxLog.ReadOnly = true;
            this.textBoxLog.ScrollBars = ScrollBars.Both;
            this.textBoxLog.WordWrap = false;
            this.textBoxLog.Dock = DockStyle.Fill;
            this.textBoxLog.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9F);
            this.Text = this.isConsole ? "Log della Console" : "Log del Servizio";
            this.ClientSize = new System.Drawing.Size(760, 480);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Controls.Add(this.textBoxLog);
            this.Controls.Add(this.toolStripMain);
        }
    }
}
