/*
 * Keeps the engine's options in memory, starting from the values SetToDefaults assigns. Load reads
 * each option from the Setup page's storage under one section and uses the current value as the
 * fallback, so the defaults the constructor sets survive wherever a key is missing. Store writes
 * the options back under the same key names. The three activation lengths start from their DEFAULT
 * constants and lie outside both Load and Store, as does the static lookup of an extension's own
 * per-place overrides.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;

namespace DX_IntellassistEngine
{
	/// <summary>
	/// The engine's settings: those of the Setup page (stored in its "Settings" section) and the
	/// activation lengths that the Activation page sets.
	/// </summary>
	public class IntellassistSettings
	{
		/// <summary>
		/// Section name shared by Load and Store; the keys must match between them for a stored
		/// value to be read back.
		/// </summary>
		const string STR_Section = "Settings";
		/// <summary>
		/// Starting minimum lengths for the three kinds of place, used by the field initializers
		/// below.
		/// </summary>
		public const int DEFAULT_ActivateLengthInCode = 1;
		public const int DEFAULT_ActivateLengthInStrings = 1;
		public const int DEFAULT_ActivateLengthInComments = 1;

		private bool _Enabled;
		private int _ActivateInterval;
		private bool _DeactivateByTime;
		private int _DeactivateInterval;
		private bool _DeactivateOnIgnore;
		private int _DeactivateIgnoreCount;
		private int _IgnoreCountToShowPicker;
		private bool _ExactMatchesOnly;
		private bool _ExactMatchesOnlyWhenUppercaseCharsExist;
		private Color _InexactMatchHighlightColor;
		private IntellassistOrder _SortOrder;
		private bool _SortRecentFirst;
		private int _ActivateLengthInCode = DEFAULT_ActivateLengthInCode;
		private int _ActivateLengthInStrings = DEFAULT_ActivateLengthInStrings;
		private int _ActivateLengthInComments = DEFAULT_ActivateLengthInComments;

		public IntellassistSettings()
		{
			SetToDefaults();
		}

		/// <summary>
		/// The extension's own minimum length for the kind of place; 0 where it sets none.
		/// </summary>
		public static int GetActivationCharCount(ActivationType activationType, IntellassistExtension extension)
		{
			switch (activationType)
			{
				case ActivationType.InCode:
					return extension.ActivationOverrides.InCode;
				case ActivationType.InString:
					return extension.ActivationOverrides.InStrings;
				case ActivationType.InComment:
					return extension.ActivationOverrides.InComments;
				// Kinds other than the three listed also yield 0, so a caller cannot tell them
				// apart from an extension with no override.
				default:
					return 0;
			}
		}

		/// <summary>
		/// Resets only the Setup page's options; the activation lengths keep whatever values they
		/// hold.
		/// </summary>
		public void SetToDefaults()
		{
			_Enabled = true;
			_ActivateInterval = 200;
			_DeactivateByTime = true;
			_DeactivateInterval = 5000;
			_DeactivateOnIgnore = true;
			_DeactivateIgnoreCount = 3;
			_IgnoreCountToShowPicker = 0;
			_ExactMatchesOnly = false;
			_ExactMatchesOnlyWhenUppercaseCharsExist = true;
			_InexactMatchHighlightColor = Color.Red;
			_SortOrder = IntellassistOrder.Alpha;
			_SortRecentFirst = true;
		}

		public void Load()
		{
			// The storage got from OptIntellassistSetup is disposed when the block ends.
			using (DecoupledStorage storage = OptIntellassistSetup.Storage)
			{
				// Each read passes the field's present value as its default, so a key absent from
				// storage leaves that value as it was.
				_Enabled = storage.ReadBoolean(STR_Section, "Enabled", _Enabled);
				_ActivateInterval = storage.ReadInt32(STR_Section, "ActivateInterval", _ActivateInterval);
				_DeactivateByTime = storage.ReadBoolean(STR_Section, "DeactivateByTime", _DeactivateByTime);
				_DeactivateInterval = storage.ReadInt32(STR_Section, "DeactivateInterval", _DeactivateInterval);
				_DeactivateOnIgnore = storage.ReadBoolean(STR_Section, "DeactivateOnIgnore", _DeactivateOnIgnore);
				_DeactivateIgnoreCount = storage.ReadInt32(STR_Section, "DeactivateIgnoreCount", _DeactivateIgnoreCount);
				_IgnoreCountToShowPicker = storage.ReadInt32(STR_Section, "IgnoreCountToShowPicker", _IgnoreCountToShowPicker);
				_ExactMatchesOnly = storage.ReadBoolean(STR_Section, "ExactMatchesOnly", _ExactMatchesOnly);
				_ExactMatchesOnlyWhenUppercaseCharsExist = storage.ReadBoolean(STR_Section, "ExactMatchesOnlyWhenUppercaseCharsExist", _ExactMatchesOnlyWhenUppercaseCharsExist);
				_InexactMatchHighlightColor = storage.ReadColor(STR_Section, "InexactMatchHighlightColor", _InexactMatchHighlightColor);
				_SortOrder = storage.ReadEnum<IntellassistOrder>(STR_Section, "SortOrder", _SortOrder);
				_SortRecentFirst = storage.ReadBoolean(STR_Section, "SortRecentFirst", _SortRecentFirst);
			}
		}

		public void Store()
		{
			// Uses the section and key names that Load reads, so a Store followed by a Load gives
			// back the written values.
			using (DecoupledStorage storage = OptIntellassistSetup.Storage)
			{
				storage.WriteBoolean(STR_Section, "Enabled", _Enabled);
				storage.WriteInt32(STR_Section, "ActivateInterval", _ActivateInterval);
				storage.WriteBoolean(STR_Section, "DeactivateByTime", _DeactivateByTime);
				storage.WriteInt32(STR_Section, "DeactivateInterval", _DeactivateInterval);
				storage.WriteBoolean(STR_Section, "DeactivateOnIgnore", _DeactivateOnIgnore);
				storage.WriteInt32(STR_Section, "DeactivateIgnoreCount", _DeactivateIgnoreCount);
				storage.WriteBoolean(STR_Section, "ExactMatchesOnly", _ExactMatchesOnly);
				storage.WriteBoolean(STR_Section, "ExactMatchesOnlyWhenUppercaseCharsExist", _ExactMatchesOnlyWhenUppercaseCharsExist);
				// Color and enum values go through the storage's typed writers, matching ReadColor
				// and ReadEnum in Load.
				storage.WriteColor(STR_Section, "InexactMatchHighlightColor", _InexactMatchHighlightColor);
				storage.WriteEnum(STR_Section, "SortOrder", _SortOrder);
				storage.WriteBoolean(STR_Section, "SortRecentFirst", _SortRecentFirst);
			}
		}

		/// <summary>
		/// Plain fields sit behind these properties: the setters neither validate nor save, so a
		/// change lasts in storage only after Store is called.
		/// </summary>
		public bool Enabled { get { return _Enabled; } set { _Enabled = value; } }
		public int ActivateInterval { get { return _ActivateInterval; } set { _ActivateInterval = value; } }
		public bool DeactivateByTime { get { return _DeactivateByTime; } set { _DeactivateByTime = value; } }
		public int DeactivateInterval { get { return _DeactivateInterval; } set { _DeactivateInterval = value; } }
		public bool DeactivateOnIgnore { get { return _DeactivateOnIgnore; } set { _DeactivateOnIgnore = value; } }
		public int DeactivateIgnoreCount { get { return _DeactivateIgnoreCount; } set { _DeactivateIgnoreCount = value; } }
		/// <summary>
		/// Read-only from outside; only SetToDefaults and Load change it.
		/// </summary>
		public int IgnoreCountToShowPicker { get { return _IgnoreCountToShowPicker; } }
		public bool ExactMatchesOnly { get { return _ExactMatchesOnly; } set { _ExactMatchesOnly = value; } }
		public bool ExactMatchesOnlyWhenUppercaseCharsExist { get { return _ExactMatchesOnlyWhenUppercaseCharsExist; } set { _ExactMatchesOnlyWhenUppercaseCharsExist = value; } }
		public Color InexactMatchHighlightColor { get { return _InexactMatchHighlightColor; } set { _InexactMatchHighlightColor = value; } }
		public IntellassistOrder SortOrder { get { return _SortOrder; } set { _SortOrder = value; } }
		public bool SortRecentFirst { get { return _SortRecentFirst; } set { _SortRecentFirst = value; } }
		/// <summary>
		/// Set by callers and not persisted by this class; a new instance starts each at 1.
		/// </summary>
		public int ActivateLengthInCode { get { return _ActivateLengthInCode; } set { _ActivateLengthInCode = value; } }
		public int ActivateLengthInStrings { get { return _ActivateLengthInStrings; } set { _ActivateLengthInStrings = value; } }
		public int ActivateLengthInComments { get { return _ActivateLengthInComments; } set { _ActivateLengthInComments = value; } }
	}
}
