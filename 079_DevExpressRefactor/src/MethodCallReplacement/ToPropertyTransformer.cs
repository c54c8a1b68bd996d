/*
 * Rewrites one method call in place as a property access: a call with arguments becomes an
 * assignment of the argument text to the property, and a call without arguments becomes a read of
 * it. MakeTransformation stores the new name, builds a structural-parser element from the call,
 * renders it through the active language, tidies the ending, and writes the result over the call's
 * full text range.
 */
using System;

using DevExpress.SolriNex.Core;
using CR=DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;

namespace DevExpress.Refactor.MethodCallReplacement
{
  using SolriNex = DevExpress.SolriNex.Core.SolriNex;
  /// <summary>
  /// Replaces a method call with a property access.
  /// </summary>
  public class ToPropertyTransformer
  {
    const string NEW_VAR_TEMPLATE = "newVar{0}";

    /// <summary>
    /// Shared by every instance, so generated local names keep increasing across transformations
    /// until a call starting in a new method resets it.
    /// </summary>
    static int _VarCnt;
    string _NewName;
    MethodCallRange _MethodCallRange;

    static ToPropertyTransformer()
    {
      _VarCnt = 0;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ToPropertyTransformer"/>
    /// class.
    /// </summary>
    /// <param name="call">The method call.</param>
    public ToPropertyTransformer(MethodCallRange call)
    {
      _NewName = string.Empty;
      _MethodCallRange = call;
    }

    /// <summary>
    /// Gets the new variable's name.
    /// </summary>
    private string GetNewVariableName()
    {
      // Pre-increment: from the initial 0 the first name is newVar1, and after a reset to -1 it is
      // newVar0.
      return string.Format(NEW_VAR_TEMPLATE, ++_VarCnt);
    }

    private string FormName(string qualifier, string name, string accessOperator)
    {
      if (SolriNex.StrUtil.IsNullOrEmpty(qualifier))
        return name;

      // For qualifier "obj", operator "." and name "Value" the result is "obj.Value".
      return string.Format("{0}{1}{2}", qualifier, accessOperator, name);
    }

    /// <summary>
    /// Gets the left side of the method call transformation assignment.
    /// </summary>
    private CR.Expression GetLeftSide()
    {
      string name = _MethodCallRange.Name;

      // Without a new name the original call name is kept; otherwise the new name is qualified
      // with the call's source qualifier and the operator chosen for its qualifier type.
      if (!SolriNex.StrUtil.IsNullOrEmpty(_NewName))
      {
        string accessOperator = SignatureChanger.GetAccessOperator(_MethodCallRange.QualifierType);

        name = FormName(_MethodCallRange.SourceName, _NewName, accessOperator);
      }

      return new CR.ElementReferenceExpression(name);
    }

    /// <summary>
    /// Gets the right side of the method call transformation assignment.
    /// </summary>
    /// <returns>argument list text</returns>
    private CR.Expression GetRightSide()
    {
      string argument = string.Empty;

      if (_MethodCallRange.ArgumentsReference != null)
        argument = _MethodCallRange.ArgumentsReference.Text;

      CR.Expression right = null;

      // An empty or missing argument list yields null, which the caller treats as a read rather
      // than a write.
      if (argument != null && argument != string.Empty)
        right = new CR.PrimitiveExpression(argument);

      return right;
    }

    /// <summary>
    /// Gets the statement that represents the transformation.
    /// </summary>
    /// <param name="createsVariable">Whether the assignment creates a local variable.</param>
    private CR.LanguageElement GetAssignmentElement(out bool createsVariable)
    {
      createsVariable = false;

      CR.Expression leftSide = GetLeftSide();
      CR.Expression rightSide = GetRightSide();

      // The reset comes after both sides are built but before GetNewVariableName, so the first
      // local created in a new method is newVar0.
      if (_MethodCallRange != null && _MethodCallRange.StartsInNewMethod)
        _VarCnt = -1;

      CR.LanguageElement element = null;

      // A call standing alone as a statement, neither nested in another call nor used as an
      // expression, becomes a full statement.
      if (_MethodCallRange.ParentMethodCallRange == null && !_MethodCallRange.IsExpression)
      {
        if (rightSide != null)
        {
          element = new CR.Assignment();
          ((CR.Assignment)element).LeftSide = leftSide;
          ((CR.Assignment)element).Expression = rightSide;
        }
        else
        {
          // With nothing to assign, the property value is captured in a fresh local of the call's
          // member type, and the caller learns this through createsVariable.
          createsVariable = true;
          string newVariable = GetNewVariableName();
          element = new CR.InitializedVariable(_MethodCallRange.MemberType, newVariable, leftSide);
          ((CR.InitializedVariable)element).MemberTypeReference = _MethodCallRange.MemberTypeReference;
        }
      }
      else
      {
        if (rightSide != null)
        {
          CR.AssignmentExpression assignment = new CR.AssignmentExpression();
          assignment.LeftSide = leftSide;
          assignment.RightSide = rightSide;
          assignment.AssignmentOperator = CR.AssignmentOperatorType.Assignment;

          // When nested inside another call the assignment is parenthesized to keep it grouped
          // within the outer call.
          if (_MethodCallRange.ParentMethodCallRange != null)
            element = new CR.ParenthesizedExpression(assignment);
          else
            element = assignment;
        }
        else
        {
          element = leftSide;
        }
      }

      return element;
    }

    /// <summary>
    /// Gets the transformation's expansion.
    /// </summary>
    /// <param name="createsVariable">Whether the assignment creates a local variable.</param>
    private string GetTransformationExpansion(out bool createsVariable)
    {
      CR.LanguageElement element = GetAssignmentElement(out createsVariable);

      if (element == null)
        return string.Empty;

      return SolriNex.Language.GenerateElement(element);
    }

    private void ProcessExpansion(ref string expansion)
    {
      if (expansion == null)
        expansion = string.Empty;

      // One trailing line terminator is removed before the text goes back into the call's range.
      if (SolriNex.StrUtil.EndsWithLineTerminator(expansion))
        expansion = SolriNex.StrUtil.RemoveLastLineTerminator(expansion);

      // Only standalone statements in non-Basic languages get a closing semicolon, and only when
      // the text lacks one.
      if (!SolriNex.Language.IsBasic
        && !_MethodCallRange.IsExpression
        && _MethodCallRange.ParentMethodCallRange == null
        && !expansion.EndsWith(";"))
      {
        expansion += ";";
      }
    }

    /// <summary>
    /// Makes the transformation.
    /// </summary>
    /// <param name="createsVariable">Whether the assignment creates a local variable.</param>
    public void MakeTransformation(string newName, out bool createsVariable)
    {
      createsVariable = false;

      if (_MethodCallRange == null)
        return;

      // Must be set before generation, because GetLeftSide reads it to build the property
      // reference.
      _NewName = newName;

      string transformationExpansion = GetTransformationExpansion(out createsVariable);

      ProcessExpansion(ref transformationExpansion);

      if (transformationExpansion == null || _MethodCallRange.TotalCallReference == null)
        return;

      _MethodCallRange.TotalCallReference.Text = transformationExpansion;
    }
  }
}
