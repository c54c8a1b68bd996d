/*
 * Holds the on/off options for two editor helpers, one kept under the "SmartParens" section and
 * one under "SmartBrackets", and moves them between private fields and a DecoupledStorage. Load
 * fills the fields from storage, ResetToDefaults copies the DEFAULT_ constants into them, and
 * Store clears the storage and writes every field back. The public properties read and write the
 * same fields, so a change made through them, or by ResetToDefaults, reaches storage only once
 * Store is called.
 */
using DevExpress.SolriNex.Core;
namespace CR_SmartExpressions {
	/// <summary>
	/// A new instance starts with every field false, as C# initializes bool fields, whereas most
	/// defaults are true. Call Load or ResetToDefaults before reading the properties.
	/// </summary>
	public class SmartExpressionsSettings {
		/// <summary>
		/// Each option is addressed as a (section, name) pair, and the value names below are reused
		/// in both sections.
		/// </summary>
		const string STR_SmartParens = "SmartParens";
		const string STR_SmartBrackets = "SmartBrackets";
		const string STR_Enabled = "Enabled";
		const string STR_AutoComplete = "AutoComplete";
		const string STR_AllowTypecastParens = "AllowTypecastParens";
		const string STR_EasyDelete = "EasyDelete";
		const string STR_IgnoreClosing = "IgnoreClosing";
		const string STR_SmartSemiColon = "SmartSemiColon";
		/// <summary>
		/// Shared padding name. Store writes padding under this name in both sections, and Load
		/// falls back to it when the section-specific name is absent.
		/// </summary>
		const string STR_InsertExtraPadding = "InsertExtraPadding";
		const string STR_UseTextFields = "UseTextFields";
		const string STR_ParensInsertExtraPadding = "ParensInsertExtraPadding";
		const string STR_BracketsInsertExtraPadding = "BracketsInsertExtraPadding";
		/// <summary>
		/// Used as the fallback values in Load and as the values set by ResetToDefaults. Every
		/// option defaults to true except typecast parens and the two padding options.
		/// </summary>
		private const bool DEFAULT_ParensEnabled = true;
		private const bool DEFAULT_AutoParens = true;
		private const bool DEFAULT_AllowTypecaseParens = false;
		private const bool DEFAULT_EasyDeleteParens = true;
		private const bool DEFAULT_IgnoreClosingParen = true;
		private const bool DEFAULT_SmartSemiColonParen = true;
		private const bool DEFAULT_ParensUseTextFields = true;
		private const bool DEFAULT_ParensInsertExtraPadding = false;
		/// <summary>
		/// Bracket defaults mirror the paren ones, but brackets have no typecast option.
		/// </summary>
		private const bool DEFAULT_BracketsEnabled = true;
		private const bool DEFAULT_AutoBrackets = true;
		private const bool DEFAULT_EasyDeleteBrackets = true;
		private const bool DEFAULT_IgnoreClosingBracket = true;
		private const bool DEFAULT_SmartSemiColonBracket = true;
		private const bool DEFAULT_BracketsUseTextFields = true;
		private const bool DEFAULT_BracketsInsertExtraPadding = false;
		#region variables
		/// <summary>
		/// One backing field per stored option, giving 8 for parens and 7 for brackets.
		/// </summary>
		bool _ParensEnabled;
		bool _AutoParens;
		bool _AllowTypecastParens;
		bool _EasyDeleteParens;
		bool _IgnoreClosingParen;
		bool _SmartParensSemiColon;
		bool _ParensUseTextFields;
		bool _ParensInsertExtraPadding;
		bool _BracketsEnabled;
		bool _AutoBrackets;
		bool _EasyDeleteBrackets;
		bool _IgnoreClosingBracket;
		bool _SmartBracketsSemiColon;
		bool _BracketsUseTextFields;
		bool _BracketsInsertExtraPadding;
		#endregion
		/// <summary>
		/// ReadBoolean's third argument is the value returned when the pair is not stored, so an
		/// empty storage loads exactly the DEFAULT_ values.
		/// </summary>
		public void Load(DecoupledStorage storage) {
			_ParensEnabled = storage.ReadBoolean(STR_SmartParens, STR_Enabled, DEFAULT_ParensEnabled);
			_AutoParens = storage.ReadBoolean(STR_SmartParens, STR_AutoComplete, DEFAULT_AutoParens);
			_AllowTypecastParens = storage.ReadBoolean(STR_SmartParens, STR_AllowTypecastParens, DEFAULT_AllowTypecaseParens);
			_EasyDeleteParens = storage.ReadBoolean(STR_SmartParens, STR_EasyDelete, DEFAULT_EasyDeleteParens);
			_IgnoreClosingParen = storage.ReadBoolean(STR_SmartParens, STR_IgnoreClosing, DEFAULT_IgnoreClosingParen);
			_SmartParensSemiColon = storage.ReadBoolean(STR_SmartParens, STR_SmartSemiColon, DEFAULT_SmartSemiColonParen);
			_ParensUseTextFields = storage.ReadBoolean(STR_SmartParens, STR_UseTextFields, DEFAULT_ParensUseTextFields);
			// The section-specific name takes precedence when ValueExists reports it; otherwise
			// the shared name is read, and with neither present the result is false. Example:
			// storage holding only SmartParens/InsertExtraPadding = true yields true here.
			if (storage.ValueExists(STR_SmartParens, STR_ParensInsertExtraPadding))
				_ParensInsertExtraPadding = storage.ReadBoolean(STR_SmartParens, STR_ParensInsertExtraPadding, DEFAULT_ParensInsertExtraPadding);
			else
				_ParensInsertExtraPadding = storage.ReadBoolean(STR_SmartParens, STR_InsertExtraPadding, DEFAULT_ParensInsertExtraPadding);

			// Brackets are read in the same order as parens, minus the typecast option.
			_BracketsEnabled = storage.ReadBoolean(STR_SmartBrackets, STR_Enabled, DEFAULT_BracketsEnabled);
			_AutoBrackets = storage.ReadBoolean(STR_SmartBrackets, STR_AutoComplete, DEFAULT_AutoBrackets);
			_EasyDeleteBrackets = storage.ReadBoolean(STR_SmartBrackets, STR_EasyDelete, DEFAULT_EasyDeleteBrackets);
			_IgnoreClosingBracket = storage.ReadBoolean(STR_SmartBrackets, STR_IgnoreClosing, DEFAULT_IgnoreClosingBracket);
			_SmartBracketsSemiColon = storage.ReadBoolean(STR_SmartBrackets, STR_SmartSemiColon, DEFAULT_SmartSemiColonBracket);
			_BracketsUseTextFields = storage.ReadBoolean(STR_SmartBrackets, STR_UseTextFields, DEFAULT_BracketsUseTextFields);
			// The same precedence applies, so a SmartBrackets/BracketsInsertExtraPadding value
			// wins over SmartBrackets/InsertExtraPadding.
			if (storage.ValueExists(STR_SmartBrackets, STR_BracketsInsertExtraPadding))
				_BracketsInsertExtraPadding = storage.ReadBoolean(STR_SmartBrackets, STR_BracketsInsertExtraPadding, DEFAULT_BracketsInsertExtraPadding);
			else
				_BracketsInsertExtraPadding = storage.ReadBoolean(STR_SmartBrackets, STR_InsertExtraPadding, DEFAULT_BracketsInsertExtraPadding);
		}
		/// <summary>
		/// Only the fields change; storage keeps its old values until Store runs.
		/// </summary>
		public void ResetToDefaults() {
			_ParensEnabled = DEFAULT_ParensEnabled;
			_AutoParens = DEFAULT_AutoParens;
			_AllowTypecastParens = DEFAULT_AllowTypecaseParens;
			_EasyDeleteParens = DEFAULT_EasyDeleteParens;
			_IgnoreClosingParen = DEFAULT_IgnoreClosingParen;
			_SmartParensSemiColon = DEFAULT_SmartSemiColonParen;
			_ParensUseTextFields = DEFAULT_ParensUseTextFields;
			_ParensInsertExtraPadding = DEFAULT_ParensInsertExtraPadding;

			_BracketsEnabled = DEFAULT_BracketsEnabled;
			_AutoBrackets = DEFAULT_AutoBrackets;
			_EasyDeleteBrackets = DEFAULT_EasyDeleteBrackets;
			_IgnoreClosingBracket = DEFAULT_IgnoreClosingBracket;
			_SmartBracketsSemiColon = DEFAULT_SmartSemiColonBracket;
			_BracketsUseTextFields = DEFAULT_BracketsUseTextFields;
			_BracketsInsertExtraPadding = DEFAULT_BracketsInsertExtraPadding;
		}
		/// <summary>
		/// Clears the storage first and then writes all fifteen options.
		/// </summary>
		public void Store(DecoupledStorage storage) {
			storage.Clear();
			storage.WriteBoolean(STR_SmartParens, STR_Enabled, _ParensEnabled);
			storage.WriteBoolean(STR_SmartParens, STR_AutoComplete, _AutoParens);
			storage.WriteBoolean(STR_SmartParens, STR_AllowTypecastParens, _AllowTypecastParens);
			storage.WriteBoolean(STR_SmartParens, STR_EasyDelete, _EasyDeleteParens);
			storage.WriteBoolean(STR_SmartParens, STR_IgnoreClosing, _IgnoreClosingParen);
			storage.WriteBoolean(STR_SmartParens, STR_SmartSemiColon, _SmartParensSemiColon);
			storage.WriteBoolean(STR_SmartParens, STR_UseTextFields, _ParensUseTextFields);
			// Padding is written under the shared InsertExtraPadding name, never
			// ParensInsertExtraPadding, so Load reads it back through its fallback branch.
			storage.WriteBoolean(STR_SmartParens, STR_InsertExtraPadding, _ParensInsertExtraPadding);

			// The bracket section gets six options plus padding, with no typecast entry.
			storage.WriteBoolean(STR_SmartBrackets, STR_Enabled, _BracketsEnabled);
			storage.WriteBoolean(STR_SmartBrackets, STR_AutoComplete, _AutoBrackets);
			storage.WriteBoolean(STR_SmartBrackets, STR_EasyDelete, _EasyDeleteBrackets);
			storage.WriteBoolean(STR_SmartBrackets, STR_IgnoreClosing, _IgnoreClosingBracket);
			storage.WriteBoolean(STR_SmartBrackets, STR_SmartSemiColon, _SmartBracketsSemiColon);
			storage.WriteBoolean(STR_SmartBrackets, STR_UseTextFields, _BracketsUseTextFields);
			// As with parens, padding goes under the shared name rather than
			// BracketsInsertExtraPadding.
			storage.WriteBoolean(STR_SmartBrackets, STR_InsertExtraPadding, _BracketsInsertExtraPadding);
		}
		#region properties
		/// <summary>
		/// Every setter returns early when the value is unchanged and otherwise assigns the field.
		/// No event is raised and nothing is written to storage.
		/// </summary>
		public bool ParensEnabled {
			get {return _ParensEnabled;}
			set {
				if(_ParensEnabled == value)
					return;
				_ParensEnabled = value;
			}
		}
		public bool AutoParens {
			get { return _AutoParens; }
			set {
				if(_AutoParens == value)
					return;
				_AutoParens = value;
			}
		}
		/// <summary>
		/// Only stored under SmartParens; there is no bracket counterpart.
		/// </summary>
		public bool AllowTypecastParens {
			get { return _AllowTypecastParens; }
			set {
				if(_AllowTypecastParens == value)
					return;
				_AllowTypecastParens = value;
			}
		}
		public bool EasyDeleteParens {
			get { return _EasyDeleteParens; }
			set {
				if(_EasyDeleteParens == value)
					return;
				_EasyDeleteParens = value;
			}
		}
		public bool IgnoreClosingParen {
			get { return _IgnoreClosingParen; }
			set {
				if(_IgnoreClosingParen == value)
					return;
				_IgnoreClosingParen = value;
			}
		}
		public bool SmartParensSemiColon {
			get { return _SmartParensSemiColon; }
			set {
				if(_SmartParensSemiColon == value)
					return;
				_SmartParensSemiColon = value;
			}
		}
		public bool ParensUseTextFields {
			get { return _ParensUseTextFields; }
			set {
				if(_ParensUseTextFields == value)
					return;
				_ParensUseTextFields = value;
			}
		}
		/// <summary>
		/// Saved by Store under SmartParens/InsertExtraPadding.
		/// </summary>
		public bool ParensInsertExtraPadding {
			get { return _ParensInsertExtraPadding; }
			set {
				if(_ParensInsertExtraPadding == value)
					return;
				_ParensInsertExtraPadding = value;
			}
		}
		/// <summary>
		/// The bracket properties follow the same pattern and are persisted under the SmartBrackets
		/// section.
		/// </summary>
		public bool BracketsEnabled {
			get { return _BracketsEnabled; }
			set {
				if(_BracketsEnabled == value)
					return;
				_BracketsEnabled = value;
			}
		}
		public bool AutoBrackets {
			get { return _AutoBrackets; }
			set {
				if(_AutoBrackets == value)
					return;
				_AutoBrackets = value;
			}
		}
		public bool EasyDeleteBrackets {
			get { return _EasyDeleteBrackets; }
			set {
				if(_EasyDeleteBrackets == value)
					return;
				_EasyDeleteBrackets = value;
			}
		}
		public bool IgnoreClosingBracket {
			get { return _IgnoreClosingBracket; }
			set {
				if(_IgnoreClosingBracket == value)
					return;
				_IgnoreClosingBracket = value;
			}
		}
		public bool SmartBracketsSemiColon {
			get { return _SmartBracketsSemiColon; }
			set {
				if(_SmartBracketsSemiColon == value)
					return;
				_SmartBracketsSemiColon = value;
			}
		}
		public bool BracketsUseTextFields {
			get { return _BracketsUseTextFields; }
			set {
				if(_BracketsUseTextFields == value)
					return;
				_BracketsUseTextFields = value;
			}
		}
		/// <summary>
		/// Saved by Store under SmartBrackets/InsertExtraPadding.
		/// </summary>
		public bool BracketsInsertExtraPadding {
			get { return _BracketsInsertExtraPadding; }
			set {
				if(_BracketsInsertExtraPadding == value)
					return;
				_BracketsInsertExtraPadding = value;
			}
		}
		#endregion
	}
}
