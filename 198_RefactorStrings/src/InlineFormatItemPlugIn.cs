using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;

namespace Refactor_Strings
{
	public partial class InlineFormatItemPlugIn : StandardPlugIn
	{
		#region Data
		// ZenmeRix-generated code...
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
		#endregion

		RefactoringProvider rpInlineFormatItem;

		#region InlineTempPlugIn
		private System.ComponentModel.IContainer components = null;
		#endregion

		#region Members

		TextDocument _TextDocument;
		ElementBuilder _ElementBuilder;
		bool _HandlingEditorForegroundPaint;
		string _StringFormatCode;
		SourceRange _ActiveReplaceRange;
		CodePreviewWindow _CodePreviewWindow;
		private bool _IsVerbatimString;

		public InlineFormatItemPlugIn()
		{
			// InitializeComponent must run first because it creates rpInlineFormatItem, which
			// LoadUserInterfaceText writes to.
			InitializeComponent();
			LoadUserInterfaceText();
		}

		#endregion
		public void LoadUserInterfaceText()
		{
			// These replace the placeholder texts set in InitializeComponent with the localized
			// ones from the Refactor UI resources.
			rpInlineFormatItem.DisplayName = DevExpress.Refactor.Core.UI.InlineFormatItem.Name;
			rpInlineFormatItem.Description = DevExpress.Refactor.Core.UI.InlineFormatItem.Description;
			rpInlineFormatItem.ActionHintText = DevExpress.Refactor.Core.UI.InlineFormatItem.ActionHintText;
		}

		private FormatItem GetSelectionItemPoint(TextViewSelection selection, PrimitiveExpression active)
		{
			if (selection == null || active == null)
				return FormatItem.Empty;

			int activeElementStartOffset = active.Range.Start.Offset;
			int selEnd = selection.LogicalRange.End.Offset;
			int selStart = selection.LogicalRange.Start.Offset;
			int isVerbatim = FormatItemUtils.IsVerbatimString(active) ? 1 : 0;
			// This turns an editor offset into an index within the string content by skipping the
			// opening quote, and the '@' as well for a verbatim literal. For example, with the
			// literal starting at offset 20 and the selection starting at 24, the index is 24 - 20
			// - 1 = 3. For @"..." it is 24 - 20 - 2 = 2.
			int selectedStart = selStart - activeElementStartOffset - 1 - isVerbatim;
			int selectedEnd = selEnd - activeElementStartOffset - 1 - isVerbatim;

			return new FormatItem(selectedStart, selectedEnd, 0);
		}

		private FormatItem GetCaretFormatItemPoint(PrimitiveExpression active, SourcePoint caretPos)
		{
			if (active == null)
				return FormatItem.Empty;

			int caretOffset = caretPos.Offset;
			int startOffset = active.Range.Start.Offset;
			// The 1 skips the opening quote, so the result is an index within the string content.
			// Start and end are the same because a caret is a zero-width point.
			int caretFormatItemStart = (caretOffset - startOffset - 1);

			return new FormatItem(caretFormatItemStart, caretFormatItemStart, 0);
		}

		private bool IsValidArgumentType(PrimitiveExpression active, LanguageElement methodCall, FormatItem arg)
		{
			if (active == null || methodCall == null)
				return false;

			SourceRange argRange = GetArgumentRange(active, arg);
			string argument = TextDocument.GetText(argRange);
			int index = GetArgumentIndex(argument);

			if (index == -1)
				return false;

			Expression methodCallArg = GetMethodCallArgument(methodCall, index);

			if (FormatItemUtils.IsValidExpressionType(methodCallArg as PrimitiveExpression))
				return true;

			return false;
		}

