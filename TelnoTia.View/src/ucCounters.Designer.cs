namespace TelnoTia.View
{
    partial class ucCounters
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
            this.dataGridViewCounters = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCounters)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewCounters
            // 
            this.dataGridViewCounters.AllowUserToAddRows = false;
            this.dataGridViewCounters.AllowUserToDeleteRows = false;
            this.dataGridViewCounters.AllowUserToResizeRows = false;
            this.dataGridViewCounters.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridViewCounters.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewCounters.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridViewCounters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewCounters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewCounters.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewCounters.MultiSelect = false;
            this.dataGridViewCounters.Name = "dataGridViewCounters";
            this.dataGridViewCounters.ReadOnly = true;
            this.dataGridViewCounters.RowHeadersVisible = false;
            this.dataGridViewCounters.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewCounters.Size = new System.Drawing.Size(560, 394);
            this.dataGridViewCounters.TabIndex = 5;
            // 
            // ucCounters
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridViewCounters);
            this.Name = "ucCounters";
            this.Size = new System.Drawing.Size(560, 394);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCounters)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridViewCounters;
    }
}
