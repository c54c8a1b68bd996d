/*
 * Offers removal of a property's private setter. IsAvailable requires the setter's whole body to
 * be one assignment of value to a field, and the property must implement no interface member. The
 * checks run in order and stop at the first failure. IsValidSetter checks the body's shape and
 * hands each side of the assignment to its own small helper.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace FensaRia
{
    // ------------------------------
    public class RemovePrivateSetterHelper : ContentAvailabilityHelperBase
    {
        //------------------------------
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IMethodElement setter = element as IMethodElement;
            if (setter == null)
                return false;

            // The method must be an accessor, meaning its parent is a property; an ordinary
            // private method fails here.
            IPropertyElement property = setter.Parent as IPropertyElement;
            if (property == null)
                return false;

            if (setter.Visibility != MemberVisibility.Private)
                return false;

            if (!IsValidSetter(setter))
                return false;

            // A property that implements an interface member is excluded, whatever its setter
            // looks like.
            if (LiteModelUtils.IsInterfaceImplementedMember(property))
                return false;

            return true;
        }
        private bool IsValidExpression(IExpression expression)
        {
            if (expression == null)
                return false;
            // The comparison is case-insensitive, so Value also matches; only the expression's
            // name is checked.
            return expression.Name.ToLower() == "value";
        }
        private bool IsValidLeftSide(IElementReferenceExpression leftSide)
        {
            if (leftSide == null)
                return false;

            // The left side must resolve to a field element that reports IsField, so assignments
            // to locals or to other properties fail.
            IFieldElement field = leftSide.GetDeclaration(false) as IFieldElement;
            if (field == null)
                return false;
            return field.IsField;
        }
        private bool IsValidSetter(IMethodElement setter)
        {
            if (setter == null)
                return false;
            // Exactly one code child is allowed; a setter that also validates or raises a
            // notification fails.
            if (setter.CodeChildren.Count != 1)
                return false;

            IAssignmentStatement statement = setter.CodeChildren[0] as IAssignmentStatement;
            if (statement == null)
                return false;

            if (!IsValidExpression(statement.Expression))
                return false;

            if (!IsValidLeftSide(statement.LeftSide as IElementReferenceExpression))
                return false;
            return true;
        }
    }
}
