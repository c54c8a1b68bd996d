/*
 * Decides whether the arguments at the caret can be broken onto separate lines, and inserts the
 * breaks. Both the availability check and Apply climb from the element at the caret through its
 * parents. They stop at the first element that has at least Options.ParamsCount arguments, two of
 * which share a start line. The split walks the arguments from last to first and inserts a newline
 * plus an indent before each argument that shares a line with the one before it. For Basic, a line
 * continuation is added as well.
 */
using System;
using System.Linq;
using DevExpress.Refactor.Core.UI;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.Options;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_SplitCallParameters {
	partial class SplitCallParametersPlugIn {
		private bool AreValidParametersLocations(LanguageElementCollection parameters) {
			if (parameters == null || parameters.Count == 0)
				return false;

			int prevLine = 0;
			bool locationIsValid = false;
			foreach (LanguageElement param in parameters) {
				int paramStartLine = param.StartLine;
				if (paramStartLine == prevLine) {
					locationIsValid = true;
					break;
				}
				prevLine = paramStartLine;
			}
			return locationIsValid;
		}

		private bool IsPossibleToSplitParameters(LanguageElement active, SourcePoint caretPos) {
			if (active == null)
				return false;
			if (!ParamsHelper.IsValidSelection(active, caretPos))
				return false;

			LanguageElementCollection parameters = ParamsHelper.GetParametersCollection(active);
			if (parameters == null || parameters.Count < Options.ParamsCount)
				return false;

			if (!AreValidParametersLocations(parameters))
				return false;
			return true;
		}

		private void SetupDisplayMenu(CheckAvailabilityEventArgs ea, LanguageElement active) {
			if (active == null) return;
			if (active is Member) {
				ea.MenuCaption = DevExpress.Refactor.Core.UI.SplitCallParameters.Name;
				ea.HintCaption = DevExpress.Refactor.Core.UI.SplitCallParameters.Name;
				ea.HintText = DevExpress.Refactor.Core.UI.SplitCallParameters.Description;
				rpSplitParameters.ActionHintText = DevExpress.Refactor.Core.UI.SplitCallParameters.Name;
			} else {
				ea.MenuCaption = BreakApartArguments.Name;
				ea.HintCaption = BreakApartArguments.Name;
				ea.HintText = BreakApartArguments.Description;
				rpSplitParameters.ActionHintText = BreakApartArguments.Name;
			}

		}

		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
			TextViewSelection selection = ea.TextView.Selection;
			// Any existing text selection disables the refactoring.
			if (selection != null && selection.Exists) return RefactoringAvailability.No;

			LanguageElement active = ParamsHelper.GetActiveElement(ea.Element);
			if (active == null) return RefactoringAvailability.No;
			while (active != null) {
				if (IsPossibleToSplitParameters(active, ea.Caret)) {
					// The clone is stored in _Active for the preview handlers. Apply searches
					// again from the live element instead.
					_Active = (LanguageElement)active.Clone();
					SetupDisplayMenu(ea, active);
					return RefactoringAvailability.Available;
				}
				active = ParamsHelper.GetActiveElement(active.Parent);
			}

			return RefactoringAvailability.No;
		}

		private string GetLineSplitter(SourceRange nextParamRange, SourceRange activeRange, SourceRange firstParamRange, bool isFirstParam) {
			string lineSeparator = "\r\n";
			if (SolriNex.Language.Active == "Basic") {
				string prevText, nextText;
				TextDocument.GetSurroundingText(nextParamRange.Start, out prevText, out nextText);
				// For Basic, a space goes before the continuation underscore unless the preceding
				// text already ends in a space or tab. The first argument always gets the space.
				if (isFirstParam || !prevText.EndsWith(" ") && !prevText.EndsWith("\t"))
					lineSeparator = " _" + lineSeparator;
				else
					lineSeparator = "_" + lineSeparator;
			}
			ParameterAlignment alignBy = Options.ParameterAlignment;
			// OffsetToTabColumn minus one gives the number of columns before the start. Example:
			// the call starts at column 9 with TabSize 4, so WithMethod indents 8 + 4 = 12 spaces.
			// WithParam instead lines up with the first argument's column.
			int prevColumn = TextDocument.OffsetToTabColumn(activeRange.Start.Line, activeRange.Start.Offset) - 1;
			int firstColumn = TextDocument.OffsetToTabColumn(activeRange.Start.Line, firstParamRange.Start.Offset) - 1;
			string firstIndent = string.Empty;
			if (alignBy == ParameterAlignment.WithMethod)
				firstIndent = new string(' ', prevColumn + TextDocument.TabSize);
			else
				firstIndent = new string(' ', firstColumn);

			return lineSeparator + firstIndent;
		}

		private SourceRange GetNextParamRange(LanguageElement param) {
			if (param == null)
				return SourceRange.Empty;

			// The range is widened to include a preceding attribute section. The break then goes
			// before the attribute, so the attribute moves with its argument.
			if (param.PreviousCodeSibling is AttributeSection)
				return new SourceRange(param.PreviousCodeSibling.Range.Start, param.Range.End);
			else
				return param.Range;
		}

		private bool NeedToInsertLineSplitter(LanguageElement param, LanguageElement prevParam) {
			if (param == null)
				return false;
			if (prevParam == null)
				return Options.IndentFirst;

			int paramLine = param.StartLine;
			int prevParamLine = prevParam.StartLine;
			// An argument that already starts on a different line from its predecessor is left as
			// it is.
			if (paramLine == prevParamLine)
				return true;

			return false;
		}

		private void InsertLineSplitter(SourceRange nextParamRange, SourceRange activeRange, SourceRange firstParamRange, bool isFirstParam) {
			string lineSplitter = GetLineSplitter(nextParamRange, activeRange, firstParamRange, isFirstParam);
			TextDocument.InsertText(nextParamRange.Start, lineSplitter);
		}

		private void SplitCallParameters(LanguageElement active, LanguageElementCollection parameters) {
			if (active == null || parameters == null)
				return;

			// The ranges are captured before any edit, so every indent is computed from the
			// original layout.
			SourceRange activeRange = active.Range.Clone();
			SourceRange firstParamRange = ParamsHelper.GetFirstParamRange(parameters);

			int firstParamIdx = Options.IndentFirst ? 0 : 1;
			// Arguments are processed from last to first. Each insertion then lies after every
			// argument still to be handled, so their recorded ranges and lines stay valid.
			for (int ndxParam = parameters.Count - 1; ndxParam >= firstParamIdx; ndxParam--) {
				LanguageElement param = parameters[ndxParam];
				LanguageElement prevParam = ndxParam > 0 ? parameters[ndxParam - 1] : null;
				if (NeedToInsertLineSplitter(param, prevParam)) {
					bool isFirstParam = prevParam == null;
					SourceRange nextParamRange = GetNextParamRange(param);
					InsertLineSplitter(nextParamRange, activeRange, firstParamRange, isFirstParam);
				}
			}
		}

		private void ApplyRefactoring(LanguageElement element, SourcePoint caret) {
			LanguageElement active = ParamsHelper.GetActiveElement(element);
			while (active != null) {
				if (IsPossibleToSplitParameters(active, caret))
					break;
				active = ParamsHelper.GetActiveElement(active.Parent);
			}
			if (active == null) {
				Log.SendErrorWithStackTrace("Active element is null.");
				return;
			}
			LanguageElementCollection parameters = ParamsHelper.GetParametersCollection(active);
			if (parameters == null || parameters.Count == 0) {
				Log.SendErrorWithStackTrace("Couldn't get parameters collection.");
				return;
			}
			SplitCallParameters(active, parameters);
		}
	}
}
