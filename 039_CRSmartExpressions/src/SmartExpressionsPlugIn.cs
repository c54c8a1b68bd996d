/*
 * Adds smart parentheses and brackets to the C# and C++ editor: typing an opening character
 * inserts the matching closer, typing a closer can jump over an inserted one, a semicolon typed
 * before closers lands after them, and backspace inside an empty pair removes both characters.
 * EditorCharacterTyping decides whether the typed character qualifies, opens an undo unit and sets
 * a Typing state. EditorCharacterTyped then inserts the closer, commits the undo unit and moves to
 * an Inside state; a cancelled character commits the unit and returns to rest instead. Caret
 * moves, deletes, template expansion and document closing leave the Inside states, and four
 * context providers publish the insertion flags.
 */
using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Diagnostics.UserInterface;
using EnvDTE;
using System.Reflection;
using System.ComponentModel;
using DevExpress.SolriNex;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using Property = EnvDTE.Property;
using TextDocument = DevExpress.SolriNex.Core.TextDocument;

namespace CR_SmartExpressions
{
	public partial class SmartExpressionsPlugIn : StandardPlugIn
	{
		/// <summary>
		/// Rest and None share the bit 0x10000000, and both Inside states carry that bit too, so
		/// InRestState treats them as rest. Only the two Typing states lack it, and they mark the
		/// gap between the Typing and Typed events.
		/// </summary>
		private enum SmartExpressionState
		{
			RestState							= 0x10000000,
			None								= 0x10000000,
			InsideSmartParenthesis			= 0x10000001,
			InsideSmartBrackets			= 0x10000002,
			TypingOpenParenthesis			= 0x00000010,
			TypingOpenBracket				= 0x00000020
		}

		#region Designer Stuff

