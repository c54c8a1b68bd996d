/*
 * Builds code-model trees that declare a missing type from the element under the caret, or a
 * descendant, implementor or base class of an existing type, turns them into code text, and works
 * out where that text should be inserted. GetTypeDeclarationCode is the main entry point. It gets
 * the active language's element builder, adds a class, struct, interface, enum or delegate to it,
 * and fills that node through private helpers: constructors, properties, generic parameters,
 * ancestors and member bodies that either throw or call the base member. GetInsertionPoint picks
 * the insertion position separately for each kind of declaration. Text commands are placed in
 * names and snippet code so that inserted code gets a caret position, links or a final target. All
 * members are static and share no state.
 */
namespace Code_Declare {
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.ZenmeRix.Constants;

    // Code helper class
    internal sealed class CodeHelper {
        /// <summary>
        /// Private so the class cannot be instantiated; every member is static.
        /// </summary>
        private CodeHelper() {
        }

        /// <summary>
        /// Builds the statement `base.memberName = value`, which becomes the body of a set accessor
        /// in an override; `value` is the setter's implicit parameter.
        /// </summary>
        private static LanguageElement BuildAssignmentToBaseElementReference(string memberName) {
            BaseReferenceExpression baseReference = new BaseReferenceExpression();
            Assignment assignment = new Assignment();
            assignment.LeftSide = new QualifiedElementReference(baseReference, memberName, SourceRange.Empty);
            assignment.Expression = new ElementReferenceExpression("value");
            return assignment;
        }

        /// <summary>
        /// Builds a call to the base version of a method and passes each parameter by name. When
        /// needReturn is true the result is an expression, so the caller can wrap it in a Return;
        /// otherwise it is a statement. For example, a non-void Foo(int a, string b) yields the
        /// expression base.Foo(a, b).
        /// </summary>
        private static LanguageElement BuildBaseMethodCallReference(Method method, bool needReturn) {
            BaseReferenceExpression baseReference = new BaseReferenceExpression();
            LanguageElement node;
            if (needReturn)
                node = new MethodCallExpression(new MethodReferenceExpression(baseReference, method.Name, SourceRange.Empty));
            else {
                node = new MethodCall();
                ((MethodCall)node).Qualifier = new MethodReferenceExpression(baseReference, method.Name, SourceRange.Empty);
            }
            node.Name = method.Name;

            // Arguments are plain snippet expressions holding parameter names, in declaration
            // order, so only the names appear in the generated call.
            foreach (LanguageElement param in method.Parameters) {
                if (node is MethodCallExpression)
                    ((MethodCallExpression)node).AddArgument(new SnippetExpression(param.Name));
                else if (node is MethodCall)
                    ((MethodCall)node).AddArgument(new SnippetExpression(param.Name));
            }
            return node;
        }

        /// <summary>
        /// Builds `return base.memberName;` for the get accessor of an overriding property.
        /// </summary>
        private static LanguageElement BuildReturnBaseElementReference(string memberName) {
            BaseReferenceExpression baseReference = new BaseReferenceExpression();
            Expression expression = new QualifiedElementReference(baseReference, memberName, SourceRange.Empty);
            return new Return(expression);
        }

        /// <summary>
        /// Replaces the body of a cloned virtual member with delegation to the base member. A
        /// method's whole body becomes the single call or return. For other members only the first
        /// two child nodes are checked as accessors: a Get receives `return base.X;` and a Set
        /// receives `base.X = value;`. Child nodes of any other kind are left as they were cloned.
        /// A null clone is ignored.
        /// </summary>
        private static void AddBaseMemberCallNode(Member clone) {
            if (clone == null)
                return;

            bool needReturn;
            LanguageElement node;
            if (clone is Method) {
                // Any method type other than Void counts as returning a value, and its base call
                // is wrapped in a Return.
                needReturn = ((Method)clone).MethodType != MethodTypeEnum.Void;
                node = BuildBaseMethodCallReference((Method)clone, needReturn);
                if (needReturn)
                    node = new Return((Expression)node);
                // The cloned body still holds the base member's statements, so it is cleared
                // before the delegating node is added.
                ClearNodes(clone);
                clone.AddNode(node);
            }
            else {
                // A getter and a setter may come in either order, so both positions are tested for
                // both accessor kinds below.
                LanguageElement firstNode = clone.NodeCount > 0 ? (LanguageElement)clone.Nodes[0] : null;
                LanguageElement secondNode = clone.NodeCount > 1 ? (LanguageElement)clone.Nodes[1] : null;
                if (firstNode is Get) {
                    ClearNodes(firstNode);
                    firstNode.AddNode(BuildReturnBaseElementReference(clone.Name));
                }
                if (secondNode is Get) {
                    ClearNodes(secondNode);
                    secondNode.AddNode(BuildReturnBaseElementReference(clone.Name));
                }
                if (firstNode is Set) {
                    ClearNodes(firstNode);
                    firstNode.AddNode(BuildAssignmentToBaseElementReference(clone.Name));
                }
                if (secondNode is Set) {
                    ClearNodes(secondNode);
                    secondNode.AddNode(BuildAssignmentToBaseElementReference(clone.Name));
                }
            }
        }

        /// <summary>
        /// Appends a snippet holding only the caret command and a line break, so after insertion
        /// the caret lands inside the new empty body. A null parent is ignored.
        /// </summary>
        private static void AddCaretNodeInside(LanguageElement parent) {
            if (parent == null)
                return;

            parent.AddNode(new SnippetCodeElement(TextCommands.Caret + "\r\n"));
        }

        /// <summary>
        /// Adds an enum element named after the given node, with the caret in front of it. For a
        /// reference such as Color.Red, where Color is being declared, the new enum gets the
        /// element Red.
        /// </summary>
        private static void AddEnumElementNode(LanguageElement parent, LanguageElement node) {
            if (parent == null || node == null)
                return;

            parent.AddNode(new SnippetCodeElement(TextCommands.Caret + node.Name + "\r\n"));
        }

        /// <summary>
        /// Only C++ gets an explicit `public` visibility section. It is added before the other
        /// members so that members added later fall under it. In every other language the type is
        /// left unchanged.
        /// </summary>
        private static void AddMemberVisibilitySpecifier(LanguageElement type) {
            if (!SolriNex.Language.IsCPlusPlus)
                return;

            MemberVisibilitySpecifier specifier = new MemberVisibilitySpecifier();
            specifier.MemberVisibility = MemberVisibility.Public;
            specifier.Name = "public";

            type.AddNode(specifier);
        }

