/*
 * Supplies Visual Studio identification strings (parameter name, version, wizard ProgID and DTE
 * ProgID) through overrides of VSConfiguration. VSConfiguration90 returns fixed values, while
 * VSConfigurationCommon copies, once at construction, the strings of the first configuration in
 * its list that reports IsInstalled.
 */
namespace DevExpress.ZenmeRix.Installer {
	public class VSConfiguration90	: VSConfiguration {
		public override string ParameterName {
			get {
				return "VSORCAS";
			}
		}
		public override string VersionString {
			get {
				return "9.0";
			}
		}
		public override string WizardAppIDString {
			get {
				return "VsWizard.VsWizardEngine.9.0";
			}
		}
		public override string DTEProgID {
			get {
				return "VisualStudio.DTE.9.0";
			}
		}
	}

	public class VSConfigurationCommon : VSConfiguration	{
		#region ctor
		/// <summary>
		/// The default list puts VSConfiguration80 before VSConfiguration90, so when both report
		/// installed, the VSConfiguration80 values are the ones kept.
		/// </summary>
		public VSConfigurationCommon() : this(new VSConfiguration[] {new VSConfiguration80(), new VSConfiguration90()}) {
		}
		#endregion

		private string _DTEProgID = string.Empty;
		private string _ParameterName = string.Empty;
		private string _VersionString = string.Empty;
		private string _WizardAppIDString = string.Empty;

		/// <summary>
		/// Order decides the result: the loop returns at the first installed config. If none is
		/// installed, all four properties keep their empty-string defaults.
		/// </summary>
		public VSConfigurationCommon(params VSConfiguration[] configs) {
			foreach(VSConfiguration config in configs) {
                if (config.IsInstalled) {
                    _ParameterName = config.ParameterName;
                    _VersionString = config.VersionString;
                    _WizardAppIDString = config.WizardAppIDString;
                    _DTEProgID = config.DTEProgID;
                    return;
                }
			}
		}
		#region VSConfiguration Members
		public override string ParameterName {
			get {
				return _ParameterName;
			}
		}

		public override string VersionString {
			get {
				return _VersionString;
			}
		}

		public override string WizardAppIDString {
			get {
				return _WizardAppIDString;
			}
		}

		public override string DTEProgID {
			get {
				return _DTEProgID;
			}
		}
		#endregion

	}
}
