/*
 * Describes a Visual Studio version for the installers. Subclasses supply four strings. From
 * these, the base class derives registry paths under Software\Microsoft\VisualStudio\ followed by
 * the version, checks installation by looking for the DTE ProgID under HKEY_CLASSES_ROOT, and
 * reads the install folder from HKEY_LOCAL_MACHINE. VSConfigurationCommon copies the four strings
 * from the first installed candidate. The file also declares a COM assembly cache interface whose
 * methods return HRESULT codes as int.
 */
using System;
using System.Configuration.Install;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace DevExpress.ZenmeRix.Installer {
	public abstract class VSConfiguration {
		public abstract string ParameterName { get; }
		public abstract string VersionString { get; }
		public abstract string WizardAppIDString { get; }
		public abstract string DTEProgID { get; }

		public string RegistryKey {
			get {
				// For VSConfiguration90 this is Software\Microsoft\VisualStudio\9.0; with an empty
				// VersionString it ends at VisualStudio\.
				return @"Software\Microsoft\VisualStudio\" + VersionString;
			}
		}

		public string AssemblyFoldersRegistryKey { 
			get {
				// This path does not depend on the version and is the same for every
				// configuration.
				return @"Software\Microsoft\.NETFramework\AssemblyFolders\DevExpress.Net";
			}
		}

		public string AssemblyFoldersVersionedRegistryKey { 
			get {
				return RegistryKey + @"\AssemblyFolders";
			}
		}

		public string ProjectsRegistryKey { 
			get {
				return RegistryKey + @"\Projects";
			}
		}

		public bool IsInstalled {
			get {
				// Only the presence of the key matters; none of its values are read.
				RegistryKey key = Registry.ClassesRoot.OpenSubKey(DTEProgID);
				return (key != null);
			}
		}

		public string AddinsRegistryKey { 
			get {
				return RegistryKey + @"\Addins";
			}
		}

		public string InstallDir {
			get {
				RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKey);
				// A backslash is appended to the stored value. A missing key gives an empty
				// string, and a key without the value gives just a backslash.
				if (key != null)
					return ((string)key.GetValue("InstallDir")) + "\\";
				return string.Empty;
			}
		}
	}

	public class VSConfiguration80 : VSConfiguration {
		public override string ParameterName { 
			get {
				return "VS2005";
			}
		}

		public override string VersionString { 
			get {
				return "8.0";
			}
		}

		public override string WizardAppIDString { 
			get {
				return "VsWizard.VsWizardEngine.8.0";
			}
		}

		public override string DTEProgID {
			get {
				return "VisualStudio.DTE.8.0";
			}
		}
	}

	public class VSConfiguration90 : VSConfiguration {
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

	public class VSConfigurationCommon : VSConfiguration {
		/// <summary>
		/// Candidates are tried in array order, so 8.0 is chosen when both 8.0 and 9.0 are
		/// installed.
		/// </summary>
		public VSConfigurationCommon() : this(new VSConfiguration[] {
			new VSConfiguration80(),
			new VSConfiguration90()
				}) {
		}

		/// <summary>
		/// The fields start empty, so when no candidate is installed all four strings are empty.
		/// </summary>
		private string _DTEProgID =	string.Empty;
		private string _ParameterName = string.Empty;
		private string _VersionString = string.Empty;
		private string _WizardAppIDString = string.Empty;

		public VSConfigurationCommon(params VSConfiguration[] configs) {
			foreach (VSConfiguration cfg in configs) {
				// Stops at the first installed candidate, and later candidates are not probed.
				if (cfg.IsInstalled)	{
					_ParameterName = cfg.ParameterName;
					_VersionString = cfg.VersionString;
					_WizardAppIDString = cfg.WizardAppIDString;
					_DTEProgID = cfg.DTEProgID;
					break;
				}
			}		
		}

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
	}

	/// <summary>
	/// The method order must match the native vtable, since COM interop calls these members by slot
	/// position.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
	interface IAssemblyCache {
		/// <summary>
		/// PreserveSig returns the HRESULT as the int result instead of turning failures into
		/// exceptions.
		/// </summary>
		[PreserveSig]
		int UninstallAssembly(
			int dwFlags, 
			[MarshalAs(UnmanagedType.LPWStr)] string pszAssemblyName,
			IntPtr pvReserved, 
			out uint pulDisposition);

		[PreserveSig]
		int QueryAssemblyInfo(
			int dwFlags, 
			[MarshalAs(UnmanagedType.LPWStr)]string pszAssemblyName, 
			ref IntPtr pAsmInfo);
		[PreserveSig]
		int CreateAssemblyCacheItem(
			int dwFlags, 
			IntPtr pvReserved, 
			out IntPtr ppAsmItem,
			[MarshalAs(UnmanagedType.LPWStr)]string pszAssemblyName);

		[PreserveSig]
		int CreateAssemblyScavenger(
			[MarshalAs(UnmanagedType.IUnknown)] out object ppAsmScavenger);

		[PreserveSig]
		int InstallAssembly(
			int dwFlags, 
			[MarshalAs(UnmanagedType.LPWStr)]string pszManifestFilePath, 
			IntPtr pvReserved);
	}
}
