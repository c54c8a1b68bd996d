/*
 * Adds a "SmartReturn" text command that writes a return statement for the method or accessor
 * holding the caret. On execution it reparses, finds the enclosing member and builds a Return
 * element. For value-returning members the expression is guessed from the last clipboard entry and
 * from in-scope members of the return type; any text right of the caret is reused as the
 * expression instead. The element is generated as source and inserted as a text expansion. The
 * _ShowBigHint flag is reset at the start of each run, set when guesses were found, and read
 * afterwards to show a hint; the IntelliSense handler closes that hint again.
 */
using DevExpress.SolriNex.StructuralParser;
using System;
using System.Drawing;
using System.Text;
using DevExpress.SolriNex.Core;
using System.ComponentModel;
using DocumentElement = DevExpress.SolriNex.StructuralParser.LanguageElement;

namespace CR_SmartTemplates {
	public class SmartTemplatesPlugIn : DevExpress.SolriNex.PlugInCore.StandardPlugIn {
		const int INT_BigHintCloseTime = 3000;
		/// <summary>
		/// Markers placed in snippet expressions; the Intellassist start and end markers wrap a
		/// list of guessed identifiers.
		/// </summary>
		const string	STR_Cursor				= "«Caret»"; 
		const string STR_BlockAnchor	= "«BlockAnchor»";
		const string  STR_IntellassistStart = "«Intellassist(";
		const string  STR_IntellassistEnd = ")»";
		DevExpress.SolriNex.Core.TextCommand txtSmartReturn;
		DevExpress.SolriNex.PlugInCore.BigHint bigHint;
		IContainer components = null; //This variable is required for the designer.
		/// <summary>
		/// Set by ProcessMethod or ProcessFunctionAccessor only when at least one guess was found,
		/// and read by ShowBigHintIfNeeded after the expansion is inserted.
		/// </summary>
		bool _ShowBigHint = false;
		/// <summary>
		/// Adding itself to the container ties this plug-in's disposal to that container.
		/// </summary>
		public SmartTemplatesPlugIn(IContainer aContainer) {
			aContainer.Add(this);
			InitializeComponent();
		}
		public SmartTemplatesPlugIn() {
			InitializeComponent();
		}
		private void InitializeComponent() {
			this.components		= new System.ComponentModel.Container();
			this.txtSmartReturn	= new DevExpress.SolriNex.Core.TextCommand(this.components);
			this.bigHint		= new DevExpress.SolriNex.PlugInCore.BigHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.txtSmartReturn)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bigHint)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// txtSmartReturn
			// 
			this.txtSmartReturn.CommandName = "SmartReturn";
			this.txtSmartReturn.Description = "This text command generates a smart return statement for the current method. If " +
				"the current method returns a type, a best guess for the return value (based on i" +
				"dentifiers in scope) will be suggested.";
			this.txtSmartReturn.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(this.txtSmartReturn_Execute);
			// 
			// bigHint
			// 
			this.bigHint.Color = System.Drawing.Color.DarkGray;
			this.bigHint.Feature = "Templates";
			this.bigHint.IsSingleton = true;
			this.bigHint.OptionsPath = null;
			this.bigHint.ResetDisplayCountOnStartup = false;
			this.bigHint.Text = "This text command generates a smart return statement for the current method.";
			this.bigHint.Title = "Smart Return";
			this.bigHint.UserGuidePage = "Create\\Code Templates\\One-key Templates";
			// 
			// SmartTemplatesPlugIn
			// 
			this.IntellisenseActivated += new DevExpress.SolriNex.Core.DefaultHandler(this.SmartTemplatesPlugIn_IntellisenseActivated);
			((System.ComponentModel.ISupportInitialize)(this.txtSmartReturn)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bigHint)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		/// <summary>
		/// Builds a comma-separated list: the clipboard text first if its best-guess type matches,
		/// then four entries per matching member other than aElement (image index, hint with
		/// location, name, space marker). For example, one matching member "count" gives
		/// "$ImageIndex.i,$Hint.loc,count,$AddSpace". Returns "" when nothing matches.
		/// </summary>
		private string GetBestGuessIdentifiers(LanguageElement aElement, string aTypeName) {
			string result = "";
			ClipboardEntry lastClipboardEntry = SolriNex.Clipboard.LastEntry;
			if (lastClipboardEntry != null && lastClipboardEntry.BestGuessType == aTypeName)
				result += lastClipboardEntry.Text + ",";
			foreach (LanguageElement element in SolriNex.Source.Identifiers) {
				if (element is Member) {
					if (element != aElement && ((Member)element).MemberType == aTypeName)
						result += string.Format("$ImageIndex.{0},$Hint.{1},{2},$AddSpace,",
							element.GetImageIndex(), element.Location, element.Name);
				}
			}
			// Strips every trailing comma, including one the clipboard text itself may end with.
			while (result.Length > 0 && result[result.Length - 1] == ',') {
				result = result.Remove(result.Length - 1, 1);
			}
			return result;
		}
		/// <summary>
		/// Single-name variant used for get accessors: the clipboard entry wins, otherwise the
		/// first matching member; "" when none match.
		/// </summary>
		private string GetBestGuessIdentifier(LanguageElement aElement, string aTypeName) {
			ClipboardEntry lastClipboardEntry = SolriNex.Clipboard.LastEntry;
			if (lastClipboardEntry != null && lastClipboardEntry.BestGuessType == aTypeName)
				return lastClipboardEntry.Text;
			foreach (LanguageElement element in SolriNex.Source.Identifiers) {
				if (element is Member) {
					if (element != aElement && ((Member)element).MemberType == aTypeName)
						return element.Name;
				}
			}
			return "";
		}
		/// <summary>
		/// Returns the text right of the caret, cut before the first '}' along with the whitespace
		/// preceding it. For "x;  }" the brace is at 4, the loop walks back past indexes 3 and 2
		/// and stops at ';', giving "x;"; "  }" gives "". Text with no brace is returned unchanged.
		/// </summary>
		private string GetRightText() {
			string s = SolriNex.Caret.RightText;

			int closureIndex = s.IndexOf('}');
			if(closureIndex >= 0) {
				int start;
				for(start = closureIndex; start > 0; start--) {
					if(!Char.IsWhiteSpace(s[start - 1])) { break; }
				}

				s = s.Substring(0, start);
			}

			return s;
		}
		private void DeleteRightText() {
			string s = SolriNex.Caret.RightText;
			SolriNex.Caret.DeleteRight(s.Length);
		}
		/// <summary>
		/// Yields an empty string when no language extension is active, so IsStatementTerminator
		/// then matches only empty text.
		/// </summary>
		private string GetStatementTerminator() {
			LanguageExtensionBase lang = SolriNex.Language.ActiveExtension;
			if(lang == null) { return string.Empty; }

			return lang.StatementTerminator;
		}
		private bool IsStatementTerminator(string s) {
			return (GetStatementTerminator() == s);
		}

