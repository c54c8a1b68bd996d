/*
 * Offers an editor refactoring that replaces a selected expression with the name of a local
 * variable whose initializer has exactly the same source text. The provider's CheckAvailability
 * event runs GetAvailability. It finds the expression from the selection or caret, searches
 * enclosing statements for a matching initialized local, and applies position, write-target and
 * reassignment checks. Only on success does it store the declaration and expression range in two
 * fields, which the preview handlers read to draw an arrow, a code preview, strike-through and
 * insert marks. Apply looks up the expression and declaration again from its own event arguments,
 * deletes the expression text and inserts the local's name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.UserControls;

namespace Refactor_Replacement {
	public partial class ReplaceWithLocalPlugIn : StandardPlugIn {
		/// <summary>
		/// Provider whose availability, setup, preview, teardown and apply events are wired to this
		/// class's handlers in InitializeComponent.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpReplaceWithLocal;
		private IContainer components;
    Arrow90 _Arrow90;
    /// <summary>
    /// Logical range of the expression accepted by the last successful availability check. It is
    /// SourceRange.Empty otherwise, and the preview and paint code draw nothing while it is Empty.
    /// </summary>
    SourceRange _SelectedExpressionRange;
    /// <summary>
    /// Declaration found by the last successful availability check, or null after any reset; the
    /// preview code reads it together with _SelectedExpressionRange.
    /// </summary>
    LanguageElement _LocalDeclaration;
    /// <summary>
    /// Records whether EventNexus_EditorPaintForeground is subscribed, so PreparePreview subscribes
    /// it at most once and HidePreview removes it only when it was added.
    /// </summary>
    bool _HandlingEditorForegroundPaint;
    CodePreviewWindow _CodePreviewWindow;

		#region InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

    /// <summary>
    /// InitializeComponent must run first, because LoadUserInterfaceText writes to
    /// rpReplaceWithLocal, which only exists once InitializeComponent has created it.
    /// </summary>
    public ReplaceWithLocalPlugIn() {
      InitializeComponent();
      LoadUserInterfaceText();
    }

    #region User Interface Text
    /// <summary>
    /// Overwrites the designer's placeholder strings with text from the UI resource class; the same
    /// Name text serves as both the action hint and the display name.
    /// </summary>
    public void LoadUserInterfaceText() {
      rpReplaceWithLocal.ActionHintText = DevExpress.Refactor.Core.UI.ReplaceWithLocal.Name;
      rpReplaceWithLocal.Description = DevExpress.Refactor.Core.UI.ReplaceWithLocal.Description;
      rpReplaceWithLocal.DisplayName = DevExpress.Refactor.Core.UI.ReplaceWithLocal.Name;
    }
    #endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for DesignSupport.
		/// Do not modify the contents of this method 
		/// with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
      this.components = new System.ComponentModel.Container();
      this.rpReplaceWithLocal = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpReplaceWithLocal)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpReplaceWithLocal
      // 
      this.rpReplaceWithLocal.ActionHintText = "$Replace with Local";
      this.rpReplaceWithLocal.AutoActivate = true;
      this.rpReplaceWithLocal.AutoUndo = true;
      this.rpReplaceWithLocal.Description = "$Replaces the selected expression with a reference to a local variable which was" +
        " previously assigned this value.";
      this.rpReplaceWithLocal.ProviderName = "Replace with Local";
      this.rpReplaceWithLocal.Register = true;
      this.rpReplaceWithLocal.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpReplaceWithLocal_CheckAvailability);
      this.rpReplaceWithLocal.SetUp += new DevExpress.Refactor.Core.SetUpRefactoringEventHandler(this.rpReplaceWithLocal_SetUp);
      this.rpReplaceWithLocal.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpReplaceWithLocal_PreparePreview);
      this.rpReplaceWithLocal.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpReplaceWithLocal_HidePreview);
      this.rpReplaceWithLocal.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpReplaceWithLocal_TearDown);
      this.rpReplaceWithLocal.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpReplaceWithLocal_Apply);
      ((System.ComponentModel.ISupportInitialize)(this.rpReplaceWithLocal)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

    /// <summary>
    /// A candidate qualifies only if it is an InitializedVariable and the source text of its
    /// initializer equals the expression text as an exact string. The comparison is textual, not
    /// semantic: an initializer written "a+b" does not match a selected "a + b".
    /// </summary>
    private bool IsValidVariable(LanguageElement variable, TextDocument document, string expression) {
      if (variable == null || document == null)
        return false;
      if (variable is InitializedVariable) {
        Expression initExpr = ((InitializedVariable)variable).Expression;
        if (initExpr == null)
          return false;
        string initExprText = document.GetText(initExpr.Range);
        if (initExprText == expression)
          return true;
      }
      return false; 
    }
    /// <summary>
    /// Returns true when the local itself is taken to keep its value up to the expression. That
    /// holds when the searcher finds no references to the local, when no nodes lie between
    /// declaration and expression, or when the analyzer reports no assignment to those references
    /// among the in-between nodes.
    /// </summary>
    private bool DeclarationIsNotChanged(LanguageElement scope, LanguageElement declaration, Expression exp) {
      if (scope == null || declaration == null || exp == null)
        return false;
      
      ReferenceSearcher rs = new ReferenceSearcher();
      LanguageElementCollection allReferences = rs.FindReferences(scope, declaration);
      if ((allReferences == null) || (allReferences.Count == 0))
        return true;

      // The references are copied into an ArrayList, the form in which
      // AnalyzeElementReferencesAssign receives its reference list here.
      ArrayList allRefsAssignable = new ArrayList();
      foreach(LanguageElement element in allReferences) {
        allRefsAssignable.Add(element);
      }
      ArrayList elements = NearestElementDetection.GetNodesBetweenTarget(scope, declaration, exp);
      if ((elements == null) || (elements.Count == 0))
        return true;
      return !(NearestElementDetection.AnalyzeElementReferencesAssign(elements, allRefsAssignable));
    }

    /// <summary>
    /// Resolves the target expression as follows. With no selection it is the element at the caret,
    /// if that element is an Expression, else null. With a selection it is the expression
    /// NodesSelection finds in the selected range, falling back to the event's own
    /// SelectedExpression when NodesSelection returns null.
    /// </summary>
    private Expression GetSelectedExpression(TextViewSelection selection, LanguageElement scope, Expression selectedExpression, LanguageElement active) {
      if (selection == null || scope == null)
        return null;

      if (!selection.Exists)
        return active as Expression;

      SourceRange range = selection.LogicalRange;
      NodesSelection nodeSelection = NodesSelection.Get(scope, range);
      if (nodeSelection == null)
        return selectedExpression;

      return nodeSelection.Expression;
    }

    /// <summary>
    /// Walks outward from the statement that contains the expression, scanning each level's direct
    /// child nodes for a matching initialized variable. The first match is returned, so the nearest
    /// enclosing level wins, and within a level the earliest child wins.
    /// </summary>
    private LanguageElement GetLocalDeclarationInScope(LanguageElement scope, Expression expression, TextDocument document, string expressionText) {
      if (scope == null || expression == null || document == null || expression == null)
        return null;
      // Caps the outward walk at 10 levels, so a deep chain of parents ends the search with null.
      int numOfRecurt = 10;
      LanguageElement currParent = expression.GetParentParentingStatement();
      do {
        // A null parent makes the search fall back to the method or accessor scope itself.
        if (currParent == null) {
          currParent = scope;
        }
        for (int i = 0; i < currParent.NodeCount; i++) {
          LanguageElement element = (LanguageElement)currParent.Nodes[i];

          if (IsValidVariable(element, document, expressionText))
            return element;
        }
        currParent = currParent.GetParentParentingStatement();
        numOfRecurt -= 1;
      } while ((currParent != scope) && (numOfRecurt > 0));
      return null;
    }

    /// <summary>
    /// Reads the expression's source text once and hands it down, so each candidate's initializer
    /// is compared against the same string.
    /// </summary>
    private LanguageElement GetLocalDeclaration(LanguageElement scope, Expression expression, TextDocument document) {
      
      if (scope == null || expression == null || document == null) 
        return null;

      string expressionText = document.GetText(expression.Range);

      if (expressionText == null)
        return null;

      return GetLocalDeclarationInScope(scope, expression, document, expressionText);
    }

    /// <summary>
    /// Decides whether the local can stand in for the expression without changing its meaning. For
    /// example, in "int x = a + b; a = 5; y = a + b;" the element a is assigned between the
    /// declaration and the expression, so the analyzer reports it and the replacement is refused.
    /// </summary>
    private bool IsPossibleToReplace(LanguageElement scope, Expression expression, LanguageElement declaration) {
      if (scope == null || expression == null || declaration == null) 
        return false;

      if (declaration is InitializedVariable) {
        InitializedVariable myDeclaration = (InitializedVariable)declaration;
        // Refuses when the selected expression lies inside the local's own initializer, which
        // would make the declaration refer to itself.
        if (myDeclaration.Expression.Contains(expression.Range))
          return false;
      }

      Variable decVariable = declaration as Variable;
      // A non-array local is not offered for an expression that directly initializes an
      // array-typed variable.
      if ((decVariable != null) && (decVariable.MemberTypeReference != null) && !decVariable.MemberTypeReference.IsArrayType) {
        Variable expressionDecVar = expression.Parent as Variable;
        if ((expressionDecVar != null) && (expressionDecVar.MemberTypeReference != null) && (expressionDecVar.MemberTypeReference.IsArrayType))
          return false;
      }


      ArrayList expressionReferences = NearestElementDetection.GetExpressionReferences(expression);

      // An expression that reads no other elements cannot be invalidated by intermediate
      // assignments, so it is accepted at once.
      if ((expressionReferences == null) || (expressionReferences.Count == 0))
        return true;

      ArrayList elements = NearestElementDetection.GetNodesBetweenTarget(scope, declaration, expression);

      if ((elements == null) || (elements.Count == 0))
        return true;

      if (NearestElementDetection.AnalyzeElementReferencesAssign(elements, expressionReferences))
        return false;
      
      return true;
    }

    /// <summary>
    /// The expression is passed to a parameter that takes it by reference (ref, out, ByRef).
    /// </summary>
    private bool IsByRefArgument(Expression expression) {
      // Resolves the called member through the argument's parent and matches the argument's
      // position to the parameter at the same index. An index past the parameter count yields
      // false, as does an unresolved declaration.
      IHasArguments call = expression.Parent as IHasArguments;
      IWithParameters method = call == null ? null : expression.Parent.GetDeclaration() as IWithParameters;
      if (method == null)
        return false;
      int index = call.Arguments.IndexOf(expression);
      if (index < 0 || method.Parameters.Count <= index)
        return false;
      ArgumentDirection direction = method.Parameters[index].Direction;
      return direction == ArgumentDirection.Ref || direction == ArgumentDirection.Out || direction == ArgumentDirection.InOut;
    }

    /// <summary>
    /// With a selection, the expression's logical range must equal the selection exactly, so
    /// selecting only "a +" of "a + b" is rejected. Without a selection, the caret only has to fall
    /// inside the expression.
    /// </summary>
    private bool IsValidSelection(Expression expression, TextViewSelection selection, SourcePoint caretPos) {
      if (expression == null || selection == null) 
        return false;

      SourceRange expressionRange = expression.Range.LogicalRange;
      SourceRange selectionRange = selection.LogicalRange;

      if (selection.Exists && (expressionRange == selectionRange))
        return true;

      if (!selection.Exists && expressionRange.Contains(caretPos))
        return true;

      return false;
    }

    /// <summary>
    /// Rejects places where the expression is written rather than read: the left side of an
    /// assignment, an out or ref direction expression, or an argument to a by-reference parameter.
    /// Substituting the local there would redirect the write to the local.
    /// </summary>
    private bool IsValidReferenceLocation(Expression expression) {
      if (expression == null) 
        return false;

      LanguageElement scope = expression.Parent;

      if ((scope is Assignment) && ((Assignment)scope).LeftSide.Range == expression.Range)
        return false;

      if (scope is ArgumentDirectionExpression) {
        ArgumentDirection direction = ((ArgumentDirectionExpression)scope).Direction;
        if ((direction == ArgumentDirection.Out) || (direction == ArgumentDirection.Ref))
          return false;
      }

      if (IsByRefArgument(expression))
        return false;

      return true;
    }

    /// <summary>
    /// Requires the declaration to end at or before the expression's start. A declaration spanning
    /// 5..20 rejects an expression at 10..15, which lies inside it, and accepts one at 25..30.
    /// </summary>
    private bool IsValidDeclarationPos(LanguageElement declaration, Expression expression) {
      if (declaration == null || expression == null)
        return false;

      SourceRange exprRange = expression.Range;
      SourceRange declareRange = declaration.Range;
      if (declareRange.Start > exprRange.End)
        return false;
      if (exprRange.Start < declareRange.End)
        return false;

      return true;
    }

    /// <summary>
    /// Sets both menu and hint caption to "&lt;refactoring name&gt;: &lt;local name&gt;"; nothing
    /// changes when the declaration has no name range.
    /// </summary>
    private void SetupDisplayName(LanguageElement declaration, CheckAvailabilityEventArgs ea) {
      if (declaration == null)
        return;
      SourceRange nameRange = GetLocalNameRange(declaration);
      if (nameRange == SourceRange.Empty)
        return;
      string declarationName = ea.TextDocument.GetText(nameRange);

      string newName = string.Format("{0}: {1}", DevExpress.Refactor.Core.UI.ReplaceWithLocal.Name, declarationName);
      ea.MenuCaption = newName;
      ea.HintCaption = newName;
    }

    /// <summary>
    /// Each check returns NotAvailable as soon as it fails. The two fields are written only after
    /// every check has passed, and CheckAvailability cleared them beforehand, so a rejected
    /// candidate leaves the preview with nothing to draw.
    /// </summary>
    private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
      if (ea == null) {
        return RefactoringAvailability.NotAvailable; 
      }
      LanguageElement scope = ea.MethodOrPropertyAccessor;
      if (scope == null) 
        return RefactoringAvailability.NotAvailable;

      Expression selectedExpression = GetSelectedExpression(ea.TextView.Selection, scope, 
        ea.SelectedExpression, ea.Element);

      if (selectedExpression == null)
        return RefactoringAvailability.NotAvailable;

      if (selectedExpression is TypeReferenceExpression)
        return RefactoringAvailability.NotAvailable;

      if (!IsValidSelection(selectedExpression, ea.TextView.Selection, ea.Caret))
        return RefactoringAvailability.NotAvailable;

      LanguageElement declaration = GetLocalDeclaration(scope, selectedExpression, ea.TextDocument);
      if (declaration == null) 
        return RefactoringAvailability.NotAvailable;

      if (!IsValidDeclarationPos(declaration, selectedExpression))
        return RefactoringAvailability.NotAvailable;

      if (!IsValidReferenceLocation(selectedExpression)) 
        return RefactoringAvailability.NotAvailable;

      // IsPossibleToReplace guards the elements the expression reads, while
      // DeclarationIsNotChanged guards the local itself; both must pass.
      if (IsPossibleToReplace(scope, selectedExpression, declaration) &&
        DeclarationIsNotChanged(scope, declaration, selectedExpression)) {

        _LocalDeclaration = declaration;
        _SelectedExpressionRange = selectedExpression.Range.LogicalRange;

        SetupDisplayName(declaration, ea);

        return RefactoringAvailability.Available;
      }
      return RefactoringAvailability.NotAvailable;
    }

    /// <summary>
    /// Empties the first linked-identifier list found at the name range, so the rebuilt list does
    /// not coexist with an older one covering the same identifier.
    /// </summary>
    private void ClearExistingLinkedIdentifierList(SourceRange nameRange, TextDocument document) {
      if (nameRange == SourceRange.Empty || document == null)
        return;
      ILinkedIdentifier[] lis = SolriNex.LinkedIdentifiers.Find(document, nameRange);
      if (lis.Length < 1)
        return;

      ILinkedIdentifierList list = lis[0].List;
      if (list != null)
        list.Clear();
    }

    private void CreateNewLinkedIdentifierList(LanguageElement declaration, 
      LanguageElement scope, SourceRange nameRange, 
      SourceRange replacedRange) {

      if ((declaration == null) || (scope == null) || 
        (nameRange == SourceRange.Empty) || (replacedRange == SourceRange.Empty))
        return;

      ReferenceSearcher rs = new ReferenceSearcher();
      LanguageElementCollection result = rs.FindReferences(scope, declaration);

      FillLinkedIdentifierList(result, nameRange, replacedRange);
    }

    private void FillLinkedIdentifierList(LanguageElementCollection references, SourceRange nameRange, SourceRange replacedRange) {
      if (references == null || nameRange == SourceRange.Empty || replacedRange == SourceRange.Empty)
        return;

      ILinkedIdentifierList list = SolriNex.LinkedIdentifiers.ActiveStorage.NewList();

      list.Add(nameRange);
      bool alreadyInsert = false;
      for (int i = 0; i < references.Count; i++) {
        LanguageElement element = references[i];
        if (element != null) {
          SourceRange elementRange = element.Range;
          if ((elementRange.Start > replacedRange.End) && !alreadyInsert) {
            alreadyInsert = true;
            list.Add(replacedRange);
          }
          list.Add(elementRange);
        }
      }
      if (!alreadyInsert)
        list.Add(replacedRange);
      // Invalidate is called only after every range has been added.
      list.Invalidate();
    }

    private string GetLocalName(LanguageElement declaration, TextDocument document) {
      if (declaration == null || document == null)
        return string.Empty;
      SourceRange nameRange = GetLocalNameRange(declaration);
      if (nameRange == SourceRange.Empty) 
        return string.Empty;

      return document.GetText(nameRange);
    }

    /// <summary>
    /// Only InitializedVariable declarations yield a name range; anything else yields
    /// SourceRange.Empty, which makes every caller skip its work.
    /// </summary>
    private SourceRange GetLocalNameRange(LanguageElement declaration) {
      if (declaration == null)
        return SourceRange.Empty;
      if (declaration is InitializedVariable) {
        return ((InitializedVariable)declaration).NameRange;
      }
      return SourceRange.Empty;
    }

    /// <summary>
    /// Returns a new empty collection for any element that is neither kind of call, so callers
    /// receive a collection rather than null.
    /// </summary>
    private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall) {
      if (methodCall is MethodCall)
        return ((MethodCall)methodCall).Arguments;

      if (methodCall is MethodCallExpression)
        return ((MethodCallExpression)methodCall).Arguments;
      
      return new ExpressionCollection();
    }

    /// <summary>
    /// Clears any existing linked list at the local's name before building a new one from the
    /// local's references plus the replaced range.
    /// </summary>
    private void LinkReplacedLocal(LanguageElement declaration, LanguageElement scope, TextDocument document, SourceRange replacedRange) {
      if (declaration == null || scope == null || document == null || replacedRange == SourceRange.Empty)
        return;

      SourceRange nameRange = GetLocalNameRange(declaration);
      if (nameRange == SourceRange.Empty)
        return;

      ClearExistingLinkedIdentifierList(nameRange, document);
      CreateNewLinkedIdentifierList(declaration, scope, nameRange, replacedRange);
    }

    /// <summary>
    /// Returns the range of the inserted name, or SourceRange.Empty when any argument is null.
    /// </summary>
    private SourceRange ReplaceWithLocal(LanguageElement declaration, Expression expression, TextDocument document) {
      if (declaration == null || expression == null || document == null)
        return SourceRange.Empty;
      
      SourceRange replacedRange = expression.Range;
      string localName = GetLocalName(declaration, document);

      // The range's start is captured before the deletion, so the name is inserted exactly where
      // the expression began.
      document.DeleteText(replacedRange);
      return document.InsertText(replacedRange.Start, localName);
      
    }

    /// <summary>
    /// Puts the two candidate fields back to their no-candidate values, which the preview and paint
    /// code treat as "draw nothing".
    /// </summary>
    private void InitializedFields() {
      _SelectedExpressionRange = SourceRange.Empty;
      _LocalDeclaration = null;
    }

    #region Refactor Handlers
    /// <summary>
    /// The fields are reset before the check, so a failed check cannot leave the previous candidate
    /// visible in the preview.
    /// </summary>
    private void rpReplaceWithLocal_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
      InitializedFields();
      ea.Availability = GetAvailability(ea);
    }
    private void rpReplaceWithLocal_SetUp(object sender, SetUpRefactoringEventArgs ea) {
      InitializedFields();
    }

    private void rpReplaceWithLocal_TearDown(object sender, TearDownRefactoringEventArgs ea) {
      InitializedFields();
    }
    
    /// <summary>
    /// Looks up the scope, expression and declaration from this event's own arguments instead of
    /// reading the fields stored by the availability check.
    /// </summary>
    private void rpReplaceWithLocal_Apply(object sender, ApplyRefactoringEventArgs ea) {
      LanguageElement scope = ea.MethodOrPropertyAccessor;
      if (scope == null)
        return;

      Expression selectedExpression = GetSelectedExpression(ea.TextView.Selection, scope,
        ea.SelectedExpression, ea.Element);

      if (selectedExpression == null)
        return;

      LanguageElement declaration = GetLocalDeclaration(scope, selectedExpression, ea.TextDocument);
      if (declaration == null)
        return;

      SourceRange newRange = ReplaceWithLocal(declaration, selectedExpression, ea.TextDocument);
      // Selects the newly inserted name, passing its end first and its start second.
      ea.TextView.Selection.Set(newRange.End, newRange.Start);
      
    }
    #endregion 

    #region Preview functions

    /// <summary>
    /// Draws an arrow at the end of the local's name, shifted right by half a space width; nothing
    /// is drawn when there is no name range.
    /// </summary>
    private void CreateArrow90(PrepareRefactoringPreviewEventArgs ea) {
      SourceRange nameRange = GetLocalNameRange(_LocalDeclaration);
      if (nameRange == SourceRange.Empty)
        return;

      _Arrow90 = new Arrow90();
      _Arrow90.FillColor = RefactorColors.ArrowFill;
      _Arrow90.OutlineColor = RefactorColors.ArrowOutline;
      _Arrow90.Point = nameRange.End;
      _Arrow90.HorizontalOffset = ea.TextView.SpaceWidth / 2;
      _Arrow90.TextView = ea.TextView;
      _Arrow90.Show();
    }

    /// <summary>
    /// Opens a preview at the top of the selected expression showing the local's name highlighted,
    /// the text that will take the expression's place.
    /// </summary>
    private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea) {
      _CodePreviewWindow = new CodePreviewWindow(ea.TextView, _SelectedExpressionRange.Top);
      _CodePreviewWindow.AddHighlightedCode(_LocalDeclaration.Name);
      _CodePreviewWindow.ShowPreview();
    }

    /// <summary>
    /// Returns without drawing unless a candidate is stored. The paint handler is attached only
    /// once, and the affected areas are invalidated before the arrow and preview window are
    /// created.
    /// </summary>
    private void rpReplaceWithLocal_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
      if (_LocalDeclaration == null || (_SelectedExpressionRange == SourceRange.Empty))
        return;

      if (!_HandlingEditorForegroundPaint) { 
        _HandlingEditorForegroundPaint = true;
        EventNexus.EditorPaintForeground += 
          new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }
      
      InvalidatePreviews(ea);

      CreateArrow90(ea);
      CreateCodePreviewWindow(ea);
    }

    /// <summary>
    /// Hides and releases the arrow and preview window, then detaches the paint handler. A new
    /// delegate for the same method and instance removes the earlier subscription, because
    /// delegates compare equal on target and method.
    /// </summary>
    private void rpReplaceWithLocal_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
      if (_Arrow90 != null) {
        _Arrow90.Hide();
        _Arrow90 = null;
      }
      if (_CodePreviewWindow != null) {
        _CodePreviewWindow.HidePreview();
        _CodePreviewWindow = null;
      }
      if (_HandlingEditorForegroundPaint) {
        _HandlingEditorForegroundPaint = false;
        EventNexus.EditorPaintForeground -=
          new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }

      InvalidatePreviews(ea);
    }

    /// <summary>
    /// Repaints the expression's and the declaration's screen areas, grown by two space widths and
    /// one line height on each side to cover marks drawn beyond the text. For example, with a space
    /// width of 7 and a line height of 16, each rectangle grows 14 pixels left and right and 16
    /// pixels top and bottom.
    /// </summary>
    private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
      if (_LocalDeclaration == null || (_SelectedExpressionRange == SourceRange.Empty))
        return;

      int invalWidth = ea.TextView.SpaceWidth * 2;

      int invalHeight = ea.TextView.LineHeight;
      
      Rectangle selectedExpressionRectangle = ea.TextView.GetRectangleFromRange(_SelectedExpressionRange);
      selectedExpressionRectangle.Inflate(invalWidth, invalHeight);
      ea.TextView.Invalidate(selectedExpressionRectangle);

      Rectangle localDeclarationRnage = ea.TextView.GetRectangleFromLanguageElement(_LocalDeclaration);
      localDeclarationRnage.Inflate(invalWidth, invalHeight);
      ea.TextView.Invalidate(localDeclarationRnage);
    }

    /// <summary>
    /// Runs on every editor foreground paint while subscribed, creating fresh painters each time.
    /// It marks an insertion point at the expression's top, strikes through the expression and
    /// brush-highlights the local's name. When the name range is empty, only the first two marks
    /// are painted.
    /// </summary>
    private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
      if (_LocalDeclaration == null || (_SelectedExpressionRange == SourceRange.Empty))
        return;

      InsertSymbol insert = new InsertSymbol();
      insert.TextView = ea.TextView;
      insert.FillColor = RefactorColors.InsertSymbol;

      StrikeThrough strikeThrough = new StrikeThrough();
      strikeThrough.TextView = ea.TextView;
      strikeThrough.FillColor = RefactorColors.StrikeThrough;

      insert.Point = _SelectedExpressionRange.Top;
      insert.Paint(ea.Graphics);
      
      strikeThrough.Range = _SelectedExpressionRange;
      strikeThrough.Paint(ea.Graphics);

      SourceRange declarationNameRange = GetLocalNameRange(_LocalDeclaration);
      if (declarationNameRange == SourceRange.Empty)
        return;
      BrushStrokeHighlighter localNameHighlighter = new BrushStrokeHighlighter();
      localNameHighlighter.TextView = ea.TextView;
      localNameHighlighter.FillColor = RefactorColors.MoveCode;
      localNameHighlighter.Range = declarationNameRange;
      localNameHighlighter.Paint(ea.Graphics);
    }

    #endregion 
	}
}