        /// <summary>
        /// When the active reference sits in an object creation with an initializer, such as new
        /// Point { X = 1, Y = 2 }, each member initializer becomes a public auto-implemented
        /// property on the new type. Initializer entries that are not member initializers are
        /// skipped.
        /// </summary>
        private static void AddObjectInitializerProperties(LanguageElement type, LanguageElement activeRef) {
            ObjectInitializerExpression initializer = GetObjectInitializerFromRefernce(activeRef);
            if (initializer == null)
                return;

            foreach (Expression exp in initializer.Initializers) {
                if (exp is MemberInitializerExpression) {
                    MemberInitializerExpression memberInitializer = (MemberInitializerExpression)exp;
                    AddTypePropertyFromObjectInitializer(type, memberInitializer);
                }
            }
        }

        /// <summary>
        /// Pairs constructor parameters with generated properties by index and adds one assignment
        /// per pair. When either argument is null, or the counts differ, nothing is added.
        /// </summary>
        private static void AddPropertiesInitialization(Method method, LanguageElementCollection properties) {
            if (method == null || properties == null)
                return;
            if (method.ParameterCount != properties.Count)
                return;
            ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();

            for (int i = 0; i < method.ParameterCount; i++) {
                Param param = method.Parameters[i] as Param;
                LanguageElement property = properties[i];

                string paramName = param.Name;
                string propName = property.Name;
                // The parameter is renamed in place so that its clear name is wrapped in a link
                // command. The right side of the assignment below is wrapped in the same kind of
                // link, which ties both occurrences together in the inserted code.
                method.Parameters[i].Name = InjectLinkTextCommand(paramName);
                paramName = GetClearName(paramName);

                object left;
                // When the parameter and the property share a name, the target is qualified with
                // `this.` so the statement does not assign the parameter to itself. For example,
                // parameter `name` and property `name` give `this.name = name`. When the names
                // differ, the bare property name is enough.
                if (paramName == propName)
                    left = new QualifiedElementReference(new ThisReferenceExpression(), propName, SourceRange.Empty);
                else
                    left = propName;

                Assignment assignment = builder.BuildAssignment(left, TextCommands.Link(paramName));

                method.AddNode(assignment);
            }
        }
        /// <summary>
        /// Replaces a member's body with a throw statement. A method loses its whole body. For a
        /// property or event, each of its first two child nodes is cleared and gets the throw. A
        /// property with no child nodes gets a new set accessor, unless it is read-only, and then a
        /// get accessor, each holding the throw. An event with no accessors is left as it is.
        /// </summary>
        private static void AddThrowStatementNode(LanguageElement element) {
            LanguageElement throwStmt = GetThrowStatement();

            if (element is Method) {
                ClearNodes(element);
                element.AddNode(throwStmt);
                return;
            }
            if (element is Property || element is Event) {
                LanguageElement firstNode, secondNode;
                firstNode = element.NodeCount > 0 ? (LanguageElement)element.Nodes[0] : null;
                secondNode = element.NodeCount > 1 ? (LanguageElement)element.Nodes[1] : null;

                if (firstNode != null) {
                    ClearNodes(firstNode);
                    firstNode.AddNode(throwStmt);
                }
                if (secondNode != null) {
                    ClearNodes(secondNode);
                    secondNode.AddNode(throwStmt);
                }
                if (firstNode == null && secondNode == null && element is Property) {
                    if (!((Property)element).IsReadOnly) {
                        Set set = new Set();
                        set.AddNode(throwStmt);
                        element.AddNode(set);
                    }
                    Get get = new Get();
                    get.AddNode(throwStmt);
                    element.AddNode(get);
                }
            }
        }

        /// <summary>
        /// Adds a public constructor to the new type. Its name comes from the active element, or,
        /// when there is no active element, from the type name with the caret and block-anchor
        /// commands removed. Its parameters are copied from the arguments of the object creation
        /// around the active element. For ClassWithProperties it also adds a matching property for
        /// each parameter, and the constructor assigns them. A null type is ignored.
        /// </summary>
        private static void AddTypeConstructor(LanguageElement type, LanguageElement active, DeclareObject declareObject) {
            if (type == null)
                return;

            string ctorName;
            if (active != null)
                ctorName = active.Name;
            else {
                ctorName = type.Name;
                ctorName = ctorName.Replace(TextCommands.Caret, string.Empty);
                ctorName = ctorName.Replace(TextCommands.BlockAnchor, string.Empty);
            }

            Method ctor = new Method(ctorName);

            ctor.MethodType = MethodTypeEnum.Constructor;
            ctor.Visibility = MemberVisibility.Public;
            // Outside C++, a struct constructor starts out static. The flag is cleared below once
            // arguments are found, so only a struct constructor with parameters becomes an
            // instance constructor.
            if (type is Struct && !SolriNex.Language.IsCPlusPlus)
                ctor.IsStatic = true;

            bool hasParams = false;
            ObjectCreationExpression objCreation = GetObjectCreationExpression(active);
            if (objCreation != null) {
                ExpressionCollection coll = GetArgumentsCollection(objCreation);
                if (coll != null && coll.Count > 0) {
                    if (type is Struct)
                        ctor.IsStatic = false;
                    hasParams = true;
                    SourceFile sourceFile = SolriNex.Source.ActiveSourceFile;
                    SolriNex.CodeMod.AddMethodParameters(sourceFile, ctor, objCreation, true);
                }
            }
            // Properties are generated only for ClassWithProperties and only when parameters were
            // added. Every other declare object, including StructWithProperties, skips this step.
            LanguageElementCollection properties = null;
            if (declareObject == DeclareObject.ClassWithProperties) {
                if (hasParams)
                    properties = GeneratePropertiesForArguments(ctor);
            }
            // There are three possible bodies: property assignments; a final-target marker when
            // there are parameters but no properties; or a caret when there are no parameters.
            if (properties != null && properties.Count > 0)
                AddPropertiesInitialization(ctor, properties);
            else if (hasParams)
                ctor.AddNode(new SnippetCodeElement(TextCommands.FinalTarget + "\r\n"));
            else {
                string code;
                // Descendant types already carry the caret in their name, so their constructor
                // body gets only a line break and a single caret remains in the code.
                if (type.Name.Contains(TextCommands.Caret))
                    code = "\r\n";
                else
                    code = TextCommands.Caret + "\r\n";
                ctor.AddNode(new SnippetCodeElement(code));
            }
            type.AddNode(ctor);

            // The properties are added after the constructor, so they follow it in the generated
            // code. When properties is null, AddTypeProperties does nothing.
            if (declareObject == DeclareObject.ClassWithProperties)
                AddTypeProperties(type, properties);
        }

