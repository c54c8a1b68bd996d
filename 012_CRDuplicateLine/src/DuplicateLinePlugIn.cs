/*
 * Adds a Duplicate Line editor command that asks registered "DuplicateLine" plug-in extensions for
 * a transformed copy of the selection or caret line and inserts it below. It also registers three
 * string providers that increment, decrement or double integer text. Both the availability check
 * and Execute go through GetLine, which tries the extensions on the active selection, then
 * optionally on the previous line when the caret line is blank, and finally falls back to a plain
 * copy of the line. Execute adds a newline after the relevant line when needed and inserts the
 * text, all inside one undo unit. Options load lazily and reload when their page changes, and
 * tutorial content comes from _Doc, whose language follows the active document.
 */
namespace CR_DuplicateLine {
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.Diagnostics.General;
	using DevExpress.SolriNex.Extensions;
	using DevExpress.SolriNex.Interop.OLE.Helpers;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.ZenmeRix.Constants;
	using DevExpress.ZenmeRix.Localization;
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Text.RegularExpressions;
	public class DuplicateLinePlugIn : StandardPlugIn {
		private DevExpress.SolriNex.Core.Action cmdDuplicateLine;
		private DevExpress.SolriNex.Extensions.StringProvider spIncInteger;
		private DevExpress.SolriNex.Extensions.StringProvider spDoubleInteger;
		private DevExpress.SolriNex.Extensions.StringProvider spDecInteger;
		private ActionHint actHntDupLine;
		private DevExpress.SolriNex.Extensions.TutorialContentProvider cntDuplicateLineDoc;
		private IContainer components;
		private DevExpress.SolriNex.Extensions.TutorialContentProvider cntDuplicateLineDetail;
		private DuplicateLineDoc _Doc;
		/// <summary>
		/// Null until the Options getter first runs LoadOptions; OptionsChanged replaces it when
		/// the setup page changes.
		/// </summary>
		private DuplicateLineOptions _Options;
		public DuplicateLinePlugIn() {
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
			// Must run after InitializeComponent, which creates cmdDuplicateLine and
			// actHntDupLine; the localized texts then replace the literal defaults set there.
			LoadUserInterfaceTexT();
			_Doc = new DuplicateLineDoc();
			// Seeded with the active language; DuplicateLinePlugIn_DocumentLanguageChanged keeps
			// it current afterwards.
			_Doc.Language = SolriNex.Language.Active;
		}
		private void LoadUserInterfaceTexT() {
			cmdDuplicateLine.ButtonText = Loc.GetString(416, "Duplicate Line");
			actHntDupLine.Text = Loc.GetString(416, "Duplicate Line");
		}
		/// <summary>
		/// Creates every component, gives each of the three string providers its own required
		/// "value" parameter, and wires all event handlers between the BeginInit and EndInit calls,
		/// so each component finishes initializing only after its properties and handlers are set.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuplicateLinePlugIn));
			DevExpress.SolriNex.Core.Parameter pam = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter parameter = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			DevExpress.SolriNex.Core.Parameter p = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			this.cmdDuplicateLine = new DevExpress.SolriNex.Core.Action(this.components);
			this.actHntDupLine = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			this.spIncInteger = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spDoubleInteger = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.spDecInteger = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.cntDuplicateLineDoc = new DevExpress.SolriNex.Extensions.TutorialContentProvider();
			this.cntDuplicateLineDetail = new DevExpress.SolriNex.Extensions.TutorialContentProvider();
			((System.ComponentModel.ISupportInitialize)(this.cmdDuplicateLine)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntDupLine)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spIncInteger)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spDoubleInteger)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spDecInteger)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cntDuplicateLineDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cntDuplicateLineDetail)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cmdDuplicateLine
			// 
			this.cmdDuplicateLine.ActionName = "DuplicateLine";
			this.cmdDuplicateLine.ButtonText = "Duplicate Line";
			this.cmdDuplicateLine.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.Edit;
			this.cmdDuplicateLine.Description = resources.GetString("cmdDuplicateLine.Description");
			this.cmdDuplicateLine.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdDuplicateLine.Image")));
			this.cmdDuplicateLine.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.cmdDuplicateLine.UseFeatureUI = false;
			this.cmdDuplicateLine.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdDuplicateLine_Execute);
			this.cmdDuplicateLine.CheckAvailability += new DevExpress.SolriNex.Core.CheckActionAvailabilityEventHandler(this.cmdDuplicateLine_CheckAvailability);
			// 
			// actHntDupLine
			// 
			this.actHntDupLine.Color = System.Drawing.Color.CornflowerBlue;
			this.actHntDupLine.DisplayLimit = 4;
			this.actHntDupLine.Feature = "Code Creation";
			this.actHntDupLine.OptionsPath = null;
			this.actHntDupLine.ResetDisplayCountOnStartup = false;
			this.actHntDupLine.Text = "Duplicate Line";
			// 
			// spIncInteger
			// 
			this.spIncInteger.Description = "Increments an integer (passed as a parameter to this StringProvider) in a hex or d" +
				"ecimal format. The output string is the incremented value, in the same format as" +
				" the input value.";
			pam.DefaultValue = "";
			pam.Description = "The integer value to increment, in hexadecimal (e.g., 0xFF) or decimal format.";
			pam.Name = "value";
			pam.Optional = false;
			this.spIncInteger.Parameters.Add(pam);
			this.spIncInteger.ProviderName = "IncInteger";
			this.spIncInteger.Register = true;
			this.spIncInteger.GetString += new DevExpress.SolriNex.Core.GetStringEventHandler(this.spIncInteger_GetString);
			// 
			// spDoubleInteger
			// 
			this.spDoubleInteger.Description = "Doubles the value of an integer (passed as a parameter to this StringProvider) in" +
				" a hex or decimal format. The output string is the doubled value, in the same fo" +
				"rmat as the input value.";
			parameter.DefaultValue = "";
			parameter.Description = "The integer value to double, in hexadecimal (e.g., 0xFF) or decimal format.";
			parameter.Name = "value";
			parameter.Optional = false;
			this.spDoubleInteger.Parameters.Add(parameter);
			this.spDoubleInteger.ProviderName = "DoubleInteger";
			this.spDoubleInteger.Register = true;
			this.spDoubleInteger.GetString += new DevExpress.SolriNex.Core.GetStringEventHandler(this.spDoubleInteger_GetString);
			// 
			// spDecInteger
			// 
			this.spDecInteger.Description = "Decrements an integer (passed as a parameter to this StringProvider) in a hex or " +
				"decimal format. The output string is the decremented value, in the same format a" +
				"s the input number.";
			p.DefaultValue = "";
			p.Description = "The integer value to decrement, in hexadecimal (e.g., 0xFF) or decimal format.";
			p.Name = "value";
			p.Optional = false;
			this.spDecInteger.Parameters.Add(p);
			this.spDecInteger.ProviderName = "DecInteger";
			this.spDecInteger.Register = true;
			this.spDecInteger.GetString += new DevExpress.SolriNex.Core.GetStringEventHandler(this.spDecInteger_GetString);
			// 
			// cntDuplicateLineDoc
			// 
			this.cntDuplicateLineDoc.ContentName = "DuplicateLineDoc";
			this.cntDuplicateLineDoc.Description = "";
			this.cntDuplicateLineDoc.Register = true;
			this.cntDuplicateLineDoc.GetContent += new DevExpress.SolriNex.Extensions.TutorialContentEventHandler(this.cntDuplicateLineDoc_GetContent);
			// 
			// cntDuplicateLineDetail
			// 
			this.cntDuplicateLineDetail.ContentName = "DuplicateLineDetail";
			this.cntDuplicateLineDetail.Description = "";
			this.cntDuplicateLineDetail.Register = true;
			this.cntDuplicateLineDetail.GetContent += new DevExpress.SolriNex.Extensions.TutorialContentEventHandler(this.cntDuplicateLineDetail_GetContent);
			// 
			// DuplicateLinePlugIn
			// 
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.DuplicateLinePlugIn_OptionsChanged);
			this.DocumentLanguageChanged += new DevExpress.SolriNex.Core.DocumentLanguageChangedHandler(this.DuplicateLinePlugIn_DocumentLanguageChanged);
			((System.ComponentModel.ISupportInitialize)(this.cmdDuplicateLine)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntDupLine)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spIncInteger)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spDoubleInteger)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spDecInteger)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cntDuplicateLineDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cntDuplicateLineDetail)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		protected override void Dispose(bool aDisposing) {
			// Only the managed components in the container are disposed here; the base class still
			// gets the call in both cases.
			if(aDisposing && components != null)
				components.Dispose();
			base.Dispose(aDisposing);
		}
		private bool IsAvailable() {
			TextView activeTextView = SolriNex.TextViews.Active;
			if(activeTextView == null)
				return false;
			bool ignore;
			string hintText;
			string description;
			// The full lookup runs on every availability check, including the extension calls, and
			// only the returned text matters here. A null or empty result disables the command, so
			// with no registered extensions the command is unavailable even when
			// CopyLineIfNoMatchFound is on.
			string text = GetLine(out hintText, out description, out ignore);
			return !string.IsNullOrEmpty(text);
		}
		private void cmdDuplicateLine_Execute(ExecuteEventArgs ea) {
			bool shouldInsertANewLine;
			string description;
			string hintText;
			string text = GetLine(out hintText, out description, out shouldInsertANewLine);
			// Null means no extensions are registered or no rule or fallback produced text, so the
			// command reports itself as not handled.
			if (text == null) {
				ea.Handled = false;
				return;
			}
			TextView textView = SolriNex.TextViews.Active;
			if(textView == null) {
				ea.Handled = false;
				return;
			}
			// The feature's options path is OptDuplicateLine's full options name, a comma and the
			// hint text; if CanExecuteFeature refuses, the method returns before anything is
			// changed.
			DuplicateLineFeature feature = new DuplicateLineFeature(hintText, SolriNex.Options.GetFullName(typeof(OptDuplicateLine)) + "," + hintText, description);
			if(!SolriNex.Feature.CanExecuteFeature(feature))
				return;
			// The newline and the expansion form a single undo step. Committing in finally closes
			// the parent unit even if an insert throws.
			ParentUndoUnit undo = SolriNex.UndoStack.OpenParentUnit("Duplicate Line", true);
			try {
				// This is false only when the text was taken from the previous line into a blank
				// caret line, which then receives the copy itself.
				if (shouldInsertANewLine) {
					SourcePoint sp = GetEndOfLinePoint(textView);
					textView.Caret.MoveTo(sp);
					textView.Caret.Insert(Environment.NewLine);
				}
				SolriNex.TextExpansions.Insert(text, SolriNex.CodeStyle.FormatDuplicateLine);
			}
			finally {
				SolriNex.UndoStack.CommitParentUnit(undo, true);
			}
			// The action hint shows the localized prefix followed by the hint text of the rule
			// that matched, and is placed at the caret.
			actHntDupLine.Text = Loc.GetString(417, "Duplicate Line: ") + hintText;
			actHntDupLine.PointToCaret();
		}
		/// <summary>
		/// Returns the point just past the last character of the line after which the new line is
		/// inserted, or SourcePoint.Empty when there is no view or selection.
		/// </summary>
		private SourcePoint GetEndOfLinePoint(TextView view) {
			if(view == null)
				return SourcePoint.Empty;
			TextViewSelection sel = view.Selection;
			if (sel == null)
				return SourcePoint.Empty;
			int ln = sel.EndLine;
			if (sel.EndLine != sel.StartLine) { // We have a multi-line selection
				// If only whitespace precedes the selection end on its line, step back past empty lines.
				TextDocument doc = view.TextDocument;
				SourcePoint end = sel.LogicalRange.End;
				string before, after;
				doc.GetSurroundingText(end, out before, out after);
				if(before.Trim() == string.Empty)
					do
						ln--; // Select previous
					while(ln > 0 && doc.GetLine(ln).Trim() == string.Empty);
			}
			// The column is the line length plus one, so the caret lands after the last character
			// and the newline goes after the whole line.
			int ch = view.LengthOfLine(ln) + 1;
			return new SourcePoint(ln, ch);
		}
		/// <summary>
		/// Tries, in order: the extensions on the active selection; when DuplicatePreviousLine is
		/// on and the caret line is blank, the extensions on the previous line and then a plain
		/// copy of it; and finally a plain copy of the caret line. The out values stay empty unless
		/// an extension matched.
		/// </summary>
		private string GetLine(out string hintText, out string description, out bool shouldInsertANewLine) {
			shouldInsertANewLine = true;
			hintText = string.Empty;
			description = string.Empty;
			PlugInExtension[] extensions = SolriNex.PlugInExtensions["DuplicateLine"];
			if(extensions.Length == 0)
				return null;
			DuplicateLineEventArgs args = new DuplicateLineEventArgs(SolriNex.Selection.Active);
			string result = GetLineFromExtensions(ref hintText, ref description, extensions, args);
			if (!string.IsNullOrEmpty(result))
				return result;
			if (Options.DuplicatePreviousLine) {
				TextDocument doc = SolriNex.Documents.ActiveTextDocument;
				int line = SolriNex.Caret.Line;
				string curLineText = doc.GetText(line).Trim();
				if (string.IsNullOrEmpty(curLineText) == true && line - 1 > 0) {
					string prevLineText = doc.GetText(line - 1).Trim();
					if (string.IsNullOrEmpty(prevLineText) == false) {
						// The blank caret line takes the copy itself, so Execute must not add
						// another line break.
						shouldInsertANewLine = false;
						args = new DuplicateLineEventArgs(prevLineText);
						result = GetLineFromExtensions(ref hintText, ref description, extensions, args);
						if (string.IsNullOrEmpty(result) == false)
							return result;
						if (Options.CopyLineIfNoMatchFound)
							return SelectedText(prevLineText);
					}
				}
			}
			if (Options.CopyLineIfNoMatchFound) {
				TextDocument doc = SolriNex.Documents.ActiveTextDocument;
				int line = SolriNex.Caret.Line;
				string curLineText = doc.GetText(line).Trim();
				if (string.IsNullOrEmpty(curLineText) == false)
					return SelectedText(curLineText);
			}
			return null;
		}
		/// <summary>
		/// The first DuplicateLineExtension that sets Found supplies the result, hint and
		/// description. Other extension types are skipped, and one that throws is logged and passed
		/// over so later extensions still get a chance. Returns null when none matches.
		/// </summary>
		private static string GetLineFromExtensions(ref string hintText, ref string description, PlugInExtension[] extensions, DuplicateLineEventArgs args) {
			for(int i = 0; i < extensions.Length; i++) {
				DuplicateLineExtension dupExt = extensions[i] as DuplicateLineExtension;
				if (dupExt != null) {
					try {
						// The same args object goes to every extension in turn.
						dupExt.TriggerGetDuplicateLineEvent(args);
						if (!args.Found)
							continue;
						hintText = args.ActionHintText;
						description = args.Description;
						return args.Result;
					} catch(Exception ex) {
						Log.SendException(ex);
						continue;
					}
				}
			}
			return null;
		}
		private string SelectedText(string text) {
			// The text sits between the Caret and BlockAnchor text commands that the text
			// expansion interprets when it inserts the copy.
			return TextCommands.Caret + text + TextCommands.BlockAnchor;
		}
		private void spIncInteger_GetString(GetStringEventArgs ea) {
			ea.Value = ProcessInteger(spIncInteger.Parameters["value"].ValueAsStr, IntOperation.Inc);
		}
		private void spDoubleInteger_GetString(GetStringEventArgs ea) {
			ea.Value = ProcessInteger(spDoubleInteger.Parameters["value"].ValueAsStr, IntOperation.Double);
		}
		/// <summary>
		/// Any value outside the three operations returns aNum unchanged.
		/// </summary>
		private int DoProcInt(int aNum, IntOperation aOperation) {
			switch(aOperation) {
				case IntOperation.Dec: return aNum - 1;
				case IntOperation.Inc: return aNum + 1;
				case IntOperation.Double: return aNum * 2;
			}
			return aNum;
		}
		enum IntOperation {
			Inc,
			Dec,
			Double
		}
		/// <summary>
		/// Keeps the input's notation. Examples: "0xFF" with Inc gives 255 + 1 = 256, written
		/// "0x100"; "-5" with Dec gives "-6"; "&amp;hff" with Double gives 510, written "&amp;H1FE"
		/// with uppercase digits. Input matching none of the patterns comes back unchanged.
		/// </summary>
		private string ProcessInteger(string aNum, IntOperation aOperation) {
			try {
				int num;
				// Only a lowercase "0x" prefix is recognized here; the hex digits may be any case.
				if(Regex.IsMatch(aNum, "^0x[0-9a-fA-F]+$")) { // Hex input
					aNum = aNum.Substring(2); // Strip '0x'
					num = DoProcInt(int.Parse(aNum, NumberStyles.HexNumber), aOperation); // Number as int
					return string.Format("0x{0:X}", num);
				}
				if(Regex.IsMatch(aNum, @"^-?\d+$")) { // Int to string
					num = DoProcInt(int.Parse(aNum, NumberStyles.Integer), aOperation); // Number as int
					return string.Format(CultureInfo.CurrentCulture, "{0}", num);
				}
				// The (?i) flag makes the "&H" prefix and the digits match case-insensitively, but
				// the output is always written as "&H" with uppercase digits.
				if(Regex.IsMatch(aNum, @"^(?i)&H[0-9a-f]+$")) {		// VB Constant symbol
					aNum = aNum.Substring(2); // Strip '&H'
					num = DoProcInt(int.Parse(aNum, NumberStyles.HexNumber), aOperation); // Number as int
					return string.Format("&H{0:X}", num);
				}
			} catch(Exception ex) {
				// Parse errors are logged rather than thrown, and the method falls through to
				// return aNum.
				Log.SendException(ex);
			}
			return aNum;
		}
		private void spDecInteger_GetString(GetStringEventArgs ea) {
			ea.Value = ProcessInteger(spDecInteger.Parameters["value"].ValueAsStr, IntOperation.Dec);
		}
		private void cntDuplicateLineDoc_GetContent(object aSender, TutorialContentEventArgs ea) {
			if(_Doc == null)
				return;
			DuplicateLineRegexCollection lines = _Doc.GetDuplicateLineList();
			// Appends to ea.Result rather than replacing it, so content already placed there is
			// kept.
			ea.Result += _Doc.GetDuplicateLineDoc(lines);
		}
		private void cntDuplicateLineDetail_GetContent(object aSender, TutorialContentEventArgs ea) {
			if(_Doc == null)
				return;
			// The detail is looked up by the "DetailName" parameter, and a line break is appended
			// after it.
			string duplicateLineName = ea.Params["DetailName"];
			string category = ea.Params["Category"];		// Detail categories (optional)
			ea.Result += _Doc.GetDuplicateLineDetail(duplicateLineName) + Html.br();
		}
		private void DuplicateLinePlugIn_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea) {
			// An empty language name is ignored, so _Doc keeps the last known language.
			if(ea.NewLanguage.Length > 0)
				_Doc.Language = ea.NewLanguage;
		}
		private void cmdDuplicateLine_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			ea.Available = IsAvailable();
		}
		/// <summary>
		/// Loads the options on first access, so GetLine always works with a loaded object.
		/// </summary>
		private DuplicateLineOptions Options {
			get {
				if (_Options == null)
					LoadOptions();
				return _Options;
			}
		}
		private void LoadOptions() {
			_Options = DuplicateLineOptions.Load(OptDuplicateLineSetup.Storage);
		}
		private void DuplicateLinePlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
			// Options are reloaded only when the changed pages include OptDuplicateLineSetup.
			if(ea.OptionsPages.Contains(typeof(OptDuplicateLineSetup)))
				LoadOptions();
		}
	}
}
