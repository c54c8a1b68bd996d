/*
 * Decides whether a plain assignment to a local variable can be folded into that variable's
 * declaration. IsAvailable starts from either the declaration or the assigned reference and turns
 * it into a declaration/assignment pair. IsValidVariable then requires a local, non-parameter
 * variable with no initializer other than its type's default. IsValidAssignment requires a plain
 * "=" in the same block that is the variable's first use. Finally, any use of the assigned
 * expression's symbols between the declaration and the assignment blocks the move.
 */
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace FensaRia {

  /// <summary>
  /// The class has no fields, so each check is rebuilt from the element tree passed in, and the
  /// order of calls doesn't matter.
  /// </summary>
  public class MoveInitializationToDeclarationHelper : ContentAvailabilityHelperBase {

    #region Inherited Methods

    /// <summary>
    /// Any element that is neither a declaration nor a reference returns false. A non-null
    /// resolveResult lets the lookups use its cached mappings instead of searching the member.
    /// </summary>
    public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
      IVariableDeclarationStatement variable = element as IVariableDeclarationStatement;
      IElementReferenceExpression reference = element as IElementReferenceExpression;
      if (variable == null && reference == null)
        return false;

      IAssignmentStatement assignment = null;
      if (variable != null) {
        // Only the declaration path rejects non-locals here; the reference path reaches the same
        // check in IsValidVariable.
        if (!variable.IsLocal)
          return false;

        assignment = GetAssignmentStatement(resolveResult, variable);
      }
      else {
        // On this path the assignment comes first, from the reference's parent. If the reference
        // doesn't resolve to a variable declaration, variable is null and IsValidVariable returns
        // false.
        assignment = GetAssignmentStatement(reference);
        variable = reference.GetDeclaration(false) as IVariableDeclarationStatement;
      }

      if (!IsValidVariable(resolveResult, variable))
        return false;

      if (!IsValidAssignment(variable, assignment))
        return false;

      // The start falls back to the whole range when the statement has no name range.
      TextPoint assignmentStart = assignment.FirstNameRange.Start;
      if (assignmentStart.IsEmpty)
        assignmentStart = assignment.FirstRange.Start;

      // If the statement right after the declaration is this same assignment (matched by name
      // range), nothing lies between them, so the reference scan is skipped.
      IAssignmentStatement nextAssignment = variable.NextSibling as IAssignmentStatement;
      if (nextAssignment != null && nextAssignment.FirstNameRange == assignment.FirstNameRange) {
        return true;
      }

      // The gap runs from the end of the variable name to the assignment. For "int x; y = 2; x =
      // y;", the use of y at "y = 2" falls inside it, so the move is refused.
      TextRange filterRange = new TextRange(variable.FirstNameRange.End, assignmentStart);
      return !ConstainsUsedReferences(assignment, filterRange);
    }

    #endregion

    #region Methods

    /// <summary>
    /// This is a depth-first walk that adds the element itself and every descendant reference
    /// expression. A null list or element stops it.
    /// </summary>
    private void CollectReferenceExpressions(List<IExpression> list, IElement element) {
      if (list == null || element == null)
        return;

      if (element is IElementReferenceExpression)
        list.Add(element as IElementReferenceExpression);

      IElementCollection children = element.Children;
      for (int i = 0; i < children.Count; i++) {
        IElement child = children[i];
        CollectReferenceExpressions(list, child);
      }
    }

    /// <summary>
    /// Returns true when moving the assignment up would pass over something its right side depends
    /// on. Literals depend on nothing, so they return false at once.
    /// </summary>
    private bool ConstainsUsedReferences(IAssignmentStatement assignment, TextRange filterRange) {
      if (assignment == null)
        return false;

      if (assignment.Expression is IPrimitiveExpression)
        return false;

      List<IExpression> refExpList = new List<IExpression>();
      CollectReferenceExpressions(refExpList, assignment.Expression);
      if (refExpList.Count == 0)
        return false;

      // The first test asks whether a symbol used on the right side is declared inside the gap,
      // since it would not yet exist at the declaration.
      List<IElement> declarations = GetDeclarationsForExpressions(refExpList);
      List<IElement> filtered = FilterElementsByRange(declarations, filterRange);
      if (filtered.Count > 0)
        return true;

      // The second test scans every reference in the member to those symbols. One starting inside
      // the gap means the value is read or changed there, so reordering could change the result.
      foreach (IElement declaration in declarations) {
        IElementCollection references = declaration.FindAllReferences(declaration.ParentMember);
        if (references != null) {
          foreach (IElement reference in references) {
            TextRange referenceRange = reference.FirstNameRange;
            if (filterRange.Contains(referenceRange.Start.Line, referenceRange.Start.Offset))
              return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Void only matches void. Otherwise values are compared by their ToString text, so two
    /// literals 0 match, and a null value never matches.
    /// </summary>
    private bool ExpressionsAreEqual(IPrimitiveExpression first, IPrimitiveExpression second) {
      if (first == null || second == null)
        return false;

      if (first.PrimitiveType == PrimitiveType.Void ||
          second.PrimitiveType == PrimitiveType.Void)
        return first.PrimitiveType == second.PrimitiveType;

      object firstValue = first.Value;
      object secondValue = second.Value;
      if (firstValue == null || secondValue == null)
        return false;

      return firstValue.ToString() == secondValue.ToString();
    }

    /// <summary>
    /// The names must match, and either both have no source or both sources reduce to the same last
    /// segment. For example, "A" + operator + "B" and "B" both reduce to "B".
    /// </summary>
    private bool ExpressionsAreEqual(IElementReferenceExpression first, IElementReferenceExpression second) {
      if (first == null || second == null)
        return false;

      if (first.Name == second.Name) {
        IExpression firstSource = first.Source;
        IExpression secondSource = second.Source;
        if (firstSource == null && secondSource == null) {
          return true;
        }
        else if (firstSource != null && secondSource != null) {
          string first_sourceName = GetSourceExpressionName(firstSource);
          string second_sourceName = GetSourceExpressionName(secondSource);
          return first_sourceName == second_sourceName;
        }
      }

      return false;
    }

    /// <summary>
    /// An element matches when its start point lies in the range; the start is its name, or its
    /// whole range if it has no name. An empty list or an empty range yields an empty result.
    /// </summary>
    private List<IElement> FilterElementsByRange(List<IElement> elements, TextRange filterRange) {
      List<IElement> result = new List<IElement>();
      if (elements == null || elements.Count == 0 || filterRange == TextRange.Empty)
        return result;

      for (int i = 0; i < elements.Count; i++) {
        IElement element = elements[i];
        if (element == null)
          continue;

        TextPoint elementStart = element.FirstNameRange.Start;
        if (elementStart.IsEmpty)
          elementStart = element.FirstRange.Start;

        if (filterRange.Contains(elementStart.Line, elementStart.Offset))
          result.Add(element);
      }

      return result;
    }

    /// <summary>
    /// Only returns the assignment when the reference is exactly its left side, so for "y = x" a
    /// reference to x gives null.
    /// </summary>
    private IAssignmentStatement GetAssignmentStatement(IElementReferenceExpression reference) {
      if (reference == null)
        return null;

      IAssignmentStatement assignment = reference.Parent as IAssignmentStatement;
      if (assignment == null)
        return null;

      IExpression leftSide = assignment.LeftSide;
      if (leftSide == null)
        return null;

      if (leftSide != reference)
        return null;

      return assignment;
    }

    /// <summary>
    /// Takes the variable's first reference, from the mapping when resolveResult is given or else
    /// by a search of the parent member, and returns the enclosing assignment. If resolveResult is
    /// given but has no mapping, nothing is searched and null is returned.
    /// </summary>
    private IAssignmentStatement GetAssignmentStatement(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable) {
      if (variable == null)
        return null;

      IElementCollection references = null;
      if (resolveResult != null) {
        DeclarationReferencesMapping mapping = resolveResult.GetDeclarationReferencesMapping();
        if (mapping != null)
          references = mapping[variable];
      }
      else {
        references = variable.FindAllReferences(variable.ParentMember);
      }

      if (references == null || references.Count == 0)
        return null;

      return references[0].GetParent(LanguageElementType.Assignment) as IAssignmentStatement;
    }

    /// <summary>
    /// Expressions that don't resolve are skipped, so the result can be shorter than the input.
    /// </summary>
    private List<IElement> GetDeclarationsForExpressions(List<IExpression> expressions) {
      List<IElement> result = new List<IElement>();
      if (expressions == null)
        return result;

      for (int i = 0; i < expressions.Count; i++) {
        IExpression expression = expressions[i];
        if (expression != null) {
          IElement decl = expression.GetDeclaration(false);
          if (decl != null)
            result.Add(decl);
        }
      }

      return result;
    }

    /// <summary>
    /// Keeps only the text after the last type access operator. Because the test is lastIndex &gt;
    /// 0, an operator at position 0 is left in place.
    /// </summary>
    private string GetSourceExpressionName(IExpression exp) {
      if (exp == null)
        return string.Empty;

      string result = exp.Name;
      string typeAccessOperator = ParserServices.LanguageService.TypeAccessOperator;
      int lastIndex = result.LastIndexOf(typeAccessOperator);
      if (lastIndex > 0) {
        result = result.Substring(lastIndex + typeAccessOperator.Length);
      }

      return result;
    }

    /// <summary>
    /// Resolves the declared type (BaseType first, else Type) and asks DefaultValueGenerator for
    /// its default. It then compares that default with exp only when both are literals or both are
    /// references; mixed kinds give false.
    /// </summary>
    private bool IsDefaultInitialization(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable, IExpression exp) {
      if (variable == null || exp == null)
        return false;

      // This dereferences variable.Type, which VariableHasExpression checks for null before
      // calling.
      ITypeReferenceExpression reference = variable.Type.BaseType;
      if (reference == null)
        reference = variable.Type;

      if (reference == null)
        return false;

      ITypeElement declaration = null;
      if (resolveResult != null) {
        ReferenceDeclarationMapping mapping = resolveResult.GetReferenceDeclarationMapping();
        if (mapping != null)
          declaration = mapping[reference] as ITypeElement;
      }

      if (declaration == null)
        declaration = reference.GetDeclaration(false) as ITypeElement;

      Expression defaultInitializer = DefaultValueGenerator.GetDefaultInitializerForType(declaration);
      if (defaultInitializer is IPrimitiveExpression && exp is IPrimitiveExpression)
        return ExpressionsAreEqual(exp as IPrimitiveExpression, defaultInitializer as IPrimitiveExpression);

      if (defaultInitializer is IElementReferenceExpression && exp is IElementReferenceExpression)
        return ExpressionsAreEqual(exp as IElementReferenceExpression, defaultInitializer as IElementReferenceExpression);
      
      return false;
    }

    /// <summary>
    /// A detail node is a child of its parent that is not among the parent's CodeChildren. Each
    /// child is compared against every code child.
    /// </summary>
    private bool IsDetailNode(IElement element) {
      if (element == null)
        return false;

      IElement parent = element.Parent;
      if (parent == null)
        return false;

      IElementCollection details = new IElementCollection();
      foreach (IElement child in parent.Children) {
        bool isDetailChild = false;
        foreach (IElement candidate in parent.CodeChildren) {
          if (child == candidate) {
            isDetailChild = true;
            break;
          }
        }

        if (!isDetailChild)
          details.Add(child);
      }

      return details.Contains(element);
    }

    private bool IsValidAssignment(IVariableDeclarationStatement variable, IAssignmentStatement assignment) {
      if (variable == null || assignment == null || assignment.LeftSide == null)
        return false;

      if (assignment.AssignmentOperator != AssignmentOperatorType.Assignment)
        return false;

      if (variable.Name != assignment.LeftSide.Name)
        return false;

      // The parents are compared by text range rather than by identity, so both statements must
      // sit directly in the same block.
      IElement variableParent = variable.Parent;
      IElement assignmentParent = assignment.Parent;
      if (variableParent == null || assignmentParent == null)
        return false;

      TextRange variableParentRange = variableParent.FirstNameRange;
      if (variableParentRange.IsEmpty)
        variableParentRange = variableParent.FirstRange;

      TextRange assignmentParentRange = assignmentParent.FirstNameRange;
      if (assignmentParentRange.IsEmpty)
        assignmentParentRange = assignmentParent.FirstRange;

      if (variableParentRange != assignmentParentRange)
        return false;

      IElementCollection references = variable.FindAllReferences(variable.ParentMember);
      if (references == null || references.Count == 0)
        return false;

      // The assignment must be the one around the variable's first reference. Any earlier read or
      // use of the variable therefore blocks the move.
      IElement reference = references[0];
      IAssignmentStatement firstReferenceAssignmentStatement = reference.GetParent(LanguageElementType.Assignment) as IAssignmentStatement;
      if (firstReferenceAssignmentStatement == null)
        return false;

      TextRange assignmentFirstNameRange = assignment.FirstNameRange;
      if (assignmentFirstNameRange.IsEmpty)
        assignmentFirstNameRange = assignment.FirstRange;

      if (assignmentFirstNameRange != firstReferenceAssignmentStatement.FirstNameRange)
        return false;

      // Qualified targets are rejected, whether the left side serves as another node's source or
      // has a source of its own, such as "obj.x = 1".
      IExpression leftSide = assignment.LeftSide;
      IWithSource leftSource = leftSide.Parent as IWithSource;
      if (leftSource != null && leftSource.Source == leftSide)
        return false;

      if (leftSide is IWithSource && (leftSide as IWithSource).Source != null)
        return false;

      return true;
    }

    private bool IsValidVariable(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable) {
      if (variable == null)
        return false;

      if (!variable.IsLocal)
        return false;

      if (variable is IParameterElement)
        return false;

      // A default initializer does not count, because it is redundant and can be replaced by the
      // assigned value. Any other initializer blocks the move.
      if (VariableHasExpression(resolveResult, variable))
        return false;

      // A declaration that is a non-code child of a statement is rejected.
      IElement parent = variable.Parent;
      if (parent is IStatement && IsDetailNode(variable))
        return false;

      return true;
    }

    /// <summary>
    /// Returns true only when an initializer exists and is not the type's default.
    /// </summary>
    private bool VariableHasExpression(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable) {
      if (variable == null)
        return false;

      IExpression exp = variable.Expression;
      if (exp == null)
        return false;

      if (exp != null && variable.Type != null && IsDefaultInitialization(resolveResult, variable, exp))
        return false;

      return true;
    }

    #endregion
  }

}
