using System;
using System.Collections;
using System.IO;
using System.Text;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics.General;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using VSLangProj;

namespace DevExpress.SolriNex.StructuralParser {
    public partial class SourceTreeResolver : ISourceTreeResolver {
        #region Resolving
        #region IObjectCreationExpression...
        /// <summary>
        /// Resolves a call whose target is a built-in type name to that type; only for languages
        /// with root members, otherwise null.
        /// </summary>
        private IElement ResolveMethodCallTypeCast(IMethodCallExpression expression) {
            if(expression == null)
                return null;

            IReferenceExpression reference = expression.Source as IReferenceExpression;
            if(reference == null)
                return null;

            ILanguageService langService = ParserServices.LanguageService;
            if(!langService.SupportsRootMembers())
                return null;

            string name = reference.Name;
            if(langService.IsBuiltInType(name)) {
                string typeName = langService.GetFullTypeName(name);
                return ResolveType(expression, typeName);
            }
            return null;
        }
        public IElement Resolve(IObjectCreationExpression expression) {
            if(expression == null)
                return null;

            // Without an object type, the creation can only be an anonymous type built from its
            // initializer; with neither, null.
            IExpression creationType = expression.ObjectType;
            if(creationType == null) {
                IObjectInitializerExpression objectInitializer = expression.ObjectInitializer;
                if(objectInitializer != null) {
                    return ResolveAnonymousType(objectInitializer);
                }
                return null;
            }

            IElement elem = ResolveExpression(creationType);
            if(elem == null)
                return null;
            ILanguageService langauge = ParserServices.LanguageService;
            bool needPointer = true;
            // In C++ only managed creations and lite elements produce a pointer type.
            if(langauge.IsCPlusPlus && !(expression is ManagedObjectCreationExpression) && !(expression is LiteElement))
                needPointer = false;
            // Languages without implicit pointers get an explicit type reference to the created
            // type instead of the bare declaration.
            if(!langauge.SupportsImplicitPointers()) {
                return LiteModelUtils.CreateTypeReferenceExpression(elem, true, needPointer);
            }
            return elem;
        }
        #endregion
        #region ITypeCastExpression...
        public IElement Resolve(ITypeCastExpression expression) {
            if(expression == null)
                return null;

            IExpression typeRef = expression.TypeReference;
            if(typeRef == null)
                return null;

            return ResolveExpression(typeRef);
        }
        #endregion

        #region IConditionalTypeCast...
        public IElement Resolve(IConditionalTypeCast expression) {
            if(expression == null)
                return null;

            IExpression typeRef = expression.RightSide;
            if(typeRef == null)
                return null;

            return ResolveExpression(typeRef);
        }
        #endregion

        #region ITypeCheckExpression...
        /// <summary>
        /// Type checks, "is" and "is not" always yield Boolean, sizeof yields Int32, and typeof
        /// yields System.Type.
        /// </summary>
        public IElement Resolve(ITypeCheckExpression expression) {
            if(expression == null) return null;

            return Resolve(expression, PrimitiveType.Boolean);
        }
        #endregion

