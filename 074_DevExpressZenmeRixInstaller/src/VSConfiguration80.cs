/*
 * Fixed identifiers for Visual Studio 8.0: parameter name "VS2005", plus the 8.0 wizard engine and
 * DTE ProgIDs that the base class uses to detect installation.
 */
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer
{
    public class VSConfiguration80 : VSConfiguration
    {
        public override string ParameterName
        {
            get { return "VS2005"; }
        }

        public override string VersionString
        {
            get { return "8.0"; }
        }

        public override string WizardAppIDString
        {
            get { return "VsWizard.VsWizardEngine.8.0"; }
        }

        public override string DTEProgID
        {
            get { return "VisualStudio.DTE.8.0"; }
        }
    }
}
