/*
 * Implements a refactoring that replaces the identifier at the caret with the value from its most
 * recent earlier assignment, or from its declaration's initializer, and can also delete that
 * assignment or declaration. The CheckAvailability handler clears the shared fields and then runs
 * GetAvailability. GetAvailability is an ordered chain of rejection tests that records the chosen
 * reference and assignment in fields. The preview handlers read those fields to draw an arrow, a
 * code preview window and strike-through marks. Apply finds the prior assignment again from the
 * event's element and then edits the text. GetPriorAssignment sets _AssignmentPresent, which
 * GetReferencesWithAssignment and AssignmentCanBeDeleted read later, so it must run before them
 * for the same reference.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.Common;
namespace Refactor_InlineRecentAssignment
{
    public partial class InlineRecentAssignmentPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Start of the replaced name. It is bound to the document while editing and then used by
        /// ShowActionHint to place the caret. SourcePoint.Empty means there is nothing to show.
        /// </summary>
        private SourcePoint _ActiveStartPoint;
        /// <summary>
        /// Arrow drawn at the end of the recent assignment during preview. It is null whenever no
        /// preview is shown.
        /// </summary>
        private Arrow90 _Arrow90;
        /// <summary>
        /// Reference being inlined. GetAvailability sets it once its checks pass, and the preview
        /// handler sets it when it is still null.
        /// </summary>
        private LanguageElement _ActiveReference;
        /// <summary>
        /// Assignment, or declaration, whose value will be inlined. The deletion checks read it, so
        /// it must be set before they are called.
        /// </summary>
        private LanguageElement _RecentAssignment;
        /// <summary>
        /// True exactly while EventNexus_EditorPaintForeground is subscribed. This prevents a
        /// second subscription when previews are prepared repeatedly.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Set true by GetPriorAssignment only when it returns an assignment statement rather than
        /// a declaration. Only InitializeFields clears it.
        /// </summary>
        private bool _AssignmentPresent;
        private CodePreviewWindow _CodePreviewWindow;

        #region RefactorTemplate
        /// <summary>
        /// The order matters: InitializeComponent must create the designer components before
        /// LoadUserInterfaceText assigns their texts.
        /// </summary>
        public InlineRecentAssignmentPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Replaces the designer's literal texts with the resource strings for the description,
        /// display name and action hint.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpInlineAssignment.Description = DevExpress.Refactor.Core.UI.InlineRecentAssignment.Description;
            rpInlineAssignment.DisplayName = DevExpress.Refactor.Core.UI.InlineRecentAssignment.Name;
            actInlineAssignment.Feature = SharedText.Refactoring;
            actInlineAssignment.Text = DevExpress.Refactor.Core.UI.InlineRecentAssignment.ActionHintText;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// Rejects values that cannot stand where the reference is. These are chained assignments,
        /// anonymous methods placed where a method reference is expected, C++ array initializers
        /// and stackalloc arrays. Null input or an unrecognized assignment kind also fails.
        /// </summary>
        private bool IsValidExpression(LanguageElement activeReference, LanguageElement assignment)
        {

            if (activeReference == null || assignment == null)
                return false;

            Expression expression = GetAssignmentExpression(assignment);
            if (expression == null)
                return false;

            if (expression is AssignmentExpression)
                return false;

            if (expression is AnonymousMethodExpression)
            {
                // The reference is rejected both when it is itself a method reference and when it
                // is the qualifier of one, for example d in d.Invoke().
                if (activeReference is MethodReferenceExpression)
                    return false;
                if (activeReference.Parent is MethodReferenceExpression)
                    return false;
            }

            // In other languages GetInLineExpressionText turns an array initializer into an array
            // creation expression. In C++ the initializer is refused instead.
            if ((SolriNex.Language.IsCPlusPlus) &&
                (expression is ArrayInitializerExpression))
                return false;

            if (expression is ArrayCreateExpression)
                if (((ArrayCreateExpression)expression).IsStackAlloc)
                    return false;

            return true;

        }

        /// <summary>
        /// With no selection, or an empty one, the caret position alone decides. A real selection
        /// must match the reference's logical range exactly. Selecting x in y = x + 1 passes, while
        /// selecting x + fails.
        /// </summary>
        private bool IsValidSelection(RefactoringContext context, LanguageElement active)
        {
            if (context == null || active == null)
                return false;

            TextViewSelection t = context.Selection;
            if (t == null)
                return true;

            if (t.Text == string.Empty)
                return true;

            SourceRange sr_E = active.Range.LogicalRange;
            SourceRange sr_S = t.LogicalRange;

            if (sr_E == sr_S)
                return true;

            return false;

        }

        /// <summary>
        /// Accepts a reference only when Level is 1 or 2, or when IsMulOperator is set. When the
        /// parent is an assignment with a right side, the reference must lie inside that right
        /// side. In x = x + 1, the caret on the first x is rejected, because that x is the target
        /// being written.
        /// </summary>
        private bool IsValidReferenceLocation(ElementReferenceExpression active)
        {
            if (active == null)
                return false;

            if ((active.Level != 1) && (active.Level != 2) && (!active.IsMulOperator))
                return false;

            Assignment ass = active.Parent as Assignment;
            if (ass != null)
            {
                if (ass.Expression != null)
                {
                    if (!ass.Expression.Contains(active.Range))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Used when the reference qualifies a method call. Inlining a binary, unary or literal
        /// value there would attach the call to only part of the value. For example, x = a + b
        /// followed by x.M() would read a + b.M().
        /// </summary>
        private bool IsValidMethodExpressionReference(Expression expression)
        {
            if (expression == null)
                return false;

            if ((expression is BinaryOperatorExpression) || (expression is PrimitiveExpression) || (expression is UnaryOperatorExpression))
                return false;

            return true;
        }

        // Checks parent chains for validity
        private bool AreValidParentsAndLoops(LanguageElement active, LanguageElement assignment)
        {
            if (active == null || assignment == null)
                return false;

            // Check for Event on active line
            LanguageElement evt = active.GetParent(LanguageElementType.CSharpEvent);
            if (evt != null)
                return false;

            LanguageElement loop = active.ParentLoop;
            if (loop != null)
            {
                // A reference that is a detail node directly of a for or foreach loop is rejected,
                // because it sits in the loop construct itself rather than in its body.
                if ((loop is For) || (loop is ForEach))
                {
                    if (active.IsDetailNode)
                    {
                        if (active.Parent == loop)
                            return false;
                    }
                }
            }

            LanguageElement parent = active.Parent;
            LanguageElement parent1 = assignment.Parent;
            if (parent != null && parent1 != null)
            {
                // The assignment's parent must be an ancestor of the reference's parent. An
                // assignment nested in an inner block that does not enclose the reference fails
                // here, as does any case where either parent is null.
                if (parent1.Parents(parent))
                    return true;
            }
            return false;

        }

        /// <summary>
        /// Checks how each relevant reference is used between the assignment and the reference.
        /// Uses that need a variable rather than a value block the refactoring. These are out or
        /// ref arguments, address-of, increments, statement-level unary operators, indexers,
        /// pointers and qualified references. A Basic-only rule first rejects inlining an object
        /// creation where the reference qualifies a member access or call.
        /// </summary>
        private bool AreValidReferencesParents(LanguageElement active, LanguageElement assignment)
        {
            if ((active == null || assignment == null))
                return false;

            Expression expression = GetAssignmentExpression(assignment);
            if (expression == null)
                return false;

            LanguageElement parent = active.GetParentStatementOrVariable();

            if (expression is ObjectCreationExpression)
            {
                if (SolriNex.Language.IsBasic)
                {
                    if (parent == null || parent is MethodCall)
                    {
                        if ((active.Parent is MethodReferenceExpression) || (active.Parent is ElementReferenceExpression))
                            return false;
                    }
                }
            }

            // The list holds references inside the value, the assigned variable when the value
            // came from an assignment statement, and the reference itself. An empty list means
            // nothing needs checking.
            ArrayList references = GetReferencesWithAssignment(active, assignment);
            if (references == null || references.Count == 0)
                return true;

            // Only elements that begin after the assignment ends and end no later than the
            // reference are kept. The reference itself qualifies when it follows the assignment.
            references = GetFilteredReferences(references, active, assignment);
            if (references == null || references.Count == 0)
                return true;

            // references
            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement r_parent = ((LanguageElement)references[i]).Parent;
                if (r_parent != null)
                {
                    if (r_parent is ArgumentDirectionExpression)
                    {
                        // An out or ref argument needs a storage location, and an inlined
                        // expression cannot serve as one.
                        if (((ArgumentDirectionExpression)r_parent).Direction == ArgumentDirection.Out || ((ArgumentDirectionExpression)r_parent).Direction == ArgumentDirection.Ref)
                            return false;
                    }

                    if (r_parent.ElementType == LanguageElementType.CSharpAmpersand)
                        return false;

                    // For example, x++; or -x; standing alone as a statement, or with no parent at
                    // all, is rejected. The same operator inside an assignment, as in y = -x, is
                    // allowed.
                    if ((r_parent is UnaryOperatorExpression) || (r_parent is UnaryIncrement) || (r_parent is UnaryDecrement))
                    {
                        // Ignore Logical Inversion, as in C#: if (!x)
                        if (!(r_parent is LogicalInversion))
                        {
                            LanguageElement gr_parent = r_parent.Parent;
                            if (gr_parent == null || (gr_parent is Statement && !(gr_parent is Assignment)))
                                return false;
                        }
                    }

                    if ((r_parent is MethodReferenceExpression) && (!IsValidMethodExpressionReference(expression)))
                        return false;

                    // Indexed use such as x[0] is rejected outright.
                    if (r_parent is IndexerExpression)
                        return false;

                    #region C++
                    if (r_parent.ElementType == LanguageElementType.CPPPointerReference)
                        return false;
                    if (r_parent is ElementReferenceExpression)
                        return false;
                    #endregion

                }
            }

            return true;

        }

        /// <summary>
        /// Returns true, which blocks the refactoring, when the reference sits in a loop that does
        /// not itself contain the assignment and the loop analysis reports an assignment for the
        /// reference. When the assignment is inside the loop, both run in the same iteration and
        /// the check is skipped.
        /// </summary>
        private bool AreAssignmentsInsideLoopWithReference(LanguageElement active, LanguageElement assignment)
        {
            if ((active == null || assignment == null))
                return false;

            LanguageElement loop = active.ParentLoop;
            if (loop == null)
                return false;

            if (loop.Parents(assignment))
                return false;

            ArrayList targets = new ArrayList();
            ArrayList testNodes = new ArrayList();

            targets.Add(loop);
            testNodes.Add(active);

            // The loop is the only target and the reference is the only test node. The analysis
            // result is returned unchanged.
            if (NearestElementDetection.AnalyzeElementReferencesAssign(targets, testNodes))
                return true;

            return false;
        }

        /// <summary>
        /// Returns false when code between the assignment and the reference uses any of the names
        /// involved. Moving the value past such code could change what it evaluates to. For
        /// example, after x = a; a = 5; Use(x), inlining would read 5 instead of the old a.
        /// </summary>
        private bool CheckForReferencesBetweenAssignment(LanguageElement active, LanguageElement assignment)
        {
            if ((active == null || assignment == null))
                return false;

            ArrayList references = GetReferencesWithAssignment(active, assignment);
            if (references == null || references.Count == 0)
                return true;

            // Nodes are gathered between the assignment and the reference within the parent of the
            // reference's enclosing statement. No nodes means nothing can intervene.
            LanguageElement parent = active.GetParentingStatementParent();
            ArrayList nodes = NearestElementDetection.GetNodesBetweenTarget(parent, assignment, active);
            if (nodes == null || nodes.Count == 0)
                return true;

            // references
            if (NearestElementDetection.AnalyzeElementReferencesUse(nodes, references))
                return false;

            return true;
        }

        /// <summary>
        /// True when the right side of an assignment statement mentions a name equal to
        /// referenceName, compared as strings. Declarations with initializers always give false.
        /// For x = x + 1, checking x gives true.
        /// </summary>
        private bool ReferenceInExpression(LanguageElement assignment, string referenceName)
        {
            if (assignment == null || referenceName == null)
                return false;

            if (!(assignment is Assignment))
                return false;

            Expression expr = ((Assignment)assignment).Expression;
            if (expr == null)
                return false;

            ArrayList nodes = NearestElementDetection.GetExpressionReferences(expr);
            if (nodes == null || nodes.Count < 1)
                return false;

            //Check if any references are the same as the reference name we are checking against.
            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement elementReferenceExpression = (LanguageElement)nodes[i];
                if (elementReferenceExpression.Name == referenceName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear scan of the file's macro ranges. It returns the first macro whose name range
        /// contains the point. A null file, an empty point or a file with no macros gives null.
        /// </summary>
        private MacroInfo GetMacroInfo(SourceFile fileNode, SourcePoint point)
        {
            if ((fileNode == null) || point.IsEmpty)
                return null;

            MacroInfoCollection macroCollection = fileNode.MacroRanges;
            if ((macroCollection == null) || (macroCollection.Count == 0))
                return null;

            foreach (MacroInfo macroInfo in macroCollection.Values)
            {
                SourceRange macroNameRange = macroInfo.MacroNameRange;
                if (macroNameRange.Contains(point))
                    return macroInfo;
            }
            return null;
        }

        /// <summary>
        /// True only when the caret is on a macro name in the document's file.
        /// </summary>
        private bool InsideMacro(TextDocument document, SourcePoint caret)
        {
            if (document == null)
                return false;

            SourceFile fileNode = document.FileNode;
            MacroInfo macroInfo = GetMacroInfo(fileNode, caret);
            if (macroInfo != null)
                return true;

            return false;
        }

        /// <summary>
        /// Runs the availability tests in order and stops at the first failure. Fields are stored
        /// partway through because the deletion checks that follow read _RecentAssignment. Each
        /// exit except the last returns None.
        /// </summary>
        private RefactoringAvailability GetAvailability(RefactoringContext context)
        {
            if (context == null)
                return RefactoringAvailability.None;

            // Skip non-code.
            if (InsideMacro(context.Document, context.Caret.SourcePoint))
                return RefactoringAvailability.None;

            // Get current element
            LanguageElement active = context.Element;
            if (active == null)
                return RefactoringAvailability.None;

            // Element must be a reference
            if (active.ElementType != LanguageElementType.ElementReferenceExpression)
                return RefactoringAvailability.None;

            if (!IsValidSelection(context, active))
                return RefactoringAvailability.None;

            LanguageElement parent = active.Parent;

            // Address-of, as in &x, needs the variable itself.
            if (parent is AddressOfExpression)
                return RefactoringAvailability.None;

            // Any unary operator other than logical inversion directly on the reference is
            // refused.
            if ((parent is UnaryOperatorExpression) &&
                (!(parent is LogicalInversion)))
                return RefactoringAvailability.None;

            // The cast is sound because the element type was checked above.
            if (!IsValidReferenceLocation((ElementReferenceExpression)active))
                return RefactoringAvailability.None;

            // Is there a prior assignment or initialized variable?
            LanguageElement assignment = GetPriorAssignment(active);
            if (assignment == null)
                return RefactoringAvailability.None;

            // The local declaration is looked up separately from the assignment. A declaration in
            // the header of a fixed statement cannot be inlined.
            LanguageElement initializedVariable = GetInitializedVariable(active);
            if (initializedVariable != null)
            {
                LanguageElement p = initializedVariable.Parent;
                if ((p is Fixed) && (p.HasInDetails(initializedVariable)))
                    return RefactoringAvailability.None;
            }

            // Filter non-true assignments(like Ref or Out params)
            if ((assignment is Assignment) && (((Assignment)assignment).AssignmentOperator != AssignmentOperatorType.Assignment))
                return RefactoringAvailability.None;

            // The relative positions of the nodes and the loop checks come first. The usage checks
            // need the same reference and assignment pair.
            if (!AreValidParentsAndLoops(active, assignment))
                return RefactoringAvailability.None;

            if (!CheckForReferencesBetweenAssignment(active, assignment))
                return RefactoringAvailability.None;

            if (!AreValidReferencesParents(active, assignment))
                return RefactoringAvailability.None;

            if (AreAssignmentsInsideLoopWithReference(active, assignment))
                return RefactoringAvailability.None;

            // Stored before the remaining checks, because IsAssignmentCanBeDeleted and
            // IsDeclarationCanBeDeleted compare references against _RecentAssignment.
            _ActiveReference = active;
            _RecentAssignment = assignment;

            // If the assignment must stay and its value reads the same variable, inlining would
            // apply that value twice. For example, x = x + 1; Use(x) would become Use(x + 1) with
            // x already incremented.
            if (!IsAssignmentCanBeDeleted(active) && (ReferenceInExpression(assignment, active.Name)))
                return RefactoringAvailability.None;
            // SCR 50200 - fetch options directly (an uninitialised declaration with no assignment after it has no value to inline)
            if (Options.RemoveDeclaration && !_AssignmentPresent &&
                (initializedVariable != null) &&
                (!(initializedVariable is InitializedVariable)) &&
                (IsDeclarationCanBeDeleted(active)) &&
                (initializedVariable.ParentLoop == active.ParentLoop))
                return RefactoringAvailability.None;

            // Checked last, after all the usage tests have passed.
            if (!IsValidExpression(active, assignment))
                return RefactoringAvailability.None;

            return RefactoringAvailability.Available;

        }

        /// <summary>
        /// The value an assignment (a statement, an expression, or a declaration's initializer)
        /// gives.
        /// </summary>
        private Expression GetAssignmentExpression(LanguageElement assignment)
        {
            if (assignment is Assignment)
                return ((Assignment)assignment).Expression;
            if (assignment is AssignmentExpression)
                return ((AssignmentExpression)assignment).RightSide;
            if (assignment is InitializedVariable)
                return ((InitializedVariable)assignment).Expression;
            // Any other element kind gives null, which every caller treats as nothing to inline.
            return null;
        }

        /// <summary>
        /// An array initializer as the creation of its variable's array type ("{ 1, 2 }" of an int[]
        /// becomes "new int[] { 1, 2 }"; without a declared type, "new[] { 1, 2 }").
        /// </summary>
        private LanguageElement GetArrayCreateExpression(ArrayInitializerExpression initializer)
        {
            // Uses the declared type of the variable that owns the initializer. With no such
            // variable or type, the creation expression has a null type.
            BaseVariable variable = initializer.Parent as BaseVariable;
            TypeReferenceExpression type = variable == null || variable.MemberTypeReference == null ? null : (TypeReferenceExpression)variable.MemberTypeReference.Clone();
            return new ArrayCreateExpression(type, new ExpressionCollection(), (ArrayInitializerExpression)initializer.Clone());
        }

        /// <summary>
        /// Returns whatever local declaration is found, with or without an initializer. Callers
        /// test for InitializedVariable separately where it matters.
        /// </summary>
        private LanguageElement GetInitializedVariable(LanguageElement active)
        {
            if (active == null)
                return null;

            return SolriNex.Refactoring.FindLocalDeclaration(active);
        }

        /// <summary>
        /// Most values are copied verbatim from the document, so their formatting is kept. A bare
        /// array initializer is only valid in a declaration, so it is regenerated as an array
        /// creation expression.
        /// </summary>
        private string GetInLineExpressionText(Expression expression, TextDocument document)
        {
            if (expression == null)
                return string.Empty;

            if (expression is ArrayInitializerExpression)
            {
                LanguageElement ace = GetArrayCreateExpression((ArrayInitializerExpression)expression);
                return SolriNex.Language.GenerateElement(ace);
            }
            return document.GetText(expression.Range);
        }

        /// <summary>
        /// Walks the collected assignments from last to first and returns the first assignment
        /// statement that ends before the reference starts. Non-statement entries are skipped. With
        /// assignments listed in source order, x = 1; x = 2; Use(x); x = 3 gives x = 2. Without any
        /// such assignment it falls back to the declaration, and _AssignmentPresent stays
        /// unchanged.
        /// </summary>
        private LanguageElement GetPriorAssignment(LanguageElement active)
        {
            if (active == null)
                return null;

            ArrayList assignments = SolriNex.Refactoring.CollectAssignments(active);
            if (assignments == null || assignments.Count == 0)
                return GetInitializedVariable(active);

            SourcePoint sp = active.Range.Start;
            for (int i = assignments.Count - 1; i >= 0; i--)
            {
                Assignment ass = assignments[i] as Assignment;
                if (ass != null)
                {
                    SourcePoint end = ass.Range.End;
                    if (end < sp)
                    {
                        // Records that the value came from an assignment rather than a
                        // declaration. The deletion logic and the reference gathering depend on
                        // this.
                        _AssignmentPresent = true;
                        return ass;
                    }
                }
            }
            return GetInitializedVariable(active);
        }

        /// <summary>
        /// Keeps references that start after the assignment and end within the reference. If the
        /// assignment ends at 3:10 and the reference spans 5:4–5:5, one at 4:2 is kept, while ones
        /// at 3:6 or 6:1 are dropped. Null input gives an empty list.
        /// </summary>
        private ArrayList GetFilteredReferences(ArrayList references, LanguageElement active, LanguageElement assignment)
        {
            ArrayList al = new ArrayList();
            if (references == null || active == null || assignment == null)
                return al;

            SourceRange sr_ass = assignment.Range;
            SourceRange sr_act = active.Range;

            // references
            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement reference = references[i] as LanguageElement;
                if (reference != null)
                {
                    SourceRange sr = reference.Range;
                    if (sr.Start > sr_ass.End && sr.End <= sr_act.End)
                            al.Add(reference);
                }
            }
            return al;
        }

        /// <summary>
        /// Builds the names the inlining depends on. These are references in the value, the
        /// assignment's left side when it is a plain identifier and came from a statement, and
        /// finally the reference itself. It never returns null.
        /// </summary>
        private ArrayList GetReferencesWithAssignment(LanguageElement active, LanguageElement assignment)
        {
            ArrayList al = new ArrayList();
            if (active == null || assignment == null)
                return al;

            Expression expression = GetAssignmentExpression(assignment);
            if (expression == null)
                return al;

            al = NearestElementDetection.GetExpressionReferences(expression);
            if (al == null)
                return new ArrayList();

            if (assignment is Assignment)
            {
                if (_AssignmentPresent)
                {
                    Expression leftSide = ((Assignment)assignment).LeftSide;
                    if (leftSide != null && leftSide.ElementType == LanguageElementType.ElementReferenceExpression)
                        al.Add(leftSide);
                }
            }

            al.Add(active);

            return al;
        }

        /// <summary>
        /// Wraps the text in parentheses. Null becomes an empty string, not "()".
        /// </summary>
        private string ModifyExpressionText(string text)
        {
            if (text == null)
                return string.Empty;

            return "(" + text + ")";
        }

        /// <summary>
        /// Adds parentheses only where precedence would change the meaning. A cast or object
        /// creation used as a call qualifier is wrapped, as in ((T)o).M(). A binary value under a
        /// unary operator is wrapped, as in -(a + b). Under a binary parent, a trial expression
        /// decides. Empty text passes through unchanged.
        /// </summary>
        private string ModifyExpressionTextIfNeeded(LanguageElement active, LanguageElement assignment, string text)
        {
            if (active == null || assignment == null || text == string.Empty)
                return text;

            Expression expression = GetAssignmentExpression(assignment);
            if (expression == null)
                return text;

            if (active.Parent is MethodReferenceExpression)
                if ((expression is TypeCastExpression) || (expression is ObjectCreationExpression))
                    return ModifyExpressionText(text);

            if (expression is BinaryOperatorExpression)
            {
                if (active.Parent is UnaryOperatorExpression)
                    return ModifyExpressionText(text);
                if (active.Parent is BinaryOperatorExpression)
                {
                    // The parent is rebuilt on a copy with the value parenthesized on the side
                    // whose name matches the reference. In x + x, only the left side is replaced.
                    BinaryOperatorExpression test = (BinaryOperatorExpression)active.Parent.Clone();
                    // If the text does not parse, no parentheses are added.
                    Expression textExpression = SolriNex.Language.ParseExpression(text);
                    if (textExpression != null)
                    {
                        if (test.LeftSide.Name == active.Name)
                        {
                            test.LeftSide = new ParenthesizedExpression(textExpression);
                        }
                        else
                        {
                            test.RightSide = new ParenthesizedExpression(textExpression);
                        }
                        // test2 keeps the unsimplified form for comparison.
                        BinaryOperatorExpression test2 = (BinaryOperatorExpression)test.Clone();
                        BinaryOperatorExpression reduced = test.Simplify() as BinaryOperatorExpression;
                        string textReduced = SolriNex.Language.GenerateExpressionCode(reduced);
                        string test2Text = SolriNex.Language.GenerateExpressionCode(test2);
                        // Identical code after Simplify means the parentheses could not be
                        // dropped, so they are kept. Otherwise the plain text is used.
                        if (textReduced == test2Text)
                        {
                            return ModifyExpressionText(text);
                        }
                    }
                }
            }

            return text;
        }

        // Get first reference after current that has the same value as second parameter
        private LanguageElement GetReferenceAfterActive(LanguageElement active, LanguageElement declaration)
        {
            if (active == null || declaration == null)
                return null;

            // Searches every local reference in the method or accessor that contains the
            // declaration. It returns the first one in list order that starts after the reference
            // ends.
            LanguageElement parent = declaration.GetParentMethodOrAccessor();

            ArrayList references = SolriNex.Refactoring.FindAllLocalReferences(parent, declaration);
            if (references == null || references.Count == 0)
                return null;

            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement reference = references[i] as LanguageElement;
                if ((reference != null) && (reference.Range.Start > active.Range.End))
                    return reference;
            }
            return null;
        }

        /// <summary>
        /// True only when the reference is itself the whole right side of an assignment, as in y =
        /// x. The match is by element identity.
        /// </summary>
        private bool ReferenceIsAssigned(LanguageElement active)
        {
            if (active == null)
                return false;

            Assignment parentAssignment = active.Parent as Assignment;
            if (parentAssignment == null)
                return false;

            return (parentAssignment.Expression == active);
        }

        /// <summary>
        /// Decides whether the assignment statement can go. That requires a local declaration, no
        /// use of the variable between the assignment and the reference, and either no later use or
        /// a later use that overwrites the variable. For example, x = 1; Use(x); x = 2 lets x = 1
        /// be deleted.
        /// </summary>
        private bool IsAssignmentCanBeDeleted(LanguageElement active)
        {
            if (active == null)
                return false;

            //SCR 56083
            //If we have an initialized variable that is not assigned, the we can not remove the expression.
            LanguageElement declaration = SolriNex.Refactoring.FindLocalDeclaration(active);
            // When no local declaration is found, the assignment is kept.
            if (declaration == null)
                return false;

            LanguageElement parent = active.GetParentMethodOrAccessor();

            ArrayList references = SolriNex.Refactoring.FindAllLocalReferences(parent, GetInitializedVariable(active));
            if (references == null)
                return false;

            if (_RecentAssignment != null)
            {
                // SCR 53134
                foreach (LanguageElement le in references)
                {
                    SourceRange elementRange = le.Range;
                    // A use strictly between the assignment and the reference still reads the
                    // assigned value, so the assignment must stay.
                    if (_RecentAssignment.Range.End < elementRange.Start &&
                        elementRange.End < active.Range.Start)
                        return false;
                }
            }

            LanguageElement useAfterActive = GetReferenceAfterActive(active, declaration);
            if (useAfterActive == null)
                return true;

            LanguageElement assignmentOrReturn = useAfterActive.Parent;
            if (assignmentOrReturn is Assignment)
            {
                Expression se = ((Assignment)assignmentOrReturn).LeftSide;
                // The expressions are compared by their string forms. A later assignment to the
                // same name overwrites the value, so the earlier assignment is no longer needed.
                if (se.ToString() == active.ToString())
                    return true;
            }
            // SCR 53751: C#, VB, & VC++ - Inline doesn't handle function referenced more than once
            else if (assignmentOrReturn is Return && declaration is InitializedVariable && !ReferenceIsAssigned(active))
                return true;

            return false;
        }

        /// <summary>
        /// The declaration can go only when the option is on and every remaining reference lies
        /// inside the recent assignment or is the reference being inlined. With no references at
        /// all it also returns true. For example, int x = 5; Use(x) qualifies, but another Use(x)
        /// later does not.
        /// </summary>
        private bool IsDeclarationCanBeDeleted(LanguageElement active)
        {
            if (active == null || _RecentAssignment == null)
                return false;

            // SCR 50200 - fetch options directly
            if (!Options.RemoveDeclaration)
                return false;

            LanguageElement parent = active.GetParentMethodOrAccessor();

            ArrayList references = SolriNex.Refactoring.FindAllLocalReferences(parent, GetInitializedVariable(active));
            if ((references == null) || (references.Count < 1))
                return true;

            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement reference = references[i] as LanguageElement;
                if (references != null && !_RecentAssignment.Parents(reference) && !(reference.Range == active.Range))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Picks the assignment rule or the declaration rule using _AssignmentPresent.
        /// GetPriorAssignment must therefore have run for this reference first.
        /// </summary>
        private bool AssignmentCanBeDeleted(LanguageElement active)
        {
            if (active == null)
                return false;

            // Delete the assignment
            if (_AssignmentPresent)
                return IsAssignmentCanBeDeleted(active);

            // Delete the declaration
            return IsDeclarationCanBeDeleted(active);
        }

        /// <summary>
        /// Performs the edit. The replacement text and the deletion range are computed before
        /// anything changes. The name's position is bound to the document so it stays correct after
        /// the earlier deletion shifts the text. Then the name is replaced, and the bindings are
        /// removed. Null input does nothing.
        /// </summary>
        private void DoInlineAssignment(LanguageElement active, LanguageElement assignment, Expression expression, TextDocument document)
        {
            if (active == null || assignment == null || expression == null || document == null)
                return;

            // Generate in-line code
            string code = GetInLineExpressionText(expression, document);

            // May need to add ()
            code = ModifyExpressionTextIfNeeded(active, assignment, code);

            SourceRange nameRange = active.NameRange;
            // Taken from the unmodified tree, before any text is removed.
            SourceRange deleteRange = ElementDeletion.GetDeletionRange(assignment);

            // Bind
            _ActiveStartPoint = nameRange.Start;
            _ActiveStartPoint.BindToCode(document);
            nameRange.BindToCode(document);

            // Delete
            if (AssignmentCanBeDeleted(active))
            {
                // In a declaration list such as int a = 1, x = 2, only x is removed, so the other
                // variables survive.
                if ((assignment is Variable) && ((Variable)assignment).IsInDeclarationList)
                    ElementDeletion.RemoveVariableFromMultipleDeclaration(assignment);
                else
                    document.SetText(deleteRange, string.Empty);

            }

            // Replace identifier with source
            document.SetText(nameRange, code);

            // Unbind
            _ActiveStartPoint.RemoveBinding();
            nameRange.RemoveBinding();
        }

        /// <summary>
        /// Resets the per-check state. The preview objects and the paint subscription are not
        /// touched here.
        /// </summary>
        private void InitializeFields()
        {
            _ActiveReference = null;
            _RecentAssignment = null;
            _AssignmentPresent = false;
            _ActiveStartPoint = SourcePoint.Empty;
        }

        /// <summary>
        /// Moves the caret to where the inlined text begins. It does nothing when no edit set the
        /// point.
        /// </summary>
        private void ShowActionHint()
        {
            if (_ActiveStartPoint == SourcePoint.Empty)
                return;
            int line = _ActiveStartPoint.Line;
            int col = _ActiveStartPoint.Offset;
            SolriNex.Caret.MoveTo(line, col);
        }

        // Options..
        private InlineRecentAssignmentOptions _Options;

        private void LoadOptions()
        {
            _Options = OptInlineRecentAssignment.LoadOptions();
        }

        /// <summary>
        /// Loads the options the first time they are read. The options-changed handler reloads them
        /// later.
        /// </summary>
        private InlineRecentAssignmentOptions Options
        {
            get
            {
                if (_Options == null)
                    LoadOptions();
                return _Options;
            }
        }

        /// <summary>
        /// Clears the fields first, so state from an earlier caret position cannot affect this
        /// check.
        /// </summary>
        private void rpInlineAssignment_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            this.InitializeFields();

            // Get a context
            RefactoringContext context = new RefactoringContext(ea);

            // Get availability
            ea.Availability = GetAvailability(context);
        }

        /// <summary>
        /// Finds the prior assignment again from the event's element instead of using the stored
        /// fields. It sets _RecentAssignment because the deletion checks inside DoInlineAssignment
        /// read it. It returns silently when no assignment or value is found.
        /// </summary>
        private void rpInlineAssignment_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            LanguageElement active = ea.Element;
            if (active == null || !(active is ElementReferenceExpression))
                return;

            // Is there a prior assignment or initialized variable?
            LanguageElement assignment = GetPriorAssignment(active);
            if (assignment == null)
                return;

            _RecentAssignment = assignment;
            Expression expression = GetAssignmentExpression(assignment);
            if (expression == null)
                return;

            DoInlineAssignment(active, assignment, expression, ea.TextDocument);

            ShowActionHint();
        }

        /// <summary>
        /// Reloads only when the options page of this refactoring is among the changed pages.
        /// </summary>
        private void InlineRecentAssignmentPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // SCR 49134 - QA: Healthcheck: RC71
            // This event is too generic. The test checks to make sure that all objects implementing plugins (XtraForm, etc) don't do anything weird like 
            // - Subscribe to application wide event.
            // - Use the globals like "SolriNex"
            if (ea.OptionsPages.Contains(typeof(OptInlineRecentAssignment)))
                LoadOptions();
          }


        #region Preview functions
        /// <summary>
        /// Points at the end of the recent assignment, shifted by half a space width, to show where
        /// the value comes from.
        /// </summary>
        private void CreateArrow90(PrepareRefactoringPreviewEventArgs ea)
        {
            this._Arrow90 = new Arrow90();
            _Arrow90.FillColor = RefactorColors.ArrowFill;
            _Arrow90.OutlineColor = RefactorColors.ArrowOutline;
            _Arrow90.Point = _RecentAssignment.Range.End;
            _Arrow90.HorizontalOffset = ea.TextView.SpaceWidth / 2;
            _Arrow90.TextView = ea.TextView;
            _Arrow90.Show();
        }

        /// <summary>
        /// Shows the exact text that DoInlineAssignment would insert, including any added
        /// parentheses, at the top of the reference.
        /// </summary>
        private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea)
        {
            Expression expression = GetAssignmentExpression(_RecentAssignment);
            if (expression == null)
                return;

            string text = GetInLineExpressionText(expression, ea.TextDocument);
            string modified = ModifyExpressionTextIfNeeded(_ActiveReference, _RecentAssignment, text);

            _CodePreviewWindow = new CodePreviewWindow(ea.TextView, _ActiveReference.Range.Top);
            _CodePreviewWindow.AddHighlightedCode(modified);
            _CodePreviewWindow.ShowPreview();
        }

        /// <summary>
        /// When the availability check left no fields, they are recomputed from the event's
        /// element. The paint handler is subscribed once, old marks are invalidated, and then the
        /// arrow and code window are created.
        /// </summary>
        private void rpInlineAssignment_ShowPreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            if (_ActiveReference == null || _RecentAssignment == null)
            {
                _ActiveReference = ea.Element;
                if (_ActiveReference == null)
                    return;
                _RecentAssignment = GetPriorAssignment(_ActiveReference);
                if (_RecentAssignment == null)
                    return;
            }

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);
            CreateArrow90(ea);
            CreateCodePreviewWindow(ea);
        }

        /// <summary>
        /// Tears down in reverse order. The fields are kept, so InvalidatePreviews can still find
        /// the regions to repaint without the marks.
        /// </summary>
        private void rpInlineAssignment_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            if (_Arrow90 != null)
            {
                _Arrow90.Hide();
                _Arrow90 = null;
            }

            if (_CodePreviewWindow != null)
            {
                _CodePreviewWindow.HidePreview();
                _CodePreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);
        }

        /// <summary>
        /// Repaints both elements with a margin so marks drawn outside their bounds are cleared.
        /// With SpaceWidth 7 and LineHeight 16, each rectangle grows by 14 pixels on the left and
        /// on the right, and by 16 at the top and at the bottom.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (_ActiveReference == null || _RecentAssignment == null)
                return;

            int spaceWidth = ea.TextView.SpaceWidth * 2;
            int lineHeight = ea.TextView.LineHeight;

            Rectangle rect = ea.TextView.GetRectangleFromLanguageElement(_ActiveReference);
            rect.Inflate(spaceWidth, lineHeight);
            ea.TextView.Invalidate(rect);

            Rectangle rect1 = ea.TextView.GetRectangleFromLanguageElement(_RecentAssignment);
            rect1.Inflate(spaceWidth, lineHeight);
            ea.TextView.Invalidate(rect1);
        }

        /// <summary>
        /// Draws the preview marks on each editor paint. These are an insert symbol and a
        /// strike-through on the reference. The assignment's text before its value, such as x = in
        /// x = a + b;, is struck only if it will be deleted. The value itself is highlighted as
        /// moving code.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_ActiveReference == null || _RecentAssignment == null)
                return;

            InsertSymbol insert = new InsertSymbol();
            insert.TextView = ea.TextView;

            insert.FillColor = RefactorColors.InsertSymbol;

            StrikeThrough strikeThrough = new StrikeThrough();
            strikeThrough.TextView = ea.TextView;
            strikeThrough.FillColor = RefactorColors.StrikeThrough;

            LanguageElement leActive = _ActiveReference;

            insert.Point = leActive.Range.Top;
            insert.Paint(ea.Graphics);

            strikeThrough.Range = leActive.Range;
            strikeThrough.Paint(ea.Graphics);

            SourceRange sourceRange = _RecentAssignment.Range;

            LanguageElement expression = GetAssignmentExpression(_RecentAssignment);
            if (expression != null)
            {
                // The range runs from the assignment's start up to where its value begins, so only
                // the target part is struck.
                sourceRange.End = expression.Range.Start;
                // Evaluated on every paint. Its answer depends on _AssignmentPresent from the
                // latest availability check.
                if (AssignmentCanBeDeleted(_ActiveReference))
                {
                    strikeThrough.Range = sourceRange;
                    strikeThrough.Paint(ea.Graphics);
                }

                BrushStrokeHighlighter bsHighlighter = new BrushStrokeHighlighter();
                bsHighlighter.TextView = ea.TextView;
                bsHighlighter.FillColor = RefactorColors.MoveCode;
                bsHighlighter.Range = expression.Range;
                bsHighlighter.Paint(ea.Graphics);
            }
        }
        #endregion
    }

}