        #region ITypeReferenceExpression...
        public IElement Resolve(ITypeReferenceExpression expression) {
            if(expression == null) return null;

            // Anonymous type references carry their type directly, either on themselves or on
            // their resolve point.
            IAnonymousTypeReferenceExpression anonymousExpression = expression as IAnonymousTypeReferenceExpression;
            if(anonymousExpression != null)
                return anonymousExpression.AnonymousType;

            IElement scope = GetResolvePoint(expression);
            anonymousExpression = scope as IAnonymousTypeReferenceExpression;
            if(anonymousExpression != null)
                return anonymousExpression.AnonymousType;
            IExpression src = expression.Source;
            // An unqualified name is looked up from the resolve point, falling back to the first
            // matching declaration; only types and namespaces are accepted, except a typedef
            // field, which stands for the type it declares.
            if(src == null) {
                IElement result = ResolveType(scope, LiteModelUtils.GetSignaturePart(expression));
                if(result == null)
                    result = FindFirstElementDeclaration(expression);

                if(!ElementFilters.IsTypeOrNamespace(result)) {
                    IFieldElement field = result as IFieldElement;
                    if(field != null && field.IsTypeDef)
                        result = ResolveElementTypeDeclaration(field);
                    else
                        return null;
                }
                return GenericElementActivator.ActivateGenericElementIfNeeded(this, result, expression);
            }

            // A global-qualified reference is looked up by full name only, ignoring the local
            // scope.
            if(SourceModelUtils.IsGlobalReferenceExpression(src as IReferenceExpression)) {
                IElement result = FindElementByFullName(scope, LiteModelUtils.GetSignaturePart(expression));
                if(result == null || !ElementFilters.IsTypeOrNamespace(result))
                    return null;
                return GenericElementActivator.ActivateGenericElementIfNeeded(this, result, expression);
            }

            IQualifiedAliasExpression qualifiedAlias = src as IQualifiedAliasExpression;
            if(qualifiedAlias != null) {
                IElementCollection le = FindExpressionDeclarationInAlias(qualifiedAlias, expression);
                if(le != null && le.Count > 0) {
                    return le[0];
                }
            }

            // Arrays, pointers and nullable references serve as their own resolved type.
            if(expression.HasElementType || expression.IsNullable)
                return expression;


            // For a qualified name, the qualifier is resolved first and the last part is searched
            // inside it; inside a namespace the combined full name is also tried.
            IElement res = ResolveExpression(src);
            if(res != null) {
                string sig = LiteModelUtils.GetSignaturePart(expression);
                IElementCollection de = FindDeclarationsInContext(res, expression, sig);
                if(de != null && de.Count > 0) {
                    // We need to resolve generic elements as well.
                    return GenericElementActivator.ActivateGenericElementIfNeeded(this, de[0], expression);
                }
                if(res is INamespaceElement) {
                    INamespaceElement ns = (INamespaceElement)res;
                    IElement elem = FindElementByFullName(expression, GetFullName(ns.FullName, sig));
                    if(elem != null)
                        return GenericElementActivator.ActivateGenericElementIfNeeded(this, elem, expression);
                }
            }

            // the full qualified signature is clean and could not be resolved from src 
            // we should try to find a match w/o any contectual information
            if(QualifiedExpressionHelper.HasCleanReferences(expression)) {
                IElement elem = FindElementByFullName(scope, expression.FullSignature);
                if(elem != null) {
                    // We need to resolve generic elements as well.
                    return GenericElementActivator.ActivateGenericElementIfNeeded(this, elem, expression);
                }
            }
            return null;
        }
        #endregion
        #region ITypeReferenceEX....
        public IElement Resolve(IElement start, PrimitiveType type) {
            if(start == null)
                return null;
            string typeName = PrimitiveTypeUtils.GetFullTypeName(type);
            return ResolveCoreType(start, typeName);
        }
        #endregion
        #region IPrimitiveExpression....
        public IElement Resolve(IPrimitiveExpression expression) {
            if(expression == null)
                return null;

            // The primitive's core type may be turned into the language's pointer form.
            IElement elem = Resolve(expression, expression.PrimitiveType);
            return ResolveLanguagePointerType(expression, elem);
        }
        #endregion
        #region IThisReferenceExpression....
        public IElement Resolve(IThisReferenceExpression expression) {
            if(expression == null)
                return null;
            return FindThisReference(expression);
        }
        #endregion
        #region IBaseReferenceExpression....
        public IElement Resolve(IBaseReferenceExpression expression) {
            if(expression == null)
                return null;
            return FindBaseReference(expression);
        }
        #endregion
        #region IIndexerExpresion....
        public IElement Resolve(IIndexerExpression expression) {
            IElement decl = FindIndexerDeclaration(expression);
            if(decl != null) {
                return ResolveElementType(decl);
            }
            return null;
        }
        #endregion
        #region IIsExpression....
        public IElement Resolve(ITypeOfIsExpression expression) {
            if(expression == null)
                return null;

            return Resolve(expression, PrimitiveType.Boolean);
        }
        #endregion
        #region ISizeOfExpression....
        public IElement Resolve(ISizeOfExpression expression) {
            if(expression == null)
                return null;

            return Resolve(expression, PrimitiveType.Int32);
        }
        #endregion
        #region IUnaryOperatorExpression....
        public IElement Resolve(IUnaryOperatorExpression expression) {
            if(expression == null)
                return null;

            IExpression operand = expression.Expression;
            if(operand == null)
                return null;

            IElement elem = ResolveExpression(operand);
            IElement type = ResolveElementType(elem);
            IElement isResult = ResolveUnaryOperatorExpression(expression, type);
            if(isResult != null)
                type = isResult;
            // For a pointer, increment and decrement keep the pointer type; any other unary
            // operator works on the type it points to.
            ITypeReferenceExpression tr = type as ITypeReferenceExpression;
            if(tr != null && IsComplexPointer(tr)) {
                if(expression is IUnaryIncrementExpression || expression is IUnaryDecrementExpression)
                    return type;
                type = ResolveType(tr.BaseType);
            }
            // Increment and decrement yield the operand's type unchanged; other operators may
            // change it.
            if(expression is IUnaryIncrementExpression || expression is IUnaryDecrementExpression)
                return type;
            return ChooseAppropriateType(expression, type);
        }
        #endregion
        #region IBinaryOperatorExpression....
        public IElement Resolve(IBinaryOperatorExpression expression) {
            if(expression == null)
                return null;
            IElement elem = ResolveBinaryOperatorExpression(expression);
            return ResolveLanguagePointerType(expression, elem);
        }
        #endregion
        #region ITypeOfExpression...
        public IElement Resolve(ITypeOfExpression expression) {
            if(expression == null)
                return null;

            return ResolveCoreType(expression, "System.Type");
        }
        #endregion
        #region MethodReferenceExpression....
        public IElement Resolve(IMethodReferenceExpression expression) {
            if(expression == null)
                return null;

            // An unqualified method reference is resolved by name; a qualified one through its
            // declaration's type.
            IExpression source = expression.Source;
            if(source == null)
                return ResolveFirst(expression, LiteModelUtils.GetSignaturePart(expression));

            IElement dec = FindFirstDeclaration(expression);
            return ResolveElementType(dec);
        }
        #endregion
        #region IMethodCallExpression...
        public IElement Resolve(IMethodCallExpression expression) {
            if(expression == null)
                return null;
            IExpression main = expression.Source;
            if(main == null)
                return null;
            IElement prj = null;
            IExpressionCollection args = expression.Arguments;
            IElementCollection decl = null;
            if(main is IMethodReferenceExpression || main is IElementReferenceExpression) {
                decl = FindDeclarationForExpression(main, out prj);
                if(decl != null && decl.Count > 0) {
                    IElement elem = decl[0];
                    if(elem != null && !(elem is IMethodElement) && !IsImplicitVariable(elem)) {
                        IElement indexer = null;
                        IPropertyElement prop = elem as IPropertyElement;
                        // An indexed property takes the call arguments itself; otherwise the
                        // arguments index the value the property returns, through its type's
                        // indexer.
                        if(prop != null) { // indexed property
                            if(prop.IsIndexed) {
                                return ResolveElementType(prop);
                            } else { // indexer
                                ITypeReferenceExpression typeRef = prop.Type;
                                if(typeRef != null) {
                                    ITypeElement te = typeRef.Resolve(this) as ITypeElement;
                                    indexer = FindIndexer(te, expression.Arguments);
                                    if(indexer != null) {
                                        return ResolveElementType(indexer);
                                    }
                                }
                            }
                        }
                        IElement type = ResolveElementType(elem);
                        if(type is ITypeElement) {
                            indexer = FindIndexer((ITypeElement)type, expression.Arguments);
                            if(indexer != null) {
                                return ResolveElementType(indexer);
                            }
                        }
                        // Calling an array-typed element with arguments yields the element type.
                        ITypeReferenceExpression arTypeRef = type as ITypeReferenceExpression;
                        if(arTypeRef != null && arTypeRef.IsArrayType) {
                            return ResolveType(arTypeRef.BaseType);
                        }
                        ITypeElement typElem = type as ITypeElement;
                        if(typElem != null) {
                            indexer = FindIndexer(typElem, expression.Arguments);
                            if(indexer != null) {
                                return ResolveElementType(indexer);
                            }
                        }
                    }
                }
            } else {
                IElement s = ResolveExpression(main);
                if(s == null)
                    return null;
                // For a typed value with an element type, calling it with arguments yields the
                // element type.
                if(s is ITypeReferenceExpression) {
                    ITypeReferenceExpression typeRef = (ITypeReferenceExpression)s;
                    if(typeRef.HasElementType && typeRef.BaseType != null) {
                        ITypeReferenceExpression expr = typeRef.BaseType;
                        return (ResolveExpression(expr));
                    }
                    s = ResolveExpression(typeRef);
                }
                IDelegateElement delg = s as IDelegateElement;
                if(delg != null) {
                    IElement res = ResolveType(delg.Type);
                    if(res != null)
                        return res;
                }
                IElement indexer1 = FindIndexer(s as ITypeElement, args);
                if(indexer1 != null)
                    return ResolveElementType(indexer1);
            }
            IElement res1 = null;
            // Narrows the candidates to methods or delegates that accept these arguments.
            decl = FindMethodOrDelegateDeclarations(decl, args);
            // Extension methods are searched only when the declaration lookup reported a project,
            // and only after ordinary candidates are exhausted.
            if(decl == null || decl.Count == 0) {
                if(prj != null) {
                    decl = FindExtensionMethodDeclarations(main as IMethodReferenceExpression, expression.Arguments, true);
                }
            }
            if(decl != null && decl.Count > 0) {
                res1 = decl[0];
            }
            // A delegate resolves to the type it returns, not to the delegate type.
            if(res1 is IDelegateElement) {
                return ResolveElementTypeInternal(res1);
            }
            // With no declaration, a call whose target is a built-in type name is taken as a
            // conversion to that type.
            if(res1 == null) {
                IElement typeCast = ResolveMethodCallTypeCast(expression);
                if(typeCast != null)
                    return typeCast;
            }
            return ResolveElementType(res1);
        }
        #endregion
        #region IIsNotExpression....
        public IElement Resolve(IIsNotExpression expression) {
            if(expression == null)
                return null;

            return Resolve(expression, PrimitiveType.Boolean);
        }
        #endregion
        #region IMemberAccessExpresion....
        /// <summary>
        /// Nearest enclosing statement, or null when there is none.
        /// </summary>
        private IElement GetParentStatement(IElement element) {
            if(element == null) {
                return null;
            }

            IElement res = element.Parent;
            while(res != null && !(res is IStatement)) {
                res = res.Parent;
            }
            return res;
        }

