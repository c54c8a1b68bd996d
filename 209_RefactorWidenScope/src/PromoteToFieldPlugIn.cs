/*
 * Promotes a local variable to a private field of its enclosing type. The availability check
 * accepts only plain locals in a member body whose initializer could legally live in a field.
 * Apply records the variable and document, then starts a modal picker so the user chooses where
 * the field goes. When a target is chosen, all edits run in one undo unit and one
 * linked-identifier group: references are bound, the local declaration is removed or turned into
 * an assignment, references are renamed, and the field text is inserted at the picked spot. The
 * instance fields carry this state between events and are cleared after each run or cancel.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Constants;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.Refactor.Diagnostics;
 
namespace Refactor_WidenScope
{
	public partial class PromoteToFieldPlugIn : StandardPlugIn
	{
	    /// <summary>
	    /// Cached builder for the active language; InitializeFields clears it so the next use
	    /// fetches the builder again.
	    /// </summary>
	    ElementBuilder _ElementBuilder = null;
	    /// <summary>
	    /// Set only when the picker reports a target; GetInsertionPoint reads it to place the new
	    /// field.
	    /// </summary>
	    TargetPickerLocation _PickerLocation = null;
	    TextDocument _TextDocument = null;
	    /// <summary>
	    /// The variable captured at Apply time, kept until the picker finishes or is canceled.
	    /// </summary>
	    BaseVariable _ActiveVariable = null;
	    /// <summary>
	    /// Reference ranges bound to the document so they keep tracking their text while earlier
	    /// edits shift it.
	    /// </summary>
	    SourceRangeCollection _ReferenceRanges = null;
	    /// <summary>
	    /// Preview decorations; HidePreview hides whichever is set and clears it.
	    /// </summary>
	    CurvedCodeArrow _CurvedCodeArrow = null;
	    BrushStrokeHighlighter _BrushStrokeHighlighter = null;
	    #region Properties

	    private ElementBuilder ElementBuilder
	    {
	        get
	        {
	            if (_ElementBuilder == null)
	                _ElementBuilder = SolriNex.Language.GetActiveElementBuilder();
	            return _ElementBuilder;
	        }
	    }
	    #endregion

	    #region Events
        private void rpPromoteToField_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
            // While the picker is open the fields hold the pending Apply state, so they are reset
            // only when no picker is running.
            if (!SolriNex.Refactoring.PickerIsActive)
                InitializeFields();
            ea.Availability = GetAvailability(ea);
		}
        private void rpPromoteToField_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
		    // Only the variable and document are stored here; the edit itself waits until
		    // tpPromoteToField_TargetSelected supplies a location.
		    _ActiveVariable = GetActiveVariable(ea.Element);
            _TextDocument = ea.TextDocument;
            StartPicker(ea.TextView);
	    }
        private void tpPromoteToField_TargetSelected(object sender, TargetSelectedEventArgs ea)
        {
            _PickerLocation = ea.Location;
            // One parent undo unit wraps every edit, so a single undo reverts the declaration
            // change, the renamed references and the inserted field together.
            ParentUndoUnit undoUnit = SolriNex.UndoStack.OpenParentUnit(rpPromoteToField.DisplayName, true);
            try
            {
                ApplyRefactoring(_TextDocument, _ActiveVariable);
		    }
		    finally
		    {
                // Runs even if ApplyRefactoring throws, so the undo unit is always committed and
                // stale state is cleared.
                SolriNex.UndoStack.CommitParentUnit(undoUnit);
                InitializeFields();
            }
        }
        private void tpPromoteToField_Canceled(object sender, System.EventArgs e)
        {
            InitializeFields();
        }
        private void rpPromoteToField_ShowPreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
			_CurvedCodeArrow = null;
            _BrushStrokeHighlighter = null;
            BaseVariable varActive = GetActiveVariable(ea.Element);
            if (varActive == null)
                return;
            // The highlighted range matches what will be removed: the whole declaration when the
            // initializer moves to the field, otherwise only the text from the declaration start
            // to the end of the name, since the initializer stays behind as an assignment.
            bool moveInitialization = ShouldMoveInitialization(varActive);
            SourceRange varCutRange;
            if (moveInitialization)
                varCutRange = varActive.Range;
            else
                varCutRange = new SourceRange(varActive.Range.Start, varActive.NameRange.End);
            _BrushStrokeHighlighter = new BrushStrokeHighlighter();
            _BrushStrokeHighlighter.TextView = ea.TextView;
            _BrushStrokeHighlighter.FillColor = RefactorColors.MoveCode;
            _BrushStrokeHighlighter.Range = varCutRange;
            _BrushStrokeHighlighter.Show();
		}
        private void rpPromoteToField_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
			if (_CurvedCodeArrow != null)
            {
                _CurvedCodeArrow.Hide();
		        _CurvedCodeArrow = null;
            }
            if (_BrushStrokeHighlighter != null)
            {
                _BrushStrokeHighlighter.Hide();
		        _BrushStrokeHighlighter = null;
            }
		}
		#endregion

	    #region Methods
	    private bool InvalidReferencesExist(BaseVariable variable)
	    {
	        // Only matters when the initializer will move into the field declaration; when it
	        // stays in the method as an assignment it may use anything.
	        if (variable == null)
	            return false;
	        if (!ShouldMoveInitialization(variable))
	            return false;
	        // References to other instance members
	        LanguageElementCollection instanceMethodCalls = SolriNex.Refactoring.FindAllLanguageElements(variable, LanguageElementType.MethodCallExpression);
	        if (CallsToInstanceMembersExist(instanceMethodCalls))
	            return true;
	        // Properties
	        LanguageElementCollection properties = SolriNex.Refactoring.FindAllLanguageElements(variable, LanguageElementType.ElementReferenceExpression);
	        if (CallsToInstanceMembersExist(properties))
	            return true;

	        // Property references declared as locals
	        if (InvalidLocalReferencesExist(variable, properties))
	            return true;
	        return false;
	    }
	    private bool InvalidLocalReferencesExist(BaseVariable variable, LanguageElementCollection references)
	    {
	        // Return if variable or references are null
	        if (variable == null || references == null)
	            return false;

	        // Initialization should not be moved to a field if its type
	        // is qualified and a reference is declared as a local
	        TypeReferenceExpression memberTypeReference = variable.MemberTypeReference;
	        // Applies only when the declared type has a qualifier; ShouldMoveInitialization always
	        // moves such initializers, so a reference to a local in them must block the
	        // refactoring.
	        if (memberTypeReference != null && memberTypeReference.Qualifier != null)
	        {
	            foreach (LanguageElement element in references)
	            {
	                IElement declaration = element.GetDeclaration();
	                // if declaration is not null and is a local
	                if (declaration != null && declaration is IVariableDeclarationStatement && ((IVariableDeclarationStatement)declaration).IsLocal)
	                    return true;
	            }
	        }

	        return false;
	    }
	    /// <summary>
	    /// The local (or parameter, or constant) that is or holds the element.
	    /// </summary>
	    private BaseVariable GetActiveVariable(LanguageElement element)
	    {
	        if (element == null)
	            return null;
	        BaseVariable variable = element as BaseVariable;
	        // Climbs to the nearest enclosing variable, initialized variable, implicit variable,
	        // constant or parameter when the element itself is not a variable.
	        if (variable == null)
	            variable = element.GetParent(LanguageElementType.Variable, LanguageElementType.InitializedVariable, LanguageElementType.ImplicitVariable, LanguageElementType.Const, LanguageElementType.Parameter) as BaseVariable;
	        return variable;
	    }
	    /// <summary>
	    /// A local of a member's body; not the variable of a foreach, catch, using, fixed or lock
	    /// header, which lives only there.
	    /// </summary>
	    private bool IsValidParent(BaseVariable variable)
	    {
	        if (variable == null || variable.GetParentMethodOrPropertyOrEvent() == null)
	            return false;
	        LanguageElement parent = variable.Parent;
	        // Header variables are detail nodes of those statements, which is how they are told
	        // apart from ordinary locals in the statement body.
	        if (variable.IsDetailNode && (parent is ForEach || parent is Catch || parent is UsingStatement || parent is Fixed || parent is Lock))
	            return false;
	        return true;
	    }
	    /// <summary>
	    /// True when one of the calls or references reaches an instance member of this object (not
	    /// qualified, or qualified with this or base), which a field initializer cannot read.
	    /// </summary>
	    private bool CallsToInstanceMembersExist(LanguageElementCollection elements)
	    {
	        if (elements == null)
	            return false;
	        foreach (LanguageElement element in elements)
	        {
	            ReferenceExpressionBase reference = element as ReferenceExpressionBase;
	            // For a method call the qualifier of the call is tested instead, so a call like
	            // Foo() has a null qualifier and is checked through the next steps, not the call
	            // node itself.
	            if (element is MethodCallExpression)
	                reference = ((MethodCallExpression)element).Qualifier as ReferenceExpressionBase;
	            if (reference == null)
	                continue;
	            Expression qualifier = reference.Qualifier;
	            // A qualifier other than this or base points the lookup at another object or type,
	            // so the reference is not to this instance.
	            if (qualifier != null && !(qualifier is ThisReferenceExpression) && !(qualifier is BaseReferenceExpression))
	                continue;
	            IElement declaration = reference.GetDeclaration();
	            IMemberElement member = declaration as IMemberElement;
	            // Only non-static members count; parameters and locals are skipped even though
	            // they also resolve to declarations.
	            if (member == null || member.IsStatic || declaration is IParameterElement)
	                continue;
	            IVariableDeclarationStatement variable = declaration as IVariableDeclarationStatement;
	            if (variable != null && variable.IsLocal)
	                continue;
	            return true;
	        }
	        return false;
	    }
	    private bool IsValidExpression(BaseVariable variable)
	    {
	        // A variable with no initializer has nothing to move, so it is always valid here.
	        InitializedVariable initializedVariable = variable as InitializedVariable;
	        if (initializedVariable == null)
	            return true;
	        Expression exp = initializedVariable.Expression;
	        if (exp == null)
	            return false;
	        if (exp is QueryExpressionBase)
	            return false; // Cannot promote variables initialized by a query expression
	        if (exp is ArrayCreateExpression && ((ArrayCreateExpression)exp).IsStackAlloc)
	            return false; // Cannot promote variables initialized by a stackalloc expression
	        if (exp is ObjectCreationExpression)
	        {
	            if (((ObjectCreationExpression)exp).ObjectInitializer != null)
	                return false; // Cannot promote variables initialized by an object initializer
	            TypeDeclaration type = variable.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
	            // Modules are excluded from this rule even when reported as static.
	            if (type != null && type.IsStatic && !(type is Module))
	                return false; // Cannot promote variables initialized by an object creation expression in a static class
	        }
	        // Last check, as it runs several searches over the variable's subtree.
	        if (InvalidReferencesExist(variable))
	            return false; 
	        return true;
	    }
	    private bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, BaseVariable variable)
	    {
	        if (selection == null || variable == null)
	            return false;
	        SourceRange r = variable.NameRange;
            // With a selection, only a selection of exactly the variable's name counts; any other
            // selection, larger or smaller, makes the refactoring unavailable.
            if (selection.Exists)
                return r == selection.LogicalRange;
            // Without a selection, the caret may be anywhere inside the name or exactly at the
            // start of the declaration.
            return (r.Contains(caretPos)) || (variable.Range.Start == caretPos);
        }
	    RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
	    {
	        // Return if active element is not available 
	        if (ea == null)
				return RefactoringAvailability.None;

	        // Rule 1: ActiveElement is a Variable
	        BaseVariable variable = GetActiveVariable(ea.Element);
	        if (variable == null)
	            return RefactoringAvailability.None;
	        // Fields and other non-local variables are rejected before the type-specific rules
	        // below.
	        if (!variable.IsLocal)
	            return RefactoringAvailability.None;
	        if (variable is Param)
	            return RefactoringAvailability.None; // Cannot promote a parameter
	        if (variable is Const)
	            return RefactoringAvailability.None; // Cannot promote a constant
	        // Short-initialized variables are never offered, even though GetFieldMember copies the
	        // flag.
	        if (variable is InitializedVariable && ((InitializedVariable)variable).IsShortInitialize)
	            return RefactoringAvailability.None;
	        // Rule 3: Selection is on or before the active variable
            if (!IsValidSelection(ea.TextView.Selection, ea.Caret, variable))
	            return RefactoringAvailability.None;
            // Rule 4: Active variable is in a valid parent element
            if (!IsValidParent(variable))
                return RefactoringAvailability.None;
            // Rule 5: Expression is valid
            if (!IsValidExpression(variable))
                return RefactoringAvailability.None;
	        return RefactoringAvailability.Available;
	    }
        private void CreateFieldFromLocal(TextDocument document, string fieldMember)
	    {
	        if (document == null || fieldMember == null)
	            return;
            // May prepend a line break to fieldMember, which is why it is passed by reference.
            SourcePoint insertionPoint = GetInsertionPoint(ref fieldMember);	        

            // The member text carries caret, link and anchor commands from GetFieldMember, which
            // the text expansion acts on when inserting.
            SolriNex.TextExpansions.Insert(document, insertionPoint, fieldMember, false, true);
	    }
	    private LanguageElementCollection FindLocalReferences(BaseVariable active)
	    {
	        LanguageElementCollection references = LanguageElementCollection.Empty;
	        if (active == null)
	            return references;
	        // The search is limited to the enclosing method, property or event, as that is the
	        // only place a local can be referenced.
	        LanguageElement parentScope = active.GetParentMethodOrPropertyOrEvent();
	        if (parentScope == null)
	            return references;
	        ReferenceSearcher rs = new ReferenceSearcher();
            return rs.FindReferences(parentScope, active);
	    }
	    private int GetDetailsCount(LanguageElement element)
	    {
	        // Counts every descendant, both child nodes and detail nodes, recursively; the element
	        // itself is not counted. For example an element with two child nodes, each holding one
	        // detail node, gives 2 + 2 = 4.
	        int result = 0;
	        if (element == null)
	            return result;
	        // Find all details for nodes...
	        for (int i = 0; i < element.NodeCount; i++)
	        {
	            result++;
	            result += GetDetailsCount((LanguageElement)element.Nodes[i]);
	        }
	        // Find all details for detail nodes...
	        for (int i = 0; i < element.DetailNodeCount; i++)
	        {
	            result++;
	            result += GetDetailsCount((LanguageElement)element.DetailNodes[i]);
	        }
	        return result;
	    }
	    private string GetFieldName(BaseVariable active)
	    {
	        if (active == null)
	            return string.Empty;
	        // The "FormatFieldName" string pattern is applied to the local's name, then made
	        // unique within the enclosing type so it clashes with no existing member.
	        string newName = SolriNex.Strings.Get("FormatFieldName", active.Name);
	        LanguageElement scope = active.GetParentClassInterfaceStructOrModule();
	        return SolriNex.Refactoring.GetUniqueNameInsideScope(scope, newName);
	    }
	    private string GetFieldMember(BaseVariable active, string fieldName, bool moveInitialization)
	    {
	        if (active == null || fieldName == null)
	            return string.Empty;
	        // Clone the current variable
            BaseVariable variable = (BaseVariable)active.Clone();
	        // An implicitly typed local cannot keep that form as a field, so it becomes an
	        // explicit initialized variable with the same expression; GetFieldMemberType supplies
	        // the inferred type.
	        if (active is ImplicitVariable)
	        {
	            variable = new InitializedVariable();
	            ((InitializedVariable)variable).Expression = ((ImplicitVariable)active).Expression;
	        }
            if (active is InitializedVariable)
                ((InitializedVariable)variable).IsShortInitialize = ((InitializedVariable)active).IsShortInitialize;
	        // When the initializer stays behind as an assignment, the field is a bare declaration
	        // with no initializer.
	        if (!moveInitialization)
	            variable = new Variable();
            // The caret and block anchor position the editor after insertion, and the multi-link
            // ties this name to every renamed reference so they can be edited together.
            variable.Name = TextCommands.Caret + TextCommands.MultiLink(fieldName) + TextCommands.BlockAnchor;
	        variable.MemberTypeReference = GetFieldMemberType(active);
	        // Change the declaration visibility to private
	        variable.Visibility = MemberVisibility.Private;
	        Member parentMember = active.GetParentMethodOrPropertyOrEvent() as Member;
	        // A static method gets a static field, since it could not reach an instance field.
	        if (parentMember != null) 
	            variable.IsStatic = parentMember.IsStatic;
	        // The field is marked unsafe when the local is unsafe itself or sits inside an unsafe
	        // block.
	        if (active.IsUnsafe || active.GetParent(LanguageElementType.UnsafeStatement) != null)
	            variable.IsUnsafe = true;
            if (active.HasArrayNameModifiers)
                variable.ArrayNameModifiers.AddRange(active.ArrayNameModifiers);
	        // Return generated element
            return SolriNex.Language.GenerateElement(variable);
	    }
	    private TypeReferenceExpression GetFieldMemberType(BaseVariable active)
	    {
	        // The object type is only the fallback for a null variable; implicit variables get
	        // their inferred type and others keep their declared type reference.
	        TypeReferenceExpression result = SolriNex.Language.GetObjectTypeReferenceExpression();
	        if (active == null)
	            return result;
	        if (active is ImplicitVariable) // Implicitly typed variables take the type of their initializer
	            return GetImplicitVariableType((ImplicitVariable)active);
	        return active.MemberTypeReference;
	    }
	    private TypeReferenceExpression GetImplicitVariableType(ImplicitVariable variable)
	    {
	        TypeReferenceExpression result = SolriNex.Language.GetObjectTypeReferenceExpression();
	        if (variable == null)
	            return result;
	        Expression exp = variable.Expression;
	        if (exp == null)
	            return result;
	        // The inferred type name is passed through GetSimpleName before becoming the field's
	        // type reference; a null expression leaves the object type.
	        string typeName = SolriNex.Refactoring.GetExpressionTypeName(exp);
	        typeName = SolriNex.Language.GetSimpleName(typeName);
	        return new TypeReferenceExpression(typeName);
	    }
	    private string GetInitializationCode(BaseVariable variable, string fieldName, bool moveInitialization)
	    {
	        if (variable == null || fieldName == null)
	            return string.Empty;
	        // A moved initializer is part of the field declaration, so nothing is left at the
	        // local site.
	        if (moveInitialization)
	            return string.Empty;
	        InitializedVariable initializedVariable = variable as InitializedVariable;
	        if (initializedVariable == null || initializedVariable.Expression == null)
	            return string.Empty;
	        // The expression is cloned so the generated assignment does not take nodes from the
	        // live tree; the left side is the linked field name.
	        Expression initExp = (Expression)initializedVariable.Expression.Clone();
	        ElementBuilder bldr = SolriNex.Language.GetActiveElementBuilder();
	        Assignment assgn = bldr.BuildAssignment(TextCommands.MultiLink(fieldName), initExp);

	        string result = SolriNex.Language.GenerateElement(assgn);
	        // The trailing line terminator is stripped because the text replaces the declaration
	        // in place, whose surrounding line break is kept.
	        return SolriNex.StrUtil.RemoveLastLineTerminator(result);
	    }
	    private SourcePoint GetInsertionPoint(ref string fieldMember)
	    {
            if (_PickerLocation == null)
                return SourcePoint.Empty;
            // With no element below the picked spot, the member goes after the last element, so it
            // starts with a line break and drops its own trailing one.
            if (_PickerLocation.BottomElement == null)
                fieldMember = "\r\n" + SolriNex.StrUtil.RemoveLastLineTerminator(fieldMember);
            return _PickerLocation.SourcePoint;
	    }
	    private SourcePoint GetMarkerLocation(TextDocument document, BaseVariable variable, SourceRange varRange)
	    {
            SourcePoint markerPos = SourcePoint.Empty;
            if (document == null || variable == null)
                return markerPos;
	        LanguageElement nextSibling = variable.NextCodeSibling;
	        if (nextSibling != null)
	        {
	            int delta = nextSibling.StartLine - variable.EndLine;
	            if (delta == 1 || delta == 2)
	                markerPos = nextSibling.Range.Start;
	        }
	        if (markerPos.IsEmpty)
	        {
                SourcePoint varPos = variable.Range.Start;
	            markerPos = varPos.Clone();
	        }
	        // Binding makes the point follow later edits, so the marker lands correctly after the
	        // declaration is deleted.
	        markerPos.BindToCode(document);
	        return markerPos;
	    }
	    private LanguageElement GetPickerStartElement(BaseVariable variable)
	    {
	        if (variable == null)
                return null;
	        TypeDeclaration parentClass = variable.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
            if (parentClass == null)
                return variable.GetParentMethodOrPropertyOrEvent();

            // Get members
	        bool ignoreCase = !SolriNex.Language.IsCaseSensitive;
	        string fieldName = GetFieldName(variable);
            // Constants are placed among constants and everything else among fields; the generated
            // field name is compared with each existing name in turn.
            IEnumerable members = variable is Const ? parentClass.AllConstants : parentClass.AllFields;
            LanguageElement lastMember = null;
	        foreach (LanguageElement member in members)
	        {
                lastMember = member;
                // Returns the first member whose name sorts after the new name, so the picker
                // opens at its alphabetical spot; for fields "_a" and "_m" and a new "_f", it
                // returns "_m". Case is ignored when the language is not case-sensitive.
                if (string.Compare(member.Name, fieldName, ignoreCase) > 0)
                    return member;
            }
            // No member sorts after the new name, so the picker starts at the last one.
            if (lastMember != null)
                return lastMember;
            
            // Attempt to return the first child that is not a comment
            LanguageElement firstChild = (LanguageElement)parentClass.Nodes[0];
            // Skips leading comment and XML nodes to find the first code member of the type.
            for (; (firstChild is Comment || firstChild is XmlNode); firstChild = firstChild.NextNode);
            if (firstChild == null)
                return variable.GetParentMethodOrPropertyOrEvent();
            return firstChild;
        }
        private bool IsComplexExpression(Expression exp)
        {
            if (exp == null)
                return false;
            // Array initializers are not complex because they
            // can only contain dimensions and values
            if (exp is ArrayInitializerExpression)
                return false;
            // If expression details greater than 8...
            return GetDetailsCount(exp) > 8;
        }
        private void ReplaceReferences(TextDocument document, string fieldName)
	    {
	        if (document == null || SolriNex.StrUtil.IsNullOrEmpty(fieldName))
	            return;

	        // Nothing to rename when SetupReferenceRanges found no references.
	        if (_ReferenceRanges == null || _ReferenceRanges.Count == 0)
	            return;

	        // For each reference
	        foreach (SourceRange r in _ReferenceRanges)
	        {
	            // Delete old reference
	            document.DeleteText(r);

	            // Insert new reference
	            SolriNex.TextExpansions.Insert(document, r.Start, TextCommands.MultiLink(fieldName), false, false);
	            // Bindings are removed once the range is used, so it stops tracking later edits.
	            r.RemoveAllBindings();
	        }
	    }
        private void ReplaceLocalDeclaration(TextDocument document, BaseVariable variable, string initialization, SourceRange varCutRange, SourceRange varRange, SourcePoint markerPos)
        {
			if (variable == null || document == null)
                return;
            // Delete text from local declaration
            if (!SolriNex.StrUtil.IsNullOrEmpty(initialization))
            {
                document.DeleteText(varRange);
                markerPos = varRange.Start;
                SolriNex.TextExpansions.Insert(document, varRange.Start, initialization, false, true);
            }
            else
            {
                // A variable in a list such as "int a, b;" is removed from the list so the others
                // stay declared; otherwise the cut range from ElementDeletion is deleted.
                if (variable is Variable && ((Variable)variable).IsInDeclarationList)
                    ElementDeletion.RemoveVariableFromMultipleDeclaration(variable);
                else
                    document.DeleteText(varCutRange);
            }
            // Drops a marker at the tracked position, then releases the binding since the point is
            // no longer needed.
            SolriNex.Markers.Drop(document, markerPos, MarkerStyle.TrackAnchorRight, 0, false, true);
            markerPos.RemoveAllBindings();
        }
        private void SetupReferenceRanges(TextDocument document, LanguageElementCollection references, string fieldName)
	    {
	        if (document == null || references == null || references.Count == 0 || fieldName == null)
	            return;

	        _ReferenceRanges = new SourceRangeCollection();
	        // References are added from last to first, so ReplaceReferences edits later positions
	        // before earlier ones, and each range is bound to follow edits made before its turn.
	        for (int i = references.Count - 1; i >= 0; i--)
	        {
	            LanguageElement el = references[i];
	            SourceRange r = el.Range;
	            r.BindToCode(document);
	            _ReferenceRanges.Add(r);
	        }
	    }
	    private bool HasLocalDeclarations(IList references)
	    {
	        if (references == null || references.Count == 0)
	            return false;
	        for (int i = 0; i < references.Count; i++)
	        {
	            LanguageElement reference = references[i] as LanguageElement;
	            if (reference != null)
	            {
	                // True as soon as any reference resolves to a local variable declaration;
	                // non-element items in the list are skipped.
	                IVariableDeclarationStatement declaration = reference.GetDeclaration() as IVariableDeclarationStatement;
	                if (declaration != null && declaration.IsLocal)
	                    return true;
	            }
	        }
	        return false;
	    }
	    private bool ShouldMoveInitialization(BaseVariable variable)
	    {
	        if (variable == null)
	            return false;
            // Move initialization for all non-initialized vars
            if (!(variable is InitializedVariable))
	            return true;
	        // Move initialization for variables initialized with a qualified base type 
	        TypeReferenceExpression memberTypeReference = variable.MemberTypeReference;
	        if (memberTypeReference != null && memberTypeReference.Qualifier != null)
	            return true;
	        // Obtain expression...
	        Expression exp = ((variable as InitializedVariable).Expression);
            // Occurs with C++, C++/CLI and C++/CX
	        if (SolriNex.Language.IsCPlusPlus)
	        {
	            // In native C++ projects a primitive initializer is always moved, before the
	            // checks below.
	            ProjectElement project = SolriNex.Source.ActiveProject;
	            // if the project is a native one
	            if (project != null && project.HasNativeCompileOptions)
	            {
	                // if the expression is a primitive
                    if (exp is PrimitiveExpression)
                        return true;
	            }
	            // if the exp is an object creation
	            if (exp is ObjectCreationExpression)
                    return false;   // we can't move object initialization in C++, C++/CLI and C++/CX, we will remove the initializer instead
	        }
	        LanguageElement parentScope = variable.GetParentMethod();
            bool inConstructor = parentScope is Method &&  (parentScope as Method).IsConstructor;
	        // If references to the variable exist after initalization...
	        ArrayList references = variable.References;
	        // When the variable is read after its declaration, the initializer stays in place
	        // unless the enclosing method is a constructor.
	        if (references.Count > 0 && !inConstructor)
	            return false;

	        // Ensure initialization is not a complex object...
	        if (IsComplexExpression(exp))
	            return false;
	        // Look for references to other variables in the expression...
	        LanguageElementCollection locals = SolriNex.Refactoring.FindAllLanguageElements(exp, LanguageElementType.ElementReferenceExpression);
	        // An initializer reading another local cannot go into a field declaration, where that
	        // local does not exist.
	        if (HasLocalDeclarations(locals))
	            return false;
	        // Look for references in the expression and in the right terms (where the local decl is same as variableRef)...
	        ArrayList nearReferences = NearestElementDetection.GetExpressionReferences(exp);
	        if (HasLocalDeclarations(nearReferences))
	            return false;

	        return true;
	    }
	    private bool StartPicker(TextView textView)
	    {
            if (textView == null || _ActiveVariable == null)
                return false;
            LanguageElement startElement = GetPickerStartElement(_ActiveVariable);
            if (startElement == null)
		        return false;
            try
            {
	            // Any exception from starting the picker is caught and reported as false, leaving
	            // the stored state for the next availability check or cancel.
	            tpPromoteToField.Start(textView, startElement);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
	    }

        private void PromoteToField(TextDocument document, BaseVariable variable, LanguageElementCollection references)
	    {
	        if (document == null || variable == null)
	            return;
            // Get internal refactoring vals
            bool moveInitialization = ShouldMoveInitialization(variable);
            string fieldName = GetFieldName(variable);
            string fieldMember = GetFieldMember(variable, fieldName, moveInitialization);
            string initialization = GetInitializationCode(variable, fieldName, moveInitialization);
            // The declaration range is cloned so later edits do not change the copy used to delete
            // the declaration.
            SourceRange varRange = variable.Range.Clone();
            SourceRange varCutRange = ElementDeletion.GetDeletionRange(variable);
            SourcePoint markerPos = GetMarkerLocation(document, variable, varRange);

            // Reference ranges are bound first so they follow the text as the declaration is
            // replaced; the field is inserted last.
            SetupReferenceRanges(document, references, fieldName);
            ReplaceLocalDeclaration(document, variable, initialization, varCutRange, varRange, markerPos);
            ReplaceReferences(document, fieldName);
            CreateFieldFromLocal(document, fieldMember);

	    }

	    private void ApplyRefactoring(TextDocument document, BaseVariable variable)
	    {
	        if (document == null)
	        {
	            Log.SendErrorWithStackTrace("Active TextDocument is null.");
	            return;
	        }
	        if (variable == null)
	        {
	            Log.SendErrorWithStackTrace("Active BaseVariable is null.");
	            return;
	        }
		    // References are found before editing starts, while the tree still matches the
		    // document.
		    LanguageElementCollection variableRefs = FindLocalReferences(variable);

            // Every multi-link created during the edits joins this group, which is closed even if
            // PromoteToField throws.
            IMultiLidContainerGroup group = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try
	        {
		        PromoteToField(document, variable, variableRefs);
            }
	        finally
	        {
	            group.Close();
	        }
	    }

        /// <summary>
        /// Clears the pending state; preview decorations are cleared separately by HidePreview.
        /// </summary>
        private void InitializeFields()
        {
            _TextDocument = null;
            _ActiveVariable = null;
            _ElementBuilder = null;
            _PickerLocation = null;
            _ReferenceRanges = null;
        }
	    #endregion
	}
}
