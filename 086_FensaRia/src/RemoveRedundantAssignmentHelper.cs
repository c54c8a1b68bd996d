/*
 * Offers removal of a non-const field initializer when that initializer is a primitive literal
 * that the language service judges to be the default value of the field's type.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace FensaRia
{
    class RemoveRedundantAssignmentHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IFieldElement fieldElement = element as IFieldElement;
            if (fieldElement == null)
                return false;

            IExpression expression = fieldElement.Expression;
            if (!(expression is IPrimitiveExpression))
                return false;

            if (!fieldElement.IsField)
                return false;

            if (fieldElement.IsConst)
                return false;

            ITypeReferenceExpression typeExp = fieldElement.Type;
            if (typeExp == null)
                return false;

            // The declared type is reduced with GetElementType before it is resolved, and
            // availability then rests entirely on IsDefaultPrimitiveValue, as for an int field
            // initialized with 0.
            typeExp = typeExp.GetElementType();

            ITypeElement type = typeExp.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (type == null)
                return false;

            return ParserServices.LanguageService.IsDefaultPrimitiveValue(type, expression);
        }
    }
}
