/*
 * Merges a run of separately declared variables or constants, selected in the editor, into one
 * multi-variable declaration. The CheckAvailability handler collects the selected declarations
 * with GetSelectedVariables. It then checks that the selection adds only whitespace around them,
 * and that every variable shares the first one's type, visibility, static, readonly and const
 * flags. Apply collects the same list again and builds the combined text from names, initializers,
 * same-line comments and collected in-between comments. It then deletes the old range, and inserts
 * and formats the new text. The preview handlers store highlight ranges in two shared fields, draw
 * them from a subscribed editor paint handler and show a preview window; CheckAvailability and
 * TearDown null those fields so the next preview recomputes them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;

namespace Refactor_CreateMultivariableDeclaration {
    /// <summary>
    /// Holds preview state across provider events: the two range lists, the paint-subscription flag
    /// and the preview window stay alive from PreparePreview until HidePreview or the next reset.
    /// </summary>
    public class CreateMultivariableDeclarationPlugIn : StandardPlugIn {
        //ZenmeRix-generated code...
        #region InitializePlugIn
        RefactoringProvider rpCreateDeclaration;

        private IContainer components;

        /// <summary>
        /// True while EventNexus_EditorPaintForeground is subscribed. PreparePreview checks it so
        /// repeated previews add the handler once, and HidePreview checks it so the handler is
        /// removed only when it was added.
        /// </summary>
        bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Ranges of the text that survives into the new declaration: each name with its
        /// initializer or array modifier. They are painted with a brush stroke. Null means the
        /// ranges have not been computed since the last reset.
        /// </summary>
        ArrayList _UseCodeRanges;
        /// <summary>
        /// For every variable after the first, the span from the start of its declaration up to its
        /// name, meaning the type and modifier text that the merge drops. These spans are drawn
        /// struck through.
        /// </summary>
        ArrayList _RemoveCodeRanges;
        /// <summary>
        /// Set by CreateCodePreviewWindow and hidden and cleared by HidePreview.
        /// </summary>
        CodePreviewWindow _CodePreviewWindow;

        /// <summary>
        /// InitializeComponent must run first, because LoadUserInterfaceText writes to the provider
        /// that it creates.
        /// </summary>
        public CreateMultivariableDeclarationPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        /// <summary>
        /// Runs after InitializeComponent, so these values replace the "$"-prefixed placeholder
        /// texts assigned there.
        /// </summary>
        public void LoadUserInterfaceText() {
            //Get text from the central location (either a neutral core class or the originating assembly).
            rpCreateDeclaration.Description = DevExpress.Refactor.Core.UI.CreateMultivariableDeclaration.Description;
            rpCreateDeclaration.DisplayName = DevExpress.Refactor.Core.UI.CreateMultivariableDeclaration.Name;
            rpCreateDeclaration.ActionHintText = DevExpress.Refactor.Core.UI.CreateMultivariableDeclaration.ActionHintText;
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        /// <summary>
        /// Creates the provider inside the BeginInit/EndInit pair, sets its flags and wires the
        /// five handlers that drive availability, preview, apply and teardown.
        /// </summary>
        void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.rpCreateDeclaration = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateDeclaration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpCreateDeclaration
            // 
            this.rpCreateDeclaration.ActionHintText = "$Create declaration";
            this.rpCreateDeclaration.AutoActivate = true;
            this.rpCreateDeclaration.AutoUndo = true;
            this.rpCreateDeclaration.Description = "$Converts the declarations into a single-line, multi-variable declaration.";
            this.rpCreateDeclaration.ProviderName = "Create Multi-variable Declaration";
            this.rpCreateDeclaration.Register = true;
            this.rpCreateDeclaration.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateDeclaration_CheckAvailability);
            this.rpCreateDeclaration.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCreateDeclaration_PreparePreview);
            this.rpCreateDeclaration.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpCreateDeclaration_HidePreview);
            this.rpCreateDeclaration.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpCreateDeclaration_TearDown);
            this.rpCreateDeclaration.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateDeclaration_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateDeclaration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        /// <summary>
        /// Checks one variable against the reference values taken from the first variable. Its type
        /// text and visibility text must match exactly, and its const-ness must equal isConst.
        /// Example: if the first is `const int a = 1;` then isConst is true, so a following `int
        /// b;` fails the second clause of the Const test and returns false.
        /// </summary>
        private bool IsValidVariable(BaseVariable variable, TextDocument document, string type, string visibility, bool isConst) {
            if (variable == null || document == null || type == null || visibility == null)
                return false;
            // Type text comes from the same helper that produced the reference type, so both sides
            // are generated the same way before the string comparison.
            string varType = GetFirstVariableTypeName(document, variable);
            if (varType != type)
                return false;
            string varVisibility = variable.Visibility.ToString();
            if (varVisibility != visibility)
                return false;
            // A Const node is accepted only when isConst is true, and a non-Const node only when
            // isConst is false.
            if (((variable is DevExpress.SolriNex.StructuralParser.Const) && (!isConst)) || (!(variable is DevExpress.SolriNex.StructuralParser.Const) && (isConst != false)))
                return false;
            // Initialized variables can carry their own IsConst flag, which is held to the same
            // rule.
            if (variable is DevExpress.SolriNex.StructuralParser.InitializedVariable) {
                if (((((DevExpress.SolriNex.StructuralParser.InitializedVariable)variable).IsConst) && (!isConst)) || (!(((DevExpress.SolriNex.StructuralParser.InitializedVariable)variable).IsConst) && (isConst != false)))
                    return false;
            }
            return true;
        }
        private bool IsCommentSibling(LanguageElement sibling) {
            return (sibling is DevExpress.SolriNex.StructuralParser.Comment) && !(sibling is DevExpress.SolriNex.StructuralParser.XmlDocComment);
        }
        /// <summary>
        /// Returns false for fewer than two variables. Otherwise the first variable supplies every
        /// reference value, and each later entry must match its static and readonly flags and,
        /// through IsValidVariable, its type, visibility and const-ness. Entries that are not
        /// BaseVariable are skipped rather than rejected.
        /// </summary>
        private bool AreVariablesOfSameType(TextDocument document, ArrayList variables) {
            if (document == null || variables == null || variables.Count < 2)
                return false;
            BaseVariable firstVar = (BaseVariable)variables[0];
            // In C++, an array-typed first variable makes the whole group ineligible before any
            // comparison runs.
            if (SolriNex.Language.IsCPlusPlus) {
                if (firstVar.MemberTypeReference != null && firstVar.MemberTypeReference.IsArrayType) {
                    // CR doesn't handle grouping variables in C++ with array qualifiers
                    return false;
                }
            }
            string varType = GetFirstVariableTypeName(document, firstVar);
            string varVisibility = GetFirstVariableVisibility(document, firstVar);
            // An empty type or visibility text means the first variable could not be described, so
            // no grouping is offered.
            if (firstVar == null || varType == string.Empty || varVisibility == string.Empty)
                return false;

            //There are a number of modifiers applied to a variable declaration and
            //they should be stored in these flags
            bool isReadOnly = firstVar.IsReadOnly;
            bool isStatic = firstVar.IsStatic;
            // A variable counts as const when it is a Const node or an initialized variable
            // flagged IsConst.
            bool isConst = (firstVar is DevExpress.SolriNex.StructuralParser.Const) || ((firstVar is DevExpress.SolriNex.StructuralParser.InitializedVariable) && ((DevExpress.SolriNex.StructuralParser.InitializedVariable)firstVar).IsConst);

            for (int i = 1; i < variables.Count; i++) {
                DevExpress.SolriNex.StructuralParser.BaseVariable variable = variables[i] as DevExpress.SolriNex.StructuralParser.BaseVariable;
                if (variable != null) {
                    if (variable.IsStatic != isStatic)
                        return false;
                    if (variable.IsReadOnly != isReadOnly)
                        return false;
                    if (!IsValidVariable(variable, document, varType, varVisibility, isConst))
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Walks backward over the non-XML comments directly before the element. It returns the
        /// earliest of them, or the element itself when none precede it.
        /// </summary>
        private LanguageElement GetFirstCommentSibling(LanguageElement var) {
            if (var == null)
                return null;
            bool foundComment = false;
            LanguageElement prevComment = var;
            // A null sibling fails the `is` test, so the walk stops at the start of the sibling
            // chain.
            while (IsCommentSibling(prevComment.PreviousSibling)) {
                foundComment = true;
                prevComment = prevComment.PreviousSibling;
            }
            return foundComment ? prevComment : var;
        }
        /// <summary>
        /// Forward counterpart of GetFirstCommentSibling: returns the last non-XML comment that
        /// directly follows the element, or the element itself.
        /// </summary>
        private LanguageElement GetLastCommentSibling(LanguageElement var) {
            if (var == null)
                return null;
            bool foundComment = false;
            LanguageElement nextComment = var;
            while (IsCommentSibling(nextComment.NextSibling)) {
                foundComment = true;
                nextComment = nextComment.NextSibling;
            }
            return foundComment ? nextComment : var;
        }
        /// <summary>
        /// Widens the variable block to take in adjacent comments, then lets the selection reach
        /// beyond that block only across whitespace. Example: a selection that starts at column 0
        /// while the indented first declaration starts at column 4 leaves four spaces, which trim
        /// to empty, so it is valid. The trailing gap is examined only when the start does not
        /// precede the block.
        /// </summary>
        private bool IsValidSelection(TextDocument document, TextViewSelection selection, ArrayList variables) {
            if (document == null || selection == null || variables == null || variables.Count == 0)
                return false;
            LanguageElement firstVar = (LanguageElement)variables[0];
            LanguageElement lastVar = (LanguageElement)variables[variables.Count - 1];
            firstVar = GetFirstCommentSibling(firstVar);
            lastVar = GetLastCommentSibling(lastVar);

            SourceRange selRange = selection.LogicalRange;
            SourceRange varsRange = firstVar.Range;
            SourceRange lastVarRange = lastVar.Range;
            //We want to prevent those cases when a user has the variables selected 
            //incompletelly. 
            if (selRange.Start < varsRange.Start) {
                // If there's code before the selected range, check that it consists of 
                // comments and whitespaces only
                SourceRange range = new SourceRange(selRange.Start, varsRange.Start);
                string text = document.GetText(range);
                if (text.Trim() != string.Empty)
                    return false;
            } else if (selRange.End > lastVarRange.End) {
                SourceRange range = new SourceRange(lastVarRange.End, selRange.End);
                string text = document.GetText(range);
                if (text.Trim() != string.Empty)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Order of checks: a selection must exist, at least two whole declarations must be
        /// collected with no partial cut, the selection edges must be whitespace-only, and all
        /// variables must match in type and modifiers.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            //If there is no eventargs, fail
            if (ea == null)
                return RefactoringAvailability.NotAvailable;

            //If there isn't a valid selection, fail
            TextViewSelection selection = ea.TextView.Selection;
            if ((selection == null) || !selection.Exists)
                return RefactoringAvailability.NotAvailable;

            bool invalidSelection;
            ArrayList comments;
            // invalidSelection is set when the selection cuts through a node or runs into a
            // non-variable statement.
            ArrayList variables = GetSelectedVariables(ea.Element, selection, out invalidSelection, out comments);
            if ((variables == null) || (variables.Count < 2) || (invalidSelection))
                return RefactoringAvailability.NotAvailable;

            if (!IsValidSelection(ea.TextDocument, selection, variables))
                return RefactoringAvailability.NotAvailable;

            // Check if the variables in the selection are of the same type
            if (AreVariablesOfSameType(ea.TextDocument, variables))
                return RefactoringAvailability.Available;

            return RefactoringAvailability.NotAvailable;
        }
        /// <summary>
        /// Finds the node whose children are scanned for declarations. A method, accessor or type
        /// is its own scope. Otherwise the nearest enclosing method or accessor is used, then the
        /// enclosing type or module, and finally the active file node for file-level code.
        /// </summary>
        private LanguageElement GetActiveScope(LanguageElement active) {
            LanguageElement scope = null;
            if (active == null)
                return scope;

            if (
                (active is DevExpress.SolriNex.StructuralParser.Method) ||
                (active is DevExpress.SolriNex.StructuralParser.PropertyAccessor) ||
                (active is DevExpress.SolriNex.StructuralParser.EventAccessor) ||
                (active is DevExpress.SolriNex.StructuralParser.Class) ||
                (active is DevExpress.SolriNex.StructuralParser.Interface) ||
                (active is DevExpress.SolriNex.StructuralParser.Struct) ||
                (active is DevExpress.SolriNex.StructuralParser.Module)
                )
                return active;

            scope = active.GetParentMethodOrAccessor();
            if (scope == null)
                scope = active.GetParentClassInterfaceStructOrModule();
            if (scope == null)	// file scope
                return SolriNex.Source.ActiveFileNode;
            return scope;
        }
        /// <summary>
        /// Generates code for the element and strips its final line terminator, so the text
        /// inserted or previewed does not end with an extra line break.
        /// </summary>
        private string GetElementCode(LanguageElement element) {
            string code = SolriNex.Language.GenerateElement(element);
            return SolriNex.StrUtil.RemoveLastLineTerminator(code);
        }
        /// <summary>
        /// Scans the scope's child nodes in order and stops at the first node that starts after the
        /// selection end. A node with only one end inside the selection marks the selection
        /// invalid. Nodes that start at or after the selection start are classified: standalone
        /// variables and constants are collected, comments are handled by the toggle below, and any
        /// other node ends the scan.
        /// </summary>
        private ArrayList GetSelectedVariables(LanguageElement active, TextViewSelection selection, out bool invalidSelection, out ArrayList comments) {
            invalidSelection = false;
            comments = new ArrayList();

            ArrayList variables = new ArrayList();
            if (active == null || selection == null)
                return variables;

            LanguageElement activeScope = GetActiveScope(active);
            if (activeScope == null)
                return variables;

            // first toggles across a run of comments following a collected variable, and every
            // second comment in the run goes into comments. sepFound records that such a run is
            // open. Both flags reset at each variable.
            bool first = false, sepFound = false;

            SourceRange selRange = selection.LogicalRange;
            SourcePoint selStart = selRange.Start;
            SourcePoint selEnd = selRange.End;

            for (int index = 0; index < activeScope.NodeCount; index++) {
                LanguageElement node = activeScope.Nodes[index] as LanguageElement;
                if (node != null) {
                    SourcePoint varStart = node.Range.Start;
                    SourcePoint varEnd = node.Range.End;
                    if (varStart > selEnd)
                        break;

                    if ((selRange.Contains(varStart) && !selRange.Contains(varEnd)) ||
                        (selRange.Contains(varEnd) && !selRange.Contains(varStart))) {
                        // partial selection
                        invalidSelection = true;
                        break;
                    }
                    // Nodes starting before the selection start are ignored. Any such node that
                    // ended inside the selection was already rejected above as a partial
                    // selection.
                    if (selStart <= varStart) {	// variable selected totally
                        // Variables that already belong to a declaration list are not taken. They
                        // fall through to the non-variable branch and stop the scan.
                        if ((node is DevExpress.SolriNex.StructuralParser.Variable &&
                                (!((DevExpress.SolriNex.StructuralParser.Variable)node).IsInDeclarationList))
                            || (node is DevExpress.SolriNex.StructuralParser.Const)) {
                            first = false;
                            sepFound = false;

                            // For Basic, an initialized variable stops collection at that point.
                            // When multi-line comments are not supported, a variable carrying any
                            // comment detail node cancels the whole result with an empty list.
                            if (SolriNex.Language.Active == "Basic") {
                                if (node is DevExpress.SolriNex.StructuralParser.InitializedVariable)
                                    break; // Don't touch vars in BASIC that have initial values.
                                if (!SolriNex.Language.SupportsMultiLineComments()) {
                                    for (int dNode = 0; dNode < node.DetailNodeCount; dNode++) {
                                        DevExpress.SolriNex.StructuralParser.Comment comment = node.DetailNodes[dNode] as DevExpress.SolriNex.StructuralParser.Comment;
                                        if (comment != null)
                                            return new ArrayList();
                                    }
                                }
                            }
                            variables.Add(node);
                        } else if (node is DevExpress.SolriNex.StructuralParser.Comment) {
                            // Example: variable a, then comments c1 and c2, then variable b. c1
                            // sets first to true, c2 is added and sets first to false, and b
                            // resets both flags. Comments before the first variable are never
                            // collected.
                            if (variables.Count != 0) {
                                if (first) {
                                    comments.Add(node);
                                    first = false;
                                } else {
                                    first = true;
                                }
                                sepFound = true;
                            }
                        } else { // non-variable, that's not a comment
                            // The scan ends at any other node, but the selection counts as invalid
                            // only if it extends past that node's start.
                            if (selEnd > varStart)
                                invalidSelection = true;
                            break;
                        }
                    }
                }
            }

            // After the last variable, a comment run that ended on a collected comment drops that
            // comment. Example: two trailing comments add the second, and it is removed here,
            // while a single trailing comment adds nothing.
            if (sepFound && !first)
                comments.RemoveAt(comments.Count - 1);

            return variables;
        }
        /// <summary>
        /// The type is taken as text, from MemberType when there is no type reference and otherwise
        /// from generated code for the reference. This same text is the comparison key used in
        /// AreVariablesOfSameType and IsValidVariable.
        /// </summary>
        private string GetFirstVariableTypeName(TextDocument document, BaseVariable variable) {
            if (document == null || variable == null)
                return string.Empty;

            if (variable.MemberTypeReference == null)
                return variable.MemberType;

            return SolriNex.Language.GenerateExpressionCode(variable.MemberTypeReference);
        }
        /// <summary>
        /// Works on a clone of the type reference, so later changes such as dropping to the base
        /// type never touch the parsed variable. Example in Basic: for `Dim a(5) As Integer` the
        /// array type becomes its base type Integer, and `(5)` travels with the name through
        /// GetVariableNameWithModifiers.
        /// </summary>
        private TypeReferenceExpression GetFirstVariableType(BaseVariable variable) {
            if (variable == null || variable.MemberTypeReference == null)
                return null;

            TypeReferenceExpression tTypeRef = (TypeReferenceExpression)variable.MemberTypeReference.Clone();
            if (SolriNex.Language.IsBasic && tTypeRef.IsArrayType)
                tTypeRef = tTypeRef.BaseType;  // NOTE: BASIC array size are inlined with variable name and not a type qualifier
            return tTypeRef;
        }
        private string GetFirstVariableVisibility(TextDocument document, BaseVariable variable) {
            if (document == null || variable == null)
                return string.Empty;

            return variable.Visibility.ToString();
        }
        /// <summary>
        /// Returns the text of a non-XML comment that is the variable's next sibling and starts on
        /// the line where the variable ends. It returns empty when there is no such comment or the
        /// language lacks multi-line comment support. Single-line comments are copied verbatim from
        /// the document, and other comment types are regenerated from their Name.
        /// </summary>
        private string GetVariableComment(TextDocument document, BaseVariable variable) {
            if (variable == null)
                return string.Empty;
            if (!SolriNex.Language.SupportsMultiLineComments())
                return string.Empty;

            LanguageElement comment = variable.NextSibling;
            if (comment == null)
                return string.Empty;
            if (!(comment is DevExpress.SolriNex.StructuralParser.Comment))
                return string.Empty;
            if (comment is DevExpress.SolriNex.StructuralParser.XmlDocComment)
                return string.Empty;

            // NOTE: We only consider comments that start at the end (or near end) of the line,
            // where a variable declaration is and on the same line. Otherwise we'll end up 
            // dragging along big chunks of stuff that might not always be desireable.
            if (variable.EndLine != comment.StartLine)
                return string.Empty;

            DevExpress.SolriNex.StructuralParser.Comment sourceComment = (DevExpress.SolriNex.StructuralParser.Comment)comment;
            // If it is one-liner, just return it
            if (sourceComment.CommentType == CommentType.SingleLine)
                return document.GetText(sourceComment.Range);

            // NOTE: We need to create a new comment from the existing one for one very important reason.
            // When the parser parses code, multi-line comments that span multiple lines and start on the 
            // same line as calling code will have their starting column set to that of the calling code.
            // E.g. For:
            //   intFirst = 2	/* So we're going
            //               	 * with 2 here
            //               	 * Nothing important
            //               	 */
            //   Assert.Equal "Wrong", strSecond
            // The starting column of comments Name property would be 5 (counting from 0) since we'd want
            // the '/' part to be under the '=' from the line before it just to look pretty in case the comment
            // would be cut off. However when we insert this comment after the variable name in a declaration
            // the line isn't moved back to the end of the intFirst variable and this would result in a load
            // of whitespace before the commenting. 

            DevExpress.SolriNex.StructuralParser.Comment comment2 = new DevExpress.SolriNex.StructuralParser.Comment();
            comment2.Name = sourceComment.Name;
            // The rebuilt comment keeps the source comment's type and uses only its Name, which
            // drops the parser's column offset.
            comment2.CommentType = sourceComment.CommentType;
            // The regenerated comment's trailing line terminator is stripped so the comment can be
            // appended inline after a name.
            return SolriNex.StrUtil.RemoveLastLineTerminator(SolriNex.Language.GenerateElement(comment2));
        }
        /// <summary>
        /// Appends the document text of the first ArrayNameModifier detail node to the name.
        /// Example: name `a` with a modifier spanning `[10]` yields `a[10]`. Any later modifiers
        /// are ignored.
        /// </summary>
        private string GetVariableNameWithModifiers(TextDocument document, BaseVariable variable) {
            string variableName = string.Empty;
            if (document == null || variable == null)
                return variableName;

            variableName = variable.Name;
            for (int index = 0; index < variable.DetailNodeCount; index++) {
                LanguageElement node = (LanguageElement)variable.DetailNodes[index];
                if ((node != null) && (node is DevExpress.SolriNex.StructuralParser.ArrayNameModifier)) {
                    string detailNodeText = document.GetText(node.Range);
                    variableName += detailNodeText;
                    break; // NOTE: We currently do not support array qualifiers in C# and JavaScript
                }
            }
            return variableName;
        }

        /// <summary>
        /// Returns the document text of the initializer for an initialized variable, or of the
        /// Value for a constant, exactly as written in the source.
        /// </summary>
        private string GetExpressionText(TextDocument document, BaseVariable variable) {
            if (document == null || variable == null)
                return string.Empty;

            Expression expression = null;
            if (variable is InitializedVariable)
                expression = ((DevExpress.SolriNex.StructuralParser.InitializedVariable)variable).Expression;
            else if (variable is DevExpress.SolriNex.StructuralParser.Const)
                expression = ((DevExpress.SolriNex.StructuralParser.Const)variable).Value;
            if (expression == null)
                return string.Empty;

            return document.GetText(expression.Range);
        }
        /// <summary>
        /// Builds one entry of the comma-separated name list: name and array modifier, then ` = `
        /// and the initializer unless the variable uses a short initialize, then a space and any
        /// same-line comment. Example: `b` initialized with `5` gives `b = 5`.
        /// </summary>
        private string GetVariableName(TextDocument document, BaseVariable variable, bool isVarLast) {
            string variableName = string.Empty;
            if (document == null || variable == null)
                return variableName;

            variableName = GetVariableNameWithModifiers(document, variable);

            // A constant's value is written here for every constant but the last. The last one's
            // value is assigned to the generated Const by GenerateNewConstDeclaration.
            if ((variable is InitializedVariable) || ((variable is DevExpress.SolriNex.StructuralParser.Const) && (!isVarLast))) {
                bool shortInitialize = false;
                DevExpress.SolriNex.StructuralParser.InitializedVariable ivar = variable as DevExpress.SolriNex.StructuralParser.InitializedVariable;
                if (ivar != null)
                    shortInitialize = ivar.IsShortInitialize;
                if (!shortInitialize)
                    variableName += " = ";
                variableName += GetExpressionText(document, variable);
            }
            string varComment = GetVariableComment(document, variable);
            variableName += (varComment != string.Empty) ? " " + varComment : string.Empty;
            return variableName;
        }
        /// <summary>
        /// Spans from the start of the first variable to the end of the last. The end is extended
        /// to a following comment on the same line, using the same line test as GetVariableComment,
        /// so a comment carried into the new declaration is deleted with the old one.
        /// </summary>
        private SourceRange GetVariablesRange(ArrayList variables) {
            if ((variables == null) || (variables.Count == 0))
                return SourceRange.Empty;

            LanguageElement firstVar = variables[0] as LanguageElement;
            LanguageElement lastVar = variables[variables.Count - 1] as LanguageElement;
            if (firstVar == null || lastVar == null)
                return SourceRange.Empty;

            SourcePoint varsRangeEnd = lastVar.Range.End;
            // Check if the variables have a comment with them -- if they do the comment is assumed to be with
            // them and that comment has to be deleted as well.
            if (lastVar.NextSibling != null && lastVar.NextSibling is DevExpress.SolriNex.StructuralParser.Comment && SolriNex.Language.SupportsMultiLineComments() && lastVar.EndLine == lastVar.NextSibling.StartLine)
                varsRangeEnd = lastVar.NextSibling.Range.End;
            return new SourceRange(firstVar.Range.Start, varsRangeEnd);
        }
        /// <summary>
        /// Puts each collected in-between comment on its own line ahead of the declaration.
        /// Example: comments c1 and c2 produce "c1\r\nc2\r\n" followed by the declaration text.
        /// </summary>
        private string AddBetweenComments(TextDocument document, ArrayList comments, string declaration) {
            if (document == null || comments == null || declaration == null)
                return declaration;

            string resultedDeclaration = string.Empty;
            for (int index = 0; index < comments.Count; index++) {
                DevExpress.SolriNex.StructuralParser.Comment comment = comments[index] as DevExpress.SolriNex.StructuralParser.Comment;
                if (comment != null) {
                    string commentText = document.GetText(comment.Range);
                    resultedDeclaration = resultedDeclaration + commentText + "\r\n";
                }
            }

            return resultedDeclaration + declaration;
        }
        /// <summary>
        /// Builds one Const element whose name is the whole joined name list, with the first
        /// variable's type reference and static flag and the last variable's value. Visibility is
        /// copied only when scope, the event's MethodOrPropertyAccessor, is null and the language
        /// is not C++.
        /// </summary>
        private string GenerateNewConstDeclaration(TextDocument document, LanguageElement scope, BaseVariable firstVar, BaseVariable lastVar, TypeReferenceExpression typeRef, string name) {
            if (document == null || firstVar == null || lastVar == null || typeRef == null || SolriNex.StrUtil.IsNullOrEmpty(name))
                return string.Empty;

            DevExpress.SolriNex.StructuralParser.Const newConst = new DevExpress.SolriNex.StructuralParser.Const(name);
            newConst.MemberTypeReference = typeRef;
            // For global scope, we don't assign access specifier - this will violate tests
            if ((scope == null) && (!SolriNex.Language.IsCPlusPlus))
                newConst.Visibility = firstVar.Visibility;
            // The cast relies on the group check, which requires every variable to match the first
            // one's const-ness, so the last entry is a Const too.
            newConst.Value = ((DevExpress.SolriNex.StructuralParser.Const)lastVar).Value;
            newConst.IsStatic = firstVar.IsStatic;
            return GetElementCode(newConst);
        }
        /// <summary>
        /// Builds one Variable through the language's element builder, using the joined name list
        /// as its name. Access specifiers are always copied from the first variable, and visibility
        /// only under the same scope and C++ condition as for constants.
        /// </summary>
        private string GenerateMultivarDeclaration(TextDocument document, LanguageElement scope, BaseVariable firstVar, TypeReferenceExpression typeRef, string name) {
            if (document == null || firstVar == null || typeRef == null || SolriNex.StrUtil.IsNullOrEmpty(name))
                return string.Empty;

            ElementBuilder elemBuilder = SolriNex.Language.GetActiveElementBuilder();
            DevExpress.SolriNex.StructuralParser.Variable newVar = elemBuilder.BuildVariable(typeRef, name);
            // For global scope, we don't assign access specifier - this will violate tests
            if ((scope == null) && (!SolriNex.Language.IsCPlusPlus))
                newVar.Visibility = firstVar.Visibility;
            newVar.AccessSpecifiers = firstVar.AccessSpecifiers;

            return GetElementCode(newVar);
        }
        /// <summary>
        /// The first variable decides the form: a constant group becomes a Const element, and
        /// anything else becomes a plain variable declaration.
        /// </summary>
        private string GenerateNewDeclaration(TextDocument document, LanguageElement scope, ArrayList variables, TypeReferenceExpression type, string typeName, string name) {
            if (document == null || variables == null || variables.Count == 0 || type == null || name == null)
                return string.Empty;

            BaseVariable firstVar = (BaseVariable)variables[0];
            BaseVariable lastVar = (BaseVariable)variables[variables.Count - 1];
            if (firstVar == null || lastVar == null)
                return string.Empty;

            if (firstVar is DevExpress.SolriNex.StructuralParser.Const)
                return GenerateNewConstDeclaration(document, scope, firstVar, lastVar, type, name);

            // general variable: instance, out-of-class implementation or local
            return GenerateMultivarDeclaration(document, scope, firstVar, type, name);
        }
        /// <summary>
        /// Clones the variable for the C++ path and folds any same-line comment back into the
        /// clone. The comment is appended to the initializer as a snippet expression when the clone
        /// has an initializer, and to the name otherwise.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.Variable GetDeclarationClone(TextDocument document, BaseVariable sourceVar) {
            DevExpress.SolriNex.StructuralParser.Variable variable = (DevExpress.SolriNex.StructuralParser.Variable)sourceVar.Clone();
            // NOTE: This clones the variable
            // without extra intelligence... then we try to substitute comment back in.
            string varComment = GetVariableComment(document, sourceVar);
            if (!SolriNex.StrUtil.IsNullOrEmpty(varComment)) {
                // We should parse expression code before inserting
                if (variable is InitializedValue) {
                    string expression = SolriNex.Language.GenerateExpressionCode(((InitializedValue)variable).Expression);
                    ((InitializedValue)variable).Expression = new SnippetExpression(expression + " " + varComment);
                } else
                    variable.Name = variable.Name + " " + varComment;
            }
            return variable;
        }
        /// <summary>
        /// Gathers the type, the joined names and per-variable clones while the parsed nodes are
        /// still in the document, since CreateDeclaration deletes them afterwards. C++ generates
        /// the linked list of clones, and other languages generate one element named by the joined
        /// list. Collected comments are prepended last.
        /// </summary>
        private string GetNewDeclaration(TextDocument document, LanguageElement scope, ArrayList variables, ArrayList comments) {
            if (variables == null)
                return string.Empty;

            // NOTE: Based off of the first variable, we know what type of tokens to use for the 
            // generation of the new declaration, so I decided to make a simple decision tree, which
            // will generate new declarations for different cases differently
            BaseVariable firstVar = (BaseVariable)variables[0];
            TypeReferenceExpression firstVarTypeRef = GetFirstVariableType(firstVar);
            // We have to get all this info before variables are removed
            string firstVarTypename = GetFirstVariableTypeName(document, firstVar);
            string newVarName = string.Empty;
            // NOTE: Old method uses ElementBuilder, while C++ uses LanguageElements
            // We could have used ElementBuilder in C++ if it was supported
            ElementBuilder elemBuilder = SolriNex.Language.GetActiveElementBuilder();
            DevExpress.SolriNex.StructuralParser.ElementList elems = new DevExpress.SolriNex.StructuralParser.ElementList();
            for (int index = 0; index < variables.Count; index++) {
                BaseVariable variable = variables[index] as BaseVariable;
                if (variable != null) {
                    string varName = GetVariableName(document, variable, index == variables.Count - 1);
                    // Entries are joined with ", " and no separator follows the last one. Example:
                    // a, b initialized with 5, and c give "a, b = 5, c".
                    newVarName = newVarName + varName + ((index != variables.Count - 1) ? ", " : string.Empty);
                    DevExpress.SolriNex.StructuralParser.Variable declarationClone = GetDeclarationClone(document, variable);
                    elems.AddNode(declarationClone);
                }
            }

            string declaration;
            //NEW -> CPP parser working exclusively with LanguageElements
            if (SolriNex.Language.IsCPlusPlus) {
                // Each clone is linked to its neighbours in both directions, so the whole chain is
                // generated as one declaration list.
                for (int index = 0; index < elems.NodeCount; index++) {
                    // 0 > 1; 1 > 2 ...
                    if (index < elems.NodeCount - 1) {
                        ((DevExpress.SolriNex.StructuralParser.Variable)elems.Nodes[index]).SetNextVariable((DevExpress.SolriNex.StructuralParser.Variable)elems.Nodes[index + 1]);
                    }
                    // 3 > 2; 2 > 1 ...
                    if (index > 0) {
                        ((DevExpress.SolriNex.StructuralParser.Variable)elems.Nodes[index]).SetPreviousVariable((DevExpress.SolriNex.StructuralParser.Variable)elems.Nodes[index - 1]);
                    }
                }
                declaration = GetElementCode(elems);
            }
            else
                declaration = GenerateNewDeclaration(document, scope, variables, firstVarTypeRef, firstVarTypename, newVarName);

            return AddBetweenComments(document, comments, declaration);
        }
        /// <summary>
        /// The old declarations are deleted first, then the new text is inserted at the first
        /// variable's start. That point is also the start of the deleted range, so it is still
        /// valid after the deletion. The inserted range is formatted and the caret moves to its
        /// start.
        /// </summary>
        private void CreateDeclaration(TextDocument document, ArrayList variables, string declaration) {
            if (document == null || variables == null || variables.Count == 0 || declaration == null)
                return;

            SourcePoint firstCaretPosition = ((LanguageElement)variables[0]).Range.Start;
            SourcePoint insertPosition = firstCaretPosition.Clone();
            SourceRange varsRange = GetVariablesRange(variables);
            document.DeleteText(varsRange);
            SourceRange insertedRange = document.InsertText(insertPosition, declaration);
            document.Format(insertedRange);
            SolriNex.Caret.MoveTo(insertPosition);
        }
        /// <summary>
        /// Shared by Apply and the preview window, and it recollects the selected variables each
        /// time it is called. The out list is assigned before any check, so callers always get a
        /// list. The method returns an empty string when fewer than two variables are found or the
        /// selection is invalid.
        /// </summary>
        private string GetMultivariableDeclaration(TextDocument document, TextViewSelection selection, LanguageElement element, LanguageElement scope, out ArrayList variables) {
            variables = new ArrayList();
            if (document == null || selection == null || element == null)
                return string.Empty;

            ArrayList comments;
            bool invalid;
            variables = GetSelectedVariables(element, selection, out invalid, out comments);
            if ((variables == null) || (variables.Count < 2) || (invalid))
                return string.Empty;

            return GetNewDeclaration(document, scope, variables, comments);
        }

        /// <summary>
        /// Nulling the ranges makes the next PreparePreview recompute them from the current
        /// selection.
        /// </summary>
        void InitializeFields() {
            _UseCodeRanges = null;
            _RemoveCodeRanges = null;
        }

        /// <summary>
        /// Resets preview ranges on every availability check, so the highlights track selection
        /// changes.
        /// </summary>
        private void rpCreateDeclaration_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            InitializeFields();
            ea.Availability = GetAvailability(ea);
        }
        private void rpCreateDeclaration_Apply(object sender, ApplyRefactoringEventArgs ea) {
            ArrayList variables;
            string declaration = GetMultivariableDeclaration(ea.TextDocument, ea.TextView.Selection, ea.Element, ea.MethodOrPropertyAccessor, out variables);
            CreateDeclaration(ea.TextDocument, variables, declaration);
        }
        private void rpCreateDeclaration_TearDown(object sender, TearDownRefactoringEventArgs ea) {
            InitializeFields();
        }
        /// <summary>
        /// Fills both preview range lists for the selected variables. An initialized variable whose
        /// expression is null is skipped entirely. Example: for `int a;` and `int b;`, the use
        /// ranges are `a` and `b`, and the single remove range covers `int ` before `b`, because
        /// the first declaration keeps its type.
        /// </summary>
        private void GetPreviewRanges(LanguageElement active, TextViewSelection selection) {
            if (active == null || selection == null)
                return;

            bool invalid;
            ArrayList comments;
            ArrayList variables = GetSelectedVariables(active, selection, out invalid, out comments);
            if ((variables == null) || (variables.Count < 2))
                return;

            _UseCodeRanges = new ArrayList();
            _RemoveCodeRanges = new ArrayList();
            for (int index = 0; index < variables.Count; index++) {
                DevExpress.SolriNex.StructuralParser.BaseVariable variable = variables[index] as DevExpress.SolriNex.StructuralParser.BaseVariable;
                if (variables != null) {
                    if (variable is DevExpress.SolriNex.StructuralParser.InitializedVariable) {
                        Expression exp = ((DevExpress.SolriNex.StructuralParser.InitializedVariable)variable).Expression;
                        if (exp == null)
                            continue;
                        // For initialized variables, the kept span runs from the name through the
                        // end of the initializer.
                        _UseCodeRanges.Add(new SourceRange(variable.NameRange.Start, exp.Range.End));
                    } else {
                        SourceRange nameRange = variable.NameRange;
                        for (int dNode = 0; dNode < variable.DetailNodeCount; dNode++) {
                            LanguageElement node = (LanguageElement)variable.DetailNodes[dNode];
                            if ((node != null) && (node is DevExpress.SolriNex.StructuralParser.ArrayNameModifier)) {
                                nameRange = new SourceRange(variable.NameRange.Start, node.Range.End);
                                break;
                            }
                        }
                        _UseCodeRanges.Add(nameRange);
                    }
                    // The first variable is skipped because its type and modifiers stay in the
                    // merged declaration.
                    if (index != 0)
                        _RemoveCodeRanges.Add(new SourceRange(variable.Range.Start, variable.NameRange.Start));
                }
            }
        }
        /// <summary>
        /// Places the preview window at the top of the text that will be replaced and shows the
        /// generated declaration highlighted. Nothing is shown when generation yields no text or no
        /// range.
        /// </summary>
        private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea) {
            ArrayList variables;
            string code = GetMultivariableDeclaration(ea.TextDocument, ea.TextView.Selection, ea.Element, ea.MethodOrPropertyAccessor, out variables);
            if (code == string.Empty || variables == null || variables.Count == 0)
                return;

            SourceRange variablesRange = GetVariablesRange(variables);
            if (variablesRange == SourceRange.Empty)
                return;

            _CodePreviewWindow = new CodePreviewWindow(ea.TextView, variablesRange.Top);
            _CodePreviewWindow.AddHighlightedCode(code);
            _CodePreviewWindow.ShowPreview();
        }
        /// <summary>
        /// Computes the ranges lazily and returns without any preview if fewer than two variables
        /// were found. It subscribes the paint handler once, invalidates the affected areas so they
        /// repaint with highlights, and then opens the preview window.
        /// </summary>
        private void rpCreateDeclaration_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            if (_UseCodeRanges == null || _RemoveCodeRanges == null) {
                GetPreviewRanges(ea.Element, ea.TextView.Selection);
                if (_UseCodeRanges == null || _RemoveCodeRanges == null)
                    return;
            }
            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);
            CreateCodePreviewWindow(ea);
        }
        /// <summary>
        /// The ranges are kept here, so InvalidatePreviews can still repaint the areas that were
        /// highlighted. Removing a new delegate instance works because delegate removal matches on
        /// target and method.
        /// </summary>
        private void rpCreateDeclaration_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            if (_CodePreviewWindow != null) {
                _CodePreviewWindow.HidePreview();
                _CodePreviewWindow = null;
            }
            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);
        }
        /// <summary>
        /// Repaints each highlighted range, enlarged by two space widths on each side horizontally
        /// and one line height vertically, so strokes drawn past the text bounds are erased too.
        /// Example: with a space width of 7, each rectangle grows by 14 pixels left and right.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
            if (_UseCodeRanges == null || _RemoveCodeRanges == null)
                return;

            int xMargin = ea.TextView.SpaceWidth * 2;
            int yMargin = ea.TextView.LineHeight;
            for (int index = 0; index < _UseCodeRanges.Count; index++) {
                System.Drawing.Rectangle rect = ea.TextView.GetRectangleFromRange((SourceRange)_UseCodeRanges[index]);
                rect.Inflate(xMargin, yMargin);
                ea.TextView.Invalidate(rect);
            }

            for (int index = 0; index < _RemoveCodeRanges.Count; index++) {
                System.Drawing.Rectangle rect = ea.TextView.GetRectangleFromRange((SourceRange)_RemoveCodeRanges[index]);
                rect.Inflate(xMargin, yMargin);
                ea.TextView.Invalidate(rect);
            }
        }
        /// <summary>
        /// Draws the brush stroke over the kept text first, then the strike-through over the
        /// removed type text. It does nothing until both range lists exist.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            if (_UseCodeRanges == null || _RemoveCodeRanges == null)
                return;

            // NOTE: Strike-through removed declaration parts
            StrikeThrough st = new StrikeThrough();
            st.TextView = ea.TextView;
            st.FillColor = RefactorColors.StrikeThrough;

            BrushStrokeHighlighter bsh = new BrushStrokeHighlighter();
            bsh.TextView = ea.TextView;
            bsh.FillColor = RefactorColors.MoveCode;

            for (int index = 0; index < _UseCodeRanges.Count; index++) {
                bsh.Range = (SourceRange)_UseCodeRanges[index];
                bsh.Paint(ea.Graphics);
            }

            for (int index = 0; index < _RemoveCodeRanges.Count; index++) {
                st.Range = (SourceRange)_RemoveCodeRanges[index];
                st.Paint(ea.Graphics);
            }
        }
    }
}
