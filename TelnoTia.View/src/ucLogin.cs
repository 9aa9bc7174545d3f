/*
 * Lets the user log in to the console, either with a customer record's secret code or with the
 * login settings from SOLROTIA.Plugin.Constants. Confirming raises SOLROTIAToolStripItemClicked
 * with the payload "OK" on success, and shows a warning message otherwise. Pressing Enter in the
 * secret-code box triggers the same confirm path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SOLROTIA.Common;
using TelnoTia.Model;


namespace TelnoTia.View
{
	/// <summary>
	/// User Control per l'immissione del Codice Cliente per attivare
	/// il menù e le funzionalità del Console Manager
	/// </summary>
	public class ucLogin : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Supplied by the host through the write-only CustomerPrimary property. When it is null or
		/// incomplete, the Constants credentials are used instead.
		/// </summary>
		private TelnoTia.Model.CustomerPrimary customerPrimary;

		private System.Windows.Forms.Label labelSecretCode;
		private System.Windows.Forms.TextBox textSecretCode;
		private System.Windows.Forms.TextBox textBoxCustomerCode;
		private System.Windows.Forms.Label labelCustomerCode;
		private System.Windows.Forms.GroupBox groupBoxCustomerCode;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton cmdConfirm;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Event Handler per notificare le azioni richieste dall'utente utilizzando gli elementi del pannello.  
		/// </summary>
		public event SOLROTIA_ToolStripItemClicked_Handler SOLROTIAToolStripItemClicked;

		/// <summary>
		/// Raised only after a successful login, with the payload "OK".
		/// </summary>
		protected virtual void OnSOLROTIAToolStripItemClicked(SOLROTIA_ToolStripItemClicked_EventArgs e)
		{
			this.SOLROTIAToolStripItemClicked(this, e);
		}

		/// <summary>
		/// Contiene i dati relativi ai clienti che utilizzeranno il servizio aggiuntivo
		/// </summary>
		[Browsable(false)]
		public CustomerPrimary CustomerPrimary
		{
			set
			{
				this.customerPrimary = value;
			}
		}

		/// <summary>
		/// A record counts as usable only if it is non-null, has a non-zero CustomerCode and a
		/// non-null SecretCode.
		/// </summary>
		private void toolStrip1_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{
			if(e.ClickedItem.Name == "cmdConfirm")
			{
				if(this.customerPrimary != null && this.customerPrimary.CustomerCode != 0 && this.customerPrimary.SecretCode != null)
				{
					// With a usable record only the secret code is checked, by exact
					// case-sensitive string equality. The customer-code box is ignored on this
					// path.
					if(this.customerPrimary.SecretCode == this.textSecretCode.Text)
					{
						this.OnSOLROTIAToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e,this,"OK"));
						return;
					}
					else
					{
						// Shows resource String33 when the secret code does not match the record.
						System.Windows.Forms.MessageBox.Show(this,TelnoTia.View.Properties.Resources.String33,"",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Exclamation);
						return;
					}
				}
				else
				{
					// Without a usable record, both fields must equal the login settings of SOLROTIA.Plugin.Constants
					// (LoginCustomerCode, LoginSecretCode: "admin" unless the console's config sets them), ignoring case.
					int xV = string.Compare(textBoxCustomerCode.Text,new SOLROTIA.Plugin.Constants().LoginCustomerCode,true);
					// string.Compare with ignoreCase true returns 0 for equal text, so "ABC" and
					// "abc" both pass.
					int xP = string.Compare(textSecretCode.Text,new SOLROTIA.Plugin.Constants().LoginSecretCode,true);

					if(xV==0 && xP==0)
					{
						this.OnSOLROTIAToolStripItemClicked(new SOLROTIA_ToolStripItemClicked_EventArgs(e,this,"OK"));
						return;
					}
					else
					{
						// Shows resource String34 when the Constants credentials do not match.
						System.Windows.Forms.MessageBox.Show(this,TelnoTia.View.Properties.Resources.String34,"",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Exclamation);
					}
				}
			}
		}

		public ucLogin()
		{
			InitializeComponent();
		}

		public void cmdEnter()
		{
		}

		private void cmd_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
		}

		private void textSecretCode_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			//
			// Se abbiamo utilizzato l'Invio per passare al campo data catturiamolo così da non farlo ripassare al campo
			//
			if(e.KeyChar == (char)13)
			{
				// PerformClick goes through the toolbar's ItemClicked handler, so Enter gives the
				// same result as clicking the confirm button.
				this.cmdConfirm.PerformClick();
				// Marking the key handled stops the Enter character from reaching the text box.
				e.Handled = true;
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucLogin));
			this.labelSecretCode = new System.Windows.Forms.Label();
			this.textSecretCode = new System.Windows.Forms.TextBox();
			this.textBoxCustomerCode = new System.Windows.Forms.TextBox();
			this.labelCustomerCode = new System.Windows.Forms.Label();
			this.groupBoxCustomerCode = new System.Windows.Forms.GroupBox();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.cmdConfirm = new System.Windows.Forms.ToolStripButton();
			this.groupBoxCustomerCode.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelSecretCode
			// 
			resources.ApplyResources(this.labelSecretCode, "labelSecretCode");
			this.labelSecretCode.Name = "labelSecretCode";
			// 
			// textSecretCode
			// 
			resources.ApplyResources(this.textSecretCode, "textSecretCode");
			this.textSecretCode.BackColor = System.Drawing.Color.White;
			this.textSecretCode.Name = "textSecretCode";
			this.textSecretCode.UseSystemPasswordChar = true;
			this.textSecretCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textSecretCode_KeyPress);
			// 
			// textBoxCustomerCode
			// 
			resources.ApplyResources(this.textBoxCustomerCode, "textBoxCustomerCode");
			this.textBoxCustomerCode.BackColor = System.Drawing.Color.White;
			this.textBoxCustomerCode.Name = "textBoxCustomerCode";
			// 
			// labelCustomerCode
			// 
			resources.ApplyResources(this.labelCustomerCode, "labelCustomerCode");
			this.labelCustomerCode.Name = "labelCustomerCode";
			// 
			// groupBoxCustomerCode
			// 
			resources.ApplyResources(this.groupBoxCustomerCode, "groupBoxCustomerCode");
			this.groupBoxCustomerCode.Controls.Add(this.textSecretCode);
			this.groupBoxCustomerCode.Controls.Add(this.labelCustomerCode);
			this.groupBoxCustomerCode.Controls.Add(this.textBoxCustomerCode);
			this.groupBoxCustomerCode.Controls.Add(this.labelSecretCode);
			this.groupBoxCustomerCode.Name = "groupBoxCustomerCode";
			this.groupBoxCustomerCode.TabStop = false;
			// 
			// toolStrip1
			// 
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdConfirm});
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip1_ItemClicked);
			// 
			// cmdConfirm
			// 
			resources.ApplyResources(this.cmdConfirm, "cmdConfirm");
			this.cmdConfirm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.cmdConfirm.Image = global::TelnoTia.View.Properties.Resources.check2;
			this.cmdConfirm.Name = "cmdConfirm";
			// 
			// ucLogin
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.groupBoxCustomerCode);
			this.Name = "ucLogin";
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmd_KeyPress);
			this.groupBoxCustomerCode.ResumeLayout(false);
			this.groupBoxCustomerCode.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
