/*
 * Modal message dialog with a "do not show again" check box whose state lives in a static field
 * shared by every instance. Show builds a new form, sets the caption and message, and seeds the
 * check box from the static flag. It then blocks in ShowDialog and writes the check box state back
 * afterwards, so the choice carries over to the next call. The form closes through the OK button
 * or the Escape key.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace Refactor_Engine
{
	public class MessageForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMsg;
		private System.Windows.Forms.CheckBox chkDoNotShow;
		private System.Windows.Forms.Button btnOk;
		
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Show displays the dialog whatever this flag holds; skipping the dialog is left to
		/// callers that read DoNotShowAgain.
		/// </summary>
		private static bool _DoNotShowAgain;

		public MessageForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.chkDoNotShow = new System.Windows.Forms.CheckBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.lblMsg = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // chkDoNotShow
            // 
            this.chkDoNotShow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))); 
            this.chkDoNotShow.Location = new System.Drawing.Point(4, 76);
            this.chkDoNotShow.Name = "chkDoNotShow";
            this.chkDoNotShow.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkDoNotShow.Size = new System.Drawing.Size(180, 24);
            this.chkDoNotShow.TabIndex = 1;
            this.chkDoNotShow.Text = "Do not show this dialog again.";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))); 
            this.btnOk.Location = new System.Drawing.Point(280, 76);
            this.btnOk.Name = "btnOk";
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "O&k";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lblMsg
            // 
            this.lblMsg.Location = new System.Drawing.Point(4, 4);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(352, 68);
            this.lblMsg.TabIndex = 2;
            this.lblMsg.Text = "lblMsg";
            this.lblMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MessageForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(362, 105);
            this.ControlBox = false;
            this.Controls.Add(this.lblMsg);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.chkDoNotShow);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MessageForm";
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MessageForm_KeyUp);
            this.ResumeLayout(false);
        }

		public static void Show(string caption, string message)
		{
			MessageForm form = new MessageForm();
			
			// Fill the form
			form.Text = caption;
			form.lblMsg.Text = message;
			// Seeds the check box with the current shared state so the user sees the earlier
			// choice.
			form.chkDoNotShow.Checked = _DoNotShowAgain;

			// Show the form
			form.ShowDialog();

			// Save data
			_DoNotShowAgain = form.chkDoNotShow.Checked;
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			Close();	
		}

		private void MessageForm_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// KeyPreview is enabled in InitializeComponent, so the form gets KeyUp whichever
			// control has focus, and Escape closes it from anywhere.
			if(e.KeyCode == Keys.Escape)
				this.Close();
		}

		public static bool DoNotShowAgain
		{
			get
			{
				return _DoNotShowAgain;
			}
			set
			{
				_DoNotShowAgain = value;
			}
		}
	}
}
