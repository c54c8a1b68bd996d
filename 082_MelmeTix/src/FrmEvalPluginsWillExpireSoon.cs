/*
 * A fixed-size modal dialog that shows a list of evaluation plug-ins that expire soon, above a
 * single OK button. The caller fills the public list box before showing the form.
 */
using System.Windows.Forms;

namespace MelmeTix
{
    /// <summary>
    /// Tells the user which evaluation plug-ins expire soon (lstExpiringPlugIns), in its plainest
    /// form: the list and an OK button.
    /// </summary>
    public class FrmEvalPluginsWillExpireSoon : Form
    {
        /// <summary>
        /// The list box is public so the code that opens the dialog can add the plug-in entries
        /// directly.
        /// </summary>
        public ListBox lstExpiringPlugIns;

        public FrmEvalPluginsWillExpireSoon()
        {
            Text = "Evaluation Plug-ins Expire Soon";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(360, 240);
            Label label = new Label();
            label.Text = "These evaluation plug-ins expire soon:";
            label.Dock = DockStyle.Top;
            lstExpiringPlugIns = new ListBox();
            lstExpiringPlugIns.Dock = DockStyle.Fill;
            Button ok = new Button();
            ok.Text = "OK";
            // Because the button has a DialogResult, clicking it closes a form shown with
            // ShowDialog and returns OK; no click handler is needed.
            ok.DialogResult = DialogResult.OK;
            ok.Dock = DockStyle.Bottom;
            // WinForms docks controls in reverse order of addition. The button and the label are
            // therefore placed first, and the list, added first, fills only the space they leave.
            // If the list were added last, it would be docked first and would lie under them.
            Controls.Add(lstExpiringPlugIns);
            Controls.Add(label);
            Controls.Add(ok);
            // With AcceptButton set, pressing Enter acts like clicking OK.
            AcceptButton = ok;
        }
    }
}