        private static bool IsCodeBlockElement(IElement element) {
            if(element == null) {
                return false;
            }
            return
                element is IStatement ||
                    element is IBaseVariable ||
                    element is IAnonymousMethodExpression ||
                    element is IMemberElement;
        }

        /// <summary>
        /// Walks up to the nearest object initializer but stops at any statement, variable,
        /// anonymous method or member, so an expression inside a lambda or member body is not
        /// mistaken for an initializer member.
        /// </summary>
        private static IObjectInitializerExpression GetParentObjectInitializerExpression(IExpression expression) {
            if(expression == null) {
                return null;
            }

            IElement prev = expression;
            IElement current = prev.Parent;
            while(current != null) {
                if(IsCodeBlockElement(current)) {
                    return null;
                }

                if(current is IObjectInitializerExpression) {
                    return (IObjectInitializerExpression)current;
                }

                prev = current;
                current = prev.Parent;
            }
            return null;
        }

        public IElement Resolve(IMemberAccessExpression expression) {
            if(expression == null) {
                return null;
            }

            // Parent object initializer means we are resolving an implicit member access expression, as follows:

            // XLColumn column = new XLColumn { Width = 20 };

            // where "Width" is a member access expression.

            IObjectInitializerExpression parentObjectInitializer = GetParentObjectInitializerExpression(expression);
            // Inside an initializer the member access resolves to the created type itself.
            if(parentObjectInitializer != null) {
                IObjectCreationExpression objectCreation = parentObjectInitializer.Parent as IObjectCreationExpression;
                if(objectCreation != null && objectCreation.ObjectType != null) {
                    ITypeReferenceExpression type = objectCreation.ObjectType;
                    return ResolveExpression(type);
                }
            }

            // Parent with statement means we are resolving an implicit member access expression, as follows:

            // XLColumn column = new XLColumn();
            // with (column)
            // {
            //     .Width = 20
            // }

            // where .Width is a member access expression.

            IElement parentWith = expression.ParentWith;
            if(parentWith == null) {
                return null;
            }

            if(!(parentWith is IWithStatement)) {
                return null;
            }

            IWithStatement withStatement = (IWithStatement)parentWith;
            IExpression withExpression = withStatement.Expression;
            if(withExpression == null) {
                return null;
            }

            // Check for nested with statements:
            if(expression.IsParentedBy(withExpression)) {
                withStatement = ((IElement)withStatement).GetParent(LanguageElementType.With) as IWithStatement;
            }

            if(withStatement == null) {
                return null;
            }

            withExpression = withStatement.Expression;
            if(withExpression == null) {
                return null;
            }

            return ResolveExpression(withExpression);
        }
        #endregion
        #region IQueryExpression...
        public IElement Resolve(IQueryExpression expression) {
            if(expression == null)
                return null;

            IExpression translation = expression.Translation;
            if(translation == null)
                return null;

            // A translation that is itself still a query expression gives no type.
            if(translation is IQueryExpressionBase) {
                return null;
            }

            return ResolveExpression(translation);
        }
        #endregion
        #region IMemberInitializerExpression...
        public IElement Resolve(IMemberInitializerExpression expression) {
            if(expression == null) {
                return null;
            }

            IElementCollection le = FindDeclarationForExpression(expression);
            if(le == null || le.Count == 0) {
                return null;
            }

            IElement type = le[0];
            return ResolveElementType(type);
        }
        #endregion
        #region IXmlNode...
        public IElement Resolve(IXmlNode expression) {
            if(expression == null) {
                return null;
            }
            return ResolveSystemXElement(expression);
        }

