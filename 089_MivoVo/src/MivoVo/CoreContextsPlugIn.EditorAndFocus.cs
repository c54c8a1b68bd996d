/*
 * Context handlers each answer one yes-or-no query by setting ea.Satisfied from live editor state
 * read through the SolriNex service object: the parsed source tree, caret, selection, window
 * focus, active language and clipboard. The handlers share no fields and depend on no call order,
 * so each one reads current state whenever the host asks. Several text tests choose their subject
 * text by mode: while a text expansion runs or templates are checking availability, they read the
 * template engine's LeftText or empty-line flag instead of the caret's. Parameterised contexts
 * read named values either from ea.Parameters or from the context object's own Parameters
 * collection.
 */
using System;
using System.Windows.Forms;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.VSCore;

namespace MivoVo
{
    public partial class CoreContextsPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Satisfied whenever the parser reports any active method at the caret, whatever its
        /// MethodType, so constructors and destructors also count here, unlike the two MethodType
        /// checks further down.
        /// </summary>
        private void ctxCodeInMethod_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Source.ActiveMethod != null;
        }

        private void ctxCodeInClass_ContextSatisfied(DevExpress.SolriNex.Core.ContextSatisfiedEventArgs ea)
        {
            LanguageElement activeClass = SolriNex.Source.ActiveType;
            // Four element kinds count as a class here: Class, CsalClass, CsalModule and
            // Interface. For example, with the caret inside a struct, ActiveType has ElementType
            // Struct, none of the four match, and the result is false.
            ea.Satisfied = (activeClass != null) && 
                ( (activeClass.ElementType == LanguageElementType.Class)      ||
                  (activeClass.ElementType == LanguageElementType.CsalClass)  || 
                  (activeClass.ElementType == LanguageElementType.CsalModule) ||
                  (activeClass.ElementType == LanguageElementType.Interface));
        }

        // Ea.Satisfied is true iff ea.Position points to position right beyond of a last character on a line;
        // if arg TreatSelectionAsEmptyText is specified and it is true, then ea.Position is assumed at the
        // selection end and the end of line test is done for subject text before a selection
        private void ctxEndOfLine_ContextSatisfied(DevExpress.SolriNex.Core.ContextSatisfiedEventArgs ea)
        {
            TextViewSelection textSelection = null;
            // When no text view is active, textSelection stays null, which sends control to the
            // else branch that tests only the caret's own surrounding text.
            var textView = SolriNex.TextViews.Active;
            if (textView != null)
            {
                textSelection = textView.Selection;
            }
            String leftText, rightText;
            // The caret text is fetched before the branch so that rightText is already filled for
            // the fallback path; the selection path overwrites both strings.
            SolriNex.Caret.GetSurroundingText(out leftText, out rightText);
            bool treatAsEmptyText = ea.Parameters.GetBool("TreatSelectionAsEmptyText");
            // The selection end replaces the caret only when all three hold: a view selection
            // object exists, it reports an actual selection, and the TreatSelectionAsEmptyText
            // parameter is true.
            if (textSelection != null && textSelection.Exists && treatAsEmptyText)
            {
                TextDocument tdoc = SolriNex.Documents.ActiveTextDocument;
                if (tdoc == null)
                {
                    // With no active text document the handler returns without assigning
                    // ea.Satisfied, so the result is whatever value the args already held.
                    return;
                }
                else 
                {
                    // LogicalRange.End is used as the point whose right-hand text is tested, so
                    // the selected text itself sits to the left of that point.
                    var caretPos = textSelection.LogicalRange.End;
                    // to the caret end point text, and check if right text is empty
                    tdoc.GetSurroundingText(caretPos, out leftText, out rightText);
                    // Trim lets trailing spaces and tabs still count as end of line; right text "
                    // " trims to empty and gives true, while " x" gives false.
                    ea.Satisfied = SolriNex.StrUtil.IsNullOrEmpty(rightText.Trim());
                }
            }
            else
            {
                ea.Satisfied = SolriNex.StrUtil.IsNullOrEmpty(rightText.Trim());
            }
        }


        // return true iff either selection end or caret end is within a string 
        private void ctxInString_ContextSatisfied(DevExpress.SolriNex.Core.ContextSatisfiedEventArgs ea)
        {
            // Either the caret-based check or the parser-based check reporting a string position
            // is enough to satisfy the context.
            ea.Satisfied = SolriNex.Caret.InsideString || SolriNex.Source.InsideString;
        }


        // return true iff either selection end or caret end is within comment 
        private void ctxInComment_ContextSatisfied(DevExpress.SolriNex.Core.ContextSatisfiedEventArgs ea)
        {
            // Same either-source rule as the string test, here using the parser's and the caret's
            // comment flags.
            ea.Satisfied = SolriNex.Source.InsideComment || SolriNex.Caret.InsideComment;
        }


        // ea.Satisfied is true iff selection end or caret end is inside constructor
        private void ctxInConstructor_ContextSatisfied(DevExpress.SolriNex.Core.ContextSatisfiedEventArgs ea)
        {
            Method activeMethod = SolriNex.Source.ActiveMethod;
            if (activeMethod != null)
            {
                // A regular method or other method kind at the caret yields false here rather than
                // falling through to the next check.
                ea.Satisfied = activeMethod.MethodType == MethodTypeEnum.Constructor;
                return;
            }

            // Reached when there is no active method, for example with the caret in a field
            // declaration or outside any type.
            ea.Satisfied = false;
        }


        // ea.Satisfied is true iff selection end or caret end is inside destructor
        private void ctxInDestructor_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            Method activeMethod = SolriNex.Source.ActiveMethod;
            if (activeMethod != null)
            {
                // Same shape as the constructor check, matching only MethodTypeEnum.Destructor.
                ea.Satisfied = activeMethod.MethodType == MethodTypeEnum.Destructor;
                return;
            }

            ea.Satisfied = false;
        }


        // ea.Satisfied is true iff selection end or caret end is inside property
        private void ctxInProperty_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Source.ActiveProperty != null;
        }


        // Ea.Satisfied is true iff ea.Position points to position right beyond first line of an empty (white spaces only) line;
        // if arg TreatSelectionAsEmptyText is specified and it is true, then ea.Position is assumed at the
        // selection end and the white spaces line test is done for subject text before a selection
        private void ctxEmptyLine_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            TextViewSelection textSelection = null;
            var textView = SolriNex.TextViews.Active;
            if (textView != null)
            {
                textSelection = textView.Selection;
            }
            bool treatAsEmptyText = ea.Parameters.GetBool("TreatSelectionAsEmptyText");
            // Without a usable selection override the test is about the current position alone;
            // this covers no view, no selection, or the parameter being false.
            if (textSelection == null || !textSelection.Exists || !treatAsEmptyText)
            {
                // During a text expansion or a template availability check, the template engine's
                // ExpandingOnEmptyLine flag decides instead of the caret's OnEmptyLine.
                if (SolriNex.TextExpansions.IsExpanding || SolriNex.Templates.CheckingAvailability)
                    ea.Satisfied = SolriNex.Templates.ExpandingOnEmptyLine;
                else
                    ea.Satisfied = SolriNex.Caret.OnEmptyLine;
            }
            else
            {
                TextDocument tdoc = SolriNex.Documents.ActiveTextDocument;
                // No active text document leaves ea.Satisfied unassigned.
                if (tdoc == null)
                    return;

                // Start and End may come in either order depending on the direction of the
                // selection; StartPrecedesEnd decides which end is examined first.
                SourceRange srcRange = textSelection.Range;
                SourcePoint selectionStart = srcRange.Start;
                SourcePoint selectionEnd = srcRange.End;
                String leftText, rightText;
                tdoc.GetSurroundingText(selectionEnd, out leftText, out rightText);
                // Forward selection: the text right of the end must be blank, then the text left
                // of the start must be blank. For "  foo  " with foo selected, the right text "  "
                // and the left text "  " both trim to empty, giving true. If the right text is not
                // blank, ea.Satisfied is not assigned.
                if (srcRange.StartPrecedesEnd)
                {
                    if (SolriNex.StrUtil.IsNullOrEmpty(rightText.Trim()))
                    {
                        // right text is empty, so test the text before the selection start
                        tdoc.GetSurroundingText(selectionStart, out leftText, out rightText);
                        ea.Satisfied = SolriNex.StrUtil.IsNullOrEmpty(leftText.Trim());
                    }
                }
                else if (SolriNex.StrUtil.IsNullOrEmpty(leftText.Trim()))
                {
                    // left text is empty, so test the text after the selection start
                    tdoc.GetSurroundingText(selectionStart, out leftText, out rightText);
                    // Backward selection: End is the left edge, so its left text must be blank
                    // first, and then the text to the right of Start, which is the right edge,
                    // must be blank.
                    ea.Satisfied = SolriNex.StrUtil.IsNullOrEmpty(rightText.Trim());
                }
            }
        }


        private void ctxInCodeBlock_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // All four must hold: the position is inside a method or property accessor body, and
            // neither the caret nor the parser reports a string or comment there, so either source
            // alone can exclude the position.
            ea.Satisfied = SolriNex.Source.InsideMethodOrPropertyAccessor &&
                             !SolriNex.Caret.InsideString && !SolriNex.Caret.InsideComment &&
                             SolriNex.Source.ActiveString == null && SolriNex.Source.ActiveComment == null;
        }


        private void ctxInPropertyAccessor_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Satisfied inside any get or set accessor; the broader ctxInProperty test also
            // matches the property declaration outside its accessors.
            ea.Satisfied = SolriNex.Source.ActivePropertyAccessor != null;
        }


        private void ctxInStruct_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            LanguageElement activeStruct = SolriNex.Source.ActiveType;
            // The struct set is Struct, CsalStructure and CsalInterface; a plain Interface is not
            // in it and matches ctxCodeInClass instead.
            ea.Satisfied = (activeStruct != null) && 
                ( (activeStruct.ElementType == LanguageElementType.Struct)    ||
                  (activeStruct.ElementType == LanguageElementType.CsalStructure)  ||
                  (activeStruct.ElementType == LanguageElementType.CsalInterface));
        }


        private void ctxInInterface_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Uses the parser's flag directly, with no element-type comparison as in the class and
            // struct handlers.
            ea.Satisfied = SolriNex.Source.InsideInterface;
        }


        private void ctxInClassStructOrInterface_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // A single source flag covers classes, interfaces, structs and modules together.
            ea.Satisfied = SolriNex.Source.InsideClassInterfaceStructOrModule;
        }


        private void ctxIntellassistActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Intellassist.Active;
        }

        private void ctxFocusToolClassView_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Reports satisfied unconditionally without inspecting any window state, as the
            // Breakpoints, XmlSchemaView, XMLDataView, XMLView, Images, DocOther and WebBrowser
            // handlers also do.
            ea.Satisfied = true;
        }

        private void ctxFocusToolAutos_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // The focus-tool handlers compare Windows.LastActiveType with one WindowType each, so
            // they reflect the last window that became active rather than the window under the
            // mouse.
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.Autos);
        }

        private void ctxFocusToolOther_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // WindowType.Other matches only windows the service classified as Other; it is not a
            // catch-all for the remaining tool handlers.
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.Other);
        }

        private void ctxFocusToolSolution_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // The solution tool context maps to WindowType.ProjectManager.
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.ProjectManager);
        }

        private void ctxFocusToolTaskList_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.TaskList);
        }

        private void ctxFocusToolLocals_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.Locals);
        }

        private void ctxFocusToolFindResults_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.FindResults);
        }

        private void ctxFocusToolBreakpoints_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = true;
        }

        private void ctxFocusToolCallStack_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.CallStack);
        }

        private void ctxFocusToolCommand_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.CommandWindow);
        }

        private void ctxFocusToolWatch_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.Watch);
        }

        private void ctxFocusToolProperty_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.PropertyGrid);
        }

        private void ctxFocusToolOutput_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.Output);
        }
        private void ctxFocusDocXmlSchemaView_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = true;
        }

        private void ctxFocusDocXMLDataView_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = true;
        }

        private void ctxFocusDocHTMLDesigner_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // The HTML designer and HTML view tests inspect the currently active window object
            // through the Windows service, not LastActiveType.
            ea.Satisfied = SolriNex.Windows.IsHTMLDesigner(SolriNex.Windows.Active);
        }

        private void ctxFocusDocXMLView_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = true;
        }

        private void ctxFocusDocImages_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = true;
        }

        private void ctxFocusDocHTMLView_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Windows.IsHTMLCodeWindow(SolriNex.Windows.Active);
        }

        private void ctxFocusDocCodeEditor_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // The code-editor focus test asks the editor service directly whether it holds
            // keyboard focus.
            ea.Satisfied = SolriNex.Editor.HasFocus;
        }

        private void ctxFocusDocOther_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = true;
        }

        private void ctxFocusDocFormDesigner_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // The form-designer context is satisfied while the designer service reports itself
            // active.
            ea.Satisfied = SolriNex.Designer.IsActive;
        }

        private void ctxFocusDocWebBrowser_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = true;
        }
        private void ctxFocusModalDialog_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Modal dialogs are detected through the same LastActiveType comparison as the tool
            // windows.
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.ModalDialog);
        }
        
        private void ctxToolDocumentOutline_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.DocOutline);
        }

        private void ctxFocusToolRunningDocuments_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.RunningDocuments);
        }

        private void ctxFocusToolThreadView_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.ThreadView);
        }

        private void ctxToolToolBox_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Windows.LastActiveType == WindowType.Toolbox);
        }

        private void ctxSelectionNone_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Selection.State holds a single SelectedState value, so at most one of the four
            // selection handlers is satisfied at any time.
            ea.Satisfied = (SolriNex.Selection.State == SelectedState.None);
        }
        
        private void ctxSelectionPartial_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Selection.State == SelectedState.Partial);
        }
        
        private void ctxSelectionWholeLine_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Selection.State == SelectedState.WholeLine);
        }

        private void ctxSelectionMultiLine_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (SolriNex.Selection.State == SelectedState.MultiLine);
        }

        private void ctxInParameter_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Only the innermost active element itself is tested; a null active element gives
            // false.
            LanguageElement element = SolriNex.Source.Active;
            if (element == null)
                ea.Satisfied = false;
            else
                ea.Satisfied = (element.ElementType == LanguageElementType.Parameter);
        }

        private void ctxInAttribute_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Source.InsideAttribute;
        }


        void ctxIsIdentifierDeclared_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // The identifier name comes from the "identifierName" parameter; a null or empty name
            // gives false at once.
            string name = ea.Parameters["identifierName"].ValueAsStr;
            if ((name == null) || (name == ""))
            {
                ea.Satisfied = false;  // nothing there, no way it is deften, et al :)
                return;
            }

            if ((SolriNex.Source == null) || (SolriNex.Source.Identifiers == null))
            {
                ea.Satisfied = false;
                return;
            }

            // String.Compare here is case-sensitive and culture-sensitive; the first identifier
            // with an equal name ends the scan with true. If none matches, the loop ends without
            // assigning ea.Satisfied.
            foreach (LanguageElement lanEl in SolriNex.Source.Identifiers)
            {
                if (String.Compare(lanEl.Name, name) == 0)
                {
                    ea.Satisfied = true;
                    return;
                }
            }
        }


        private void ctxIsIntellisenseActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Windows.IsIntellisenseActive;
        }

        void ctxIsPropertyDeclared_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Reads the "propertyName" parameter; a null or empty name gives false.
            string name = ea.Parameters["propertyName"].ValueAsStr;
            if ((name == null) || (name == ""))
            {
                ea.Satisfied = false;  // nothing there, no way it property be deften, et al :)
                return;
            }

            foreach (LanguageElement lanEl in SolriNex.Source.Identifiers)
            {
                // Same scan as the identifier test, but an element with a matching name counts
                // only when its ElementType is Property.
                if ((lanEl.ElementType == LanguageElementType.Property) && (String.Compare(lanEl.Name, name) == 0))
                {
                    ea.Satisfied = true;
                    return;
                }
            }
        }

        void ctxIsMethodDeclared_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Reads the "methodName" parameter; a null or empty name gives false.
            string name = ea.Parameters["methodName"].ValueAsStr;
            if ((name == null) || (name == ""))
            {
                ea.Satisfied = false;  // nothing there, no way it method be deften, et al :)
                return;
            }

            foreach (LanguageElement lanEl in SolriNex.Source.Identifiers)
            {
                // Only Method elements with an equal name, compared by the same case-sensitive
                // comparison, satisfy the context.
                if ((lanEl.ElementType == LanguageElementType.Method) && (String.Compare(lanEl.Name, name) == 0))
                {
                    ea.Satisfied = true;
                    return;
                }
            }
        }


        private void ctxInParens_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // if we are within anonymous method then consult SolriNex API
            AnonymousMethodExpression amexp;
            // Outside an anonymous method the plain caret parenthesis test decides.
            if (null == (amexp = SolriNex.Source.ActiveAnonymousExpression as AnonymousMethodExpression))
                ea.Satisfied = SolriNex.Caret.InsideParens;
            else
            {
                SolriNex.Source.ParseIfNeeded();            // force this to make sure Active anonymous expression is updated
                // The active anonymous expression is read again after parsing, because the parse
                // may clear or replace it; if it is gone, the plain caret test is used.
                amexp = SolriNex.Source.ActiveAnonymousExpression as AnonymousMethodExpression;
                if (amexp == null)
                {
                    ea.Satisfied = SolriNex.Caret.InsideParens;
                    return;
                }
                // The bounds run from the end of the block's opening token to the start of its
                // closing token, so InsideParensInBlock considers only the anonymous method's
                // body.
                SourcePoint blockStart = amexp.BlockStart.End;
                SourcePoint blockEnd = amexp.BlockEnd.Start;
                ea.Satisfied = SolriNex.Caret.InsideParensInBlock(blockStart, blockEnd);
            }
        }

        private void ctxIsTipWindowActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Windows.IsTipWindowActive;
        }

        private void ctxInEnum_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            LanguageElement element = SolriNex.Source.Active;
            if (element == null)
                return;

            // Enum and CsalEnum both count; any other element kind, or a null element, leaves
            // ea.Satisfied unassigned.
            if ((element.ElementType == LanguageElementType.Enum) || (element.ElementType == LanguageElementType.CsalEnum))
                ea.Satisfied = true;
        }

        private void ctxIsMenuActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Any one of the IDE menu, the system menu or the refactoring menu being active is
            // enough.
            ea.Satisfied = (SolriNex.IDE.IsMenuActive || SolriNex.IDE.IsSysMenuActive || SolriNex.Refactoring.IsMenuActive);
        }

        private void ctxCharRightIs_ContextSatisfied(DevExpress.SolriNex.Core.ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = false;
            // With no parameters at all, the false set just above stands.
            if (ea.Parameters.Count == 0)
                return;

            string pattern = ea.Parameters["character"].ValueAsStr;
            if ((pattern != null) && (pattern.Length > 0))
            {
                // Only the first character of the parameter is compared; for "();" only '(' is
                // checked against the character to the right of the caret.
                char ch1 = pattern[0];
                ea.Satisfied = (SolriNex.Caret.RightChar == ch1);
            }
        }

        private void ctxCharLeftis_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = false;
            if (ea.Parameters.Count == 0)
                return;

            string pattern = ea.Parameters["character"].ValueAsStr;
            if ((pattern == null) || (pattern.Length == 0))
                return;

            char ch1 = pattern[0];
            // Outside expansion mode, the caret's left character is compared; during an expansion
            // or availability check, the handler tests whether Templates.LeftText ends with that
            // character.
            if (!SolriNex.TextExpansions.IsExpanding && !SolriNex.Templates.CheckingAvailability)
                ea.Satisfied = (SolriNex.Caret.LeftChar == ch1);
            else
            {
                string leftText = SolriNex.Templates.LeftText;
                ea.Satisfied = (leftText != null) && leftText.EndsWith(ch1.ToString());
            }
        }

        private void ctxRightTextContains_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = false;
            if (ea.Parameters.Count == 0)
                return;

            // The right-hand text always comes from the caret, with no template-mode switch,
            // unlike the left-text handlers.
            string pattern = ea.Parameters.GetString("searchText");
            ea.Satisfied = (SolriNex.Caret.RightText.IndexOf(pattern) >= 0);
        }

        private void ctxLeftTextContains_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = false;
            if (ea.Parameters.Count == 0)
                return;

            string pattern = ea.Parameters.GetString("searchText");
            string leftText;
            // The left-text source uses the same mode switch as ctxCharLeftis: caret text
            // normally, template LeftText during expansion or availability checks.
            if (!SolriNex.TextExpansions.IsExpanding && !SolriNex.Templates.CheckingAvailability)
                leftText = SolriNex.Caret.LeftText;
            else
                leftText = SolriNex.Templates.LeftText;
            // A null left text gives false instead of calling IndexOf on it.
            ea.Satisfied = (leftText != null) && (leftText.IndexOf(pattern) >= 0);
        }

        private void ctxCursorInWhiteSpace_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            bool result1 = false;
            bool result2 = false;
            char leftChar;
            char rightChar;

            // Both neighbours are classified by the same rule: a '\0' neighbour counts like a
            // space or a tab.
            SolriNex.Caret.GetSurroundingCharacters(out leftChar, out rightChar);

            switch (leftChar)
            {
                case '\0':
                case '\t':
                case ' ':
                    result1 = true;
                    break;
                default:
                    break;
            }

            switch (rightChar)
            {
                case '\0':
                case '\t':
                case ' ':
                    result2 = true;
                    break;
                default:
                    break;
            }

            // Both sides must be whitespace. For example, the caret between two spaces gives true,
            // while "x| " fails on the left and gives false.
            ea.Satisfied = result1 && result2;
        }

        private void ctxCSharpActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Language.IsCSharp;
        }

        private void ctxBasicActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Language.IsBasic;
        }

        private void ctxCPlusCPlus_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Language.IsCPlusPlus;
        }

        private void ctxXmlHtml_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Language.IsHTML_XML;
        }

        private void ctxLanguageMatches_ContextSatisfied(DevExpress.SolriNex.Core.ContextSatisfiedEventArgs ea)
        {
            // The language ID is read from ctxLanguageMatches's own Parameters collection, not
            // from ea.Parameters, and is compared with == as an exact case-sensitive string match.
            Parameter langParam = ctxLanguageMatches.Parameters["languageID"];
            ea.Satisfied = (SolriNex.Language.Active == langParam.ValueAsStr);
        }

        private void ctxTypesMatch_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            Parameter type1Param = ctxTypesMatch.Parameters["type1"];
            Parameter type2Param = ctxTypesMatch.Parameters["type2"];
            // Both type names come from ctxTypesMatch's own parameters; whether the two types
            // match is decided by the language service.
            ea.Satisfied = SolriNex.Language.TypesMatch(type1Param.ValueAsStr, type2Param.ValueAsStr);
        }

        private void ctxHasBoolean_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Clipboard.HasType("System.Boolean");
        }

        private void ctxHasString_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Clipboard.HasType("System.String");
        }

        private void ctxHasInteger_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Any one of the six listed signed or unsigned 16-, 32- or 64-bit integer types on the
            // clipboard satisfies the context; Byte and SByte are not among them.
            ea.Satisfied = SolriNex.Clipboard.HasType("System.Int16") ||
                              SolriNex.Clipboard.HasType("System.Int32") ||
                              SolriNex.Clipboard.HasType("System.Int64") ||
                              SolriNex.Clipboard.HasType("System.UInt16") ||
                              SolriNex.Clipboard.HasType("System.UInt32") ||
                              SolriNex.Clipboard.HasType("System.UInt64");
        }

        private void ctxHasType_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            Parameter type1Param = ctxHasType.Parameters["type"];
            string typeName = type1Param.ValueAsStr;
            // An empty or null type name returns without assigning ea.Satisfied.
            if (SolriNex.StrUtil.IsNullOrEmpty(typeName))
                return;
            ea.Satisfied = SolriNex.Clipboard.HasType(typeName);
        }

        private void ctxHasIdentifier_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // The clipboard's text content is passed to the language service's simple-identifier
            // test.
            ea.Satisfied = SolriNex.Language.IsSimpleIdentifier(SolriNex.Clipboard.GetText());
        }
        
        private void ctxLeftTextMatchesRegEx_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // The regex pattern is read from ea.Parameters, and the left text follows the same
            // caret-or-template switch as the other left-text handlers.
            string pattern = ea.Parameters["pattern"].ValueAsStr;
            string leftText;
            if (!SolriNex.TextExpansions.IsExpanding && !SolriNex.Templates.CheckingAvailability)
                leftText = SolriNex.Caret.LeftText;
            else
                leftText = SolriNex.Templates.LeftText;
            ea.Satisfied = SolriNex.RegEx.IsMatch(leftText,pattern);
        }

        private void ctxRightTextMatchesRegEx_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            string pattern = ea.Parameters["pattern"].ValueAsStr;
            // The right text always comes from the caret; the argument order is text first, then
            // pattern.
            ea.Satisfied = SolriNex.RegEx.IsMatch(SolriNex.Caret.RightText, pattern);
        }

        void ctxInXmlDocComment_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // Either the parser or the caret reporting an XML doc comment is enough.
            ea.Satisfied = SolriNex.Source.InsideXMLDocComment || SolriNex.Caret.InsideXmlDocComment;
        }

        private void ctxActiveLanguageSupported_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            // The active language counts as supported exactly when the language service has a
            // parser for it.
            ea.Satisfied = (SolriNex.Language.ActiveParser != null);
        }

        private void ctxCaretInVirtualSpace_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = SolriNex.Caret.InsideVirtualSpace;
        }
    }
}
