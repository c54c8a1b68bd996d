/*
 * Keeps the introduce local settings. Unlike the static loaders elsewhere, LoadFrom fills this
 * very instance. Each read uses the property's current value as its fallback, so a key absent from
 * storage keeps whatever the object held before the call, not necessarily the initializer. SaveTo
 * writes the same five keys under the General section. Default gives a new instance holding the
 * initializer values.
 */
using DevExpress.SolriNex.Core;

namespace Refactor_Extractions
{
	/// <summary>
	/// The introduce local settings that the options page shows and the plug-in reads. The
	/// defaults are the page's designer values, with name suggestion and smart paste on.
	/// </summary>
	public class IntroduceLocalOptions
	{
		const string STR_Section = "General";
		const string STR_DefaultName = "DefaultName";
		const string STR_TryToSuggestName = "TryToSuggestName";
		const string STR_EmbedInParens = "EmbedInParens";
		const string STR_SmartPasteIsEnabled = "SmartPasteIsEnabled";
		const string STR_VariablePosition = "VariablePosition";

		/// <summary>
		/// Name used when no name is suggested or suggestion is off. The stored string is taken as
		/// is.
		/// </summary>
		string _DefaultName = "NewVariable";
		bool _TryToSuggestName = true;
		bool _EmbedInParens;
		bool _SmartPasteIsEnabled = true;
		VariablePosition _VariablePosition = VariablePosition.NearFirstUse;

		/// <summary>
		/// A null storage leaves the current values.
		/// </summary>
		public void LoadFrom(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			// Callers wanting pure defaults for missing keys should call this on a fresh Default
			// instance. Otherwise earlier changes survive for those keys.
			DefaultName = storage.ReadString(STR_Section, STR_DefaultName, DefaultName);
			TryToSuggestName = storage.ReadBoolean(STR_Section, STR_TryToSuggestName, TryToSuggestName);
			EmbedInParens = storage.ReadBoolean(STR_Section, STR_EmbedInParens, EmbedInParens);
			SmartPasteIsEnabled = storage.ReadBoolean(STR_Section, STR_SmartPasteIsEnabled, SmartPasteIsEnabled);
			VariablePosition = storage.ReadEnum<VariablePosition>(STR_Section, STR_VariablePosition, VariablePosition);
		}

		/// <summary>
		/// Writes exactly the keys LoadFrom reads, so the two stay in step. A null storage writes
		/// nothing.
		/// </summary>
		public void SaveTo(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteString(STR_Section, STR_DefaultName, DefaultName);
			storage.WriteBoolean(STR_Section, STR_TryToSuggestName, TryToSuggestName);
			storage.WriteBoolean(STR_Section, STR_EmbedInParens, EmbedInParens);
			storage.WriteBoolean(STR_Section, STR_SmartPasteIsEnabled, SmartPasteIsEnabled);
			storage.WriteEnum(STR_Section, STR_VariablePosition, VariablePosition);
		}

		/// <summary>
		/// A new instance per access, never shared between callers.
		/// </summary>
		public static IntroduceLocalOptions Default
		{
			get { return new IntroduceLocalOptions(); }
		}

		public string DefaultName
		{
			get { return _DefaultName; }
			set { _DefaultName = value; }
		}
		public bool TryToSuggestName
		{
			get { return _TryToSuggestName; }
			set { _TryToSuggestName = value; }
		}
		public bool EmbedInParens
		{
			get { return _EmbedInParens; }
			set { _EmbedInParens = value; }
		}
		public bool SmartPasteIsEnabled
		{
			get { return _SmartPasteIsEnabled; }
			set { _SmartPasteIsEnabled = value; }
		}
		public VariablePosition VariablePosition
		{
			get { return _VariablePosition; }
			set { _VariablePosition = value; }
		}
	}
}