        public IElement Resolve(IXmlExpression expression) {
            if(expression == null) {
                return null;
            }
            IElementCollection children = expression.Children;
            if(children != null && children.Count > 0) {
                // A literal that starts with a processing instruction is a whole document; any
                // other XML literal is an element.
                XmlProcessingInstruction instruction = children[0] as XmlProcessingInstruction;
                if(instruction != null)
                    return ResolveSystemXDocument(expression);
            }
            return ResolveSystemXElement(expression);
        }

        public IElement Resolve(IXmlElementReferenceExpression expression) {
            if(expression == null) {
                return null;
            }

            // Child element access on XML yields a sequence of elements, and attribute access
            // yields a string.
            return ResolveSystemIEnumerableOfXElement(expression);
        }

        public IElement Resolve(IXmlAttributeReferenceExpression expression) {
            if(expression == null) {
                return null;
            }

            return ResolveSystemString(expression);
        }

        public IElement Resolve(IGetXmlNamespaceOperator expression) {
            if(expression == null) {
                return null;
            }
            return ResolveXNamespace(expression);
        }
        #endregion
        private bool ContainsResolvedElement(IResolvingCache cache, IExpression expression, ExpressionCacheInfo metaDataInfo) {
            if(cache == null || expression == null)
                return false;
            if(metaDataInfo != null)
                return cache.ContainsMetaDataElement(metaDataInfo.FullSignature);
            return cache.ContainsResolvedElement(expression);
        }

