/*
 * Decides whether a refactoring is offered for the element under the caret or selection, with
 * IsAvailable as the only public entry. The element must sit in a method that passes the flag
 * checks, and the caret must lie in a parameter's name or type range or a reference's name, or the
 * selection must match the element exactly. It must then be either a parameter whose every
 * reference qualifies a replaceable member access, or a qualified reference that starts at a
 * parameter. CanReplaceReference is the shared test behind both paths.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_DecomposeParameters {
    public partial class AvailabilityHelper {
        private const MethodTypeEnum GetterMethodType = (MethodTypeEnum)2;
        /// <summary>
        /// A method for which HasCharacteristics reports these flags is rejected before any caret
        /// or parameter test runs.
        /// </summary>
        private const MethodCharacteristics UnsupportedMethodCharacteristics = (MethodCharacteristics)33919;
        private const MethodCharacteristics EventHandlerCharacteristics = (MethodCharacteristics)2048;
        //////////////////////////////
        private ArrayList GetAvailabilityRanges(LanguageElement e) {
            // Stays empty when there is neither an active parameter nor a reference, and
            // CaretInRanges then returns false.
            ArrayList ranges = new ArrayList();

            // An active parameter takes precedence, so a reference's name range is used only when
            // no parameter is found.
            Param param = Utils.GetActiveParameter(e);
            if(param != null) {
                SourceRange nameRange = param.NameRange;
                if (!nameRange.IsEmpty)
                    ranges.Add(param.NameRange);
                if (!param.TypeRange.IsEmpty)
                    ranges.Add(param.TypeRange);
            }
            else if(e is ReferenceExpressionBase) {
                ranges.Add(e.NameRange);
            }

            return ranges;
        }
        //////////////////////////////
        private bool CaretInRanges(SourcePoint caret, ArrayList ranges) {
            // An empty caret, or a null or empty list, gives false without scanning.
            if(caret.IsEmpty || ranges == null || ranges.Count == 0)
                return false;

            for(int i = ranges.Count, j = 0; j < i; j++) {
                if(((SourceRange)ranges[j]).Contains(caret)) {
                    return true;
                }
            }

            return false;
        }
        ///////////////////////////////
        private bool HasDependentReferences(LanguageElement element) {
            // Any method reference, call or IHasArguments node among the enumerated expressions
            // counts as a dependency, so the reference is not replaceable.
            ElementEnumerable enumerable = new ElementEnumerable(element, typeof(Expression), true);
            foreach(Expression expression in enumerable) {
                if (expression is MethodReferenceExpression || expression is MethodCallExpression || expression is IHasArguments)
                    return true;
            }
            return false;
        }
        /////////////////////////////////////////
        private bool IsConstGetterMethod(IMethodElement method) {
            // Passes only for a member function of GetterMethodType that is marked const and takes
            // no parameters; a null Parameters list counts as none.
            return method != null && 
                method.MethodType == GetterMethodType && 
                method.IsMemberFunctionConst && 
                (method.Parameters == null || method.Parameters.Count == 0);
        }
        /////////////////////////////////////////
        private bool CanReplaceReference(Expression reference) {
            if(reference == null)
                return false;

            IElement element = Resolver.FindFirstElementDeclaration(reference);

            // Fields and properties are accepted unless dependent expressions are found under the
            // reference.
            if(element is IFieldElement || element is IPropertyElement) {
                if(HasDependentReferences(reference))
                    return false;
            }
            else {
                // Any other declaration, including an unresolved one, must be a const getter; the
                // `as` cast yields null for non-methods, and that fails the test.
                if(!IsConstGetterMethod(element as IMethodElement))
                    return false;
            }

            LanguageElement endExpression = QualifiedExpressionHelper.GetEndExpression(reference);
            // The check compares object identity, so it rejects only a reference that is itself
            // the last link of its chain and the left side of an assignment, as in p.X = 1.
            if((object)reference == (object)endExpression && DevExpress.Refactor.Core.SourceUtils.IsAssignmentLeftSide(endExpression as Expression))
                return false;

            return true;
        }
        /////////////////////////////////////////
        private bool CanReplaceParamReferences(LanguageElement scope, ArrayList references) {
            if(references == null || references.Count == 0)
                return false;

            // Every reference must pass, and the first failure returns false.
            for(int i = references.Count, j = 0; (j < i); j++) {
                ReferenceExpressionBase reference = references[j] as ReferenceExpressionBase;
                if(reference == null)
                    return false;
                // Each parameter reference must be the qualifier of its parent, as p in p.Name, so
                // a bare use such as passing p as an argument blocks availability.
                ReferenceExpressionBase parentReference = reference.Parent as ReferenceExpressionBase;
                if(parentReference == null || parentReference.Qualifier != reference) {
                    return false;
                }
                if(!CanReplaceReference(parentReference)) {
                    return false;
                }
            }

            return true;
        }
        //////////////////////////////
        private bool TestCaretAvailability(SourcePoint сaret, SourceRange selection, LanguageElement e) {
            // Caret-based availability applies only when there is no real selection, meaning it is
            // empty or a single point.
            if(!selection.IsEmpty && !selection.IsPoint)
                return false;

            ArrayList ranges = GetAvailabilityRanges(e);

            return CaretInRanges(сaret, ranges);            
        }
        //////////////////////////////
        private bool TestSelectionAvailability(SourceRange range, LanguageElement e) {
            if (range.IsEmpty || range.IsPoint)
                return false;

            // A selection counts only when it equals the element's whole range or, for a
            // reference, exactly its name range.
            return (e.Range == range) || (e is ReferenceExpressionBase && e.NameRange == range);
        }
        //////////////////////////////
        private bool TestMethodAvailability(LanguageElement e) {
            Method method = Utils.GetActiveMethod(e);
            if(method == null)
                return false;

            if(method.HasCharacteristics(UnsupportedMethodCharacteristics))
                return false;

            return true;
        }
        //////////////////////////////
        private bool TestEventHandlerMethodAvailability(LanguageElement e) {
            Method method = Utils.GetActiveMethod(e);
            if(method == null)
                return false;

            if(method.HasCharacteristics(EventHandlerCharacteristics))
                return false;

            return true;
        }
        //////////////////////////////
        private bool TestParamAvailability(LanguageElement e) {
            Param parameter = Utils.GetActiveParameter(e);
            // ref, out and params parameters are rejected outright.
            if(parameter == null || parameter.IsReferenceParam || parameter.IsOutParam || parameter.IsParamArray) {
                return false;
            }

            // A parameter with a default value is also rejected.
            if(!DevExpress.SolriNex.Core.SolriNex.StrUtil.IsNullOrEmpty(parameter.DefaultValue)) {
                return false;
            }

            if(!(parameter.Parent is Method)) {
                return false;
            }

            Param param = parameter;

            Method method = parameter.Parent as Method;
            // For a prototype, the implementation and its matching parameter are looked up so that
            // references are taken from the body that uses them.
            if(method is MethodPrototype) {
                method = Utils.GetImplementation(method as MethodPrototype);
                if(method == null)
                    return false;
                param = Utils.FindParamInMethod(method, parameter);
                if(param == null)
                    return false;
            }

            ArrayList references = param.References;
            if(references == null || references.Count == 0)
                return false;

            // The implementation is passed as the scope, but CanReplaceParamReferences checks only
            // the reference list.
            return CanReplaceParamReferences(method, references);
        }
        //////////////////////////////
        private bool ContainsInParameters(Method method, string name) {
            if(method == null || DevExpress.SolriNex.Core.SolriNex.StrUtil.IsNullOrEmpty(name))
                return false;

            for(int i = 0; i < method.ParameterCount; i++) {
                Param param = method.Parameters[i] as Param;
                // The third argument of String.Compare is ignoreCase, so names match
                // case-insensitively when the language is not case sensitive.
                if(param != null && String.Compare(param.Name, name, !DevExpress.SolriNex.Core.SolriNex.Language.IsCaseSensitive) == 0)
                    return true;
            }
            return false;
        }
        //////////////////////////////
        private bool TestReferenceAvailability(Expression expr) {
            // A method reference is swapped for its parent expression, so the qualifier and
            // replaceability checks apply to that enclosing expression.
            if (expr is MethodReferenceExpression) {
                expr = expr.Parent as Expression;
            }
            IHasQualifier qualifier = expr as IHasQualifier;
            // A null input, which IsAvailable passes for non-reference elements, also ends here
            // with false.
            if(qualifier == null || qualifier.Qualifier == null) {
                return false;
            }
            Expression startExpression = QualifiedExpressionHelper.GetStartElement(expr) as Expression;
            // The start of the chain must share a name with a parameter of its enclosing method
            // and must also resolve to a parameter declaration; both checks are required.
            if(startExpression == null || !ContainsInParameters(startExpression.GetParentMethod(), startExpression.Name)) {
                return false;
            }
            IParameterElement declaration = DevExpress.SolriNex.Core.SolriNex.Source.GetDeclaration(startExpression) as IParameterElement;
            if(declaration == null)
                return false;
            return CanReplaceReference(expr);
        }
        ///////////////////////////
        private SourceTreeResolver Resolver {
            // Each access builds a fresh resolver, so no resolver state is kept between checks.
            get { return new SourceTreeResolver(); }
        }
        public bool IsAvailable(SourcePoint caret, SourceRange selection, LanguageElement element) {
            if(element == null)
                return false;

            if(!TestMethodAvailability(element))
                return false;

            // Either the caret test or the selection test is enough to continue.
            if(!TestCaretAvailability(caret, selection, element) && 
                !TestSelectionAvailability(selection, element)) 
            {
                return false;
            }

            // Short-circuiting runs the reference test only when the parameter test fails, and the
            // final flag test applies to both paths.
            return (TestParamAvailability(element) || TestReferenceAvailability(element as ReferenceExpressionBase)) 
                                && TestEventHandlerMethodAvailability(element);
        }
    }
}
