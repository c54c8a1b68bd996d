/*
 * Deletes stored loader settings on both install and uninstall: the XML files in two fixed folders
 * under the user's roaming application data. Rollback only writes log entries. DeleteSettings
 * skips an absent folder, and DeleteXmlFiles removes the folder's *.xml files, logging failures
 * instead of throwing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;

namespace DevExpress.ZenmeRix.Installer
{
	[RunInstaller(false)]
	public class LoaderSettingsInstaller : BaseZenmeRixInstaller
	{
		private const string STR_LoaderSettingsSubPath = @"SolriNex for VS .NET\1.1\Settings\Loader\";
		private const string STR_LoaderXmlSettingsSubPath = @"SolriNex for VS .NET\1.1\Settings.xml\Loader\";

		public LoaderSettingsInstaller()
		{
			AddConfiguration(new VSConfigurationCommon());
		}

		protected override string FeatureName
		{
			get
			{
				return "Loader settings";
			}
		}

		/// <summary>
		/// Only files directly in the folder match, and a three-letter pattern like *.xml also
		/// matches longer extensions starting with xml. Attributes are reset to Normal so read-only
		/// files can be deleted. The first failure stops the loop and is logged, leaving later
		/// files in place.
		/// </summary>
		private void DeleteXmlFiles(string path)
		{
			try
			{
				string[] result = System.IO.Directory.GetFiles(path, "*.xml");
				if (result == null || result.Length == 0)
					return;

				foreach (string file in result)
				{
					LogMessage(string.Format("Deleting {0}", file));

					System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);
					System.IO.File.Delete(file);
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}

		private void DeleteLoaderSettings()
		{
			string appDataRoot = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			string loaderSettingsFolder = Path.Combine(appDataRoot, STR_LoaderSettingsSubPath);
			DeleteSettings(loaderSettingsFolder);

			loaderSettingsFolder = Path.Combine(appDataRoot, STR_LoaderXmlSettingsSubPath);
			DeleteSettings(loaderSettingsFolder);
		}

		private void DeleteSettings(string loaderSettingsFolder)
		{
			if (string.IsNullOrEmpty(loaderSettingsFolder))
				return;

			if (System.IO.Directory.Exists(loaderSettingsFolder))
				DeleteXmlFiles(loaderSettingsFolder);
		}

		protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver)
		{
			LogEntry();
			try
			{
				LogMessage("Installing loader settings!");
				DeleteLoaderSettings();
			}
			catch(Exception e)
			{
				LogException(e);
			}
			finally
			{
				LogExit();
			}
		}

		protected override void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver)
		{
			LogEntry();
			try
			{
				LogMessage("Uninstall loader settings!");
				DeleteLoaderSettings();
			}
			catch(Exception e)
			{
				LogException(e);
			}
			finally
			{
				LogExit();
			}
		}

		protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver)
		{
			LogEntry();
			LogMessage("Rollback loader settings!");
			LogExit();
		}
	}
	
	/// <summary>
	/// Supplies "RefactorAsp" as ProductName to the inherited profile installer; unlike the class
	/// above, RunInstaller(true) lets installer tooling run it.
	/// </summary>
	[RunInstaller(true)]
	public class RefactorAspLoaderProfileInstaller : BaseLoaderProfileInstaller
	{
		protected override string ProductName { get { return "RefactorAsp"; } }
	}
}
