/*
 * Interactive front end: the form lists installed versions, shows the selected version's folder
 * and installers, and on Run switches to it. The form is its own logger and progress sink, so
 * messages from the version classes land in the text box and steps move the bar. Work runs on the
 * UI thread. Controls are disabled during a switch and re-enabled in a finally block, and DoEvents
 * calls keep the window painting meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.IO;

namespace DevExpress.ZenmeRix.VersionTool {
    public partial class frmMain :Form, ILogger, IProgress {
        /// <summary>
        /// Also the window title and the caption of both result message boxes.
        /// </summary>
        private const string StrZenmeRixVersionSwitchTool = "ZenmeRix Version Switch Tool";
        private const string StrOkMessageFormat = "ZenmeRix version is set to {0}";
        private const string StrErrorMessageFormat = "Can't set ZenmeRix version to {0}";

        private const string StrVersionFormat = "Version: {0}";
        private const string StrInstallationPathFormat = "Installation path: {0}";
        private const string StrProductInstallers = "Product installers:";
        private const string StrNoInstallersFound = "No installers found!";

        private const string StrMessageFormat = "Message: {0}";
        private const string StrSourceFormat = "Source: {0}";
        private const string StrStackTraceFormat = "StackTrace: {0}";
        private const string StrInnerException = "InnerException:";

        public frmMain() {
            InitializeComponent();
        }

        /// <summary>
        /// Setting SelectedIndex raises SelectedIndexChanged, which already shows the first
        /// version's details before Load calls UpdateZenmeRixInfo again; Clear makes the repeat
        /// harmless.
        /// </summary>
        private void LoadVersions() {
            string[] availableVersions = ZenmeRixVersionTool.GetInstalledVersions();

            cbVersion.Items.AddRange(availableVersions);
            cbVersion.SelectedIndex = 0;
        }

        /// <summary>
        /// The switch targets the list shown, not a fresh lookup, so versions installed after the
        /// form opened are not uninstalled.
        /// </summary>
        private string[] GetAllVersions() {
            List<string> result = new List<string>();
            foreach (object item in cbVersion.Items) {
                result.Add((string)item);
            }

            return result.ToArray();
        }

        /// <summary>
        /// A version with no folder leaves the previous text in place, because the early return
        /// comes before Clear.
        /// </summary>
        private void UpdateZenmeRixInfo(string version) {
            ZenmeRixVersionTool tool = new ZenmeRixVersionTool();

            ZenmeRixVersionInfo info = tool.GetVersionInfo(version);
            if (info == null)
                return;

            ILogger logger = GetLogger();
            logger.Clear();

            logger.LogLine(StrVersionFormat, version);
            logger.LogLine(StrInstallationPathFormat, info.InstallDir);

            logger.LogLine(StrProductInstallers);
            string[] installers = info.Installers;
            if (installers == null) {
                logger.LogLine(StrNoInstallersFound);
                return;
            }

            foreach (string installer in installers)
                logger.LogLine("  {0}", installer);
        }

        /// <summary>
        /// Everything that could start another switch or close the form is disabled, since DoEvents
        /// lets clicks through during the run.
        /// </summary>
        private void StartSwitch() {
            btnClose.Enabled = false;
            btnRun.Enabled = false;
            btnSaveLog.Enabled = false;
            cbVersion.Enabled = false;

            pbProgress.Value = 0;
            pbProgress.Visible = true;
        }

        private void EndSwitch() {
            btnClose.Enabled = true;
            btnRun.Enabled = true;
            btnSaveLog.Enabled = true;
            cbVersion.Enabled = true;

            pbProgress.Visible = false;
            pbProgress.Value = 0;
        }

        /// <summary>
        /// The finally block restores the controls even if the switch throws; the exception then
        /// reaches the click handler.
        /// </summary>
        private bool SwitchTo(string version, string[] allVersions) {
            StartSwitch();
            try {
                ZenmeRixVersionTool tool = new ZenmeRixVersionTool();
                return tool.SwitchTo(version, allVersions, GetLogger(), GetProgress());
            } finally {
                EndSwitch();
            }
        }

        private IProgress GetProgress() {
            return this;
        }

        /// <summary>
        /// DoEvents lets the bar and log repaint while installers run on the UI thread. It also
        /// handles other pending input; the Close button is disabled until EndSwitch.
        /// </summary>
        void IProgress.Step() {
            pbProgress.PerformStep();
            Application.DoEvents();
        }

        /// <summary>
        /// Run calls these three before stepping, sizing the bar to one step per installer of the
        /// version in progress.
        /// </summary>
        void IProgress.SetStep(int step) {
            pbProgress.Step = step;
        }

        void IProgress.SetMinimum(int min) {
            pbProgress.Minimum = min;
        }

        void IProgress.SetMaximum(int max) {
            pbProgress.Maximum = max;
        }

        /// <summary>
        /// Reassigns the whole text, so each append copies the full log.
        /// </summary>
        private void AppendText(string text) {
            tbInfo.Text += text;
        }

        private ILogger GetLogger() {
            return this;
        }
        
        /// <summary>
        /// Log adds no line break, so InstallUtil output is appended exactly as read.
        /// </summary>
        void ILogger.Log(string msg) {
            AppendText(msg);
        }

        void ILogger.Log(string format, params object[] args) {
            string msg = string.Format(format, args);
            AppendText(msg);
        }

        void ILogger.LogLine(string msg) {
            AppendText(msg + "\r\n");
        }

        /// <summary>
        /// Appends the line break to the format, then formats once through Log, so braces inside
        /// args are not reinterpreted.
        /// </summary>
        void ILogger.LogLine(string format, params object[] args) {
            ILogger logger = GetLogger();
            logger.Log(string.Format("{0}\r\n", format), args);
        }

        /// <summary>
        /// Walks the InnerException chain recursively, printing each level under its own header; a
        /// null exception prints nothing.
        /// </summary>
        void ILogger.LogException(Exception ex) {
            if (ex == null)
                return;

            ILogger logger = GetLogger();
            logger.LogLine(StrMessageFormat, ex.Message);
            logger.LogLine(StrSourceFormat, ex.Source);
            logger.LogLine(StrStackTraceFormat, ex.StackTrace);

            if (ex.InnerException == null)
                return;

            logger.LogLine(StrInnerException);
            logger.LogException(ex.InnerException);
        }

        void ILogger.Clear() {
            tbInfo.Text = string.Empty;
        }

        private void ShowOkMessage(string version) {
            string message = string.Format(StrOkMessageFormat, version);
            MessageBox.Show(this, message, StrZenmeRixVersionSwitchTool, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void ShowErrorMessage(string version) {
            string message = string.Format(StrErrorMessageFormat, version);
            MessageBox.Show(this, message, StrZenmeRixVersionSwitchTool, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// DropDownList is set before loading so the user can only pick listed versions.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e) {
            cbVersion.DropDownStyle = ComboBoxStyle.DropDownList;

            LoadVersions();
            UpdateZenmeRixInfo(cbVersion.SelectedItem as string);
        }

        private void cbVersion_SelectedIndexChanged(object sender, EventArgs e) {
            UpdateZenmeRixInfo(cbVersion.SelectedItem as string);
        }

        /// <summary>
        /// Success reflects only installing the chosen version, since SwitchTo ignores uninstall
        /// results.
        /// </summary>
        private void btnRun_Click(object sender, EventArgs e) {
            string selectedVersion = (string)cbVersion.SelectedItem;
            string[] allVersions = GetAllVersions();

            if (SwitchTo(selectedVersion, allVersions))
                ShowOkMessage(selectedVersion);
            else
                ShowErrorMessage(selectedVersion);
        }

        /// <summary>
        /// Saves exactly the text box contents; Cancel writes nothing.
        /// </summary>
        private void btnSaveLog_Click(object sender, EventArgs e) {
            DialogResult result = sfdLog.ShowDialog();
            if (result == DialogResult.OK)
                File.WriteAllText(sfdLog.FileName, tbInfo.Text);
        }

        /// <summary>
        /// Close is also the form's CancelButton, so Escape reaches this handler too.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e) {
            this.Close();
        }
    }
}