		private System.ComponentModel.IContainer components;
		private DevExpress.SolriNex.PlugInCore.ActionHint actHntSmartBrackets;
		private DevExpress.SolriNex.PlugInCore.ActionHint actHntSmartParens;
		private DevExpress.SolriNex.Extensions.ContextProvider ctxJustInsertedClosingBracket;
		private DevExpress.SolriNex.Extensions.ContextProvider ctxJustInsertedClosingParen;
		private DevExpress.SolriNex.Extensions.ContextProvider ctxInsertedClosingBracketOnThisLine;
		private DevExpress.SolriNex.Extensions.ContextProvider ctxInsertedClosingParenOnThisLine;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.actHntSmartParens = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			this.actHntSmartBrackets = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			this.ctxJustInsertedClosingBracket = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			this.ctxJustInsertedClosingParen = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			this.ctxInsertedClosingBracketOnThisLine = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			this.ctxInsertedClosingParenOnThisLine = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actHntSmartParens)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntSmartBrackets)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxJustInsertedClosingBracket)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxJustInsertedClosingParen)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxInsertedClosingBracketOnThisLine)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxInsertedClosingParenOnThisLine)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actHntSmartParens
			// 
			this.actHntSmartParens.Color = System.Drawing.Color.CornflowerBlue;
			this.actHntSmartParens.DisplayLimit = 4;
			this.actHntSmartParens.Feature = "Smart Code";
			this.actHntSmartParens.OptionsPath = "Editor\\Smart Expressions";
			this.actHntSmartParens.ResetDisplayCountOnStartup = false;
			this.actHntSmartParens.Text = "Smart Parentheses";
			// 
			// actHntSmartBrackets
			// 
			this.actHntSmartBrackets.Color = System.Drawing.Color.CornflowerBlue;
			this.actHntSmartBrackets.DisplayLimit = 4;
			this.actHntSmartBrackets.Feature = "Smart Code";
			this.actHntSmartBrackets.OptionsPath = "Editor\\Smart Expressions";
			this.actHntSmartBrackets.ResetDisplayCountOnStartup = false;
			this.actHntSmartBrackets.Text = "Smart Brackets";
			// 
			// ctxJustInsertedClosingBracket
			// 
			this.ctxJustInsertedClosingBracket.Description = "Satisfied if the Smart Expressions plug-in has just inserted a closing bracket.";
			this.ctxJustInsertedClosingBracket.ProviderName = "System\\AutoCompletion\\Just Inserted Closing Bracket";
			this.ctxJustInsertedClosingBracket.Register = true;
			this.ctxJustInsertedClosingBracket.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxJustInsertedClosingBracket_ContextSatisfied);
			// 
			// ctxJustInsertedClosingParen
			// 
			this.ctxJustInsertedClosingParen.Description = "Satisfied if the Smart Expressions plug-in has just inserted a closing parenthesis" +
				".";
			this.ctxJustInsertedClosingParen.ProviderName = "System\\AutoCompletion\\Just Inserted Closing Paren";
			this.ctxJustInsertedClosingParen.Register = true;
			this.ctxJustInsertedClosingParen.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxJustInsertedClosingParen_ContextSatisfied);
			// 
			// ctxInsertedClosingBracketOnThisLine
			// 
			this.ctxInsertedClosingBracketOnThisLine.Description = "Satisfied if the Smart Expressions plug-in has recently inserted a closing bracke" +
				"t on this line.";
			this.ctxInsertedClosingBracketOnThisLine.ProviderName = "System\\AutoCompletion\\Inserted Closing Bracket on this Line";
			this.ctxInsertedClosingBracketOnThisLine.Register = true;
			this.ctxInsertedClosingBracketOnThisLine.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInsertedClosingBracketOnThisLine_ContextSatisfied);
			// 
			// ctxInsertedClosingParenOnThisLine
			// 
			this.ctxInsertedClosingParenOnThisLine.Description = "Satisfied if the Smart Expressions plug-in has recently inserted a closing paren" +
				"thesis on this line.";
			this.ctxInsertedClosingParenOnThisLine.ProviderName = "System\\AutoCompletion\\Inserted Closing Paren on this Line";
			this.ctxInsertedClosingParenOnThisLine.Register = true;
			this.ctxInsertedClosingParenOnThisLine.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInsertedClosingParenOnThisLine_ContextSatisfied);
			// 
			// SmartExpressionsPlugIn
			// 
			this.EditorCharacterTyping += new DevExpress.SolriNex.Core.EditorCharacterTypingEventHandler(this.SmartExpressionsPlugIn_EditorCharacterTyping);
			this.LineChangesCommitted += new DevExpress.SolriNex.Core.LineChangedHandler(this.SmartExpressionsPlugIn_LineChangesCommitted);
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.SmartExpressionsPlugIn_OptionsChanged);
			this.DocumentClosing += new DevExpress.SolriNex.Core.DocumentEventHandler(this.SmartExpressionsPlugIn_DocumentClosing);
			this.EditorCharacterTyped += new DevExpress.SolriNex.Core.EditorCharacterTypedEventHandler(this.SmartExpressionsPlugIn_EditorCharacterTyped);
			this.EditorCharacterCancelled += new DevExpress.SolriNex.Core.EditorCharacterCancelledEventHandler(this.SmartExpressionsPlugIn_EditorCharacterCancelled);
			this.CommandExecuted += new DevExpress.SolriNex.Core.CommandExecutedEventHandler(this.SmartExpressionsPlugIn_CommandExecuted);
			this.DocumentLanguageChanged += new DevExpress.SolriNex.Core.DocumentLanguageChangedHandler(this.SmartExpressionsPlugIn_DocumentLanguageChanged);
			this.CaretMoved += new DevExpress.SolriNex.Core.CaretMovedEventHandler(this.SmartExpressionsPlugIn_CaretMoved);
			this.CommandExecuting += new DevExpress.SolriNex.Core.CommandExecutingEventHandler(this.SmartExpressionsPlugIn_CommandExecuting);
			((System.ComponentModel.ISupportInitialize)(this.actHntSmartParens)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntSmartBrackets)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxJustInsertedClosingBracket)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxJustInsertedClosingParen)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxInsertedClosingBracketOnThisLine)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxInsertedClosingParenOnThisLine)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		/// <summary>
		/// The current step of the smart-expression cycle, read and changed by almost every event
		/// handler.
		/// </summary>
		private SmartExpressionState _State = SmartExpressionState.RestState;
		/// <summary>
		/// Cached language check, refreshed on plug-in start and whenever the document language
		/// changes.
		/// </summary>
		private bool _Enabled;
		/// <summary>
		/// Set when a closer is inserted and cleared at the start of the next keystroke, so it
		/// holds only until another character is typed.
		/// </summary>
		private bool _JustInsertedClosingParen;
		private bool _JustInsertedClosingBracket;
		/// <summary>
		/// Cleared only when line changes are committed, so it outlives the keystroke that set it.
		/// </summary>
		private bool _InsertedClosingBracketOnThisLine;
		private bool _InsertedClosingParenOnThisLine;
		private SmartExpressionsSettings _Settings;
		/// <summary>
		/// Undo unit opened in EditorCharacterTyping and committed in EditorCharacterTyped or
		/// EditorCharacterCancelled, so the opening and closing characters undo as one step.
		/// </summary>
		private ParentUndoUnit _Undo;
		private bool _CaretOnEmptyLine;

		public SmartExpressionsPlugIn():base()
		{
			// This call is required by the Designer.
			InitializeComponent();
			EventNexus.BeforeTemplateExpand += new BeforeTemplateExpandEventHandler(EventNexus_BeforeTemplateExpand);
		}
		public override void InitializePlugIn()
		{
			// Settings are loaded here and reloaded whenever the plug-in's options page reports a
			// change.
			_Enabled = IsEnabled();
			LoadSettings();
			// Paired with the removal in FinalizePlugIn.
			EventNexus.TextFieldCommitted += new TextFieldEventHandler(EventNexus_TextFieldCommitted);
		}

		public override void FinalizePlugIn()
		{
			EventNexus.TextFieldCommitted -= new TextFieldEventHandler(EventNexus_TextFieldCommitted);
		}

		private bool IsEnabled()
		{
			return SolriNex.Language.IsCSharp || SolriNex.Language.IsCPlusPlus;
		}

		private void EventNexus_BeforeTemplateExpand(BeforeTemplateExpandEventArgs ea)
		{
			// A template expanding inside a smart pair first ends the active text field through
			// FieldBreak.
			if (_State == SmartExpressionState.InsideSmartBrackets || _State == SmartExpressionState.InsideSmartParenthesis)
				SolriNex.Command.Execute("FieldBreak");
		}
		#region CommandExecuting
		private void SmartExpressionsPlugIn_CommandExecuting(CommandExecutingEventArgs ea)
		{
			if (!SmartExpressionsEnabled)
				return;
			if (ea.CancelDefault)
				return;
			// When DoEasyDelete has already removed both characters of an empty pair, the default
			// backspace is cancelled so no further character is deleted.
			if (ea.CommandName == "Edit.DeleteBackwards" && DoEasyDelete())
				ea.CancelDefault = true;
		}
		#endregion
		#region CommandExecuted
		private void SmartExpressionsPlugIn_CommandExecuted(CommandExecutedEventArgs ea)
		{
			if (ea.CommandName == "Edit.Delete")
			{
				// A forward delete inside a pair ends the field and drops back to rest, clearing
				// the just-inserted flags.
				if (_State == SmartExpressionState.InsideSmartParenthesis || _State == SmartExpressionState.InsideSmartBrackets)
				{
					SolriNex.Command.Execute("FieldBreak");
					_State = SmartExpressionState.RestState;
					_JustInsertedClosingParen = false;
					_JustInsertedClosingBracket = false;
				}
			}
		}
		#endregion
		#region CaretMoved

		private void SmartExpressionsPlugIn_CaretMoved(CaretMovedEventArgs ea)
		{
			// Focus changes and moves of unknown cause leave the state untouched.
			if (ea.Reason == CaretMovedReason.ViewFocusChangeToEditor || ea.Reason == CaretMovedReason.Unknown)
				return;

			// Any other caret move out of an Inside state returns to rest; a later move may
			// re-enter it through the check below.
			if (_State == SmartExpressionState.InsideSmartParenthesis || _State == SmartExpressionState.InsideSmartBrackets)
			{
				_State = SmartExpressionState.RestState;
				return;
			}
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (document == null)
				return;
			TextField field = document.TextFields.GetActiveField();
			// Fields starting at offset 1 or lower are skipped, so the start, widened by one,
			// stays at 1 or above.
			if (field == null || field.Start.Offset <= 1)
				return;
			// Widening the field range by one character on each side exposes its delimiters. For a
			// field holding x in f(x), the widened text is (x), which restores
			// InsideSmartParenthesis.
			SourceRange sr = field.Range.Clone();
			sr.Start.Offset = sr.Start.Offset - 1;
			sr.End.Offset = sr.End.Offset + 1;
			string text = document.GetText(sr);
			if (text.StartsWith("(") && text.EndsWith(")"))
				_State = SmartExpressionState.InsideSmartParenthesis;
			else
				if (text.StartsWith("[") && text.EndsWith("]"))
					_State = SmartExpressionState.InsideSmartBrackets;

		}
		#endregion
		/// <summary>
		/// Expands a template at the caret. Without text fields, padding on produces " «Caret» )",
		/// which leaves the caret between the two spaces. With text fields, a field named by
		/// keyword wraps the caret, and «Target» marks a position after the closing delimiter.
		/// </summary>
		private void InsertEndDelimiter(TextView view, string keyword, bool insertExtraPadding, string endDelimiter, bool useTextFields)
		{
			TextDocument doc = view.TextDocument;
			SourcePoint start = view.Caret.SourcePoint;
			string padding = string.Empty;
			if (insertExtraPadding)
				padding = " ";
			if (!useTextFields)
				doc.ExpandText(start, padding + "«Caret»" + padding + endDelimiter);
			else
				doc.ExpandText(start, padding + "«FieldStart(" + keyword + ")»«Caret»«FieldEnd»" + padding + endDelimiter + "«Target»");


		}

		#region EditorCharacterCancelled
		private void SmartExpressionsPlugIn_EditorCharacterCancelled(EditorCharacterCancelledEventArgs ea)
		{
			if (!SmartExpressionsEnabled)
				return;
			// Only a Typing state has work to undo here; the Inside states count as rest.
			if (InRestState)
				return;

			CloseUndo();
			SetState(SmartExpressionState.RestState);
		}
		#endregion
		#region EditorCharacterTyped
		private void SmartExpressionsPlugIn_EditorCharacterTyped(EditorCharacterTypedEventArgs e)
		{
			if (!SmartExpressionsEnabled)
				return;
			// Reaching the switch needs a Typing state set by EditorCharacterTyping for this same
			// character.
			if (InRestState)
				return;
			if (SolriNex.Editor.IncrementalSearchActive)
				return;
			// Any other state falls through to rest, after the undo unit is committed.
			SmartExpressionState newState = SmartExpressionState.RestState;
			switch (_State)
			{
				case SmartExpressionState.TypingOpenParenthesis:
					// Both flags feed the context providers; the just-inserted flag is cleared
					// again on the next keystroke.
					_JustInsertedClosingParen = true;
					_InsertedClosingParenOnThisLine = true;
					InsertEndDelimiter(e.TextView, "$PAREN$", Settings.ParensInsertExtraPadding, ")", Settings.ParensUseTextFields);
					newState = SmartExpressionState.InsideSmartParenthesis;
					break;
				case SmartExpressionState.TypingOpenBracket:
					_JustInsertedClosingBracket = true;
					_InsertedClosingBracketOnThisLine = true;
					InsertEndDelimiter(e.TextView, "$BRACKET$", Settings.BracketsInsertExtraPadding, "]", Settings.BracketsUseTextFields);
					newState = SmartExpressionState.InsideSmartBrackets;
					break;
			}
			// The undo unit is committed after the closer is inserted, so one undo removes both
			// characters.
			CloseUndo();
			DisplayParameterInfo();
			SetState(newState);
		}
		#endregion
		private bool ActiveFieldMatchesType(TextView textView, TextFieldType textFieldType)
		{
			TextDocument document = textView.TextDocument;
			if (document == null)
				return false;
			// Only the currently active field is used, so a field that has already finished does
			// not match.
			TextField field = document.TextFields.GetActiveField();
			return field != null && field.TextFieldType == textFieldType;
		}
		private void CloseVsIntellisense()
		{
			// Intellisense applies to VS2005+.
			if (SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2005))
				return;

			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (document == null)
				return;

			if(SolriNex.Windows.IsIntellisenseActive)
				document.ActiveView.Intellisense.Close();
		}
		private bool CanExecuteSmartExpression(string name, string description)
		{
			// The feature is tied to the Smart Expressions options page, and CanExecuteFeature
			// decides whether it may run now.
			StandardFeature feature = new StandardFeature(name, description, SolriNex.Options.GetFullName(typeof(OptSmartExpressions)), FeatureProduct.SolriNex);
			return SolriNex.Feature.CanExecuteFeature(feature);
		}
		#region EditorCharacterTyping
		private void SmartExpressionsPlugIn_EditorCharacterTyping(EditorCharacterTypingEventArgs e)
		{
			/*
			STEP 0: Set some state up
			*/

			_JustInsertedClosingParen = false;
			_JustInsertedClosingBracket = false;
			if (!SmartExpressionsEnabled)
				return;

			_CaretOnEmptyLine = false;

			//
			// Get information about context
			//
			TextView textView = e.TextView;
			if (textView == null)
				return;

			TextViewCaret caret = textView.Caret;
			if (caret == null)
				return;

			const string brackets = "Smart brackets";
			const string parens = "Smart parentheses";

			switch (e.Character)
			{
				case '(':
					// Inside strings and comments the switch breaks, so the character is typed
					// normally with no state change.
					if (SolriNex.Caret.InsideString || SolriNex.Caret.InsideComment)
						break;

					/*
					STEP 1: Check for eligibility
					*/
					if (!CheckSmartParens(caret))
						return;
					if (!CanExecuteSmartExpression(parens, "Automatic parentheses add the closing parenthesis when you type the opening character."))
						return;

					/*
					STEP 2: Change state
					*/
					_CaretOnEmptyLine = caret.OnEmptyLine;
					// The undo unit must be open before the opening character is typed, so the
					// closer inserted afterwards joins the same unit.
					OpenUndo(parens);
					SetState(SmartExpressionState.TypingOpenParenthesis);
					break;
				case '[':
					if (SolriNex.Caret.InsideString || SolriNex.Caret.InsideComment)
						break;

					/*
					STEP 1: Check for eligibility
					*/
					if (!CheckSmartBrackets(caret))
						return;
					if (!CanExecuteSmartExpression(brackets, "Automatic brackets add the closing bracket when you type the opening character."))
						return;

					/*
					STEP 2: Change state
					*/
					_CaretOnEmptyLine = caret.OnEmptyLine;
					OpenUndo(brackets);
					SetState(SmartExpressionState.TypingOpenBracket);
					break;
				case ')':
					if (SolriNex.Caret.InsideString || SolriNex.Caret.InsideComment)
						break;
					// Typing ')' inside an active paren field accepts the field and swallows the
					// character.
					if (ActiveFieldMatchesType(textView, TextFieldType.Paren))
					{
						CloseVsIntellisense();
						SolriNex.Command.Execute("FieldAccept");
						e.Cancel = true;
						return;
					}
					if (!Settings.IgnoreClosingParen)
						return;
					if (_State != SmartExpressionState.InsideSmartParenthesis)
						return;
					// Jumps past the first ')' to the right of the caret. With right text ", b)",
					// the caret moves four places and the typed ')' is cancelled. If no ')' is
					// found, the character is typed normally and the state returns to rest.
					if (MoveCaretAfterChar(')'))
						e.Cancel = true;
					else
						_State = SmartExpressionState.RestState;
					break;
				case ']':
					if (SolriNex.Caret.InsideString || SolriNex.Caret.InsideComment)
						break;
					if (ActiveFieldMatchesType(textView, TextFieldType.Bracket))
					{
						CloseVsIntellisense();
						SolriNex.Command.Execute("FieldAccept");
						e.Cancel = true;
						return;
					}
					if (!Settings.IgnoreClosingBracket)
						return;
					if (_State != SmartExpressionState.InsideSmartBrackets)
						return;
					if (MoveCaretAfterChar(']'))
						e.Cancel = true;
					else
						_State = SmartExpressionState.RestState;
					break;
				case ';':
					if (SolriNex.Caret.InsideString || SolriNex.Caret.InsideComment)
						break;
					// Qualifies only when the next non-blank character is ')' or ']'.
					if (!CheckSmartSemiColon(caret))
						return;
					if (!CanExecuteSmartExpression("Smart semi-colon", "Places a semi-colon typed inside parens at the end of a line."))
						return;
					DoSmartSemiColon(caret);
					// DoSmartSemiColon has already placed or stepped over the semicolon, so the
					// typed one is cancelled.
					e.Cancel = true;
					break;
			}
		}
		#endregion
		#region DocumentLanguageChanged
		private void SmartExpressionsPlugIn_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea)
		{
			_Enabled = IsEnabled();
		}
		#endregion
		#region OptionsChanged
		private void SmartExpressionsPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			// Reloads only when the plug-in's own options page is among the pages that changed.
			if (ea.OptionsPages.Contains(typeof(OptSmartExpressions)))
				LoadSettings();
		}
		#endregion
		#region EventNexus_TextFieldCommitted

		private static bool IsParenOrBracketTextField(TextField field)
		{
			if (field == null)
				return false;
			return field.TextFieldType == TextFieldType.Paren || field.TextFieldType == TextFieldType.Bracket;
		}

		private void EventNexus_TextFieldCommitted(TextFieldEventArgs ea)
		{
			// Committing a paren or bracket field closes any tip window still showing.
			if (IsParenOrBracketTextField(ea.TextField))
				CloseTipWindow();
		}
		#endregion
		/// <summary>
		/// Any failure returns null, including a missing DTE object, whose null dereference is
		/// caught here. A missing page is logged with a stack trace; an exception is logged with
		/// its details.
		/// </summary>
		private Properties GetVSProperties(string category, string page)
		{
			try
			{
				// Get the EnvDTE._DTE object
				EnvDTE._DTE dte = SolriNex.ApplicationObject as EnvDTE._DTE;
				// Get the EnvDTE.Properties object
				Properties properties = dte.get_Properties(category, page);
				// If null...
				if (properties == null)
					// Issue an error
					Log.SendErrorWithStackTrace("Could not find EnvDTE.Properties object '{0}.{1}'", category, page);
				// Return the EnvDTE.Properties object
				return properties;
			}
			catch (Exception e)
			{
				Log.SendException(string.Format("Exception occurred while retrieving EnvDTE.Properties object {0}.{1}", category, page), e);
				return null;
			}
		}
		/// <summary>
		/// Returns null if the properties page or the named item cannot be found, logging the
		/// cause.
		/// </summary>
		private Property GetVSProperty(string category, string page, string name)
		{
			// Get the EnvDTE.Properties object as dictated by the specified category and page
			Properties properties = GetVSProperties(category, page);
			// If null...
			if (properties == null)
				// Bail
				return null;
			try
			{
				// Get the EnvDTE.Property object
				Property property = properties.Item(name);
				// If null...
				if (property == null)
					// Issue an error
					Log.SendErrorWithStackTrace("Could not find property, '{0}', in EnvDTE.Properties object '{1}.{2}'", name, category, page);
				// Return the EnvDTE.Property object
				return property;
			}
			catch (Exception e)
			{
				Log.SendException(string.Format("Exception occurred while retrieving EnvDTE.Property object '{0}' from EnvDTE.Properties object '{1}.{2}'", name, category, page), e);
				return null;
			}
		}
		/// <summary>
		/// Combines the two lookups above; null means the value could not be read at any step.
		/// </summary>
		private object GetVSPropertyValue(string category, string page, string name)
		{
			Property property = GetVSProperty(category, page, name);
			if (property == null)
				return null;
			try
			{
				return property.Value;
			}
			catch (Exception e)
			{
				Log.SendException(string.Format("Exception occurred while getting value for EnvDTE.Property '{0}'.", name), e);
				return null;
			}
		}

		/// <summary>
		/// Unlike CloseVsIntellisense, this has no version check and works through the Windows
		/// service instead of the active view.
		/// </summary>
		private void CloseIntellisense()
		{
			if (SolriNex.Windows.IsIntellisenseActive)
				SolriNex.Windows.CloseIntellisense(false);
		}
		private void CloseTipWindow()
		{
			if (SolriNex.Windows.IsTipWindowActive)
				SolriNex.Command.Execute("Edit.SelectionCancel");
		}
		private void DisplayParameterInfo()
		{
			// Reads the C# text editor's AutoListParams setting; parameter info is shown only when
			// it comes back as a boxed true.
			object val = GetVSPropertyValue("TextEditor", "CSharp", "AutoListParams");
			if (val == null || !(val is bool))
				return;
			if ((bool)val)
				SolriNex.Command.Execute("Edit.ParameterInfo");
		}

		/// <summary>
		/// Returns the previous state.
		/// </summary>
		SmartExpressionState SetState(SmartExpressionState newState)
		{
			SmartExpressionState currentState = _State;
			_State = newState;
			return currentState;
		}

		bool InRestState
		{
			// Masks with the rest bit: InsideSmartParenthesis 0x10000001 & 0x10000000 keeps the
			// bit, so it reads as rest, while TypingOpenParenthesis 0x10 yields 0.
			get { return (_State & SmartExpressionState.RestState) == SmartExpressionState.RestState; }
		}

		private void CloseUndo()
		{
			if (_Undo == null)
				return;
			// Commits the pending unit and forgets it; does nothing when none is open.
			SolriNex.UndoStack.CommitParentUnit(_Undo, true);
			_Undo = null;
		}
		private void OpenUndo(string description)
		{
			// Only one unit may be pending; a second open is logged and ignored.
			if (_Undo != null)
			{
				Log.SendErrorWithStackTrace("Could not open undo unit because an undo unit is already open.");
				return;
			}
			if (description == null)
				description = string.Empty;
			_Undo = SolriNex.UndoStack.OpenParentUnit(description, true);
		}

		private string GetEasyDeleteUndoDescription(bool insideParens)
		{
			if (insideParens)
				return "Delete enclosing parentheses";
			else
				return "Delete enclosing brackets";
		}
		/// <summary>
		/// Runs before the default backspace. Starting from "f(| )": deleting right whitespace
		/// gives "f(|)", DeleteRight removes ")", and DeleteLeft removes "(", leaving "f|". A true
		/// result makes the caller cancel the default.
		/// </summary>
		private bool DoEasyDelete()
		{
			// If neither option is enabled we're done
			if (!Settings.EasyDeleteParens && !Settings.EasyDeleteBrackets)
				return false;

			// Get the active TextView
			TextView textView = SolriNex.TextViews.Active;
			if (textView == null)
				return false;

			// Do nothing if we have a selection
			if (textView.Selection.Exists)
				return false;

			// Get some info for clarity
			bool insideParens = InsideEmptyParens;
			// Both cannot be true at once, because the last character left of the caret cannot be
			// both '(' and '['.
			bool insideBrackets = InsideEmptyBrackets;

			// If we aren't in either case
			if (!insideParens && !insideBrackets)
				return false;

			// Do nothing when inside parens and the Settings dictate
			if (insideParens && !Settings.EasyDeleteParens)
				return false;

			// Do nothing when inside brackets and the Settings dictate
			if (insideBrackets && !Settings.EasyDeleteBrackets)
				return false;

			// Do caret check
			TextViewCaret caret = textView.Caret;

			// Whitespace was ignored when detecting the pair, but the opener must sit right at the
			// caret, since DeleteLeft removes only one character.
			if (insideParens && caret.LeftChar != '(')
				return false;

			if (insideBrackets && caret.LeftChar != '[')
				return false;

			// We need to be able to smart expression!
			if (!CanExecuteSmartExpression("Easy-delete", "Deletes empty parentheses and brackets."))
				return false;

			// Wrap the operations in an undo unit
			ParentUndoUnit unit = SolriNex.UndoStack.OpenParentUnit(GetEasyDeleteUndoDescription(insideParens), true);
			// The undo unit is committed in finally, so it closes even if an edit throws.
			try
			{
				// Delete any white space from the caret to the right paren or brace
				caret.DeleteRightWhiteSpace();
				// Delete the right paren or brace
				caret.DeleteRight(1);
				// Delete the left paren or brace
				caret.DeleteLeft(1);
				// Success!
				return true;
			}
			finally
			{
				// Close the undo unit
				SolriNex.UndoStack.CommitParentUnit(unit, true);
			}

		}
		private void DoSmartSemiColon(TextViewCaret caret)
		{
			ParentUndoUnit unit = SolriNex.UndoStack.OpenParentUnit("Smart semi-colon", true);
			try
			{
				// Skips blanks and closers. For "Foo(bar|)", the caret moves past ")" and a ';' is
				// inserted, giving "Foo(bar);". An existing ';' is stepped over instead of
				// doubled.
				MoveCaretAfterChars(new char[] { ' ', '\t', ')', ']' });
				if (caret.RightChar == ';')
					caret.MoveRight(1);
				else
					caret.Insert(';');
				// The line is formatted and popups are closed while still inside the undo unit.
				caret.TextDocument.FormatLine(caret.Line, true);
				CloseIntellisense();
				CloseTipWindow();
			}
			finally
			{
				SolriNex.UndoStack.CommitParentUnit(unit, true);
			}
			// Runs after the unit is committed and passes the caret position as "line,offset".
			SolriNex.Command.Execute("FieldBreakAllBefore", string.Format("{0},{1}", caret.Line, caret.Offset));
		}
		private void DeleteTrailingWhiteSpace(TextView textView)
		{
			if (textView == null)
				return;
			// Deletes only when everything right of the caret is whitespace.
			string text = textView.Caret.RightText;
			if (text.Length > 0 && text.Trim().Length == 0)
				textView.Caret.DeleteRightWhiteSpace();
		}

		private bool IsValidRightText(string rightText)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(rightText))
				return true;

			// Keep Unicode-13 White-Space
			char[] whiteSpaceChars = new char[] { '\u0009', '\u000A', '\u000B', '\u000C', '\u000D', '\u0020', '\u0085',
			                                      '\u00A0', '\u1680', '\u2000', '\u2001', '\u2002', '\u2003', '\u2004',
			                                      '\u2005', '\u2006', '\u2007', '\u2008', '\u2009', '\u200A', '\u200B',
			                                      '\u2028', '\u2029', '\u3000', '\uFEFF' };

			// Only trailing whitespace is trimmed, so a leading space or tab stays the first
			// character; the list below accepts both.
			string trimmedRightText = rightText.TrimEnd(whiteSpaceChars);
			if (trimmedRightText.Length == 0)
				return true;

			char ch = trimmedRightText[0];
			// With typecast parens allowed, identifier text to the right is accepted; "(x)" can
			// wrap an existing x.
			if (Settings.AllowTypecastParens && IsIdentifierChar(ch))
				return true;

			// Right text "+ 1" starts with '+', which is not listed, so no closer is inserted.
			char[] validthStartChars = new char[] { '.', ',', '(', ')', '[', ']', ';', ' ', '\t' };

			foreach (char validStartChar in validthStartChars)
				if (validStartChar == ch)
					return true;
			return false;

		}
		private bool CheckSmartBrackets(TextViewCaret caret)
		{
			if (!Settings.BracketsEnabled || !Settings.AutoBrackets)
				return false;
			string leftText, rightText;
			caret.GetSurroundingText(out leftText, out rightText);

			// The caret must either close a balance across both sides or sit where each side is
			// balanced on its own.
			if (!InsideBrackets(leftText, rightText) && !OutsideBrackets(leftText, rightText))
				return false;

			return IsValidRightText(rightText);
		}
		private bool CheckSmartParens(TextViewCaret caret)
		{
			if (!Settings.ParensEnabled || !Settings.AutoParens)
				return false;
			string leftText, rightText;
			caret.GetSurroundingText(out leftText, out rightText);

			// With typecasts disallowed, an identifier character right of the caret blocks the
			// closer before any balance check.
			if (!Settings.AllowTypecastParens && IsIdentifierChar(SolriNex.StrUtil.FirstChar(rightText)))
				return false;

			if (!InsideParens(leftText, rightText) && !OutsideParens(leftText, rightText))
				return false;

			return IsValidRightText(rightText);
		}
		private bool CheckSmartSemiColon(TextViewCaret caret)
		{
			// Quick exit if the options have the feature turned off
			if (!Settings.SmartParensSemiColon && !Settings.SmartBracketsSemiColon)
				return false;
			// Semicolons inside a for header or an expression-bodied lambda stay where they are
			// typed.
			if (InForLoop || InSingleLineLambdaExpression)
				return false;
			string leftText, rightText;
			caret.GetSurroundingText(out leftText, out rightText);
			switch (SolriNex.StrUtil.FirstChar(rightText.TrimStart(' ', '\t')))
			{
				case ')':
				case ']':
					// The trimmed first character picks which of the two options applies.
					if (SolriNex.StrUtil.FirstChar(rightText.TrimStart()) == ')' && !Settings.SmartParensSemiColon)
						return false;
					if (SolriNex.StrUtil.FirstChar(rightText.TrimStart()) == ']' && !Settings.SmartBracketsSemiColon)
						return false;
					return true;
				default:
					return false;
			}
		}
		private bool MoveCaretAfterChar(char ch)
		{
			TextView textView = SolriNex.TextViews.Active;
			if (textView == null)
				return false;
			// Searches the rest of the line, not just the adjacent character.
			string right = textView.Caret.RightText;
			if (string.IsNullOrEmpty(right))
				return false;
			for (int i = 0; i < right.Length; i++)
			{
				if (right[i] == ch)
				{
					textView.Caret.MoveRight(i + 1);
					return true;
				}
			}
			return false;
		}
		private void MoveCaretAfterChars(char[] chs)
		{
			TextView textView = SolriNex.TextViews.Active;
			if (textView == null)
				return;
			int column = 0;
			// Trailing blanks are trimmed first, so the caret never runs into the line's trailing
			// whitespace. Right text ") ]  " trims to ") ]" and the caret moves 3.
			string text = textView.Caret.RightText.TrimEnd(' ', '\t');
			for (; column < text.Length; column++)
				if (!SolriNex.StrUtil.CharIn(text[column], chs))
					break;
			textView.Caret.MoveRight(column);
		}
		private void LoadSettings()
		{
			// The storage object is disposed once the settings are read.
			using (DecoupledStorage store = OptSmartExpressions.Storage)
			{
				Settings.Load(store);
			}
		}
		private bool IsIdentifierChar(char ch)
		{
			return Char.IsLetterOrDigit(ch) || ch == '_';
		}
		#region Brackets and Parentheses Utility Functions
		/// <summary>
		/// Each '[' counts -1 and each ']' counts +1; "a[b[c]" scores -1.
		/// </summary>
		private int BracketScore(string text)
		{
			int retval = 0;
			for (int i = 0; i < text.Length; i++)
				if (text[i] == '[')
					retval -= 1;
				else
					if (text[i] == ']')
						retval += 1;
			return retval;
		}
		private bool InsideBrackets(string left, string right)
		{
			// Left "x[" scores -1 and right "]" scores +1; the sum of 0 means the caret sits
			// inside a matched pair.
			return BracketScore(left) + BracketScore(right) == 0;
		}
		private bool InsideParens(string left, string right)
		{
			return ParenScore(left) + ParenScore(right) == 0;
		}
		private bool OutsideBrackets(string left, string right)
		{
			// Each side must be balanced by itself, as at a point outside any bracket.
			return BracketScore(left) == 0 && BracketScore(right) == 0;
		}
		private bool OutsideParens(string left, string right)
		{
			return ParenScore(left) == 0 && ParenScore(right) == 0;
		}
		/// <summary>
		/// The same counting as BracketScore, applied to '(' and ')'.
		/// </summary>
		private int ParenScore(string text)
		{
			int retval = 0;
			for (int i = 0; i < text.Length; i++)
				if (text[i] == '(')
					retval -= 1;
				else
					if (text[i] == ')')
						retval += 1;
			return retval;
		}
		#endregion

		private void ctxJustInsertedClosingBracket_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			ea.Satisfied = _JustInsertedClosingBracket;
		}

		private void ctxJustInsertedClosingParen_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			ea.Satisfied = _JustInsertedClosingParen;
		}

		private void ctxInsertedClosingBracketOnThisLine_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			// A closer inserted on this keystroke also counts as inserted on this line.
			ea.Satisfied = _InsertedClosingBracketOnThisLine || _JustInsertedClosingBracket;
		}

		private void ctxInsertedClosingParenOnThisLine_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			ea.Satisfied = _InsertedClosingParenOnThisLine || _JustInsertedClosingParen;
		}

		private void SmartExpressionsPlugIn_LineChangesCommitted(EnvDTE.TextPoint startPoint, EnvDTE.TextPoint endPoint, LineChangedHints hint)
		{
			// Any committed line change clears both on-this-line flags.
			this._InsertedClosingBracketOnThisLine = false;
			this._InsertedClosingParenOnThisLine = false;
		}

		private bool InForLoop
		{
			get 
			{
				// "for (int i = 0" has ' ' at index 3 and qualifies; "foreach(" has 'e' there and
				// does not. The prefix test ignores case.
				string sLeft = SolriNex.Caret.LeftText.Trim();
				bool validForInColumns = false;
				if (sLeft.Length > 3)
				{
					char ch = sLeft[3];
					if (ch == ' ' || ch == '(')
						validForInColumns = true;
				}
				if (sLeft.ToLower().StartsWith("for"))
					return validForInColumns;
				return false;
			}
		}
		// A lambda whose body is an expression stands on one line: its operator is left of the
		// caret, and no block is opened after it.
		private bool InSingleLineLambdaExpression
		{
			get
			{
				string sLeft = SolriNex.Caret.LeftText;
				// For "x => x.Foo(", "=>" is found and no '{' follows it, so the property is true.
				int arrow = sLeft.LastIndexOf("=>");
				return arrow >= 0 && sLeft.IndexOf('{', arrow) < 0;
			}
		}
		// Are the exactly surrounded by empty [], ignoring whitespace?
		private bool InsideEmptyBrackets
		{
			get 
			{
				string left, right;
				SolriNex.Caret.GetSurroundingText(out left, out right);
				// Trimming lets "[  |  ]" count as empty; the balance check then runs on the
				// trimmed text.
				left = left.Trim();
				right = right.Trim();
				if (SolriNex.StrUtil.LastChar(left) != '[')
					return false;
				if (SolriNex.StrUtil.FirstChar(right) != ']')
					return false;
				if (!InsideBrackets(left, right))
					return false;
				return true;
			}
		}
		// Are the exactly surrounded by empty (), ignoring whitespace?
		private bool InsideEmptyParens
		{
			get 
			{
				string left, right;
				SolriNex.Caret.GetSurroundingText(out left, out right);
				// Trimming lets "(  |  )" count as empty; the balance check then runs on the
				// trimmed text.
				left = left.Trim();
				right = right.Trim();
				if (SolriNex.StrUtil.LastChar(left) != '(')
					return false;
				if (SolriNex.StrUtil.FirstChar(right) != ')')
					return false;
				if (!InsideParens(left, right))
					return false;
				return true;
			}
		}
		public SmartExpressionsSettings Settings
		{
			get
			{
				// Created on first use, so it is never null, even before LoadSettings runs.
				if (_Settings == null)
					_Settings = new SmartExpressionsSettings();
				return _Settings;
			}
		}
		public bool SmartExpressionsEnabled
		{
			get 
			{ 
				// Requires a supported language and at least one of the paren or bracket features.
				return _Enabled && (Settings.ParensEnabled || Settings.BracketsEnabled);
			}
		}
		private void ClearState()
		{
			// Resets the state and the just-inserted flags; the on-this-line flags are left for
			// LineChangesCommitted.
			_State = SmartExpressionState.RestState;
			_JustInsertedClosingParen = false;
			_JustInsertedClosingBracket = false;
		}
		private void SmartExpressionsPlugIn_DocumentClosing(DocumentEventArgs ea)
		{
			if (!SmartExpressionsEnabled)
				return;

			ClearState();
		}
	}
}