		private bool CaretIsOnValidArgumentItem(ArrayList arguments, PrimitiveExpression active, LanguageElement methodCall, TextViewSelection selection, SourcePoint caretPos)
		{
			if (arguments == null || arguments.Count == 0 || active == null || methodCall == null || selection == null)
				return false;

			FormatItem selectedArgPoint = GetSelectionItemPoint(selection, active);
			FormatItem caretFormatPoint = GetCaretFormatItemPoint(active, caretPos);

			foreach (FormatItem item in arguments)
			{
				bool selectionExists = selection.Exists;
				// With no selection, the caret only has to fall inside a format item. With a
				// selection, the selection must match the item exactly.
				bool isSelectionOnItem = item.Include(caretFormatPoint) && !selectionExists;
				bool isValidSelection = item.Equals(selectedArgPoint) && selectionExists;

				if (isSelectionOnItem || isValidSelection)
				{
					// The type check runs only for a matching item, and the first item that passes
					// decides the result.
					if (IsValidArgumentType(active, methodCall, item))
					{
						return true;
					}
				}
			}

			return false;
		}

		private bool CaretIsOnValidFormatItem(LanguageElement methodCall, PrimitiveExpression active, TextViewSelection selection, SourcePoint caretPos)
		{
			if (methodCall == null || active == null || selection == null)
				return false;

			// This sets _IsVerbatimString as a side effect. ConvertToStringExpression later reads
			// that field, so the verbatim form of the rebuilt literal depends on this call running
			// first.
			string formatArgument = FormatItemUtils.GetStringFormatArgument(methodCall, out _IsVerbatimString);

			if (SolriNex.StrUtil.IsNullOrEmpty(formatArgument))
				return false;

			ArrayList arguments = FormatItemUtils.GetAllStringFormatArguments(formatArgument);

			return CaretIsOnValidArgumentItem(arguments, active, methodCall, selection, caretPos);
		}

		// Determine if refactoring is available given the following conditions:
		// 
		// Text Document
		//  if (someValue > 4)
		//  {
		//		string formatString = String.Format("Return value: {0}", /* caret */value);
		//  }
		//
		// Criteria to satisfy:
		// 1) The caret is located on the literal string portion or on a format item of the string.format argument (e.g., between the associated double quotes or in a format item, {0}, {1}, etc).
		// 2) The active argument should be of type string, int, or double only.
		// 3) The active argument within the method call must have the same value as the format argument it is on.
		private bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, PrimitiveExpression active, LanguageElement methodCall)
		{
			if (selection == null || active == null || methodCall == null)
				return false;

			LanguageElement formatArgument = FormatItemUtils.GetStringFormatArgumentElement(methodCall);

			if (formatArgument == null)
				return false;

			// With the caret inside the format string, the format item under the caret picks the
			// argument. Otherwise the active expression itself is the argument.
			if (formatArgument.Range.Contains(caretPos))
			{
				return CaretIsOnValidFormatItem(methodCall, active, selection, caretPos);
			}
			else
			{
				// Outside the format string, a bare caret on a valid argument is enough. A
				// selection must cover exactly that argument.
				if (!selection.Exists)
					return true;

				return selection.LogicalRange == active.Range;
			}
		}

		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			// Bail if no event args are passed
			if (ea == null)
				return RefactoringAvailability.None;

			// First check if the active expression is a string
			PrimitiveExpression activeExpr = ea.Element as PrimitiveExpression;

			if (!FormatItemUtils.IsValidExpressionType(activeExpr))
				return RefactoringAvailability.None;

			// Returns a clone, so the edits made later while building the replacement never touch
			// the parsed tree.
			LanguageElement methodCall = GetParentStringFormatMethodCall(activeExpr);

			if (methodCall == null)
				return RefactoringAvailability.None;