        private IElement GetResolvedElement(IResolvingCache cache, IExpression expression, ExpressionCacheInfo metaDataInfo) {
            if(cache == null || expression == null)
                return null;
            if(metaDataInfo != null) {
                IElement result = cache.GetMetaDataElement(metaDataInfo.FullSignature);
                // The cache holds the generic template, so it is activated again with this
                // expression's type arguments.
                if(metaDataInfo.TypeRef.IsGeneric)
                    result = GenericElementActivator.ActivateGenericElementIfNeeded(this, result, expression);
                return result;
            }
            return cache.GetResolvedElement(expression);
        }

        private void AddResolvedElement(IResolvingCache cache, IExpression expression, ExpressionCacheInfo metaDataInfo, IElement result) {
            if(cache == null || expression == null)
                return;
            if(metaDataInfo != null) {
                // Generic results are stored as their template, so one entry serves every
                // instantiation; GetResolvedElement activates it again for each requesting
                // expression.
                if(metaDataInfo.TypeRef.IsGeneric) {
                    IGenericElement generic = result as IGenericElement;
                    if(generic != null && generic.GenericTemplate != null)
                        result = generic.GenericTemplate;
                }
                else if(LiteModelUtils.HasGenericOuterClasses(metaDataInfo.TypeRef) && !LiteModelUtils.SignatureContainsTypeArguments(metaDataInfo.FullSignature))
                    metaDataInfo.FullSignature = metaDataInfo.AssemblyName + LiteModelUtils.GetSignatureWithTypeArguments(metaDataInfo.TypeRef);

                cache.AddMetaDataElement(metaDataInfo.FullSignature, result);
                return;
            }
            cache.AddResolvedElement(expression, result);
        }

        public IElement ResolveExpression(IExpression expression) {
            if(expression == null) {
                return null;
            }
            IProfilingTask task = null;
            // Name and text are built only while resolve profiling is on; the task is always ended
            // in the finally below.
            if(ParserServices.ProfilingService.NeedProfileResolving) {
                string name = expression.Name;
                string sign = expression.ToString();
                task = ParserServices.ProfilingService.StartTask("Resolving: " + name + " " + sign);
            }
            try {
                IResolvingCache cache = GetResolvingCache();
                // Expressions that carry their own resolve point bypass the cache and are resolved
                // every time, as is everything when no cache is available.
                if(cache == null || expression is IHasResolvePoint)
                    return expression.Resolve(this);

                // Non-null only for references that go through the metadata path; those are cached
                // by full signature and so shared across expressions, while all others are cached
                // per expression instance.
                ExpressionCacheInfo typeInfo = ExpressionCacheInfo.GetMetaDataTypeRef(expression);

                if(ContainsResolvedElement(cache, expression, typeInfo))
                    return GetResolvedElement(cache, expression, typeInfo);

                // A null result is stored before resolving, so a re-entrant request for this same
                // expression (a reference that leads back to itself) finds the entry and returns
                // null instead of recursing without end.
                IElement result = null;
                try {
                    AddResolvedElement(cache, expression, typeInfo, result);
                    result = expression.Resolve(this);
                }
                finally {
                    // Runs even if Resolve throws, so the entry then keeps null; a later lookup of
                    // this expression returns null from the cache rather than trying again.
                    AddResolvedElement(cache, expression, typeInfo, result);
                }
                return result;
            }
            finally {
                if(task != null)
                    ParserServices.ProfilingService.EndTask(task);
            }
        }

        /// <summary>
        /// Messages are sent only while a profiling task is active.
        /// </summary>
        private void LogMessage(IProfilingTask task, string msg) {
            if(task == null)
                return;
            Log.SendMsg(msg);
        }

