/*
 * Generates source text for a forwarding copy of a renamed method or property. The copy keeps the
 * old signature, passes the call on to the member under its new name, and is marked Obsolete and
 * EditorBrowsable(Never). GetSafeExpansion is the entry point: it reloads the warning message into
 * the shared static field, sends the member to the method or property builder, and puts the
 * member's XML doc comment text in front of the result. Both builders work through an
 * ElementBuilder. They copy access modifiers with abstract turned into virtual and add the
 * forwarding body. They then add the two marker attributes and the source's own attribute sections
 * before generating code.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

using Attribute = DevExpress.SolriNex.StructuralParser.Attribute;

namespace Refactor_Renaming.Safe
{
    public class Renaming
    {
        /// <summary>
        /// Warning text for the Obsolete attribute, with %NewName% as its placeholder. It is static
        /// and shared across calls, and LoadOptions refreshes it at the start of every
        /// GetSafeExpansion call, so AddObsoleteAttribute depends on that having run first.
        /// </summary>
        static string _AttrWarningMessage;

        /// <summary>
        /// Only static members are used, and the private constructor keeps the class from being
        /// instantiated.
        /// </summary>
        private Renaming()
        {

        }

        private static void TransferOptionsToFields(SafeRenameOptions options)
        {
            _AttrWarningMessage = options.AttrWarningMessage;
        }

        /// <summary>
        /// Reads the stored options and copies the warning message into the static field; no other
        /// option is used here.
        /// </summary>
        private static void LoadOptions()
        {
            SafeRenameOptions options = OptSafeRename.LoadOptions();
            TransferOptionsToFields(options);
        }

        /// <summary>
        /// Builds the call arguments that pass on every parameter of source by name, in order. A
        /// parameter with no name is renamed in place to p plus a counter that counts unnamed
        /// parameters only, so (int x, int, ref int) gives the arguments x, p0 and p1, with p1
        /// wrapped in its ref direction. A null source gives an empty collection.
        /// </summary>
        private static ExpressionCollection GetArgumentsFromParameters(Method source)
        {
            ExpressionCollection args = new ExpressionCollection();
            if (source == null)
                return args;
            string defParamName = "p";
            int paramIndex = 0;
            for (int i = 0; i < source.ParameterCount; i++)
            {
                Param param = source.Parameters[i] as Param;
                if (param != null)
                {
                    string name = param.Name;
                    if (SolriNex.StrUtil.IsNullOrEmpty(name))
                    {
                        name = defParamName + paramIndex.ToString();
                        // Writing the name back keeps the generated signature declaring the same
                        // name that the forwarding argument refers to.
                        param.Name = name;
                        paramIndex++;
                    }
                    ElementReferenceExpression expr = new ElementReferenceExpression(name);
                    // Any direction other than In is wrapped, so out and ref are kept at the call
                    // site.
                    if (param.Direction == ArgumentDirection.In)
                        args.Add(expr);
                    else
                        args.Add(new ArgumentDirectionExpression(param.Direction, expr));
                }
            }
            return args;
        }

        /// <summary>
        /// A null or empty name gives null, which the caller skips instead of adding an empty type
        /// argument.
        /// </summary>
        private static TypeReferenceExpression GetTypeArgumentFromTypeParameter(TypeParameter param)
        {
            if (param == null || param.Name == null || param.Name.Length == 0)
                return null;
            return new TypeReferenceExpression(param.Name);
        }

        /// <summary>
        /// Turns each type parameter of method into a type argument by name, so a source Foo&lt;T,
        /// U&gt; forwards to NewName&lt;T, U&gt;. A null or non-generic method gives an empty
        /// collection.
        /// </summary>
        private static TypeReferenceExpressionCollection GetTypeArgumentsFromGenericModifier(Method method)
        {
            TypeReferenceExpressionCollection typeArgs = new TypeReferenceExpressionCollection();
            if (method == null || method.GenericModifier == null || method.GenericModifier.TypeParameters == null ||
                method.GenericModifier.TypeParameters.Count == 0)
                return typeArgs;
            for (int i = 0; i < method.GenericModifier.TypeParameters.Count; i++)
            {
                TypeReferenceExpression typeArg = GetTypeArgumentFromTypeParameter(method.GenericModifier.TypeParameters[i]);
                if (typeArg != null)
                    typeArgs.Add(typeArg);
            }
            return typeArgs;
        }

        /// <summary>
        /// Statement calls and call expressions both keep the method reference in Qualifier. Any
        /// other element, or a qualifier that is not a MethodReferenceExpression, gives null.
        /// </summary>
        private static MethodReferenceExpression GetMethodReference(LanguageElement methodInvoke)
        {
            MethodReferenceExpression result = null;
            if (methodInvoke is MethodCall)
                result = (methodInvoke as MethodCall).Qualifier as MethodReferenceExpression;
            else
                if (methodInvoke is MethodCallExpression)
                    result = (methodInvoke as MethodCallExpression).Qualifier as MethodReferenceExpression;
            return result;
        }

        /// <summary>
        /// Type arguments come from sourceMethod's generic modifier, not from the invocation. With
        /// no type parameters, the reference is left without type arguments.
        /// </summary>
        private static void AddTypeArgumentsToMethodInvoke(LanguageElement methodInvoke, Method sourceMethod)
        {
            if (methodInvoke == null)
                return;
            MethodReferenceExpression mr = GetMethodReference(methodInvoke);
            if (mr == null)
                return;
            TypeReferenceExpressionCollection typeArgs = GetTypeArgumentsFromGenericModifier(sourceMethod);
            if (typeArgs == null || typeArgs.Count == 0)
                return;
            mr.TypeArguments = typeArgs;
        }

        /// <summary>
        /// Fills parent's body with a single forwarding statement to newName. A Function becomes
        /// return newName(args), and every other method type becomes a plain call statement, so a
        /// value is returned only where the source returns one. Arguments are taken from parent,
        /// whose parameters may be renamed during that step.
        /// </summary>
        private static void AddMehodStatements(Method parent, Method sourceMethod, string newName)
        {
            if (parent == null || sourceMethod == null)
                return;
            MethodReferenceExpression methodRef = new MethodReferenceExpression(newName, SourceRange.Empty);

            switch (sourceMethod.MethodType)
            {
                case MethodTypeEnum.Function:
                    MethodCallExpression methodCallExpr = new MethodCallExpression(methodRef);
                    methodCallExpr.Arguments = GetArgumentsFromParameters(parent);
                    AddTypeArgumentsToMethodInvoke(methodCallExpr, sourceMethod);
                    Return function = new Return();
                    function.Expression = methodCallExpr;
                    parent.AddNode(function);
                    break;
                default:
                    MethodCall methodCall = new MethodCall();
                    methodCall.Qualifier = methodRef;
                    methodCall.Arguments = GetArgumentsFromParameters(parent);
                    AddTypeArgumentsToMethodInvoke(methodCall, sourceMethod);
                    parent.AddNode(methodCall);
                    break;
            }
        }

        /// <summary>
        /// Clones the source getter without its child nodes, then gives it a body that returns
        /// newName. Nothing is added when the source has no getter.
        /// </summary>
        private static void AddGetterToProperty(ElementBuilder builder, Property parent, Property sourceProperty,
            string newName)
        {
            if (parent == null || sourceProperty == null || sourceProperty.Getter == null)
                return;
            ElementCloneOptions options = new ElementCloneOptions();
            options.CloneNodes = false;
            Get getter = sourceProperty.Getter.Clone(options) as Get;
            builder.AddNode(parent, getter);
            builder.AddReturn(getter, newName);
        }

        private static void AddParameterToSetter(ElementBuilder builder, Set setter, string paramType,
            string paramName)
        {
            if (setter == null || String.IsNullOrEmpty(paramType) || String.IsNullOrEmpty(paramName))
                return;
            builder.AddInParam(setter, paramType, paramName);
        }

        /// <summary>
        /// Builds a setter whose body assigns the value parameter to newName. Detail nodes and
        /// parameters of the clone are cleared, so no copied parameter doubles the one added
        /// afterwards with the property's type.
        /// </summary>
        private static void AddSetterToProperty(ElementBuilder builder, Property parent, Property sourceProperty,
            string newName)
        {
            if (parent == null || sourceProperty == null || sourceProperty.Setter == null)
                return;
            // valueExpr serves both as the assigned expression and as the name of the added
            // parameter, so the two always agree.
            string valueExpr = SolriNex.Strings.Format("FormatParamName", "value");
            ElementCloneOptions options = new ElementCloneOptions();
            options.CloneNodes = false;
            Set setter = sourceProperty.Setter.Clone(options) as Set;
            setter.DetailNodes.Clear();
            if (setter.Parameters != null)
                setter.Parameters.Clear();
            builder.AddNode(parent, setter);
            builder.AddAssignment(setter, newName, valueExpr);
            AddParameterToSetter(builder, setter, parent.MemberType, valueExpr);
        }

        /// <summary>
        /// Collects each attribute argument as its raw text from the active document, so it can be
        /// emitted again as written. Arguments with an empty range are skipped, and a null
        /// attribute or no active document gives an empty list.
        /// </summary>
        private static StringCollection GetArgumentsFromAttribute(Attribute attr)
        {
            StringCollection result = new StringCollection();
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if (attr == null || document == null)
                return result;
            for (int i = 0; i < attr.ArgumentCount; i++)
            {
                SourceRange range = attr.Arguments[i].Range;
                if (range.IsEmpty == false)
                {
                    string text = document.GetText(range);
                    result.Add(text);
                }
            }
            return result;
        }

        /// <summary>
        /// Adds a new attribute section to target, so each attribute added through this overload
        /// sits in its own section.
        /// </summary>
        private static void AddAttribute(ElementBuilder builder, Member target, Expression attrQualifier, string attrName, StringCollection arguments, bool useArgsAsSnippetExpression)
        {
            if (target == null)
                return;
            AttributeSection attrSection = builder.AddAttributeSection(target);
            AddAttribute(builder, attrSection, attrQualifier, attrName, arguments, useArgsAsSnippetExpression);
        }

        /// <summary>
        /// With useArgsAsSnippetExpression set, each argument is parsed as code text. Otherwise it
        /// becomes a primitive value, so a message string is emitted as a string literal.
        /// </summary>
        private static void AddAttribute(ElementBuilder builder, AttributeSection target, Expression attrQualifier, string attrName, StringCollection arguments, bool useArgsAsSnippetExpression)
        {
            if (target == null)
                return;
            Expression q = null;
            // The qualifier is cloned rather than reused, because it may belong to the source
            // member's tree.
            if (attrQualifier != null)
                q = attrQualifier.Clone() as Expression;
            Attribute attr = builder.AddAttribute(target, q, attrName);
            for (int i = 0; i < arguments.Count; i++)
            {
                Expression arg = null;
                if (useArgsAsSnippetExpression)
                    arg = builder.BuildSnippetExpression(arguments[i]);
                else
                    arg = builder.BuildPrimitiveFromObject(arguments[i]);
                builder.AddArgument(attr, arg);
            }
        }

        /// <summary>
        /// With the default message and a newName of Bar, the placeholder is replaced to give the
        /// literal "Use Bar instead.". The System qualifier is added only when the active document
        /// has no System namespace reference. With no active document, the attribute is left
        /// unqualified.
        /// </summary>
        private static void AddObsoleteAttribute(ElementBuilder builder, Member target, string newName)
        {
            StringCollection args = new StringCollection();
            string message = _AttrWarningMessage.Replace("%NewName%", newName);
            args.Add(message);
            TypeReferenceExpression q = null;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if (document != null && document.NamespaceReferences.ContainsKey("System") == false)
                q = new TypeReferenceExpression("System");
            AddAttribute(builder, target, q, "Obsolete", args, false);
        }

        /// <summary>
        /// Uses a separate builder for the active language to render EditorBrowsableState.Never as
        /// code text, which is then passed on as a snippet argument.
        /// </summary>
        private static string GetEditorBrowsableState()
        {
            ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
            builder.AddMemberAccessReference(null, "EditorBrowsableState", "Never",
                MemberAccesOperatorType.DirectAccess);
            return builder.GenerateCode();
        }

        private static void AddBrowseableAttribute(ElementBuilder builder, Member target)
        {
            StringCollection args = new StringCollection();
            string state = GetEditorBrowsableState();
            args.Add(state);
            AddAttribute(builder, target, null, "EditorBrowsable", args, true);
        }

        /// <summary>
        /// Copies every attribute of src into dest with the same qualifier and name. The arguments
        /// are taken as source text, so they are reproduced as written.
        /// </summary>
        private static void AddAttributes(ElementBuilder builder, AttributeSection src, AttributeSection dest)
        {
            if (src == null || dest == null)
                return;
            for (int i = 0; i < src.AttributeCollection.Count; i++)
            {
                Attribute attr = src.AttributeCollection[i] as Attribute;
                if (attr != null)
                {
                    StringCollection args = GetArgumentsFromAttribute(attr);
                    AddAttribute(builder, dest, attr.Qualifier, attr.Name, args, true);
                }
            }
        }

        /// <summary>
        /// Creates one destination section per source section, which keeps the source's grouping of
        /// attributes.
        /// </summary>
        private static void AddInitialAttributes(ElementBuilder builder, Member target, Member source)
        {
            if (target == null || source == null)
                return;
            for (int i = 0; i < source.AttributeSectionsCount; i++)
            {
                AttributeSection srcSection = source.AttributeSections[i] as AttributeSection;
                AttributeSection dstSection = builder.AddAttributeSection(target);
                AddAttributes(builder, srcSection, dstSection);
            }
        }

        /// <summary>
        /// Matches attrName by exact, case-sensitive comparison with each attribute's Name. A null
        /// source reports false, while a null or empty attrName reports true, so callers then skip
        /// adding that attribute.
        /// </summary>
        private static bool HasAttribute(Member source, string attrName)
        {
            if (source == null)
                return false;
            if (attrName == null || attrName == String.Empty)
                return true;
            for (int i = 0; i < source.AttributeCount; i++)
            {
                Attribute attr = source.Attributes[i] as Attribute;
                if (attr != null && attr.Name == attrName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sets a clone of source's generic modifier on target when source has one.
        /// </summary>
        private static void AddGenericToMember(Member target, Member source)
        {
            if (target == null || source == null)
                return;
            if (source.GenericModifier != null)
                target.SetGenericModifier(source.GenericModifier.Clone() as GenericModifier);
        }

        /// <summary>
        /// Obsolete and EditorBrowsable are each added only when source lacks an attribute with
        /// that exact name, so copying the source's own attributes afterwards does not duplicate
        /// them. The two marker attributes come in sections ahead of the copied ones.
        /// </summary>
        private static void AddAttibutesToMember(ElementBuilder builder, Member target, Member source, string newName)
        {
            if (target == null)
                return;
            if (!HasAttribute(source, "Obsolete"))
                AddObsoleteAttribute(builder, target, newName);
            if (!HasAttribute(source, "EditorBrowsable"))
                AddBrowseableAttribute(builder, target);
            AddInitialAttributes(builder, target, source);
        }

        private static void CopyAccessModifiers(AccessSpecifiers src, AccessSpecifiers dest)
        {
            if (src == null || dest == null)
                return;
            dest.IsAbstract = src.IsAbstract;
            dest.IsDefault = src.IsDefault;
            dest.IsExtern = src.IsExtern;
            dest.IsNew = src.IsNew;
            dest.IsOverloads = src.IsOverloads;
            dest.IsOverride = src.IsOverride;
            dest.IsSealed = src.IsSealed;
            dest.IsStatic = src.IsStatic;
            dest.IsUnsafe = src.IsUnsafe;
            dest.IsVirtual = src.IsVirtual;
            dest.IsVolatile = src.IsVolatile;
        }

        /// <summary>
        /// Returns a fresh copy of the modifier flags with abstract replaced by virtual. The
        /// generated member has a body, which an abstract member cannot have, and virtual still
        /// lets subclasses override it. A null input gives null.
        /// </summary>
        private static AccessSpecifiers GetAccessSpecifiers(AccessSpecifiers accessSpecifiers)
        {
            if (accessSpecifiers == null)
                return null;
            AccessSpecifiers result = new AccessSpecifiers();
            CopyAccessModifiers(accessSpecifiers, result);
            if (accessSpecifiers.IsAbstract)
            {
                result.IsAbstract = false;
                result.IsVirtual = true;
            }
            return result;
        }

        /// <summary>
        /// Removes every parameter that has no name and the type void. The loop runs from the last
        /// index down, so a removal does not shift the indices still to be visited.
        /// </summary>
        private static void ProcessParameters(Method method)
        {
            if (method == null || method.ParameterCount == 0)
                return;
            int index = method.ParameterCount;
            for (int i = index-1; i >= 0; i--)
            {
                Param param = method.Parameters[i] as Param;
                if (param != null && SolriNex.StrUtil.IsNullOrEmpty(param.Name) && param.MemberType == "void")
                    method.RemoveDetailNode(param);
            }
        }

        private static string GetSafeExpansionForMethod(Method element, string newName, string languageID)
        {
            ElementBuilder builder = SolriNex.Language.GetElementBuilder(languageID);
            Method newMethod = element.CreateMethod();
            // Parameters are cleaned before the forwarding statement is built, so its arguments
            // refer only to parameters that remain.
            ProcessParameters(newMethod);
            newMethod.RemoveAllNodes();
            newMethod.AccessSpecifiers = GetAccessSpecifiers(element.AccessSpecifiers);
            AddMehodStatements(newMethod, element, newName);
            builder.AddNode(null, newMethod);
            AddAttibutesToMember(builder, newMethod, element, newName);
            return builder.GenerateCode(languageID);
        }

        private static string GetSafeExpansionForProperty(Property element, string newName, string languageID)
        {
            ElementBuilder builder = SolriNex.Language.GetElementBuilder(languageID);
            // The new property keeps the old name and type. The name qualifier and type reference
            // are cloned, and visibility and access specifiers are carried over.
            Property newProperty = builder.AddProperty(null, element.MemberType, element.Name);
            if (element.NameQualifier != null)
                newProperty.NameQualifier = element.NameQualifier.Clone() as Expression;
            if (element.MemberTypeReference != null)
                newProperty.MemberTypeReference = element.MemberTypeReference.Clone() as TypeReferenceExpression;
            newProperty.Visibility = element.Visibility;
            newProperty.AccessSpecifiers = GetAccessSpecifiers(element.AccessSpecifiers);
            // The active language decides this, not languageID. In Basic, a property that is
            // neither read-only nor write-only requests both accessors. The helpers still add
            // nothing when the source lacks that accessor, so a C# property with only a getter
            // gets only a getter.
            bool isBasicLanguage = SolriNex.Language.Active == "Basic";
            bool mustCreateBothAccessors = isBasicLanguage && !element.IsReadOnly && !element.IsWriteOnly;
            // Parsed as (HasGetter || IsReadOnly) ? true : mustCreateBothAccessors.
            bool createGetter = element.HasGetter || element.IsReadOnly ? true : mustCreateBothAccessors;
            bool createSetter = element.HasSetter || element.IsWriteOnly ? true : mustCreateBothAccessors;
            if (createGetter)
                AddGetterToProperty(builder, newProperty, element, newName);
            if (createSetter)
                AddSetterToProperty(builder, newProperty, element, newName);
            AddGenericToMember(newProperty, element);
            AddAttibutesToMember(builder, newProperty, element, newName);
            return builder.GenerateCode();
        }

        /// <summary>
        /// Returns the raw doc comment text from the active document followed by a newline, so the
        /// comment sits on its own lines above the generated code. The result is empty when there
        /// is no doc comment, no document or an empty range.
        /// </summary>
        private static string GetXmlExpansion(Member element)
        {
            if (element == null || element.DocComment == null)
                return string.Empty;
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            SourceRange range = element.DocComment.Range;
            if (document == null || range.IsEmpty)
                return string.Empty;
            return document.GetText(range) + Environment.NewLine;
        }

        /// <summary>
        /// Returns an empty string for null, for a member that is neither a method nor a property,
        /// and when generation produces no code. Otherwise it returns the doc comment text followed
        /// by the generated member.
        /// </summary>
        public static string GetSafeExpansion(Member member, string newName, string languageID)
        {
            if (member == null)
                return string.Empty;
            // This must come before generation, because AddObsoleteAttribute reads the static
            // field it sets.
            LoadOptions();
            string expansionCode = string.Empty;
            if (member is Method)
                expansionCode = GetSafeExpansionForMethod(member as Method, newName, languageID);
            else
                if (member is Property)
                    expansionCode = GetSafeExpansionForProperty(member as Property, newName, languageID);
            if (SolriNex.StrUtil.IsNullOrEmpty(expansionCode))
                return string.Empty;
            string xmlExpansion = GetXmlExpansion(member);
            return xmlExpansion + expansionCode;
        }
    }
}
