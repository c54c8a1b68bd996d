/*
 * Holds the parser and painting options, reading them from and writing them to a DecoupledStorage
 * under a Parsing and a Painting section. Load and ResetToDefaults assign the backing fields
 * directly, so they never log a parsing-mode change. The public ParsingMode setter and
 * AutoSelectParsingMode do log one. AutoSelectParsingMode picks a mode by comparing a document's
 * line count with ParsingModeThreshold. The disabled-languages list is a single instance for the
 * object's lifetime and is refilled in place on load and on reset.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.Parser;
using System.Collections.Generic;
using System.Drawing;

namespace SolnoLia
{
	public class ParserSettings
	{
		private ParsingMode _ParsingMode;
		private bool _FullParseOnSave;
		private bool _PaintingEnabled;
		/// <summary>
		/// FromArgb(alpha, baseColor) keeps the base color's RGB and replaces only its alpha, so
		/// these defaults are translucent red, blue and green with alpha 25, 30 and 130 out of 255.
		/// </summary>
		private static readonly Color DEFAULT_TEXTINSERTIONSCOLOR = Color.FromArgb(25, Color.Red);
		private static readonly Color DEFAULT_PARSEREGIONSCOLOR = Color.FromArgb(30, Color.Blue);
		private static readonly Color DEFAULT_NODESTOBEREPLACEDCOLOR = Color.FromArgb(130, Color.Green);
		private Color _TextInsertionsColor;
		private Color _ParseRegionsColor;
		private Color _NodesToBeReplacedColor;
		private int _LineChangeCommitIdleTime;
		private int _ChangeIdleTime;
		private bool _AutomaticParsingMode;
		private int _ParsingModeThreshold;
		private bool _LogMessages;
		/// <summary>
		/// Created once and never reassigned; Load and ResetToDefaults empty and refill it, so a
		/// reference obtained from DisabledLanguages stays current.
		/// </summary>
		private List<string> _DisabledLanguages = new List<string>();

		/// <summary>
		/// Writes one message per mode; a value outside the three enum members logs nothing.
		/// </summary>
		private void LogParsingModeChanged(ParsingMode mode)
		{
			switch (mode)
			{
				case ParsingMode.Incremental:
					{
						Log.SendMsg("Incremental parsing turned on");
						break;
					}
				case ParsingMode.Full:
					{
						Log.SendMsg("Full parsing turned on");
						break;
					}
				case ParsingMode.None:
					{
						Log.SendMsg("Parsing turned off");
						break;
					}
			}
		}
		#region Consts
		private const string SECTION_PARSING = "Parsing";
		private const string SECTION_PAINTING = "Painting";

		private const string KEY_PARSINGMODE = "ParsingMode";
		private const string KEY_FULLPARSEONSAVE = "FullParseOnSave";
		private const string KEY_LINE_CHANGE_COMMIT_IDLE_TIME = "LineChangeCommitIdleTime";
		private const string KEY_CHANGE_IDLE_TIME = "ChangeIdleTime";
		private const string KEY_PARSING_MODE_THRESHOLD = "ParsingModeThreshold";
		private const string KEY_AUTO_PARSING_MODE = "AutoParsingMode";
		private const string KEY_PAINTINGENABLED = "Enabled";
		private const string KEY_TEXTINSERTIONSCOLOR = "TextInsertionsColor";
		private const string KEY_PARSEREGIONSCOLOR = "ParseRegionsColor";
		/// <summary>
		/// The stored key name differs from the property name NodesToBeReplacedColor; changing this
		/// string makes Load fall back to the default for colors already saved under the old key.
		/// </summary>
		private const string KEY_NODESTOBEREPLACEDCOLOR = "NodesToReplaceColor";
		private const string KEY_LOGMESSAGES = "LogMessages";
		private const string KEY_DISABLEDLANGUAGES = "DisabledLanguages";

		private const ParsingMode DEFAULT_PARSINGMODE = ParsingMode.Incremental;
		private const bool DEFAULT_FULLPARSEONSAVE = true;
		private const int DEFAULT_LINE_CHANGE_COMMIT_IDLE_TIME = 250;
		private const int DEFAULT_CHANGE_IDLE_TIME = 1000;
		private const int DEFAULT_PARSING_MODE_THRESHOLD = 1000;
		private const bool DEFAULT_AUTO_PARSING_MODE = true;
		private const bool DEFAULT_PAINTINGENABLED = false;
		private const bool DEFAULT_LOGMESSAGES = false;
		#endregion
		#region Methods
		/// <summary>
		/// Each read supplies a default that is used when the key is absent. Fields are assigned
		/// directly, so loading a mode does not log a change.
		/// </summary>
		public void Load(DecoupledStorage storage)
		{

			_ParsingMode = (ParsingMode)storage.ReadEnum(SECTION_PARSING, KEY_PARSINGMODE, typeof(ParsingMode), ParsingMode.Incremental);
			_FullParseOnSave = storage.ReadBoolean(SECTION_PARSING, KEY_FULLPARSEONSAVE, DEFAULT_FULLPARSEONSAVE);
			_LineChangeCommitIdleTime = storage.ReadInt32(SECTION_PARSING, KEY_LINE_CHANGE_COMMIT_IDLE_TIME, DEFAULT_LINE_CHANGE_COMMIT_IDLE_TIME);
			_ChangeIdleTime = storage.ReadInt32(SECTION_PARSING, KEY_CHANGE_IDLE_TIME, DEFAULT_CHANGE_IDLE_TIME);
			_AutomaticParsingMode = storage.ReadBoolean(SECTION_PARSING, KEY_AUTO_PARSING_MODE, DEFAULT_AUTO_PARSING_MODE);
			_ParsingModeThreshold = storage.ReadInt32(SECTION_PARSING, KEY_PARSING_MODE_THRESHOLD, DEFAULT_PARSING_MODE_THRESHOLD);

			_PaintingEnabled = storage.ReadBoolean(SECTION_PAINTING, KEY_PAINTINGENABLED, DEFAULT_PAINTINGENABLED);
			_TextInsertionsColor = storage.ReadColor(SECTION_PAINTING, KEY_TEXTINSERTIONSCOLOR, DEFAULT_TEXTINSERTIONSCOLOR);
			_ParseRegionsColor = storage.ReadColor(SECTION_PAINTING, KEY_PARSEREGIONSCOLOR, DEFAULT_PARSEREGIONSCOLOR);
			_NodesToBeReplacedColor = storage.ReadColor(SECTION_PAINTING, KEY_NODESTOBEREPLACEDCOLOR, DEFAULT_NODESTOBEREPLACEDCOLOR);

			// LogMessages is kept in the Parsing section, not Painting, and Store writes it to the
			// same place.
			_LogMessages = storage.ReadBoolean(SECTION_PARSING, KEY_LOGMESSAGES, DEFAULT_LOGMESSAGES);
			// A missing key yields an empty array, so the list ends up empty rather than keeping
			// earlier entries.
			string[] disabledLanguages = storage.ReadStrings(SECTION_PARSING, KEY_DISABLEDLANGUAGES, new string[0]);
			_DisabledLanguages.Clear();
			_DisabledLanguages.AddRange(disabledLanguages);

		}
		public void Store(DecoupledStorage storage)
		{
			// Clearing first removes whatever the storage held before, so keys this method no
			// longer writes do not linger.
			storage.Clear();
			storage.WriteEnum(SECTION_PARSING, KEY_PARSINGMODE, _ParsingMode);
			storage.WriteBoolean(SECTION_PARSING, KEY_FULLPARSEONSAVE, _FullParseOnSave);
			storage.WriteInt32(SECTION_PARSING, KEY_LINE_CHANGE_COMMIT_IDLE_TIME, _LineChangeCommitIdleTime);
			storage.WriteInt32(SECTION_PARSING, KEY_CHANGE_IDLE_TIME, _ChangeIdleTime);
			storage.WriteBoolean(SECTION_PARSING, KEY_AUTO_PARSING_MODE, _AutomaticParsingMode);
			storage.WriteInt32(SECTION_PARSING, KEY_PARSING_MODE_THRESHOLD, _ParsingModeThreshold);

			storage.WriteBoolean(SECTION_PAINTING, KEY_PAINTINGENABLED, _PaintingEnabled);
			storage.WriteColor(SECTION_PAINTING, KEY_TEXTINSERTIONSCOLOR, _TextInsertionsColor);
			storage.WriteColor(SECTION_PAINTING, KEY_PARSEREGIONSCOLOR, _ParseRegionsColor);
			storage.WriteColor(SECTION_PAINTING, KEY_NODESTOBEREPLACEDCOLOR, _NodesToBeReplacedColor);

			storage.WriteBoolean(SECTION_PARSING, KEY_LOGMESSAGES, _LogMessages);
			// ToArray copies the list, so later edits to DisabledLanguages do not change what was
			// handed to storage.
			storage.WriteStrings(SECTION_PARSING, KEY_DISABLEDLANGUAGES, _DisabledLanguages.ToArray());
		}
		/// <summary>
		/// Like Load, this assigns fields directly, so resetting the mode logs nothing; the
		/// language list is emptied in place.
		/// </summary>
		public void ResetToDefaults()
		{
			_ParsingMode = DEFAULT_PARSINGMODE;
			_FullParseOnSave = DEFAULT_FULLPARSEONSAVE;
			_LineChangeCommitIdleTime = DEFAULT_LINE_CHANGE_COMMIT_IDLE_TIME;
			_ChangeIdleTime = DEFAULT_CHANGE_IDLE_TIME;
			_AutomaticParsingMode = DEFAULT_AUTO_PARSING_MODE;
			_ParsingModeThreshold = DEFAULT_PARSING_MODE_THRESHOLD;

			_PaintingEnabled = DEFAULT_PAINTINGENABLED;
			_TextInsertionsColor = DEFAULT_TEXTINSERTIONSCOLOR;
			_ParseRegionsColor = DEFAULT_PARSEREGIONSCOLOR;
			_NodesToBeReplacedColor = DEFAULT_NODESTOBEREPLACEDCOLOR;
			_LogMessages = DEFAULT_LOGMESSAGES;
			_DisabledLanguages.Clear();
		}
		/// <summary>
		/// Uses the active document; with none open, the overload below turns parsing off.
		/// </summary>
		public void AutoSelectParsingMode()
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			AutoSelectParsingMode(document);
		}
		public void AutoSelectParsingMode(TextDocument document)
		{
			// No document means there is nothing to parse, so the mode becomes None.
			if (document == null)
			{
				ParsingMode = ParsingMode.None;
				return;
			}
			int documentLineCount = document.LineCount;
			// The threshold is inclusive: with the default of 1000, a 1000-line document gets Full
			// and a 1001-line document gets Incremental. Assigning through the property logs only
			// when the mode actually changes.
			if (documentLineCount <= this.ParsingModeThreshold)
				this.ParsingMode = ParsingMode.Full;
			else
				this.ParsingMode = ParsingMode.Incremental;
		}
		#endregion
		public ParsingMode ParsingMode
		{
			get { return _ParsingMode; }
			set
			{
				// Returning early on an equal value keeps repeated AutoSelectParsingMode calls
				// from logging the same mode again.
				if (_ParsingMode == value)
					return;
				_ParsingMode = value;
				LogParsingModeChanged(_ParsingMode);
			}
		}
		public bool FullParseOnSave
		{
			get { return _FullParseOnSave; }
			set
			{
				// The remaining setters use the same equality check and do nothing beyond storing
				// the value.
				if (_FullParseOnSave == value)
					return;
				_FullParseOnSave = value;
			}
		}
		public bool PaintingEnabled
		{
			get { return _PaintingEnabled; }
			set
			{
				if (_PaintingEnabled == value)
					return;
				_PaintingEnabled = value;
			}
		}
		public Color TextInsertionsColor
		{
			get { return _TextInsertionsColor; }
			set
			{
				if (_TextInsertionsColor == value)
					return;
				_TextInsertionsColor = value;
			}
		}
		public Color ParseRegionsColor
		{
			get { return _ParseRegionsColor; }
			set
			{
				if (_ParseRegionsColor == value)
					return;
				_ParseRegionsColor = value;
			}
		}
		public Color NodesToBeReplacedColor
		{
			get { return _NodesToBeReplacedColor; }
			set
			{
				if (_NodesToBeReplacedColor == value)
					return;
				_NodesToBeReplacedColor = value;
			}
		}
		/// <summary>
		/// Always false; it has no backing field and no stored key.
		/// </summary>
		public bool ParseCodeBlocksOnDemand
		{
			get { return false; }
		}
		public int LineChangeCommitIdleTime
		{
			get { return _LineChangeCommitIdleTime; }
			set
			{
				if (_LineChangeCommitIdleTime == value)
					return;
				_LineChangeCommitIdleTime = value;
			}
		}
		public int ChangeIdleTime
		{
			get { return _ChangeIdleTime; }
			set
			{
				if (_ChangeIdleTime == value)
					return;
				_ChangeIdleTime = value;
			}
		}
		public bool AutomaticParsingMode
		{
			get { return _AutomaticParsingMode; }
			set
			{
				if (_AutomaticParsingMode == value)
					return;
				_AutomaticParsingMode = value;
			}
		}
		/// <summary>
		/// Line-count limit used by AutoSelectParsingMode; documents at or below it are parsed in
		/// full.
		/// </summary>
		public int ParsingModeThreshold
		{
			get { return _ParsingModeThreshold; }
			set
			{
				if (_ParsingModeThreshold == value)
					return;
				_ParsingModeThreshold = value;
			}
		}
		public bool LogMessages
		{
			get { return _LogMessages; }
			set
			{
				if (_LogMessages == value)
					return;
				_LogMessages = value;
			}
		}
		/// <summary>
		/// Returns the live list, so callers add or remove entries directly. There is no setter and
		/// no change check, and edits reach storage only when Store is called.
		/// </summary>
		public List<string> DisabledLanguages { get { return _DisabledLanguages; } }
	}
}