        private IElement ResolveMethodGroupCore(IExpression expression) {
            if(expression == null)
                return null;

            IExpression reference = GetMethodGroupReference(expression);
            if(reference == null)
                return null;

            // A method group exists only when every declaration found is a method; one non-method
            // among them gives null.
            IElementCollection initialMethods = FindDeclarationForExpression(reference, false);
            if(initialMethods == null || initialMethods.Count == 0)
                return null;

            IElementCollection methods = ElementFilters.Method.Apply(initialMethods);
            if(methods == null || methods.Count == 0 || methods.Count != initialMethods.Count)
                return null;

            LiteMethodGroupElement group = new LiteMethodGroupElement();
            group.AddElements(methods);
            return group;
        }

        public IElement ResolveMethodGroup(IExpression expression) {
            if(expression == null)
                return null;

            IResolvingCache cache = GetResolvingCache();
            if(cache == null)
                return ResolveMethodGroupCore(expression);

            if(cache.ContainsResolvedMethodGroup(expression))
                return cache.GetResolvedMethodGroup(expression);

            // Same guard as in ResolveExpression: a null placeholder stops recursion through this
            // expression while its group is being built.
            IElement result = null;
            cache.AddResolvedMethodGroup(expression, result);
            try {
                result = ResolveMethodGroupCore(expression);
            }
            finally {
                cache.AddResolvedMethodGroup(expression, result);
            }
            return result;
        }

