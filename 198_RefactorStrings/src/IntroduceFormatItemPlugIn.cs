/*
 * Adds an "Introduce Format Item" refactoring: the user selects part of a string literal, and that
 * text becomes a format item like {1}, with the selected text moved out as a separate
 * String.Format argument. The refactoring provider raises events in order: CheckAvailability
 * validates the selection and records it, PreparePreview builds the replacement and paints a
 * preview, HidePreview removes it, and Apply writes the new code into the document. If the literal
 * already sits inside a String.Format call, that call is rewritten in place with the next free
 * index. Otherwise a new String.Format call replaces the literal and uses index {0}. Several
 * fields carry state from one event to the next, so the events must fire in that order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Constants;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core.Options;

namespace Refactor_Strings
{
	/// <summary>
	/// Hosts one refactoring provider whose events all route to the private handlers below; the
	/// plug-in keeps per-invocation state in fields rather than in the event arguments.
	/// </summary>
	public class IntroduceFormatItemPlugIn : StandardPlugIn
	{
		/// <summary>
		/// Created and wired to the four event handlers in InitializeComponent, so it is null until
		/// that method has run.
		/// </summary>
		DevExpress.Refactor.Core.RefactoringProvider rpIntroduceFormatItem;
		private IContainer components = null;
		public IntroduceFormatItemPlugIn()
		{
			// Required by DX2 Designer support
			InitializeComponent();
			// Must follow InitializeComponent, because the provider whose text it sets is created
			// there.
			LoadUserInterfaceText();
		}

		#region Custom Fields
		/// <summary>
		/// Cached lazily by the TextDocument property and cleared by InitializeFields on every
		/// availability check, so each invocation reads the document that is active at that time.
		/// </summary>
		private TextDocument _TextDocument = null;
		private ElementBuilder _ElementBuilder = null;
		/// <summary>
		/// Absolute document offset where the selection starts; IntroduceFormatItem sets it, and
		/// GetSelectedTextStartIndex reads it to locate the selection inside the literal.
		/// </summary>
		private int _SelectionStartOffset = 0;
		/// <summary>
		/// Guards the paint subscription so that repeated PreparePreview calls attach the handler
		/// once, and HidePreview detaches it once.
		/// </summary>
		private bool _HandlingEditorForegroundPaint = false;
		/// <summary>
		/// Generated code for the replacement element, shown in the preview window.
		/// </summary>
		string _StringFormatCode = string.Empty;
		/// <summary>
		/// Range that the refactoring will replace: the whole parent String.Format call, or just
		/// the literal. The preview strikes this range through and invalidates it.
		/// </summary>
		SourceRange _ActiveReplaceRange = SourceRange.Empty;
		/// <summary>
		/// Set as a side effect of IsValidSelection during CheckAvailability and read later by
		/// CutSelectedString, so a new String.Format call depends on an earlier availability check.
		/// </summary>
		SourceRange _SelectionRange = SourceRange.Empty;
		CodePreviewWindow _CodePreviewWindow = null;
		#endregion
		#region LoadUserInterfaceText
		public void LoadUserInterfaceText()
		{
			// Replaces the "$"-prefixed designer text with strings from the UI resources.
			rpIntroduceFormatItem.DisplayName = DevExpress.Refactor.Core.UI.IntroduceFormatItem.Name;
			rpIntroduceFormatItem.Description = DevExpress.Refactor.Core.UI.IntroduceFormatItem.Description;
			rpIntroduceFormatItem.ActionHintText = DevExpress.Refactor.Core.UI.IntroduceFormatItem.ActionHintText;
		}
		#endregion
		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required by designer support - do not modify
		/// the following code
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpIntroduceFormatItem = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceFormatItem)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpIntroduceFormatItem
			// 
			this.rpIntroduceFormatItem.ActionHintText = "$Introduce Format Item";
			this.rpIntroduceFormatItem.AutoActivate = true;
			this.rpIntroduceFormatItem.AutoUndo = true;
			this.rpIntroduceFormatItem.Description = "$Introduces a new format item to the string (e.g., \"{0}\", \"{1}\", \r\netc.) which represents the selected text, and if necessary creates a new String.Format call to surround the string. The selected text is moved out to become an argument to String.Format.";
			this.rpIntroduceFormatItem.ProviderName = "Introduce Format Item";
			this.rpIntroduceFormatItem.Register = true;
			this.rpIntroduceFormatItem.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceFormatItem_CheckAvailability);
			this.rpIntroduceFormatItem.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceFormatItem_PreparePreview);
			this.rpIntroduceFormatItem.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpIntroduceFormatItem_HidePreview);
			this.rpIntroduceFormatItem.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceFormatItem_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceFormatItem)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		#region Custom Methods and Functions
		/// <summary>
		/// Converts the selection into indices within the literal's contents. The extra -1 skips
		/// the opening quote. Example: literal starting at offset 10, selection from 13 to 16,
		/// gives FormatItem(2, 5, 0).
		/// </summary>
		private FormatItem GetSelectionItemPoint(TextViewSelection selection, PrimitiveExpression active)
        {
            if (selection == null || active == null)
            {
                return FormatItem.Empty;
            }

			int activeElementOffset = active.Range.Start.Offset;
			int selectedTextEndOffset = selection.LogicalRange.End.Offset;
			int selectedTextStartOffset = selection.LogicalRange.Start.Offset;
			return new FormatItem(selectedTextStartOffset - activeElementOffset - 1, selectedTextEndOffset - activeElementOffset - 1, 0);
		}
		/// <summary>
		/// Treats the selection as touching an existing format item if either range contains the
		/// other, so a selection inside "{0}" or one wrapping it both count.
		/// </summary>
		private bool SelectionContainsArguments(ArrayList arguments, TextViewSelection selection, PrimitiveExpression active)
        {
            if (arguments == null || arguments.Count == 0 || selection == null || active == null)
            {
                return false;
            }

			bool result = false;
			FormatItem selectionItem = GetSelectionItemPoint(selection, active);
			foreach (FormatItem item in arguments)
			{
				if(item.Contains(selectionItem) || selectionItem.Contains(item))
				{
					result = true;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Returns true when there is no parent String.Format call, since there are then no
		/// existing format items to overlap.
		/// </summary>
		private bool ArgumentsNotSelected(TextViewSelection selection, PrimitiveExpression active)
		{
			if (selection == null || active == null)
				return false;
			LanguageElement parentMethodCall = GetParentStringFormatMethodCall(active);
			if(parentMethodCall == null)
				return true;
			string formatArgument = GetStringFormatArgument(parentMethodCall);
			ArrayList arguments = FormatItemUtils.GetAllStringFormatArguments(formatArgument);
			return !SelectionContainsArguments(arguments, selection, active);
		}
		/// <summary>
		/// The strict comparisons require the selection to lie inside the literal's range without
		/// touching its start or end. This also stores the selection range for later use when the
		/// refactoring is applied.
		/// </summary>
		private bool IsValidSelection(TextViewSelection selection, PrimitiveExpression active)
		{
			if (selection == null || active == null)
			{
				return false;
			}

			if(selection.Exists == false)
			{
				return false;
			}
			SourceRange stringTextRange = active.Range;
			_SelectionRange = selection.LogicalRange;
			return 
				_SelectionRange.Start > stringTextRange.Start &&
				_SelectionRange.End < stringTextRange.End 
				&& ArgumentsNotSelected(selection, active);
		}
		/// <summary>
		/// Checks both selection edges, measured from the literal's start, so that neither edge
		/// cuts through a token that must stay whole.
		/// </summary>
		private bool IsCorrectSelection(LanguageElement active, SourceRange selection)
		{
			if(active == null)
				return false;
			string activeElementValue = active.Name;
			bool isVerbatim = StringHelper.IsVerbatimString(activeElementValue);
			int selectionStartIndex = selection.Start.Offset - active.Range.Start.Offset;
			int selectionEndIndex = selection.End.Offset - active.Range.Start.Offset;
			return 
				IsValidSplitString(activeElementValue, selectionStartIndex, isVerbatim) && 
				IsValidSplitString(activeElementValue, selectionEndIndex, isVerbatim);
		}

		/// <summary>
		/// Rejects a split position inside a format item, between the doubled quotes of a verbatim
		/// string, or inside an escape sequence. The escape check is skipped for verbatim strings
		/// and for Basic, whose literals have no backslash escapes.
		/// </summary>
		private bool IsValidSplitString(string stringValue, int position, bool isVerbatim)
		{
			if(StringHelper.IsSplitFormatItem(stringValue, position))
				return false;
			if(isVerbatim && StringHelper.IsSplitDoubleQuotes(stringValue, position))
				return false;
			if(!isVerbatim && !SolriNex.Language.IsBasic && StringHelper.IsSplitEscapeSequence(stringValue, position))
				return false;
			return true;
		}

		/// <summary>
		/// Checks run from cheapest to most specific. Any failure returns None.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			PrimitiveExpression active = ea.Element as PrimitiveExpression;
			if(!FormatItemUtils.IsValidExpressionType(active))
			{
				return RefactoringAvailability.None;
			}
			LanguageElement parentMethodCall = GetParentStringFormatMethodCall(active);
			// A parent String.Format call whose format-string argument cannot be located cannot be
			// rewritten, so the refactoring is hidden.
			if(parentMethodCall != null && GetStringFormatArgumentElement(parentMethodCall) == null)
			{
				return RefactoringAvailability.None;
			}
			if(!IsValidSelection(ea.TextView.Selection, active))
			{
				return RefactoringAvailability.None;
			}
			if(!IsCorrectSelection(active, ea.SelectionRange))
			{
				return RefactoringAvailability.None;
			}
			// Literals in attribute sections and embedded conditional statements are excluded.
			if(active.GetParent(LanguageElementType.AttributeSection)!= null)
			{
				return RefactoringAvailability.None;
			}
			if(active.GetParent(LanguageElementType.EmbeddedConditionalStatement)!= null)
			{
				return RefactoringAvailability.None;
			}
			return RefactoringAvailability.Available;
		}
		/// <summary>
		/// The parent can be either a statement-level MethodCall or a MethodCallExpression. Both
		/// take the selected text as a new final argument, marked as selected.
		/// </summary>
		private void AddNewArgumentToStringFormat(LanguageElement parentMethodCall, string selectedText, bool isVerbatim)
		{
			if(parentMethodCall == null || SolriNex.StrUtil.IsNullOrEmpty(selectedText))
				return;
			if(parentMethodCall is MethodCall)
				(parentMethodCall as MethodCall).Arguments.Add(ConvertToStringExpression(selectedText, isVerbatim, true));
			else
				(parentMethodCall as MethodCallExpression).Arguments.Add(ConvertToStringExpression(selectedText, isVerbatim, true));
		}

		/// <summary>
		/// Scans forward from index, stopping at the first brace. Example: "a{b}c" from index 2
		/// meets '}' and returns true, while "a{b{c}" from index 2 meets '{' first and returns
		/// false.
		/// </summary>
		private bool ClosingBraceFollowsAfter(string formatArgument, int index)
		{
			if(SolriNex.StrUtil.IsNullOrEmpty(formatArgument))
				return false;
			if(formatArgument.Length < index)
				return false;
			for(int i = index; i < formatArgument.Length; i++)
			{
				if(formatArgument[i] == '{')
					return false;
				if(formatArgument[i] == '}')
					return true;
			}
			return false;
		}

		/// <summary>
		/// Doubles the braces of any text that looks like a complete "{...}" pair, so that existing
		/// brace text stays literal once the string becomes a format string. Example: "x{0}y"
		/// becomes "x{{0}}y", while "a{b" and a lone "a}b" are copied unchanged.
		/// </summary>
		private string ConvertArgumentsIfExist(string formatArgument)
		{
			string result = string.Empty;
			if(SolriNex.StrUtil.IsNullOrEmpty(formatArgument))
				return result;
			bool hasFormatArgument = false;
			for(int i = 0; i < formatArgument.Length; i++)
			{
				char currentChar = formatArgument[i];
				if(currentChar == '{')
				{
					if(ClosingBraceFollowsAfter(formatArgument, i + 1))
					{
						result += "{{";
						hasFormatArgument = true;
					}
					else
					{
						result += "{";
						hasFormatArgument = false;
					}
				}
				else if(currentChar == '}')
				{
					// A '}' is doubled only when it closes a '{' that was doubled before it.
					if(hasFormatArgument != false)
					{
						result += "}}";
						hasFormatArgument = false;
					}
					else
					{
						result += currentChar;
					}
				}
				else
				{
					result += currentChar;
				}
			}
			return result;
		}

		/// <summary>
		/// Cuts the selected text out of an existing format string and puts the next unused index
		/// in its place. Example: "Hi {0} there" with "there" selected at index 7 gives "Hi {0} "
		/// and "", and the result is "Hi {0} {1}".
		/// </summary>
		private void ConvertFormatArgument(ref string formatArgument, PrimitiveExpression active, string selectedText, out bool isVerbatim)
		{
			isVerbatim = false;
			if(active == null || SolriNex.StrUtil.IsNullOrEmpty(selectedText))
				return;
			isVerbatim = FormatItemUtils.IsVerbatimString(active);
			// One above the highest index already used, or 0 when the string has no format items,
			// since GetTopParameterIndex returns -1.
			int index = GetTopParameterIndex(formatArgument) + 1;
			int selectionStartIndex = GetSelectedTextStartIndex(active, active.Range.Start.Offset, out isVerbatim);
			if(selectionStartIndex < 0)
				return;
			string firstPart = formatArgument.Substring(0, selectionStartIndex);
			string secondPart = formatArgument.Substring(selectionStartIndex + selectedText.Length);
			formatArgument = GetFormatArgument(firstPart, secondPart, index);
		}

		/// <summary>
		/// Order matters: the format argument is replaced before the new argument is appended, and
		/// both change parentMethodCall in place.
		/// </summary>
		private void ConvertMethodCall(ref LanguageElement parentMethodCall, string formatArgument, string selectedText, bool isVerbatim)
		{
			if(parentMethodCall == null || SolriNex.StrUtil.IsNullOrEmpty(formatArgument) || SolriNex.StrUtil.IsNullOrEmpty(selectedText))
				return;
			ReplaceFormatArgument(parentMethodCall, formatArgument, isVerbatim);
			AddNewArgumentToStringFormat(parentMethodCall, selectedText, isVerbatim);
		}

		/// <summary>
		/// Returns the same call node, now edited, so that the caller can generate text for it and
		/// put it over the original call's range.
		/// </summary>
		private LanguageElement ConvertStringFormatMethodCall(LanguageElement parentMethodCall, PrimitiveExpression active, string selectedText)
		{
            if (parentMethodCall == null || active == null || SolriNex.StrUtil.IsNullOrEmpty(selectedText))
            {
                return null;
            }

            string formatArgument = GetStringFormatArgument(parentMethodCall);
			if(SolriNex.StrUtil.IsNullOrEmpty(formatArgument))
				return null;
			bool isVerbatim;
			ConvertFormatArgument(ref formatArgument, active, selectedText, out isVerbatim);
			ConvertMethodCall(ref parentMethodCall, formatArgument, selectedText, isVerbatim);
			return parentMethodCall;
		}

		private DevExpress.SolriNex.StructuralParser.Expression ConvertToStringExpression(string text)
		{
			return FormatItemUtils.ConvertToStringExpression(text, false, false);
		}

		private DevExpress.SolriNex.StructuralParser.Expression ConvertToStringExpression(string text, bool isVerbatim, bool isSelected)
		{
			return FormatItemUtils.ConvertToStringExpression(text, isVerbatim, isSelected);
		}

		/// <summary>
		/// Reads the literal's source text, then drops a leading '@' for verbatim strings before
		/// the quotes are removed.
		/// </summary>
		private string GetActiveValue(PrimitiveExpression active)
		{
			if(active == null)
				return string.Empty;
			string value = TextDocument.GetText(active.Range);
			if(FormatItemUtils.IsVerbatimString(active))
				value = value.Substring(1);
			return SolriNex.StrUtil.RemoveQuotes(value);
		}

		/// <summary>
		/// The "{{" and "}}" in the pattern produce literal braces around the index. Example:
		/// ("Hello ", "!", 1) gives "Hello {1}!". A null part gives an empty string.
		/// </summary>
		private string GetFormatArgument(string firstPart, string secondPart, int index)
		{
			if(firstPart == null || secondPart == null)
				return string.Empty;
			return string.Format("{0}{{{1}}}{2}", firstPart, index, secondPart);
		}

		/// <summary>
		/// Splits possibly multiline text into the parts before and after the selection. Line
		/// numbers are 1-based and relative to the text's first line. On that first line the index
		/// is measured from the text's start offset. On later lines the point's Offset counts from
		/// 1 at the line start, hence the -1. Example: text starting at offset 11 and selection
		/// starting at offset 14 on the same line gives startIndex 3.
		/// </summary>
		private void CutSelectedString(string text, out string stringBeforeSelect, out string stringAfterSelect, SourceRange selection, SourceRange textRange)
		{
			SourcePoint selectionFirstCharacter = selection.Start;
			SourcePoint selectionLastCharacter = selection.End;
			SourcePoint textFirstCharacter = textRange.Start;
			int startLineOffset = selectionFirstCharacter.Line - textFirstCharacter.Line + 1;
			int endLineOffset = selectionLastCharacter.Line - textFirstCharacter.Line + 1;
			int startIndex = startLineOffset > 1 ? selectionFirstCharacter.Offset - 1 : selectionFirstCharacter.Offset - textFirstCharacter.Offset;
			int endIndex = endLineOffset > 1 ? selectionLastCharacter.Offset - 1 : selectionLastCharacter.Offset - textFirstCharacter.Offset;
			
			//LineOffset is setted in order to get first N lines correctly
			stringBeforeSelect = string.Empty;
			for(int i = 1; i < startLineOffset; i++)
				stringBeforeSelect += SolriNex.StrUtil.GetLineText(text, i);
			string lineBeforeSelect = SolriNex.StrUtil.GetLineText(text, startLineOffset);
			stringBeforeSelect += lineBeforeSelect.Substring(0, startIndex);

			string lineAfterSelect = SolriNex.StrUtil.GetLineText(text, endLineOffset);
			stringAfterSelect = lineAfterSelect.Substring(endIndex);
			for(int i = endLineOffset + 1; i <= SolriNex.StrUtil.CountLines(text); i ++)
				stringAfterSelect += SolriNex.StrUtil.GetLineText(text, i);
		}
		/// <summary>
		/// Narrows the literal's range to its contents. Example: "abc" spanning offsets 10 to 15
		/// becomes 11 to 14, and @"abc" spanning 10 to 16 becomes 12 to 15.
		/// </summary>
		private SourceRange GetRangeValue(PrimitiveExpression active, bool isVerbatim)
		{
			SourceRange range = active.Range;
			range.Start.Offset += isVerbatim ? 2 : 1;
			range.End.Offset -= 1;
			return range;
		}
		/// <summary>
		/// Builds the format string for a new String.Format call. Text around the selection has its
		/// existing brace pairs escaped, and the selection becomes {0}. Example: "Hello World" with
		/// "World" selected gives "Hello {0}".
		/// </summary>
		private string GetNewStringFormatArgument(PrimitiveExpression active, string selectedText, out bool isVerbatim)
		{
			isVerbatim = StringHelper.IsVerbatimString(active.Name);
			if(active == null || SolriNex.StrUtil.IsNullOrEmpty(selectedText))
				return string.Empty;
			string activeValue = GetActiveValue(active);
			int selectionStartIndex = GetSelectedTextStartIndex(active, active.Range.Start.Offset, out isVerbatim);
			// When no selection position can be found, the literal's contents are returned
			// unchanged.
			if(selectionStartIndex == -1)
				return activeValue;

			SourceRange range = GetRangeValue(active, isVerbatim);	
			string stringBeforeSelect;
			string stringAfterSelect;
			CutSelectedString (activeValue, out stringBeforeSelect, out stringAfterSelect, _SelectionRange, range);
			stringBeforeSelect = ConvertArgumentsIfExist(stringBeforeSelect);
			stringAfterSelect = ConvertArgumentsIfExist(stringAfterSelect);
			return GetFormatArgument(stringBeforeSelect, stringAfterSelect, 0);
		}

		/// <summary>
		/// Produces a call of the form String.Format(format, "selected text"). Both arguments keep
		/// the literal's verbatim form.
		/// </summary>
		private MethodCallExpression GetNewStringFormatMethodCall(PrimitiveExpression active, string selectedText)
		{
            if (active == null || SolriNex.StrUtil.IsNullOrEmpty(selectedText))
            {
                return null;
            }

            bool isVerbatim;
			string methodCallName = GetStringFormatMethodCallName();
			MethodCallExpression newElement = ElementBuilder.BuildMethodCallExpression(methodCallName);
			string formatArgument = GetNewStringFormatArgument(active, selectedText, out isVerbatim);
			newElement.Arguments.Add(ConvertToStringExpression(formatArgument, isVerbatim, false));
			newElement.Arguments.Add(ConvertToStringExpression(selectedText, isVerbatim, true));
			return newElement;
		}

		/// <summary>
		/// Parses an index from the text that follows an opening brace, using 0 as the fallback
		/// value.
		/// </summary>
		private int GetParameterIndex(string formatArgument)
		{
			int defaultValue = 0;
			if(SolriNex.StrUtil.IsNullOrEmpty(formatArgument))
				return defaultValue;
			return FormatItemUtils.ParseStringForInterger(formatArgument, defaultValue);
		}

		private LanguageElement GetParentStringFormatMethodCall(PrimitiveExpression active)
		{
			return FormatItemUtils.GetParentStringFormatMethodCall(active);
		}

		private string GetSelectedText(TextViewSelection selection)
		{
			if(selection == null)
				return string.Empty;
			return TextDocument.GetText(selection.LogicalRange);
		}

		/// <summary>
		/// Converts the stored absolute selection offset into an index within the literal's
		/// contents. Example: selection at 14 and literal at 10 gives 3, and 2 for a verbatim
		/// literal, which has an extra '@'.
		/// </summary>
		private int GetSelectedTextStartIndex(PrimitiveExpression active, int activeElementOffset, out bool isVerbatim)
		{
			isVerbatim = false;
			int selectionStartIndex = _SelectionStartOffset - activeElementOffset - 1;
			if(active == null)
				return selectionStartIndex;
			string value = TextDocument.GetText(active.Range);
			isVerbatim = FormatItemUtils.IsVerbatimString(value);
			return isVerbatim 
				? selectionStartIndex - 1 
				: selectionStartIndex;
		}

		private string GetStringFormatArgument(LanguageElement parentMethodCall)
        {
            bool isVerbatim;
            return FormatItemUtils.GetStringFormatArgument(parentMethodCall, out isVerbatim);
        }

		private PrimitiveExpression GetStringFormatArgumentElement(LanguageElement parentMethodCall)
		{
			return FormatItemUtils.GetStringFormatArgumentElement(parentMethodCall);
		}

		/// <summary>
		/// Uses the active language's type access operator; for example, "." gives "String.Format".
		/// </summary>
		private string GetStringFormatMethodCallName()
		{
			return string.Format("String{0}Format", SolriNex.Language.TypeAccessOperator);
		}

		/// <summary>
		/// Returns the highest index found after any '{' that is not immediately followed by
		/// another '{' and is not the last character. Returns -1 when no index is found. Example:
		/// "{0} and {2}" gives 2.
		/// </summary>
		private int GetTopParameterIndex(string formatArgument)
		{
			int result = -1;
			if(SolriNex.StrUtil.IsNullOrEmpty(formatArgument))
				return result;
			for(int i = 0; i < formatArgument.Length; i++)
			{
				char charValue = formatArgument[i];
				char nextCharValue = i + 1 < formatArgument.Length 
					? formatArgument[i + 1]
					: char.MinValue;
				if(charValue == '{' && nextCharValue != '{' && i + 1 < formatArgument.Length)
				{
					int parameterIndex = GetParameterIndex(formatArgument.Substring(i + 1));
					if(parameterIndex > result)
						result = parameterIndex;
				}
			}
			return result;
		}

		private bool ParentCallIsStringFormat(PrimitiveExpression active)
		{
			if(active == null)
				return false;
			return GetParentStringFormatMethodCall(active) != null;
		}

		/// <summary>
		/// Empty text leaves the document untouched. The start point is cloned before the deletion
		/// so that the insertion lands where the removed text began.
		/// </summary>
		private void ReplaceDocumentText(SourceRange range, string text)
		{
			if(SolriNex.StrUtil.IsNullOrEmpty(text))
				return;
			SourcePoint startPoint = range.Start.Clone();
			TextDocument.DeleteText(range);
			StringHelper.InsertText(text, TextDocument, startPoint);
		}

		private void ReplaceFormatArgument(LanguageElement parentMethodCall, string formatArgument, bool isVerbatim)
		{
			if(parentMethodCall == null || SolriNex.StrUtil.IsNullOrEmpty(formatArgument))
				return;
			LanguageElement activeArgumentElement = GetStringFormatArgumentElement(parentMethodCall);
			parentMethodCall.ReplaceDetailNode(activeArgumentElement, ConvertToStringExpression(formatArgument, isVerbatim, false));
		}

		private void ReplaceSourceElement(SourceRange range, LanguageElement element)
		{
			string text = SolriNex.Language.GenerateElement(element);
			ReplaceDocumentText(range, text);
		}

		/// <summary>
		/// Chooses between two paths. Inside String.Format, the whole call is rewritten and
		/// replaced. Otherwise only the literal is replaced by a new call. The selection start must
		/// be recorded before either path runs.
		/// </summary>
		private void IntroduceFormatItem(TextViewSelection selection, PrimitiveExpression active, out SourceRange replaceRange, out LanguageElement newElement)
		{
			replaceRange = SourceRange.Empty;
			newElement = null;
			if(selection == null)
				return;
			string selectedText = GetSelectedText(selection);
			_SelectionStartOffset = selection.LogicalRange.Start.Offset;
			if(ParentCallIsStringFormat(active))
			{
				LanguageElement parentMethodCall = GetParentStringFormatMethodCall(active);
				replaceRange = parentMethodCall.Range;
				newElement = ConvertStringFormatMethodCall(parentMethodCall, active, selectedText);
			}
			else
			{
				replaceRange = active.Range;
				newElement = GetNewStringFormatMethodCall(active, selectedText);
			}
		}
		
		/// <summary>
		/// After the text is replaced, a reference to the System namespace is declared so that
		/// String.Format resolves in the edited file.
		/// </summary>
		private void ApplyRefactoring(TextViewSelection selection, PrimitiveExpression active)
		{
			if(selection == null || active == null)
				return;
			SourceRange replaceRange;
			LanguageElement newElement;
			IntroduceFormatItem(selection, active, out replaceRange, out newElement);
			ReplaceSourceElement(replaceRange, newElement);
			SolriNex.Source.DeclareNamespaceReference("System");
		}

		/// <summary>
		/// Runs at the start of each availability check to clear the cached document, the cached
		/// builder and the preview state from any earlier invocation.
		/// </summary>
		private void InitializeFields()
		{
			_TextDocument = null;
			_ElementBuilder = null;
			_StringFormatCode = string.Empty;
			_ActiveReplaceRange = SourceRange.Empty;
			_SelectionRange = SourceRange.Empty;
		}

		private TextDocument TextDocument
		{
			get
			{
				if(_TextDocument == null)
					_TextDocument = SolriNex.Documents.ActiveTextDocument;
				return _TextDocument;
			}
		}
		private ElementBuilder ElementBuilder
		{
			get
			{
				if(_ElementBuilder == null)
					_ElementBuilder = SolriNex.Language.GetActiveElementBuilder();
				return _ElementBuilder;
			}
		}
		#endregion
		#region RefactoringProvider - Resharper-style Refactoring
		/// <summary>
		/// Resets state first, since GetAvailability refills _SelectionRange for the later Apply or
		/// preview.
		/// </summary>
		private void rpIntroduceFormatItem_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}
		private void rpIntroduceFormatItem_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			ApplyRefactoring(ea.TextView.Selection, ea.Element as PrimitiveExpression);
		}
		#endregion
		#region RefactoringChange - VS.NET-style preview
		/// <summary>
		/// Removes caret and block-anchor markers from the generated code so that they do not
		/// appear as text. Any preview window already open is hidden before a new one is placed at
		/// the top of the replace range.
		/// </summary>
		private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea)
		{
			_StringFormatCode = _StringFormatCode.Replace(TextCommands.Caret, string.Empty);
			_StringFormatCode = _StringFormatCode.Replace(TextCommands.BlockAnchor, string.Empty);
			if(_CodePreviewWindow != null)
				_CodePreviewWindow.HidePreview();
			_CodePreviewWindow = new CodePreviewWindow(ea.TextView, _ActiveReplaceRange.Top);
			_CodePreviewWindow.AddCode(_StringFormatCode);
			_CodePreviewWindow.ShowPreview();
		}
		private void rpIntroduceFormatItem_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			SourceRange replaceRange;
			LanguageElement newElement;
			// Recomputes the replacement for display only, without changing the document.
			IntroduceFormatItem(ea.TextView.Selection, ea.Element as PrimitiveExpression, out replaceRange, out newElement);
			if(newElement == null)
				return;
			LanguageElement parentMethodCall = FormatItemUtils.GetParentStringFormatMethodCall(ea.Element as PrimitiveExpression);
			_StringFormatCode = SolriNex.Language.GenerateElement(newElement);
			// Starts with the literal's own range and widens it to the parent String.Format call
			// when there is one, matching what Apply replaces.
			_ActiveReplaceRange = ea.Element.Range;
			if(parentMethodCall != null)
				_ActiveReplaceRange = parentMethodCall.Range;
			if(!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			// Invalidation uses _ActiveReplaceRange, so it must come after that range is set.
			InvalidatePreviews(ea);
			CreateCodePreviewWindow(ea);
		}

		private void rpIntroduceFormatItem_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			if(_CodePreviewWindow != null)
			{
				_CodePreviewWindow.HidePreview();
				_CodePreviewWindow = null;
			}
			if(_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
		}

		/// <summary>
		/// Enlarges the repaint area by two space widths on each side and one line height above and
		/// below, so that marks drawn beside the range are redrawn too.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			int xSpacing = ea.TextView.SpaceWidth * 2;
			int ySpacing = ea.TextView.LineHeight;
			System.Drawing.Rectangle rectangle = ea.TextView.GetRectangleFromRange(_ActiveReplaceRange);
			rectangle.Inflate(xSpacing, ySpacing);
			ea.TextView.Invalidate(rectangle);
		}
		/// <summary>
		/// On each foreground paint, draws an insertion marker at the top of the replace range and
		/// strikes through the text about to be replaced.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			using (InsertSymbol painter = new InsertSymbol())
			{
				painter.TextView = ea.TextView;
				painter.FillColor = RefactorColors.InsertSymbol;
				painter.Point = _ActiveReplaceRange.Top;
				painter.Paint(ea.Graphics);
			}
			using (StrikeThrough painter = new StrikeThrough())
			{
				painter.TextView = ea.TextView;
				painter.FillColor = RefactorColors.StrikeThrough;
				painter.Range = _ActiveReplaceRange;
				painter.Paint(ea.Graphics);
			}
		}
		#endregion
	}
}
