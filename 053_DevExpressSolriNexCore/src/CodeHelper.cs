/*
 * Infers type names and builds parameter lists for generated code from a parsed source tree.
 * AddMethodParameters walks a call's arguments and, through GenerateParam, works out each
 * argument's type, picks a unique parameter name and appends a Param to the target method. For
 * lambdas, anonymous methods and method groups that type is a generic delegate type. Three static
 * fields carry the name counter, the count of parameters added and the text-field option across
 * that walk, so AddMethodParameters resets them first. GetElementType infers the type expected at
 * an element by trying the surrounding operator, the call it is an argument of, an assignment, a
 * relational operation, the enclosing member, a member initializer and then the resolver, and it
 * keeps the first answer that is neither empty nor "void". GetElementTypes instead gathers the
 * distinct parameter types at the element's position across every candidate overload of the
 * enclosing call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Constants;
using System.ComponentModel;
using DevExpress.ZenmeRix.Interop;

namespace DevExpress.SolriNex.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed partial class CodeHelper
    {
        #region Locals
        /// <summary>
        /// "void" doubles as the "no answer" marker: the GetElementTypeFrom* helpers return it when
        /// they cannot decide, and GetElementType moves on to its next strategy whenever it sees
        /// it.
        /// </summary>
        private const string STR_Void = "void";
        private const string STR_SystemBoolean = "System.Boolean";
        /// <summary>
        /// Counter behind the numbered default names. GetDefaultParamName pre-increments it, so the
        /// first default name of a walk uses 1, and each AddMethodParameters call resets it to 0.
        /// </summary>
        private static int _ParamIndex;
        /// <summary>
        /// Number of parameters produced so far in the current AddMethodParameters walk. While it
        /// is 0, the name being built belongs to the first parameter, which is the one marked with
        /// the caret and block anchor in text-field mode.
        /// </summary>
        private static int _ParamsAdded;
        /// <summary>
        /// Copied from the useTextFields argument of AddMethodParameters so that the name builders,
        /// which take no such argument, can decide whether to wrap names in text fields.
        /// </summary>
        private static bool _UseTextFields;
        /// <summary>
        /// Read by WrapInFieldTextCommand as the prompt of every parameter-name field.
        /// </summary>
        private static string STR_EnterParameterName = DevExpress.ZenmeRix.Localization.Loc.GetString(566, "Enter Parameter Name");
        #endregion

        private CodeHelper()
        {
            // The prompt text is stored in a static field. It is set when the type is initialized
            // and again when this constructor runs, and every text field reads it.
            STR_EnterParameterName = DevExpress.ZenmeRix.Localization.Loc.GetString(
                 566,
                 "Enter Parameter Name"
            );
        }

        #region Main Utilities
        /// <summary>
        /// Gets the macro that contains the caret
        /// </summary>
        /// <param name="fileNode">source file to get macros from</param>
        /// <param name="point">Source point to search for macro</param>
        /// <returns></returns>
        private static MacroInfo GetMacroInfo(SourceFile fileNode, SourcePoint point)
        {
            // Preconditions
            if (fileNode == null || point.IsEmpty)
                return null;

            // The file's macro table is keyed, and only its values are scanned; a missing or empty
            // table means the point cannot be inside a macro.
            MacroInfoCollection macros = fileNode.MacroRanges;
            if (macros == null || macros.Count == 0)
                return null;

            // Only each macro's name range is tested, so a point elsewhere in a macro matches only
            // if it falls inside that name range. The first macro whose name range contains the
            // point is returned.
            foreach (MacroInfo macro in macros.Values)
            {
                SourceRange macroRange = macro.MacroNameRange;
                if (macroRange.Contains(point))
                    return macro;
            }

            return null;
        }

        /// <summary>
        /// Gathers every element-reference expression under scope whose name equals elementName by
        /// exact, case-sensitive string comparison. It returns an empty collection, never null,
        /// when the scope or name is missing or nothing matches.
        /// </summary>
        private static LanguageElementCollection FindAllElementReferencesByName(LanguageElement scope, string elementName)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            if (scope == null || elementName == null)
                return result;
            // Searches the whole subtree of scope, not only its direct children, for
            // element-reference expressions.
            LanguageElementCollection ElementReferences = SolriNex.Refactoring.FindAllLanguageElements(scope, LanguageElementType.ElementReferenceExpression);
            if (ElementReferences == null)
                return result;
            foreach (LanguageElement element in ElementReferences)
                if (element.Name == elementName)
                    result.Add(element);
            return result;
        }        

        private static bool IsObjectOrVoidType(string type)
        {
            // True for "void" in exact case and for "object" or "system.object" in any case, so
            // "Object" and "System.Object" also match. GetElementType(element, lookDeeper) uses it
            // to treat these results as too vague to keep.
            return (type == STR_Void || type.ToLower() == "object" || type.ToLower() == "system.object");
        }
        #endregion
        #region Code Generation
        public static string GenerateCode(LanguageElement element)
        {
            // Shorthand that strips the trailing line terminator from the generated code.
            return GenerateCode(element, true);
        }

        public static string GenerateCode(LanguageElement element, bool removeLineTerminator)
        {
            // Preconditions
            if (element == null)
                return String.Empty;

            // Generate code for the element.
            string code = SolriNex.Language.GenerateElement(element);

            // RemoveLastLineTerminator drops only the last terminator, so line breaks inside a
            // multi-line element stay in place.
            if (removeLineTerminator)
                code = SolriNex.StrUtil.RemoveLastLineTerminator(code);

            return code;
        }
        #endregion
        #region Declarations

        #region GetArgumentsCollection
        /// <summary>
        /// Gets the ExpressionCollection of arguments contained in the element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ExpressionCollection GetArgumentsCollection(LanguageElement element)
        {
            // Returns null, not an empty collection, for elements without arguments, and
            // AddMethodParameters stops as soon as it sees that null.
            if (!(element is IHasArguments))
                return null;

            return (element as IHasArguments).Arguments;
        }
        #endregion

        #region GetDeclaration
        /// <summary>
        /// Gets the element's declaration
        /// </summary>
        public static LanguageElement GetDeclaration(LanguageElement element)
        {
            if (element == null)
                return null;

            // Looks the declaration up through the element itself and converts the result back
            // into a tree element; when the lookup finds nothing, the result is null.
            IElement declaration = element.GetDeclaration();
            if (declaration == null)
                return null;

            return declaration.ToLanguageElement();
        }
        #endregion

        #region HasDeclaration
        /// <summary>
        /// Determines whether a declaration exists for the specified element.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static bool HasDeclaration(LanguageElement element)
        {
            // A null element counts as having no declaration instead of throwing.
            return element != null && element.GetDeclaration(false) != null;
        }
        #endregion
        #endregion
        #region Predicates
        public static bool IsInsideMacro(SourceFile file, SourcePoint point)
        {
            // Preconditions
            if (file == null)
                return false;

            // An empty point, or a point outside every macro name range, gives a null macro and so
            // false.
            MacroInfo macro = GetMacroInfo(file, point);
            return macro != null;
        }
        #endregion
        #region Parameter Helpers
        public static void AddMethodParameters(Method method, LanguageElement hasArguments)
        {
            // The active source file becomes the target that argument types are simplified
            // against.
            SourceFile file = SolriNex.Source.ActiveSourceFile; ;

            AddMethodParameters(file, method, hasArguments);
        }

        public static void AddMethodParameters(SourceFile targetFile, Method method, LanguageElement hasArguments)
        {
            // Defaults to plain names without text-field commands.
            AddMethodParameters(targetFile, method, hasArguments, false);
        }

        public static void AddMethodParameters(SourceFile targetFile, Method method, LanguageElement hasArguments, bool useTextFields)
        {
            // Preconditions
            if (targetFile == null || method == null || hasArguments == null)
                return;

            // Only elements that implement IHasArguments produce a collection; anything else ends
            // the call with the method left unchanged.
            ExpressionCollection arguments = GetArgumentsCollection(hasArguments);
            if (arguments == null)
                return;

            // These statics must be reset before the walk. Without the reset, a second call would
            // carry on numbering default names from the previous call and would not treat its own
            // first parameter as the first.
            _ParamIndex = 0;
            _ParamsAdded = 0;
            _UseTextFields = useTextFields;

            // Holds the bare names already handed out in this call, so GetUniqueName can keep them
            // distinct. For example, if two arguments map to the same name N, the second parameter
            // becomes N1.
            ArrayList paramNames = new ArrayList();
            foreach (Expression expression in arguments)
            {
                // Arguments are processed in call order, so the parameters are appended in the
                // same order. An argument for which GenerateParam returns null is skipped without
                // a parameter.
                Param param = GenerateParam(targetFile, expression, paramNames);
                if (param != null)
                    method.Parameters.Add(param);
            }
        }

        private static string ConvertToParamName(ArrayList paramNames, string expresssionName)
        {
            // An empty referenced name cannot give a name, so the argument gets a numbered default
            // instead.
            if (string.IsNullOrEmpty(expresssionName))
                return GetDefaultParamName(paramNames);
            string propertyName;
            // The name is converted through the string format that matches its style: field, then
            // parameter, and otherwise local. "FormatParamName" is then applied to the result.
            if (SolriNex.CodeStyle.HasFieldStyle(expresssionName))
                propertyName = SolriNex.Strings.Get("PropertyNameFromField", expresssionName);
            else if (SolriNex.CodeStyle.HasParamStyle(expresssionName))
                propertyName = SolriNex.Strings.Get("PropertyNameFromParam", expresssionName);
            else
                propertyName = SolriNex.Strings.Get("PropertyNameFromLocal", expresssionName);

            string result = SolriNex.Strings.Get("FormatParamName", propertyName);
            // A converted name that is a language keyword or a built-in type name would not
            // compile as a parameter name, so the numbered default is used instead.
            if (!SolriNex.Language.IsKeyword(result) && !SolriNex.Language.IsBuiltInType(result))
            {
                // The bare name is made unique and recorded before any field markup is added, so
                // later arguments are compared against plain names.
                result = GetUniqueName(result, paramNames);
                paramNames.Add(result);
                if (_UseTextFields)
                {
                    result = WrapInFieldTextCommand(result);
                    // The caret and block-anchor commands go around the name only while no
                    // parameter has been added yet, which marks the first parameter's name.
                    if(_ParamsAdded == 0)
                    {
                        return TextCommands.Caret + result + TextCommands.BlockAnchor;
                    }
                }
                return result;
            }
            else
                return GetDefaultParamName(paramNames);
        }
        
        /// <summary>
        /// Numbered fallback name: "param" plus the next counter value, passed through
        /// "FormatParamName" and then made unique. The counter moves only here, so if the first and
        /// third arguments both need defaults they use 1 and 2, not 1 and 3.
        /// </summary>
        private static string GetDefaultParamName(ArrayList paramNames)
        {
            string paramIndex = (++_ParamIndex).ToString();
            
            string result = SolriNex.Strings.Get("FormatParamName", "param" + paramIndex);
            result = GetUniqueName(result, paramNames);
            paramNames.Add(result);
           if (_UseTextFields)
           {
               result = WrapInFieldTextCommand(result);
               // The caret marking applies only when this is the first default name of the walk
               // and no parameter has been added yet, that is, when the first argument itself
               // needs a default name.
               if (paramIndex == "1" && _ParamsAdded == 0)
                   return TextCommands.Caret + result + TextCommands.BlockAnchor;
           }
            return result;
        }

        /// <summary>
        /// The parameter name for an argument: from the name it references, else a numbered
        /// default name.
        /// </summary>
        private static string GetParamName(ArrayList paramNames, Expression expression, bool typeIsInferred)
        {
            // Only a plain reference to a name can supply a name. Literals, calls and other
            // expressions all get numbered default names.
            ElementReferenceExpression reference = expression as ElementReferenceExpression;
            if (reference != null)
                return ConvertToParamName(paramNames, reference.Name);
            return GetDefaultParamName(paramNames);
        }

        /// <summary>
        /// The full type of an argument: a delegate type for an anonymous method or a method
        /// group, else the type the resolver gives it.
        /// </summary>
        private static TypeReferenceExpression GetArgumentFullType(SourceFile targetFile, Expression expression, out bool typeIsInferred)
        {
            // The flag starts false and only ResolveArgumentType can set it, when it falls back to
            // a type name string.
            typeIsInferred = false;
            // Anonymous methods are checked before method groups, and both are checked before the
            // general resolver, so each gets a delegate type instead of whatever the resolver
            // reports.
            if (expression is AnonymousMethodExpression)
                return GetAnonymousMethodExpressionType((AnonymousMethodExpression)expression);
            if (IsMethodGroup(expression))
                return GetMethodGroupType(expression);
            return ResolveArgumentType(targetFile, expression, expression, ref typeIsInferred);
        }

        /// <summary>
        /// The type of the expression's declaration, attached under context so that it simplifies
        /// in that scope; without a declaration, the type named for its value (typeIsInferred),
        /// and object when none is named.
        /// </summary>
        private static TypeReferenceExpression ResolveArgumentType(SourceFile fileNode, Expression expression, LanguageElement context, ref bool typeIsInferred)
        {
            // The resolved type element is preferred because it keeps its full structure. The
            // string type name is used only when resolution fails.
            IElement type = SolriNex.Refactoring.GetExpressionType(expression);
            TypeReferenceExpression result = type == null ? null : SourceModelUtils.CreateTypeReferenceExpression(type);
            if (result != null)
            {
                result.SetParent(context);
                return result;
            }
            // Fallback: the type name string from the refactoring service. An empty name yields
            // object and leaves typeIsInferred false; otherwise the flag is set and the name is
            // simplified.
            string typeName = SolriNex.Refactoring.GetExpressionTypeName(expression);
            if (string.IsNullOrEmpty(typeName))
                return SolriNex.Language.GetObjectTypeReferenceExpression();
            typeIsInferred = true;
            return SimplifyType(fileNode, typeName);
        }

        /// <summary>
        /// Returns null only when an input is missing. In every other case it yields a Param and
        /// counts it in _ParamsAdded.
        /// </summary>
        private static Param GenerateParam(SourceFile targetFile, Expression expression, ArrayList paramNames) 
        {
            // Preconditions
            if (targetFile == null || expression == null || paramNames == null)
                return null;

            bool typeIsInferred;
            TypeReferenceExpression argType = GetArgumentFullType(targetFile, expression, out typeIsInferred);

            // Anonymous types cannot be written as a type name in source, so arguments of such
            // types become object parameters.
            if(SolriNex.Source.ContainsAnonymousType(argType))
               argType = SolriNex.Language.GetObjectTypeReferenceExpression();
            

            // In C++, an argument typed as a char array is rebuilt as a type reference around
            // "char" with TypeReferenceType.None (a plain type), rather than keeping the array form.
            if (argType != null && SolriNex.Language.IsCPlusPlus && argType.IsArrayType)
            {
               //Argument is a  string.
               if(argType.Qualifier != null && argType.Qualifier.Name == "char")
               {
                  TypeReferenceExpression exp = new TypeReferenceExpression("char");
                  argType = new TypeReferenceExpression(exp, TypeReferenceType.None);
               }
            }
            // The name must be built before _ParamsAdded is incremented below, because the caret
            // marking for the first parameter depends on the count still being 0.
            string paramName = GetParamName(paramNames, expression, typeIsInferred);
            Param result = new Param(paramName);
            // GetParamType turns a missing argument type into object, so every generated parameter
            // has a type.
            result.MemberTypeReference = GetParamType(targetFile, argType);
            // Arguments wrapped in a direction expression pass their direction on to the new
            // parameter.
            SetParamDirection(result, expression);
            _ParamsAdded ++;
            return result;
        }

        /// <summary>
        /// Simplifies the type against targetFile into its text form and wraps that text in a new
        /// type reference, so the parameter holds a fresh node and not the argument's type node
        /// itself.
        /// </summary>
        private static TypeReferenceExpression GetParamType(SourceFile targetFile, TypeReferenceExpression type)
        {
            // Preconditions
            if (targetFile == null || type == null)
                return SolriNex.Language.GetObjectTypeReferenceExpression();

            // Get the type
            return new TypeReferenceExpression(SimplifyTypeReference(targetFile, type));
        }

        /// <summary>
        /// Returns the possible unique name based on the <paramref name="baseName"/>.
        /// </summary>
        /// <param name="baseName">the base name of the possible name</param>
        /// <param name="list">the catalog of existing names</param>
        /// <returns></returns>
        private static string GetUniqueName(string baseName, IList list)
        {
            // Preconditions
            if (baseName == null || list == null)
                return string.Empty;

            // Tries baseName first, then baseName1, baseName2 and so on, until no list entry has
            // the same ToString() text. For example, with "value" and "value1" in the list, index
            // reaches 2 and "value2" is returned. Null inputs give an empty string.
            int index = 0;
            string testName = baseName;
            while(true)
            {
                bool exists = false;
                // The comparison is exact and case-sensitive, and the whole list is rescanned for
                // every candidate name.
                for (int i=0; i<list.Count; i++)
                    if (list[i].ToString() == testName)
                    {
                        exists = true;
                        break;
                    }

                if (exists)
                    index++;
                else
                    return testName;

                testName = baseName + index.ToString();
            }
        }

        private static void SetParamDirection(Param param, Expression expression)
        {
            // Preconditions
            if (param == null || expression == null)
                return;

            // Set the parameter direction
            if (expression is ArgumentDirectionExpression)
            {
                // Only ArgumentDirectionExpression arguments change the direction. Every other
                // argument leaves the parameter's direction as it was created.
                param.Direction = (expression as ArgumentDirectionExpression).Direction;
            }
        }

        private static string WrapInFieldTextCommand(string name)
        {
            // Puts field start and end commands around the name, with the localized prompt in the
            // start command, so the name appears as a text field in the inserted code.
            return TextCommands.FieldStart(STR_EnterParameterName) +
                name +
                TextCommands.FieldEnd();
        }
        #endregion
        #region Return Types
        public static string GetObjectType()
        {
            // The object type is spelled in the active language by generating code for that
            // language's object type reference.
            TypeReferenceExpression objectTypeRef = SolriNex.Language.GetObjectTypeReferenceExpression();
            return SolriNex.Language.GenerateExpressionCode(objectTypeRef);
        }

        public static string GetVoidType()
        {
            // Asks the active language for its own spelling of System.Void.
            return SolriNex.Language.GetSimpleTypeName("System.Void");
        }

        #region Anonymous Types
        /// <summary>
        /// Resolves the type of an implicitly typed lambda parameter. A type element becomes a type
        /// reference parented to the parameter, an element with a declared type gives that type,
        /// and anything else gives object. The result is then simplified for fileNode.
        /// </summary>
        private static TypeReferenceExpression GetLambdaImplicitParamType(SourceFile fileNode, Param param)
        {
            if (param == null)
                return SolriNex.Language.GetObjectTypeReferenceExpression();
            // The resolver works out the type from the lambda's context, because an implicitly
            // typed parameter has no written type.
            IElement declaration = ParserServices.SourceTreeResolver.ResolveElementType(param);
            TypeReferenceExpression result;
            if (declaration is ITypeElement)
            {
                result = SourceModelUtils.CreateTypeReference(declaration as ITypeElement);
                result.SetParent(param);
            }
            else if (declaration is IHasType && (declaration as IHasType).Type != null)
                result = (declaration as IHasType).Type.ToLanguageElement() as TypeReferenceExpression;
            else
                result = SolriNex.Language.GetObjectTypeReferenceExpression();
            return SourceModelUtils.SimplifyTypeReference(fileNode, result);
        }

        /// <summary>
        /// Builds a generic delegate type reference named Func or Action. Its type arguments are
        /// the parameter types in declaration order, followed by the return type when there is one.
        /// For example, (string s) =&gt; s.Length gives Func with string first and the simplified
        /// type of s.Length last.
        /// </summary>
        private static TypeReferenceExpression GetAnonymousMethodExpressionType(AnonymousMethodExpression exp)
        {
            if (exp == null)
                return SolriNex.Language.GetObjectTypeReferenceExpression();
            // When the host settings report a version older than the one named here, no generic
            // delegate type is built, and the resolver's type name for the whole expression is
            // simplified and used instead.
            if (SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2008))
                return SimplifyType(exp.FileNode, SolriNex.Refactoring.GetExpressionTypeName(exp));
            TypeReferenceExpressionCollection arguments = new TypeReferenceExpressionCollection();
            TypeReferenceExpression returnValueType;
            // The delegate's name and return type are decided first, but the return type is
            // appended only after the parameter types, so the result comes last as Func expects.
            string delegateName = GetDelegateName(arguments, exp, out returnValueType);
            foreach (LanguageElement parameter in exp.Parameters)
            {
                Param param = parameter as Param;
                if (param != null)
                {
                    TypeReferenceExpression type = null;
                    // Implicit lambda parameters are resolved from context. Explicit parameter
                    // types are cloned so that the new reference does not share nodes with the
                    // lambda. A parameter that has neither kind of type adds no type argument.
                    if (param is LambdaImplicitlyTypedParam)
                        type = GetLambdaImplicitParamType(exp.FileNode, param);
                    else if (param.MemberTypeReference != null)
                        type = param.MemberTypeReference.Clone() as TypeReferenceExpression;
                    if (type != null)
                        arguments.Add(type);
                }
            }
            if (returnValueType != null)
                arguments.Add(returnValueType);
            return new TypeReferenceExpression(delegateName, arguments, SourceRange.Empty);
        }

        private static string GetDelegateName(TypeReferenceExpressionCollection arguments, AnonymousMethodExpression exp, out TypeReferenceExpression returnValueType)
        {
            returnValueType = null;
            string result;
            // The name depends only on whether a return value is found: Func when there is one,
            // Action otherwise.
            bool delegateReturnValues = DelegateReturnsValue(exp, out returnValueType);
            if (delegateReturnValues)
            {
                result = "Func";
            }
            else
            {
                result = "Action";
            }
            return result;
        }

        /// <summary>
        /// Looks at the last non-comment node of the body. For a lambda, that node counts as the
        /// result whatever it is, so an expression-bodied lambda takes that expression's type. For
        /// other anonymous methods, only a trailing return statement counts. An empty body gives
        /// false, and so Action.
        /// </summary>
        private static bool DelegateReturnsValue(AnonymousMethodExpression exp, out TypeReferenceExpression returnValueType)
        {
            returnValueType = null;
            LanguageElement lastCodeNode = null;
            LanguageElementCollection codeNodes = GetCodeNodes(exp.Nodes);
            // Count of code nodes. It is 0 for an empty body, and in that case the method returns
            // false before any type lookup.
            int lastNodeIndex = codeNodes.Count;
            if (lastNodeIndex > 0)
                lastCodeNode = codeNodes[lastNodeIndex - 1];
            if (lastCodeNode == null)
                return false;
            if ((exp is LambdaExpression) && lastCodeNode != null)
            {
                string lastCodeNodeType = SolriNex.Refactoring.GetExpressionTypeName(lastCodeNode as Expression);
                returnValueType = SimplifyType(exp.FileNode, lastCodeNodeType);
                return true;
            }
            if (lastCodeNode is Return)
            {
                Expression expression = (lastCodeNode as Return).Expression;
                string lastCodeNodeType = SolriNex.Refactoring.GetExpressionTypeName(expression);
                returnValueType = SimplifyType(exp.FileNode, lastCodeNodeType);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the nodes in order, leaving out Comment nodes, so that a trailing comment is
        /// never mistaken for the last statement. A null list gives an empty collection.
        /// </summary>
        private static LanguageElementCollection GetCodeNodes(NodeList nodeList)
        {
            LanguageElementCollection codeNodes = new LanguageElementCollection();
            if (nodeList == null)
                return codeNodes;
            foreach (LanguageElement node in nodeList)
                if (!(node is Comment))
                    codeNodes.Add(node);
            return codeNodes;
        }

        /// <summary>
        /// Type for a method group passed as an argument: Func with one type argument built from
        /// the method's declaration, or from the declaration's declared type. When neither can be
        /// built, the general resolver path is used.
        /// </summary>
        private static TypeReferenceExpression GetMethodGroupType(Expression exp)
        {
            if (exp == null)
                return SolriNex.Language.GetObjectTypeReferenceExpression();
            IElement declaration = exp.GetDeclaration(false);
            // Without a declaration, or with an older host version, no delegate is built and the
            // resolver's type name is simplified instead.
            if (declaration == null)
                return SimplifyType(exp.FileNode, SolriNex.Refactoring.GetExpressionTypeName(exp));
            if (SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2008))
                return SimplifyType(exp.FileNode, SolriNex.Refactoring.GetExpressionTypeName(exp));

            TypeReferenceExpressionCollection arguments = new TypeReferenceExpressionCollection();
            TypeReferenceExpression method = SourceModelUtils.CreateTypeReferenceExpression(declaration);
            if (method == null && declaration is IHasType)
            {
                ITypeReferenceExpression type = (declaration as IHasType).Type;
                if (type != null)
                    method = type.ToLanguageElement() as TypeReferenceExpression;
            }

            if (method != null)
                arguments.Add(method);
            else
            {
                // This flag is local, so the inferred-type result does not reach GenerateParam's
                // own flag.
                bool valueTypeInferred = false;
                return ResolveArgumentType(exp.FileNode, exp, exp, ref valueTypeInferred);
            }
            return new TypeReferenceExpression("Func", arguments, SourceRange.Empty);
        }

        private static bool IsMethodGroup(Expression exp)
        {
            // Only a plain name reference can be a method group. It counts as one when its
            // declaration is a method.
            ElementReferenceExpression element = exp as ElementReferenceExpression;
            if (element == null)
                return false;
            IElement e = element.GetDeclaration(false);
            return e is IMethodElement;
        }
        #endregion
        #region By Language Element

        /// <summary>
        /// Type of an assignment's target, tried in order. A right side that is a logical inversion
        /// such as x = !y gives the language's boolean name. A local variable on the left gives its
        /// declared type text. Otherwise the left side is resolved and simplified, and if it does
        /// not resolve, the right side's type from the resolver is used.
        /// </summary>
        public static string GetAssignmentType(Assignment assignment)
        {
            if (assignment == null)
                return STR_Void;

            //Check if the expression is a logical inversion
            Expression exp = assignment.Expression;
            if (exp is LogicalInversion)
                return SolriNex.Language.GetSimpleTypeName(STR_SystemBoolean);

            Expression leftSide = assignment.LeftSide;
            // The declaration lookup runs on the left side, so the declared type of the assigned
            // variable wins over anything inferred from the value.
            IVariableDeclarationStatement declaration = leftSide.GetDeclaration() as IVariableDeclarationStatement;
            if (declaration != null)
            {
                Variable variable = (declaration.ToLanguageElement() as Variable);
                if (variable != null)
                    return SolriNex.Language.GenerateExpressionCode(variable.MemberTypeReference);
            }

            IElement element = leftSide.Resolve(ParserServices.SourceTreeResolver);
            if (element == null)
            {
                return GetElementTypeFromResolver(assignment.Expression);
            }

            TypeReferenceExpression typeReferenceExpression = SourceModelUtils.CreateTypeReferenceExpression(element);
            return SimplifyTypeReference(assignment.FileNode, typeReferenceExpression);
        }

        /// <summary>
        /// Gets the left and right sides of a relational operation if the <paramref name="parent"/> is a <see cref="RelationalOperation"/>
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="leftSide"></param>
        /// <param name="rightSide"></param>
        public static void GetRelationalLeftRightExpressions(LanguageElement parent, out Expression leftSide, out Expression rightSide)
        {
            // Both outputs start as null and stay null unless parent is a relational operation or
            // an assignment expression. A null parent or any other kind leaves them null.
            leftSide = null;
            rightSide = null;

            if (parent == null)
                return;

            if (parent is RelationalOperation)
            {
                leftSide = (parent as RelationalOperation).LeftSide;
                rightSide = (parent as RelationalOperation).RightSide;
            }
            else if(parent is AssignmentExpression)
            {
                 leftSide = (parent as AssignmentExpression).LeftSide;
                 rightSide = (parent as AssignmentExpression).RightSide;
            }
        }

        /// <summary>
        /// Returns the other operand of the element's parent. For a == b with element b, the left
        /// side a has a different range and is returned; with element a, b is returned. Operands
        /// are matched by source range, not by reference, and the result is null when the parent
        /// has no two operands.
        /// </summary>
        public static Expression GetRelationalSecondExpression(LanguageElement element)
        {
            // Preconditions
            if(element == null)
                return null;

            LanguageElement parent = element.Parent;

            Expression left, right;
            GetRelationalLeftRightExpressions(parent, out left, out right);
            if (left == null || right == null)
                return null;

            if (left.Range != element.Range)
                return left;

            return right;
        }

        public static string GetElementTypeFromAssignment(LanguageElement element)
        {
            // Answers "void" for a null element, and whenever it answers "void" GetElementType
            // moves on to its next strategy.
            if (element == null)
                return STR_Void;

            // If we are contained within an assignment expression
            if (element.GetParent(LanguageElementType.AssignmentExpression) != null)
                return STR_Void;

            // If this variable was assigned a value - copy that type.
            InitializedVariable initializedVariable = element.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;
            // An element inside an initialized variable takes that variable's declared type as
            // text. Only after that is an enclosing assignment statement checked.
            if (initializedVariable != null)
                return SolriNex.Language.GenerateExpressionCode(initializedVariable.MemberTypeReference);

            // If the element is assigned some value
            Assignment assignment = element.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignment != null)
                return GetAssignmentType(assignment);

            return STR_Void;
        }

        /// <summary>
        /// When the element sits anywhere inside a method call, answers with the member type of the
        /// enclosing method, property or event. Outside a call, or without such a member, it
        /// answers "void".
        /// </summary>
        public static string GetElementTypeFromParentMember(LanguageElement element)
        {
            if (element == null)
                return STR_Void;

            LanguageElement parentMemberCall = element.GetParent(LanguageElementType.MethodCall);
            if(parentMemberCall != null)
            {
                Member parentMember = element.GetParentMethodOrPropertyOrEvent() as Member;
                if(parentMember != null)
                    return parentMember.MemberType;
            }
            return STR_Void;
        }

        /// <summary>
        /// For an element that is a direct argument of a call-like parent, answers with the type of
        /// the matching parameter. A ref or out wrapper around the argument is skipped first so
        /// that the call itself is reached.
        /// </summary>
        public static string GetElementTypeFromParentMethodCall(LanguageElement element)
        {
            if (element == null)
                return STR_Void;

            LanguageElement methodCall = element.Parent;

            if (methodCall is ArgumentDirectionExpression)
                methodCall = methodCall.Parent;

            if (methodCall == null)
                return STR_Void;

            if (IsHasArguments(methodCall))
            {
                // If the call's own declaration does not resolve to a method, the first candidate
                // from GetPossibleMethodDeclarations is used. With several overloads, that choice
                // decides the answer.
                IMethodElement methodElement = methodCall.GetDeclaration() as IMethodElement;

                if (methodElement == null)
                {
                    // Try to resolve the method 
                    IElementCollection possibleDeclarations = GetPossibleMethodDeclarations(methodCall);
                    if (possibleDeclarations != null && possibleDeclarations.Count > 0)
                        methodElement = possibleDeclarations[0] as IMethodElement;
                }

                if (methodElement != null)
                    return GetArgumentTypeFromMethod(methodElement, methodCall, element);
            }
            return STR_Void;
        }

        /// <summary>
        /// Only applies when the element is a direct operand of a relational operation or an
        /// assignment expression. It answers with the other operand's declared type as a full
        /// signature, or else the simple form of the resolver's type name for that operand.
        /// </summary>
        public static string GetElementTypeFromRelationalOperation(LanguageElement element)
        {
            if (element == null)
                return STR_Void;

            // If the element is not a direct argument - continue searching the tree.
            if (!(element.Parent is RelationalOperation) && !(element.Parent is AssignmentExpression))
                return STR_Void;

            Expression rightExp = GetRelationalSecondExpression(element);
            IHasType declaration = SolriNex.Source.GetDeclaration(rightExp) as IHasType;
            if (declaration != null && declaration.Type != null)
                return declaration.Type.FullSignature;

            string typeName = SolriNex.Refactoring.GetExpressionTypeName(rightExp);
            return SolriNex.Language.GetSimpleTypeName(typeName);
        }

        /// <summary>
        /// Type of an expression according to the resolver, with the namespace stripped. When the
        /// resolved type reference is generic, its first type argument is replaced by a text field
        /// holding that argument's name with a prompt. For example, a List&lt;int&gt; result is
        /// produced with int as a field.
        /// </summary>
        public static string GetElementTypeFromResolver(LanguageElement element)
        {
            if (element == null)
                return STR_Void;

			Expression exp = element as Expression;
            if(exp == null)
                return STR_Void;

			// Non-expression elements have already returned "void" above, so this cast always
			// yields the same expression as exp.
			IElement methodType = SolriNex.Refactoring.GetExpressionType(element as Expression);     
            if (methodType is ITypeReferenceExpression)
            {
                TypeReferenceExpression tr = SourceModelUtils.CreateTypeReferenceExpression(methodType, true);
                if (tr != null && tr.IsGeneric)
                {
                    TypeReferenceExpressionCollection trg = tr.TypeArguments;
                    if (trg != null && trg.Count > 0)
                    {
                        TypeReferenceExpression trgN = trg[0];
                        trg[0] = new TypeReferenceExpression(TextCommands.Field(trgN.Name, "Enter a valid return type"));
                    }
                    tr.TypeArguments = trg;
                }
                string result = SolriNex.Language.GenerateExpressionCode(tr);

                return  SolriNex.Source.StripNamespace(result);
            }

            string typeName = SolriNex.Refactoring.GetExpressionTypeName(exp);
			
            // When the resolver gives no type element, the type name string is used. Built-in
            // names are turned into the language's simple name, and other names only lose their
            // namespace.
            if (SolriNex.Language.IsBuiltInType(typeName))
                return SolriNex.Language.GetSimpleTypeName(typeName);

            return SolriNex.Source.StripNamespace(typeName);
        }

        /// <summary>
        /// Infers the type expected at an element. Direct operator contexts are checked first: a
        /// logical operand gives boolean, an array size or indexer argument gives Int32, an
        /// increment or decrement operand gives Int32, and a name under a binary operator inside a
        /// subtraction gives Int32. After that, the ordered strategies below are tried.
        /// </summary>
        public static string GetElementType(LanguageElement element)
        {
            if (element == null)
                return GetObjectType();

            // If we are contained within some operation
            LanguageElement parentOperation = element.Parent;
            if ((parentOperation is LogicalInversion) || (parentOperation is LogicalOperation))
                return SolriNex.Language.GetSimpleTypeName(STR_SystemBoolean);

            // If we are contained within array creation or indexer, we are index (int32) type
            if ((parentOperation is ArrayCreateExpression) || (parentOperation is IndexerExpression))
                return SolriNex.Language.GetSimpleTypeName("System.Int32");

            // If we are contained within an increment or decrement
            if (parentOperation is UnaryIncrement || parentOperation is UnaryDecrement)
                return SolriNex.Language.GetSimpleTypeName("System.Int32");

            // If we are contained within some math expression
            if (element is ElementReferenceExpression && parentOperation is BinaryOperatorExpression && element.GetParent(LanguageElementType.SubtractOperation) != null)
                return SolriNex.Language.GetSimpleTypeName("System.Int32");

            // If we are contained within an anonymous method expression - the name refers to a method group
            if ((parentOperation is LambdaExpression) && parentOperation.NodeCount == 1)
                return GetVoidType();

            MemberInitializerExpression memberInitializer;
            // A member initializer element takes the resolver's type name of its assigned value,
            // unchanged by any simplification.
            if (element is MemberInitializerExpression)
            {
                memberInitializer = element as MemberInitializerExpression;
                return SolriNex.Refactoring.GetExpressionTypeName(memberInitializer.Value);
            }
            InitializedVariable variable;
            TypeReferenceExpression typeArg;
            // Inside a query's select, the element type is the single generic argument of the
            // variable receiving the query. For example, with List<Customer> items = from c in all
            // select c and element c, the answer is Customer. Without such a variable, the answer
            // is object.
            if (parentOperation is SelectExpression)
            {
                variable = element.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;
                if (variable != null && variable.MemberTypeReference != null)
                {
                    typeArg = variable.MemberTypeReference;
                    if (typeArg.IsGeneric && typeArg.TypeArguments.Count == 1)
                        return SolriNex.Language.GenerateExpressionCode(typeArg.TypeArguments[0]);
                }
                return GetObjectType();

            }
            // Get the type from the element that calls the current method
            string attempt = GetElementTypeFromParentMethodCall(element);
            if (!SolriNex.StrUtil.IsNullOrEmpty(attempt) && (attempt != STR_Void))
                return attempt;

            // Get the type from an assignment expression
            attempt = GetElementTypeFromAssignment(element);
            if (!SolriNex.StrUtil.IsNullOrEmpty(attempt) && (attempt != STR_Void))
                return attempt;

           // Get type out of relation operation (e.g: if int != i)
            attempt = GetElementTypeFromRelationalOperation(element);
            if (!SolriNex.StrUtil.IsNullOrEmpty(attempt) && (attempt != STR_Void))
                return attempt;
            attempt = GetElementTypeFromParentMember(element);
            if (!SolriNex.StrUtil.IsNullOrEmpty(attempt) && (attempt != STR_Void))
                return attempt;
          
            attempt = GetElementTypeFromMemberInitializerAssignment(element);
            if (!SolriNex.StrUtil.IsNullOrEmpty(attempt) && (attempt != STR_Void))
                return attempt;

            attempt = GetElementTypeFromResolver(element);
            if (!SolriNex.StrUtil.IsNullOrEmpty(attempt) && (attempt != STR_Void))
                return attempt;

            // Every strategy failed, and "void" is returned, which is also what callers treat as
            // no answer.
            return STR_Void;
        }

        /// <summary>
        /// For a name inside a member initializer, such as the value in new Foo { Name = bar },
        /// answers with the type the resolver gives the enclosing member initializer, simplified
        /// for the element's file.
        /// </summary>
        private static string GetElementTypeFromMemberInitializerAssignment(LanguageElement element)
        {
            // Preconditions
            if (element == null || !(element is ElementReferenceExpression))
                return STR_Void;

            MemberInitializerExpression memberInitializerExpression = element.GetParent(LanguageElementType.MemberInitializerExpression) as MemberInitializerExpression;
            if (memberInitializerExpression == null)
                return STR_Void;

            // A new resolver instance is used here, while the other lookups in this file use
            // ParserServices.SourceTreeResolver.
            IElement expressionType = memberInitializerExpression.Resolve(new SourceTreeResolver());
            if (expressionType == null)
                return STR_Void;

            TypeReferenceExpression typeReferenceExpression = SourceModelUtils.CreateTypeReferenceExpression(expressionType);
            return SimplifyTypeReference(element.FileNode, typeReferenceExpression);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string GetElementType(LanguageElement element, bool lookDeeper)
        {
            string result = GetElementType(element);
            // With lookDeeper, a name whose first answer is object or void gets another try from
            // the other references to the same name in the enclosing method or accessor. They are
            // tried in tree order, and the first answer that is more specific wins. The element
            // itself is skipped by comparing source ranges.
            if (lookDeeper && (element is ElementReferenceExpression) && IsObjectOrVoidType(result))
            {
                LanguageElement parentMethod = element.GetParentMethodOrAccessor();
                LanguageElementCollection ElementReferenceExpressions = FindAllElementReferencesByName(parentMethod, element.Name);
                foreach (LanguageElement reference in ElementReferenceExpressions)
                    if (reference.Range != element.Range)
                    {
                        string newResult = GetElementType(reference);
                        if (!string.IsNullOrEmpty(newResult))
                            if (!IsObjectOrVoidType(newResult))
                                return newResult;
                    }
            }
            return result;
        }
        #endregion
        #region Utilities
        private static bool IsHasArguments(LanguageElement element)
        {
            // Only constructor initializers, method calls, object creations and delegate creations
            // count as calls here, even though other elements may implement IHasArguments.
            LanguageElementType elementType = element.ElementType;

            return
                (element is IHasArguments) && (
                  elementType == LanguageElementType.ConstructorInitializer ||
                  elementType == LanguageElementType.MethodCall ||
                  elementType == LanguageElementType.ObjectCreationExpression ||
                  elementType == LanguageElementType.DelegateCreateExpression
              );
        }

        /// <summary>
        /// Type of the parameter that matches element's position in the call, simplified for the
        /// call's file. It gives an empty string when the counts differ or the argument is not
        /// found, and GetElementType treats that as no answer.
        /// </summary>
        private static string GetArgumentTypeFromMethod(IMethodElement methodElement, LanguageElement methodCall, LanguageElement element)
        {
            if (methodElement == null || methodCall == null)
                return string.Empty;

            // Prepare data for processing
            ExpressionCollection arguments = (methodCall as IHasArguments).Arguments;
            int paramCount = methodElement.Parameters.Count;
            int argCount = arguments.Count;
            // For an extension method the receiver fills the first declared parameter but is not
            // in the argument list. With Add2(this List l, int x) called as list.Add2(x),
            // paramCount is 2 and argCount becomes 1 + 1 = 2, so the counts match.
            bool isExtension = methodElement.IsExtensionMethod();
            if (isExtension)
                argCount++;

            // Consider only if arguments counts matches
            if (arguments != null && paramCount == argCount)
            {
                // Try to locate the argument inside the call
                int argIndex = -1;
                // A ref or out argument appears in the list as its direction wrapper, so the
                // wrapper is searched for instead of the bare element.
                if (element.Parent is ArgumentDirectionExpression)
                    argIndex = arguments.IndexOf(element.Parent as Expression);
                else
                    argIndex = arguments.IndexOf(element as Expression);

                if (argIndex >= 0)
                {
                    // Shifts past the receiver parameter: in the Add2 example, argument index 0
                    // becomes parameter index 1, the int x.
                    if (isExtension)
                        argIndex++;

                    // Get the parameter type of the argument
                    ITypeReferenceExpression paramType = methodElement.Parameters[argIndex].Type;

                    // Whoa!! It's a template!! We need to find out what it means here!
                    if (paramType.IsTypeParameter(methodElement))
                        return GetFromTypeParameter(element.FileNode, methodCall, methodElement, paramType);
                    else
                        return SimplifyTypeReference(methodCall.FileNode, paramType);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Turns a type name string into a type reference. Built-in names are first mapped to the
        /// language's simple name, then the result goes through StripNamespace before being wrapped
        /// in a new reference.
        /// </summary>
        private static TypeReferenceExpression SimplifyType(SourceFile sourceFile, string typeName)
        {
            // The namespace shouldn't be added if it's fully qualified.
            string simpleName;
            if (SolriNex.Language.IsBuiltInType(typeName))
                simpleName = SolriNex.Language.GetSimpleTypeName(typeName);
            else
                simpleName = typeName;
            simpleName = SolriNex.Source.StripNamespace(simpleName);
            return new TypeReferenceExpression(simpleName);
        }

        private static string SimplifyTypeReference(SourceFile sourceFile, ITypeReferenceExpression typeRef)
        {
            // Simplify the type
            TypeReferenceExpression refx = SourceModelUtils.CreateTypeReferenceExpression(typeRef);
            // Converts the interface-typed reference into a tree node so that the overload below
            // can simplify it.
            return SimplifyTypeReference(sourceFile, refx);
        }

        private static string SimplifyTypeReference(SourceFile sourceFile, TypeReferenceExpression typeRef)
        {
            // Simplify the type
            TypeReferenceExpression simple = SourceModelUtils.SimplifyTypeReference(sourceFile, typeRef);
            // The simplified reference is generated as code text for the active language and then
            // has its namespace stripped, so callers get a string, not a node.
            string paramType = SolriNex.Language.GenerateExpressionCode(simple);
            return SolriNex.Source.StripNamespace(paramType);
        }

        /// <summary>
        /// Maps a method type parameter to the type argument written at the call. For Foo&lt;T,
        /// U&gt;(U x) called as Foo&lt;int, string&gt;(y), U is at index 1, so the answer is
        /// string. Any failed step falls back to the simplified parameter type itself.
        /// </summary>
        private static string GetFromTypeParameter(SourceFile sourceFile, LanguageElement methodCall, IMethodElement methodElement, ITypeReferenceExpression paramType)
        {
            if (methodCall == null || methodElement == null || paramType == null)
                return SimplifyTypeReference(sourceFile, paramType);

            ITypeParameter targetParameter = paramType.GetDeclaration(false) as ITypeParameter;
            if (targetParameter == null)
                return SimplifyTypeReference(sourceFile, paramType);

            ITypeParameterCollection paramList = methodElement.TypeParameters;
            if (paramList == null || paramList.Count == 0)
                return SimplifyTypeReference(sourceFile, paramType);

            int paramIndex = paramList.IndexOf(targetParameter);
            if (paramIndex < 0)
                return SimplifyTypeReference(sourceFile, paramType);

            // Only type arguments written explicitly at the call are used. A call that writes
            // none, or a different number than the method declares, falls back to the parameter's
            // own type.
            ITypeReferenceExpressionCollection genericArguments = (methodCall as IGenericExpression).TypeArguments;
            if (genericArguments == null || genericArguments.Count != paramList.Count)
                return SimplifyTypeReference(sourceFile, paramType);

            ITypeReferenceExpression argType = genericArguments[paramIndex];
            return SimplifyTypeReference(sourceFile, argType);
        }

        /// <summary>
        /// Candidate declarations for a call. For an object creation, it returns the non-static
        /// constructors of the resolved type whose parameter count equals the argument count, when
        /// there are any. Otherwise, or for other calls, the resolver's method lookup over the call
        /// expression and its arguments is used.
        /// </summary>
        private static IElementCollection GetPossibleMethodDeclarations(LanguageElement methodCall)
        {
            // Preconditions
            if (methodCall == null)
                return IElementCollection.Empty;

            // Get the expression for the method
            IExpression exp;
            // For a method call, the first child node is taken as the expression that names the
            // method; other call kinds are passed to the resolver as they are.
            if (methodCall.ElementType == LanguageElementType.MethodCall)
                exp = methodCall.Nodes[0] as IExpression;
            else
                exp = methodCall as IExpression;

            // Get the arguments
            ExpressionCollection arguments = (methodCall as IHasArguments).Arguments;

            // Consider the constructor case
            if (methodCall is IObjectCreationExpression)
            {
                // Get the type being constructed
                ITypeReferenceExpression objectType = ((methodCall as IObjectCreationExpression).ObjectType);
                if (objectType != null)
                {
                    // Resolve the type
                    ITypeElement type = objectType.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                    if (type != null)
                    {
                        IMemberElementCollection constructors = type.FindMembers(type.Name, ElementFilters.Constructor, false);
                        if (constructors != null)
                        {
                            IElementCollection possibleCtors = new IElementCollection();
                            // Constructors are filtered only by parameter count, so every overload
                            // with the right arity remains a candidate.
                            foreach (IMethodElement ctor in constructors)
                                if (!ctor.IsStatic && ctor.Parameters.Count == arguments.Count)
                                    possibleCtors.Add(ctor);
                            if (possibleCtors.Count > 0)
                                return possibleCtors;
                        }
                    }
                }
            }

            // Ask the resolver to process the method
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            return resolver.FindMethodDeclarations(exp, arguments, false, false);
        }

        #region TypeName
        /// <summary>
        /// Collects the distinct parameter types at element's position across all candidate
        /// overloads of its direct parent call, in candidate order. When the parent is not
        /// call-like or has no candidates, the single answer of GetElementType is returned instead.
        /// </summary>
        public static string[] GetElementTypes(LanguageElement element)
        {
            // If we are not within a method call - bail out and return    void
            if (element == null)
                return new string[] { STR_Void };

            LanguageElement parentMethodCall = element.Parent;
            if (parentMethodCall == null)
                return new string[] { STR_Void };

            if (IsHasArguments(parentMethodCall))
            {
                System.Collections.Generic.List<string> typeNames = new System.Collections.Generic.List<string>();
                IElementCollection possibleDeclarations = GetPossibleMethodDeclarations(parentMethodCall);
                if (possibleDeclarations != null && possibleDeclarations.Count > 0)
                {
                    foreach (IElement possibleDeclaration in possibleDeclarations)
                    {
                        IMethodElement methodElement = possibleDeclaration as IMethodElement;
                        if (methodElement != null)
                        {
                            string typeName = GetArgumentTypeFromMethod(methodElement, parentMethodCall, element);
                            // Duplicates and empty answers are dropped. If candidates exist but
                            // none matches the argument count or position, the returned array is
                            // empty.
                            if (!string.IsNullOrEmpty(typeName) && !typeNames.Contains(typeName))
                                typeNames.Add(typeName);
                        }
                    }
                    return typeNames.ToArray();
                }
            }
            return new string[] { GetElementType(element) };
        }
        #endregion
        #endregion
        #endregion
    }
}
