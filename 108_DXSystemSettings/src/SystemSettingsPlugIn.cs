using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace DX_SystemSettings
{
	/// <summary>
	/// SolriNex Settings plugin.
	/// </summary>
	public class SystemSettingsPlugIn : DevExpress.SolriNex.PlugInCore.StandardPlugIn
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		private bool _ShouldResetCommands;
		private bool _ShouldAlwaysResetCommands;

		public SystemSettingsPlugIn()
		{
			InitializeComponent();
		}

		#region InitializePlugIn
		private void InitializeComponent()
		{
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		public override void InitializePlugIn()
		{
			// LoadSettings fills the flags ActOnSettings reads, so it must run first.
			LoadSettings();			
			ActOnSettings();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) 
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		public void ActOnSettings() 
		{
			if (_ShouldResetCommands)
			{
				DevExpress.SolriNex.Core.SolriNex.Command.DeleteAllStartingWith("", new string[] {"SolriNex.Load"});
				// Cleared so a later call in the same session does not delete the commands again.
				_ShouldResetCommands = false;
			}
		}

		public void LoadSettings()
		{
			using (DevExpress.SolriNex.Core.DecoupledStorage storage = OptStartup.Storage)
			{
				//Read values into private variables:

				// Startup settings
				_ShouldResetCommands = storage.ReadBoolean("Settings", "ResetCommands", false);
				// Used only to keep the stored ResetCommands flag set. Whether commands are
				// re-registered depends on ResetCommands alone.
				_ShouldAlwaysResetCommands = storage.ReadBoolean("Settings", "AlwaysResetCommands", false);
				
				// Startup settings
				if ((_ShouldResetCommands) && ! _ShouldAlwaysResetCommands) 
				{
					// Reset the flag IF it is set and the AlwaysReset flag is NOT set.
					storage.WriteBoolean("Settings", "ResetCommands", false);
				}

				// Clipboard monitoring settings
				bool disableClipboardMonitoring = storage.ReadBoolean("Settings", "DisableClipboardMonitoring", false);
				// The stored value means disabled and the monitor takes enabled, hence the
				// negation.
				OptStartup.ToggleClipboardMonitoring(!disableClipboardMonitoring);
			}
		}
	}
}
