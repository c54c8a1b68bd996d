/*
 * Decides whether a foreach loop can be offered for rewriting. IsAvailable first requires a
 * foreach. When the language service reports a Basic language, the body must be the single
 * one-argument delegate call that ShouldUseOptimizedExpression and SignatureMatchDelegate check.
 * The iterated expression must then resolve to a generic List or a one-dimensional array. Finally,
 * any loop for which AreFlowBreakStatementsExist reports true is rejected.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace FensaRia
{
    partial class IntroduceForEachActionHelper : ContentAvailabilityHelperBase
    {
        /// <summary>
        /// This is compared with the resolved element's FullName, where the `1 suffix is the
        /// generic arity in the metadata-style name, so List&lt;T&gt; matches for any T.
        /// </summary>
        const string STR_SystemGenericList = "System.Collections.Generic.List`1";

        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IForEachStatement forEach = element as IForEachStatement;
            if (forEach == null)
                return false;

            if (ParserServices.LanguageService.IsBasic && !ShouldUseOptimizedExpression(forEach))
                return false;

            if (!IsValidForEachExpression(forEach.Expression))
                return false;

            if (AreFlowBreakStatementsExist(forEach))
                return false;

            return true;
        }

        private bool IsValidForEachExpression(IExpression expression)
        {
            if (expression == null)
                return false;

            IElement type = expression.Resolve(ParserServices.SourceTreeResolver);
            if (type == null)
                return false;

            if (type.FullName == STR_SystemGenericList)
                return true;

            // Arrays pass only at rank 1, so int[] is accepted while int[,] (rank 2) falls through
            // to false.
            if (type is ITypeReferenceExpression)
            {
                ITypeReferenceExpression refExp = (ITypeReferenceExpression)type;
                if (refExp.IsArrayType && refExp.Rank == 1)
                    return true;
            }

            return false;
        }

        private bool SignatureMatchDelegate(IMethodCallStatement methodCall)
        {
            if (methodCall == null)
                return false;

            // GetDeclaration(false) must yield a method whose MethodType is Delegate and that has
            // exactly one parameter, matching the single argument demanded in
            // ShouldUseOptimizedExpression.
            IMethodElement delegateMethod = methodCall.GetDeclaration(false) as IMethodElement;
            if (delegateMethod == null)
                return false;

            if (delegateMethod.Parameters.Count != 1)
                return false;

            return delegateMethod.MethodType == MethodTypeEnum.Delegate;
        }

        private bool ShouldUseOptimizedExpression(IForEachStatement forEach)
        {
            if (forEach == null)
                return false;

            if (forEach.CodeChildren.Count != 1)
                return false;

            IMethodCallStatement methodCall = forEach.CodeChildren[0] as IMethodCallStatement;
            if (methodCall == null)
                return false;

            if (methodCall.Arguments.Count != 1)
                return false;

            IExpression argument = methodCall.Arguments[0];
            if (argument == null)
                return false;

            // The lone argument must carry the same Name as the loop's first Children element;
            // when Children is empty, this comparison is skipped.
            if (forEach.Children.Count > 0 && argument.Name != forEach.Children[0].Name)
                return false;

            return SignatureMatchDelegate(methodCall);
        }
    }
}