		/// <summary>
		/// Removes the last terminator only when everything after it is whitespace. With ";" as the
		/// terminator, "x;  " becomes "x" and "a;b" is returned unchanged. Null or empty input
		/// gives "", and an empty terminator leaves the string as is.
		/// </summary>
		private string RemoveLastStatementTerminator(string str) {
			if(string.IsNullOrEmpty(str)) { return string.Empty; }

			string terminator = GetStatementTerminator();

			if (terminator == null || terminator.Length == 0) { return str; }

			int lastIndex = str.LastIndexOf(terminator);
			if(lastIndex >= 0) {
				string truncatedToLast = str.Substring(0, lastIndex);
				string remainder = string.Empty;
				if(lastIndex < str.Length - 1) {
					remainder = str.Substring(lastIndex + 1);
				}

				if(remainder.Trim() == string.Empty) { return truncatedToLast; }
			}

			return str;
		}

		/// <summary>
		/// Empty input yields just the caret marker; otherwise the guesses are wrapped as
		/// «Intellassist(list)».
		/// </summary>
		private Expression GetIntellAssistedReturnExpression(string expression) {
			if(expression == null || expression.Length == 0) {
				return new SnippetExpression(STR_Cursor);
			}

			StringBuilder expressionBuilder = new StringBuilder(expression.Length +
				STR_IntellassistStart.Length + STR_IntellassistEnd.Length);

			expressionBuilder.Append(STR_IntellassistStart);
			expressionBuilder.Append(expression);
			expressionBuilder.Append(STR_IntellassistEnd);

			return new SnippetExpression(expressionBuilder.ToString());
		}
		/// <summary>
		/// Wraps text already on the line between the block anchor and caret markers; empty input
		/// yields just the caret marker.
		/// </summary>
		private Expression GetReturnExpression(string expression) {
			if(string.IsNullOrEmpty(expression)) {
				return new SnippetExpression(STR_Cursor);
			}

			StringBuilder expressionBuilder = new StringBuilder(
				expression.Length + STR_BlockAnchor.Length + STR_Cursor.Length);

			expressionBuilder.Append(STR_BlockAnchor);
			expressionBuilder.Append(expression);
			expressionBuilder.Append(STR_Cursor);

			return new SnippetExpression(expressionBuilder.ToString());
		}
		/// <summary>
		/// With no guesses this falls back to the right-text logic for a value-returning member.
		/// </summary>
		private Expression BestGuessReturnExpression(string expression) {
			if (expression == null || expression.Length == 0) {
				return BestGuessReturnExpression(false);
			}

			return GetIntellAssistedReturnExpression(expression);
		}
		/// <summary>
		/// If the right text is empty or only a terminator, a value-returning member gets the caret
		/// marker and a void one gets no expression. Any non-empty right text is deleted; if no
		/// expression was chosen yet, it is reused minus its last terminator. So "foo;" gives
		/// anchor+foo+caret, while ";" in a void member becomes an empty text and so the caret
		/// marker.
		/// </summary>
		private Expression BestGuessReturnExpression(bool isVoid) {
			string rightText = GetRightText();
			Expression bestGuessExpression = null;
			if(string.IsNullOrEmpty(rightText) || IsStatementTerminator(rightText) || rightText.StartsWith("}")) {
				if(!isVoid) { bestGuessExpression = new SnippetExpression(STR_Cursor); }
			}

			if(!string.IsNullOrEmpty(rightText) && !rightText.StartsWith("}")) {
				// Expression in there - probably an old one

				SolriNex.Caret.DeleteRight(rightText.Length);

				if(bestGuessExpression == null) {
					rightText = RemoveLastStatementTerminator(rightText);

					bestGuessExpression = GetReturnExpression(rightText.Trim());
				}
			}

			return bestGuessExpression;
		}