        /// <summary>
        /// Gives the new type generic parameters that match the active element. For a type
        /// reference, each type argument that resolves to a type parameter keeps its name, and
        /// every other argument gets a numbered name. For example, Foo&lt;T, int, string&gt; inside
        /// a generic method with T gives Foo&lt;T, U1, U2&gt;. For an active type declaration, its
        /// generic modifier is cloned, so a descendant has the same type parameters.
        /// </summary>
        private static void AddTypeGenericArguments(LanguageElement type, LanguageElement active) {
            if (!(type is TypeDeclaration))
                return;
            if (active is TypeReferenceExpression) {
                TypeReferenceExpression typeRef = active as TypeReferenceExpression;
                if (typeRef.TypeArguments.Count > 0) {
                    int letterCode = 1;
                    TypeParameterCollection parameters = new TypeParameterCollection();
                    foreach (TypeReferenceExpression arg in typeRef.TypeArguments) {
                        IElement argType = arg.GetDeclaration(false);
                        if (argType is ITypeParameter)
                            parameters.Add(new TypeParameter(arg.Name));
                        else
                            parameters.Add(new TypeParameter("U" + letterCode++));
                    }
                    GenericModifier modifier = new GenericModifier(parameters);
                    ((TypeDeclaration)type).SetGenericModifier(modifier);
                }
            }
            else if (active is TypeDeclaration && ((TypeDeclaration)active).GenericModifier != null) {
                GenericModifier modifier = ((TypeDeclaration)active).GenericModifier.Clone() as GenericModifier;
                ((TypeDeclaration)type).SetGenericModifier(modifier);
            }
        }

        /// <summary>
        /// For descendant and implementor declarations, collects the members of the active type
        /// that need an implementation and appends one for each. A member that has a doc comment
        /// gets that comment as an XML snippet placed just before it.
        /// </summary>
        private static void AddTypeMemberImplementations(LanguageElement type, LanguageElement active, DeclareObject declareObject) {
            if (!(type is TypeDeclaration))
                return;
            if (!(active is TypeDeclaration))
                return;

            // Virtual members are included only for DescendantVirtual; abstract members and
            // interface members are included for every descendant kind.
            bool includeVirtualMembers = declareObject == DeclareObject.DescendantVirtual;
            LanguageElementCollection membersToDeclare = new LanguageElementCollection();
            foreach (Member member in (active as TypeDeclaration).AllMembers) {
                if (CanImplementMember(member, active, includeVirtualMembers))
                    membersToDeclare.Add(member);
            }

            // These two flags decide how ImplementMember names each implementation, what
            // visibility it gets, and whether it gets an implements expression.
            bool isInterfaceMember = active is Interface;
            bool isExplicitImplementation = declareObject == DeclareObject.ImplementorExplicit;
            foreach (Member member in membersToDeclare) {
                Member implementation = ImplementMember(active as TypeDeclaration, member, isInterfaceMember, isExplicitImplementation);
                if (implementation.DocComment != null)
                    type.AddNode(new SnippetCodeElement(SolriNex.Language.GenerateXmlCode(implementation.DocComment)));
                type.AddNode(implementation);
            }
        }

        /// <summary>
        /// Sets the active type as the new type's ancestor. The active type's type parameters are
        /// passed on as type arguments, so Base&lt;T&gt; yields an ancestor reference
        /// Base&lt;T&gt;. In C++ the reference is marked as a public ancestor.
        /// </summary>
        private static void AddTypePrimaryAncestor(LanguageElement type, LanguageElement active) {
            if (!(type is TypeDeclaration))
                return;
            if (!(active is TypeDeclaration))
                return;

            TypeReferenceExpression typeRef;
            if (SolriNex.Language.IsCPlusPlus) {
                typeRef = new AncestorTypeReference(active.Name);
                ((AncestorTypeReference)typeRef).AncestorVisibility = AncestorVisibilityType.Public;
            }
            else
                typeRef = new TypeReferenceExpression(active.Name);

            GenericModifier modifier = ((TypeDeclaration)active).GenericModifier;
            if (modifier != null) {
                foreach (TypeParameter parameter in modifier.TypeParameters)
                    typeRef.TypeArguments.Add(new TypeReferenceExpression(parameter.Name));
            }

            // In Basic an interface goes into the secondary ancestor list rather than the primary
            // one; in every other case the active type becomes the primary ancestor.
            if (SolriNex.Language.IsBasic && (active is Interface))
                ((TypeDeclaration)type).SecondaryAncestorTypes.Add(typeRef);
            else
                ((TypeDeclaration)type).PrimaryAncestorType = typeRef;
        }

        /// <summary>
        /// Appends the given properties in order; a null type or a null collection is ignored.
        /// </summary>
        private static void AddTypeProperties(LanguageElement type, LanguageElementCollection properties) {
            if (type == null || properties == null)
                return;

            foreach (LanguageElement property in properties)
                type.AddNode(property);
        }

        /// <summary>
        /// The property's type is taken from the type of the initializer's value. The namespace is
        /// stripped, and a built-in type is replaced by the language's simple name for it. For
        /// example, a value typed System.Int32 becomes Int32 and then the language's simple name
        /// for that type. The property is public and auto-implemented.
        /// </summary>
        private static void AddTypePropertyFromObjectInitializer(LanguageElement type, MemberInitializerExpression memberInitializer) {
            if (type == null || memberInitializer == null)
                return;
            ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
            string typeRef = SolriNex.CodeMod.GetElementType(memberInitializer);
            typeRef = SolriNex.Source.StripNamespace(typeRef);
            if (SolriNex.Language.IsBuiltInType(typeRef))
                typeRef = SolriNex.Language.GetSimpleTypeName(typeRef);
            Property prop = builder.BuildProperty(typeRef, memberInitializer.Name, new Get(), new Set());
            prop.IsAutoImplemented = true;
            prop.Visibility = MemberVisibility.Public;

            type.AddNode(prop);
        }

        /// <summary>
        /// Decides which members of the active type need an implementation. Every member of an
        /// interface qualifies. In a class, abstract members always qualify, and virtual members
        /// qualify only when includeVirtualMembers is set. A null member or type never qualifies.
        /// </summary>
        private static bool CanImplementMember(Member member, LanguageElement activeType, bool includeVirtualMembers) {
            if (member == null || activeType == null)
                return false;

            if (activeType is Interface)
                return true;

            if (member.IsAbstract)
                return true;
            if (member.IsVirtual)
                if (includeVirtualMembers)
                    return true;

            return false;
        }

