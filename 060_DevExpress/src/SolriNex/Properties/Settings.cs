using System.Diagnostics;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace DevExpress.SolriNex.Properties
{
	// This class allows you to handle specific events on the settings class:
	//  The SettingChanging event is raised before a setting's value is changed.
	//  The PropertyChanged event is raised after a setting's value is changed.
	//  The SettingsLoaded event is raised after the setting values are loaded.
	//  The SettingsSaving event is raised before the setting values are saved.
	[CompilerGenerated()]
	internal sealed partial class Settings : ApplicationSettingsBase
	{
		private static object m_SyncObject = new object();
		private static Settings m_Value;

		[DebuggerNonUserCode()]
		public static Settings Value
		{
			get
			{
				// The first check skips the lock once the instance exists, and the second check
				// under the lock stops two threads that both saw null from creating two instances.
				if ((m_Value == null))
				{
					System.Threading.Monitor.Enter(m_SyncObject);
					try
					{
						if ((m_Value == null))
						{
							m_Value = new Settings();
						}
					}
					finally
					{
						System.Threading.Monitor.Exit(m_SyncObject);
					}
				}
				return m_Value;
			}
		}
	}
}