		/// <summary>
		/// Guesses are used only when nothing but a terminator lies right of the caret; existing
		/// text there takes precedence and the guesses are dropped.
		/// </summary>
		private Return CreateReturn(string expression) {
			Return ret = new Return();
			string rightText = GetRightText();
			// The right text is deleted before the guess path runs, so a fallback to the
			// right-text logic rereads the line after the deletion.
			if(string.IsNullOrEmpty(rightText) || IsStatementTerminator(rightText)) {
				SolriNex.Caret.DeleteRight(rightText.Length);
				ret.Expression = BestGuessReturnExpression(expression);
			} else {
				ret.Expression = BestGuessReturnExpression(false);
			}

			return ret;
		}
		private Return CreateReturn() {
			Return ret = new Return();
			ret.Expression = BestGuessReturnExpression(true);
			return ret;
		}
		private string GenerateReturnCode(Return statement) {
			return SolriNex.Language.GenerateElement(statement);
		}
		/// <summary>
		/// Constructors, destructors and void methods get a bare return; others use the method's
		/// MemberType as the type to match. A null method yields "".
		/// </summary>
		private string ProcessMethod(Method method) {
			string expression = "";
			string guessedIdentifiers = "";
			bool returnsValue = true;
			Return ret = null;
			if (method != null) {
				switch (method.MethodType) {
					case MethodTypeEnum.Constructor:
					case MethodTypeEnum.Void:
					case MethodTypeEnum.Destructor:
						returnsValue = false;
						break;
				}
				if (returnsValue) {
					expression = method.MemberType;
					guessedIdentifiers = GetBestGuessIdentifiers(method, expression);
					ret = CreateReturn(guessedIdentifiers);
					if (guessedIdentifiers != string.Empty)
						_ShowBigHint = true;
				} else {
					ret = CreateReturn();
				}
				return GenerateReturnCode(ret);
			}
			return "";
		}
		/// <summary>
		/// Set, add and remove accessors return no value, so a bare return is built.
		/// </summary>
		private string ProcessProcedureAccessor(Accessor accessor) {
			if (accessor != null) {
				Return ret = CreateReturn();
				return GenerateReturnCode(ret);
			}
			return "";
		}
		/// <summary>
		/// A get accessor returns its parent member's type, so that type drives a single-name
		/// guess.
		/// </summary>
		private string ProcessFunctionAccessor(Accessor accessor) {
			string expression = "";
			string guessedIdentifier = "";
			if (accessor != null) {
				Member member = (Member)accessor.Parent;
				if (member == null) {
					DevExpress.SolriNex.Diagnostics.Templates.Log.SendError("Invalid LanguageElement returned. Can't expand smart return inside anything but a method or a property accessor.");
					return "";
				}
				expression = member.MemberType;
				guessedIdentifier = GetBestGuessIdentifier(member, expression);
				if (guessedIdentifier != string.Empty)
					_ShowBigHint = true;
				return GenerateReturnCode(CreateReturn(guessedIdentifier));
			}
			return "";
		}
		/// <summary>
		/// Dispatches on the element type holding the caret; anything other than a method or one of
		/// the listed accessor kinds is logged and yields "", which makes the command do nothing.
		/// </summary>
		private string CreateSmartReturnExpansion() {
			string result = "";
			LanguageElement element = SolriNex.Source.ActiveMethodOrPropertyAccessor;
			if (element == null) {
				DevExpress.SolriNex.Diagnostics.Templates.Log.SendError("Can't expand smart return inside anything but a method or a property accessor.");
				return "";
			}
			switch (element.ElementType) {
				case LanguageElementType.Method:
					result = ProcessMethod((Method)element);
					break;
				case LanguageElementType.PropertyAccessorSet:
				case LanguageElementType.EventAdd:
				case LanguageElementType.EventRemove:
					result = ProcessProcedureAccessor((Accessor)element);
					break;
				case LanguageElementType.PropertyAccessorGet:
					result = ProcessFunctionAccessor((Accessor)element);
					break;
				default:
					DevExpress.SolriNex.Diagnostics.Templates.Log.SendError("Invalid LanguageElement returned. Can't expand smart return inside anything but a method or a property accessor.");
					return "";
			}
			return result;
		}
		/// <summary>
		/// Shows the hint only when guesses were offered, a view is active and the selection spans
		/// text; it appears two lines below the selection end, closes by timer and stays attached
		/// to that range.
		/// </summary>
		private void ShowBigHintIfNeeded() {
			if (!_ShowBigHint)
				return;

			TextView view = SolriNex.TextViews.Active;
			if (view == null)
				return;
			SourceRange range = view.Selection.Range;
			if (range.IsEmpty || range.IsPoint)
				return;
			MessageHintBase hint = bigHint.ShowAt(range.End.Line + 2, range.End.Offset);
			if (hint != null) {
				hint.CloseByTimer(INT_BigHintCloseTime);
				bigHint.StickToTextView(hint, range);
			}
		}
		/// <summary>
		/// Disposing the container also disposes the command and hint created against it.
		/// </summary>
		protected override void Dispose(bool aDisposing) {
			if (aDisposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(aDisposing);
		}
		private void txtSmartReturn_Execute(DevExpress.SolriNex.Core.ExecuteTextCommandEventArgs ea) {
			_ShowBigHint = false;
			// Reparsing first keeps node lookup at the caret in step with the current text.
			SolriNex.Source.ParseIfTextChanged();
			bool isEndingACompoundBlock = false;
			SourcePoint unwantedDeletionEndPoint = SourcePoint.Empty;
			SourcePoint caretPosition = SolriNex.Caret.SourcePoint;
			string rightText = SolriNex.Caret.RightText;
			if(rightText != null) {
				rightText = rightText.Trim();
			}
			
			LanguageElement node = SolriNex.Source.GetNodeAt(caretPosition);
			if(node != null) {
				node = node.GetParentStatementOrVariable();
			}
			// A statement that spans several lines and starts exactly at the caret means the
			// return is inserted in front of a compound block; its end is recorded for the
			// selection set after insertion.
			if(node != null && node.Range.Start.Line != node.Range.End.Line && node.StartLine == caretPosition.Line && node.StartOffset == caretPosition.Offset) {
				isEndingACompoundBlock = true;
				unwantedDeletionEndPoint = node.Range.End;
			}
			
			string expansion = CreateSmartReturnExpansion();
			if (expansion == "") 
				return;

			if(isEndingACompoundBlock) {
				// In that case the trailing statement terminator is dropped from the generated
				// return.
				expansion = RemoveLastStatementTerminator(expansion);
			}

			// Drops the generated trailing line break so the insertion does not add an extra line.
			if(SolriNex.StrUtil.EndsWithLineTerminator(expansion)) {
				expansion = SolriNex.StrUtil.RemoveLastLineTerminator(expansion);
			}

			SolriNex.TextExpansions.Insert(expansion);

			// Extends the selection from the top of the current logical range to the block end
			// recorded before insertion.
			if(isEndingACompoundBlock) {
				TextView view = SolriNex.TextViews.Active;
				if(view != null) {
					SourceRange currentBlock = view.Selection.LogicalRange;
					view.Selection.Set(currentBlock.Top, unwantedDeletionEndPoint);
				}
			}
			ShowBigHintIfNeeded();
			DevExpress.SolriNex.Core.EventNexus.OnFeatureInvoked("Code Creation", "Smart Return");
		}
		/// <summary>
		/// A hint still attached to the view is detached and closed when IntelliSense opens.
		/// </summary>
		private void SmartTemplatesPlugIn_IntellisenseActivated() {
			if (bigHint.IsHintStuck) {
				MessageHintBase hint = bigHint.StuckHint;
				bigHint.UnstickFromTextView();
				hint.Close();
			}
		}
	}
}
