/*
 * Installs a product generically. It adds or removes the product's common registry keys through a
 * nested installer supplied by the derived class, then runs ZenmeRixVersion.exe from the ZenmeRix
 * Bin folder. The tool is pointed at the product's installer DLL in the SETUP subfolder and at the
 * main product version. Uninstall and rollback take the same path with the /u switch. The base
 * class's reference count decides whether these steps run, and its CreateParameters call fills the
 * table ProductMainVersion reads.
 */
using System;
using System.IO;

namespace DevExpress.ZenmeRix.Installer
{
	public abstract class GenericInstallerBase : BaseZenmeRixInstaller
	{
		const string STR_Installdir = "INSTALLDIR";
		const string STR_VersionToolFileName = "ZenmeRixVersion.exe";

		#region Private
		/// <summary>
		/// A null value gives a bare switch "/name"; otherwise it gives /name="value" with inner
		/// quotes escaped as \", so ("Version", "9.1") gives /Version="9.1".
		/// </summary>
		private string GetArg(string name, object value)
		{
			if (value == null)
				return string.Format("/{0}", name);
			return string.Format("/{0}=\"{1}\"", name, value.ToString().Replace("\"", "\\\""));
		}
		/// <summary>
		/// Each argument is preceded by a space, so the finished string starts with one.
		/// </summary>
		private void AppendArg(ref string args, string name, object value)
		{
			args += " " + GetArg(name, value);
		}

		#region Properties
		protected virtual string InstallerFileName
		{
			get { return string.Format("DevExpress.ZenmeRix.Installer.{0}.dll", ProductName); }
		}
		protected virtual string SetupFolderPath
		{
			get { return Path.Combine(ZenmeRixBinPath, "SETUP"); }
		}
		
		#endregion
		#region PrivateProperties
		private string InstallerPath { get { return Path.Combine(SetupFolderPath, InstallerFileName); } }
		private string VersionToolPath { get { return Path.Combine(ZenmeRixBinPath, STR_VersionToolFileName); } }
		/// <summary>
		/// InstallDir goes through GetPropertyValue; Context.Parameters is a case-insensitive
		/// StringDictionary, so "INSTALLDIR" finds the same value the base class reads as
		/// "installdir".
		/// </summary>
		private string ZenmeRixBinPath { get { return String.Format(@"{0}\System\{1}\{2}", InstallDir, "ZenmeRix", "Bin"); } }
		private string InstallDir { get { return GetPropertyValue(STR_Installdir); } }
		/// <summary>
		/// Null until the base class has run CreateParameters for the current call.
		/// </summary>
		private string ProductMainVersion { get { return (string)Parameters["ProductMainVersion"]; } }
		#endregion
		/// <summary>
		/// For uninstall the arguments read /u
		/// /InstallerPath="&lt;root&gt;\System\ZenmeRix\Bin\SETUP\DevExpress.ZenmeRix.Installer.SolriNex.dll"
		/// /Version="9.1"; install omits /u. The window is hidden.
		/// </summary>
		private System.Diagnostics.ProcessStartInfo GetProcessStartInfo(InstallState state)
		{
			System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(VersionToolPath);
			info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			string args = string.Empty;
			if(state == InstallState.UnInstall)
				AppendArg(ref args, "u", null);
			AppendArg(ref args, "InstallerPath", InstallerPath);
			AppendArg(ref args, "Version", ProductMainVersion);
			info.Arguments = args;
			return info;
		}
		/// <summary>
		/// Waits up to an hour and does not read the exit code; a failure to start is logged and
		/// the caller carries on.
		/// </summary>
		private void StartProcess(System.Diagnostics.ProcessStartInfo info)
		{
			try
			{
				LogMessage("Parameters: {0}", info.Arguments);
				using (System.Diagnostics.Process process = new System.Diagnostics.Process())
				{
					process.StartInfo = info;
					process.Start();
					process.WaitForExit(3600000); // one hour
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}
		private void RunVersionTool(InstallState state)
		{
			System.Diagnostics.ProcessStartInfo info = GetProcessStartInfo(state);
			StartProcess(info);
		}

		/// <summary>
		/// Passes this installer's Context to the nested installer, so it sees the same parameters
		/// and log. A null installer only skips the keys; the version tool still runs.
		/// </summary>
		private void InstallCommonRegistryKeys()
		{
			LogEntry();
			try
			{
				LogMessage(String.Format("Generic installer: installing {0}", "Registry keys"));
				BaseRegistryKeysInstaller installer = RegistryKeyInstaller;
				if(installer == null)
					return;
				installer.Context = Context;
				installer.Install(new System.Collections.Hashtable());
			}
			finally { LogExit(); }
		}
		private void UninstallCommonRegistryKeys()
		{
			LogEntry();
			try
			{
				LogMessage(String.Format("Generic installer: uninstalling {0}", "Registry keys"));
				BaseRegistryKeysInstaller installer = RegistryKeyInstaller;
				if(installer == null)
					return;
				installer.Context = Context;
				// Uninstall gets a null saved state, while install is given a fresh empty
				// Hashtable.
				installer.Uninstall(null);
			}
			finally { LogExit(); }
		}

		/// <summary>
		/// Registry keys go in before the version tool runs, and UnInstallProduct keeps the same
		/// order.
		/// </summary>
		private void InstallProduct()
		{
			InstallCommonRegistryKeys();
			RunVersionTool(InstallState.Install);
		}
		private void UnInstallProduct()
		{
			UninstallCommonRegistryKeys();
			RunVersionTool(InstallState.UnInstall);
		}
		protected override string FeatureName { get { return "Generic Installer"; } }
		#endregion

		#region Overrides
		#region Abstract
		protected abstract string ProductName { get; }
		protected abstract BaseRegistryKeysInstaller RegistryKeyInstaller { get; }
		#endregion
		/// <summary>
		/// Exceptions are not caught here; BaseZenmeRixInstaller.Install logs them.
		/// </summary>
		protected override void InstallFeature(VSConfiguration cfg, System.Collections.IDictionary stateSaver)
		{
			LogEntry();
			try
			{
				LogMessage(string.Format("Generic installer: installing {0}", ProductName));
				InstallProduct();
			}
			finally { LogExit(); }
		}
		protected override void UninstallFeature(VSConfiguration cfg, System.Collections.IDictionary stateSaver)
		{
			LogEntry();
			try
			{
				LogMessage(string.Format("Generic installer: uninstalling {0}", ProductName));
				UnInstallProduct();
			}
			finally { LogExit(); }
		}
		/// <summary>
		/// Rollback performs the same full uninstall of the product.
		/// </summary>
		protected override void RollbackFeature(VSConfiguration cfg, System.Collections.IDictionary stateSaver)
		{
			LogEntry();
			try
			{
				LogMessage(string.Format("Generic installer: rolling back {0}", ProductName));
				UnInstallProduct();
			}
			finally { LogExit(); }
		}
		#endregion
	}
}