        /// <summary>
        /// Null-tolerant helper that removes all child nodes of an element.
        /// </summary>
        private static void ClearNodes(LanguageElement element) {
            if (element != null)
                element.Nodes.Clear();
        }

        /// <summary>
        /// Builds a public auto-implemented property for each constructor parameter, with the
        /// parameter's type. The property's name comes from the "PropertyNameFromParam" string
        /// formatted with the parameter's clear name. The result is empty for a null method, for
        /// host versions older than the one checked, and for every language but C#. An empty result
        /// makes AddTypeConstructor fall back to a plain constructor body.
        /// </summary>
        private static LanguageElementCollection GeneratePropertiesForArguments(Method method) {
            LanguageElementCollection properties = new LanguageElementCollection();
            if (method == null)
                return properties;
            if (SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2008))
                return properties;
            if (!SolriNex.Language.IsCSharp)
                return properties;

            ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
            foreach (Param param in method.Parameters) {
                string clearParamName = GetClearName(param.Name);
                string propName = SolriNex.Strings.Get("PropertyNameFromParam", clearParamName);
                Property prop = builder.BuildProperty(param.MemberType, propName, new Get(), new Set());
                prop.IsAutoImplemented = true;
                prop.Visibility = MemberVisibility.Public;
                // The parameter's type reference is cloned, so the property gets its own node
                // rather than sharing the parameter's.
                prop.MemberTypeReference = param.MemberTypeReference.Clone() as TypeReferenceExpression;
                properties.Add(prop);
            }
            return properties;
        }

        /// <summary>
        /// Strips preview tags and the caret, then keeps the text after the first text command end and before the
        /// next text command begin, leaving the bare name.
        /// </summary>
        private static string GetClearName(string name) {
            // A null or empty name gives an empty string. A name without text-command markers
            // comes back with only the preview tags and the caret removed.
            string result = string.Empty;
            if (string.IsNullOrEmpty(name))
                return result;
            result = name;
            SolriNex.StrUtil.RemoveTagsForPreview(ref result);
            result = result.Replace(TextCommands.Caret, string.Empty);
            // Keeps everything after the first end marker, then cuts the text at the next begin
            // marker; what remains is the name that sits between them.
            int pos = result.IndexOf(SolriNex.Constants.TextCommandEnd);
            if (pos >= 0)
                result = result.Substring(pos + 1);
            pos = result.IndexOf(SolriNex.Constants.TextCommandBegin);
            if (pos >= 0)
                result = result.Remove(pos);
            return result;
        }

        /// <summary>
        /// Finds the return type for a new delegate from the anonymous method assigned to the
        /// variable that directly contains the active element. The last node of the body is used:
        /// for a Return its expression, otherwise the node itself when it is an expression, as in
        /// an expression-bodied lambda. When no type can be found, the result is null and the
        /// delegate keeps its default type.
        /// </summary>
        private static TypeReferenceExpression GetDelegateDefinitionType(LanguageElement active) {
            if (active == null)
                return null;
            // Only the direct parent is checked here, while GetDelegateParameters searches every
            // ancestor for the initialized variable.
            InitializedVariable initVar = active.Parent as InitializedVariable;
            if (initVar == null)
                return null;
            AnonymousMethodExpression anonymousMethod = initVar.Expression as AnonymousMethodExpression;
            if (anonymousMethod == null)
                return null;
            int nodeCount = anonymousMethod.NodeCount;
            if (nodeCount == 0)
                return null;
            Expression expression = null;
            LanguageElement node = anonymousMethod.Nodes[nodeCount - 1] as LanguageElement;
            if (node is Return)
                expression = (node as Return).Expression;
            else
                expression = node as Expression;
            if (expression == null)
                return null;
            return GetExpressionTypeAsTypeReference(active.FileNode, expression);
        }

        /// <summary>
        /// Resolves an expression's type and returns it as a type reference simplified for the
        /// given file. A null file or a null expression gives the object type reference, and a type
        /// that cannot be resolved gives null.
        /// </summary>
        private static TypeReferenceExpression GetExpressionTypeAsTypeReference(SourceFile sourceFile, Expression exp) {
            if (sourceFile == null || exp == null)
                return SolriNex.Language.GetObjectTypeReferenceExpression();
            IElement resultingType = SolriNex.Refactoring.GetExpressionType(exp);
            if (resultingType == null)
                return null;
            TypeReferenceExpression typeReference = SourceModelUtils.CreateTypeReferenceExpression(resultingType);
            return SourceModelUtils.SimplifyTypeReference(sourceFile, typeReference);
        }

        /// <summary>
        /// Infers the type of an implicitly typed lambda parameter. It finds the first reference to
        /// the parameter that has a parent and returns the type of that parent expression. When
        /// there are no such references, or on null input, the object type is returned.
        /// </summary>
        private static TypeReferenceExpression GetLambdaImplicitParamType(SourceFile fileNode, Param param) {
            TypeReferenceExpression objectTypeReference = SolriNex.Language.GetObjectTypeReferenceExpression();
            if (fileNode == null || param == null)
                return objectTypeReference;
            IElementCollection refs = param.FindAllReferences();
            if (refs == null || refs.Count == 0)
                return objectTypeReference;
            foreach (IElement reference in refs) {
                IElement parentElement = reference.Parent;
                if (parentElement != null) {
                    Expression exp = parentElement.ToLanguageElement() as Expression;
                    return GetExpressionTypeAsTypeReference(fileNode, exp);
                }
            }
            return objectTypeReference;
        }

        /// <summary>
        /// Collects the parameters of a new delegate from the anonymous method that initializes the
        /// variable containing the active element. For a lambda, each parameter is cloned, and each
        /// implicitly typed one is rebuilt as an explicitly typed Param using its inferred type.
        /// For a non-lambda anonymous method, its own Parameters collection is returned, not a
        /// copy. When nothing is found, the result is an empty collection.
        /// </summary>
        private static LanguageElementCollection GetDelegateParameters(LanguageElement active) {
            LanguageElementCollection parameters = new LanguageElementCollection();
            if (active == null)
                return parameters;
            InitializedVariable initializedVariable = active.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;
            if (initializedVariable == null)
                return parameters;
            AnonymousMethodExpression anonymousMethod = initializedVariable.Expression as AnonymousMethodExpression;
            if (anonymousMethod == null)
                return parameters;
            if (anonymousMethod is LambdaExpression) {
                foreach (Param param in anonymousMethod.Parameters) {
                    Param newParam = param.Clone() as Param;
                    if (param is LambdaImplicitlyTypedParam) {
                        TypeReferenceExpression typeRef = GetLambdaImplicitParamType(active.FileNode, param);
                        string typeRefStr = SolriNex.Language.GenerateExpressionCode(typeRef);
                        newParam = new Param(typeRefStr, param.Name);
                    }
                    parameters.Add(newParam);
                }
                return parameters;
            }

            return anonymousMethod.Parameters;
        }

