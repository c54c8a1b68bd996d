/*
 * Fixed identifiers for Visual Studio 9.0: parameter name "VSORCAS", plus the 9.0 wizard engine
 * and DTE ProgIDs that the base class uses to detect installation.
 */
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer
{
    public class VSConfiguration90 : VSConfiguration
    {
        public override string ParameterName
        {
            get { return "VSORCAS"; }
        }

        public override string VersionString
        {
            get { return "9.0"; }
        }

        public override string WizardAppIDString
        {
            get { return "VsWizard.VsWizardEngine.9.0"; }
        }

        public override string DTEProgID
        {
            get { return "VisualStudio.DTE.9.0"; }
        }
    }
}