        public IElement ResolveNullable(ITypeReferenceExpression typeRef) {
            if(typeRef == null || !typeRef.IsNullable)
                return null;
            ITypeElement type = ResolveSystemNullable(typeRef);
            if(type == null)
                return null;
            // Builds Nullable of the base type, for example Nullable of Int32 from a nullable
            // Int32 reference.
            ITypeReferenceExpressionCollectionImpl args = new ITypeReferenceExpressionCollectionImpl();
            args.Add(typeRef.BaseType);
            return GenericElementActivator.ActivateGenericElementIfNeeded(type, args);
        }
        #endregion
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal static string FormAttributeName(IAttributeElement element) {
            return FormAttributeName(element, AttributeSyffixAppendOptions.AppendIfAbsent);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal static string FormAttributeName(IAttributeElement element, AttributeSyffixAppendOptions options) {
            // A null element gives an empty string but an element with an empty name gives null.
            if(element == null)
                return String.Empty;
            string result = element.Name;
            if(result == null || result.Length == 0)
                return null;

            // A name starting with '@' is only cleaned up and never gets the suffix appended.
            if(result.StartsWith('@'.ToString())) {
                result = SourceModelUtils.CleanUpName(result);
            } else {
                switch(options) {
                    case AttributeSyffixAppendOptions.DoNotAppend:
                        break;
                    case AttributeSyffixAppendOptions.AppendIfAbsent:
                        // The check ignores case: "Serializable" becomes "SerializableAttribute",
                        // while "MyATTRIBUTE" stays as it is.
                        if(result.ToLower().EndsWith("attribute"))
                            break;
                        result += "Attribute";
                        break;
                    case AttributeSyffixAppendOptions.Always:
                        result += "Attribute";
                        break;
                }
            }
            return result;
        }

        public void SetResolvingCache(IResolvingCache cache) {
            _ResolvingCache = cache;
        }

        /// <summary>
        /// A cache set on this resolver takes precedence over the shared one.
        /// </summary>
        public IResolvingCache GetResolvingCache() {
            if(_ResolvingCache != null)
                return _ResolvingCache;
            return LiteModelUtils.GetResolvingCache();
        }

        public IElement GetDeclaration(IElement element) {
            if(element == null)
                return null;
            string name = element.Name;
            // Namespaces have no single declaration, so they are resolved by name.
            if(element is INamespaceElement)
                return ResolveFirst(element, name);
            IElement decl = FindFirstElementDeclaration(element);
            // A member declaration found for a name used as a type reference is replaced by the
            // type of that name.
            if(ElementFilters.IsMember(decl) && IsTypeReference(decl, element) && !(decl is ITypeElement)) {
                decl = ResolveType(element, name);
            }
            return decl;
        }

        #region ResolverDeclarationsCache
        /// <summary>
        /// Caches name lookups per scope, keyed first by scope element and then by name, with case
        /// sensitivity chosen on each lookup.
        /// </summary>
        class ResolverDeclarationsCache {
            Hashtable _Cache;

            public ResolverDeclarationsCache() {
                _Cache = new Hashtable();
            }

            bool GetDeclarations(Hashtable cache, IElement scope, string name, bool ignoreCase, out IElementCollection declarations) {
                declarations = null;
                object data = cache[scope];
                HybridObjectStorage store = null;
                if(data != null) {
                    store = (HybridObjectStorage)data;
                    if(name != null && store.Contains(name, ignoreCase)) {
                        declarations = (IElementCollection)store.Get(name, ignoreCase);
                        return true;
                    }
                }
                return false;
            }
            void PutDeclarations(Hashtable cache, IElement scope, string name, IElementCollection declarations) {
                object data = cache[scope];
                HybridObjectStorage store = null;
                if(data != null)
                    store = (HybridObjectStorage)data;
                if(store == null) {
                    store = new HybridObjectStorage();
                    cache.Add(scope, store);
                }
                // A null name creates the scope's store but adds no entry.
                if(name != null)
                    store.Add(name, declarations);
            }
            /// <summary>
            /// The scope is the enclosing type, else the namespace, else the file when it is a XAML
            /// file; with no scope nothing is read or stored.
            /// </summary>
            IElement GetScope(IElement start) {
                IElement scope = start.ParentType;
                if(scope == null)
                    scope = start.ParentNamespace;
                if(scope == null && start.FirstFile != null && start.FirstFile.FullName.ToLower().EndsWith("xaml"))
                    scope = start.FirstFile;
                return scope;
            }
            public bool GetDeclarations(IElement start, string name, bool ignoreCase, out IElementCollection declarations) {
                declarations = null;
                IElement scope = GetScope(start);
                if(scope == null)
                    return false;
                return GetDeclarations(_Cache, scope, name, ignoreCase, out declarations);
            }
            public void PutDeclarations(IElement start, string name, IElementCollection declarations) {
                IElement scope = GetScope(start);
                if(scope == null)
                    return;
                PutDeclarations(_Cache, scope, name, declarations);
            }
            public void Clear() {
                if(_Cache != null)
                    _Cache.Clear();
                _Cache = null;
            }
        }
        #endregion
        #region LocalDeclarationCache
        /// <summary>
        /// Groups locals by signature; several locals can share a name in different blocks.
        /// </summary>
        class LocalDeclarationCache {
            Hashtable _Locals;
            public LocalDeclarationCache(IElementCollection locals, bool isCaseSensetive) {
                // Key comparison follows the language's case sensitivity.
                _Locals = HashtableUtils.CreateHashtable(isCaseSensetive);
                if(locals == null || locals.Count == 0)
                    return;
                foreach(IElement element in locals) {
                    string signature = LiteModelUtils.GetSignaturePart(element);
                    if(signature != null) {
                        IElementCollection sm = null;
                        if(_Locals.ContainsKey(signature)) {
                            sm = _Locals[signature] as IElementCollection;
                        } else {
                            sm = new IElementCollection();
                            _Locals.Add(signature, sm);
                        }
                        sm.Add(element);
                    }
                }
            }
            /// <summary>
            /// Compares only the first name range; an element without name ranges is never treated
            /// as declared after.
            /// </summary>
            bool StartsAfter(IElement declaration, IElement element) {
                if(declaration == null || element == null)
                    return false;
                if(declaration.NameRanges == null || declaration.NameRanges.Count == 0)
                    return false;
                if(element.NameRanges == null || element.NameRanges.Count == 0)
                    return false;
                TextRange decrange = declaration.NameRanges[0];
                TextRange elrange = element.NameRanges[0];
                SourcePoint decstart = (SourcePoint)decrange.Start;
                SourcePoint elstart = (SourcePoint)elrange.Start;
                return decstart > elstart;
            }
            /// <summary>
            /// A missing name gives a new empty collection, never null.
            /// </summary>
            IElementCollection GetLocals(string name) {
                IElementCollection coll = new IElementCollection();
                if(!_Locals.ContainsKey(name))
                    return coll;
                return _Locals[name] as IElementCollection;
            }
            public IElement FindDeclaration(IElement start, string name) {
                IElementCollection loc = GetLocals(name);
                if(loc == null || loc.Count == 0)
                    return null;
                int count = loc.Count;
                // Scans from the last collected local backwards, so later declarations of the same
                // name win; declarations starting after the use point are skipped, and a candidate
                // counts only if the use point lies inside its parent.
                for(int i = count - 1; i >= 0; i--) {
                    IElement elem = loc[i];
                    if(StartsAfter(elem, start))
                        continue;
                    IElement parent = SourceModelUtils.GetParent(elem);
                    if(parent != null && start.IsParentedBy(parent))
                        return elem;
                }
                return null;
            }
        }
        #endregion
        #region OptionalParametersCountComparer
        /// <summary>
        /// Orders by optional parameter count, fewest first; an element with no optional parameter
        /// collection sorts before any with one.
        /// </summary>
        class OptionalParametersCountComparer : IComparer {
            public static readonly OptionalParametersCountComparer Default = new OptionalParametersCountComparer();

            #region IComparer Members
            public int Compare(object x, object y) {
                IElementCollection prms1 = ParametersHelper.GetOptionalParameters(x as IWithParameters);
                IElementCollection prms2 = ParametersHelper.GetOptionalParameters(y as IWithParameters);
                if(prms1 == null && prms2 == null)
                    return 0;
                if(prms1 == null)
                    return -1;
                if(prms2 == null)
                    return 1;
                return Comparer.DefaultInvariant.Compare(prms1.Count, prms2.Count);
            }
            #endregion
        }
        #endregion

        #region Utility

        /// <summary>
        /// Empty or null parts are skipped and access operators are replaced in each part:
        /// ("System", "", "Text") gives "System.Text". A single part is returned unchanged, without
        /// that replacement.
        /// </summary>
        public static string GetFullName(params string[] parts) {
            if(parts == null || parts.Length == 0)
                return String.Empty;
            if(parts.Length == 1)
                return parts[0];
            StringBuilder res = new StringBuilder();
            string part = parts[0];
            if(part != null && part.Length > 0) {
                res.Append(SourceModelUtils.ReplaceAccessOperators(part));
            }
            for(int i = 1, n = parts.Length; i < n; i++) {
                part = parts[i];
                if(part != null && part.Length > 0) {
                    res.Append(".");
                    res.Append(SourceModelUtils.ReplaceAccessOperators(part));
                }
            }
            return res.ToString();
        }
        /// <summary>
        /// Matches on the file name without extension, ignoring case, and returns the first match.
        /// </summary>
        private static ISourceFile FindFile(IProjectElement project, string name) {
            ISourceFileCollection files = project.GetAllFiles();
            if(files == null)
                return null;
            for(int i = files.Count, j = 0; j < i; j++) {
                ISourceFile file = files[j];
                string fileNameWithExt = System.IO.Path.GetFileNameWithoutExtension(file.Name);
                if(String.Compare(fileNameWithExt, name, true) == 0)
                    return file;
            }
            return null;
        }
        /// <summary>
        /// True when a string argument, once trimmed, starts with the value followed by a comma:
        /// "Foo" matches " Foo, X" but neither "Foo" alone nor "FooBar, X".
        /// </summary>
        private static bool HasArgument(IAttributeElement attr, string value) {
            if(attr == null || attr.Arguments == null || string.IsNullOrEmpty(value))
                return false;
            for(int i = attr.Arguments.Count, j = 0; j < i; j++) {
                IPrimitiveExpression primitive = attr.Arguments[j] as IPrimitiveExpression;
                if(primitive != null && primitive.Value != null && primitive.PrimitiveType == PrimitiveType.String) {
                    string s = (string)primitive.Value;
                    s = s.Trim();
                    if(s.StartsWith(value + ","))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Namespaces and elements of the same project are always visible; otherwise only members
        /// that are public, published or protected, or internal with internals visible to the
        /// project.
        /// </summary>
        public static bool IsVisibleFromImports(IProjectElement project, IElement element) {
            if(element == null)
                return false;

            if(element is INamespaceElement)
                return true;

            if(element.Project != null && element.Project == project)
                return true;

            if(element is IMemberElement) {
                IMemberElement member = (IMemberElement)element;
                return member.Visibility == MemberVisibility.Public ||
                member.Visibility == MemberVisibility.Published ||
                member.Visibility == MemberVisibility.Protected ||
                (member.Visibility == MemberVisibility.Internal && InternalsAreVisibleToProject(element, project));
            }
            return false;
        }
        public static bool SupportsNestedSearch(IElement element) {
            if(element == null)
                return false;
            // Without a language service nested search is allowed.
            if(ParserServices.LanguageService == null)
                return true;
            return !(element is INamespaceElement) || ParserServices.LanguageService.SupportsNestedNamespaceSearch();
        }
        /// <summary>
        /// True only for a reference that is not part of a namespace reference and not nested in
        /// another reference.
        /// </summary>
        public static bool CheckSkipNamespaces(IElement element) {
            if(element == null)
                return false;

            IReferenceExpression refe = element as IReferenceExpression;
            if(refe == null)
                return false;

            if(refe.Parent is INamespaceReference)
                return false;

            IReferenceExpression parentRefe = refe.Parent as IReferenceExpression;
            return parentRefe == null;
        }
        /// <summary>
        /// True only when the reference is the qualifier of a method reference.
        /// </summary>
        public static bool CheckTypesFirst(IElement element) {
            if(element == null)
                return false;

            IReferenceExpression refe = element as IReferenceExpression;
            if(refe == null)
                return false;

            if(refe.Parent is INamespaceReference)
                return false;

            IReferenceExpression parentRefe = refe.Parent as IReferenceExpression;
            return parentRefe is IMethodReferenceExpression;
        }
        #endregion
        public SourceTreeResolverOptions Options {
            get { return _Options; }
        }
        public ISourceModelService SourceModelService {
            get { return _SourceModelService; }
        }
        public ILanguageService LanguageService {
            get { return _LanguageService; }
        }
        /// <summary>
        /// Held weakly so the resolver does not keep a closed project alive.
        /// </summary>
        public void SetActiveProject(IProjectElement project) {
            _ActiveProject = new WeakReference(project);
        }
    }
}