        /// <summary>
        /// Builds the name for the generated type. Only the characters valid as trailing identifier
        /// characters are kept, and a suffix is added by kind. For example, Shape gives ShapeBase
        /// for BaseClass, ShapeDescendant for a class, and IShapeImplementer for an interface named
        /// IShape.
        /// </summary>
        private static string GetDescendantTypeName(LanguageElement active, string typeName, DeclareObject declareObject) {
            if (typeName == null)
                return string.Empty;
            string newName = string.Empty;
            foreach (char curChar in typeName) {
                if (SolriNex.Language.IsTrailingIdentifierChar(curChar))
                    newName += curChar;
            }
            if (declareObject == DeclareObject.BaseClass)
                newName += "Base";
            else {
                if (active is Interface)
                    newName += "Implementer";
                else
                    newName += "Descendant";
            }
            return newName;
        }

        /// <summary>
        /// Returns the object creation that initializes the enclosing variable, or failing that an
        /// enclosing object creation. Once an enclosing variable is found, its initializer decides
        /// the result, even when it is not an object creation.
        /// </summary>
        private static ObjectCreationExpression GetObjectCreationExpression(LanguageElement active) {
            if (active == null)
                return null;
            InitializedVariable initVar = active.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;
            if (initVar != null)
                return initVar.Expression as ObjectCreationExpression;
            return active.GetParent(LanguageElementType.ObjectCreationExpression) as ObjectCreationExpression;
        }

        /// <summary>
        /// Only the direct parent is examined: either an object creation, or a variable whose
        /// initializer is an object creation. In each case the object initializer is returned,
        /// which may be null.
        /// </summary>
        private static ObjectInitializerExpression GetObjectInitializerFromRefernce(LanguageElement activeRef) {
            if (activeRef == null)
                return null;

            LanguageElement parent = activeRef.Parent;
            if (parent == null)
                return null;
            if (parent is ObjectCreationExpression)
                return (parent as ObjectCreationExpression).ObjectInitializer;

            if (parent is InitializedVariable) {
                InitializedVariable initVar = (InitializedVariable)parent;
                if (initVar.Expression is ObjectCreationExpression)
                    return (initVar.Expression as ObjectCreationExpression).ObjectInitializer;
            }
            return null;
        }

        /// <summary>
        /// Builds the implementation of one base or interface member from a clone. A prototype
        /// becomes a Method with the same name, type, method type and access specifiers. An
        /// abstract member becomes an override with a throwing body. A virtual member becomes an
        /// override that calls the base member and is returned early, skipping the interface
        /// handling. Interface members get a name and visibility and an implements expression
        /// naming Interface.Member. Every path except the virtual one ends with a throw body.
        /// </summary>
        private static Member ImplementMember(TypeDeclaration active, Member member, bool isInterfaceMember, bool isExplicitImplementation) {
            if (active == null || member == null)
                return null;

            Member newMember = member.Clone() as Member;
            if (member is MethodPrototype) {
                newMember = new Method();
                newMember.Name = member.Name;
                newMember.MemberTypeReference = member.MemberTypeReference;
                ((Method)newMember).MethodType = ((MethodPrototype)member).MethodType;
                newMember.AccessSpecifiers = member.AccessSpecifiers;
            }

            // The doc comment is cloned onto the new member so that AddTypeMemberImplementations
            // can emit it before the implementation.
            if (member.DocComment != null)
                newMember.SetDocComment(member.DocComment.Clone() as XmlDocComment);

            if (member.IsAbstract) {
                newMember.IsAbstract = false;
                newMember.IsOverride = true;
                newMember.IsNew = false;
            }
            else
                if (member.IsVirtual) {
                    newMember.IsVirtual = false;
                    newMember.IsOverride = true;
                    newMember.IsNew = false;
                    AddBaseMemberCallNode(newMember);
                    return newMember;
                }

            if (isInterfaceMember) {
                if (isExplicitImplementation) {
                    // An explicit implementation is named with the interface name, the language's
                    // type access operator and the member name, as in IShape.Draw, and keeps the
                    // default visibility.
                    newMember.Name = active.Name + SolriNex.Language.TypeAccessOperator + newMember.Name;
                    newMember.IsDefaultVisibility = true;
                }
                else
                    newMember.Visibility = MemberVisibility.Public;

                string implementingType = active.Name + SolriNex.Language.TypeAccessOperator + member.Name;
                newMember.AddImplementsExpression(new SnippetExpression(implementingType));
            }

            AddThrowStatementNode(newMember);
            return newMember;
        }

        /// <summary>
        /// Finds the segment made of an end marker, the clear name and a begin marker inside the
        /// raw name, and wraps the clear name in a link command. A name without that exact segment
        /// is returned unchanged, and a null or empty name gives an empty string.
        /// </summary>
        private static string InjectLinkTextCommand(string name) {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            string clearName = GetClearName(name);
            string oldText = SolriNex.Constants.TextCommandEnd + clearName + SolriNex.Constants.TextCommandBegin;
            string newText = SolriNex.Constants.TextCommandEnd + TextCommands.Link(clearName) + SolriNex.Constants.TextCommandBegin;
            return name.Replace(oldText, newText);
        }

        #region Public methods

        /// <summary>
        /// Collects every element reference, within the nearest enclosing method or accessor, whose
        /// name exactly matches the element's name. The element itself is included when it is one
        /// of those references. Null input, or no references found, gives an empty collection.
        /// </summary>
        public static LanguageElementCollection FindAllElementReferencesByName(LanguageElement element) {
            LanguageElementCollection collection = new LanguageElementCollection();
            if (element == null)
                return collection;

            string oldName = element.Name;

            LanguageElement parent = element.GetParentMethodOrAccessor();
            LanguageElementCollection allReferences = SolriNex.Refactoring.FindAllLanguageElements(parent, LanguageElementType.ElementReferenceExpression);
            if (allReferences == null)
                return collection;

            foreach (LanguageElement reference in allReferences) {
                if (reference.Name == oldName)
                    collection.Add(reference);
            }

            return collection;
        }

