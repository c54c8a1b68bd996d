/*
 * Provides two refactorings that convert between a run of method-call statements and a single
 * Parallel.Invoke call. One wraps the selected calls into Parallel.Invoke; the other expands an
 * existing Parallel.Invoke back into separate statements. For each provider, CheckAvailability
 * runs a chain of validation checks, and Apply rebuilds elements with the active element builder,
 * generates code and replaces a text range. PreparePreview and HidePreview show the generated code
 * in a preview window and strike through the range it would replace. The preview range, the
 * preview window and the paint-subscription flag are shared by both refactorings, and the
 * method-as-parameter setting is copied into a field that later checks and code generation read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_Parallel
{
    /// <summary>
    /// Hosts the two refactoring providers built in InitializeComponent and routes their
    /// availability, apply and preview events to the private methods below.
    /// </summary>
    public class ExecuteStatementsPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Name parts of the Parallel.Invoke call, used both to recognise an existing call in
        /// IsValidMethodCall and to build a new one in GenerateParallelInvoke.
        /// </summary>
        private const string STR_Parallel = "Parallel";
        private const string STR_Invoke = "Invoke";

        /// <summary>
        /// Cached by the ElementBuilder property on first use; while it is null the next access
        /// fetches the builder for the active language.
        /// </summary>
        private ElementBuilder _ElementBuilder;

        /// <summary>
        /// True while EventNexus_EditorPaintForeground is subscribed, so repeated Prepare calls add
        /// the handler only once and Hide calls remove it only when it was added.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// The preview currently on screen; CreatePreviewWindow hides and replaces it, and the Hide
        /// handlers hide it and set it to null.
        /// </summary>
        private CodePreviewWindow _PreviewWindow;
        /// <summary>
        /// Range that the paint handler strikes through and InvalidatePreviews redraws; an empty
        /// range makes both of them return without doing anything.
        /// </summary>
        private SourceRange _PreviewRange;

        /// <summary>
        /// Copy of ParallelHelper.GetMethodAsParameterType, refreshed before
        /// IsValidSelectedElements or GetArgument run, because both read this field rather than the
        /// setting.
        /// </summary>
        private MethodAsParameterType _MethodAsParameterType;

        /// <summary>
        /// Designer container that owns both refactoring providers and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpExecuteStatementsInParallel;
        private DevExpress.Refactor.Core.RefactoringProvider rpExecuteStatementsInSerial;

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        private void InitializeFields()
        {
            _ElementBuilder = null;
        }

        /// <summary>
        /// Accepts an anonymous method, an AddressOf expression, or a reference whose declaration
        /// resolves to a Method; a reference to a field or local resolves to something else and
        /// fails, and null fails.
        /// </summary>
        private bool IsValidArgumentParallelInvoke(Expression argument)
        {
            if (argument == null)
                return false;

            if (argument is AnonymousMethodExpression)
                return true;

            if (argument is AddressOfExpression)
                return true;

            if (argument is ElementReferenceExpression)
            {
                Method activeMethod = (argument as ElementReferenceExpression).GetDeclaration() as Method;
                if (activeMethod != null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Matches only calls shaped like Parallel.Invoke(a, b, ...): the name must be Invoke and
        /// its qualifier a method reference whose own qualifier is named Parallel. At least two
        /// arguments are required, so Parallel.Invoke(A) is rejected while Parallel.Invoke(A, B)
        /// passes only if every argument passes IsValidArgumentParallelInvoke.
        /// </summary>
        private bool IsValidMethodCall(MethodCall activeMethodCall)
        {
            if (activeMethodCall.Name != STR_Invoke)
                return false;

            MethodReferenceExpression methodReferenceQualifier = activeMethodCall.Qualifier as MethodReferenceExpression;
            if (methodReferenceQualifier == null)
                return false;

            Expression qualifier = methodReferenceQualifier.Qualifier;
            if ((qualifier == null) || (qualifier.Name != STR_Parallel))
                return false;

            ExpressionCollection arguments = activeMethodCall.Arguments;
            if ((arguments == null) || (arguments.Count <= 1))
                return false;

            foreach (Expression argument in arguments)
            {
                if (!IsValidArgumentParallelInvoke(argument))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// With a selection, the selection must equal the call's range exactly. Without one, the
        /// caret must lie in the span from the call's start to the end of its name (the whole of
        /// "Parallel.Invoke") or inside one of the argument ranges; any other caret position
        /// returns false.
        /// </summary>
        private bool IsValidSelection_InSerial(MethodCall activeMethodCall, bool selectionExists, SourcePoint caret, SourceRange selection)
        {
            if (selectionExists)
            {
                if (selection.IsEmpty)
                    return false;

                return activeMethodCall.Range == selection;
            }
            else
            {
                if (caret.IsEmpty)
                    return false;

                SourceRange fullNameRange = GetFullNameRange(activeMethodCall);
                if (fullNameRange.Contains(caret))
                    return true;

                ExpressionCollection arguments = activeMethodCall.Arguments;
                if ((arguments == null) || (arguments.Count == 0))
                    return false;

                foreach (Expression argument in arguments)
                {
                    if (argument.Range.Contains(caret))
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Checks run in order: the installed-extensions test, locating the enclosing call
        /// statement, the caret or selection position, then the call's shape.
        /// </summary>
        private bool IsAvailable_InSerial(LanguageElement active, bool selectionExists, SourcePoint caret, SourceRange selection)
        {
            if (!ParallelHelper.IsInstallParallelExtensions())
                return false;

            MethodCall activeMethodCall = GetActiveMethodCall(active);
            if (activeMethodCall == null)
                return false;

            if (!IsValidSelection_InSerial(activeMethodCall, selectionExists, caret, selection))
                return false;

            if (!IsValidMethodCall(activeMethodCall))
                return false;

            return true;
        }

        /// <summary>
        /// Spans from the selection start to the first statement's start, for example the
        /// indentation when the selection begins at column 1 and the statement at column 9. It is
        /// empty when the element has no range.
        /// </summary>
        private SourceRange GetBeforeRange(LanguageElement element, SourceRange selection)
        {
            SourceRange elementRange = element.Range;
            if (elementRange.IsEmpty)
                return SourceRange.Empty;

            return new SourceRange(selection.Start, elementRange.Start);
        }

        /// <summary>
        /// Spans from the last statement's end to the selection end, covering anything selected
        /// after the final statement.
        /// </summary>
        private SourceRange GetAfterRange(LanguageElement element, SourceRange selection)
        {
            SourceRange elementRange = element.Range;
            if (elementRange.IsEmpty)
                return SourceRange.Empty;

            return new SourceRange(elementRange.End, selection.End);
        }

        /// <summary>
        /// True only for a non-empty range whose text trims to nothing. An empty range counts as
        /// not blank, so IsValidSelection_InParallel rejects it.
        /// </summary>
        private bool IsRangeWithoutText(SourceRange range, TextDocument document)
        {
            if (range.IsEmpty)
                return false;

            string text = document.GetText(range);
            text = text.Trim();
            return text == String.Empty;
        }

        /// <summary>
        /// Every element must be a method call statement whose declaration resolves to a Method. In
        /// Basic, or when the method-reference setting is active, calls must take no arguments,
        /// because GetArgument then emits AddressOf or a bare method reference that carries no
        /// arguments. The method-reference setting also requires a void method.
        /// </summary>
        private bool IsValidSelectedElements(LanguageElementCollection selectedElements)
        {
            foreach (LanguageElement element in selectedElements)
            {
                MethodCall methodCall = element as MethodCall;
                if (methodCall == null)
                    return false;

                if (SolriNex.Language.IsBasic || (_MethodAsParameterType == MethodAsParameterType.UseMethodReference))
                {
                    if (methodCall.ArgumentsCount > 0)
                        return false;
                }

                Method methodDeclaration = element.GetDeclaration() as Method;
                if (methodDeclaration == null)
                    return false;

                if (_MethodAsParameterType == MethodAsParameterType.UseMethodReference)
                {
                    if (methodDeclaration.MethodType != MethodTypeEnum.Void)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Precondition: the collection is non-empty, because it indexes the first and last
        /// element. The selection may extend beyond the first and last whole statements only by
        /// whitespace.
        /// </summary>
        private bool IsValidSelection_InParallel(LanguageElementCollection selectedElements, SourceRange selection, TextDocument document)
        {
            int count = selectedElements.Count;
            LanguageElement firstElement = selectedElements[0];
            LanguageElement lastElement = selectedElements[count - 1];

            SourceRange beforeRange = GetBeforeRange(firstElement, selection);
            SourceRange afterRange = GetAfterRange(lastElement, selection);

            return IsRangeWithoutText(beforeRange, document) && IsRangeWithoutText(afterRange, document);
        }

        /// <summary>
        /// CutComments strips comment elements from this local collection, so a selection of only
        /// comments fails the following count check, and comments between calls do not fail the
        /// method-call test. The setting is refreshed first because IsValidSelectedElements reads
        /// the field.
        /// </summary>
        private bool IsAvailable_InParallel(LanguageElement active, bool selectionExists, SourceRange selection, TextDocument document)
        {
            if (!ParallelHelper.IsInstallParallelExtensions())
                return false;

            LanguageElementCollection selectedElements = GetSelectedElements(active, selectionExists, selection);
            if ((selectedElements == null) || (selectedElements.Count == 0))
                return false;

            if (!IsValidSelection_InParallel(selectedElements, selection, document))
                return false;

            CutComments(selectedElements);
            if (selectedElements.Count == 0)
                return false;           
            
            _MethodAsParameterType = ParallelHelper.GetMethodAsParameterType();
            if (!IsValidSelectedElements(selectedElements))
                return false;

            return true;
        }

        /// <summary>
        /// Turns each Parallel.Invoke argument into standalone call statements, in argument order.
        /// Inside an anonymous method, each child node becomes one statement: existing call
        /// statements are cloned, call expressions are rebuilt as statements, and other nodes go to
        /// BuildMethodCall. A method reference becomes a call with no arguments, and AddressOf is
        /// unwrapped to its inner expression. For example, Parallel.Invoke(delegate { A(1); }, B)
        /// yields A(1); and B(); while arguments of any other kind add nothing.
        /// </summary>
        private LanguageElementCollection GetStatementsFromMethodCall(MethodCall methodCall)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            ExpressionCollection arguments = methodCall.Arguments;
            if ((arguments == null) || (arguments.Count == 0))
                return result;

            foreach (Expression argument in arguments)
            {
                if (argument is AnonymousMethodExpression)
                {
                    NodeList nodes = argument.Nodes;
                    if ((nodes != null) && (nodes.Count != 0))
                    {
                        foreach (LanguageElement argumentElement in nodes)
                        {
                            if (argumentElement is MethodCall)
                            {
                                LanguageElement le = argumentElement.Clone() as LanguageElement;
                                if (le != null)
                                {
                                    result.Add(le);
                                }
                            }
                            else if (argumentElement is MethodCallExpression)
                            {
                                MethodCallExpression mce = (MethodCallExpression)argumentElement;

                                // The expression's qualifier is the called method reference; a
                                // call statement is built from it and the original argument list
                                // is attached, so expression-form A(1) becomes the statement A(1).
                                Expression qualifier = mce.Qualifier;
                                MethodCall qualifierMethodCall = ElementBuilder.BuildMethodCall(qualifier);

                                qualifierMethodCall.Arguments = mce.Arguments;

                                result.Add(qualifierMethodCall);
                            }
                            else
                            {
                                MethodCall methodCallArgument = ElementBuilder.BuildMethodCall(argumentElement);
                                result.Add(methodCallArgument);
                            }
                        }
                    }
                }
                else if (argument is ElementReferenceExpression)
                {
                    MethodCall methodCallArgument = ElementBuilder.BuildMethodCall(argument);
                    result.Add(methodCallArgument);
                }
                else if (argument is AddressOfExpression)
                {
                    MethodCall methodCallArgument = ElementBuilder.BuildMethodCall((argument as AddressOfExpression).Expression);
                    result.Add(methodCallArgument);
                }
            }

            return result;
        }

        /// <summary>
        /// Concatenates the generated text of every new statement and drops the final line
        /// terminator. It wraps the text in the Caret and BlockAnchor text commands that
        /// TextExpansions.Insert interprets. The old call's text is deleted first, so the insert at
        /// range.Start lands exactly where the call began.
        /// </summary>
        private void ChangeDocument(LanguageElement oldElement, LanguageElementCollection newElements, TextDocument document)
        {
            SourceRange range = oldElement.Range;

            string newText = String.Empty;

            foreach (LanguageElement element in newElements)
            {    
                newText += SolriNex.Language.GenerateElement(element);
            }
            newText = SolriNex.StrUtil.RemoveLastLineTerminator(newText);

            newText = TextCommands.Caret + newText + TextCommands.BlockAnchor;

            document.DeleteText(range);

            SolriNex.TextExpansions.Insert(document, range.Start, newText, false, true);
        }

        /// <summary>
        /// Re-locates the Parallel.Invoke statement from the active element; the document is left
        /// unchanged when no call is found or it yields no statements.
        /// </summary>
        private void ApplyRefactoringInSerial(LanguageElement active, TextDocument document)
        {
            MethodCall activeMethodCall = GetActiveMethodCall(active);
            if (activeMethodCall == null)
                return;

            LanguageElementCollection newElements = GetStatementsFromMethodCall(activeMethodCall);
            if ((newElements == null) || (newElements.Count == 0))
                return;

            ChangeDocument(activeMethodCall, newElements, document);
        }

        /// <summary>
        /// Builds the call name from the language's type access operator and attaches one argument
        /// per statement, produced by GetArgumentsMethodCall in the same order.
        /// </summary>
        private LanguageElement GenerateParallelInvoke(LanguageElementCollection elements)
        {
            string strParallelInvoke = STR_Parallel + SolriNex.Language.TypeAccessOperator + STR_Invoke;
            MethodCall result = ElementBuilder.BuildMethodCall(strParallelInvoke);

            ExpressionCollection arguments = GetArgumentsMethodCall(elements);
            result.Arguments = arguments;

            return result;
        }

        /// <summary>
        /// Returns a new collection in reverse order; CutComments uses it to restore source order
        /// after collecting comments back to front.
        /// </summary>
        private CommentCollection ReverseComments(CommentCollection comments)
        {
            CommentCollection result = new CommentCollection();
            for (int i = comments.Count - 1; i >= 0; i--)
            {
                result.Add(comments[i]);
            }
            return result;
        }

        /// <summary>
        /// Removes comment elements from the caller's collection and returns them in source order.
        /// Indices are collected first and removed from the highest down, so earlier indices stay
        /// valid. For comments at 1 and 3, index 3 is removed, then index 1, giving [c3, c1], which
        /// ReverseComments turns into [c1, c3].
        /// </summary>
        private CommentCollection CutComments(LanguageElementCollection elements)
        {
            List<int> indicesComment = new List<int>();

            int count = elements.Count;
            for (int i = 0; i < count; i++)
            {
                LanguageElement element = elements[i];
                if (element is Comment)
                {
                    indicesComment.Add(i);
                }
            }

            indicesComment.Reverse();

            CommentCollection comments = new CommentCollection();
            foreach (int index in indicesComment)
            {
                Comment comment = elements[index] as Comment;
                elements.RemoveAt(index);
                comments.Add(comment);
            }

            return ReverseComments(comments);
        }

        /// <summary>
        /// Writes the cut comments first and then the Parallel.Invoke call, so comments that sat
        /// among the statements end up above the call. The range is deleted before inserting at its
        /// start. Afterwards a namespace reference to System.Threading is declared for the
        /// generated Parallel name.
        /// </summary>
        private void ChangeDocument(SourceRange range, CommentCollection comments, LanguageElement element, TextDocument document)
        {
            string sText = String.Empty;

            foreach (Comment comment in comments)
            {
                sText += SolriNex.Language.GenerateElement(comment);
            }

            sText += SolriNex.Language.GenerateElement(element);

            sText = TextCommands.Caret + SolriNex.StrUtil.RemoveLastLineTerminator(sText);

            document.DeleteText(range);

            SolriNex.TextExpansions.Insert(document, range.Start, sText, false, true);

            SolriNex.Source.DeclareNamespaceReference("System.Threading");
        }

        /// <summary>
        /// Re-collects the selected statements treating the selection as present. It replaces only
        /// the span from the first statement's start to the last one's end, so whitespace selected
        /// around them is kept. The setting is refreshed before GenerateParallelInvoke because
        /// GetArgument reads the field.
        /// </summary>
        private void ApplyRefactoringInParallel(LanguageElement active, SourceRange selection, TextDocument document)
        {
            LanguageElementCollection selectedElements = GetSelectedElements(active, true, selection);
            if (selectedElements == null)
                return;

            SourceRange fullRange = GetFullRange(selectedElements);
            if (fullRange.IsEmpty)
                return;

            CommentCollection comments = CutComments(selectedElements);
            _MethodAsParameterType = ParallelHelper.GetMethodAsParameterType();
            LanguageElement parallelInvoke = GenerateParallelInvoke(selectedElements);
            if (parallelInvoke == null)
                return;

            ChangeDocument(fullRange, comments, parallelInvoke, document);
        }

        /// <summary>
        /// Scans only the direct child nodes of the enclosing method and returns the first one
        /// whose range contains the active element, cast to MethodCall. If that node is another
        /// kind of statement, such as an if block wrapping the call, the result is null.
        /// </summary>
        private MethodCall GetActiveMethodCall(LanguageElement active)
        {
            if (active == null)
                return null;

            Method parentMethod = active.GetParentMethod();
            if (parentMethod == null)
                return null;

            NodeList methodNodes = parentMethod.Nodes;
            if ((methodNodes == null) || (methodNodes.Count == 0))
                return null;

            foreach (LanguageElement element in methodNodes)
            {
                if (element == null)
                    return null;

                if (element.Range.Contains(active.Range))
                    return element as MethodCall;
            }

            return null;
        }

        /// <summary>
        /// Covers the call from its start through the end of its name, for example the
        /// "Parallel.Invoke" part of Parallel.Invoke(A, B).
        /// </summary>
        private SourceRange GetFullNameRange(MethodCall activeMethodCall)
        {
            return new SourceRange(activeMethodCall.Range.Start, activeMethodCall.NameRange.End);
        }

        /// <summary>
        /// Returns the active element itself when it is a method, otherwise its enclosing method.
        /// </summary>
        private Method GetActiveScope(LanguageElement active)
        {
            if (active == null)
                return null;

            if (active is Method)
                return (Method)active;

            return active.GetParentMethod();
        }

        /// <summary>
        /// Collects, in node order, the direct child nodes of the method whose ranges lie wholly
        /// inside the selection; a partly selected statement is left out. The result is empty when
        /// there is no selection or no enclosing method, and null when the method has no nodes.
        /// </summary>
        private LanguageElementCollection GetSelectedElements(LanguageElement active, bool selectionExists, SourceRange selection)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            if (!selectionExists || selection.IsEmpty)
                return result;

            Method scope = GetActiveScope(active);
            if(scope == null)
                return result;

            NodeList nodes = scope.Nodes;
            if ((nodes == null) || (nodes.Count == 0))
                return null;

            foreach (LanguageElement element in nodes)
            {
                if (element == null)
                    continue;

                SourceRange elementRange = element.Range;
                if (elementRange.IsEmpty)
                    continue;

                if (selection.Contains(elementRange))
                {
                    result.Add(element);
                }
            }

            return result;
        }

        /// <summary>
        /// Assumes the collection is in source order: the range runs from the first element's start
        /// to the last element's end.
        /// </summary>
        private SourceRange GetFullRange(LanguageElementCollection elements)
        {
            if ((elements == null) || (elements.Count == 0))
                return SourceRange.Empty;

            int count = elements.Count;
            LanguageElement firstElement = elements[0];
            LanguageElement latElement = elements[count - 1];

            if ((firstElement == null) || (latElement == null))
                return SourceRange.Empty;

            return new SourceRange(firstElement.Range.Start, latElement.Range.End);
        }

        /// <summary>
        /// Basic always gets an AddressOf expression. C# follows the setting: UseDelegateAlways
        /// wraps every call in a delegate, UseMethodReference always emits a method reference, and
        /// UseDelegateWhenNeeded chooses per call. For example, A() becomes the reference A, while
        /// B(1) becomes a delegate because it has arguments. Any other setting value returns null.
        /// </summary>
        private Expression GetArgument(MethodCall methodCall)
        {
            if (SolriNex.Language.IsBasic)
            {
                return ParallelHelper.GetAddressOfExpression(methodCall);
            }
            else
            {
                switch (_MethodAsParameterType)
                {
                    case MethodAsParameterType.UseDelegateAlways:
                        return ParallelHelper.GetDelegate(methodCall);
                    case MethodAsParameterType.UseDelegateWhenNeeded:
                        if (methodCall.ArgumentsCount > 0)
                            return ParallelHelper.GetDelegate(methodCall);
                        else
                            return ParallelHelper.GetMethodReference(methodCall);
                    case MethodAsParameterType.UseMethodReference:
                       return ParallelHelper.GetMethodReference(methodCall);
                }
            }

            return null;
        }

        /// <summary>
        /// Produces one argument per element in order. A non-call element or a failed conversion
        /// makes the whole result null rather than a partial list.
        /// </summary>
        private ExpressionCollection GetArgumentsMethodCall(LanguageElementCollection elements)
        {
            ExpressionCollection result = new ExpressionCollection();

            foreach (LanguageElement element in elements)
            {
                MethodCall methodCall = element as MethodCall;
                if (methodCall == null)
                    return null;

                Expression argument = GetArgument(methodCall);
                if (argument == null)
                    return null;

                result.Add(argument);
            }

            return result;
        }

        /// <summary>
        /// Shared by both providers: they are offered only in Basic and C#.
        /// </summary>
        private void rpExecuteStatements_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = SolriNex.Language.IsBasic || SolriNex.Language.IsCSharp;
        }

        /// <summary>
        /// Passes whether a selection exists separately from its range; IsAvailable_InParallel
        /// ignores the range when there is no selection.
        /// </summary>
        private void rpExecuteStatatementsInParallel_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable_InParallel(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.TextDocument);
        }

        private void rpExecuteStatatementsInParallel_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoringInParallel(ea.Element, ea.SelectionRange, ea.TextDocument);
        }

        private void rpExecuteStatatementsInParallel_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreviewInParallel(ea.Element, ea.SelectionRange, ea.TextView);
        }

        private void rpExecuteStatatementsInParallel_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            HidePreviewInParallel(ea.Element, ea.TextView);
        }

        /// <summary>
        /// The serial check also uses the caret, because it can be offered without any selection.
        /// </summary>
        private void rpExecuteStatementsInSerial_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable_InSerial(ea.Element, ea.Selection.Exists, ea.Caret, ea.SelectionRange);
        }

        private void rpExecuteStatementsInSerial_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoringInSerial(ea.Element, ea.TextDocument);
        }

        private void rpExecuteStatementsInSerial_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreviewInSerial(ea.Element, ea.TextView);
        }

        private void rpExecuteStatementsInSerial_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            HidePreviewInSerial(ea.TextView);
        }

        /// <summary>
        /// Records the selection as the range to strike through and refreshes the setting before
        /// building the text. If the text is empty it returns early, but _PreviewRange keeps the
        /// selection. Otherwise it subscribes the paint handler once, redraws the new range and
        /// opens the window.
        /// </summary>
        private void PreparePreviewInParallel(LanguageElement active, SourceRange selection, TextView textView)
        {
            _PreviewRange = selection;
            _MethodAsParameterType = ParallelHelper.GetMethodAsParameterType();
            string strPreview = GetPreviewString(active, selection);
            if (String.IsNullOrEmpty(strPreview))
                return;

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
            }

            InvalidatePreviews(textView);
            CreatePreviewWindow(textView, strPreview);
        }

        /// <summary>
        /// Invalidates before clearing _PreviewRange, because InvalidatePreviews does nothing once
        /// the range is empty, and the struck-through area would then not be repainted.
        /// </summary>
        private void HidePreviewInParallel(LanguageElement active, TextView textView)
        {
            if (_PreviewWindow != null)
            {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
            }

            InvalidatePreviews(textView);
            _PreviewRange = SourceRange.Empty;
        }

        /// <summary>
        /// Strikes through the whole Parallel.Invoke statement that the serial refactoring would
        /// replace.
        /// </summary>
        private void PreparePreviewInSerial(LanguageElement active, TextView textView)
        {
            MethodCall activeMethodCall = GetActiveMethodCall(active);
            if (activeMethodCall == null)
                return;

            _PreviewRange = activeMethodCall.Range;
            string strPreview = GetPreviewString(activeMethodCall);
            if (String.IsNullOrEmpty(strPreview))
                return;

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
            }

            InvalidatePreviews(textView);
            CreatePreviewWindow(textView, strPreview);
        }

        /// <summary>
        /// Same teardown as HidePreviewInParallel: hide the window, unsubscribe if subscribed,
        /// invalidate, then clear the range.
        /// </summary>
        private void HidePreviewInSerial(TextView textView)
        {
            if (_PreviewWindow != null)
            {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
            }

            InvalidatePreviews(textView);
            _PreviewRange = SourceRange.Empty;
        }

        /// <summary>
        /// Produces the same text that the serial ChangeDocument inserts, without the caret and
        /// anchor commands.
        /// </summary>
        private string GetPreviewString(MethodCall methodCall)
        {
            LanguageElementCollection newElements = GetStatementsFromMethodCall(methodCall);
            if ((newElements == null) || (newElements.Count == 0))
                return string.Empty;

            string newText = String.Empty;

            foreach (LanguageElement element in newElements)
            {
                newText += SolriNex.Language.GenerateElement(element);
            }

            newText = SolriNex.StrUtil.RemoveLastLineTerminator(newText);
            return newText;
        }

        /// <summary>
        /// The comments cut here are discarded, so the preview shows only the Parallel.Invoke call,
        /// while Apply also writes the comments above it.
        /// </summary>
        private string GetPreviewString(LanguageElement active, SourceRange selection)
        {
            LanguageElementCollection selectedElements = GetSelectedElements(active, true, selection);
            if (selectedElements == null)
                return string.Empty;

            CutComments(selectedElements);

            LanguageElement parallelInvoke = GenerateParallelInvoke(selectedElements);
            if (parallelInvoke == null)
                return string.Empty;

            string result = SolriNex.Language.GenerateElement(parallelInvoke);
            return SolriNex.StrUtil.RemoveLastLineTerminator(result);
        }

        /// <summary>
        /// Inflates the range's rectangle by two space widths horizontally and one line height
        /// vertically on each side. For example, with space width 7 and line height 16, a 100x16
        /// rectangle grows to 128x48.
        /// </summary>
        private void InvalidatePreviews(TextView textView)
        {
            if (_PreviewRange.IsEmpty)
                return;

            int indent = textView.SpaceWidth * 2;
            int shadow = textView.LineHeight;

            Rectangle rect = textView.GetRectangleFromRange(_PreviewRange);
            rect.Inflate(indent, shadow);

            textView.Invalidate(rect);
        }

        /// <summary>
        /// On each foreground paint of the view in the event, draws a strike-through over
        /// _PreviewRange; the StrikeThrough object is disposed after every paint.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_PreviewRange.IsEmpty)
                return;

            using (StrikeThrough strikeThrough = new StrikeThrough())
            {
                strikeThrough.TextView = ea.TextView;
                strikeThrough.FillColor = RefactorColors.StrikeThrough;
                strikeThrough.Range = _PreviewRange;
                strikeThrough.Paint(ea.Graphics);
            }
        }

        /// <summary>
        /// Needs _PreviewRange set first, because the window is anchored at its top. Any earlier
        /// window is hidden before being replaced, and a null view shows nothing.
        /// </summary>
        private void CreatePreviewWindow(TextView textView, string strPreview)
        {
            if (textView == null)
                return;

            if (_PreviewWindow != null)
                _PreviewWindow.HidePreview();
            _PreviewWindow = new CodePreviewWindow(textView, _PreviewRange.Top);
            _PreviewWindow.AddCode(strPreview);
            _PreviewWindow.ShowPreview();

        }

        /// <summary>
        /// Fetches the builder for the active language on first access and reuses it afterwards.
        /// </summary>
        private ElementBuilder ElementBuilder
        {
            get
            {
                if (_ElementBuilder == null)
                {
                    _ElementBuilder = SolriNex.Language.GetActiveElementBuilder();
                }

                return _ElementBuilder;
            }
        }

        /// <summary>
        /// Builds the designer components, then overwrites the providers' names and descriptions
        /// with the UI text.
        /// </summary>
        public ExecuteStatementsPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Runs after InitializeComponent, so these values replace the descriptions the designer
        /// code set.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            this.rpExecuteStatementsInParallel.DisplayName = DevExpress.Refactor.Core.UI.ExecuteStatementsInParallel.Name;
            this.rpExecuteStatementsInParallel.Description = DevExpress.Refactor.Core.UI.ExecuteStatementsInParallel.Description;

            this.rpExecuteStatementsInSerial.DisplayName = DevExpress.Refactor.Core.UI.ExecuteStatementsInSerial.Name;
            this.rpExecuteStatementsInSerial.Description = DevExpress.Refactor.Core.UI.ExecuteStatementsInSerial.Description;
        }

        /// <summary>
        /// Disposing the container also disposes both refactoring providers, since each was
        /// constructed with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExecuteStatementsPlugIn));
            this.rpExecuteStatementsInParallel = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpExecuteStatementsInSerial = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpExecuteStatementsInParallel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExecuteStatementsInSerial)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpExecuteStatementsInParallel
            // 
            this.rpExecuteStatementsInParallel.ActionHintText = "";
            this.rpExecuteStatementsInParallel.AutoActivate = true;
            this.rpExecuteStatementsInParallel.AutoUndo = true;
            this.rpExecuteStatementsInParallel.Description = resources.GetString("rpExecuteStatementsInParallel.Description");
            this.rpExecuteStatementsInParallel.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpExecuteStatementsInParallel.Image")));
            this.rpExecuteStatementsInParallel.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpExecuteStatementsInParallel.NeedsSelection = false;
            this.rpExecuteStatementsInParallel.ProviderName = "Execute Statements in Parallel";
            this.rpExecuteStatementsInParallel.Register = true;
            this.rpExecuteStatementsInParallel.SupportsAsyncMode = false;
            this.rpExecuteStatementsInParallel.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpExecuteStatements_LanguageSupported);
            this.rpExecuteStatementsInParallel.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExecuteStatatementsInParallel_Apply);
            this.rpExecuteStatementsInParallel.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExecuteStatatementsInParallel_HidePreview);
            this.rpExecuteStatementsInParallel.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExecuteStatatementsInParallel_CheckAvailability);
            this.rpExecuteStatementsInParallel.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExecuteStatatementsInParallel_PreparePreview);
            // 
            // rpExecuteStatementsInSerial
            // 
            this.rpExecuteStatementsInSerial.ActionHintText = "";
            this.rpExecuteStatementsInSerial.AutoActivate = true;
            this.rpExecuteStatementsInSerial.AutoUndo = true;
            this.rpExecuteStatementsInSerial.Description = "Moves the child statements out from a Parallel.Invoke call and executes them seri" +
    "al. ";
            this.rpExecuteStatementsInSerial.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpExecuteStatementsInSerial.Image")));
            this.rpExecuteStatementsInSerial.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpExecuteStatementsInSerial.NeedsSelection = false;
            this.rpExecuteStatementsInSerial.ProviderName = "Execute Statements in Serial";
            this.rpExecuteStatementsInSerial.Register = true;
            this.rpExecuteStatementsInSerial.SupportsAsyncMode = false;
            this.rpExecuteStatementsInSerial.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpExecuteStatements_LanguageSupported);
            this.rpExecuteStatementsInSerial.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExecuteStatementsInSerial_Apply);
            this.rpExecuteStatementsInSerial.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExecuteStatementsInSerial_HidePreview);
            this.rpExecuteStatementsInSerial.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExecuteStatementsInSerial_CheckAvailability);
            this.rpExecuteStatementsInSerial.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExecuteStatementsInSerial_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpExecuteStatementsInParallel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExecuteStatementsInSerial)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
