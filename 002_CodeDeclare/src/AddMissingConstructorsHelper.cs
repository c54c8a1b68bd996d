/*
 * Finds constructors that a type's base type declares but the type itself lacks, and generates C#
 * source text that re-declares them, each chaining to the base constructor. GetMissingConstructors
 * resolves the ancestor, collects the constructors of both types through GetTypeConstructors, and
 * keeps those ancestor constructors that have no matching signature in the derived type.
 * GetConstructorsCode turns each constructor into a new Method named after the target type. That
 * Method copies the visibility, the static flag, the parameters and any doc comment and
 * attributes, and generic type parameters are swapped for the base reference's type arguments.
 * Namespaces of parameter types are gathered into a caller-supplied list along the way.
 */
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.Localization;

namespace Code_Declare {
	internal class AddMissingConstructorsHelper {
		#region private const
		/// <summary>
		/// Full name looked up as the ancestor when a non-static class declares no base type.
		/// </summary>
		private const string STR_SystemObject = "System.Object";
		#endregion

		#region private static methods
		/// <summary>
		/// Returns true when any constructor in activeTypeConstructors has parameters matching
		/// constructor's according to SignatureHelper.ParametersMatch. Null inputs give false, so
		/// the caller treats the constructor as missing.
		/// </summary>
		private static bool ConstructorIsExist(IElementCollection activeTypeConstructors, IMethodElement constructor) {
			if (activeTypeConstructors == null || constructor == null)
				return false;

			bool isStaticConstructor = constructor.IsStatic;
			foreach (IElement element in activeTypeConstructors) {
				IMethodElement ctor = element as IMethodElement;
				if (ctor == null)
					continue;

				IParameterElementCollection paramsCollection = ctor.Parameters;
				if (!SignatureHelper.ParametersMatch(ParserServices.SourceTreeResolver, paramsCollection, constructor.Parameters))
					continue;

				// Parameterless constructors must also agree on being static. For example, a
				// derived type with only a static Foo() still lacks the base's instance Foo(),
				// because both have zero parameters but IsStatic differs.
				if (paramsCollection.Count == 0 && isStaticConstructor != ctor.IsStatic)
					continue;

				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the resolved primary ancestor, or null if it does not resolve to a type element.
		/// With no declared ancestor, a non-static class gets System.Object by name lookup, and
		/// every other kind of type gets null.
		/// </summary>
		private static ITypeElement GetAncestorType(ITypeElement type) {
			if (type == null)
				return null;

			ITypeReferenceExpression typeExp = type.PrimaryAncestor;
			if (typeExp == null) {
				IClassElement classElement = type as IClassElement;
				if (classElement != null && !classElement.IsStatic
					&& !(type is IInterfaceElement) && !(type is IStructElement))
					return ParserServices.SourceModelService.FindType(STR_SystemObject);
				return null;
			}

			return typeExp.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
		}

		/// <summary>
		/// Walks the ancestor constructors in order and collects those absent from
		/// activeTypeConstructors. With skipDefaultConstructor, a public parameterless base
		/// constructor is left out. With breakOnFirstFound the result holds at most one element.
		/// Null inputs yield an empty collection rather than null.
		/// </summary>
		private static IElementCollection GetMissingConstructors(IElementCollection ancestorTypeConstructors,
			IElementCollection activeTypeConstructors, bool breakOnFirstFound, bool skipDefaultConstructor) {
			IElementCollection missingConstructors = new IElementCollection();
			if (ancestorTypeConstructors == null || activeTypeConstructors == null)
				return missingConstructors;

			foreach (IElement element in ancestorTypeConstructors) {
				IMethodElement ctor = element as IMethodElement;
				if (ctor == null)
					continue;

				if (ConstructorIsExist(activeTypeConstructors, ctor))
					continue;

				if (skipDefaultConstructor && (ctor.Visibility == MemberVisibility.Public && ctor.Parameters.Count == 0))
					continue;

				missingConstructors.Add(ctor);
				if (breakOnFirstFound)
					break;
			}
			return missingConstructors;
		}

		/// <summary>
		/// Returns an empty string for null inputs, for elements that do not convert to a Method,
		/// and for private constructors. Otherwise it builds a new constructor named after the
		/// target type in three steps: properties, then initializer and body, then parameters. The
		/// doc comment and attribute text is placed in front of the generated code.
		/// </summary>
		private static string GenerateConstructor(IMethodElement constructor, TypeDeclaration type, bool isFirst, List<string> dependantNamespaces) {
			if (constructor == null || type == null)
				return string.Empty;

			Method sourceConstructor = constructor.ToLanguageElement() as Method;
			if (sourceConstructor == null)
				return string.Empty;

			if (sourceConstructor.Visibility == MemberVisibility.Private)
				return string.Empty;

			string typeName = type.Name;
			Method targetConstructor = new Method(typeName);
			SetConstructorProperties(targetConstructor, sourceConstructor);
			SetConstructorNodes(targetConstructor, sourceConstructor, isFirst);
			SetConstructorParameters(targetConstructor, sourceConstructor, type, dependantNamespaces);

			string supportElements = GetSupportElementsCode(sourceConstructor, typeName);
			string code = SolriNex.Language.GenerateElement(targetConstructor);
			return supportElements + code;
		}

		/// <summary>
		/// The first generated constructor body holds the caret text command and every later one
		/// holds a marker, each followed by a line break.
		/// </summary>
		private static SnippetCodeElement GenerateConstructorBody(bool isFirst) {
			string strCaret = isFirst ? TextCommands.Caret : TextCommands.Marker;
			return new SnippetCodeElement(strCaret + "\r\n");
		}

		/// <summary>
		/// Clones the parameter and rewrites its type. The namespace of the parameter's element
		/// type is added to dependantNamespaces once. A type parameter of the base is replaced by
		/// the matching type argument from the target's base reference. The result is then
		/// simplified against the target file and printed with its namespace stripped.
		/// </summary>
		private static Param GetConstructorParameter(Param param, TypeDeclaration type,
			List<string> dependantNamespaces) {
			if (param == null || type == null)
				return null;

			Param constructorParameter = (Param)param.Clone();
			TypeReferenceExpression memberTypeReferenceExpression = param.MemberTypeReference;

			ITypeReferenceExpression memberTypeRef = memberTypeReferenceExpression.GetElementType();
			if (memberTypeRef != null) {
				ITypeElement memberType = memberTypeRef.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
				if (memberType != null && memberType.ParentNamespace != null) {
					string memberTypeNamespace = memberType.ParentNamespace.FullName;
					if (!dependantNamespaces.Contains(memberTypeNamespace))
						dependantNamespaces.Add(memberTypeNamespace);
				}
			}

			if (memberTypeReferenceExpression != null) {
				TypeParameter typeParameter = GetGenericTypeParameter(memberTypeReferenceExpression);
				TypeReferenceExpression genericTypeArgument = GetGenericTypeArgument(typeParameter, type,
					memberTypeReferenceExpression);
				if (genericTypeArgument != null)
					memberTypeReferenceExpression = genericTypeArgument;

				memberTypeReferenceExpression = SourceModelUtils.SimplifyTypeReference(type.FileNode,
					memberTypeReferenceExpression);
				string strMemberTypeReferenceExpression = SolriNex.Language.GenerateExpressionCode(
					memberTypeReferenceExpression);
				strMemberTypeReferenceExpression = SolriNex.Source.StripNamespace(strMemberTypeReferenceExpression);
				constructorParameter.MemberTypeReference = new TypeReferenceExpression(strMemberTypeReferenceExpression);
			}

			return constructorParameter;
		}

		/// <summary>
		/// Builds a base-constructor initializer that passes each source parameter by name, in
		/// order. For example, a source constructor taking (int a, string b) yields arguments a and
		/// b.
		/// </summary>
		private static ConstructorInitializer GenerateInitializer(Method sourceConstructor) {
			if (sourceConstructor == null)
				return null;

			ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();
			ExpressionCollection arguments = new ExpressionCollection();
			foreach (LanguageElement param in sourceConstructor.Parameters) {
				string strParam = param.Name;
				arguments.Add(new ElementReferenceExpression(strParam));
			}

			string strTypeName = sourceConstructor.Name;
			return eb.BuildConstructorInitializer(strTypeName, arguments);
		}

		/// <summary>
		/// Picks the type argument by the type parameter's index in its GenericModifier, using 0
		/// when the index is not found. For example, with base Base&lt;K, V&gt; and a target
		/// deriving from Base&lt;int, string&gt;, a parameter typed V gives position 1 and resolves
		/// to string. Returns null when the position is past the argument count.
		/// </summary>
		private static TypeReferenceExpression GetGenericTypeArgument(TypeParameter typeParameter, TypeDeclaration type,
			TypeReferenceExpression typeRef) {
			if (typeParameter == null || type == null || typeRef == null)
				return null;

			int position = 0;
			GenericModifier gm = typeParameter.Parent as GenericModifier;
			if (gm != null)
				position = gm.TypeParameters.IndexOf(typeParameter);
			if (position < 0)
				position = 0;

			ITypeReferenceExpression typeExp = type.PrimaryAncestorType;
			ITypeReferenceExpressionCollection typeArguments = typeExp.TypeArguments;
			if (typeArguments != null && position < typeArguments.Count) {
				TypeReferenceExpression typeArgument = typeArguments[position].ToLanguageElement()
					as TypeReferenceExpression;
				if (typeArgument != null) {
					// A generic reference such as List<V> keeps its outer type, but all of its
					// type arguments are replaced by the single resolved argument, giving
					// List<string>.
					if (typeRef.IsGeneric) {
						TypeReferenceExpression typeReferenceClone = (TypeReferenceExpression)typeRef.Clone();
						typeReferenceClone.TypeArguments.Clear();
						typeReferenceClone.TypeArguments.Add(typeArgument);
						return typeReferenceClone;
					}
					return (TypeReferenceExpression)typeArgument.Clone();
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the type parameter that typeRef names directly. For a generic reference that
		/// does not name one, it uses the first type argument's declaration instead and ignores any
		/// further arguments.
		/// </summary>
		private static TypeParameter GetGenericTypeParameter(TypeReferenceExpression typeRef) {
			if (typeRef == null)
				return null;

			ITypeParameter typeParameter = typeRef.GetDeclaration() as ITypeParameter;
			if (typeParameter == null && typeRef.IsGeneric && typeRef.TypeArguments.Count > 0) {
				TypeReferenceExpression typeArgument = typeRef.TypeArguments[0];
				if (typeArgument != null)
					typeParameter = typeArgument.GetDeclaration() as ITypeParameter;
			}
			if (typeParameter == null)
				return null;

			return typeParameter.ToLanguageElement() as TypeParameter;
		}

		/// <summary>
		/// Emits the member's doc comment first and then each attribute section, all cloned so the
		/// source constructor's tree is left unchanged. In the doc comment, the source type name is
		/// replaced by the target type name.
		/// </summary>
		private static string GetSupportElementsCode(Member member, string targetTypeName) {
			if (member == null || targetTypeName == null)
				return string.Empty;

			LanguageElement clonedElement = null;
			ElementList root = new ElementList();
			if (member.DocComment != null) {
				clonedElement = (LanguageElement)member.DocComment.Clone();
				ReplaceTypeNameInXMLText(member, clonedElement as XmlDocComment, targetTypeName);
				root.AddNode(clonedElement);
			}

			for (int i = 0; i < member.AttributeSectionsCount; i++) {
				LanguageElement attributeSection = member.AttributeSections[i] as LanguageElement;
				if (attributeSection != null) {
					clonedElement = (LanguageElement)attributeSection.Clone();
					root.AddNode(clonedElement);
				}
			}

			return SolriNex.Language.GenerateElement(root);
		}

		/// <summary>
		/// The name being replaced is that of the member's declaring type, which is the base type
		/// the constructor came from.
		/// </summary>
		private static void ReplaceTypeNameInXMLText(Member member, XmlDocComment xmlDocComment, string targetTypeName) {
			if (member == null || xmlDocComment == null || string.IsNullOrEmpty(targetTypeName))
				return;

			LanguageElement parentTypeDeclaration = member.GetParentTypeDeclaration();
			if (parentTypeDeclaration == null)
				return;

			ReplaceTypeNameInXMLTextInNodes(xmlDocComment.Nodes, parentTypeDeclaration.Name, targetTypeName);
		}

		/// <summary>
		/// XmlText nodes have every substring occurrence replaced, so text containing a longer name
		/// that starts with the source name changes too. Attributes change only when their whole
		/// value equals the source name. All other nodes are searched recursively through both
		/// Nodes and DetailNodes.
		/// </summary>
		private static void ReplaceTypeNameInXMLTextInNodes(NodeList nodes, string sourceTypeName, string targetTypeName) {
			if (nodes == null || string.IsNullOrEmpty(sourceTypeName) || string.IsNullOrEmpty(targetTypeName))
				return;

			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement node = nodes[i] as LanguageElement;
				if (node is XmlText) {
					string name = node.Name;
					if (name.IndexOf(sourceTypeName) >= 0) {
						name = name.Replace(sourceTypeName, targetTypeName);
						node.Name = name;
					}
				} else if (node is XmlAttribute) {
					XmlAttribute xmlAttribute = node as XmlAttribute;
					if (xmlAttribute != null && xmlAttribute.Value == sourceTypeName)
						xmlAttribute.Value = targetTypeName;
				} else {
					ReplaceTypeNameInXMLTextInNodes(node.Nodes, sourceTypeName, targetTypeName);
					ReplaceTypeNameInXMLTextInNodes(node.DetailNodes, sourceTypeName, targetTypeName);
				}
			}
		}

		private static void SetConstructorNodes(Method newConstructor, Method sourceConstructor, bool isFirst) {
			// Only constructors with parameters get an explicit initializer, and the body node is
			// added after it.
			if (sourceConstructor.ParameterCount > 0) {
				ConstructorInitializer constructorInitializer = GenerateInitializer(sourceConstructor);
				ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();
				eb.AddConstructorInitializer(newConstructor, constructorInitializer);
			}
			newConstructor.AddNode(GenerateConstructorBody(isFirst));
		}

		private static void SetConstructorParameters(Method newConstructor,
			Method sourceConstructor, TypeDeclaration type, List<string> dependantNamespaces) {
			if (newConstructor == null || sourceConstructor == null || type == null)
				return;

			foreach (Param param in sourceConstructor.Parameters) {
				Param constructorParameter = GetConstructorParameter(param, type, dependantNamespaces);
				newConstructor.Parameters.Add(constructorParameter);
			}
		}

		/// <summary>
		/// Copies visibility and the static flag, so a protected base constructor produces a
		/// protected one in the target type.
		/// </summary>
		private static void SetConstructorProperties(Method newConstructor, Method sourceConstructor) {
			if (newConstructor == null || sourceConstructor == null)
				return;

			newConstructor.MethodType = MethodTypeEnum.Standard;
			newConstructor.Visibility = sourceConstructor.Visibility;
			newConstructor.IsStatic = sourceConstructor.IsStatic;
		}
		#endregion

		#region public static methods
		/// <summary>
		/// Defaults to not being at the start of a code block, and passes a fresh namespace list
		/// that the caller never sees.
		/// </summary>
		public static string GetConstructorsCode(IElementCollection constructors, TypeDeclaration type) {
			return GetConstructorsCode(constructors, type, false);
		}
		public static string GetConstructorsCode(IElementCollection constructors, TypeDeclaration type, bool isCodeBlockStart) {
			List<string> dependantNamespaces = new List<string>();
			return GetConstructorsCode(constructors, type, isCodeBlockStart, dependantNamespaces);
		}

		/// <summary>
		/// Concatenates the generated constructors in collection order. isFirst is cleared after
		/// the first IMethodElement even when that element produced empty text, as a private
		/// constructor does. When not at the start of a code block, the result is prefixed with a
		/// line break.
		/// </summary>
		public static string GetConstructorsCode(IElementCollection constructors, TypeDeclaration type,
			bool isCodeBlockStart, List<string> dependantNamespaces) {
			string strConstructors = string.Empty;
			if (constructors == null || type == null)
				return strConstructors;

			bool isFirst = true;
			foreach (IElement element in constructors) {
				IMethodElement ctor = element as IMethodElement;
				if (ctor != null) {
					strConstructors += GenerateConstructor(ctor, type, isFirst, dependantNamespaces);
					isFirst = false;
				}
			}
			if (!isCodeBlockStart)
				return "\r\n" + strConstructors;
			return strConstructors;
		}

		/// <summary>
		/// Returns null when there is no ancestor, when the ancestor has no non-private
		/// constructors, or when the target's collection is null. Otherwise it returns a collection
		/// that may be empty. Private constructors of the target are included, so a private
		/// constructor with a matching signature counts as existing.
		/// </summary>
		public static IElementCollection GetMissingConstructors(ITypeElement type,
			bool breakOnFirstFound, bool skipDefaultConstructor) {
			ITypeElement ancestorType = GetAncestorType(type);
			if (ancestorType == null)
				return null;

			IElementCollection ancestorTypeConstructors = GetTypeConstructors(ancestorType, true);
			if (ancestorTypeConstructors == null || ancestorTypeConstructors.Count == 0)
				return null;

			IElementCollection activeTypeConstructors = GetTypeConstructors(type, false);
			if (activeTypeConstructors == null)
				return null;

			return GetMissingConstructors(ancestorTypeConstructors, activeTypeConstructors,
				breakOnFirstFound, skipDefaultConstructor);
		}

		/// <summary>
		/// Re-finds the type in its project by full name and uses that element when found. It keeps
		/// only constructors declared directly on the type, skipping private ones when asked and
		/// internal ones when the type comes from a referenced assembly.
		/// </summary>
		public static IElementCollection GetTypeConstructors(ITypeElement type, bool skipPrivate) {
			IElementCollection constructors = new IElementCollection();
			if (type == null)
				return constructors;

			// get the actual type from the project so we can work with it
			ITypeElement actualType = null;
			IProjectElement activeProject = type.Project;
			if (activeProject != null) {
				// Symbol synchronization is turned off only for the lookup, and the finally block
				// turns it back on even if the lookup throws.
				activeProject.SourceModel.DisableSymbolsSync();
				try {
					actualType = activeProject.FindElementByFullName(type.FullName) as ITypeElement;
				} finally {
					activeProject.SourceModel.EnableSymbolsSync();
				}
			}
			if (actualType != null)
				type = actualType;

			IEnumerable<IElement> ctors = SourceModelUtils.GetElementEnumerator(type, ElementFilters.Constructor);
			foreach (IElement element in ctors) {
				// The direct cast throws if the constructor filter ever yields an element that is
				// not an IMethodElement.
				IMemberElement ctor = (IMethodElement)element;

				MemberVisibility visibility = ctor.Visibility;
				if (skipPrivate && visibility == MemberVisibility.Private)
					continue;
				if (visibility == MemberVisibility.Internal && type.InReferencedAssembly)
					continue;
				if (element.ParentType == type)
					constructors.Add(element);
			}
			return constructors;
		}
		#endregion
	}
}