        public static string GenerateCode(LanguageElement element) {
            return GenerateCode(element, true);
        }

        /// <summary>
        /// When removeLineTerminator is true, only the last line terminator of the generated code
        /// is removed. A null element gives an empty string.
        /// </summary>
        public static string GenerateCode(LanguageElement element, bool removeLineTerminator) {
            if (element == null) return string.Empty;
            string code = SolriNex.Language.GenerateElement(element);
            if (removeLineTerminator)
                code = SolriNex.StrUtil.RemoveLastLineTerminator(code);
            return code;
        }

        /// <summary>
        /// Returns null for any element, including null, that does not expose arguments.
        /// </summary>
        public static ExpressionCollection GetArgumentsCollection(LanguageElement element) {
            if (!(element is IHasArguments))
                return null;
            return ((IHasArguments)element).Arguments;
        }

        /// <summary>
        /// Resolves the element's declaration and returns it as a language element, or null when
        /// either step yields nothing.
        /// </summary>
        public static LanguageElement GetDeclaration(LanguageElement element) {
            if (element == null)
                return null;
            IElement declaration = element.GetDeclaration(false);
            if (declaration == null)
                return null;
            return declaration.ToLanguageElement();
        }

        /// <summary>
        /// Convenience overload for callers that have no code text for the Field case to adjust.
        /// </summary>
        public static SourcePoint GetInsertionPoint(LanguageElement element, DeclareObject declareObject) {
            string code = string.Empty;
            return GetInsertionPoint(element, declareObject, ref code);
        }

        /// <summary>
        /// Works out where the generated declaration should go, by kind. A null element, or an
        /// unknown kind, gives SourcePoint.Empty. For the Field case, the code text passed by
        /// reference may be rewritten to match the chosen position.
        /// </summary>
        public static SourcePoint GetInsertionPoint(LanguageElement element, DeclareObject declareObject, ref string code) {
            if (element == null)
                return SourcePoint.Empty;

            switch (declareObject) {
                case DeclareObject.Delegate:
                case DeclareObject.Class:
                case DeclareObject.ClassWithProperties:
                case DeclareObject.Struct:
                case DeclareObject.StructWithProperties:
                case DeclareObject.Interface:
                case DeclareObject.Enum:
                case DeclareObject.Type:
                    // Types are inserted before the enclosing type. Failing that, they go before
                    // the enclosing method, property or event, and failing both, at the start of
                    // the enclosing namespace's code block. With no namespace either, the result
                    // is an empty point.
                    LanguageElement typeDecl = element.GetParentTypeDeclaration();
                    if (typeDecl == null)
                        typeDecl = element as TypeDeclaration;
                    if (typeDecl == null) {
                        LanguageElement memberDecl = element.GetParentMethodOrPropertyOrEvent();
                        if (memberDecl == null) {
                            SourcePoint point = SourcePoint.Empty;
                            Namespace ns = element.GetParentNamespace();
                            if (ns != null)
                                SolriNex.Language.GetCodeBlockStart(ns, ref point);

                            return point;
                        }
                        return memberDecl.GetFullBlockRange().Start;
                    }
                    return typeDecl.GetFullBlockRange().Start;
                case DeclareObject.Descendant:
                case DeclareObject.DescendantVirtual:
                case DeclareObject.Implementor:
                case DeclareObject.ImplementorExplicit:
                case DeclareObject.BaseClass:
                    SourceRange range = element.GetFullBlockRange();
                    // C++ needs a base declared before the classes derived from it. So in C++ a
                    // descendant or implementor goes after the active type's block, and a new base
                    // class goes before it.
                    if (SolriNex.Language.IsCPlusPlus && declareObject != DeclareObject.BaseClass)
                        return range.End;
                    return range.Start;
                // For a local with several references, every adjacent pair of references gives a
                // common parent. The cross point is replaced whenever a new common parent parents
                // the current one, so it widens to enclose all the references. The declaration
                // then goes before the cross point, or before its first child when it is a member
                // or accessor.
                case DeclareObject.Local:
                case DeclareObject.LocalImplicit:
                    LanguageElementCollection refs = FindAllElementReferencesByName(element);
                    if (refs.Count > 1) {
                        LanguageElement crossPoint = null;
                        for (int i = 1; i < refs.Count; i++) {
                            LanguageElement first = refs[i - 1];
                            LanguageElement second = refs[i];
                            LanguageElement commonParent = SolriNex.Source.GetCommonParent(first, second);
                            if (crossPoint == null)
                                crossPoint = commonParent;
                            else {
                                if (commonParent != crossPoint) {
                                    if (commonParent.Parents(crossPoint))
                                        crossPoint = commonParent;
                                }
                            }
                        }

                        if (crossPoint != null) {
                            if (crossPoint is Member || crossPoint is Accessor) {
                                LanguageElement start = crossPoint.Nodes[0] as LanguageElement;
                                return start.Range.Start;
                            }
                            else {
                                if (crossPoint is Statement)
                                    return crossPoint.Range.Start;

                                crossPoint = crossPoint.GetParentStatementOrVariable();
                                if (crossPoint != null)
                                    return crossPoint.Range.Start;
                            }
                        }
                    }

                    // With one reference, or no usable cross point, the declaration goes before
                    // the enclosing statement. It goes before the parent instead when the
                    // statement is a detail node or the parent is a single-line If.
                    LanguageElement statementElement = element.GetParentStatementOrVariable();
                    if (statementElement != null) {
                        LanguageElement parentElement = statementElement.Parent;
                        if (statementElement.IsDetailNode)
                            return parentElement.Range.Start;
                        if (parentElement is If && ((If)parentElement).StartLine == ((If)parentElement).EndLine)
                            return parentElement.Range.Start;
                        // A declaration cannot sit alone in a braceless body. So the loop climbs
                        // out of blocks without delimiters, and steps to the previous sibling for
                        // elements that complete a previous one. The position is the start of that
                        // sibling when a step to a sibling ended the loop, and otherwise the start
                        // of the last parent visited.
                        if (!HasDelimitedBlock(parentElement) && !(parentElement is Case)) {
                            bool passedOneSibling = false;
                            LanguageElement lastParent = parentElement;
                            while (parentElement != null && (!HasDelimitedBlock(parentElement) || parentElement.CompletesPrevious)) {
                                lastParent = parentElement;
                                passedOneSibling = parentElement.CompletesPrevious;
                                parentElement = passedOneSibling ? parentElement.PreviousCodeSibling : parentElement.Parent;
                            }
                            if (parentElement != null)
                                if (passedOneSibling)
                                    return parentElement.Range.Start;
                            return lastParent.Range.Start;
                        }
                        return statementElement.Range.Start;
                    }

                    // When there is no enclosing statement, the declaration goes before the
                    // nearest parenting statement, and failing that at the element itself.
                    ParentingStatement parentingStatement = element.GetParentParentingStatement();
                    if (parentingStatement != null)
                        return parentingStatement.Range.Start;

                    return element.Range.Start;
                case DeclareObject.Field:
                    TypeDeclaration parentType = element.GetParentTypeDeclaration() as TypeDeclaration;
                    if (parentType == null)
                        return element.GetParentMethodOrPropertyOrEvent().Range.Start;
                    // The value is passed to string.Compare as ignoreCase, so names are compared
                    // without case exactly when the language is not case-sensitive.
                    bool caseSensitive = !SolriNex.Language.IsCaseSensitive;
                    LanguageElement lastField = null;
                    // Fields are kept in alphabetical order. For example, with fields alpha and
                    // gamma, a new field beta is inserted before gamma.
                    foreach (LanguageElement field in parentType.AllFields) {
                        lastField = field;
                        if (string.Compare(field.Name, element.Name, caseSensitive) > 0)
                            return field.GetFullBlockRange().Start;
                    }
                    // A name that sorts after every field goes at the end of the last field. The
                    // trailing line break of the code is moved to its front so the new field
                    // starts on its own line.
                    if (lastField != null) {
                        if (code.EndsWith("\r\n"))
                            code = "\r\n" + SolriNex.StrUtil.RemoveLastLineTerminator(code);
                        return lastField.GetFullBlockRange().End;
                    }
                    LanguageElement firstMember = (LanguageElement)parentType.Nodes[0];
                    if (firstMember == null)
                        return element.GetParentMethodOrPropertyOrEvent().Range.Start;
                    // When the type has no fields and its first member is InitializeComponent, the
                    // field goes at the start of the type's code block, not before that member.
                    if (firstMember.Name == "InitializeComponent") {
                        SourcePoint point = firstMember.Range.Start;
                        SolriNex.Language.GetCodeBlockStart(parentType, ref point);
                        return point;
                    }
                    return firstMember.Range.Start;
                default:
                    return SourcePoint.Empty;
            }
        }

