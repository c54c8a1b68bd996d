/*
 * Saves and restores one line threshold per smart paste extension, plus the setup page's selected
 * index. Load rebuilds the extension list from the extensions registered under "SmartPaste" at
 * that moment, reading each threshold from the section named after the extension. Store writes the
 * same keys back for exactly that list. Load must therefore run first, or Store writes nothing but
 * the selected index.
 */
namespace DX_SmartPasteEngine
{
	using System.Collections.Generic;
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.Extensions;

	/// <summary>
	/// The smart paste setup page's settings: one ExtensionSettings for each registered smart paste
	/// extension (each stored in a section named after the extension) and the page's selected
	/// extension.
	/// </summary>
	public class SmartPasteSetupSettings
	{
		const string STR_MaxLineThreshold = "MaxLineThreshold";
		const string STR_Setup = "Setup";
		const string STR_SelectedIndex = "SelectedIndex";

		ExtensionSettings[] _Extensions = new ExtensionSettings[0];
		int _SelectedIndex;

		public void Load(DecoupledStorage storage)
		{
			List<ExtensionSettings> extensions = new List<ExtensionSettings>();
			// A null lookup leaves the list empty. Registered entries that are not
			// SmartPasteExtension get no settings.
			PlugInExtension[] registered = SolriNex.PlugInExtensions["SmartPaste"];
			if (registered != null)
				foreach (PlugInExtension extension in registered)
				{
					SmartPasteExtension smartPasteExtension = extension as SmartPasteExtension;
					if (smartPasteExtension == null)
						continue;
					ExtensionSettings settings = new ExtensionSettings(smartPasteExtension);
					settings.MaxLineThreshold = storage.ReadInt32(smartPasteExtension.ExtensionName, STR_MaxLineThreshold, ExtensionSettings.DefaultMaxLineThreshold);
					extensions.Add(settings);
				}
			_Extensions = extensions.ToArray();
			// The index is read as stored and is not checked against the number of extensions
			// loaded.
			_SelectedIndex = storage.ReadInt32(STR_Setup, STR_SelectedIndex, 0);
		}

		public void Store(DecoupledStorage storage)
		{
			// Only extensions present at the last Load are written. Store writes nothing for any
			// other section.
			foreach (ExtensionSettings settings in _Extensions)
				storage.WriteInt32(settings.Extension.ExtensionName, STR_MaxLineThreshold, settings.MaxLineThreshold);
			storage.WriteInt32(STR_Setup, STR_SelectedIndex, _SelectedIndex);
		}

		public ExtensionSettings[] Extensions
		{
			get { return _Extensions; }
		}

		public int SelectedIndex
		{
			get { return _SelectedIndex; }
		}
	}
}
