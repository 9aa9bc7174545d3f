namespace TelnoTia.View
{
    partial class ucAnagrafica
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
            this.textBoxAna = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // textBoxAna
            // 
            this.textBoxAna.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxAna.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxAna.Font = new System.Drawing.Font("Courier New", 9F);
            this.textBoxAna.Location = new System.Drawing.Point(0, 0);
            this.textBoxAna.Name = "textBoxAna";
            this.textBoxAna.ReadOnly = true;
            this.textBoxAna.Size = new System.Drawing.Size(623, 429);
            this.textBoxAna.TabIndex = 3;
            this.textBoxAna.Text = "";
            this.textBoxAna.WordWrap = false;
            // 
            // ucAnagrafica
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxAna);
            this.Name = "unAnagrafica";
            this.Size = new System.Drawing.Size(623, 429);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.RichTextBox textBoxAna;
    }
}