        public static LanguageElement GetThrowStatement() {
            return GetThrowStatement(false);
        }

        /// <summary>
        /// Native C++ gets an empty snippet. Managed C++ uses a managed object creation, and other
        /// languages use a plain object creation of NotImplementedException. With useTextFields the
        /// statement is wrapped in final-target markers. Otherwise the caret goes before it and the
        /// block anchor after it, which marks the statement in the inserted code.
        /// </summary>
        public static LanguageElement GetThrowStatement(bool useTextFields) {
            if (SolriNex.Language.IsNativeCPlusPlus)
                return new SnippetCodeElement("");
            Throw throwStmt = new Throw();
            TypeReferenceExpression typeRef = new TypeReferenceExpression("NotImplementedException");
            if (SolriNex.Language.IsCPlusPlus)
                throwStmt.Expression = new ManagedObjectCreationExpression(typeRef);
            else
                throwStmt.Expression = new ObjectCreationExpression(typeRef);
            string code = GenerateCode(throwStmt);
            if (useTextFields)
                code = TextCommands.FinalTargetStart + code + TextCommands.FinalTargetEnd + "\r\n";
            else
                code = TextCommands.Caret + code + TextCommands.BlockAnchor + "\r\n";
            return new SnippetCodeElement(code);
        }

        public static string GetTypeDeclarationCode(LanguageElement active, DeclareObject declareObject) {
            LanguageElement dummy;
            return GetTypeDeclarationCode(active, declareObject, out dummy);
        }
        /// <summary>
        /// Builds the declaration for the chosen kind with the active element builder and returns
        /// the generated code; the built node is returned through newType. Without a builder, the
        /// result is an empty string and newType stays null. The active element's name becomes the
        /// name of the new type.
        /// </summary>
        public static string GetTypeDeclarationCode(LanguageElement active, DeclareObject declareObject, out LanguageElement newType) {
            newType = null;

            LanguageElement result = null;
            ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
            if (builder == null)
                return string.Empty;
            bool typeCreated = false;

            string oldName = active.Name;
            switch (declareObject) {
                case DeclareObject.Delegate:
                    result = builder.AddDelegateDefinition(null, oldName, GetDelegateParameters(active));
                    TypeReferenceExpression typeRef = GetDelegateDefinitionType(active);
                    if (typeRef != null)
                        ((result as DelegateDefinition)).MemberTypeReference = typeRef;
                    break;
                case DeclareObject.Property:
                case DeclareObject.PropertyAutoImplemented:
                case DeclareObject.PropertyWithBackingStore:
                case DeclareObject.Setter:
                case DeclareObject.Getter:
                case DeclareObject.Properties:
                case DeclareObject.Class:
                case DeclareObject.ClassWithProperties:
                case DeclareObject.StructWithProperties:
                case DeclareObject.EnumElement:
                // Property-related kinds, Class, ClassWithProperties, StructWithProperties,
                // EnumElement and any kind not listed all fall through to class creation. In
                // managed C++ this is a managed class.
                default:
                    if (SolriNex.Language.IsCPlusPlus && !SolriNex.Language.IsNativeCPlusPlus) {
                        ManagedClass manClass = new ManagedClass(oldName);
                        result = builder.AddNode(null, manClass);
                    }
                    else
                        result = builder.AddClass(null, oldName);
                    // The visibility section is added first, so the constructor and properties
                    // added next fall under it in C++.
                    AddMemberVisibilitySpecifier(result);
                    AddTypeConstructor(result, active, declareObject);
                    AddObjectInitializerProperties(result, active);
                    break;
                case DeclareObject.Struct:
                    if (SolriNex.Language.IsCPlusPlus && !SolriNex.Language.IsNativeCPlusPlus) {
                        ManagedStruct manStruct = new ManagedStruct(oldName);
                        result = builder.AddNode(null, manStruct);
                    }
                    else
                        result = builder.AddStruct(null, oldName);
                    AddMemberVisibilitySpecifier(result);
                    AddTypeConstructor(result, active, declareObject);
                    AddObjectInitializerProperties(result, active);
                    break;
                case DeclareObject.Interface:
                    Interface iface = new Interface(oldName);
                    AddCaretNodeInside(iface);
                    result = builder.AddNode(null, iface);
                    break;
                case DeclareObject.Enum:
                    Enumeration enumeration = new Enumeration(oldName);
                    // When the active reference is the qualifier of its parent, as Color in
                    // Color.Red, the parent's name becomes the first enum element. Otherwise the
                    // enum body gets only the caret.
                    if (active is ElementReferenceExpression) {
                        LanguageElement someParent = active.Parent;
                        if (someParent is IHasQualifier && ((IHasQualifier)someParent).Qualifier == active)
                            AddEnumElementNode(enumeration, someParent);
                        else
                            AddCaretNodeInside(enumeration);
                    }
                    else
                        AddCaretNodeInside(enumeration);
                    result = builder.AddNode(null, enumeration);
                    break;
                case DeclareObject.Descendant:
                case DeclareObject.DescendantVirtual:
                case DeclareObject.Implementor:
                case DeclareObject.ImplementorExplicit:
                case DeclareObject.BaseClass:
                    // The derived name is made unique within the active element's parent scope. It
                    // is then wrapped in caret, multi-link and block-anchor commands, which mark
                    // the new type's name in the inserted code.
                    string newName = GetDescendantTypeName(active, oldName, declareObject);
                    newName = NameCollision.GetUniqueNameInsideScope(active.Parent, newName);
                    newName = TextCommands.Caret + TextCommands.MultiLink(newName) + TextCommands.BlockAnchor;
                    if (SolriNex.Language.IsCPlusPlus && active is ManagedClass) {
                        ManagedClass manClass = new ManagedClass(newName);
                        result = builder.AddNode(null, manClass);                        
                    }
                    else
                        result = builder.AddClass(null, newName);
                    AddMemberVisibilitySpecifier(result);
                    if (declareObject != DeclareObject.BaseClass)
                        AddTypePrimaryAncestor(result, active);
                    // A descendant keeps the visibility of the type it derives from; this also
                    // keeps it out of the code-style visibility assignment below.
                    if (active is TypeDeclaration)
                        ((Class)result).Visibility = ((TypeDeclaration)active).Visibility;
                    AddTypeGenericArguments(result, active);
                    typeCreated = true;

                    // Collect the necessary ctors
                    IElementCollection ctorsToGenerate = AddMissingConstructorsHelper.GetTypeConstructors(active as ITypeElement, false);

                    // Constructors of the active type are regenerated for the descendant. Their
                    // caret, block-anchor and marker commands are stripped so that only the
                    // commands on the class name remain, and leading line breaks are trimmed. A
                    // base class, or a type with no constructors to copy, gets a plain constructor
                    // named after the new type.
                    if (declareObject != DeclareObject.BaseClass && ctorsToGenerate != null && ctorsToGenerate.Count > 0) {
                        string ctorsCode = AddMissingConstructorsHelper.GetConstructorsCode(ctorsToGenerate, result as TypeDeclaration);
                        // Remove the text commands
                        ctorsCode = ctorsCode.Replace(TextCommands.Caret, string.Empty);
                        ctorsCode = ctorsCode.Replace(TextCommands.BlockAnchor, string.Empty);
                        ctorsCode = ctorsCode.Replace(TextCommands.Marker, string.Empty);

                        result.AddNode(new SnippetCodeElement(ctorsCode.TrimStart('\r', '\n')));
                    }
                    else {
                        AddTypeConstructor(result, null, declareObject);
                    }
                    if (declareObject != DeclareObject.BaseClass)
                        AddTypeMemberImplementations(result, active, declareObject);
                    break;
            }

            // Only descendant types have their generic arguments set inside the switch; every
            // other kind gets them here.
            if (!typeCreated)
                AddTypeGenericArguments(result, active);

            // A new type declared from a non-type element, or a new delegate, takes its visibility
            // from the code-style scope setting.
            if (result is TypeDeclaration && !(active is TypeDeclaration))
                ((TypeDeclaration)result).Visibility = SolriNex.CodeStyle.ScopeType;
            else
                if (result is DelegateDefinition)
                    ((DelegateDefinition)result).Visibility = SolriNex.CodeStyle.ScopeType;

            newType = result;
            // Every node was added to the builder with a null parent, so the generated code holds
            // just the new top-level declaration.
            return builder.GenerateCode();
        }
        /// <summary>
        /// True when the element resolves to a declaration; false for null.
        /// </summary>
        public static bool HasDeclaration(LanguageElement element) {
            if (element == null)
                return false;
            return element.GetDeclaration(false) != null;
        }

