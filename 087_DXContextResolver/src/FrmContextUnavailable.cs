using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace DX_ContextResolver {
    /// <summary>
    /// Asks the user how to answer a context that no loaded plug-in provides: satisfied or not,
    /// for this time or from now on.
    /// </summary>
    public class FrmContextUnavailable : Form {
        private CheckBox chkRemember;

        public FrmContextUnavailable(string context, string parameters) {
            string name = string.IsNullOrEmpty(parameters) ? context : string.Format("{0}({1})", context, parameters);
            Text = "Unavailable Context";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 130);
            Label lblMessage = new Label();
            lblMessage.Text = string.Format("No plug-in provides the context \"{0}\". Is it satisfied?", name);
            lblMessage.SetBounds(12, 12, 396, 40);
            chkRemember = new CheckBox();
            chkRemember.Text = "Always answer this way";
            chkRemember.SetBounds(12, 60, 396, 20);
            Button btnYes = new Button();
            btnYes.Text = "Satisfied";
            btnYes.DialogResult = DialogResult.Yes;
            btnYes.SetBounds(212, 94, 96, 26);
            Button btnNo = new Button();
            btnNo.Text = "Not satisfied";
            btnNo.DialogResult = DialogResult.No;
            btnNo.SetBounds(312, 94, 96, 26);
            Controls.AddRange(new Control[] { lblMessage, chkRemember, btnYes, btnNo });
            AcceptButton = btnYes;
            CancelButton = btnNo;
        }

        /// <summary>
        /// Yes or No as the user answered; Unavailable when the dialog was closed without an answer.
        /// The answer is to be remembered when the user asked to always answer this way.
        /// </summary>
        public static ContextResult GetContext(string context, string parameters, out bool haveDependencyChecksPassed) {
            using (FrmContextUnavailable form = new FrmContextUnavailable(context, parameters)) {
                DialogResult answer = form.ShowDialog();
                haveDependencyChecksPassed = answer != DialogResult.Cancel && form.chkRemember.Checked;
                if (answer == DialogResult.Yes)
                    return ContextResult.Yes;
                return answer == DialogResult.No ? ContextResult.No : ContextResult.Unavailable;
            }
        }
    }
}
