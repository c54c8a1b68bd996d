/*
 * Rewrites parsed query-expression trees into extension-method-call form. Each rule answers
 * through Supports whether it can handle an element and returns the replacement from Execute; both
 * are called by the owning QueryExpressionTranslator. The abstract base supplies builders for
 * method calls, lambdas, declarations and anonymous-type creations that the subclasses combine,
 * and it links each stored child through AddDetailNodeIfNeeded so the child also shows up among
 * its parent's detail nodes. The aggregate rules translate a nested query with a fresh inner
 * translator, then turn the into-targets into calls, let clauses or select clauses.
 * FromLetWhereJoinOrderbyRule hands an element to the first sub-rule in its ordered list that
 * accepts it, so that list's order decides precedence.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser.Query {
    /// <summary>
    /// Base contract for one translation step: Supports is checked first, then Execute returns the
    /// element that replaces the input, either the same element changed in place or a newly built
    /// node.
    /// </summary>
    public abstract class QueryTranslationRule {
        /// <summary>
        /// Owning translator, set once in the constructor; subclasses reach it through Translator,
        /// for example to get IteratorBinder or to pass it on to sub-rules.
        /// </summary>
        private QueryExpressionTranslator _Translator;

        public abstract bool Supports(LanguageElement element);
        /// <summary>
        /// The returned element replaces the input, so callers must use the result rather than
        /// assume the input was changed.
        /// </summary>
        public abstract LanguageElement Execute(LanguageElement element);

        public QueryTranslationRule(QueryExpressionTranslator translator) {
            _Translator = translator;
        }
        /// <summary>
        /// Clones the source so the new call owns its own subtree instead of sharing the node with
        /// the query it came from. When asked, it wraps the clone in parentheses unless it is
        /// already parenthesized, so the method name attaches to the whole source expression; a
        /// null source gives a null qualifier.
        /// </summary>
        private Expression CreateExtensionMethodQualifier(Expression expression, bool addParens) {
            if(expression == null)
                return null;
            Expression result = expression.Clone() as Expression;
            if(addParens && !(result is ParenthesizedExpression))
                result = new ParenthesizedExpression(result);
            return result;
        }
        /// <summary>
        /// Linear scan for any node of the given element type; a null or empty list counts as not
        /// found. The loop caches the count in i and walks n upward.
        /// </summary>
        private bool Contains(NodeList nodes, LanguageElementType elementType) {
            if(nodes == null || nodes.Count == 0)
                return false;
            for(int i = nodes.Count, n = 0; n < i; n++) {
                LanguageElement elem = nodes[n] as LanguageElement;
                if(elem != null && elem.ElementType == elementType)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Stores the initializer and also registers it as a detail node, so it is reachable both
        /// as a property and in the detail list; a null creation is ignored.
        /// </summary>
        private void SetObjectInitializer(ObjectCreationExpression objectCreation, ObjectInitializerExpression objectInitializer) {
            if(objectCreation == null)
                return;
            objectCreation.ObjectInitializer = objectInitializer;
            AddDetailNodeIfNeeded(objectCreation, objectInitializer);
        }
        /// <summary>
        /// Turns one declaration into an item of an object initializer. A string or an InExpression
        /// becomes a plain name reference; a QueryIdent with an expression becomes a named member
        /// initializer such as `total = expr` with the expression cloned; a bare QueryIdent becomes
        /// a reference; any other Expression is cloned; anything else gives null, and
        /// FormAnonymousTypeIfNeeded skips it.
        /// </summary>
        private Expression GetInitializer(object obj) {
            if(obj == null)
                return null;
            if(obj is string)
                return new ElementReferenceExpression((string)obj);
            if(obj is InExpression) {
                InExpression inExpr = (InExpression)obj;
                return new ElementReferenceExpression(inExpr.QueryIdent.Name, inExpr.QueryIdent.NameRange);
            }
            if(obj is QueryIdent) {
                QueryIdent queryIdent = (QueryIdent)obj;
                if(queryIdent.Expression == null)
                    return new ElementReferenceExpression(queryIdent.Name, queryIdent.NameRange);
                Expression expression = (queryIdent.Expression.Clone() as Expression);
                MemberInitializerExpression result = new MemberInitializerExpression();
                result.Name = queryIdent.Name;
                result.Value = expression;
                result.NameRange = queryIdent.NameRange;
                AddDetailNodeIfNeeded(result, expression);
                return result;
            }
            if(obj is Expression) {
                Expression expr = (Expression)obj;
                return expr.Clone() as Expression;
            }
            return null;
        }
        /// <summary>
        /// Same cases as GetInitializer, except that a QueryIdent with an expression yields only
        /// the cloned expression without its name. It is used when a single declaration stands
        /// alone instead of becoming a member of an anonymous type.
        /// </summary>
        private Expression GetInitializerExpression(object obj) {
            if(obj == null)
                return null;
            if(obj is string)
                return new ElementReferenceExpression((string)obj);
            if(obj is InExpression) {
                InExpression inExpr = (InExpression)obj;
                return new ElementReferenceExpression(inExpr.QueryIdent.Name, inExpr.QueryIdent.NameRange);
            }
            if(obj is QueryIdent) {
                QueryIdent queryIdent = (QueryIdent)obj;
                if(queryIdent.Expression == null)
                    return new ElementReferenceExpression(queryIdent.Name, queryIdent.NameRange);
                return (queryIdent.Expression.Clone() as Expression);
            }
            if(obj is Expression) {
                Expression expr = (Expression)obj;
                return expr.Clone() as Expression;
            }
            return null;
        }
        /// <summary>
        /// Collects a name reference for every range variable introduced by the query's from
        /// clauses (each in-clause identifier) and let clauses (each declared identifier), in
        /// detail order; other clause kinds add nothing. Example: from a in xs from b in ys let c =
        /// a + b gives a, b, c. A null query gives an empty collection.
        /// </summary>
        private LanguageElementCollection GetControlVariablesFromQuery(QueryExpression query) {
            LanguageElementCollection result = new LanguageElementCollection();
            if(query == null)
                return result;
            for(int i = 0; i < query.DetailNodeCount; i++) {
                LanguageElement detail = query.DetailNodes[i] as LanguageElement;
                if(detail == null)
                    continue;
                if(detail is FromExpression) {
                    FromExpression from = (FromExpression)detail;
                    for(int j = 0; j < from.InExpressions.Count; j++) {
                        InExpression inExpr = from.InExpressions[j] as InExpression;
                        if(inExpr == null || inExpr.QueryIdent == null)
                            continue;
                        result.Add(new ElementReferenceExpression(inExpr.QueryIdent.Name));
                    }
                } else if(detail is LetExpression) {
                    LetExpression let = (LetExpression)detail;
                    for(int j = 0; j < let.Declarations.Count; j++) {
                        QueryIdent ident = let.Declarations[j] as QueryIdent;
                        if(ident == null)
                            continue;
                        result.Add(new ElementReferenceExpression(ident.Name));
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// For a QueryIdent, returns its expression, such as the call in `s = Sum(x)`, and returns
        /// null when the identifier has no expression; any other element is returned as it is.
        /// </summary>
        private LanguageElement GetAggregateFunctionOrProperty(LanguageElement intoTarget) {
            if(intoTarget == null)
                return null;
            if(intoTarget is QueryIdent) {
                QueryIdent ident = (QueryIdent)intoTarget;
                return ident.Expression;
            }
            return intoTarget;
        }
        /// <summary>
        /// Translates one into-target against the qualifier without adding parentheses, then wraps
        /// it in a member initializer that carries the target's name and name range, so it can
        /// become a member of an anonymous type. If translation gives null, the member keeps only
        /// its name.
        /// </summary>
        private LanguageElement ProcessIntoTarget(Expression qualifier, TypeReferenceExpression lambdaParamType, string lambdaParamName, SourceRange lambdaParamNameRange, LanguageElement intoTarget) {
            if(intoTarget == null)
                return null;
            Expression initializer = CreateInitializerFromTarget(qualifier, lambdaParamType, lambdaParamName, lambdaParamNameRange, intoTarget, false);
            MemberInitializerExpression result = new MemberInitializerExpression();
            result.Name = intoTarget.Name;
            result.NameRange = intoTarget.NameRange;
            if(initializer != null) {
                result.Value = initializer;
                AddDetailNodeIfNeeded(result, initializer);
            }
            return result;
        }
        /// <summary>
        /// Builds a fresh QueryIdent that copies only the into-target's name, name range and full
        /// range; its expression and type are not carried over. Returns null when there is no into
        /// clause or no target.
        /// </summary>
        protected QueryIdent CreateQueryIdent(IntoExpression intoExpression) {
            if(intoExpression == null)
                return null;
            QueryIdent target = intoExpression.IntoTarget;
            if(target == null)
                return null;
            string name = target.Name;
            SourceRange nameRange = target.NameRange;
            SourceRange range = target.Range;
            QueryIdent queryIdent = new QueryIdent(name);
            queryIdent.SetRange(range);
            queryIdent.NameRange = nameRange;
            return queryIdent;
        }
        /// <summary>
        /// A bare identifier is one with no initializing expression; null does not count as bare.
        /// </summary>
        private bool IsEmptyQueryIdent(QueryIdent queryIdent) {
            if(queryIdent == null)
                return false;
            return queryIdent.Expression == null;
        }
        /// <summary>
        /// Returns false only for exactly one target that is a plain reference or a bare
        /// QueryIdent, that is, the selector is just a variable. Zero or several targets, or one
        /// computed target, need interpreting. Example: a sole target `x` gives false; a sole
        /// target `x.Name` or two targets give true.
        /// </summary>
        protected bool NeedInterpretSelector(LanguageElementCollection selectorTargets) {
            if(selectorTargets.Count != 1)
                return true;
            LanguageElement target = selectorTargets[0];
            return (!(target is ElementReferenceExpression) && !(IsEmptyQueryIdent(target as QueryIdent)));
        }
        /// <summary>
        /// True only when the query's single detail is a from clause with exactly one in clause,
        /// such as `from x in xs` with nothing after it.
        /// </summary>
        protected bool HasSingleInExpression(QueryExpression sql) {
            if(sql == null || sql.DetailNodeCount != 1)
                return false;
            FromExpression from = sql.DetailNodes[0] as FromExpression;
            if(from == null)
                return false;
            return from.InExpressions.Count == 1;
        }
        /// <summary>
        /// Looks only at the element's direct detail nodes and child nodes, not at deeper
        /// descendants.
        /// </summary>
        protected bool Contains(LanguageElement element, LanguageElementType elementType) {
            if(element == null)
                return false;
            return Contains(element.DetailNodes, elementType) || Contains(element.Nodes, elementType);
        }
        /// <summary>
        /// Returns the member's type reference for Member elements and null for anything else.
        /// </summary>
        protected TypeReferenceExpression GetDeclarationType(LanguageElement e) {
            if(e is Member)
                return ((Member)e).MemberTypeReference;
            return null;
        }
        /// <summary>
        /// The type test alone would also accept classes derived from FromExpression; the
        /// ElementType comparison narrows it to elements that report exactly FromExpression. The
        /// clause must also have at least one in clause.
        /// </summary>
        protected bool FromExpressionIsValid(FromExpression fromExpr) {
            return fromExpr != null && fromExpr.ElementType == LanguageElementType.FromExpression && fromExpr.InExpressions != null && fromExpr.InExpressions.Count > 0;
        }
        /// <summary>
        /// Guards against listing the same node twice when a builder attaches a child more than
        /// once; a null parent or node does nothing.
        /// </summary>
        protected void AddDetailNodeIfNeeded(LanguageElement parent, LanguageElement node) {
            if(parent == null || node == null)
                return;
            NodeList list = parent.DetailNodes;
            if(!list.Contains(node))
                parent.AddDetailNode(node);
        }
        /// <summary>
        /// Convenience overload that always parenthesizes the source.
        /// </summary>
        protected MethodCallExpression CreateExtensionMethodCallExpression(Expression source, string name, SourceRange nameRange, params TypeReferenceExpression[] typeArguments) {
            return CreateExtensionMethodCallExpression(source, name, nameRange, true, typeArguments);
        }
        /// <summary>
        /// Builds `qualifier.name&lt;typeArgs&gt;()` with no arguments yet; callers append lambdas
        /// or other arguments afterwards. The cloned qualifier becomes a child of the method
        /// reference and the reference a child of the call, and each type argument is stored and
        /// linked as a detail. Example: source xs, name "Cast", type argument T gives
        /// (xs).Cast&lt;T&gt;().
        /// </summary>
        protected MethodCallExpression CreateExtensionMethodCallExpression(Expression source, string name, SourceRange nameRange, bool addParens, params TypeReferenceExpression[] typeArguments) {
            Expression qualifier = CreateExtensionMethodQualifier(source, addParens);
            MethodReferenceExpression methodRefExpr = new MethodReferenceExpression(qualifier, name, nameRange);
            methodRefExpr.AddNode(qualifier);
            if(typeArguments != null && typeArguments.Length > 0)
                for(int i = 0; i < typeArguments.Length; i++) {
                    TypeReferenceExpression typeArg = typeArguments[i];
                    methodRefExpr.TypeArguments.Add(typeArg);
                    AddDetailNodeIfNeeded(methodRefExpr, typeArg);
                }
            MethodCallExpression methodCallExpression = new MethodCallExpression(methodRefExpr);
            methodCallExpression.AddNode(methodRefExpr);
            return methodCallExpression;
        }
        /// <summary>
        /// Builds the declaration `decType name = expr` as a QueryIdent, with the expression linked
        /// as a detail; the let-clause builders use it.
        /// </summary>
        protected QueryIdent CreateDeclaration(TypeReferenceExpression decType, string name, SourceRange nameRange, Expression expr) {
            QueryIdent queryIdent = new QueryIdent();
            queryIdent.MemberTypeReference = decType;
            queryIdent.Name = name;
            queryIdent.NameRange = nameRange;
            queryIdent.Expression = expr;
            AddDetailNodeIfNeeded(queryIdent, expr);
            return queryIdent;
        }
        /// <summary>
        /// Builds the in clause `ident in expression`, with both parts linked as details.
        /// </summary>
        protected InExpression CreateInExpression(QueryIdent ident, Expression expression) {
            InExpression inExpression = new InExpression();
            inExpression.QueryIdent = ident;
            AddDetailNodeIfNeeded(inExpression, ident);
            inExpression.Expression = expression;
            AddDetailNodeIfNeeded(inExpression, expression);
            return inExpression;
        }
        /// <summary>
        /// A null value leaves Value unset, which gives a member with a name only.
        /// </summary>
        protected MemberInitializerExpression CreateMemberInitializerExpression(string name, SourceRange nameRange, Expression value) {
            MemberInitializerExpression miExpr = new MemberInitializerExpression();
            miExpr.Name = name;
            miExpr.NameRange = nameRange;
            if(value != null) {
                miExpr.Value = value;
                AddDetailNodeIfNeeded(miExpr, value);
            }
            return miExpr;

        }
        /// <summary>
        /// Builds a one-parameter lambda `paramName =&gt; expr`. A null name gives a lambda with no
        /// parameters, a null type leaves the parameter implicitly typed, and a null expression
        /// leaves the body empty.
        /// </summary>
        protected LambdaExpression CreateLambdaExpression(TypeReferenceExpression paramType, string paramName, SourceRange paramNameRange, Expression expr) {
            LambdaExpression lambdaExpression = new LambdaExpression();
            if(paramName != null) {
                LambdaImplicitlyTypedParam param = new LambdaImplicitlyTypedParam(paramName);
                if(paramType != null)
                    param.MemberTypeReference = paramType;
                param.NameRange = paramNameRange;
                lambdaExpression.AddParameter(param);
            }
            if(expr != null)
                lambdaExpression.AddNode(expr);
            return lambdaExpression;
        }
        /// <summary>
        /// Builds a multi-parameter lambda. paramTypes and paramNameRanges are read at each index
        /// of paramNames, so the three arrays must be parallel and at least as long as paramNames.
        /// </summary>
        protected LambdaExpression CreateLambdaExpression(TypeReferenceExpression[] paramTypes, string[] paramNames, SourceRange[] paramNameRanges, LanguageElementCollection declarations) {
            LambdaExpression lambdaExpression = new LambdaExpression();
            if(paramNames != null) {
                for(int i = 0; i < paramNames.Length; i++) {
                    LambdaImplicitlyTypedParam param = new LambdaImplicitlyTypedParam(paramNames[i]);
                    param.MemberTypeReference = paramTypes[i];
                    param.NameRange = paramNameRanges[i];
                    lambdaExpression.AddParameter(param);
                }
            }
            Expression anonymousType = null;
            // Given declarations form the body; without them the body repeats the parameters.
            // Example: names a and b give (a, b) => new { a, b }, while a single name a gives a =>
            // a.
            if(declarations != null)
                anonymousType = FormAnonymousTypeIfNeeded(declarations);
            else
                anonymousType = FormAnonymousTypeIfNeeded(paramNames, paramNameRanges);
            if(anonymousType != null)
                lambdaExpression.AddNode(anonymousType);
            return lambdaExpression;
        }
        /// <summary>
        /// Builds the value a select returns when a query ends with from or let clauses: every
        /// control variable in one anonymous type, or the variable itself when there is only one.
        /// </summary>
        protected Expression FormAnonymousTypeIfNeeded(QueryExpression query) {
            if(query == null)
                return null;
            LanguageElementCollection controlVars = GetControlVariablesFromQuery(query);
            return FormAnonymousTypeIfNeeded(controlVars);
        }
        protected Expression FormAnonymousTypeIfNeeded(SelectExpression selectExpr) {
            if(selectExpr == null)
                return null;
            return FormAnonymousTypeIfNeeded(selectExpr.ReturnedElements);
        }
        /// <summary>
        /// Translates each into-target into a named member against the qualifier, then combines the
        /// members as FormAnonymousTypeIfNeeded(object[]) does.
        /// </summary>
        protected Expression FormAnonymousTypeIfNeeded(object qualifier, TypeReferenceExpression lambdaParamType, string lambdaParamName, SourceRange lambdaParamNameRange, LanguageElementCollection intoTargets) {
            LanguageElement[] elemetns = ProcessIntoTargets(qualifier, lambdaParamType, lambdaParamName, lambdaParamNameRange, intoTargets);
            return FormAnonymousTypeIfNeeded((object[])elemetns);
        }
        protected Expression FormAnonymousTypeIfNeeded(LanguageElementCollection declarations) {
            if(declarations == null)
                return null;
            LanguageElement[] elements = new LanguageElement[declarations.Count];
            declarations.CopyTo(elements, 0);
            return FormAnonymousTypeIfNeeded((object[])elements);
        }
        /// <summary>
        /// A null array or a length mismatch returns null instead of a partial result.
        /// </summary>
        protected Expression FormAnonymousTypeIfNeeded(string[] paramNames, SourceRange[] paramNameRanges) {
            if(paramNames == null || paramNameRanges == null || paramNames.Length != paramNameRanges.Length)
                return null;
            int count = paramNames.Length;
            LanguageElement[] declarations = new LanguageElement[count];
            for(int i = 0; i < count; i++)
                declarations[i] = new ElementReferenceExpression(paramNames[i], paramNameRanges[i]);
            return FormAnonymousTypeIfNeeded((object[])declarations);
        }
        /// <summary>
        /// Chooses the shape by count. None gives an object creation with a null type reference and
        /// no initializer. One gives the item itself through GetInitializerExpression, with no
        /// wrapper. Two or more give an object creation whose initializer holds each converted
        /// item, with null conversions dropped. Example: [a, b] gives new { a, b }; [a] gives a.
        /// </summary>
        protected Expression FormAnonymousTypeIfNeeded(object[] declarations) {
            ObjectCreationExpression oc = new ObjectCreationExpression((TypeReferenceExpression)null);
            if(declarations == null || declarations.Length == 0)
                return oc;
            if(declarations.Length == 1)
                return GetInitializerExpression(declarations[0]);
            ObjectInitializerExpression oi = new ObjectInitializerExpression();
            if(declarations != null)
                for(int i = 0; i < declarations.Length; i++) {
                    Expression expression = GetInitializer(declarations[i]);
                    if(expression == null)
                        continue;
                    oi.AddInitializer(expression);
                }
            SetObjectInitializer(oc, oi);
            return oc;
        }
        /// <summary>
        /// Translates an into-target against the qualifier. A method-call aggregator such as
        /// Sum(p.Price) becomes qualifier.Sum(it =&gt; p.Price): each original argument is wrapped
        /// in a lambda over the iterator name. Any other aggregator is treated as a property,
        /// giving qualifier.Name. Returns null when there is no target or the target has no
        /// expression.
        /// </summary>
        protected Expression CreateInitializerFromTarget(Expression qualifier, TypeReferenceExpression lambdaParamType, string lambdaParamName, SourceRange lambdaParamNameRange, LanguageElement intoTarget, bool addParens) {
            if(intoTarget == null)
                return null;
            LanguageElement aggregator = GetAggregateFunctionOrProperty(intoTarget);
            if(aggregator == null)
                return null;
            if(aggregator is MethodCallExpression) {
                MethodCallExpression methodCall = (MethodCallExpression)aggregator;
                MethodCallExpression methodCallExpression = CreateExtensionMethodCallExpression(qualifier, methodCall.Name, methodCall.NameRange, addParens, new TypeReferenceExpression[0]);
                for(int i = 0; i < methodCall.ArgumentsCount; i++) {
                    LambdaExpression expr = CreateLambdaExpression(lambdaParamType, lambdaParamName, lambdaParamNameRange, methodCall.Arguments[i]);
                    methodCallExpression.AddArgument(expr);
                }
                return methodCallExpression;
            }
            // Case-insensitive name match: a qualifier named `count` with an aggregator `Count`
            // gives the bare reference `Count` instead of `count.Count`.
            if(qualifier != null && string.Compare(qualifier.Name, aggregator.Name, true) == 0)
                return new ElementReferenceExpression(aggregator.Name, aggregator.NameRange);
            else
                return new QualifiedElementReference(qualifier, aggregator.Name, aggregator.NameRange);
        }
        /// <summary>
        /// A string qualifier becomes a name reference and an Expression is used directly; any
        /// other value leaves the qualifier null. Targets that translate to null are skipped and
        /// the others keep their order.
        /// </summary>
        protected LanguageElement[] ProcessIntoTargets(object qualifier, TypeReferenceExpression lambdaParamType, string lambdaParamName, SourceRange lambdaParamNameRange, LanguageElementCollection intoTargets) {
            ArrayList array = new ArrayList();
            Expression expr = null;
            if(qualifier is string)
                expr = new ElementReferenceExpression((string)qualifier);
            else if(qualifier is Expression)
                expr = (Expression)qualifier;
            if(intoTargets != null) {
                for(int i = intoTargets.Count, j = 0; j < i; j++) {
                    LanguageElement intoTarget = intoTargets[j];
                    LanguageElement member = ProcessIntoTarget(expr, lambdaParamType, lambdaParamName, lambdaParamNameRange, intoTarget);
                    if(member != null)
                        array.Add(member);
                }
            }
            return (LanguageElement[])array.ToArray(typeof(LanguageElement));
        }
        public QueryExpressionTranslator Translator {
            get { return _Translator; }
        }
    }

    /// <summary>
    /// Adds a select clause to a query whose last clause is a from, unless the query is only a
    /// single from with one in clause. The added select returns the query's control variables, so
    /// later rules see a query that ends in select.
    /// </summary>
    public class AddSelectRule : QueryTranslationRule {
        public AddSelectRule(QueryExpressionTranslator translator)
            : base(translator) {
        }
        public override bool Supports(LanguageElement element) {
            QueryExpression query = element as QueryExpression;
            if(query == null || HasSingleInExpression(query))
                return false;
            // The final detail must be a from clause; the ElementType check excludes derived node
            // kinds.
            FromExpression fromExpr = query.LastDetail as FromExpression;
            return (fromExpr != null && fromExpr.ElementType == LanguageElementType.FromExpression);
        }
        public override LanguageElement Execute(LanguageElement element) {
            QueryExpression query = element as QueryExpression;
            if(query == null)
                return query;
            SelectExpression selectExpr = new SelectExpression();
            // Example: from a in xs from b in ys gets select new { a, b }; with only one control
            // variable, the select returns it directly.
            Expression anonymousType = FormAnonymousTypeIfNeeded(query);
            if(anonymousType != null)
                selectExpr.AddReturnedExpression(anonymousType);
            query.AddDetailNode(selectExpr);
            return query;
        }
    }
    /// <summary>
    /// Accepts QueryIdent elements whose first range starts before the given point, that is,
    /// identifiers declared earlier in the source than the aggregate clause. SkipChildren returns
    /// false, so children are visited as well.
    /// </summary>
    internal class ControlVariableFilter : IElementFilter {
        private SourcePoint _IterationBorder;
        public ControlVariableFilter(SourcePoint iterationBorder) {
            _IterationBorder = iterationBorder;
        }
        public bool Apply(IElement element) {
            return (element is QueryIdent) && (element.Ranges.Count > 0) && ((SourcePoint)element.Ranges[0].Start < _IterationBorder);
        }
        public bool SkipChildren(IElement element) {
            return false;
        }
    }

    /// <summary>
    /// Handles a query made up of nothing but an aggregate clause and replaces the whole query with
    /// the aggregate's result expression.
    /// </summary>
    public class AggregateQueryRule : QueryTranslationRule {
        public AggregateQueryRule(QueryExpressionTranslator translator)
            : base(translator) {
        }
        /// <summary>
        /// Returns the aggregate's name; empty for a null target or a QueryIdent with no
        /// expression.
        /// </summary>
        private string GetAggregateFunctionName(LanguageElement intoTarget) {
            if(intoTarget == null)
                return string.Empty;
            if(intoTarget is QueryIdent) {
                QueryIdent ident = (QueryIdent)intoTarget;
                Expression expression = ident.Expression;
                if(expression == null)
                    return string.Empty;
                return expression.Name;
            }
            return intoTarget.Name;
        }
        /// <summary>
        /// Returns the target itself when it is a call, a QueryIdent's expression when that is a
        /// call, and null otherwise.
        /// </summary>
        private MethodCallExpression GetAggregateFunction(LanguageElement intoTarget) {
            if(intoTarget == null)
                return null;
            if(intoTarget is MethodCallExpression)
                return (MethodCallExpression)intoTarget;
            if(intoTarget is QueryIdent) {
                QueryIdent ident = (QueryIdent)intoTarget;
                return ident.Expression as MethodCallExpression;
            }
            return null;
        }
        /// <summary>
        /// Copies the aggregate's in clauses into a new from clause; entries that are not
        /// InExpressions are skipped.
        /// </summary>
        private FromExpression CreateFromExpression(AggregateExpression aggrExpr) {
            FromExpression result = new FromExpression();
            for(int i = aggrExpr.InExpressions.Count, j = 0; j < i; j++) {
                InExpression inExpr = aggrExpr.InExpressions[j] as InExpression;
                if(inExpr != null)
                    result.AddInExpression(inExpr);
            }
            return result;
        }
        /// <summary>
        /// Wraps the translated inner query in an implicit variable named "tempVar"; null when
        /// translation gives no expression.
        /// </summary>
        private ImplicitVariable GetTemporaryVariable(AggregateExpression aggrExpr) {
            Expression queryExpr = CreateQualifier(aggrExpr);
            if(queryExpr == null)
                return null;
            ImplicitVariable result = new ImplicitVariable("tempVar", queryExpr);
            AddDetailNodeIfNeeded(result, queryExpr);
            return result;
        }
        /// <summary>
        /// Rebuilds the aggregate's source as a standalone query, one from clause followed by the
        /// aggregate's query operators in order. It translates that query with a fresh translator
        /// that has SimplifySelectExpressions set; a result that is not an Expression becomes null.
        /// </summary>
        protected Expression CreateQualifier(AggregateExpression aggrExpr) {
            QueryExpression query = new QueryExpression();
            query.AddDetailNode(CreateFromExpression(aggrExpr));
            if(aggrExpr.QueryOperators != null) {
                for(int i = 0; i < aggrExpr.QueryOperators.Count; i++)
                    query.AddDetailNode(aggrExpr.QueryOperators[i]);
            }
            QueryExpressionTranslator innerTranslator = new QueryExpressionTranslator();
            innerTranslator.SimplifySelectExpressions = true;
            return (innerTranslator.Translate(query) as Expression);
        }
        /// <summary>
        /// Uses the translated inner query as the qualifier and the binder's iterator name, type
        /// and range as the lambda parameter, then translates the first into-target with
        /// parentheses. Example: into s = Sum(p.X) gives (query).Sum(it =&gt; p.X). With no
        /// into-targets, the target is null and so is the result.
        /// </summary>
        protected virtual LanguageElement TranslateWithSingleIntoTarget(TransparentIdentifierBinder binder, AggregateExpression aggrExpr) {
            Expression qualifier = CreateQualifier(aggrExpr);
            SourceRange lambdaParamRange;
            TypeReferenceExpression lambdaParamType;
            string itName = binder.RegisterIterator(aggrExpr.InExpressions, out lambdaParamType, out lambdaParamRange);
            LanguageElement intoTarget = aggrExpr.IntoElements != null && aggrExpr.IntoElements.Count > 0 ? aggrExpr.IntoElements[0] : null;
            return CreateInitializerFromTarget(qualifier, lambdaParamType, itName, lambdaParamRange, intoTarget, true);
        }
        /// <summary>
        /// Several into-targets become members of one anonymous type, each evaluated against the
        /// parenthesized translated query. Example: into s = Sum(p.X), c = Count() gives new { s =
        /// (query).Sum(it =&gt; p.X), c = (query).Count() }.
        /// </summary>
        protected virtual LanguageElement TranslateWithMultiIntoTargets(TransparentIdentifierBinder binder, AggregateExpression aggrExpr) {
            ImplicitVariable tempVar = GetTemporaryVariable(aggrExpr);
            Expression qualifier = null;
            if(tempVar != null)
                qualifier = new ParenthesizedExpression(tempVar.Expression);
            SourceRange lambdaParamRange;
            TypeReferenceExpression lambdaParamType;
            string itName = binder.RegisterIterator(aggrExpr.InExpressions, out lambdaParamType, out lambdaParamRange);
            return FormAnonymousTypeIfNeeded(qualifier, lambdaParamType, itName, lambdaParamRange, aggrExpr.IntoElements);
        }
        /// <summary>
        /// Matches only a query whose single detail is an AggregateExpression.
        /// </summary>
        public override bool Supports(LanguageElement element) {
            QueryExpression query = element as QueryExpression;
            if(query == null)
                return false;
            if(query.DetailNodeCount != 1)
                return false;
            AggregateExpression aggrExpr = query.DetailNodes[0] as AggregateExpression;
            return aggrExpr != null;
        }
        public override LanguageElement Execute(LanguageElement element) {
            QueryExpression query = element as QueryExpression;
            if(query == null)
                return element;
            AggregateExpression aggrExpr = query.DetailNodes[0] as AggregateExpression;
            // Zero or one into-target takes the single path; two or more build an anonymous type.
            if(aggrExpr.IntoElements == null || aggrExpr.IntoElements.Count <= 1)
                return TranslateWithSingleIntoTarget(Translator.IteratorBinder, aggrExpr);
            return TranslateWithMultiIntoTargets(Translator.IteratorBinder, aggrExpr);
        }
    }

    /// <summary>
    /// Handles an aggregate clause that sits inside a larger query and rewrites it into let and
    /// select clauses instead of a final expression.
    /// </summary>
    public class AggregateOperatorRule : AggregateQueryRule {
        public AggregateOperatorRule(QueryExpressionTranslator translator)
            : base(translator) {
        }
        /// <summary>
        /// Collects the names and name ranges of identifiers in the enclosing query that start
        /// before the aggregate, as two parallel lists in matching order. Both lists are empty when
        /// there is no enclosing query.
        /// </summary>
        private ArrayList GetControlVariablesFromSource(AggregateExpression aggrExpr, out ArrayList nameRanges) {
            nameRanges = new ArrayList();
            ArrayList strings = new ArrayList();
            if(aggrExpr == null)
                return strings;
            QueryExpression query = aggrExpr.GetParent(LanguageElementType.QueryExpression) as QueryExpression;
            if(query == null)
                return strings;
            IElementFilter filter = new ControlVariableFilter(aggrExpr.Range.Start);
            foreach(QueryIdent ident in new ElementEnumerable(query, filter, true)) {
                nameRanges.Add(ident.NameRange);
                strings.Add(ident.Name);
            }
            return strings;
        }
        /// <summary>
        /// Builds a select that first returns each earlier control variable by name, then each
        /// into-target evaluated against tmpVarName used as a name. Example: with control variable
        /// a, tmpVarName "Group" and into s = Sum(p.X), the select returns a, s = Group.Sum(it
        /// =&gt; p.X).
        /// </summary>
        private SelectExpression GetSelectExpr(AggregateExpression aggrExpr, string tmpVarName, TypeReferenceExpression itType, string itName, SourceRange itNameRange) {
            SelectExpression selectExpr = new SelectExpression();
            ArrayList nameRanges;
            ArrayList vars = GetControlVariablesFromSource(aggrExpr, out nameRanges);
            if(vars != null && vars.Count > 0) {
                for(int i = 0; i < vars.Count; i++) {
                    string var = (string)vars[i];
                    SourceRange nameRange = (SourceRange)nameRanges[i];
                    selectExpr.AddReturnedElement(new ElementReferenceExpression(var, nameRange));
                }
            }
            LanguageElement[] selectTargets = ProcessIntoTargets(tmpVarName, itType, itName, itNameRange, aggrExpr.IntoElements);
            if(selectTargets != null && selectTargets.Length > 0)
                for(int i = 0; i < selectTargets.Length; i++)
                    selectExpr.AddReturnedElement(selectTargets[i]);
            return selectExpr;
        }
        /// <summary>
        /// Builds `let name = query`, where the value is the aggregate's source translated on its
        /// own.
        /// </summary>
        private LetExpression CreateLetExpression(AggregateExpression aggrExpr, TypeReferenceExpression type, string name, SourceRange nameRange) {
            Expression expession = CreateQualifier(aggrExpr);
            LetExpression letExpression = new LetExpression();
            QueryIdent queryIdent = CreateDeclaration(type, name, nameRange, expession);
            letExpression.AddDeclaration(queryIdent);
            return letExpression;
        }
        /// <summary>
        /// Wraps the base translation in a let clause that declares the first target's name, such
        /// as let s = (query).Sum(it =&gt; p.X); the name is empty when there is no target.
        /// </summary>
        protected override LanguageElement TranslateWithSingleIntoTarget(TransparentIdentifierBinder binder, AggregateExpression aggrExpr) {
            Expression initializer = base.TranslateWithSingleIntoTarget(binder, aggrExpr) as Expression;
            LanguageElement tartget = aggrExpr.IntoElements.Count > 0 ? aggrExpr.IntoElements[0] : null;
            string name = tartget != null ? tartget.Name : string.Empty;
            LetExpression letExpression = new LetExpression();
            QueryIdent queryIdent = new QueryIdent(name);
            queryIdent.Expression = initializer;
            AddDetailNodeIfNeeded(queryIdent, initializer);
            letExpression.AddDeclaration(queryIdent);
            return letExpression;
        }
        /// <summary>
        /// Returns two clauses in order. First comes let Group = query, then a select that refers
        /// to Group, so the let must come before the select. The iterator is registered before the
        /// select is built because the select's lambdas need its name.
        /// </summary>
        protected override LanguageElement TranslateWithMultiIntoTargets(TransparentIdentifierBinder binder, AggregateExpression aggrExpr) {
            ElementList elementList = new ElementList();
            string varName = "Group";
            LetExpression letExpr = CreateLetExpression(aggrExpr, null, varName, SourceRange.Empty);
            SourceRange itNameRange;
            TypeReferenceExpression itType;
            string itName = binder.RegisterIterator(aggrExpr.InExpressions, out itType, out itNameRange);
            SelectExpression selectExpr = GetSelectExpr(aggrExpr, varName, itType, itName, itNameRange);
            elementList.AddNode(letExpr);
            elementList.AddNode(selectExpr);
            return elementList;
        }
        /// <summary>
        /// Accepts any aggregate clause except one that is the only detail of its parent query;
        /// AggregateQueryRule handles that case.
        /// </summary>
        public override bool Supports(LanguageElement element) {
            AggregateExpression aggrExpr = element as AggregateExpression;
            if(aggrExpr == null)
                return false;
            QueryExpression query = aggrExpr.Parent as QueryExpression;
            if(query != null && query.DetailNodeCount == 1 && query.DetailNodes[0] == aggrExpr)
                return false;
            return true;
        }
        public override LanguageElement Execute(LanguageElement element) {
            AggregateExpression aggrExpr = element as AggregateExpression;
            if(aggrExpr == null)
                return element;
            // Zero or one into-target gives a single let clause; more give a let followed by a
            // select.
            if(aggrExpr.IntoElements.Count <= 1)
                return TranslateWithSingleIntoTarget(Translator.IteratorBinder, aggrExpr);
            return TranslateWithMultiIntoTargets(Translator.IteratorBinder, aggrExpr);
        }
    }

    /// <summary>
    /// Handles a query made of exactly a from clause followed by a select, turning it into a single
    /// Select call on the source.
    /// </summary>
    public class DegenerateRule : QueryTranslationRule {
        public DegenerateRule(QueryExpressionTranslator translator)
            : base(translator) {
        }
        public override bool Supports(LanguageElement element) {
            QueryExpression query = element as QueryExpression;
            if(query == null)
                return false;
            NodeList details = query.DetailNodes;
            int detailsCount = details.Count;
            if(detailsCount != 2)
                return false;
            FromExpression fromExpr = details[0] as FromExpression;
            if(fromExpr == null || fromExpr.ElementType != LanguageElementType.FromExpression)
                return false;
            SelectExpression selectExpr = details[1] as SelectExpression;
            return selectExpr != null;
        }
        public override LanguageElement Execute(LanguageElement element) {
            QueryExpression query = element as QueryExpression;
            if(query == null)
                return element;
            NodeList details = query.DetailNodes;
            FromExpression fromExpr = details[0] as FromExpression;
            SelectExpression selectExpr = details[1] as SelectExpression;
            // Only the first in clause of the from is used.
            InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
            MethodCallExpression methodCall = CreateExtensionMethodCallExpression(inExpr.Expression, "Select", SourceRange.Empty);
            // Single-element parallel arrays describe the one lambda parameter: the range
            // variable's declared type, name and name range.
            TypeReferenceExpression[] paramTypes = { inExpr.QueryIdent.MemberTypeReference };
            string[] paramNanmes = { inExpr.QueryIdent.Name };
            // The lambda body comes from the select's returned elements. Example: from x in xs
            // select x.Name gives (xs).Select(x => x.Name); several returned elements become an
            // anonymous type.
            LambdaExpression lambda = CreateLambdaExpression(paramTypes, paramNanmes, new SourceRange[] { inExpr.QueryIdent.NameRange }, selectExpr.ReturnedElements);
            methodCall.AddArgument(lambda);
            return methodCall;
        }
    }

    /// <summary>
    /// Handles a query that starts with a from clause immediately followed by a distinct clause.
    /// </summary>
    public class DistinctRule : QueryTranslationRule {
        public DistinctRule(QueryExpressionTranslator translator)
            : base(translator) {
        }
        public override bool Supports(LanguageElement element) {
            QueryExpression query = element as QueryExpression;
            if(query == null || query.DetailNodeCount < 2)
                return false;
            FromExpression fromExpr = query.DetailNodes[0] as FromExpression;
            DistinctExpression distinctExpr = query.DetailNodes[1] as DistinctExpression;
            return FromExpressionIsValid(fromExpr) && distinctExpr != null;
        }
        public override LanguageElement Execute(LanguageElement element) {
            QueryExpression query = element as QueryExpression;
            if(query == null || query.DetailNodeCount < 2)
                return element;
            FromExpression fromExpr = query.DetailNodes[0] as FromExpression;
            DistinctExpression distinctExpr = query.DetailNodes[1] as DistinctExpression;
            // Repeats the in-clause check because Execute can be called without Supports.
            if(fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0)
                return element;
            InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
            // Builds (source).Distinct() from the first in clause's source.
            MethodCallExpression methodCall = CreateExtensionMethodCallExpression(inExpr.Expression, "Distinct", SourceRange.Empty);
            // The distinct clause is removed first; the detail count left over then picks the
            // result. Example: from x in xs distinct select x becomes from x in (xs).Distinct()
            // select x, while from x in xs distinct becomes just (xs).Distinct().
            query.RemoveDetailNode(distinctExpr);
            if(query.DetailNodeCount > 1) {
                inExpr.Expression = methodCall;
                return query;
            }
            return methodCall;
        }
    }

    /// <summary>
    /// Handles an explicitly typed range variable. Example: from T x in xs becomes from x in
    /// (xs).Cast&lt;T&gt;().
    /// </summary>
    public class ExplicitRangeVariableTypeRule : QueryTranslationRule {
        public ExplicitRangeVariableTypeRule(QueryExpressionTranslator translator)
            : base(translator) {
        }
        public override bool Supports(LanguageElement element) {
            InExpression inExpr = element as InExpression;
            if(inExpr == null)
                return false;
            QueryIdent ident = inExpr.QueryIdent;
            return (ident != null) && (ident.MemberTypeReference != null);
        }
        public override LanguageElement Execute(LanguageElement element) {
            InExpression inExpr = element as InExpression;
            if(inExpr == null)
                return element;
            QueryIdent ident = inExpr.QueryIdent;
            TypeReferenceExpression typeRef = ident.MemberTypeReference;
            // The type node is detached from the identifier and both type fields are cleared,
            // which leaves the variable implicitly typed; the same node is then reused as Cast's
            // type argument.
            ident.RemoveDetailNode(typeRef);
            ident.MemberType = null;
            ident.MemberTypeReference = null;
            inExpr.Expression = CreateExtensionMethodCallExpression(inExpr.Expression, "Cast", SourceRange.Empty, typeRef);
            return inExpr;
        }
    }

    /// <summary>
    /// Dispatches an element to the first of its sub-rules that supports it; the sub-rules share
    /// this rule's translator.
    /// </summary>
    public class FromLetWhereJoinOrderbyRule : QueryTranslationRule {
        private QueryTranslationRuleCollection _Rules;
        public FromLetWhereJoinOrderbyRule(QueryExpressionTranslator translator)
            : base(translator) {
            // List order is precedence because FindRule returns the first match: the
            // aggregate-operator and select rules are tried before the from, let and other clause
            // rules.
            _Rules = new QueryTranslationRuleCollection();
            _Rules.Add(new AggregateOperatorRule(Translator));
            _Rules.Add(new SelectRule(Translator));
            _Rules.Add(new FromRule(Translator));
            _Rules.Add(new LetRule(Translator));
            _Rules.Add(new DistinctRule(Translator));
            _Rules.Add(new TakeRule(Translator));
            _Rules.Add(new TakeWhileRule(Translator));
            _Rules.Add(new SkipRule(Translator));
            _Rules.Add(new SkipWhileRule(Translator));
            _Rules.Add(new WhereRule(Translator));
            _Rules.Add(new JoinRule(Translator));
            _Rules.Add(new OrderByRule(Translator));
            _Rules.Add(new GroupByRule(Translator));
        }
        /// <summary>
        /// Returns the first rule whose Supports accepts the element, or null when none does or
        /// either argument is null.
        /// </summary>
        private QueryTranslationRule FindRule(QueryTranslationRuleCollection rules, LanguageElement element) {
            if(rules == null || element == null)
                return null;
            foreach(QueryTranslationRule rule in rules) {
                if(rule.Supports(element))
                    return rule;
            }
            return null;
        }
        /// <summary>
        /// Only QueryExpressionBase elements are considered; each sub-rule then receives that same
        /// element.
        /// </summary>
        public override bool Supports(LanguageElement element) {
            QueryExpressionBase query = element as QueryExpressionBase;
            if(query == null)
                return false;
            return FindRule(_Rules, element) != null;
        }
        /// <summary>
        /// Does not repeat the QueryExpressionBase test. An element that no sub-rule accepts is
        /// returned unchanged.
        /// </summary>
        public override LanguageElement Execute(LanguageElement element) {
            QueryTranslationRule rule = FindRule(_Rules, element);
            if(rule != null)
                return rule.Execute(element);
            return element;
        }
    }
}