        /// <summary>
        /// True only for blocks that have delimiters, such as braces; GetInsertionPoint uses it to
        /// avoid placing a declaration inside a braceless body.
        /// </summary>
        private static bool HasDelimitedBlock(LanguageElement element) {
            return (element is DelimiterCapableBlock) && ((element as DelimiterCapableBlock).HasDelimitedBlock);
        }

        /// <summary>
        /// Exact, case-sensitive match against the four markup language names.
        /// </summary>
        public static bool IsAspLanguage(string language) {
            return language == "HTML" ||
                    language == "HTML/XML" ||
                    language == "XML" ||
                    language == "XAML";
        }

        /// <summary>
        /// True for an expression at level 1 that has no qualifier, such as Foo but not a.Foo. Null
        /// and non-expression elements give false.
        /// </summary>
        public static bool IsSingleLevelReference(LanguageElement element) {
            Expression exp = element as Expression;
            if (exp == null || exp.Level != 1)
                return false;
            IHasQualifier qualifierReference = exp as IHasQualifier;
            return qualifierReference == null || qualifierReference.Qualifier == null;
        }

        /// <summary>
        /// Tells whether a reference has other same-named references in its enclosing method or
        /// accessor. It is false for non-references, and for a reference that qualifies its parent,
        /// such as Color in Color.Red.
        /// </summary>
        public static bool OtherInstancesExist(LanguageElement element) {
            if (!(element is ElementReferenceExpression))
                return false;
            IHasQualifier qualifier = element.Parent as IHasQualifier;
            if (qualifier != null && qualifier.Qualifier == element)
                return false;

            LanguageElementCollection references = FindAllElementReferencesByName(element);
            return references.Count > 1;
        }
        #endregion
    }
}