			// Allow to inline the argument in the format item only if the format item argument is the same as the
			// active element, or if the caret is located on the active expression but not on Text Document or inside
			// parentheses following the String.Format keyword,
			// e.g, 
			// 
			// string str = String.Format("Inline item: {0}", /* carat """ */ foo - bar); // the caret must be inside the
			//                                                                             // string element
			// string formatString = String.Format("Inline item: {0}", /* caret "someText */ foo - bar); // the caret must be after
			//                                                                                           // the opening quote
			// string str = String.Format(   /* caret */ "Inline item: {0}", foo);   // the caret is placed before
			//                                                                         // the string element
			if (IsValidSelection(ea.TextView.Selection, ea.Caret, activeExpr, methodCall))
				return RefactoringAvailability.Smart;

			return RefactoringAvailability.None;
		}

		// e.g., "Inline item: {0}{zeroth argument}{1}{first argument}{2}{second argument}" ->
		//       "Inline item: {0}{zeroth argument}{1}{first argument}{2}"
		private void DescreaseFormatItemIndex(ref string newFormatArgument, FormatItem item)
		{
			string start = newFormatArgument.Substring(0, item.Start);
			string end = newFormatArgument.Substring(item.End);

			int newIndex = item.Index - 1;
			// In the format string, "{{" and "}}" produce literal braces, so this writes "{n}"
			// around the lowered index. For example, item {2} becomes {1}.
			newFormatArgument = String.Format("{0}{{{1}}}{2}", start, newIndex, end);
		}

		// e.g., "Inline item: {0}{zeroth argument}{1}{first argument}{2}{second argument}" ->
		//       "Inline item: {zeroth argument}{first argument}{second argument}"
		//
		//	NOTE: we need to descrease the index by 1 for each paired (opening and closing)
		//		  curly braces format item that has a value greater than the selected/inlined index. The
		//        reason for this is that we need decrease the index
		//        for items on the right side of the inlined item since we are not using the inlined item 
		//        anymore.
		//        e.g., Inline index {1}
		//		  "Inline item: {0}{zeroth argument}{1}{first argument}{2}{second argument}" ->
		//		             "Inline item: {1}{zeroth argument}{2}{first argument}{3}{second argument}"
		//				  - "Inline item: {1}{zeroth argument}{1}{first argument}{2}{second argument}" <- need to remove
		//				  - "Inline item: {1}{zeroth argument}{2}{first argument}{1}{second argument}" <- need to remoce
		//				  - "Inline item: {1}{zeroth argument}{1}{first argument}{1}{second argument}" <- need to remove
		//				  
		//		Keyword:  string formatString = String.Format( /* verbatim string */
		//                                      @"this is the {0}{name}{1} {0}{last}{1} that will be formatted.", "foo", "bar");
		//		  		-> @"this is the {foo} {0}{last}{1} that will be formatted."
		private string DescreaseFormatItemIndexes(string formatArgument, int selectedIndex)
		{
			string newFormatArgument = string.Empty;

			if (SolriNex.StrUtil.IsNullOrEmpty(formatArgument))
				return newFormatArgument;

			ArrayList arguments = FormatItemUtils.GetAllStringFormatArguments(formatArgument);

			if (arguments == null || arguments.Count < 1)
				return formatArgument;

			string origFormatArg = formatArgument;

			// The loop walks backwards so each edit changes only text to the right of the items
			// still to visit, which keeps their Start/End offsets valid. Index 10 is one character
			// longer than 9, so a forward walk would shift them.
			for (int i = arguments.Count - 1; i >= 0; i--)
			{
				FormatItem arg = (FormatItem)arguments[i];

				// Items at or below the inlined index keep their numbers. Only later arguments
				// move down one slot, because one argument is removed from the call.
				if (arg.Index <= selectedIndex)
					continue;

				// Idenfity the format items that need to modified.
				DescreaseFormatItemIndex(ref origFormatArg, arg);
			}

			return origFormatArg;
		}

		private int GetArgumentIndex(string argument)
		{
			int invalidIndex = -1;

			if (SolriNex.StrUtil.IsNullOrEmpty(argument))
				return invalidIndex;

			// Returns -1 when the text is not an integer, and callers treat that as "no argument".
			return FormatItemUtils.ParseStringForInterger(argument, invalidIndex);
		}

		private int GetArgumentIndexFromArgument(LanguageElement methodCall, PrimitiveExpression active)
		{
			int invalidValue = -1;

			if (methodCall == null || active == null)
				return invalidValue;

			ExpressionCollection arguments = GetMethodCallArguments(methodCall);

			if (arguments == null)
				return invalidValue;

			for (int i = 0; i < arguments.Count; i++)
			{
				Expression argument = arguments[i];

				// Since Range doesn't implement IComparable, we have to compare by Start / End or
				// Tostring, or Equals. Or References.
				if (argument.Range == active.Range)
					return i - 1;
			}

			return invalidValue;
		}
		
		private SourceRange GetArgumentRange(PrimitiveExpression active, FormatItem arg)
		{
			SourceRange activeRange = active.Range;
			int activeLine = activeRange.Start.Line;
			int activeStartOffset = activeRange.Start.Offset;
			bool isVerbatim = FormatItemUtils.IsVerbatimString(active);

			// The start skips the opening quote and the '{' of the item, plus the '@' for a
			// verbatim literal, so the text read back is the index between the braces.
			return new SourceRange(
					activeLine,
					(activeStartOffset + arg.Start + 1) + 1 + ((isVerbatim) ? 1 : 0),
					activeLine,
					activeStartOffset + arg.End + 1);

		}

		private int GetFormatItemArgumentIndex(ArrayList arguments, PrimitiveExpression active, SourcePoint caretPos)
		{
			int invalidIndex = -1;

			if (arguments == null || arguments.Count == 0 || active == null)
				return invalidIndex;

			FormatItem caretFormatPos = GetCaretFormatItemPoint(active, caretPos);

			foreach (FormatItem item in arguments)
			{
				if (item.Include(caretFormatPos))
				{
					// The first item that contains the caret wins, and its number names the
					// argument to inline.
					return item.Index;						
				}
			}

			return invalidIndex;
		}

		private string GetInlineExpressionValue(LanguageElement methodCall, int argIndex)
		{
			if (methodCall == null)
				return string.Empty;

			ExpressionCollection methodArgs = GetMethodCallArguments(methodCall);

			if (methodArgs == null)
				return string.Empty;

			// Because slot 0 is the format string, the largest valid format index is Count - 2.
			// For example, 3 call arguments allow indices 0 and 1.
			if (methodArgs.Count - 2 < argIndex)
				return string.Empty;

			// We add 1 to the index since on the method arguments the first argument is the format argument.
			// e.g. Arguments -> {0} == "Text Document", {1} == foo, {2} == bar.
			PrimitiveExpression methodCallArgValue = methodArgs[argIndex+1] as PrimitiveExpression;

			if (methodCallArgValue == null)
				return string.Empty;

			return Convert.ToString(methodCallArgValue.PrimitiveValue, System.Globalization.CultureInfo.InvariantCulture);
		}

		private Expression GetMethodCallArgument(LanguageElement methodCall, int argumentIndex)
		{
			if (methodCall == null)
				return null;

			ExpressionCollection arguments = GetMethodCallArguments(methodCall);

			if (arguments == null || (arguments.Count - 2 < argumentIndex))
				return null;

			// The + 1 skips the format string in slot 0.
			return arguments[argumentIndex + 1];
		}

		private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall)
		{
			if (methodCall == null)
				return null;

			if (methodCall is MethodCall)
			{
				return ((MethodCall) methodCall).Arguments;
			}
			if (methodCall is MethodCallExpression)
			{
				return ((MethodCallExpression)methodCall).Arguments;
			}

			return null;
		}

		private LanguageElement GetNewElement(LanguageElement methodCall, string newFormatArgument, int argumentIndex)
		{
			if (methodCall == null || SolriNex.StrUtil.IsNullOrEmpty(newFormatArgument))
				return null;

			LanguageElement newElement = null;

			// Two call arguments mean the format string plus the single argument being inlined.
			// Nothing is left to format, so the call is replaced by a plain string expression.
			if (IsSingleFormatItemArgument(methodCall))
			{
				newElement = FormatItemUtils.ConvertToStringExpression(newFormatArgument, _IsVerbatimString);
			}
			else
			{
				newElement = GetNewStringFormatCall(methodCall, newFormatArgument, argumentIndex);
			}

			return newElement;
		}

		private string GetNewFormatArgument(LanguageElement methodCall, PrimitiveExpression active, SourcePoint caretPos, out int argIndex)
		{
			argIndex = -1;

			if (methodCall == null)
				return string.Empty;

			string formatArgument = FormatItemUtils.GetStringFormatArgument(methodCall, out _IsVerbatimString);
			ArrayList arguments = FormatItemUtils.GetAllStringFormatArguments(formatArgument);
			// Must follow GetStringFormatArgument, which sets _IsVerbatimString for the rest of
			// this operation.
			int argumentIndex = GetSelectedArgumentIndex(methodCall, arguments, active, caretPos);

			if (argumentIndex == -1)
				return string.Empty;

			argIndex = argumentIndex;

			return InlineActiveToFormatArguments(formatArgument, arguments, argumentIndex, methodCall);
		}

		private LanguageElement GetNewStringFormatCall(LanguageElement methodCall, string newFormatArgument, int argumentIndex)
		{
			if (methodCall == null || SolriNex.StrUtil.IsNullOrEmpty(newFormatArgument))
				return null;

			ExpressionCollection arguments = GetMethodCallArguments(methodCall);

			if (arguments == null)
				return null;

			// Both steps change methodCall in place. That is acceptable only because
			// GetParentStringFormatMethodCall hands out a clone.
			ReplaceFormatArgument(methodCall, newFormatArgument);

			// Removes the call argument just inlined, at slot argumentIndex + 1.
			RemoveInlinedArgument(methodCall, argumentIndex);

			return methodCall;
		}

		/// <summary>
		/// The nearest method call (a call expression or a call statement) that holds the element.
		/// </summary>
		private LanguageElement GetNextParentMethodCall(LanguageElement element)
		{
			for (LanguageElement parent = element == null ? null : element.Parent; parent != null; parent = parent.Parent)
				if (parent is MethodCallExpression || parent is MethodCall)
					return parent;
			return null;
		}

		private LanguageElement GetParentStringFormatMethodCall(PrimitiveExpression active)
		{
			if (active == null)
				return null;

			// Limits the walk to 10 enclosing method calls, so a literal deep inside unrelated
			// calls stops the search.
			int maxSearch = 10;
			LanguageElement firstMethodCallExpression = GetNextParentMethodCall(active);

			do
			{
				if (FormatItemUtils.IsStringFormatMethodCall(firstMethodCallExpression))
				{
					return FormatItemUtils.CloneMethodCall(firstMethodCallExpression);
				}

				maxSearch -= 1;
				firstMethodCallExpression = GetNextParentMethodCall(firstMethodCallExpression);
			} while(firstMethodCallExpression != null && maxSearch > 0);

			return null;
		}
		
		private int GetSelectedArgumentIndex(LanguageElement methodCall, ArrayList arguments, PrimitiveExpression active, SourcePoint caretPos)
		{
			int invalidIndex = -1;

			if (methodCall == null || arguments == null || active == null)
				return invalidIndex;

			LanguageElement stringFormatArg = FormatItemUtils.GetStringFormatArgumentElement(methodCall);

			if (stringFormatArg == null)
				return invalidIndex;

			// The active element is not the format string, so it is one of the value arguments.
			// Its position in the call gives the index, not the caret.
			if (stringFormatArg.Range != active.Range)
				return GetArgumentIndexFromArgument(methodCall, active);
			
			return GetFormatItemArgumentIndex(arguments, active, caretPos);
		}

		// Replace the identified format item index, with the active argument value,
		// "Inline item: {0}{zeroth argument}{1}{first argument}{2}{second argument}" ->
		//      "Inline item: {zeroth argument}{1}{first argument}{2}{second argument}"
		private void InlineFormatItem(ref string newFormatArgument, FormatItem item, string activeValue)
		{
			// With no value to insert, the item is left as it is.
			if (SolriNex.StrUtil.IsNullOrEmpty(activeValue))
				return;

			string pre = newFormatArgument.Substring(0, item.Start);
			string post = newFormatArgument.Substring(item.End);

			newFormatArgument = pre + activeValue + post;
		}

		// e.g., "Inline item: {0}{zeroth argument}{1}{first argument}{2}{second argument}" ->
		//      "Inline item: {zeroth argument}{1}{second}"
		private string InlineActiveToFormatArguments(string formatArgument, ArrayList arguments, int selectedArgIndex, LanguageElement methodCall)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(formatArgument) || arguments == null || arguments.Count == 0 || methodCall == null)
				return string.Empty;

			string activeValue = GetInlineExpressionValue(methodCall, selectedArgIndex);

			string origFormatArg = formatArgument;
			
			// The loop runs backwards for the same reason as in DescreaseFormatItemIndexes. A
			// repeated index such as "{0} {0}" has every occurrence replaced.
			for (int i = arguments.Count - 1; i >= 0; i--)
			{
				FormatItem arg = (FormatItem) arguments[i];

				if (arg.Index != selectedArgIndex)
					continue;

				// Idenfity the format item that needs to be replaced.
				InlineFormatItem(ref origFormatArg, arg, activeValue);
			}

			// Renumbering runs after the inlining, so items with the selected index are already
			// gone and only higher ones are lowered.
			return DescreaseFormatItemIndexes(origFormatArg, selectedArgIndex);
		}

		private bool IsSingleFormatItemArgument(LanguageElement methodCall)
		{
			if (methodCall == null)
				return false;

			ExpressionCollection methodCallArgs = GetMethodCallArguments(methodCall);

			if (methodCallArgs == null)
				return false;

			// If there are 2 arguments: the String.Format string format, and the active argument, then
			// this is the only argument. Convert to a string expression and return.
			//
			// e.g., string str = String.Format("Value: {0}", activeArg);
			//    -> string str = String.Format("Value: " + activeArg);
			//    -> string str = "Value: " + activeArg;
			if (methodCallArgs.Count == 2)
			{
				return true;
			}

			return false;
		}

		private void RemoveInlinedArgument(LanguageElement methodCall, int argumentIndex)
		{
			if (methodCall == null)
				return;

			int indexToRemove = argumentIndex + 1;
			if (methodCall is MethodCall)
			{
				((MethodCall) methodCall).Arguments.RemoveAt(indexToRemove);
			}
			else if (methodCall is MethodCallExpression)
			{
				((MethodCallExpression) methodCall).Arguments.RemoveAt(indexToRemove);
			}
		}

		private void ReplaceDocumentText(SourceRange range, string text)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(text))
				return;

			TextDocument textDoc = TextDocument;

			// The insertion point is captured before the range is deleted, so the new text goes
			// where the old call started.
			SourcePoint startPoint = range.Start.Clone();

			textDoc.DeleteText(range);
			SourceRange insertedTextRange = textDoc.InsertText(startPoint, text);
			// The inserted text is formatted, and the caret moves to the start of the formatted
			// result.
			SourceRange formatRange = textDoc.Format(insertedTextRange);

			SolriNex.Caret.MoveTo(formatRange.Start);
		}

		private void ReplaceFormatArgument(LanguageElement methodCall, string newFormatArgument)
		{
			if (methodCall == null || SolriNex.StrUtil.IsNullOrEmpty(newFormatArgument))
				return;

			LanguageElement formatArgument = FormatItemUtils.GetStringFormatArgumentElement(methodCall);

			methodCall.ReplaceDetailNode(formatArgument, FormatItemUtils.ConvertToStringExpression(newFormatArgument, _IsVerbatimString));
		} 

		private void ReplaceSourceElement(SourceRange range, LanguageElement element)
		{
			string newCode = SolriNex.Language.GenerateElement(element);
			// Drops the trailing line break the generator adds, so the replacement does not push a
			// new line into the middle of a statement.
			newCode = SolriNex.StrUtil.RemoveLastLineTerminator(newCode);

			ReplaceDocumentText(range, newCode);
		}

		// e.g., /* caret */ someInt = String.Format("Value: {0}"), str1);
		//    -> /* caret */ someInt = str1;			(if no other format items remain)
		// OR (when there are multiple format args remaining)
		//       someInt = String.Format("Value: " + str1, str2, str3);
		private void ApplyRefactoring(TextViewSelection selection, SourcePoint caretPos, PrimitiveExpression active)
		{
			// Allow to inline the argument in the format item only if the format item argument is the same as the
			// active element, or if the caret is located on the active expression but not on Text Document or inside
			// parentheses following the String.Format keyword,
			// e.g, 
			// 
			// string str = String.Format("Inline item: {0}", /* caret """ */ foo - bar); // the caret must be inside the
			//                                                                             // string element
			// string formatString = String.Format("Inline item: {0}", /* caret "someText */ foo - bar); // the caret must be after
			//                                                                                           // the opening quote
			// string str = String.Format(   /* caret */ "Inline item: {0}", foo);   // the caret is placed before
			//                                                                         // the string element
			if (selection == null || active == null)
				return;

			// Get the parent string format method call ->
			// e.g., For: someInt = String.Format("Value: {0}"), value1);
			// MethodCallExpression
			// Arguments.Count == 2
			//		value1
			LanguageElement methodCall = GetParentStringFormatMethodCall(active);

			if (methodCall == null)
				return;

			// Prepare the new format argument.
			int index;
			// This sets index and _IsVerbatimString, and GetNewElement depends on both, so the
			// order of these calls is fixed.
			string newFormatArgument = GetNewFormatArgument(methodCall, active, caretPos, out index);
			LanguageElement newElement = GetNewElement(methodCall, newFormatArgument, index);
			// The whole call's range is replaced, which removes String.Format entirely when a
			// plain string was produced.
			ReplaceSourceElement(methodCall.Range, newElement);
		}

		private void InitializeFields()
		{
			// The cached document and builder are cleared on every availability check, so they
			// follow the document active at that moment.
			_TextDocument = null;
			_ElementBuilder = null;
			_IsVerbatimString = false;
		}

		private TextDocument TextDocument
		{
			get
			{
				if (_TextDocument == null)
					_TextDocument = SolriNex.Documents.ActiveTextDocument;

				return _TextDocument;
			}
		}

		private ElementBuilder ElementBuilder
		{
			get
			{
				if (_ElementBuilder == null)
					_ElementBuilder = SolriNex.Language.GetActiveElementBuilder();

				return _ElementBuilder;
			}
		}

		private void rpInlineFormatItem_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}

		private void rpInlineFormatItem_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			ApplyRefactoring(ea.TextView.Selection, ea.Caret, ea.Element as PrimitiveExpression);
		}

		private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea)
		{
			if (_CodePreviewWindow != null)
				_CodePreviewWindow.HidePreview();
			_CodePreviewWindow = new CodePreviewWindow(ea.TextView, _ActiveReplaceRange.Top);
			_CodePreviewWindow.AddCode(_StringFormatCode);
			_CodePreviewWindow.ShowPreview();
		}

		private void rpInlineFormatItem_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			// Preview builds its own clone and replacement, separately from Apply, so showing a
			// preview never alters the call that Apply later rewrites.
			LanguageElement methodCall = GetParentStringFormatMethodCall(ea.Element as PrimitiveExpression);

			if (methodCall == null)
				return;

			int index;
			string newFormatArgument = GetNewFormatArgument(methodCall, ea.Element as PrimitiveExpression, ea.Caret, out index);
			LanguageElement newElement = GetNewElement(methodCall, newFormatArgument, index);

			// These are stored in fields because the paint handler and the preview window use them
			// after this handler returns.
			_StringFormatCode = SolriNex.StrUtil.RemoveLastLineTerminator(SolriNex.Language.GenerateElement(newElement));
			_ActiveReplaceRange = methodCall.Range;

			// The flag keeps a repeated preview from subscribing the paint handler twice.
			// HidePreview clears it when it unsubscribes.
			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
			}

			// Invalidating repaints the replaced range so the strike-through and insert symbol are
			// drawn.
			InvalidatePreviews(ea);

			CreateCodePreviewWindow(ea);
		}

		private void rpInlineFormatItem_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			if (_CodePreviewWindow != null)
			{
				_CodePreviewWindow.HidePreview();
				_CodePreviewWindow = null;
			}

			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
			}
			// A second invalidation after unsubscribing erases the marks that were painted.
			InvalidatePreviews(ea);
		}

		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			// The rectangle grows by two spaces and one line on each side, so marks drawn just
			// past the text edges are repainted too.
			int extraWidth = ea.TextView.SpaceWidth * 2;
			int extraHeight = ea.TextView.LineHeight;
			Rectangle invalidateRect = ea.TextView.GetRectangleFromRange(_ActiveReplaceRange);
			invalidateRect.Inflate(extraWidth, extraHeight);
			ea.TextView.Invalidate(invalidateRect);
		}

		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			// The painting helpers are created and disposed on every paint, so none outlive the
			// frame.
			using (InsertSymbol insertSymbol = new InsertSymbol())
			{
				insertSymbol.TextView = ea.TextView;
				insertSymbol.FillColor = RefactorColors.InsertSymbol;
				// The insert symbol sits at the top of the range being replaced, matching the
				// place where the preview window opens.
				insertSymbol.Point = _ActiveReplaceRange.Top;
				insertSymbol.Paint(ea.Graphics);
			}
			using (StrikeThrough strikeThrough = new StrikeThrough())
			{
				strikeThrough.TextView = ea.TextView;
				strikeThrough.FillColor = RefactorColors.StrikeThrough;
				strikeThrough.Range = _ActiveReplaceRange;
				strikeThrough.Paint(ea.Graphics);
			}
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			rpInlineFormatItem = new RefactoringProvider(components);
			((ISupportInitialize)(rpInlineFormatItem)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			rpInlineFormatItem.ActionHintText = "$Inline Format Item";
			rpInlineFormatItem.AutoActivate = true;
			rpInlineFormatItem.AutoUndo = true;
			rpInlineFormatItem.Description =
				"$Inlines an existing String.Format argument into the text string, replacing the format item (e.g., \"{0}\", \"{1}\", etc.) , and creating a concatenated string if necessary. This refactoring will remove the call to String.Format if this is the last remaining argument.";
			rpInlineFormatItem.ProviderName = "Inline Format Item";
			rpInlineFormatItem.Register = true;
			rpInlineFormatItem.CheckAvailability +=
				new CheckAvailabilityEventHandler(this.rpInlineFormatItem_CheckAvailability);
			rpInlineFormatItem.PreparePreview +=
				new PrepareRefactoringPreviewEventHandler(this.rpInlineFormatItem_PreparePreview);
			rpInlineFormatItem.HidePreview +=
				new HideRefactoringPreviewEventHandler(this.rpInlineFormatItem_HidePreview);
			rpInlineFormatItem.Apply += new ApplyRefactoringEventHandler(this.rpInlineFormatItem_Apply);
			((ISupportInitialize)(rpInlineFormatItem)).EndInit();
			((ISupportInitialize)(this)).EndInit();
		}
	}
}
