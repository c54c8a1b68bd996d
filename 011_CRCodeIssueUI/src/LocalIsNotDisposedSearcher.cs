/*
 * Warns about local variables that are created with new, whose type is IDisposable, and that show
 * no sign of being disposed or handed off. Candidates are filtered in three steps: a valid
 * variable, then an IDisposable type, then the disposal check. The disposal check scans every
 * reference in the parent member for patterns that count as disposal or transfer of ownership.
 * Examples are Dispose, using, return, out parameters, field or property storage, Add onto a
 * disposed or non-local container, and Show calls. The disposal check can recurse into container
 * locals. It shares a Hashtable of results per scan, and it reads a form flag that the type check
 * sets.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using System;
using System.Collections;

namespace CR_CodeIssueUI {
  public class LocalIsNotDisposedSearcher : BaseCodeIssueSearcher {
    private const string STR_SystemIDisposable = "System.IDisposable";
    /// <summary>
    /// Set as a side effect by ImplementsIDisposable for the variable being tested and read by
    /// IsWindowsFormShowMethodCalled. In GetIssueElements the type check must therefore run before
    /// IsDisposed.
    /// </summary>
    private bool _IsWindowsForm;

    private IElementCollection GetIssueElements(IElement scope) {
      IElementCollection result = new IElementCollection();
      if (scope == null)
        return result;
      // Holds the disposal result for each declaration within one scan, so locals shared as
      // containers are checked once.
      Hashtable checkedVariables = new Hashtable();
      LanguageElementType[] types = new LanguageElementType[3] {
            LanguageElementType.Variable,
            LanguageElementType.ImplicitVariable,
            LanguageElementType.InitializedVariable
          };
      foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(types))) {
        IVariableDeclarationStatement item = element as IVariableDeclarationStatement;
        // The && order matters: ImplementsIDisposable must set the form flag before IsDisposed
        // reads it, and cheap checks skip the reference search.
        if (IsValidVariable(item) && ImplementsIDisposable(item) && !IsDisposed(checkedVariables, item))
          result.Add(item);
      }
      return result;
    }

    /// <summary>
    /// True when the reference sits inside a member access named Dispose, such as x.Dispose().
    /// </summary>
    private bool HasDisposeCall(IElement reference) {
      IMethodReferenceExpression methodReferenceExpression = reference.GetParent(LanguageElementType.MethodReferenceExpression) as IMethodReferenceExpression;
      return methodReferenceExpression != null && methodReferenceExpression.Name == "Dispose";
    }

    /// <summary>
    /// Matches a statement of the form something.Controls.Add(...), which gives the control to a
    /// parent that owns its disposal.
    /// </summary>
    private bool IsAddedToControls(IElement parent) {
      if (parent == null)
        return false;
      IMethodCallStatement methodCallStatement = parent as IMethodCallStatement;
      if (methodCallStatement == null || methodCallStatement.Children.Count == 0)
        return false;
      IMethodReferenceExpression methodReferenceExpression = methodCallStatement.Children[0] as IMethodReferenceExpression;
      if (methodReferenceExpression == null || methodReferenceExpression.Name != "Add")
        return false;
      IExpression source = methodReferenceExpression.Source;
      if (source == null)
        return false;
      return source.Name == "Controls";
    }

    /// <summary>
    /// Recognizes e.Result = x where e resolves to DoWorkEventArgs, which hands the object out of
    /// the background worker handler.
    /// </summary>
    private bool IsAssignedToDoWorkEventArgs(IExpression leftSide) {
      if (leftSide == null)
        return false;
      IExpression expression = null;
      if (leftSide is IWithSource)
        expression = (leftSide as IWithSource).Source;
      if (expression == null)
        return false;
      return expression.Resolve(ParserServices.SourceTreeResolver) is ITypeElement typeElement && typeElement.FullName == "System.ComponentModel.DoWorkEventArgs";
    }

    /// <summary>
    /// Walks the references in source-tree order and returns at the first pattern that counts as
    /// disposed or handed off. Only after all references fail does it test escaping assignments and
    /// wrapping by another disposable.
    /// </summary>
    private bool IsDisposedCore(Hashtable checkedVariables, IVariableDeclarationStatement variable) {
      if (variable == null)
        return false;
      IMemberElement parentMember = variable.ParentMember;
      if (parentMember == null)
        return false;
      IElementCollection references = variable.FindAllReferences(parentMember);
      if (references == null)
        return false;
      // If the form flag is set, any Show call on the variable counts as disposal, and this check
      // takes effect before the per-reference checks.
      if (this.IsWindowsFormShowMethodCalled(references))
        return true;
      int count = references.Count;
      for (int index = 0; index < count; ++index) {
        IElement reference = references[index];
        IElement parent = reference.Parent;
        // Skips enclosing parentheses, so (x).Dispose() or return (x); match like their plain
        // forms.
        while (parent is IParenthesizedExpression)
          parent = parent.Parent;
        if (parent is IReturnStatement)
          return true;
        if (parent is IUsingStatement)
          return true;
        if (this.HasDisposeCall(reference))
          return true;
        if (parent is IAssignmentStatement) {
          IExpression leftSide = (parent as IAssignmentStatement).LeftSide;
          // Assigning the local to an out parameter passes it to the caller.
          if (leftSide.GetDeclaration(false) is IParameterElement declaration && declaration.Direction == ArgumentDirection.Out)
            return true;
          if (leftSide.Name == "Result" && this.IsAssignedToDoWorkEventArgs(leftSide))
            return true;
        }
        if (this.IsAddedToControls(parent))
          return true;
        // For container.Add(x), the local counts as disposed only if the container's root local is
        // itself disposed, which is checked recursively through IsDisposed.
        if ((parent is IMethodCallExpression || parent is IMethodCallStatement) && parent.Name == "Add" && this.IsReferencedControlDisposed(checkedVariables, parent as IWithSource))
          return true;
        if (this.IsStoredInAFieldOrProperty(reference))
          return true;
        // A Show-prefixed call counts only on the last reference. For example, a final
        // dlg.ShowDialog() is taken as the end of the local's use.
        if (index == count - 1 && (parent is IMethodCallExpression || parent is IMethodCallStatement || parent is IMethodReferenceExpression) && parent.Name.StartsWith("Show"))
          return true;
        // An Add-prefixed call, such as AddRange, passes ownership to a container, unless the
        // container is a local (this one among them) that is not disposed itself.
        if ((parent is IMethodCallExpression || parent is IMethodCallStatement || parent is IMethodReferenceExpression) && parent.Name.StartsWith("Add")
            && (!this.HasLocalRootSource(parent as IWithSource) || this.IsReferencedControlDisposed(checkedVariables, parent as IWithSource)))
          return true;
      }
      // Catches a local declared inside a nested statement and copied into a variable that is used
      // outside that statement.
      if (this.HasAssignmentsOutsideParentingStatement(variable, references))
        return true;
      // When nothing else matched, the local can still count as disposed if it was built from
      // another IDisposable local passed to its constructor.
      return this.AnotherIDisposableIsUsed(variable);
    }

    private bool HasLocalRootSource(IWithSource methodCall) {
      if (methodCall == null)
        return false;
      IExpression source = null;
      // Follows the Source chain and keeps the last expression that still has a Source, which is
      // taken as the root object of the call.
      for (IExpression expression = methodCall.Source; expression is IWithSource; expression = (expression as IWithSource).Source)
        source = expression;
      // Only a local declaration counts as a local root. Fields, parameters or unresolved roots
      // return false, so in IsDisposedCore their Add calls count as a hand-off.
      return source != null && source.GetDeclaration(false) is IVariableDeclarationStatement declaration && declaration.IsLocal;
    }

    private bool AnotherIDisposableIsUsed(IVariableDeclarationStatement variable) {
      if (variable == null)
        return false;
      // Only object creations are checked. Arguments that are locals whose type implements
      // IDisposable make this local count as disposed. Note that this call to
      // ImplementsIDisposable rewrites the form flag.
      if (!(variable.Expression is IObjectCreationExpression objectCreationExpression))
        return false;
      IExpressionCollection arguments = objectCreationExpression.Arguments;
      if (arguments.Count == 0)
        return false;
      foreach (IExpression expression in (IEnumerable)arguments) {
        if (expression.GetDeclaration(false) is IVariableDeclarationStatement declaration && this.ImplementsIDisposable(declaration))
          return true;
      }
      return false;
    }

    private bool IsWindowsFormShowMethodCalled(IElementCollection references) {
      if (!this._IsWindowsForm)
        return false;
      foreach (IElement reference in (NodeList)references) {
        IElement parent = reference.Parent;
        // Looks only at the direct parent of each reference, so a Show call reached through
        // parentheses is not matched here.
        if ((parent is IMethodReferenceExpression || parent is IMethodCallStatement || parent is IMethodCallExpression) && parent.Name == "Show")
          return true;
      }
      return false;
    }

    private bool HasAssignmentsOutsideParentingStatement(IVariableDeclarationStatement variable, IElementCollection references) {
      if (variable == null || references == null)
        return false;
      IElement parent = variable.Parent;
      // A declaration whose parent is the member itself has no enclosing statement to escape from,
      // so only locals nested in blocks such as loops or ifs are checked.
      if (parent == null || parent is IMemberElement)
        return false;
      IMemberElement parentMember = variable.ParentMember;
      foreach (IElement element in (NodeList)references) {
        // Only references on the right-hand side of an assignment count, which means the local is
        // being copied into another target.
        if (element.GetParent(LanguageElementType.Assignment) is IAssignmentStatement parent1 && parent1.Expression.FirstNameRange.Contains(element.FirstNameRange.Start)) {
          IExpression leftSide = parent1.LeftSide;
          // The target must be a plain name such as y, not a member access such as obj.y. Its
          // references are then tested against the declaring statement's range.
          if (!(leftSide is IWithSource) || (leftSide as IWithSource).Source == null) {
            IElement declaration = leftSide.GetDeclaration(false);
            if (declaration != null && this.HasReferencesOutsideParentingStatement(parentMember, parent, declaration))
              return true;
          }
        }
      }
      return false;
    }

    private bool HasReferencesOutsideParentingStatement(IMemberElement memberScope, IElement parentingStatement, IElement declaration) {
      if (memberScope == null || parentingStatement == null || declaration == null)
        return false;
      IElementCollection references = declaration.FindAllReferences(memberScope);
      if (references == null || references.Count == 0)
        return false;
      foreach (IElement element in (NodeList)references) {
        // A single reference to the target that starts outside the statement's full range is
        // enough for the object to count as escaping.
        if (!parentingStatement.FirstRange.Contains(element.FirstNameRange.Start))
          return true;
      }
      return false;
    }

    private bool IsDisposed(Hashtable checkedVariables, IVariableDeclarationStatement variable) {
      if (variable == null)
        return false;
      if (checkedVariables.ContainsKey(variable))
        return (bool)checkedVariables[variable];
      // Stores false before the recursive check, so a cycle of containers that reach this variable
      // again gets false instead of recursing forever. The final result then replaces it.
      checkedVariables.Add(variable, false);
      bool flag = this.IsDisposedCore(checkedVariables, variable);
      checkedVariables[variable] = flag;
      return flag;
    }

    private bool IsStoredInAFieldOrProperty(IElement reference) {
      if (reference == null)
        return false;
      // Only a reference that is the direct child of an assignment counts. The declaration of the
      // left side decides between field or property and anything else.
      IAssignmentStatement parent = reference.Parent as IAssignmentStatement;
      if (parent == null)
        return false;
      IExpression leftSide = parent.LeftSide;
      if (leftSide == null)
        return false;
      IElement declaration = leftSide.GetDeclaration(false);
      return declaration != null && (declaration is IFieldElement || declaration is IPropertyElement);
    }

    private bool IsReferencedControlDisposed(Hashtable checkedVariables, IWithSource methodCall) {
      if (methodCall == null)
        return false;
      IExpression source = null;
      for (IExpression expression = methodCall.Source; expression is IWithSource; expression = (expression as IWithSource).Source)
        source = expression;
      if (source == null)
        return false;
      // A root that is not a local declaration (or has no declaration) gives false. Otherwise the
      // root's own disposal result, cached or computed, decides.
      return !(source.GetDeclaration(false) is IVariableDeclarationStatement declaration) ? false : this.IsDisposed(checkedVariables, declaration);
    }

    private bool ImplementsIDisposable(IVariableDeclarationStatement variable) {
      if (variable == null)
        return false;
      ITypeReferenceExpression typeReferenceExpression = null;
      // For implicit variables such as var x = new T(), the type is taken from the object
      // creation. Otherwise the declared type is used.
      if (variable is IImplicitVariable) {
        if (variable.Expression is IObjectCreationExpression objectCreationExpression)
          typeReferenceExpression = objectCreationExpression.ObjectType;
      }
      else
        typeReferenceExpression = variable.Type;
      if (typeReferenceExpression == null)
        return false;
      // If the type cannot be resolved to a type element, the flag is left unchanged and the
      // variable is not reported.
      if (!(typeReferenceExpression.GetElementType().GetDeclaration(false) is ITypeElement typeElement))
        return false;
      this._IsWindowsForm = typeElement.Is("System.Windows.Forms.Form");
      return typeElement.Is(STR_SystemIDisposable);
    }

    private bool IsValidVariable(IVariableDeclarationStatement variable) {
      // Parameters and variables declared by a using statement are excluded. Only locals
      // initialized with new qualify, so values returned by factory methods are never flagged.
      if (variable == null || variable is IParameterElement || variable.Parent is IUsingStatement)
        return false;
      return variable.Expression is IObjectCreationExpression;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
      IElementCollection collection = this.GetIssueElements(ea.Scope);
      foreach (IElement element in (NodeList)collection)
        ea.AddWarning((SourceRange)element.FirstNameRange, "Undisposed local");
    }
  }
}
