/*
 * Turns a parsed syntax tree of LanguageElement nodes into a parallel tree of Lite* objects that
 * keep names, modifier flags, source locations and nesting. The node kinds covered are namespaces,
 * types, members, statements, expressions, attributes and some XML/HTML nodes. ConvertElement is
 * the general entry point: it classifies a node and sends it to a kind-specific Convert or
 * ConvertToStatement overload. Those overloads call back into ConvertElement, ConvertExpression,
 * ConvertType and ConvertMember for their sub-nodes, so conversion recurses down the whole tree.
 * Most overloads return null for null input, build the Lite object from converted parts, then
 * attach the file location and fake-node flag. Bodies go through ConvertElements and
 * AddConvertedElements, and the project source model's KeepMethods setting decides whether
 * non-type members and method or property accessor bodies are converted.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// EditorBrowsableState.Never hides the class from editor completion lists; it has no effect on
	/// access at runtime.
	/// </summary>
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
	public class LiteConverter
	{
		#region Constants

		/// <summary>
		/// Segment separator used by RequestNamespace to split a dotted namespace name into one
		/// element per segment.
		/// </summary>
		const char CHAR_Separator = '.';

		#endregion Constants


		#region Constructor

		/// <summary>
		/// Nothing to set up: the class has no instance fields, so calls on one converter share no
		/// state and the instance can be reused for any number of conversions.
		/// </summary>
		public LiteConverter()
		{
		}

		#endregion Constructor

		#region Private Methods
		
		/// <summary>
		/// Returns a new, never-null list holding detail nodes first and then ordinary nodes, with
		/// ExternDeclaration entries replaced by their own children; a null DetailNodes or Nodes
		/// list is simply skipped.
		/// </summary>
		private NodeList GetChildren(LanguageElement element)
		{
			NodeList children = new NodeList();
			if (element.DetailNodes != null)
				AddChildren(children, element.DetailNodes);

			if (element.Nodes != null)
				AddChildren(children, element.Nodes);

			return children;
		}

		/// <summary>
		/// Appends nodes in order, but an ExternDeclaration is expanded through GetChildren instead
		/// of being added, recursively, so nested extern blocks are flattened. Example: [class A,
		/// extern{class B, extern{class C}}, class D] yields [A, B, C, D].
		/// </summary>
		private void AddChildren(NodeList children, NodeList nodes)
		{
			int count = nodes.Count;
			for (int i = 0; i < count; i++)
			{
				LanguageElement child = nodes[i] as LanguageElement;
				if (child.ElementType == LanguageElementType.ExternDeclaration)
				{
					NodeList temp = GetChildren(child);
					children.AddRange(temp);
				}
				else
				{
					children.Add(child);
				}
			}
		}

		/// <summary>
		/// Fills a namespace element from its flattened children by trying conversions in a fixed
		/// order: namespace reference, extern alias, type, nested namespace, then member. The first
		/// non-null result decides the slot: references, aliases and members are added as globals,
		/// types through AddType and namespaces through AddNamespace.
		/// </summary>
		private void ConvertChildren(LiteNamespaceElement lite, Namespace le)
		{
			NodeList children = GetChildren(le);

			int count = children.Count;
			for (int i = 0; i < count; i++)
			{
				LanguageElement child = children[i] as LanguageElement;
				if (child != null)
				{
					// Convert(NamespaceReference) is called directly rather than through
					// ConvertElement, so an import at namespace level stays a
					// LiteNamespaceReference instead of becoming a using-declaration statement. A
					// child that is not a reference reaches it as null and yields null, falling
					// through to the next attempt.
					LiteNamespaceReference importElement = Convert(child as NamespaceReference) as LiteNamespaceReference;
					if (importElement != null)
					{
						lite.AddGlobal(importElement);
					}
					else
					{
						LiteExternAlias externAlias = Convert(child as ExternAlias) as LiteExternAlias;
						if (externAlias != null)
						{
							lite.AddGlobal(externAlias);
						}
						else
						{
							// Types are tried before nested namespaces and members; the continue
							// skips the rest of the chain once a type has been added.
							LiteTypeElement typeElement = ConvertType(child);
							if (typeElement != null)
							{
								lite.AddType(typeElement);
								continue;
							}

							// RequestNamespace splits a dotted nested name such as A.B into a
							// chain of single-segment elements; the returned outermost element is
							// what gets added here.
							LiteNamespaceElement subNamespace = RequestNamespace(child as Namespace) as LiteNamespaceElement;
							if (subNamespace != null)
							{
								lite.AddNamespace(subNamespace);
							}
							else
							{
								// Anything still unmatched is tried as a member; ConvertMember
								// returns null for unsupported kinds and when KeepMethods is off,
								// and such children are dropped.
								LiteMemberElement member = ConvertMember(child);
								if (member != null)
									lite.AddGlobal(member);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Converts a type's flattened children through ConvertMember, which also converts nested
		/// types, so nested type declarations end up in the member list; children yielding null are
		/// skipped.
		/// </summary>
		private void ConvertChildren(LiteTypeElement lite, TypeDeclaration le)
		{
			NodeList children = GetChildren(le);
			int count = children.Count;

			for (int i = 0; i < count; i++)
			{
				LiteMemberElement member = ConvertMember(children[i] as LanguageElement);
				if (member != null)
					lite.AddMember(member);
			}
		}

		/// <summary>
		/// Converts an element reference's type arguments and keeps only those that come out as
		/// LiteTypeReferenceExpression; a null or empty argument list adds nothing.
		/// </summary>
		private void ConvertTypeArguments(LiteReferenceExpression lite, TypeReferenceExpressionCollection args)
		{
			if (args == null || args.Count == 0)
				return;

			for (int i = 0; i < args.Count; i++)
			{
				LiteTypeReferenceExpression liteArg = ConvertExpression(args[i]) as LiteTypeReferenceExpression;
				if (liteArg != null)
					lite.AddTypeArgument(liteArg);
			}
		}

		/// <summary>
		/// TypeArity is copied before the empty check, so a reference with an arity but no listed
		/// arguments still records it. Arguments are stored only when lite is one of the two
		/// generic Lite reference classes; for any other class they are converted and discarded.
		/// </summary>
		private void ConvertTypeArguments(LiteTypeReferenceExpression lite, TypeReferenceExpression le)
		{
			TypeReferenceExpressionCollection args = le.TypeArguments;
			lite.TypeArity = le.TypeArity;
			if (args == null || args.Count == 0)
				return;

			for (int i = 0; i < args.Count; i++)
			{
				LiteTypeReferenceExpression liteArg = ConvertExpression(args[i]) as LiteTypeReferenceExpression;
				if (liteArg != null)
				{
					if (lite is LiteSimpleGenericTypeReferenceExpression)
						(lite as LiteSimpleGenericTypeReferenceExpression).AddTypeArgument(liteArg);
					else if (lite is LiteQualifiedGenericTypeReferenceExpression)
						(lite as LiteQualifiedGenericTypeReferenceExpression).AddTypeArgument(liteArg);
				}
			}
		}

		/// <summary>
		/// Adds each secondary ancestor that converts to a type reference, keeping source order; a
		/// null or empty collection adds nothing.
		/// </summary>
		private void ConvertSecondaryAncestorTypes(LiteTypeElement lite, TypeDeclaration le)
		{
			TypeReferenceExpressionCollection collection = le.SecondaryAncestorTypes;
			if (collection == null || collection.Count == 0)
				return;

			int count = collection.Count;
			for (int i = 0; i < count; i++)
			{
				LiteTypeReferenceExpression ancestor = ConvertExpression(collection[i]) as LiteTypeReferenceExpression;
				if (ancestor != null)
					lite.AddSecondaryAncestor(ancestor);
			}
		}

		/// <summary>
		/// The primary ancestor is set only when it converts to a type reference, and secondary
		/// ancestors are processed either way, so a type with no primary ancestor still gets its
		/// secondary ones.
		/// </summary>
		private void ConvertAncestorTypes(LiteTypeElement lite, TypeDeclaration le)
		{
			LiteTypeReferenceExpression ancestor = Convert(le.PrimaryAncestorType) as LiteTypeReferenceExpression;
			if (ancestor != null)
				lite.SetPrimaryAncestor(ancestor);

			ConvertSecondaryAncestorTypes(lite, le);
		}
		
		/// <summary>
		/// Null element or missing generic modifier yields null, which the collection overload of
		/// ConvertTypeParameters treats as having no type parameters.
		/// </summary>
		private TypeParameterCollection GetTypeParameters(AccessSpecifiedElement le)
		{
			if (le == null || le.GenericModifier == null)
				return null;

			return le.GenericModifier.TypeParameters;
		}

		/// <summary>
		/// Only method and type elements accept type parameters; for any other Lite element, or a
		/// null argument, the parameter is dropped without error.
		/// </summary>
		private void AddTypeParameter(LiteElement lite, LiteTypeParameterElement param)
		{
			if (lite == null || param == null)
				return;

			if (lite is LiteMethodElement)
			{
				(lite as LiteMethodElement).AddTypeParameter(param);
				return;
			}

			if (lite is LiteTypeElement)
			{
				(lite as LiteTypeElement).AddTypeParameter(param);
				return;
			}
		}

		/// <summary>
		/// Appends each expression as an ordinary child of lite; ConvertImplementsAndHandles uses
		/// this for implements expressions of non-method members.
		/// </summary>
		private void AddChildrenExpressions(LiteElement lite, LiteExpression[] expressions)
		{
			if (lite == null || expressions == null)
				return;

			int count = expressions.Length;
			for (int i = 0; i < count; i++)
				lite.AddChild(expressions[i]);
		}

		/// <summary>
		/// Reads the parameters from the element's generic modifier and hands them to the
		/// collection overload.
		/// </summary>
		private void ConvertTypeParameters(LiteElement lite, AccessSpecifiedElement le)
		{
			TypeParameterCollection typeParameters = GetTypeParameters(le);
			ConvertTypeParameters(lite, typeParameters);
		}

		/// <summary>
		/// A conversion that returns null is still passed to AddTypeParameter, which ignores it.
		/// </summary>
		private void ConvertTypeParameters(LiteElement lite, TypeParameterCollection typeParameters)
		{
			if (typeParameters == null || typeParameters.Count == 0)
				return;

			int count = typeParameters.Count;
			for (int i = 0; i < count; i++)
			{
				LiteTypeParameterElement typeParam = Convert(typeParameters[i]) as LiteTypeParameterElement;
				AddTypeParameter(lite, typeParam);
			}
		}

		/// <summary>
		/// Returns the conversion matching the runtime type, TypeParameter or TemplateParameter;
		/// any other node, or null, gives null.
		/// </summary>
		private LiteTypeParameterElement ConvertTypeOrTemplateParameter(LanguageElement param)
		{
			if (param == null)
				return null;

			if (param is TypeParameter)
				return Convert(param as TypeParameter) as LiteTypeParameterElement;

			if (param is TemplateParameter)
				return Convert(param as TemplateParameter) as LiteTypeParameterElement;

			return null;
		}

		/// <summary>
		/// Used for template-modifier parameter lists; entries that are neither type nor template
		/// parameters convert to null and are skipped.
		/// </summary>
		private void ConvertTypeOrTemplateParameters(LiteElement lite, LanguageElementCollection parameters)
		{
			if (parameters == null || parameters.Count == 0)
				return;

			int count = parameters.Count;
			for (int i = 0; i < count; i++)
			{
				LiteTypeParameterElement typeParam = ConvertTypeOrTemplateParameter(parameters[i]);
				if (typeParam != null)
					AddTypeParameter(lite, typeParam);
			}
		}

		/// <summary>
		/// Handles expressions are copied only when the source is a Method and the target a
		/// LiteMethodElement. Implements expressions are converted for any member: methods store
		/// them through AddImplementsExpressions, while other elements such as properties and
		/// events receive them as plain children.
		/// </summary>
		private void ConvertImplementsAndHandles(LiteElement lite, Member le)
		{
			LiteMethodElement method = lite as LiteMethodElement;
			Method handler = le as Method;
			if (handler != null && method != null)
			{
				LiteExpression[] handles = ConvertExpressions(handler.HandlesExpressions);
				if (handles != null)
					for (int i = 0; i < handles.Length; i++)
						method.AddHandlesExpression(handles[i]);
			}

			if (le.ImplementsExpressions != null)
			{
				LiteExpression[] expressions = ConvertExpressions(le.ImplementsExpressions);
				if (method != null)
					method.AddImplementsExpressions(expressions);
				else
					AddChildrenExpressions(lite, expressions);
			}
		}

		/// <summary>
		/// Adds each constraint that converts to a LiteTypeParameterConstraintElement; a null or
		/// empty constraint list adds nothing.
		/// </summary>
		private void ConvertTypeParameterConstraints(LiteTypeParameterElement lite, TypeParameter le)
		{
			TypeParameterConstraintCollection constraints = le.Constraints;
			if (constraints == null || constraints.Count == 0)
				return;

			int count = constraints.Count;
			for (int i = 0; i < count; i++)
			{
				LiteTypeParameterConstraintElement constraint = Convert(constraints[i]) as LiteTypeParameterConstraintElement;
				if (constraint != null)
					lite.AddConstraint(constraint);
			}
		}

		/// <summary>
		/// Converts each expression and drops those that yield null, so the result can be shorter
		/// than the input: three bounds whose middle one is an unsupported kind give an array of
		/// two. Null input gives null, an empty collection an empty array.
		/// </summary>
		private LiteExpression[] ConvertExpressions(ExpressionCollection arrayBounds)
		{
			if (arrayBounds == null)
				return null;

			ArrayList expressions = new ArrayList();
			for (int i = 0; i < arrayBounds.Count; i++)
			{
				LiteExpression lite = ConvertExpression(arrayBounds[i]);
				if (lite != null)
					expressions.Add(lite);
			}

			// ArrayList.ToArray with a Type argument returns an array of that element type, which
			// is then cast to LiteExpression[].
			return (LiteExpression[])expressions.ToArray(typeof(LiteExpression));
		}

		/// <summary>
		/// Null input gives null; otherwise the result has one entry per input element in the same
		/// order, each from Convert(Param). An element that is not a Param reaches that overload as
		/// null and contributes a null entry.
		/// </summary>
		private LiteParameterElementCollection ConvertParameters(LanguageElementCollection parameters)
		{
			if (parameters == null)
				return null;

			LiteParameterElementCollection converted = new LiteParameterElementCollection();

			int count = parameters.Count;
			for (int i = 0; i < count; i++)
				converted.Add(Convert(parameters[i] as Param));

			return converted;
		}

		/// <summary>
		/// Copies visibility and every modifier flag from a full declaration; a null on either side
		/// leaves lite untouched.
		/// </summary>
		private void ConvertMemberFlags(LiteMemberElement lite, AccessSpecifiedElement le)
		{
			if (lite == null || le == null)
				return;

			lite.Visibility                 = le.Visibility;
			lite.IsAbstract                 = le.IsAbstract;
			lite.IsNew                      = le.IsNew;
			lite.IsOverride                 = le.IsOverride;
			lite.IsSealed                   = le.IsSealed;
			lite.IsExtern                   = le.IsExtern;
			lite.IsExplicitInterfaceMember  = le.IsExplicitInterfaceMember;
			lite.IsReadOnly                 = le.IsReadOnly;
			lite.IsPartial                  = le.IsPartial;
			lite.IsStatic                   = le.IsStatic;
			lite.IsVirtual                  = le.IsVirtual;
			lite.IsConstVolatile            = le.IsConstVolatile;
			lite.IsVolatile                 = le.IsVolatile;
			lite.IsConst                    = le.IsConst;
			lite.IsDefaultVisibility        = le.IsDefaultVisibility;
			lite.HasDelimitedBlock          = le.HasDelimitedBlock;
		}

		/// <summary>
		/// Accessor overload copies only visibility and the delimited-block flag; the other flags
		/// on lite keep whatever values they had.
		/// </summary>
		private void ConvertMemberFlags(LiteMemberElement lite, Accessor le)
		{
			if (lite == null || le == null)
				return;

			lite.Visibility = le.Visibility;
			lite.HasDelimitedBlock = le.HasDelimitedBlock;
		}

		/// <summary>
		/// Copies settings that only methods carry: const member function, the Lib and Alias
		/// strings, operator and implicit/explicit cast flags.
		/// </summary>
		private void ConvertMethodFlags(LiteMethodElement lite, Method le)
		{
			if (lite == null || le == null)
				return;

			lite.IsMemberFunctionConst = le.IsMemberFunctionConst;
			lite.Lib = le.Lib;
			lite.Alias = le.Alias;
			lite.IsClassOperator = le.IsClassOperator;
			lite.IsImplicitCast = le.IsImplicitCast;
			lite.IsExplicitCast = le.IsExplicitCast;
		}

		/// <summary>
		/// Sets NameQualifier only when the declaration has one; otherwise lite keeps its current
		/// value.
		/// </summary>
		private void ConvertMemberQualifier(LiteMemberElement element, AccessSpecifiedElement member)
		{
			if (element == null || member == null)
				return;

			if (member.NameQualifier == null)
				return;

			LiteExpression nameQualifier = ConvertExpression(member.NameQualifier);
			element.NameQualifier = nameQualifier;
		}

		/// <summary>
		/// Copies a reference's NameQualifier unless it is missing or compares equal to the
		/// ordinary Qualifier, in which case nothing is set on the Lite reference.
		/// </summary>
		private void ConvertNameQualifier(LiteReferenceExpression element, ReferenceExpressionBase reference)
		{
			if (element == null || reference == null)
				return;

			if (reference.NameQualifier == null)
				return;

			if (reference.NameQualifier == reference.Qualifier)
				return;

			LiteExpression nameQualifier = ConvertExpression(reference.NameQualifier);
			element.NameQualifier = nameQualifier;
		}

		/// <summary>
		/// Same rule as the member overload, applied to local declaration statements built from
		/// variables, constants and query identifiers.
		/// </summary>
		private void ConvertNameQualifier(LiteVariableDeclarationStatement element, AccessSpecifiedElement member)
		{
			if (element == null || member == null)
				return;

			if (member.NameQualifier == null)
				return;

			LiteExpression nameQualifier = ConvertExpression(member.NameQualifier);
			element.NameQualifier = nameQualifier;
		}

		/// <summary>
		/// Adds a location with empty ranges, trying the source-file proxy first and the node's own
		/// FileNode second; when neither exists no location is added.
		/// </summary>
		private void ConvertEmptyLocation(LiteElement lite, LanguageElement le)
		{
			if (lite == null || le == null)
				return;

			SourceFile file = SourceModelUtils.GetSourceFileProxy(le.FileNode);
			if (file == null)
				file = le.FileNode;
			if (file == null)
				return;

			lite.AddLocation(file, TextRange.Empty, TextRange.Empty);
		}

		/// <summary>
		/// Copies only whether the statement's block is delimited.
		/// </summary>
		private void ConvertHasBlock(LiteStatement lite, DelimiterCapableBlock le)
		{
			if (lite == null || le == null)
				return;

			lite.HasDelimitedBlock = le.HasDelimitedBlock;
		}

		/// <summary>
		/// Shorthand that uses the element's own NameRange as the name range.
		/// </summary>
		private void ConvertLocation(LiteElement lite, LanguageElement le)
		{
			ConvertLocation(lite, le, le.NameRange);
		}

		/// <summary>
		/// Records the file proxy, the element's full Range and the given name range. When
		/// SourceModelUtils returns no proxy for the element's file, no location is added at all.
		/// RequestNamespace passes a per-segment name range here.
		/// </summary>
		private void ConvertLocation(LiteElement lite, LanguageElement le, SourceRange nameRange)
		{
			if (lite == null || le == null)
				return;

			SourceFile file = SourceModelUtils.GetSourceFileProxy(le.FileNode);
			if (file == null)
				return;

			lite.AddLocation(file, (TextRange)le.Range, (TextRange)nameRange);
		}

		/// <summary>
		/// Location for synthetic wrapper statements: the element's Range, or its NameRange when
		/// Range is empty, is used for both the full and the name range.
		/// </summary>
		private void ConvertFakeStatementLocation(LiteElement lite, LanguageElement le)
		{
			if (lite == null || le == null)
				return;

			SourceFile file = SourceModelUtils.GetSourceFileProxy(le.FileNode);
			if (file == null)
				return;

			SourceRange range = le.Range;
			if (range.IsEmpty)
				range = le.NameRange;

			lite.AddLocation(file, (TextRange)range, (TextRange)range);
		}

		/// <summary>
		/// Copies IsFakeNode onto the Lite element so synthetic nodes stay marked after conversion.
		/// </summary>
		private void ConvertFakeFlag(LiteElement lite, LanguageElement le)
		{
			if (lite == null || le == null)
				return;

			lite.SetFakeFlag(le.IsFakeNode);
		}

		/// <summary>
		/// Nodes passing this test are converted by ConvertElements; every other node is kept raw,
		/// and AddConvertedElements converts its children in its place.
		/// </summary>
		private bool ElementCanBeConverted(LanguageElement le)
		{
			return (le != null) && ((le is Namespace) || (le is TypeDeclaration) || (le is DelegateDefinition) || (le is Member) || ElementIsStatementToConvert(le) || (le is Expression));
		}

		/// <summary>
		/// ConvertElement sends a node to ConvertStatement only when this returns true, so a node
		/// passing none of these tests never reaches the statement conversions through
		/// ConvertElement.
		/// </summary>
		private bool ElementIsStatementToConvert(LanguageElement le)
		{
			return (le != null) && ((le is InitializedVariable)
		|| (le is InitializedVolatile)
		|| (le is Volatile)
		|| (le is Const)
		|| (le is ConstVolatile)
		|| (le is Variable)
		|| (le is MethodCall)
		|| (le is AddHandler)
		|| (le is RemoveHandler)
		|| (le is Continue)
		|| (le is Break)
		|| (le is UsingStatement)
		|| (le is Fixed)
		|| (le is With)
		|| (le is Lock)
		|| (le is ForEach)
		|| (le is For)
		|| (le is Do)
		|| (le is While)
		|| (le is Try)
		|| (le is Catch)
		|| (le is Finally)
		|| (le is CaseClause)
		|| (le is Case)
		|| (le is Switch)
		|| (le is ElseIf)
		|| (le is If)
		|| (le is Else)
		|| (le is NestedMethod)
		|| (le is YieldReturn)
		|| (le is YieldBreak)
		|| (le is Return)
		|| (le is Throw)
		|| (le is Assignment)
		|| (le is NamespaceReference)
		|| (le is OptionStatement)
		|| (le is Unchecked));
		}

		/// <summary>
		/// True when some Lite child has the same name as element and lists the element's NameRange
		/// among its name ranges. nameRanges must be parallel to children, nameRanges[i] belonging
		/// to children[i]; children with no ranges are skipped.
		/// </summary>
		private bool ElementsContains(IElementCollection children, ITextRangeCollection[] nameRanges, LiteElement lite, LanguageElement element)
		{
			IElementCollection elements = children;
			if (elements == null || elements.Count == 0)
				return false;

			int count = elements.Count;
			for (int i = 0; i < count; i++)
			{
				IElement child = elements[i];

				ITextRangeCollection ranges = nameRanges[i];
				if (ranges == null || ranges.Count == 0)
					continue;

				if (child.Name == element.Name && ranges.IndexOf((TextRange)element.NameRange) >= 0)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Removes from elements each syntax node already represented among lite's children,
		/// matched by name and name range, and every ConstructorInitializer. Nothing is removed
		/// when either list is null or empty.
		/// </summary>
		private void ExcludeConvertedElements(LiteElement lite, NodeList elements)
		{
			if (elements == null || elements.Count == 0)
				return;

			IElementCollection liteChildren = lite.Children;
			if (liteChildren == null || liteChildren.Count == 0)
				return;

			int count = liteChildren.Count;

			// Each child's name ranges are read once here instead of once for every syntax element
			// tested.
			ITextRangeCollection[] nameRanges = new ITextRangeCollection[count];
			for (int i = 0; i < count; i++)
				nameRanges[i] = liteChildren[i].NameRanges;

			count = elements.Count;
			// Iterates from the end so RemoveAt does not shift the indexes that are still to be
			// visited.
			for (int i = count - 1; i >= 0; i--)
			{
				LanguageElement syntaxElement = elements[i] as LanguageElement;
				if (syntaxElement != null)
				{
					if (ElementsContains(liteChildren, nameRanges, lite, syntaxElement) || syntaxElement is ConstructorInitializer)
						elements.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Converts the member's attribute nodes through ConvertElementList and adds each result
		/// cast with as, so a converted item that is not a LiteAttributeElement is passed on as
		/// null.
		/// </summary>
		private void ConvertElementAttributes(LiteMemberElement lite, CodeElement le)
		{
			if (lite == null || le == null)
				return;

			NodeList attributes = le.Attributes;
			IElementCollection converted = ConvertElementList(attributes);
			if (converted == null)
				return;

			for (int i = 0; i < converted.Count; i++)
				lite.AddAttribute(converted[i] as LiteAttributeElement);
		}

		/// <summary>
		/// Section overload reads AttributeCollection instead of Attributes; the adding rule is the
		/// same as for members.
		/// </summary>
		private void ConvertElementAttributes(LiteAttributeSectionElement lite, AttributeSection le)
		{
			if (lite == null || le == null)
				return;

			NodeList attributes = le.AttributeCollection;
			IElementCollection converted = ConvertElementList(attributes);
			if (converted == null)
				return;

			for (int i = 0; i < converted.Count; i++)
				lite.AddAttribute(converted[i] as LiteAttributeElement);
		}

		/// <summary>
		/// Parameter overload, same pattern applied to a parameter's Attributes list.
		/// </summary>
		private void ConvertElementAttributes(LiteParameterElement lite, CodeElement param)
		{
			if (lite == null || param == null)
				return;

			NodeList attributes = param.Attributes;
			IElementCollection converted = ConvertElementList(attributes);
			if (converted == null)
				return;

			for (int i = 0; i < converted.Count; i++)
				lite.AddAttribute(converted[i] as LiteAttributeElement);
		}

		/// <summary>
		/// Type-parameter overload, same pattern applied to the type parameter's Attributes list.
		/// </summary>
		private void ConvertElementAttributes(LiteTypeParameterElement lite, CodeElement param)
		{
			if (lite == null || param == null)
				return;

			NodeList attributes = param.Attributes;
			IElementCollection converted = ConvertElementList(attributes);
			if (converted == null)
				return;

			for (int i = 0; i < converted.Count; i++)
				lite.AddAttribute(converted[i] as LiteAttributeElement);
		}

		/// <summary>
		/// Converts both the detail nodes and the ordinary nodes of le, with extern blocks
		/// flattened, into children of lite.
		/// </summary>
		private void ConvertAllElementNodes(LiteElement lite, LanguageElement le)
		{
			NodeList children = GetChildren(le);
			ConvertElementNodes(lite, le, children);
		}

		/// <summary>
		/// Body conversion runs in two phases: ConvertElements turns nodes into Lite elements or
		/// keeps unconvertible containers raw, then AddConvertedElements attaches them, possibly
		/// under a fake statement. A null lite, le or node list does nothing.
		/// </summary>
		private void ConvertElementNodes(LiteElement lite, LanguageElement le, NodeList elements)
		{
			if (lite == null || le == null)
				return;

			if (elements == null)
				return;

			// Convert elements
			IElementCollection collector = new IElementCollection();
			bool containsStatementElements = ConvertElements(collector, elements);

			// Finish convertion
			AddConvertedElements(lite, le, collector, containsStatementElements);
		}

		/// <summary>
		/// True only for a BaseVariable whose IsLocal is set; fields and parameters return false.
		/// </summary>
		private bool IsLocalVariable(LanguageElement element)
		{
			return element != null && element is BaseVariable && ((BaseVariable)element).IsLocal;
		}

		/// <summary>
		/// Any NamespaceReference counts, so a using declaration inside a body sets the statement
		/// flag in ConvertElements.
		/// </summary>
		private bool IsUsingDeclaration(LanguageElement element)
		{
			return element != null && element is NamespaceReference;
		}

		private bool IsForEachDeclaration(LanguageElement element)
		{
			return element != null && element is ForEach;
		}

		private bool IsCatchDeclaration(LanguageElement element)
		{
			return element != null && element is Catch;
		}

		/// <summary>
		/// Walks the list once. ConstructorInitializer nodes are skipped, ExternDeclaration nodes
		/// are expanded recursively into the same collector, convertible nodes are converted and
		/// appended, and other nodes are appended raw. Returns true when a local variable or
		/// namespace reference appears at this level.
		/// </summary>
		private bool ConvertElements(IElementCollection collector, NodeList elements)
		{
			if (elements == null || collector == null)
				return false;

			bool hasStatements = false;

			int count = elements.Count;
			for (int i = 0; i < count; i++)
			{
				LanguageElement syntaxElement = elements[i] as LanguageElement;
				if (syntaxElement != null && !(syntaxElement is ConstructorInitializer))
				{
					if (syntaxElement is ExternDeclaration)
					{
						ExternDeclaration declaration = (ExternDeclaration)syntaxElement;
						// The nested call's return value is discarded, so locals inside an extern
						// block do not set hasStatements here.
						ConvertElements(collector, declaration.Nodes);
					}
					else if (ElementCanBeConverted(syntaxElement))
					{
						// Seeing a local declaration or using declaration marks the list;
						// AddConvertedElements then wraps the results in a fake statement when the
						// owner is a Statement.
						if (IsLocalVariable(syntaxElement) || IsUsingDeclaration(syntaxElement))
						{
							hasStatements = true;
						}


						// A convertible node whose conversion gives null, or a result that is not
						// a LiteElement, is dropped.
						LiteElement lite = ConvertElement(syntaxElement) as LiteElement;

						if (lite != null)
							collector.Add(lite);
					}
					else
					{
						// Stored as the raw LanguageElement so AddConvertedElements can convert
						// its children in its place.
						collector.Add(syntaxElement);
					}
				}
			}

			return hasStatements;
		}
		
		/// <summary>
		/// When addStatement is set and le is a Statement, a LiteFakeStatement spanning le is
		/// created, parented to lite and added to it, and every element is placed in it instead of
		/// in lite. Example: a block holding a local declaration and a call becomes lite, then fake
		/// statement, then [declaration, call].
		/// </summary>
		private void AddConvertedElements(LiteElement lite, LanguageElement le, IElementCollection elements, bool addStatement)
		{
			if (lite == null || elements == null)
				return;

			LiteElement containerElement = lite;
			if (addStatement && (le is Statement))
			{
				containerElement = new LiteFakeStatement();
				ConvertFakeStatementLocation(containerElement, le);

				// The parent link is set explicitly and the fake statement joins lite before any
				// element is placed in it.
				containerElement.SetParent(lite);
				lite.AddChild(containerElement);
			}

			int count = elements.Count;
			for (int i = 0; i < count; i++)
			{
				IElement child = elements[i];
				// Null entries in the collection are skipped.
				if (child == null)
					continue;

				if (child is LiteElement)
				{
					containerElement.AddChild((LiteElement)child);
				}
				else if (child is LanguageElement)
				{
					// A raw node contributes its children, not itself, so a container kind with no
					// Lite counterpart disappears while its contents stay at this level. The
					// recursion can add a further fake statement if the raw node is itself a
					// Statement declaring locals.
					ConvertAllElementNodes(containerElement, (LanguageElement)child);
				}
			}
		}

		/// <summary>
		/// Parameter overload copies only the implicit and returned-value flags.
		/// </summary>
		private void ConvertLocalDeclarationFlags(LiteParameterElement param, BaseVariable var)
		{
			param.IsImplicit = var.IsImplicit;
			param.IsReturnedValue = var.IsReturnedValue;
		}

		/// <summary>
		/// Statement overload also converts the iteration expression when present and the
		/// array-name modifiers.
		/// </summary>
		private void ConvertLocalDeclarationFlags(LiteVariableDeclarationStatement statement, BaseVariable var)
		{
			statement.IsImplicit = var.IsImplicit;
			statement.IsReturnedValue = var.IsReturnedValue;

			Expression exp = var.IterationExpression;
			if (exp != null)
				statement.IterationExpression = ConvertExpression(exp);

			ConvertModifiers(statement, var);
		}

		/// <summary>
		/// Modifiers are set only when at least one array-name modifier converts.
		/// </summary>
		private void ConvertModifiers(LiteVariableDeclarationStatement statement, BaseVariable var)
		{
			IElementCollection modifiers = ConvertElementList(var.ArrayNameModifiers);
			if (modifiers != null && modifiers.Count > 0)
				statement.SetModifiers(modifiers);
		}

		/// <summary>
		/// Maps ElementType to the matching type conversion and returns null for non-type kinds, so
		/// callers can go on to try other conversions. An explicit cast of a null result stays
		/// null.
		/// </summary>
		private LiteTypeElement ConvertType(LanguageElement le)
		{
			if (le == null)
				return null;

			switch (le.ElementType)
			{
				case LanguageElementType.Class:
					return (LiteTypeElement)Convert(le as Class);

				case LanguageElementType.Enum:
					return (LiteTypeElement)Convert(le as Enumeration);

				case LanguageElementType.Interface:
					return (LiteTypeElement)Convert(le as Interface);

				case LanguageElementType.Module:
					return (LiteTypeElement)Convert(le as Module);

				case LanguageElementType.ManagedClass:
					return (LiteTypeElement)Convert(le as ManagedClass);

				case LanguageElementType.ManagedStruct:
					return (LiteTypeElement)Convert(le as ManagedStruct);

				case LanguageElementType.ValueClass:
					return (LiteTypeElement)Convert(le as ValueClass);

				case LanguageElementType.ValueStruct:
					return (LiteTypeElement)Convert(le as ValueStruct);

				case LanguageElementType.InterfaceClass:
					return (LiteTypeElement)Convert(le as InterfaceClass);

				case LanguageElementType.InterfaceStruct:
					return (LiteTypeElement)Convert(le as InterfaceStruct);

				case LanguageElementType.Union:
					return (LiteTypeElement)Convert(le as Union);

				case LanguageElementType.Struct:
					return (LiteTypeElement)Convert(le as Struct);

				case LanguageElementType.Delegate:
					// Delegates count as types here, so a delegate inside a namespace is added
					// through AddType and one inside a type becomes a member.
					return (LiteTypeElement)Convert(le as DelegateDefinition);

				case LanguageElementType.ElaboratedTypeReference:
					// Elaborated type references are converted as types through
					// Convert(ElaboratedTypeReference).
					return (LiteTypeElement)Convert(le as ElaboratedTypeReference);

				case LanguageElementType.TemplateModifier:
					// The template case uses as instead of an explicit cast, since the template
					// may wrap a member rather than a type; a member result then gives null here.
					return Convert(le as TemplateModifier) as LiteTypeElement;
			}

			return null;
		}
		
		/// <summary>
		/// Shared steps for class-like types in this order: location and fake flag, modifier flags,
		/// ancestors, members, type parameters, then attributes.
		/// </summary>
		private void ConvertTypeInternals(LiteTypeElement element, TypeDeclaration type)
		{
			ConvertLocation(element, type);
			ConvertFakeFlag(element, type);
			ConvertMemberFlags(element, type);
			ConvertAncestorTypes(element, type);
			ConvertChildren(element, type);
			ConvertTypeParameters(element, type);
			ConvertElementAttributes(element, type);
		}


		/// <summary>
		/// Types are tried first and are returned even when KeepMethods is off; only the non-type
		/// kinds below are suppressed by that setting. When the element has no project or source
		/// model, KeepMethods is not consulted and members are converted.
		/// </summary>
		private LiteMemberElement ConvertMember(LanguageElement le)
		{
			if (le == null)
				return null;

			LiteMemberElement type = ConvertType(le);
			if (type != null)
				return type;

			if (le.Project != null && le.Project.SourceModel != null)
				if (le.Project.SourceModel.KeepMethods == false)
					return null;

			// Several ElementTypes share one overload. Method and MethodPrototype both go to
			// Convert(Method), which tells them apart by runtime type, and InitializedVolatile
			// goes with InitializedVariable. ConstVolatile goes with Const, and Volatile and
			// ImplicitVariable go with Variable.
			switch (le.ElementType)
			{
				case LanguageElementType.Method:
				case LanguageElementType.MethodPrototype:
					return (LiteMemberElement)Convert(le as Method);

				case LanguageElementType.Property:
					return (LiteMemberElement)Convert(le as Property);

				case LanguageElementType.PropertyAccessorGet:
					return (LiteMemberElement)Convert(le as Get);

				case LanguageElementType.PropertyAccessorSet:
					return (LiteMemberElement)Convert(le as Set);

				case LanguageElementType.Event:
					return (LiteMemberElement)Convert(le as Event);

				case LanguageElementType.EventAdd:
					return (LiteMemberElement)Convert(le as EventAdd);

				case LanguageElementType.EventRemove:
					return (LiteMemberElement)Convert(le as EventRemove);

				case LanguageElementType.InitializedVolatile:
				case LanguageElementType.InitializedVariable:
					return (LiteMemberElement)Convert(le as InitializedVariable);

				case LanguageElementType.Const:
				case LanguageElementType.ConstVolatile:
					return (LiteMemberElement)Convert(le as Const);

				case LanguageElementType.BitFieldVolatile:
					return (LiteMemberElement)Convert(le as BitFieldVolatile);

				case LanguageElementType.BitFieldVariable:
					return (LiteMemberElement)Convert(le as BitFieldVariable);

				case LanguageElementType.BitFieldConst:
					return (LiteMemberElement)Convert(le as BitFieldConst);

				case LanguageElementType.Variable:
				case LanguageElementType.Volatile:
				case LanguageElementType.ImplicitVariable:
					return (LiteMemberElement)Convert(le as Variable);

				case LanguageElementType.EnumElement:
					return (LiteMemberElement)Convert(le as EnumElement);

				case LanguageElementType.TemplateModifier:
					return Convert(le as TemplateModifier) as LiteMemberElement;
			}

			return null;
		}
		
		

		/// <summary>
		/// Dispatches by runtime type, and the first matching test wins. An element matching more
		/// than one test is converted by the earliest, so QueryIdent, ImplicitVariable,
		/// InitializedVariable and Const are checked before Variable, and ElseIf before If.
		/// Unlisted kinds give null.
		/// </summary>
		private LiteElement ConvertStatement(LanguageElement element)
		{
			if (element is QueryIdent)
				return (LiteElement)ConvertToStatement(element as QueryIdent);

			if (element is ImplicitVariable)
				return (LiteElement)ConvertToStatement(element as ImplicitVariable);

			if (element is InitializedVariable)
				return (LiteElement)ConvertToStatement(element as InitializedVariable);

			if (element is Const)
				return (LiteElement)ConvertToStatement(element as Const);

			if (element is Variable)
				return (LiteElement)ConvertToStatement(element as Variable);

			if (element is MethodCall)
				return (LiteElement)ConvertToStatement(element as MethodCall);

			if (element is AddHandler)
				return (LiteElement)ConvertToStatement(element as AddHandler);

			if (element is RemoveHandler)
				return (LiteElement)ConvertToStatement(element as RemoveHandler);

			if (element is UsingStatement)
				return (LiteElement)ConvertToStatement(element as UsingStatement);

			if (element is Fixed)
				return (LiteElement)ConvertToStatement(element as Fixed);

			if (element is With)
				return (LiteElement)ConvertToStatement(element as With);

			if (element is Lock)
				return (LiteElement)ConvertToStatement(element as Lock);

			if (element is Continue)
				return (LiteElement)ConvertToStatement(element as Continue);

			if (element is Break)
				return (LiteElement)ConvertToStatement(element as Break);

			if (element is ForEach)
				return (LiteElement)ConvertToStatement(element as ForEach);

			if (element is For)
				return (LiteElement)ConvertToStatement(element as For);

			if (element is Do)
				return (LiteElement)ConvertToStatement(element as Do);

			if (element is While)
				return (LiteElement)ConvertToStatement(element as While);

			if (element is Try)
				return (LiteElement)ConvertToStatement(element as Try);

			if (element is Catch)
				return (LiteElement)ConvertToStatement(element as Catch);

			if (element is Finally)
				return (LiteElement)ConvertToStatement(element as Finally);

			if (element is CaseClause)
				return (LiteElement)ConvertToStatement(element as CaseClause);

			if (element is Case)
				return (LiteElement)ConvertToStatement(element as Case);

			if (element is Switch)
				return (LiteElement)ConvertToStatement(element as Switch);

			if (element is ElseIf)
				return (LiteElement)ConvertToStatement(element as ElseIf);

			if (element is If)
				return (LiteElement)ConvertToStatement(element as If);

			if (element is Else)
				return (LiteElement)ConvertToStatement(element as Else);

			if (element is Return)
				return (LiteElement)ConvertToStatement(element as Return);

			if (element is YieldReturn)
				return (LiteElement)ConvertToStatement(element as YieldReturn);

			if (element is YieldBreak)
				return (LiteElement)ConvertToStatement(element as YieldBreak);

			if (element is Throw)
				return (LiteElement)ConvertToStatement(element as Throw);

			if (element is NestedMethod)
				return (LiteElement)ConvertToStatement(element as NestedMethod);

			if (element is Assignment)
				return (LiteElement)ConvertToStatement(element as Assignment);

			// Namespace references reaching this point become using-declaration statements
			// wrapping a converted reference.
			if (element is NamespaceReference)
				return (LiteElement)ConvertToStatement(element as NamespaceReference);

			if (element is OptionStatement)
				return (LiteElement)ConvertToStatement(element as OptionStatement);

			if (element is Unchecked)
				return (LiteElement)ConvertToStatement(element as Unchecked);

			return null;
		}

		/// <summary>
		/// Non-optional parameters become LiteParameterElement. Optional ones become
		/// LiteOptionalParameterElement, carrying the converted default value expression when the
		/// source has one. A null parameter gives null.
		/// </summary>
		private LiteParameterElement CreateParameterElement(Param parameter, LiteTypeReferenceExpression type)
		{
			if (parameter == null)
				return null;

			LiteParameterElement param = null;

			if (parameter.IsOptional == false)
			{
				param = new LiteParameterElement(parameter.Name, type);
			}
			else
			{
				LiteOptionalParameterElement optional = new LiteOptionalParameterElement(parameter.Name, type);
				Expression defValue = parameter.DefaultValueExpression;
				if (defValue != null)
					optional.DefaultValue = ConvertExpression(defValue);
				param = optional;
			}

			return param;
		}

		/// <summary>
		/// Builds the counterpart of an implicit variable, choosing by role in the order field,
		/// parameter, local, other. Object-creation and fixed-size-buffer flags are read through
		/// IFieldElement and are false when the variable does not implement it.
		/// </summary>
		private IBaseVariable ConvertBaseVariable(BaseVariable variable)
		{
			if (variable == null)
				return null;

			IBaseVariable le = variable;
			IFieldElement fieldInfo = variable as IFieldElement;
			bool isObjectCreationInit = fieldInfo != null && fieldInfo.IsObjectCreationInit;
			bool isFixedSizeBuffer = fieldInfo != null && fieldInfo.IsFixedSizeBuffer;
			// The member type is null when the variable has no type reference or it converts to
			// something other than a type reference.
			LiteTypeReferenceExpression memberType = Convert(variable.MemberTypeReference) as LiteTypeReferenceExpression;

			IBaseVariable lite = null;
			if (le.IsField)
			{
				LiteFieldElement field = new LiteFieldElement(variable.Name, memberType);
				field.IsTypeDef = variable.IsTypeDef;
				field.IsObjectCreationInit = isObjectCreationInit;
				field.IsFixedSizeBuffer = isFixedSizeBuffer;
				lite = field;
				ConvertModifiers(field, variable);
			}
			else if (le.IsParameter)
			{
				// The parameter branch goes through CreateParameterElement, so an optional
				// parameter keeps its default value.
				LiteParameterElement parameter = CreateParameterElement(variable as Param, memberType);
				parameter.IsImplicit = variable.IsImplicit;
				parameter.IsReturnedValue = variable.IsReturnedValue;
				lite  = parameter;
			}
			else if (le.IsLocal)
			{
				LiteVariableDeclarationStatement local = new LiteVariableDeclarationStatement(variable.Name, memberType);
				local.IsImplicit = variable.IsImplicit;
				local.IsReturnedValue = variable.IsReturnedValue;
				local.IsTypeDef = variable.IsTypeDef;
				local.IsObjectCreationInit = isObjectCreationInit;
				local.IsFixedSizeBuffer = isFixedSizeBuffer;
				lite = local;
				ConvertModifiers(local, variable);
			}
			else
			{
				LiteVariableDeclarationStatement stat = new LiteVariableDeclarationStatement(variable.Name, memberType);
				stat.IsImplicit = variable.IsImplicit;
				stat.IsReturnedValue = variable.IsReturnedValue;
				stat.IsTypeDef = variable.IsTypeDef;
				stat.IsObjectCreationInit = isObjectCreationInit;
				stat.IsFixedSizeBuffer = isFixedSizeBuffer;
				lite = stat;
				ConvertModifiers(stat, variable);
			}

			return lite;
		}
		
		/// <summary>
		/// Maps ElementType to an overload and copies IsStatement onto any non-null result. The
		/// kinds listed at the end, and any kind not listed at all, give null. Cases written with
		/// an explicit cast throw InvalidCastException if their overload returns a
		/// non-LiteExpression object; cases using as yield null instead.
		/// </summary>
		private LiteExpression ConvertExpression(Expression le)
		{
			if (le == null)
				return null;

			LiteExpression lite = null;
			switch (le.ElementType)
			{
				case LanguageElementType.AddressOfExpression:
					lite = (LiteExpression)Convert(le as AddressOfExpression);
					break;
				case LanguageElementType.AnonymousMethodExpression:
					lite = (LiteExpression)Convert(le as AnonymousMethodExpression);
					break;
				case LanguageElementType.ArgumentDirectionExpression:
					lite = (LiteExpression)Convert(le as ArgumentDirectionExpression);
					break;
				case LanguageElementType.ArrayCreateExpression:
					lite = (LiteExpression)Convert(le as ArrayCreateExpression);
					break;
				case LanguageElementType.ArrayInitializerExpression:
					lite = (LiteExpression)Convert(le as ArrayInitializerExpression);
					break;
				case LanguageElementType.AssignmentExpression:
					lite = (LiteExpression)Convert(le as AssignmentExpression);
					break;
				case LanguageElementType.AttributeVariableInitializer:
					lite = (LiteExpression)Convert(le as AttributeVariableInitializer);
					break;
				case LanguageElementType.BaseReferenceExpression:
					lite = (LiteExpression)Convert(le as BaseReferenceExpression);
					break;
				case LanguageElementType.BinaryOperatorExpression:
					lite = (LiteExpression)Convert(le as BinaryOperatorExpression);
					break;
				case LanguageElementType.CheckedExpression:
					lite = (LiteExpression)Convert(le as CheckedExpression);
					break;
				case LanguageElementType.ThisReferenceExpression:
					lite = (LiteExpression)Convert(le as ThisReferenceExpression);
					break;
				// The Unchecked element type is also routed here; a node that is not an
				// UncheckedExpression arrives as null and the overload returns null.
				case LanguageElementType.Unchecked:
				case LanguageElementType.UncheckedExpression:
					lite = (LiteExpression)Convert(le as UncheckedExpression);
					break;
				case LanguageElementType.ConditionalExpression:
					lite = (LiteExpression)Convert(le as ConditionalExpression);
					break;
				case LanguageElementType.ConditionalTypeCast:
					lite = (LiteExpression)Convert(le as ConditionalTypeCast);
					break;
				case LanguageElementType.DefaultValueExpression:
					lite = (LiteExpression)Convert(le as DefaultValueExpression);
					break;
				case LanguageElementType.Is:
					lite = (LiteExpression)Convert(le as Is);
					break;
				case LanguageElementType.IsNot:
					lite = (LiteExpression)Convert(le as IsNot);
					break;
				case LanguageElementType.LogicalInversion:
					lite = (LiteExpression)Convert(le as LogicalInversion);
					break;
				case LanguageElementType.LogicalOperation:
					lite = (LiteExpression)Convert(le as LogicalOperation);
					break;
				case LanguageElementType.ParenthesizedExpression:
					lite = (LiteExpression)Convert(le as ParenthesizedExpression);
					break;
				case LanguageElementType.RelationalOperation:
					lite = (LiteExpression)Convert(le as RelationalOperation);
					break;
				case LanguageElementType.SizeOfExpression:
					lite = (LiteExpression)Convert(le as SizeOfExpression);
					break;
				case LanguageElementType.TypeOfExpression:
					lite = (LiteExpression)Convert(le as TypeOfExpression);
					break;
				case LanguageElementType.MemberAccessExpression:
					lite = (LiteExpression)Convert(le as MemberAccessExpression);
					break;
				case LanguageElementType.NullCoalescingExpression:
					lite = (LiteExpression)Convert(le as NullCoalescingExpression);
					break;
				case LanguageElementType.PrimitiveExpression:
					lite = (LiteExpression)Convert(le as PrimitiveExpression);
					break;
				// All cast kinds share Convert(TypeCastExpression), which produces a single
				// LiteTypeCastExpression, so the specific cast kind is not passed on by this
				// converter.
				case LanguageElementType.SafeCastExpression:
				case LanguageElementType.StaticCastExpression:
				case LanguageElementType.DynamicCastExpression:
				case LanguageElementType.ReinterpretCastExpression:
				case LanguageElementType.ConstCastExpression:
				case LanguageElementType.TryCastExpression:
				case LanguageElementType.TypeCastExpression:
					lite = (LiteExpression)Convert(le as TypeCastExpression);
					break;
				case LanguageElementType.CastTargetExpression:
					lite = (LiteExpression)Convert(le as CastTargetExpression);
					break;
				case LanguageElementType.CTypeExpression:
					lite = (LiteExpression)Convert(le as CTypeExpression);
					break;
				case LanguageElementType.DirectCastExpression:
					lite = (LiteExpression)Convert(le as DirectCastExpression);
					break;
				case LanguageElementType.TypeCheck:
					lite = (LiteExpression)Convert(le as TypeCheck);
					break;
				case LanguageElementType.TypeOfIsExpression:
					lite = (LiteExpression)Convert(le as TypeOfIsExpression);
					break;
				case LanguageElementType.UnaryDecrement:
					lite = (LiteExpression)Convert(le as UnaryDecrement);
					break;
				case LanguageElementType.UnaryIncrement:
					lite = (LiteExpression)Convert(le as UnaryIncrement);
					break;
				case LanguageElementType.UnaryOperatorExpression:
					lite = (LiteExpression)Convert(le as UnaryOperatorExpression);
					break;
				// The three element-reference kinds share one overload, which dispatches again on
				// the runtime type.
				case LanguageElementType.AggregateElementReferenceExpression:
				case LanguageElementType.ElementReferenceExpression:
				case LanguageElementType.TypedElementReferenceExpression:
					lite = (LiteExpression)Convert(le as ElementReferenceExpression);
					break;
				case LanguageElementType.QualifiedAliasExpression:
					lite = (LiteExpression)Convert(le as QualifiedAliasExpression);
					break;
				case LanguageElementType.ObjectCreationExpression:
				case LanguageElementType.ManagedObjectCreationExpression:
					lite = (LiteExpression)Convert(le as ObjectCreationExpression);
					break;
				case LanguageElementType.IndexerExpression:
					lite = (LiteExpression)Convert(le as IndexerExpression);
					break;
				case LanguageElementType.MethodReferenceExpression:
					lite = (LiteExpression)Convert(le as MethodReferenceExpression);
					break;
				case LanguageElementType.PointerMethodReference:
					lite = (LiteExpression)Convert(le as PointerMethodReference);
					break;
				case LanguageElementType.ManagedArrayCreateExpression:
					lite = (LiteExpression)Convert(le as ManagedArrayCreateExpression);
					break;
				case LanguageElementType.CppQualifiedElementReference:
					lite = (LiteExpression)Convert(le as CppQualifiedElementReference);
					break;
				case LanguageElementType.PointerElementReference:
					lite = (LiteExpression)Convert(le as PointerElementReference);
					break;
				case LanguageElementType.MethodCallExpression:
					lite = (LiteExpression)Convert(le as MethodCallExpression);
					break;
				// Elaborated references go to the type-reference converter, which unwraps them to
				// their source expression before converting.
				case LanguageElementType.ElaboratedTypeReference:
				case LanguageElementType.TypeReferenceExpression:
					lite = (LiteExpression)Convert(le as TypeReferenceExpression);
					break;
				case LanguageElementType.FunctionPointerTypeReference:
					lite = (LiteExpression)Convert(le as FunctionPointerTypeReference);
					break;
				case LanguageElementType.QualifiedTypeReferenceExpression:
					lite = (LiteExpression)Convert(le as TypeReferenceExpression);
					break;
				case LanguageElementType.QualifiedMethodReference:
					lite = (LiteExpression)Convert(le as QualifiedMethodReference);
					break;
				case LanguageElementType.QualifiedNestedReference:
					lite = (LiteExpression)Convert(le as QualifiedNestedReference);
					break;
				case LanguageElementType.QualifiedNestedTypeReference:
					lite = (LiteExpression)Convert(le as QualifiedNestedTypeReference);
					break;
				// Ancestor type references are converted like any other type reference.
				case LanguageElementType.AncestorTypeReference:
					lite = (LiteExpression)Convert(le as TypeReferenceExpression);
					break;
				case LanguageElementType.DeleteArrayExpression:
				case LanguageElementType.DeleteExpression:
					lite = (LiteExpression)Convert(le as DeleteExpression);
					break;
				case LanguageElementType.ComplexExpression:
					lite = (LiteExpression)Convert(le as ComplexExpression);
					break;
				case LanguageElementType.AggregateExpression:
					lite = Convert(le as AggregateExpression) as LiteExpression;
					break;
				case LanguageElementType.FromExpression:
					lite = Convert(le as FromExpression) as LiteExpression;
					break;
				case LanguageElementType.InExpression:
					lite = Convert(le as InExpression) as LiteExpression;
					break;
				case LanguageElementType.JoinExpression:
					lite = Convert(le as JoinExpression) as LiteExpression;
					break;
				case LanguageElementType.JoinIntoExpression:
					lite = Convert(le as JoinIntoExpression) as LiteExpression;
					break;
				case LanguageElementType.QueryExpression:
					lite = Convert(le as QueryExpression) as LiteExpression;
					break;
				case LanguageElementType.LetExpression:
					lite = Convert(le as LetExpression) as LiteExpression;
					break;
				case LanguageElementType.WhereExpression:
					lite = Convert(le as WhereExpression) as LiteExpression;
					break;
				case LanguageElementType.OrderingExpression:
					lite = Convert(le as OrderingExpression) as LiteExpression;
					break;
				case LanguageElementType.OrderByExpression:
					lite = Convert(le as OrderByExpression) as LiteExpression;
					break;
				case LanguageElementType.SelectExpression:
					lite = Convert(le as SelectExpression) as LiteExpression;
					break;
				case LanguageElementType.IntoExpression:
					lite = Convert(le as IntoExpression) as LiteExpression;
					break;
				case LanguageElementType.GroupByExpression:
					lite = Convert(le as GroupByExpression) as LiteExpression;
					break;
				case LanguageElementType.LambdaExpression:
					lite = Convert(le as LambdaExpression) as LiteExpression;
					break;
				case LanguageElementType.ObjectInitializerExpression:
					lite = Convert(le as ObjectInitializerExpression) as LiteExpression;
					break;
				case LanguageElementType.MemberInitializerExpression:
					lite = Convert(le as MemberInitializerExpression) as LiteExpression;
					break;
				case LanguageElementType.EqualsExpression:
					lite = Convert(le as EqualsExpression) as LiteExpression;
					break;
				case LanguageElementType.IfOperatorExpression:
					lite = Convert(le as IfOperatorExpression) as LiteExpression;
					break;
				case LanguageElementType.ReDimExpression:
					lite = Convert(le as ReDimExpression) as LiteExpression;
					break;
				case LanguageElementType.XmlElementReference:
					lite = (LiteExpression)Convert(le as XmlElementReferenceExpression);
					break;
				case LanguageElementType.XmlAttributeReference:
					lite = (LiteExpression)Convert(le as XmlAttributeReferenceExpression);
					break;
				case LanguageElementType.AggregateMethodCallExpression:
					lite = (LiteExpression)Convert(le as AggregateMethodCallExpression);
					break;
				case LanguageElementType.GetXmlNamespaceOperator:
					lite = (LiteExpression)Convert(le as GetXmlNamespaceOperator);
					break;
				case LanguageElementType.VbXmlExpression:
					lite = (LiteExpression)Convert(le as XmlExpression);
					break;
				case LanguageElementType.ShortInitializeExpression:
					lite = (LiteExpression)Convert(le as ShortInitializeExpression);
					break;
				// These kinds produce no Lite expression: lite stays null and ConvertExpression
				// returns null, the same result as for a kind not listed.
				case LanguageElementType.QueryIdent:
				case LanguageElementType.QueryBodyExpression:
				case LanguageElementType.LambdaImplicitlyTypedParam:
				case LanguageElementType.Distinct:
				case LanguageElementType.AtgCodeGenSetting:
				case LanguageElementType.AtgParserRule:
				case LanguageElementType.AtgParserPartition:
				case LanguageElementType.AtgResolver:
				case LanguageElementType.AtgFactor:
				case LanguageElementType.AtgComplexFactor:
				case LanguageElementType.AtgTerminal:
				case LanguageElementType.AtgExpression:
				case LanguageElementType.AtgTokenAlias:
				case LanguageElementType.AtgTokenDeclaration:
				case LanguageElementType.AtgCode:
				case LanguageElementType.ComplexGenericModifier:
				case LanguageElementType.SkipExpression:
				case LanguageElementType.SkipWhileExpression:
				case LanguageElementType.TakeExpression:
				case LanguageElementType.TakeWhileExpression:
				case LanguageElementType.EmptyArrayElementExpression:
				case LanguageElementType.OptionStatement:
				case LanguageElementType.Erase:
				case LanguageElementType.XmlNamespaceReference:
				break;
			}

			// IsStatement is copied only after a successful conversion.
			if (lite != null)
				lite.IsStatement = le.IsStatement;

			return lite;
		}

		/// <summary>
		/// Converts each node through ConvertElement and drops nulls; a null or empty list gives an
		/// empty collection, never null, so callers can loop without checking.
		/// </summary>
		public IElementCollection ConvertElementList(NodeList list)
		{
			IElementCollection liteCollection = new IElementCollection();

			if (list == null || list.Count == 0)
				return liteCollection;

			int count = list.Count;
			for (int i = 0; i < count; i++)
			{
				IElement lite = ConvertElement(list[i] as LanguageElement);
				if (lite != null)
					liteCollection.Add(lite);
			}

			return liteCollection;
		}

		/// <summary>
		/// Classification order matters. Namespaces, types, delegates and members come first, but
		/// local variables are kept out of the member test so they reach the statement path and
		/// become declaration statements. Then attributes, statements, expressions, template
		/// modifiers, namespace references and extern aliases are tried, then ConvertOtherElement.
		/// </summary>
		public IElement ConvertElement(LanguageElement element)
		{
			if (element == null)
				return null;

			if (element is Namespace)
				return Convert(element as Namespace);

			if (element is TypeDeclaration)
				return ConvertType(element);

			if (element is ElaboratedTypeReference)
				return ConvertType(element);

			if (element is DelegateDefinition)
				return Convert(element as DelegateDefinition);

			// A BaseVariable with IsLocal set skips this branch even though it is a Member.
			if (element is Member && !(element is BaseVariable && (element as BaseVariable).IsLocal))
				return ConvertMember(element);

			if (element is Attribute)
				return Convert(element as Attribute);

			if (element is AttributeSection)
				return Convert(element as AttributeSection);

			if (ElementIsStatementToConvert(element))
				return ConvertStatement(element);

			if (element is Expression)
				return ConvertExpression(element as Expression);

			if (element is TemplateModifier)
				return Convert(element as TemplateModifier);

			if (element is NamespaceReference)
				return Convert(element as NamespaceReference);

			if (element is ExternAlias)
				return Convert(element as ExternAlias);

			// try last choice
			IElement lastChoice = ConvertOtherElement(element);
			if (lastChoice != null)
				return lastChoice;

			return null;
		}

		/// <summary>
		/// Final fallback, matched on ElementType: array-name modifiers and extern declarations;
		/// every other kind gives null.
		/// </summary>
		public IElement ConvertOtherElement(IElement element)
		{
			if (element == null)
				return null;

			if (element.ElementType == LanguageElementType.ArrayNameModifier)
				return Convert(element as ArrayNameModifier);

			if (element.ElementType == LanguageElementType.ExternDeclaration)
				return Convert(element as ExternDeclaration);

			return null;
		}

		/// <summary>
		/// Keeps an extern block as its own LiteExternDeclaration with its bracket flag, holding
		/// each child that ConvertElement converts; null conversions are skipped. This differs from
		/// GetChildren, which flattens such blocks away.
		/// </summary>
		public IExternDeclaration Convert(ExternDeclaration externDeclaration)
		{
			if (externDeclaration == null)
				return null;

			LiteExternDeclaration lDeclaration = new LiteExternDeclaration();
			lDeclaration.HasBrackets = externDeclaration.HasBrackets;

			if (externDeclaration.Nodes != null || externDeclaration.NodeCount != 0)
			{
				int count = externDeclaration.NodeCount;
				for (int i = 0; i < count; i++)
				{
					LanguageElement externChild = externDeclaration.Nodes[i] as LanguageElement;

					if (externChild != null)
					{
						IElement convertedChild = ConvertElement(externChild);

						if (convertedChild != null)
							lDeclaration.AddChild(convertedChild as LiteElement);
					}
				}
			}

			ConvertLocation(lDeclaration, externDeclaration);
			ConvertFakeFlag(lDeclaration, externDeclaration);

			return lDeclaration;
		}

		/// <summary>
		/// Adds each size initializer that converts, in source order; a null initializer collection
		/// adds none.
		/// </summary>
		public IArrayNameModifier Convert(ArrayNameModifier expression)
		{
			if (expression == null)
				return null;

			LiteExpression[] initializers = ConvertExpressions(expression.SizeInitializers);

			LiteArrayNameModifier lite = new LiteArrayNameModifier();
			if (initializers != null)
				for (int i = 0; i < initializers.Length; i++)
					lite.AddSizeInitializer(initializers[i]);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}

		/// <summary>
		/// Converts a namespace as a single element under its full name, unlike RequestNamespace,
		/// which splits dotted names into nested elements.
		/// </summary>
		public INamespaceElement Convert(Namespace @namespace)
		{
			if (@namespace == null)
				return null;

			LiteNamespaceElement lite = new LiteNamespaceElement(@namespace.Name);
			ConvertLocation(lite, @namespace);
			ConvertFakeFlag(lite, @namespace);
			ConvertChildren(lite, @namespace);

			return lite;
		}

		/// <summary>
		/// Builds one LiteNamespaceElement per dot-separated segment, each nested in the previous
		/// one, and returns the outermost. Only the innermost segment receives the declaration's
		/// children, while every segment shares its full range and fake flag. A null namespace
		/// gives null.
		/// </summary>
		public INamespaceElement RequestNamespace(Namespace @namespace)
		{
			if (@namespace == null)
				return null;

			SourceRange range = @namespace.NameRange;
			SourcePoint start = range.Start;

			LiteNamespaceElement root = null;
			LiteNamespaceElement parent = null;

			string name = @namespace.Name;
			// The name passes through SourceModelUtils.ReplaceAccessOperators before it is split
			// on CHAR_Separator.
			name = SourceModelUtils.ReplaceAccessOperators(name);
			string[] parts = name.Split(CHAR_Separator);
			if (parts != null && parts.Length > 0)
			{
				int count = parts.Length;

				for (int i = 0; i < count; i++)
				{
					string part = parts[i];

					// Segment ranges are computed on the start line: a segment of length n
					// starting at offset s covers s to s+n, and the next starts at s+n+1, past the
					// separator. Example: "A.BC" starting at offset 10 gives A at 10 to 11 and BC
					// at 12 to 14.
					SourcePoint end = new SourcePoint(start.Line, start.Offset + part.Length);
					SourcePoint separatorEnd = new SourcePoint(end.Line, end.Offset + 1);

					SourceRange partRange = new SourceRange(start, end);

					start = separatorEnd;

					LiteNamespaceElement element = new LiteNamespaceElement(part);
					ConvertLocation(element, @namespace, partRange);
					ConvertFakeFlag(element, @namespace);
					// Only the last, innermost segment converts the declaration's children, so
					// members are not duplicated across the chain.
					if (i == count - 1)
						ConvertChildren(element, @namespace);

					// The first segment becomes the root that is returned; later segments are
					// added as children of the previous one.
					if (parent == null)
					{
						root = element;
						parent = element;
					}
					else
					{
						parent.AddChild(element);
					}
					parent = element;
				}
			}

			return root;
		}

		/// <summary>
		/// Each class-like overload creates the Lite class for its kind and fills it with
		/// ConvertTypeInternals; null input gives null.
		/// </summary>
		public IClassElement Convert(Class @class)
		{
			if (@class == null)
				return null;

			LiteClassElement lite = new LiteClassElement(@class.Name);
			ConvertTypeInternals(lite, @class);

			return lite;
		}

		/// <summary>
		/// Struct variant: LiteStructElement filled by ConvertTypeInternals.
		/// </summary>
		public IStructElement Convert(Struct @struct)
		{
			if (@struct == null)
				return null;

			LiteStructElement lite = new LiteStructElement(@struct.Name);
			ConvertTypeInternals(lite, @struct);

			return lite;
		}

		/// <summary>
		/// ManagedClass maps to LiteRefClassElement.
		/// </summary>
		public IRefClassElement Convert(ManagedClass @class)
		{
			if (@class == null)
				return null;

			LiteRefClassElement lite = new LiteRefClassElement(@class.Name);
			ConvertTypeInternals(lite, @class);

			return lite;
		}

		/// <summary>
		/// ManagedStruct maps to LiteRefStructElement.
		/// </summary>
		public IRefStructElement Convert(ManagedStruct @struct)
		{
			if (@struct == null)
				return null;

			LiteRefStructElement lite = new LiteRefStructElement(@struct.Name);
			ConvertTypeInternals(lite, @struct);

			return lite;
		}

		/// <summary>
		/// ValueClass maps to LiteValueClassElement.
		/// </summary>
		public IValueClassElement Convert(ValueClass @class)
		{
			if (@class == null)
				return null;

			LiteValueClassElement lite = new LiteValueClassElement(@class.Name);
			ConvertTypeInternals(lite, @class);

			return lite;
		}

		/// <summary>
		/// ValueStruct maps to LiteValueStructElement.
		/// </summary>
		public IValueStructElement Convert(ValueStruct @struct)
		{
			if (@struct == null)
				return null;

			LiteValueStructElement lite = new LiteValueStructElement(@struct.Name);
			ConvertTypeInternals(lite, @struct);

			return lite;
		}

		/// <summary>
		/// Union maps to LiteUnionElement with the same shared steps.
		/// </summary>
		public IUnionElement Convert(Union union)
		{
			if (union == null)
				return null;

			LiteUnionElement lite = new LiteUnionElement(union.Name);
			ConvertTypeInternals(lite, union);

			return lite;
		}

		/// <summary>
		/// InterfaceClass maps to LiteInterfaceClassElement.
		/// </summary>
		public IInterfaceClassElement Convert(InterfaceClass @class)
		{
			if (@class == null)
				return null;

			LiteInterfaceClassElement lite = new LiteInterfaceClassElement(@class.Name);
			ConvertTypeInternals(lite, @class);

			return lite;
		}

		/// <summary>
		/// InterfaceStruct maps to LiteInterfaceStructElement.
		/// </summary>
		public IInterfaceStructElement Convert(InterfaceStruct @struct)
		{
			if (@struct == null)
				return null;

			LiteInterfaceStructElement lite = new LiteInterfaceStructElement(@struct.Name);
			ConvertTypeInternals(lite, @struct);

			return lite;
		}

		/// <summary>
		/// Modules repeat the steps of ConvertTypeInternals inline, in the same order.
		/// </summary>
		public IModuleElement Convert(Module module)
		{
			if (module == null)
				return null;

			LiteModuleElement lite = new LiteModuleElement(module.Name);

			ConvertLocation(lite, module);
			ConvertFakeFlag(lite, module);
			ConvertMemberFlags(lite, module);
			ConvertAncestorTypes(lite, module);
			ConvertChildren(lite, module);
			ConvertTypeParameters(lite, module);
			ConvertElementAttributes(lite, module);

			return lite;
		}

		/// <summary>
		/// Interfaces also repeat the steps of ConvertTypeInternals inline, in the same order.
		/// </summary>
		public IInterfaceElement Convert(Interface @interface)
		{
			if (@interface == null)
				return null;

			LiteInterfaceElement lite = new LiteInterfaceElement(@interface.Name);

			ConvertLocation(lite, @interface);
			ConvertFakeFlag(lite, @interface);
			ConvertMemberFlags(lite, @interface);
			ConvertAncestorTypes(lite, @interface);
			ConvertChildren(lite, @interface);
			ConvertTypeParameters(lite, @interface);
			ConvertElementAttributes(lite, @interface);

			return lite;
		}
		
		/// <summary>
		/// Enumerations copy UnderlyingType and skip ancestor conversion; their values arrive
		/// through ConvertChildren, where EnumElement children become LiteEnumElement members.
		/// </summary>
		public IEnumerationElement Convert(Enumeration enumeration)
		{
			if (enumeration == null)
				return null;

			LiteEnumerationElement lite = new LiteEnumerationElement(enumeration.Name);

			ConvertLocation(lite, enumeration);
			ConvertFakeFlag(lite, enumeration);
			lite.UnderlyingType = enumeration.UnderlyingType;
			ConvertMemberFlags(lite, enumeration);
			ConvertChildren(lite, enumeration);
			ConvertTypeParameters(lite, enumeration);
			ConvertElementAttributes(lite, enumeration);

			return lite;
		}

		/// <summary>
		/// Converts each entry as a MethodPrototype; an entry that is not one becomes null and is
		/// still passed to AddDelegateMethod.
		/// </summary>
		private void ConvertDelegateMethods(LiteDelegateElement lElement, IElementCollection delegateMethods)
		{
			if (lElement == null)
				return;

			for (int i = 0; i < delegateMethods.Count; i++)
			{
				IElementModifier method = Convert(delegateMethods[i] as MethodPrototype) as IElementModifier;
				lElement.AddDelegateMethod(method);
			}
		}

		/// <summary>
		/// Builds a delegate from its return type, then adds location, fake flag, modifier flags,
		/// type parameters, delegate methods, parameters and attributes.
		/// </summary>
		public IDelegateElement Convert(DelegateDefinition @delegate)
		{
			if (@delegate == null)
				return null;

			LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)Convert(@delegate.MemberTypeReference);
			LiteDelegateElement lDelegateElement = new LiteDelegateElement(@delegate.Name, type);

			ConvertLocation(lDelegateElement, @delegate);
			ConvertFakeFlag(lDelegateElement, @delegate);
			ConvertMemberFlags(lDelegateElement, @delegate);
			ConvertTypeParameters(lDelegateElement, @delegate);
			ConvertDelegateMethods(lDelegateElement, @delegate.DelegateMethods);
			lDelegateElement.AddParameters(ConvertParameters(@delegate.Parameters));
			ConvertElementAttributes(lDelegateElement, @delegate);

			return lDelegateElement;
		}

		/// <summary>
		/// Location is taken from the source expression, while the fake flag is taken from the
		/// elaborated reference itself.
		/// </summary>
		public IElaboratedTypeElement Convert(ElaboratedTypeReference elaborated)
		{
			if (elaborated == null)
				return null;

			LiteExpression expression = ConvertExpression(elaborated.SourceExpression);
			LiteElaboratedTypeElement lite = new LiteElaboratedTypeElement(expression, elaborated.ElaboratedKind);

			ConvertLocation(lite, elaborated.SourceExpression);
			ConvertFakeFlag(lite, elaborated);

			return lite;
		}

		/// <summary>
		/// Node 0 is the templated declaration, unless node 1 exists and is a fake node, in which
		/// case node 1 is used. Only TypeParameter and TemplateParameter entries are kept and
		/// attached to the declaration, converted first as a type and otherwise as a member. No
		/// nodes, or no usable declaration, gives null.
		/// </summary>
		public IElement Convert(TemplateModifier modifier)
		{
			if (modifier == null || modifier.NodeCount == 0)
				return null;

			LanguageElement declaration = modifier.Nodes[0] as LanguageElement;
			if (modifier.NodeCount > 1)
			{
				LanguageElement fakeElement = modifier.Nodes[1] as LanguageElement;
				if (fakeElement != null && fakeElement.IsFakeNode)
					declaration = fakeElement;
			}

			if (declaration == null)
				return null;

			LanguageElementCollection parameters = modifier.Parameters;
			LanguageElementCollection templateParameters = new LanguageElementCollection();

			int count = modifier.ParametersCount;
			for (int i = 0; i < count; i++)
			{
				LanguageElement param = parameters[i];
				if (param == null)
					continue;

				// Other parameter kinds in the template list are ignored.
				if (param is TypeParameter || param is TemplateParameter)
					templateParameters.Add(param);
			}

			LiteTypeElement lType = ConvertType(declaration);
			if (lType != null)
			{
				ConvertTypeOrTemplateParameters(lType, templateParameters);
				return lType;
			}

			LiteMemberElement lMember = ConvertMember(declaration);
			if (lMember != null)
			{
				ConvertTypeOrTemplateParameters(lMember, templateParameters);
				return lMember;
			}

			return null;
		}

		/// <summary>
		/// The parameter class depends on the runtime type: extension-method parameter, implicitly
		/// typed lambda parameter (created without a type), or a normal or optional parameter.
		/// Direction, implicit and returned-value flags, location and attributes are set for all
		/// three.
		/// </summary>
		public IParameterElement Convert(Param param)
		{
			if (param == null)
				return null;

			LiteTypeReferenceExpression type = Convert(param.MemberTypeReference) as LiteTypeReferenceExpression;

			LiteParameterElement lite = null;
			if (param is ExtensionMethodParam)
				lite = new LiteExtensionMethodParam(param.Name, type);
			else if(param is LambdaImplicitlyTypedParam)
				lite = new LiteLambdaImplicitlyTypedParam(param.Name);
			else
				lite = CreateParameterElement(param, type);

			ConvertLocation(lite, param);
			ConvertFakeFlag(lite, param);

			lite.Direction = param.Direction;
			ConvertLocalDeclarationFlags(lite, param);
			ConvertElementAttributes(lite, param);
			
			return lite;
		}

		/// <summary>
		/// A first detail node that is a type reference becomes ConstraintReference; this is
		/// separate from the Constraints collection, which is converted into constraint elements.
		/// </summary>
		public ITypeParameter Convert(TypeParameter param)
		{
			if (param == null)
				return null;

			LiteTypeParameterElement lite = new LiteTypeParameterElement(param.Name);
			ConvertLocation(lite, param);
			ConvertFakeFlag(lite, param);

			if (param.DetailNodeCount > 0 && param.DetailNodes[0] is TypeReferenceExpression)
				lite.ConstraintReference = Convert(param.DetailNodes[0] as TypeReferenceExpression) as LiteTypeReferenceExpression;
			ConvertTypeParameterConstraints(lite, param);

			ConvertElementAttributes(lite, param);

			return lite;
		}

		/// <summary>
		/// Named, class and nested template parameters map to their Lite classes with the converted
		/// default value. Any other ElementType returns null before a location is set.
		/// </summary>
		public ITypeParameter Convert(TemplateParameter param)
		{
			if (param == null)
				return null;

			string name = param.Name;
			LiteExpression defaultValue = ConvertExpression(param.DefaultValue);

			LiteTemplateParameterElement lite = null;
			switch (param.ElementType)
			{
				case LanguageElementType.NamedTemplateParameter:
					lite = new LiteNamedTemplateParameterElement(name, defaultValue);
					break;
				case LanguageElementType.ClassTemplateParameter:
					lite = new LiteClassTemplateParameterElement(name, defaultValue);
					break;
				case LanguageElementType.NestedTemplateParameter:
					lite = new LiteNestedTemplateParameterElement(name, defaultValue);
					break;
			}

			if (lite == null)
				return null;

			// special case for nested templates
			if (lite is LiteNestedTemplateParameterElement)
			{
				// The nested class is created from ElementType, but the nested parameter list is
				// read only after this runtime type test; its entries are converted with
				// ConvertElementList.
				if (param is NestedTemplateParameter)
				{
					NestedTemplateParameter nested = (NestedTemplateParameter)param;
					LiteNestedTemplateParameterElement nestedLite = (LiteNestedTemplateParameterElement)lite;

					IElementCollection nestedTemplateParameters = ConvertElementList(nested.Parameters);
					if (nestedTemplateParameters != null)
					{
						for (int i = 0; i < nestedTemplateParameters.Count; i++)
							nestedLite.AddParameter(nestedTemplateParameters[i] as LiteElement);
					}
				}
			}

			ConvertLocation(lite, param);
			ConvertFakeFlag(lite, param);
			return lite;
		}

		/// <summary>
		/// Maps new(), class, struct and named-type constraints, the named one carrying its
		/// converted type reference. Any other constraint kind leaves lite null; the location
		/// helpers ignore a null target and null is returned.
		/// </summary>
		public ITypeParameterConstraint Convert(TypeParameterConstraint constraint)
		{
			if (constraint == null)
				return null;

			LiteTypeParameterConstraintElement lite = null;
			if (constraint is NewTypeParameterConstraint)
			{
				lite = new LiteNewTypeParameterConstraintElement();
			}
			else if (constraint is ClassTypeParameterConstraint)
			{
				lite = new LiteClassTypeParameterConstraintElement();
			}
			else if (constraint is StructTypeParameterConstraint)
			{
				lite = new LiteStructTypeParameterConstraintElement();
			}
			else if (constraint is NamedTypeParameterConstraint)
			{
				TypeReferenceExpression reference = ((NamedTypeParameterConstraint)constraint).TypeReference;
				LiteTypeReferenceExpression liteReference = (LiteTypeReferenceExpression)Convert(reference);
				lite = new LiteNamedTypeParameterConstraintElement(liteReference);
			}

			ConvertLocation(lite, constraint);
			ConvertFakeFlag(lite, constraint);
			return lite;
		}

		/// <summary>
		/// The prototype flag picks the prototype class; the same choice is made by the four
		/// factories below.
		/// </summary>
		private LiteMethodElement CreateConstructorElement(string name, LiteConstructorInitializerElement initializer, bool prototype)
		{
			if (prototype)
				return new LiteConstructorPrototype(name, initializer);

			return new LiteConstructorElement(name, initializer);
		}

		private LiteMethodElement CreateDestructorElement(string name, bool prototype)
		{
			if (prototype)
				return new LiteDestructorPrototype(name);

			return new LiteDestructorElement(name);
		}

		private LiteMethodElement CreateFinalizerElement(string name, bool prototype)
		{
			if (prototype)
				return new LiteFinalizerPrototype(name);

			return new LiteFinalizerElement(name);
		}

		private LiteMethodElement CreateFunctionElement(string name, LiteTypeReferenceExpression type, bool prototype)
		{
			if (prototype)
				return new LiteFunctionPrototype(name, type);

			return new LiteFunctionElement(name, type);
		}

		private LiteMethodElement CreateProcedureElement(string name, bool prototype)
		{
			if (prototype)
				return new LiteProcedurePrototype(name);

			return new LiteProcedureElement(name);
		}

		/// <summary>
		/// Picks the Lite method class from MethodType and from whether the node is a
		/// MethodPrototype; an unlisted MethodType gives null. Afterwards it adds location, fake
		/// flag, implicit variable, flags, qualifier, parameters, type parameters, implements and
		/// handles, the body when allowed, and attributes.
		/// </summary>
		public IMethodElement Convert(Method method)
		{
			if (method == null)
				return null;

			LiteMethodElement lite = null;

			string name = method.Name;
			bool prototype = method is MethodPrototype;
			switch (method.MethodType)
			{
				case MethodTypeEnum.Constructor:
					// Instance constructors carry their initializer; static constructors become
					// LiteTypeInitializerElement without one.
					if (method.IsStatic == false)
					{
						LiteConstructorInitializerElement initializer = null;
						if (method.Initializer != null)
						{
							// For a complex initializer the constructor gets no single
							// initializer; instead each ConstructorInitializer among its detail
							// nodes is converted and added as a child.
							if (method.Initializer is ComplexConstructorInitializer)
							{
								lite = CreateConstructorElement(name, null, prototype);
								ComplexConstructorInitializer complexInitializer = (ComplexConstructorInitializer)method.Initializer;
								for (int i = 0, count = complexInitializer.DetailNodeCount; i < count; i++)
								{
									ConstructorInitializer child = complexInitializer.DetailNodes[i] as ConstructorInitializer;
									if (child != null)
									{
										initializer = Convert(child) as LiteConstructorInitializerElement;
										if (initializer != null)
											lite.AddChild(initializer);
									}
								}
							}
							else
							{
								// A single initializer is converted first and passed to the
								// constructor element's constructor.
								initializer = Convert(method.Initializer) as LiteConstructorInitializerElement;
								lite = CreateConstructorElement(name, initializer, prototype);
							}
						}
						else
						{
							lite = CreateConstructorElement(name, null, prototype);
						}
					}
					else
					{
						lite = new LiteTypeInitializerElement(name);
					}
					break;
				case MethodTypeEnum.Destructor:
					lite = CreateDestructorElement(name, prototype);
					break;
				case MethodTypeEnum.Finalizer:
					lite = CreateFinalizerElement(name, prototype);
					break;
				case MethodTypeEnum.Function:
					{
						LiteTypeReferenceExpression returnType = (LiteTypeReferenceExpression)Convert(method.MemberTypeReference);
						lite = CreateFunctionElement(name, returnType, prototype);
						break;
					}
				case MethodTypeEnum.Void:
					lite = CreateProcedureElement(name, prototype);
					break;
				// Property and event methods become functions when they have a type reference and
				// procedures otherwise.
				case MethodTypeEnum.Property:
				case MethodTypeEnum.Event:
					if (method.MemberTypeReference != null)
					{
						LiteTypeReferenceExpression returnType = (LiteTypeReferenceExpression)Convert(method.MemberTypeReference);
						lite = CreateFunctionElement(name, returnType, prototype);
					}
					else
					{
						lite = CreateProcedureElement(name, prototype);
					}
					break;
			}

			if (lite == null)
				return null;

			ConvertLocation(lite, method);
			ConvertFakeFlag(lite, method);

			if (method.HasImplicitVariable)
			{
				// The implicit variable is stored in ImplicitVariable rather than added as a
				// child, so its parent link to the method is set explicitly.
				IBaseVariable implicitVariable = ConvertBaseVariable(method.ImplicitVariable);
				IElementModifier lImplicitVariable = implicitVariable as IElementModifier;
				if (lImplicitVariable != null)
					lImplicitVariable.SetParent(lite);
				lite.ImplicitVariable = implicitVariable;
			}

			ConvertMemberFlags(lite, method);
			ConvertMethodFlags(lite, method);
			ConvertMemberQualifier(lite, method);
			lite.AddParameters(ConvertParameters(method.Parameters));
			ConvertTypeParameters(lite, method);
			ConvertImplementsAndHandles(lite, method);

			// The body is converted when the project or its source model is missing or when
			// KeepMethods is true.
			if (method.Project == null || method.Project.SourceModel == null || method.Project.SourceModel.KeepMethods)
				ConvertElementNodes(lite, method, method.Nodes);

			ConvertElementAttributes(lite, method);

			return lite;
		}

		/// <summary>
		/// A first node, when present, is converted as the initializer's type expression; Target is
		/// copied as is, and arguments that fail to convert are dropped.
		/// </summary>
		public IConstructorInitializerElement Convert(ConstructorInitializer initializer)
		{
			if (initializer == null)
				return null;

			LiteExpression type = null;
			if (initializer.NodeCount > 0)
				type = ConvertExpression(initializer.Nodes[0] as Expression);

			LiteConstructorInitializerElement lite = new LiteConstructorInitializerElement(type, initializer.Target);

			ConvertLocation(lite, initializer);
			ConvertFakeFlag(lite, initializer);

			LiteExpression[] arguments = ConvertExpressions(initializer.Arguments);
			if (arguments != null)
				for (int i = 0; i < arguments.Length; i++)
					lite.AddArgument(arguments[i]);

			return lite;
		}

		/// <summary>
		/// Indexed properties become LiteIndexerPropertyElement with their index parameters, others
		/// LitePropertyElement. Getter and setter are converted by their own overloads only when
		/// present, and IsAutoImplemented is copied.
		/// </summary>
		public IPropertyElement Convert(Property property)
		{
			if (property == null)
				return null;

			LitePropertyElement lite = null;

			LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)Convert(property.MemberTypeReference);
			if (property.IsIndexed)
			{
				LiteIndexerPropertyElement indexerProperty = new LiteIndexerPropertyElement(property.Name, type);
				indexerProperty.AddParameters(ConvertParameters(property.Parameters));
				lite = indexerProperty;
			}
			else
			{
				lite = new LitePropertyElement(property.Name, type);
			}

			ConvertLocation(lite, property);
			ConvertFakeFlag(lite, property);
			ConvertImplementsAndHandles(lite, property);

			if (property.Getter != null)
				lite.GetMethod = Convert(property.Getter);

			if (property.Setter != null)
				lite.SetMethod = Convert(property.Setter);

			lite.IsAutoImplemented = property.IsAutoImplemented;

			ConvertMemberFlags(lite, property);
			ConvertMemberQualifier(lite, property);

			ConvertElementAttributes(lite, property);

			return lite;
		}

		/// <summary>
		/// Named get_ followed by the property name, so a getter of Count becomes get_Count; null
		/// when the accessor's parent is not a Property. A first detail node that is a type
		/// reference makes it a function with that return type, otherwise a procedure.
		/// </summary>
		public IMethodElement Convert(Get getter)
		{
			if (getter == null)
				return null;

			Property parent = getter.Parent as Property;

			if (parent == null)
				return null;

			string getterName = string.Format("get_{0}", parent.Name);
			LiteTypeReferenceExpression type = null;
			if (getter.DetailNodeCount > 0 && getter.DetailNodes[0] is TypeReferenceExpression)
				type = (LiteTypeReferenceExpression)Convert(getter.DetailNodes[0] as TypeReferenceExpression);
			
			LiteMethodElement lite = null;
			if (type == null)
				lite = new LiteProcedureElement(getterName);
			else
				lite = new LiteFunctionElement(getterName, type);

			ConvertLocation(lite, getter);
			ConvertFakeFlag(lite, getter);

			if (getter.HasImplicitVariable)
				lite.ImplicitVariable = ConvertBaseVariable(getter.ImplicitVariable);

			// Parameters are set only when at least one exists, taken from detail-node Params or,
			// failing those, from the getter's Parameters.
			LanguageElementCollection getterParameters = GetGetterParameters(getter);
			if (getterParameters != null && getterParameters.Count > 0)
			{
				LiteParameterElementCollection convertedParameters = ConvertParameters(getterParameters);
				lite.SetParameters(convertedParameters);
			}

			ConvertMemberFlags(lite, getter);

			// The body is converted when the project or its source model is missing or when
			// KeepMethods is true.
			if (getter.Project == null || getter.Project.SourceModel == null || getter.Project.SourceModel.KeepMethods)
				ConvertElementNodes(lite, getter, getter.Nodes);

			ConvertElementAttributes(lite, getter);

			return lite;
		}

		/// <summary>
		/// Collects the Param nodes among the element's detail nodes with ElementTypeFilter;
		/// returns an empty collection when none match, and null only for a null element.
		/// </summary>
		private LanguageElementCollection GetElementParametersCore(LanguageElement element)
		{
			if (element == null)
				return null;

			LanguageElementCollection result = new LanguageElementCollection();

			ElementTypeFilter filter = new ElementTypeFilter(typeof(Param));
			IElementCollection coll = new IElementCollection();
			coll.AddRange(element.DetailNodes);
			coll = filter.Apply(coll);
			if (coll != null && coll.Count > 0)
				foreach (Param param in coll)
					result.Add(param);

			return result;
		}

		/// <summary>
		/// Detail-node Params take priority; the accessor's Parameters collection is used only when
		/// no detail Param exists.
		/// </summary>
		private LanguageElementCollection GetEventAccessorParameters(EventAccessor accessor)
		{
			if (accessor == null)
				return null;

			LanguageElementCollection parameters = GetElementParametersCore(accessor);
			if (parameters == null || parameters.Count == 0)
				parameters = accessor.Parameters;

			return parameters;
		}

		/// <summary>
		/// Same priority for setters: detail-node Params first, then Parameters.
		/// </summary>
		private LanguageElementCollection GetSetterParameters(Set setter)
		{
			if (setter == null)
				return null;

			LanguageElementCollection parameters = GetElementParametersCore(setter);
			if (parameters == null || parameters.Count == 0)
				parameters = setter.Parameters;

			return parameters;
		}

		/// <summary>
		/// Same priority for getters: detail-node Params first, then Parameters.
		/// </summary>
		private LanguageElementCollection GetGetterParameters(Get getter)
		{
			if (getter == null)
				return null;

			LanguageElementCollection parameters = GetElementParametersCore(getter);
			if (parameters == null || parameters.Count == 0)
				parameters = getter.Parameters;

			return parameters;
		}

		/// <summary>
		/// Named set_ followed by the property name, such as set_Count, and always a procedure;
		/// null when the parent is not a Property.
		/// </summary>
		public IMethodElement Convert(Set setter)
		{
			if (setter == null)
				return null;

			Property parent = setter.Parent as Property;

			if (parent == null)
				return null;

			string setterName = string.Format("set_{0}", parent.Name);

			LiteMethodElement lite = new LiteProcedureElement(setterName);

			ConvertLocation(lite, setter);
			ConvertFakeFlag(lite, setter);

			if (setter.HasImplicitVariable)
				lite.ImplicitVariable = ConvertBaseVariable(setter.ImplicitVariable);

			LanguageElementCollection setterParameters = GetSetterParameters(setter);
			if (setterParameters != null && setterParameters.Count > 0)
			{
				LiteParameterElementCollection convertedParameters = ConvertParameters(setterParameters);
				lite.SetParameters(convertedParameters);
			}

			ConvertMemberFlags(lite, setter);

			// The body is converted when the project or its source model is missing or when
			// KeepMethods is true.
			if (setter.Project == null || setter.Project.SourceModel == null || setter.Project.SourceModel.KeepMethods)
				ConvertElementNodes(lite, setter, setter.Nodes);

			ConvertElementAttributes(lite, setter);

			return lite;
		}

		/// <summary>
		/// Builds an event from its type, then adds implements expressions, parameters, initializer
		/// and the add, remove and raise accessors. Each accessor is converted only when present.
		/// </summary>
		public IEventElement Convert(Event @event)
		{
			if (@event == null)
				return null;

			LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)Convert(@event.MemberTypeReference);
			LiteEventElement lite = new LiteEventElement(@event.Name, type);

			ConvertLocation(lite, @event);
			ConvertFakeFlag(lite, @event);
			ConvertImplementsAndHandles(lite, @event);

			LanguageElementCollection parameters = @event.Parameters;
			if (parameters != null && parameters.Count > 0)
			{
				LiteParameterElementCollection convertedParameters = ConvertParameters(parameters);
				lite.SetParameters(convertedParameters);
			}

			if (@event.Initializer != null)
				lite.Initializer = ConvertExpression(@event.Initializer);
			if (@event.Adder != null)
				lite.AddMethod = Convert(@event.Adder);
			if (@event.Remover != null)
				lite.RemoveMethod = Convert(@event.Remover);
			if (@event.Raise != null)
				lite.RaiseMethod = Convert(@event.Raise);

			ConvertMemberFlags(lite, @event);
			ConvertMemberQualifier(lite, @event);

			ConvertElementAttributes(lite, @event);

			return lite;
		}

		/// <summary>
		/// Named add_ followed by the event name; null when the parent is not an Event. Unlike
		/// Method, Get and Set, the body is converted without consulting KeepMethods.
		/// </summary>
		public IMethodElement Convert(EventAdd adder)
		{
			if (adder == null)
				return null;

			Event parent = adder.Parent as Event;
			if (parent == null)
				return null;

			string adderName = string.Format("add_{0}", parent.Name);
			LiteMethodElement lite = new LiteProcedureElement(adderName);

			ConvertLocation(lite, adder);
			ConvertFakeFlag(lite, adder);

			if (adder.HasImplicitVariable)
				lite.ImplicitVariable = ConvertBaseVariable(adder.ImplicitVariable);

			LanguageElementCollection parameters = GetEventAccessorParameters(adder);
			if (parameters != null && parameters.Count > 0)
			{
				LiteParameterElementCollection convertedParameters = ConvertParameters(parameters);
				lite.SetParameters(convertedParameters);
			}

			ConvertMemberFlags(lite, adder);
			ConvertElementNodes(lite, adder, adder.Nodes);
			ConvertElementAttributes(lite, adder);

			return lite;
		}

		/// <summary>
		/// Named raise_ followed by the event name; null without an Event parent, and the body is
		/// converted without consulting KeepMethods.
		/// </summary>
		public IMethodElement Convert(EventRaise raise)
		{
			if (raise == null)
				return null;

			Event parent = raise.Parent as Event;
			if (parent == null)
				return null;

			string raiseName = string.Format("raise_{0}", parent.Name);
			LiteMethodElement lite = new LiteProcedureElement(raiseName);

			ConvertLocation(lite, raise);
			ConvertFakeFlag(lite, raise);

			if (raise.HasImplicitVariable)
				lite.ImplicitVariable = ConvertBaseVariable(raise.ImplicitVariable);

			LanguageElementCollection parameters = GetEventAccessorParameters(raise);
			if (parameters != null && parameters.Count > 0)
			{
				LiteParameterElementCollection convertedParameters = ConvertParameters(parameters);
				lite.SetParameters(convertedParameters);
			}

			ConvertMemberFlags(lite, raise);
			ConvertElementNodes(lite, raise, raise.Nodes);
			ConvertElementAttributes(lite, raise);

			return lite;
		}

		/// <summary>
		/// Named remove_ followed by the event name; null without an Event parent, and the body is
		/// converted without consulting KeepMethods.
		/// </summary>
		public IMethodElement Convert(EventRemove remover)
		{
			if (remover == null)
				return null;

			Event parent = remover.Parent as Event;
			if (parent == null)
				return null;

			string removerName = string.Format("remove_{0}", parent.Name);
			LiteMethodElement lite = new LiteProcedureElement(removerName);

			ConvertLocation(lite, remover);
			ConvertFakeFlag(lite, remover);

			if (remover.HasImplicitVariable)
				lite.ImplicitVariable = ConvertBaseVariable(remover.ImplicitVariable);

			LanguageElementCollection parameters = GetEventAccessorParameters(remover);
			if (parameters != null && parameters.Count > 0)
			{
				LiteParameterElementCollection convertedParameters = ConvertParameters(parameters);
				lite.SetParameters(convertedParameters);
			}

			ConvertMemberFlags(lite, remover);
			ConvertElementNodes(lite, remover, remover.Nodes);
			ConvertElementAttributes(lite, remover);

			return lite;
		}

		/// <summary>
		/// Size expression and member type are converted only when present; either may be null in
		/// the result.
		/// </summary>
		public IElement Convert(BitFieldVariable bitField)
		{
			if (bitField == null)
				return null;

			LiteExpression size = null;
			LiteTypeReferenceExpression memberType = null;

			if (bitField.BitFieldSize != null)
				size = ConvertExpression(bitField.BitFieldSize);

			if (bitField.MemberTypeReference != null)
				memberType = (LiteTypeReferenceExpression)Convert(bitField.MemberTypeReference);

			LiteBitFieldVariable lite = new LiteBitFieldVariable(bitField.Name, memberType, size);

			ConvertLocation(lite, bitField);
			ConvertFakeFlag(lite, bitField);

			return lite;
		}

		/// <summary>
		/// Volatile bit field, same conversion as the plain bit field.
		/// </summary>
		public IElement Convert(BitFieldVolatile bitField)
		{
			if (bitField == null)
				return null;

			LiteExpression size = null;
			LiteTypeReferenceExpression memberType = null;

			if (bitField.BitFieldSize != null)
				size = ConvertExpression(bitField.BitFieldSize);

			if (bitField.MemberTypeReference != null)
				memberType = (LiteTypeReferenceExpression)Convert(bitField.MemberTypeReference);

			LiteBitFieldVolatile lite = new LiteBitFieldVolatile(bitField.Name, memberType, size);

			ConvertLocation(lite, bitField);
			ConvertFakeFlag(lite, bitField);

			return lite;
		}

		/// <summary>
		/// Const bit field also converts its value expression when present.
		/// </summary>
		public IElement Convert(BitFieldConst bitField)
		{
			if (bitField == null)
				return null;

			LiteExpression size = null;
			LiteTypeReferenceExpression memberType = null;
			LiteExpression valueExpression = null;

			if (bitField.BitFieldSize != null)
				size = ConvertExpression(bitField.BitFieldSize);

			if (bitField.MemberTypeReference != null)
				memberType = (LiteTypeReferenceExpression)Convert(bitField.MemberTypeReference);

			if (bitField.Expression != null)
				valueExpression = ConvertExpression(bitField.Expression);

			LiteBitFieldConst lite = new LiteBitFieldConst(bitField.Name, memberType, valueExpression, size);

			ConvertLocation(lite, bitField);
			ConvertFakeFlag(lite, bitField);

			return lite;
		}

		/// <summary>
		/// Variables flagged IsAspxTag become LiteAspxFieldElement, linked back to the source node
		/// through NodeLink and holding their converted child nodes. All other variables become
		/// plain fields.
		/// </summary>
		public IFieldElement Convert(Variable variable)
		{
			if (variable == null)
				return null;

			LiteTypeReferenceExpression memberType = (LiteTypeReferenceExpression)Convert(variable.MemberTypeReference);

			LiteFieldElement lite = null;
			if (variable.IsAspxTag)
			{
				LiteAspxFieldElement aspxTag = new LiteAspxFieldElement(variable.Name, memberType);
				aspxTag.NodeLink = variable;
				aspxTag.IsRunAtServer = variable.IsRunAtServer;
				ConvertElementNodes(aspxTag, variable, variable.Nodes);
				lite = aspxTag;
			}
			else
			{
				lite = new LiteFieldElement(variable.Name, memberType);
			}
			ConvertModifiers(lite, variable);
			lite.IsTypeDef = variable.IsTypeDef;
			lite.IsObjectCreationInit = variable.IsObjectCreationInit;
			lite.IsFixedSizeBuffer = variable.IsFixedSizeBuffer;

			ConvertLocation(lite, variable);
			ConvertFakeFlag(lite, variable);
			ConvertMemberFlags(lite, variable);
			ConvertMemberQualifier(lite, variable);

			ConvertElementAttributes(lite, variable);

			return lite;
		}

		/// <summary>
		/// IsConst selects LiteConstFieldElement, otherwise LiteInitializedFieldElement; both carry
		/// the converted initializer expression.
		/// </summary>
		public IFieldElement Convert(InitializedVariable variable)
		{
			if (variable == null)
				return null;

			LiteTypeReferenceExpression memberType = (LiteTypeReferenceExpression)Convert(variable.MemberTypeReference);
			LiteExpression expression = ConvertExpression(variable.Expression);

			LiteInitializedFieldElement lite = null;

			if (variable.IsConst)
				lite = new LiteConstFieldElement(variable.Name, memberType, expression);
			else
				lite = new LiteInitializedFieldElement(variable.Name, memberType, expression);

			lite.IsTypeDef = variable.IsTypeDef;
			lite.IsObjectCreationInit = variable.IsObjectCreationInit;
			lite.IsFixedSizeBuffer = variable.IsFixedSizeBuffer;

			ConvertModifiers(lite, variable);
			ConvertLocation(lite, variable);
			ConvertFakeFlag(lite, variable);
			ConvertMemberFlags(lite, variable);
			ConvertMemberQualifier(lite, variable);

			ConvertElementAttributes(lite, variable);

			return lite;
		}

		/// <summary>
		/// Field overload: modifiers are set only when at least one array-name modifier converts.
		/// </summary>
		private void ConvertModifiers(LiteFieldElement element, BaseVariable var)
		{
			if (var == null || element == null)
				return;

			IElementCollection modifiers = ConvertElementList(var.ArrayNameModifiers);
			if (modifiers == null || modifiers.Count == 0)
				return;

			element.SetModifiers(modifiers);
		}

		/// <summary>
		/// Uses the value constructor only when a value expression exists and converts; otherwise
		/// the element has a name only.
		/// </summary>
		public IEnumElement Convert(EnumElement element)
		{
			if (element == null)
				return null;

			LiteExpression value = null;
			if (element.ValueExpression != null)
				value = ConvertExpression(element.ValueExpression);

			LiteEnumElement lite = null;
			if (value == null)
				lite = new LiteEnumElement(element.Name);
			else
				lite = new LiteEnumElement(element.Name, value);

			ConvertLocation(lite, element);
			ConvertFakeFlag(lite, element);
			ConvertElementAttributes(lite, element);

			return lite;
		}

		/// <summary>
		/// Member-level constant: type, value, flags, qualifier and attributes.
		/// </summary>
		public IFieldElement Convert(Const @const)
		{
			if (@const == null)
				return null;

			LiteTypeReferenceExpression memberType = (LiteTypeReferenceExpression)Convert(@const.MemberTypeReference);
			LiteExpression value = ConvertExpression(@const.Value);

			LiteConstFieldElement lite = new LiteConstFieldElement(@const.Name, memberType, value);

			ConvertLocation(lite, @const);
			ConvertFakeFlag(lite, @const);
			ConvertMemberFlags(lite, @const);
			ConvertMemberQualifier(lite, @const);

			ConvertElementAttributes(lite, @const);

			return lite;
		}

		/// <summary>
		/// Converts a query identifier into a LiteQueryIdent declaration statement; type and
		/// expression are converted only when present.
		/// </summary>
		public IVariableDeclarationStatement ConvertToStatement(QueryIdent ident)
		{
			if (ident == null)
				return null;

			LiteTypeReferenceExpression memberType = null;
			if (ident.MemberTypeReference != null)
				memberType = (LiteTypeReferenceExpression)Convert(ident.MemberTypeReference);

			LiteExpression expression = null;
			if (ident.Expression != null)
				expression = ConvertExpression(ident.Expression);

			LiteVariableDeclarationStatement lite = new LiteQueryIdent(memberType, ident.Name, expression);

			ConvertLocation(lite, ident);
			ConvertFakeFlag(lite, ident);
			ConvertNameQualifier(lite, ident);
			ConvertLocalDeclarationFlags(lite, ident);

			return lite;
		}

		/// <summary>
		/// Copies the option's state and type into a LiteOptionStatement.
		/// </summary>
		public IStatement ConvertToStatement(OptionStatement optionStatement)
		{
			if (optionStatement == null)
				return null;

			OptionState state = optionStatement.State;
			OptionType type = optionStatement.Type;

			LiteOptionStatement lite = new LiteOptionStatement(state, type);

			ConvertLocation(lite, optionStatement);
			ConvertFakeFlag(lite, optionStatement);

			return lite;
		}

		/// <summary>
		/// Without an initializer the Variable overload is used, with one the InitializedVariable
		/// overload.
		/// </summary>
		public IVariableDeclarationStatement ConvertToStatement(ImplicitVariable variable)
		{
			if (variable == null)
				return null;

			if (variable.Expression == null)
				return ConvertToStatement(variable as Variable);
			else
				return ConvertToStatement(variable as InitializedVariable);
		}

		/// <summary>
		/// An ImplicitVariable reaching this overload becomes LiteImplicitVariableStatement with a
		/// null expression; other variables become LiteVariableDeclarationStatement.
		/// </summary>
		public IVariableDeclarationStatement ConvertToStatement(Variable variable)
		{
			if (variable == null)
				return null;

			LiteTypeReferenceExpression memberType = (LiteTypeReferenceExpression)Convert(variable.MemberTypeReference);

			LiteVariableDeclarationStatement lite = null;

			if (variable is ImplicitVariable)
				lite = new LiteImplicitVariableStatement(variable.Name, memberType, null);
			else
				lite = new LiteVariableDeclarationStatement(variable.Name, memberType);
			lite.IsTypeDef = variable.IsTypeDef;
			ConvertLocation(lite, variable);
			ConvertFakeFlag(lite, variable);
			ConvertNameQualifier(lite, variable);
			ConvertLocalDeclarationFlags(lite, variable);

			return lite;
		}

		/// <summary>
		/// Class choice order: IsConst first, then ImplicitVariable, then plain initialized
		/// statement, so a constant implicit variable becomes a const declaration.
		/// </summary>
		public IVariableDeclarationStatement ConvertToStatement(InitializedVariable variable)
		{
			if (variable == null)
				return null;

			LiteTypeReferenceExpression memberType = (LiteTypeReferenceExpression)Convert(variable.MemberTypeReference);
			LiteExpression expression = ConvertExpression(variable.Expression);

			LiteInitializedVariableStatement lite = null;

			if (variable.IsConst)
				lite = new LiteConstDeclarationStatement(variable.Name, memberType, expression);
			else if (variable is ImplicitVariable)
				lite = new LiteImplicitVariableStatement(variable.Name, memberType, expression);
			else
				lite = new LiteInitializedVariableStatement(variable.Name, memberType, expression);

			lite.IsTypeDef = variable.IsTypeDef;
			lite.IsObjectCreationInit = variable.IsObjectCreationInit;
			lite.IsFixedSizeBuffer = variable.IsFixedSizeBuffer;

			ConvertLocation(lite, variable);
			ConvertFakeFlag(lite, variable);
			ConvertNameQualifier(lite, variable);
			ConvertLocalDeclarationFlags(lite, variable);

			return lite;
		}

		/// <summary>
		/// Converts the qualifier and the arguments; arguments that fail to convert are dropped.
		/// </summary>
		public IMethodCallStatement ConvertToStatement(MethodCall methodCall)
		{
			if (methodCall == null)
				return null;

			LiteExpression qualifier = ConvertExpression(methodCall.Qualifier);
			LiteMethodCallStatement lite = new LiteMethodCallStatement(qualifier);

			ConvertHasBlock(lite, methodCall);
			ConvertLocation(lite, methodCall);
			ConvertFakeFlag(lite, methodCall);

			LiteExpression[] arguments = ConvertExpressions(methodCall.Arguments);
			if (arguments != null)
				for (int i = 0; i < arguments.Length; i++)
					lite.AddArgument(arguments[i]);

			return lite;
		}

		/// <summary>
		/// Local constant: converted with its value and array-name modifiers, but without the local
		/// declaration flags.
		/// </summary>
		public IVariableDeclarationStatement ConvertToStatement(Const @const)
		{
			if (@const == null)
				return null;

			LiteTypeReferenceExpression memberType = (LiteTypeReferenceExpression)Convert(@const.MemberTypeReference);
			LiteExpression value = ConvertExpression(@const.Value);

			LiteConstDeclarationStatement lite = new LiteConstDeclarationStatement(@const.Name, memberType, value);

			ConvertLocation(lite, @const);
			ConvertFakeFlag(lite, @const);
			ConvertNameQualifier(lite, @const);
			ConvertModifiers(lite, @const);

			return lite;
		}

		/// <summary>
		/// Each initializer goes through ConvertElement and is kept only when the result is a
		/// LiteElement.
		/// </summary>
		public IUsingStatement ConvertToStatement(UsingStatement st)
		{
			if (st == null)
				return null;

			LiteUsingStatement lite = new LiteUsingStatement();
			if (st.Initializers != null)
				for (int i = 0; i < st.Initializers.Count; i++)
				{
					LiteElement element = ConvertElement(st.Initializers[i]) as LiteElement;
					if (element != null)
						lite.AddInitializer(element);
				}

			ConvertHasBlock(lite, st);
			ConvertLocation(lite, st);
			ConvertFakeFlag(lite, st);
			ConvertElementNodes(lite, st, st.Nodes);

			return lite;
		}

		public IUncheckedStatement ConvertToStatement(Unchecked st)
		{
			if (st == null)
				return null;

			LiteUncheckedStatement lite = new LiteUncheckedStatement();
			ConvertHasBlock(lite, st);
			ConvertLocation(lite, st);
			ConvertFakeFlag(lite, st);
			ConvertElementNodes(lite, st, st.Nodes);

			return lite;
		}

		/// <summary>
		/// Detail nodes are converted through ConvertElement and kept only when they become
		/// declaration statements.
		/// </summary>
		public IFixedStatement ConvertToStatement(Fixed st)
		{
			if (st == null)
				return null;

			LiteFixedStatement lite = new LiteFixedStatement();
			if (st.DetailNodeCount > 0)
			{
				for (int i = 0, count = st.DetailNodeCount; i < count; i++)
				{
					LanguageElement init = st.DetailNodes[i] as LanguageElement;
					if (init != null)
					{
						LiteVariableDeclarationStatement initLite = ConvertElement(init) as LiteVariableDeclarationStatement;
						if (initLite != null)
							lite.AddInitializer(initLite);
					}
				}
			}

			ConvertHasBlock(lite, st);
			ConvertLocation(lite, st);
			ConvertFakeFlag(lite, st);
			ConvertElementNodes(lite, st, st.Nodes);

			return lite;
		}

		/// <summary>
		/// Converts the expression, then block flag, location, fake flag and body; the lock, do and
		/// while overloads below follow the same order.
		/// </summary>
		public IWithStatement ConvertToStatement(With with)
		{
			if (with == null)
				return null;

			LiteExpression expression = ConvertExpression(with.Expression);
			LiteWithStatement lite = new LiteWithStatement(expression);

			ConvertHasBlock(lite, with);
			ConvertLocation(lite, with);
			ConvertFakeFlag(lite, with);
			ConvertElementNodes(lite, with, with.Nodes);

			return lite;
		}

		public ILockStatement ConvertToStatement(Lock lockSt)
		{
			if (lockSt == null)
				return null;

			LiteExpression expression = ConvertExpression(lockSt.Expression);
			LiteLockStatement lite = new LiteLockStatement(expression);

			ConvertHasBlock(lite, lockSt);
			ConvertLocation(lite, lockSt);
			ConvertFakeFlag(lite, lockSt);
			ConvertElementNodes(lite, lockSt, lockSt.Nodes);

			return lite;
		}

		public IDoStatement ConvertToStatement(Do doSt)
		{
			if (doSt == null)
				return null;

			LiteExpression expression = ConvertExpression(doSt.Condition);
			LiteDoStatement lite = new LiteDoStatement(expression);

			ConvertHasBlock(lite, doSt);
			ConvertLocation(lite, doSt);
			ConvertFakeFlag(lite, doSt);
			ConvertElementNodes(lite, doSt, doSt.Nodes);

			return lite;
		}

		public IWhileStatement ConvertToStatement(While whileSt)
		{
			if (whileSt == null)
				return null;

			LiteExpression expression = ConvertExpression(whileSt.Condition);
			LiteWhileStatement lite = new LiteWhileStatement(expression);

			ConvertHasBlock(lite, whileSt);
			ConvertLocation(lite, whileSt);
			ConvertFakeFlag(lite, whileSt);
			ConvertElementNodes(lite, whileSt, whileSt.Nodes);

			return lite;
		}

		public IContinueStatement ConvertToStatement(Continue st)
		{
			if (st == null)
				return null;

			LiteContinueStatement lite = new LiteContinueStatement();

			ConvertLocation(lite, st);
			ConvertFakeFlag(lite, st);

			return lite;
		}

		public IBreakStatement ConvertToStatement(Break st)
		{
			if (st == null)
				return null;

			LiteBreakStatement lite = new LiteBreakStatement();

			ConvertLocation(lite, st);
			ConvertFakeFlag(lite, st);

			return lite;
		}

		/// <summary>
		/// A first detail node that is a Variable becomes the loop variable declaration; one that
		/// is an Expression is added as a child after the location is set. Expression and
		/// NextExpression are converted separately.
		/// </summary>
		public IForEachStatement ConvertToStatement(ForEach foreachSt)
		{
			if (foreachSt == null)
				return null;

			LiteVariableDeclarationStatement declaration = null;
			if (foreachSt.DetailNodeCount > 0 && foreachSt.DetailNodes[0] is Variable)
				declaration = ConvertElement(foreachSt.DetailNodes[0] as Variable) as LiteVariableDeclarationStatement;

			LiteExpression listExpression = null;
			if (foreachSt.DetailNodeCount > 0 && foreachSt.DetailNodes[0] is Expression)
				listExpression = ConvertExpression(foreachSt.DetailNodes[0] as Expression);
			LiteExpression expression = ConvertExpression(foreachSt.Expression);
			LiteExpression nextExpression = ConvertExpression(foreachSt.NextExpression);

			LiteForEachStatement lite = new LiteForEachStatement(declaration, expression, nextExpression);

			ConvertHasBlock(lite, foreachSt);
			ConvertLocation(lite, foreachSt);
			ConvertFakeFlag(lite, foreachSt);
			if (listExpression != null)
				lite.AddChild(listExpression);
			ConvertElementNodes(lite, foreachSt, foreachSt.Nodes);

			return lite;
		}

		/// <summary>
		/// Initializers go through ConvertElementList, so the list is never null. Next expressions
		/// and incrementors are added even when their conversion gives null.
		/// </summary>
		public IForStatement ConvertToStatement(For forSt)
		{
			if (forSt == null)
				return null;

			LiteForStatement lite = new LiteForStatement();

			lite.Initializers = ConvertElementList(forSt.Initializers);

			lite.Condition = ConvertExpression(forSt.Condition);
			lite.ToExpression = ConvertExpression(forSt.ToExpression);
			lite.StepExpression = ConvertExpression(forSt.StepExpression);

			if (forSt.NextExpressionList != null)
				for (int i = 0, count = forSt.NextExpressionList.Count; i < count; i++)
				{
					LanguageElement nextExpression = forSt.NextExpressionList[i];
					if (nextExpression != null)
					{
						LiteExpression liteExpression = ConvertElement(nextExpression) as LiteExpression;
						lite.AddNextExpression(liteExpression);
					}
				}

			if (forSt.Incrementors != null)
				for (int i = 0, count = forSt.Incrementors.Count; i < count; i++)
				{
					LiteExpression exp = ConvertElement(forSt.Incrementors[i]) as LiteExpression;
					lite.AddIncrementor(exp);
				}

			ConvertHasBlock(lite, forSt);
			ConvertLocation(lite, forSt);
			ConvertFakeFlag(lite, forSt);
			ConvertElementNodes(lite, forSt, forSt.Nodes);

			return lite;
		}

		/// <summary>
		/// Converts the condition, then block flag, location, fake flag and body; the else-if and
		/// else overloads follow the same order.
		/// </summary>
		public IIfStatement ConvertToStatement(If ifSt)
		{
			if (ifSt == null)
				return null;

			LiteExpression condition = ConvertExpression(ifSt.Condition);
			LiteIfStatement lite = new LiteIfStatement(condition);

			ConvertHasBlock(lite, ifSt);
			ConvertLocation(lite, ifSt);
			ConvertFakeFlag(lite, ifSt);
			ConvertElementNodes(lite, ifSt, ifSt.Nodes);

			return lite;
		}

		public IElseIfStatement ConvertToStatement(ElseIf st)
		{
			if (st == null)
				return null;

			LiteExpression condition = ConvertExpression(st.Condition);
			LiteElseIfStatement lite = new LiteElseIfStatement(condition);

			ConvertHasBlock(lite, st);
			ConvertLocation(lite, st);
			ConvertFakeFlag(lite, st);
			ConvertElementNodes(lite, st, st.Nodes);

			return lite;
		}

		public IElseStatement ConvertToStatement(Else st)
		{
			if (st == null)
				return null;

			LiteElseStatement lite = new LiteElseStatement();

			ConvertHasBlock(lite, st);
			ConvertLocation(lite, st);
			ConvertFakeFlag(lite, st);
			ConvertElementNodes(lite, st, st.Nodes);

			return lite;
		}

		/// <summary>
		/// A first detail node, when present, is converted as the caught declaration; a filter
		/// condition is converted and set only when present.
		/// </summary>
		public ICatchStatement ConvertToStatement(Catch catchSt)
		{
			if (catchSt == null)
				return null;

			LiteElement declaration = null;
			if (catchSt.DetailNodeCount > 0)
				declaration = ConvertElement(catchSt.DetailNodes[0] as LanguageElement) as LiteElement;

			LiteCatchStatement lite = new LiteCatchStatement(declaration);

			LanguageElement condition = catchSt.Condition;
			if (condition != null)
			{
				LiteElement liteCondition = ConvertElement(condition) as LiteElement;
				lite.SetCondition(liteCondition);
			}

			ConvertHasBlock(lite, catchSt);
			ConvertLocation(lite, catchSt);
			ConvertFakeFlag(lite, catchSt);
			ConvertElementNodes(lite, catchSt, catchSt.Nodes);

			return lite;
		}

		public IFinallyStatement ConvertToStatement(Finally finallySt)
		{
			if (finallySt == null)
				return null;

			LiteFinallyStatement lite = new LiteFinallyStatement();

			ConvertHasBlock(lite, finallySt);
			ConvertLocation(lite, finallySt);
			ConvertFakeFlag(lite, finallySt);
			ConvertElementNodes(lite, finallySt, finallySt.Nodes);

			return lite;
		}

		public ITryStatement ConvertToStatement(Try trySt)
		{
			if (trySt == null)
				return null;

			LiteTryStatement lite = new LiteTryStatement();

			ConvertHasBlock(lite, trySt);
			ConvertLocation(lite, trySt);
			ConvertFakeFlag(lite, trySt);
			ConvertElementNodes(lite, trySt, trySt.Nodes);

			return lite;
		}

		/// <summary>
		/// Start and end expressions are converted only when present; for a single-value clause end
		/// stays null.
		/// </summary>
		public ICaseClauseStatement ConvertToStatement(CaseClause caseClause)
		{
			if (caseClause == null)
				return null;

			LiteExpression start = caseClause.StartExpression != null ? ConvertExpression(caseClause.StartExpression) : null;
			LiteExpression end = caseClause.EndExpression != null ? ConvertExpression(caseClause.EndExpression) : null;

			LiteCaseClauseStatement lite = new LiteCaseClauseStatement(start, end);

			ConvertLocation(lite, caseClause);
			ConvertFakeFlag(lite, caseClause);

			return lite;
		}

		/// <summary>
		/// Returns an empty collection for null input and drops clauses that fail to convert.
		/// </summary>
		private LiteCaseClauseCollection ConvertCaseClauseCollection(NodeList clauses)
		{
			LiteCaseClauseCollection converted = new LiteCaseClauseCollection();
			if (clauses == null)
				return converted;

			for (int i = 0; i < clauses.Count; i++)
			{
				LiteCaseClauseStatement lite = ConvertToStatement(clauses[i] as CaseClause) as LiteCaseClauseStatement;
				if (lite != null)
					converted.Add(lite);
			}

			return converted;
		}

		public ICaseClausesList ConvertToStatement(CaseClausesList clausesList)
		{
			if (clausesList == null)
				return null;

			LiteCaseClauseCollection clauses = ConvertCaseClauseCollection(clausesList.Clauses);

			LiteCaseClausesList lite = new LiteCaseClausesList(clauses);

			ConvertLocation(lite, clausesList);
			ConvertFakeFlag(lite, clausesList);

			return lite;
		}

		/// <summary>
		/// A case with an expression becomes an expression case; otherwise its clause list is
		/// converted. The body is attached with addStatement false, so no fake statement is created
		/// even when it declares locals.
		/// </summary>
		public ICaseStatement ConvertToStatement(Case caseSt)
		{
			if (caseSt == null)
				return null;

			LiteCaseStatement lite = null;

			if (caseSt.Expression != null)
			{
				LiteExpression expression = ConvertExpression(caseSt.Expression);
				lite = new LiteCaseStatement(expression);
			}
			else
			{
				LiteCaseClausesList clausesList = ConvertToStatement(caseSt.CaseClauses) as LiteCaseClausesList;
				lite = new LiteCaseStatement(clausesList);
			}

			if (lite != null)
				lite.IsDefault = caseSt.IsDefault;

			ConvertLocation(lite, caseSt);
			ConvertFakeFlag(lite, caseSt);

			IElementCollection collector = new IElementCollection();
			ConvertElements(collector, caseSt.Nodes);
			AddConvertedElements(lite, caseSt, collector, false);

			return lite;
		}

		/// <summary>
		/// Only Case nodes among the switch's children are converted; any other node is ignored.
		/// </summary>
		public ISwitchStatement ConvertToStatement(Switch switchSt)
		{
			if (switchSt == null)
				return null;

			LiteExpression expression = ConvertExpression(switchSt.Expression);
			LiteSwitchStatement lite = new LiteSwitchStatement(expression);

			for (int i = 0, count = switchSt.NodeCount; i < count; i++)
			{
				Case caseSt = switchSt.Nodes[i] as Case;
				if (caseSt != null)
				{
					LiteCaseStatement liteCase = ConvertToStatement(caseSt) as LiteCaseStatement;
					if (liteCase != null)
						lite.AddCaseStatement(liteCase);
				}
			}

			ConvertLocation(lite, switchSt);
			ConvertFakeFlag(lite, switchSt);

			return lite;
		}

		/// <summary>
		/// A missing expression selects LiteEmptyReturnStatement, otherwise LiteReturnStatement
		/// with the converted expression.
		/// </summary>
		private LiteReturnStatementBase GetLiteReturnStatement(Return returnStatement)
		{
			Expression expression = returnStatement.Expression;
			if (expression == null)
				// Empty return;
				return new LiteEmptyReturnStatement();

			// Value return;
			LiteExpression convertedExpression = ConvertExpression(expression);
			return new LiteReturnStatement(convertedExpression);
		}

		/// <summary>
		/// A throw without an expression keeps a null expression.
		/// </summary>
		private LiteThrowStatement GetLiteThrowStatement(Throw throwStatement)
		{
			Expression expression = throwStatement.Expression;

			LiteExpression convertedExpression = expression != null ? ConvertExpression(expression) : null;
			return new LiteThrowStatement(convertedExpression);
		}

		public IReturnStatement ConvertToStatement(Return returnStatement)
		{
			if (returnStatement == null)
				return null;

			LiteReturnStatementBase lite = GetLiteReturnStatement(returnStatement);

			ConvertLocation(lite, returnStatement);
			ConvertFakeFlag(lite, returnStatement);

			return lite;
		}

		public IThrowStatement ConvertToStatement(Throw throwStatement)
		{
			if (throwStatement == null)
				return null;

			LiteThrowStatement lite = GetLiteThrowStatement(throwStatement);

			ConvertLocation(lite, throwStatement);
			ConvertFakeFlag(lite, throwStatement);

			return lite;
		}

		public IYieldReturnStatement ConvertToStatement(YieldReturn yieldStatement)
		{
			if (yieldStatement == null)
				return null;

			LiteExpression expression = ConvertExpression(yieldStatement.Expression);
			LiteYieldReturnStatement lite = new LiteYieldReturnStatement(expression);

			ConvertLocation(lite, yieldStatement);
			ConvertFakeFlag(lite, yieldStatement);

			return lite;
		}

		public IYieldBreakStatement ConvertToStatement(YieldBreak yieldStatement)
		{
			if (yieldStatement == null)
				return null;

			LiteYieldBreakStatement lite = new LiteYieldBreakStatement();

			ConvertLocation(lite, yieldStatement);
			ConvertFakeFlag(lite, yieldStatement);

			return lite;
		}

		/// <summary>
		/// A nested method becomes a LiteFakeStatement holding the converted body, located through
		/// the fake-statement range rule.
		/// </summary>
		public IStatement ConvertToStatement(NestedMethod nested)
		{
			if (nested == null)
				return null;

			LiteFakeStatement lite = new LiteFakeStatement();
			ConvertFakeStatementLocation(lite, nested);
			ConvertFakeFlag(lite, nested);
			ConvertElementNodes(lite, nested, nested.Nodes);

			return lite;
		}

		/// <summary>
		/// Converts the event expression and the handler address expression.
		/// </summary>
		public IAddHandlerStatement ConvertToStatement(AddHandler addHandler)
		{
			if (addHandler == null)
				return null;

			LiteExpression expression = ConvertExpression(addHandler.Expression);
			LiteExpression address = ConvertExpression(addHandler.AddressExpression);

			LiteAddHandlerStatement lite = new LiteAddHandlerStatement(expression, address);

			ConvertLocation(lite, addHandler);
			ConvertFakeFlag(lite, addHandler);

			return lite;
		}

		/// <summary>
		/// Same shape as AddHandler, for removal.
		/// </summary>
		public IRemoveHandlerStatement ConvertToStatement(RemoveHandler removeHandler)
		{
			if (removeHandler == null)
				return null;

			LiteExpression expression = ConvertExpression(removeHandler.Expression);
			LiteExpression address = ConvertExpression(removeHandler.AddressExpression);

			LiteRemoveHandlerStatement lite = new LiteRemoveHandlerStatement(expression, address);

			ConvertLocation(lite, removeHandler);
			ConvertFakeFlag(lite, removeHandler);

			return lite;
		}

		/// <summary>
		/// Each side is converted only when present; the operator is copied as is.
		/// </summary>
		public IStatement ConvertToStatement(Assignment assignment)
		{
			if (assignment == null)
				return null;

			LiteExpression leftSide = null;
			if (assignment.LeftSide != null)
				leftSide = ConvertExpression(assignment.LeftSide);

			LiteExpression expression = null;
			if (assignment.Expression != null)
				expression = ConvertExpression(assignment.Expression);

			LiteAssignmentStatement lite = new LiteAssignmentStatement(leftSide, assignment.AssignmentOperator, expression);

			ConvertLocation(lite, assignment);
			ConvertFakeFlag(lite, assignment);

			return lite;
		}

		/// <summary>
		/// Wraps the converted reference in a LiteUsingDeclarationStatement; this is the form used
		/// for references inside bodies.
		/// </summary>
		public IStatement ConvertToStatement(NamespaceReference reference)
		{
			if (reference == null)
				return null;

			LiteNamespaceReference nsRef = null;
			if (reference != null)
				nsRef = Convert(reference) as LiteNamespaceReference;

			LiteUsingDeclarationStatement lite = new LiteUsingDeclarationStatement(nsRef);

			ConvertLocation(lite, reference);
			ConvertFakeFlag(lite, reference);

			return lite;
		}

		/// <summary>
		/// XML namespace references keep prefix, namespace name and the converted first detail
		/// node. Aliases with at least two detail nodes become LiteAliasReference from alias and
		/// target. Other references need one detail node; with none, lite stays null and null is
		/// returned.
		/// </summary>
		public INamespaceReference Convert(NamespaceReference reference)
		{
			if (reference == null)
				return null;

			LiteElementReferenceExpression alias = null;
			LiteExpression nameSpace = null;

			LiteNamespaceReference lite = null;
			int detailCount = reference.DetailNodeCount;
			if (reference.ElementType == LanguageElementType.XmlNamespaceReference)
			{
				if (reference.DetailNodeCount > 0)
					nameSpace = ConvertExpression(reference.DetailNodes[0] as Expression);
				XmlNamespaceReference xmlReference = reference as XmlNamespaceReference;
				if (xmlReference == null)
					return null;
				string prefix = xmlReference.Name;
				string namespaceName = xmlReference.NamespaceName;
				lite = new LiteXmlNamespaceReference(prefix, namespaceName, nameSpace);
			}
			else if (reference.IsAlias && detailCount >= 2)
			{
				alias = ConvertExpression(reference.DetailNodes[0] as Expression) as LiteElementReferenceExpression;
				nameSpace = ConvertExpression(reference.DetailNodes[1] as Expression);

				lite = new LiteAliasReference(alias, nameSpace);
			}
			else if (detailCount != 0)
			{
				nameSpace = ConvertExpression(reference.DetailNodes[0] as Expression);
				lite = new LiteNamespaceReference(reference.Name, nameSpace);
			}


			ConvertLocation(lite, reference);
			ConvertFakeFlag(lite, reference);

			return lite;
		}

		/// <summary>
		/// An extern alias carries only its name, location and fake flag.
		/// </summary>
		public IExternAlias Convert(ExternAlias alias)
		{
			if (alias == null)
				return null;

			LiteExternAlias lite = new LiteExternAlias(alias.Name);

			ConvertLocation(lite, alias);
			ConvertFakeFlag(lite, alias);

			return lite;
		}

		/// <summary>
		/// HasTargetNode is read through the IAttributeSectionElement interface, then the section's
		/// attributes are converted and added.
		/// </summary>
		public IAttributeSectionElement Convert(AttributeSection attrSection)
		{
			if (attrSection == null)
				return null;

			LiteAttributeSectionElement lite = new LiteAttributeSectionElement ();
			lite.HasTargetNode = ((IAttributeSectionElement)attrSection).HasTargetNode;

			ConvertLocation(lite, attrSection);
			ConvertFakeFlag(lite, attrSection);
			ConvertElementAttributes(lite, attrSection);

			return lite;
		}

		/// <summary>
		/// The qualifier is converted when present; HasTargetNode is read through
		/// IAttributeElement, and arguments that fail to convert are dropped.
		/// </summary>
		public IAttributeElement Convert(Attribute attr)
		{
			if (attr == null)
				return null;

			LiteExpression qualifier = null;
			if (attr.Qualifier != null)
				qualifier = ConvertExpression(attr.Qualifier);
			LiteAttributeElement lite = new LiteAttributeElement(attr.Name, qualifier);
			lite.HasTargetNode = ((IAttributeElement)attr).HasTargetNode;

			ConvertLocation(lite, attr);
			ConvertFakeFlag(lite, attr);

			LiteExpression[] arguments = ConvertExpressions(attr.Arguments);
			if (arguments != null)
				for (int i = 0; i < arguments.Length; i++)
					lite.AddArgument(arguments[i]);

			return lite;
		}

		public IAddressOfExpression Convert(AddressOfExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression exp = ConvertExpression(expression.Expression);
			LiteAddressOfExpression lite = new LiteAddressOfExpression(exp);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		/// <summary>
		/// Parameters and body are converted; the body goes through ConvertElementNodes, so locals
		/// in it can be wrapped in a fake statement.
		/// </summary>
		public IAnonymousMethodExpression Convert(AnonymousMethodExpression expression)
		{
			if (expression == null)
				return null;

			LiteAnonymousMethodExpression lite = new LiteAnonymousMethodExpression();

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			lite.AddParameters(ConvertParameters(expression.Parameters));
			ConvertElementNodes(lite, expression, expression.Nodes);

			return lite;
		}

		/// <summary>
		/// Gives a query expression its location and fake flag and converts its detail nodes as
		/// children.
		/// </summary>
		private void ConvertBaseSqlExpression(LiteElement lite, QueryExpressionBase expression)
		{
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertElementNodes(lite, expression, expression.DetailNodes);
		}

		/// <summary>
		/// Adds each converted in-expression in order; unconvertible ones are dropped.
		/// </summary>
		public IExpression Convert(FromExpression expression)
		{
			if (expression == null)
				return null;
			
			LiteFromExpression lite = new LiteFromExpression();
			LiteExpression[] expressions = ConvertExpressions(expression.InExpressions);
			if (expressions != null)
				for (int i = 0; i < expressions.Length; i++)
					lite.AddInExpression(expressions[i]);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}

		/// <summary>
		/// Converts the in-expressions, query operators and into elements of an aggregate
		/// expression.
		/// </summary>
		public IExpression Convert(AggregateExpression expression)
		{
			if (expression == null)
				return null;
			
			LiteAggregateExpression lite = new LiteAggregateExpression();
			LiteExpression[] inExpressions = ConvertExpressions(expression.InExpressions);
			if (inExpressions != null)
				for (int i = 0; i < inExpressions.Length; i++)
					lite.AddInExpression(inExpressions[i]);

			LiteExpression[] queryOperators = ConvertExpressions(expression.QueryOperators);
			lite.AddQueryOperators(queryOperators);

			IElementCollection intoElements = ConvertElementList(expression.IntoElements);
			lite.AddIntoElements(intoElements);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		/// <summary>
		/// The query identifier is kept only when it converts to a LiteQueryIdent.
		/// </summary>
		public IExpression Convert(InExpression expression)
		{
			if (expression == null)
				return null;
			
			LiteQueryIdent ident = ConvertElement(expression.QueryIdent) as LiteQueryIdent;
			LiteExpression liteExpression = ConvertExpression(expression.Expression);
			LiteInExpression lite = new LiteInExpression(ident, liteExpression);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}

		/// <summary>
		/// Shared by join and join-into: sets the in-expression and adds join and equals
		/// expressions that convert.
		/// </summary>
		private void ConvertJoinExpressionBase(JoinExpressionBase expression, LiteJoinExpression lite)
		{
			if (expression == null || lite == null)
				return;

			LiteInExpression inExpression = ConvertExpression(expression.InExpression) as LiteInExpression;
			LiteExpression[] joinExpressions = ConvertExpressions(expression.JoinExpressions);
			LiteExpression[] equalsExpressions = ConvertExpressions(expression.EqualsExpressions);
			
			lite.SetInExpression(inExpression);
			if (joinExpressions != null)
				for (int i = 0; i < joinExpressions.Length; i++)
					lite.AddJoinExpression(joinExpressions[i]);
			if (equalsExpressions != null)
				for (int i = 0; i < equalsExpressions.Length; i++)
					lite.AddEqualsExpression(equalsExpressions[i]);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
		}

		public IExpression Convert(JoinExpression expression)
		{
			if (expression == null)
				return null;
			
			LiteJoinExpression lite = new LiteJoinExpression();
			ConvertJoinExpressionBase(expression, lite);

			return lite;
		}

		/// <summary>
		/// Adds into elements after the shared join steps; ConvertElementList never returns null.
		/// </summary>
		public IExpression Convert(JoinIntoExpression expression)
		{
			if (expression == null)
				return null;
			
			LiteJoinIntoExpression lite = new LiteJoinIntoExpression();
			ConvertJoinExpressionBase(expression, lite);

			IElementCollection intoElements = ConvertElementList(expression.IntoElements);
			if (intoElements != null)
			{
				for (int i = 0; i < intoElements.Count; i++)
					lite.AddIntoElement(intoElements[i] as LiteElement);
			}

			return lite;
		}

		/// <summary>
		/// The Translation expression is converted only when IsTranslation is false; detail nodes
		/// become the children.
		/// </summary>
		public IExpression Convert(QueryExpression expression)
		{
			if (expression == null)
				return null;
			
			LiteQueryExpression lite = new LiteQueryExpression();

			if (!expression.IsTranslation)
			{
				Expression translation = expression.Translation;
				LiteExpression exp = ConvertExpression(translation);
				lite.Translation = exp;
			}

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertElementNodes(lite, expression, expression.DetailNodes);
			return lite;
		}

		/// <summary>
		/// Declarations go through ConvertLanguageElements, which drops unconvertible entries.
		/// </summary>
		public IExpression Convert(LetExpression expression)
		{
			if (expression == null)
				return null;
			
			LiteElementCollection declarations = ConvertLanguageElements(expression.Declarations);
			LiteLetExpression lite = new LiteLetExpression();
			if (declarations != null)
				for (int i = 0; i < declarations.Count; i++)
					lite.AddDeclaration(declarations[i]);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}

		public IExpression Convert(WhereExpression expression)
		{
			if (expression == null)
				return null;
			
			LiteExpression whereClause = ConvertExpression(expression.WhereClause);
			LiteWhereExpression lite = new LiteWhereExpression(whereClause);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}

		/// <summary>
		/// Keeps the sort direction from Order together with the converted ordering expression.
		/// </summary>
		public IExpression Convert(OrderingExpression expression)
		{
			if (expression == null)
				return null;
			
			LiteExpression ordering = ConvertExpression(expression.Ordering);
			LiteOrderingExpression lite = new LiteOrderingExpression(expression.Order, ordering);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}

		public IExpression Convert(OrderByExpression expression)
		{
			if (expression == null)
				return null;
			
			LiteOrderByExpression lite = new LiteOrderByExpression();

			LiteExpression[] orderings = ConvertExpressions(expression.Orderings);
			if (orderings != null)
				for (int i = 0; i < orderings.Length; i++)
					lite.AddOrdering(orderings[i]);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}

		/// <summary>
		/// The group, by and into lists are each converted and added in source order.
		/// </summary>
		public IExpression Convert(GroupByExpression expression)
		{
			if (expression == null)
				return null;
			
			LiteElementCollection groupList = ConvertLanguageElements(expression.GroupList);
			LiteElementCollection byList = ConvertLanguageElements(expression.ByList);
			LiteElementCollection intoElements = ConvertLanguageElements(expression.IntoElements);
			LiteGroupByExpression lite = new LiteGroupByExpression();
			if (groupList != null)
				for (int i = 0; i < groupList.Count; i++)
					lite.AddGroupElement(groupList[i]);
			if (byList != null)
				for (int i = 0; i < byList.Count; i++)
					lite.AddByElement(byList[i]);
			if (intoElements != null)
				for (int i = 0; i < intoElements.Count; i++)
					lite.AddIntoElement(intoElements[i]);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}

		/// <summary>
		/// The ReDim target expression is set, then each converted modifier is added.
		/// </summary>
		public IExpression Convert(ReDimExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression exp = ConvertExpression(expression.Expression);
			LiteElementCollection modifiers = ConvertLanguageElements(expression.Modifiers);
			LiteReDimExpression lite = new LiteReDimExpression();
			lite.SetExpression(exp);
			if (modifiers != null)
				for (int i = 0; i < modifiers.Count; i++)
					lite.AddModifier(modifiers[i]);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IExpression Convert(SelectExpression expression)
		{
			if (expression == null)
				return null;
			
			LiteElementCollection returnedElements = ConvertLanguageElements(expression.ReturnedElements);
			LiteSelectExpression lite = new LiteSelectExpression();
			if (returnedElements != null)
				for (int i = 0; i < returnedElements.Count; i++)
					lite.AddReturnedElement(returnedElements[i]);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}

		/// <summary>
		/// Null input gives null rather than an empty collection; entries that do not convert to a
		/// LiteElement are dropped.
		/// </summary>
		private LiteElementCollection ConvertLanguageElements(LanguageElementCollection coll)
		{
			if (coll == null)
				return null;

			LiteElementCollection converted = new LiteElementCollection();

			for (int i = 0; i < coll.Count; i++)
			{
				LiteElement lite = ConvertElement(coll[i]) as LiteElement;
				if (lite != null)
					converted.Add(lite);
			}
			return converted;
		}

		/// <summary>
		/// The into target is kept only when it converts to a LiteQueryIdent.
		/// </summary>
		public IExpression Convert(IntoExpression expression)
		{
			if (expression == null)
				return null;

			LiteQueryIdent intoTarget = ConvertElement(expression.IntoTarget) as LiteQueryIdent;
			LiteIntoExpression lite = new LiteIntoExpression(intoTarget);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			return lite;
		}

		/// <summary>
		/// Same steps as anonymous methods: parameters, then body through ConvertElementNodes.
		/// </summary>
		public IAnonymousMethodExpression Convert(LambdaExpression expression)
		{
			if (expression == null)
				return null;
			
			LiteLambdaExpression lite = new LiteLambdaExpression();

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			lite.AddParameters(ConvertParameters(expression.Parameters));
			ConvertElementNodes(lite, expression, expression.Nodes);

			return lite;
		}

		public IArgumentDirectionExpression Convert(ArgumentDirectionExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression exp = ConvertExpression(expression.Expression);
			LiteArgumentDirectionExpression lite = new LiteArgumentDirectionExpression(expression.Direction, exp);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		/// <summary>
		/// Base type and initializer are kept only if they convert to the expected Lite classes;
		/// dimensions are added even when their conversion gives null.
		/// </summary>
		public IArrayCreateExpression Convert(ArrayCreateExpression expression)
		{
			if (expression == null)
				return null;

			LiteTypeReferenceExpression baseType = ConvertExpression(expression.BaseType) as LiteTypeReferenceExpression;
			LiteArrayInitializerExpression initializer = ConvertExpression(expression.Initializer) as LiteArrayInitializerExpression;

			LiteArrayCreateExpression lite = new LiteArrayCreateExpression(baseType, initializer);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			if (expression.Dimensions != null)
			{
				for (int i = 0, count = expression.Dimensions.Count; i < count; i++)
				{
					LiteExpression dim = ConvertExpression(expression.Dimensions[i]);
					lite.AddDimension(dim);
				}
			}

			return lite;
		}

		/// <summary>
		/// Each initializer is added even when its conversion gives null.
		/// </summary>
		public IArrayInitializerExpression Convert(ArrayInitializerExpression expression)
		{
			if (expression == null)
				return null;

			LiteArrayInitializerExpression lite = new LiteArrayInitializerExpression();

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			if (expression.Initializers != null)
			{
				for (int i = 0, count = expression.Initializers.Count; i < count; i++)
				{
					LiteExpression init = ConvertExpression(expression.Initializers[i]);
					lite.AddInitializer(init);
				}
			}

			return lite;
		}

		public IAssignmentExpression Convert(AssignmentExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression leftSide = ConvertExpression(expression.LeftSide);
			AssignmentOperatorType assignmentOperator = expression.AssignmentOperator;
			LiteExpression rightSide = ConvertExpression(expression.RightSide);

			LiteAssignmentExpression lite = new LiteAssignmentExpression(leftSide, assignmentOperator, rightSide);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);


			return lite;
		}

		public IAttributeVariableInitializer Convert(AttributeVariableInitializer expression)
		{
			if (expression == null)
				return null;

			LiteExpression leftSide = ConvertExpression(expression.LeftSide);
			LiteExpression rightSide = ConvertExpression(expression.RightSide);

			LiteAttributeVariableInitializer lite = new LiteAttributeVariableInitializer(leftSide, rightSide);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IBaseReferenceExpression Convert(BaseReferenceExpression expression)
		{
			if (expression == null)
				return null;

			LiteBaseReferenceExpression lite = new LiteBaseReferenceExpression();

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IThisReferenceExpression Convert(ThisReferenceExpression expression)
		{
			if (expression == null)
				return null;

			LiteThisReferenceExpression lite = new LiteThisReferenceExpression();

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IEqualsExpression Convert(EqualsExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression leftSide = ConvertExpression(expression.LeftSide);
			LiteExpression rightSide = ConvertExpression(expression.RightSide);

			LiteEqualsExpression lite = new LiteEqualsExpression(leftSide, rightSide);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		/// <summary>
		/// The first name range is set to the whole expression's range; the logical and relational
		/// overloads below do the same.
		/// </summary>
		public IBinaryOperatorExpression Convert(BinaryOperatorExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression leftSide = ConvertExpression(expression.LeftSide);
			LiteExpression rightSide = ConvertExpression(expression.RightSide);
			LiteBinaryOperatorExpression lite = new LiteBinaryOperatorExpression(leftSide, rightSide);
			BinaryOperatorType operatorType = expression.BinaryOperator;
			lite.SetFirstNameRange((TextRange)expression.Range);
			lite.BinaryOperator = operatorType;

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public ICheckedExpression Convert(CheckedExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression checkee = ConvertExpression(expression.Expression);

			LiteCheckedExpression lite = new LiteCheckedExpression(checkee);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IUncheckedExpression Convert(UncheckedExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression uncheckee = ConvertExpression(expression.Expression);

			LiteUncheckedExpression lite = new LiteUncheckedExpression(uncheckee);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IConditionalExpression Convert(ConditionalExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression condition = ConvertExpression(expression.Condition);
			LiteExpression trueExpression = ConvertExpression(expression.TrueExpression);
			LiteExpression falseExpression = ConvertExpression(expression.FalseExpression);

			LiteConditionalExpression lite = new LiteConditionalExpression(condition, trueExpression, falseExpression);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		/// <summary>
		/// Unlike ConditionalExpression, only condition and false expression are converted.
		/// </summary>
		public IConditionalExpression Convert(IfOperatorExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression condition = ConvertExpression(expression.Condition);
			LiteExpression falseExpression = ConvertExpression(expression.FalseExpression);

			LiteIfOperatorExpression lite = new LiteIfOperatorExpression(condition, falseExpression);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IConditionalTypeCast Convert(ConditionalTypeCast expression)
		{
			if (expression == null)
				return null;

			LiteExpression objectExpression = ConvertExpression(expression.LeftSide);
			LiteExpression typeExpression = ConvertExpression(expression.RightSide);

			LiteConditionalTypeCast lite = new LiteConditionalTypeCast(objectExpression, typeExpression);
			lite.IsIfOperator = expression.IsIfOperator;

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IDefaultValueExpression Convert(DefaultValueExpression expression)
		{
			if (expression == null)
				return null;

			LiteTypeReferenceExpression type = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			LiteDefaultValueExpression lite = new LiteDefaultValueExpression(type);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IIsExpression Convert(Is expression)
		{
			if (expression == null)
				return null;

			LiteExpression checkee = ConvertExpression(expression.LeftSide);
			LiteExpression reference2 = ConvertExpression(expression.RightSide);

			LiteIsExpression lite = new LiteIsExpression(checkee, reference2);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IIsNotExpression Convert(IsNot expression)
		{
			if (expression == null)
				return null;

			LiteExpression checkee = ConvertExpression(expression.LeftSide);
			LiteExpression reference2 = ConvertExpression(expression.RightSide);

			LiteIsNotExpression lite = new LiteIsNotExpression(checkee, reference2);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public ILogicalInversionExpression Convert(LogicalInversion expression)
		{
			if (expression == null)
				return null;

			LiteExpression exp = ConvertExpression(expression.Expression);
			LiteLogicalInversionExpression lite = new LiteLogicalInversionExpression(exp, expression.IsPostOperator);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public ILogicalOperationExpression Convert(LogicalOperation expression)
		{
			if (expression == null)
				return null;

			LiteExpression condition1 = ConvertExpression(expression.LeftSide);
			LiteExpression condition2 = ConvertExpression(expression.RightSide);
			LogicalOperator logicalOperator = expression.LogicalOperator;

			LiteLogicalOperationExpression lite = new LiteLogicalOperationExpression(condition1, logicalOperator, condition2);
			lite.SetFirstNameRange((TextRange)expression.Range);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IParenthesizedExpression Convert(ParenthesizedExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression exp = ConvertExpression(expression.Expression);

			LiteParenthesizedExpression lite = new LiteParenthesizedExpression(exp);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IRelationalOperationExpression Convert(RelationalOperation expression)
		{
			if (expression == null)
				return null;

			LiteExpression left = ConvertExpression(expression.LeftSide);
			LiteExpression right = ConvertExpression(expression.RightSide);
			
			RelationalOperator relationalOperator = expression.RelationalOperator;
			LiteRelationalOperationExpression lite = new LiteRelationalOperationExpression(left, relationalOperator, right);
			lite.SetFirstNameRange((TextRange)expression.Range);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public ISizeOfExpression Convert(SizeOfExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression typeExpression = ConvertExpression(expression.TypeReference);
			LiteSizeOfExpression lite = new LiteSizeOfExpression(typeExpression);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public ITypeOfExpression Convert(TypeOfExpression expression)
		{
			if (expression == null)
				return null;

			LiteTypeReferenceExpression type = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			LiteTypeOfExpression lite = new LiteTypeOfExpression(type);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		/// <summary>
		/// Produces an empty LiteMemberAccessExpression with only location and fake flag.
		/// </summary>
		public IMemberAccessExpression Convert(MemberAccessExpression expression)
		{
			if (expression == null)
				return null;

			LiteMemberAccessExpression lite = new LiteMemberAccessExpression();

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public INullCoalescingExpression Convert(NullCoalescingExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression exception = ConvertExpression(expression.LeftSide);
			LiteExpression expectionOperator = ConvertExpression(expression.RightSide);

			LiteNullCoalescingExpression lite = new LiteNullCoalescingExpression(exception, expectionOperator);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		/// <summary>
		/// Boolean gives true only for a boxed bool true, so any other TestValue, such as the
		/// string "true", gives LiteFalsePrimitiveExpression. Void gives the null literal; every
		/// other type keeps TestValue as Value.
		/// </summary>
		private LitePrimitiveExpressionBase GetLitePrimitiveExpression(PrimitiveExpression expression)
		{
			PrimitiveType primitiveType = expression.PrimitiveType;
			object testValue = expression.TestValue;

			switch (primitiveType)
			{
				case PrimitiveType.Boolean:
					if (testValue != null && testValue is bool && (bool)testValue == true)
						return new LiteTruePrimitiveExpression();
					else
						return new LiteFalsePrimitiveExpression();
				case PrimitiveType.Void:
					return new LiteNullPrimitiveExpression();
				default:
					return new LitePrimitiveExpression(primitiveType) { Value = testValue };
			}
		}

		public IPrimitiveExpression Convert(PrimitiveExpression expression)
		{
			if (expression == null)
				return null;

			LitePrimitiveExpressionBase lite = GetLitePrimitiveExpression(expression);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public ITypeCastExpression Convert(TypeCastExpression expression)
		{
			if (expression == null)
				return null;

			LiteTypeReferenceExpression resultType = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			LiteExpression value = ConvertExpression(expression.Target);
			LiteTypeCastExpression lite = new LiteTypeCastExpression(resultType, value);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public ICastTargetExpression Convert(CastTargetExpression expression)
		{
			if (expression == null)
				return null;

			LiteTypeReferenceExpression resultType = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			LiteExpression value = ConvertExpression(expression.Target);
			LiteCastTargetExpression lite = new LiteCastTargetExpression(resultType, value);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public ICTypeExpression Convert(CTypeExpression expression)
		{
			if (expression == null)
				return null;

			LiteTypeReferenceExpression resultType = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			LiteExpression value = ConvertExpression(expression.Target);
			LiteCTypeExpression lite = new LiteCTypeExpression(resultType, value);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IDirectCastExpression Convert(DirectCastExpression expression)
		{
			if (expression == null)
				return null;

			LiteTypeReferenceExpression resultType = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			LiteExpression value = ConvertExpression(expression.Target);
			LiteDirectCastExpression lite = new LiteDirectCastExpression(resultType, value);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public ITypeCheckExpression Convert(TypeCheck expression)
		{
			if (expression == null)
				return null;

			LiteExpression checkee = ConvertExpression(expression.LeftSide);
			LiteExpression rightSide = ConvertExpression(expression.RightSide);

			LiteTypeCheckExpression lite = new LiteTypeCheckExpression(checkee, rightSide);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public ITypeOfIsExpression Convert(TypeOfIsExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression checkee = ConvertExpression(expression.Expression);
			LiteTypeReferenceExpression resultType = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;

			LiteTypeOfIsExpression lite = new LiteTypeOfIsExpression(checkee, resultType);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IUnaryDecrementExpression Convert(UnaryDecrement expression)
		{
			if (expression == null)
				return null;

			LiteExpression exp = ConvertExpression(expression.Expression);
			LiteUnaryDecrementExpression lite = new LiteUnaryDecrementExpression(exp, expression.IsPostOperator);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IUnaryIncrementExpression Convert(UnaryIncrement expression)
		{
			if (expression == null)
				return null;

			LiteExpression exp = ConvertExpression(expression.Expression);
			LiteUnaryIncrementExpression lite = new LiteUnaryIncrementExpression(exp, expression.IsPostOperator);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IUnaryOperatorExpression Convert(UnaryOperatorExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression exp = ConvertExpression(expression.Expression);

			LiteUnaryOperatorExpression lite = new LiteUnaryOperatorExpression(exp, expression.IsPostOperator, expression.Operator);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		/// <summary>
		/// Dispatches to the more specific overload by runtime type, in this order; a plain element
		/// reference falls through to LiteElementReferenceExpression.
		/// </summary>
		public IElementReferenceExpression Convert(ElementReferenceExpression expression)
		{
			if (expression == null)
				return null;

			if (expression is QualifiedElementReference)
				return Convert((QualifiedElementReference)expression);

			if (expression is QualifiedAliasExpression)
				return Convert((QualifiedAliasExpression)expression);

			if (expression is TypedElementReferenceExpression)
				return Convert((TypedElementReferenceExpression)expression);

			if (expression is XmlAttributeReferenceExpression)
				return Convert((XmlAttributeReferenceExpression)expression);

			if (expression is XmlElementReferenceExpression)
				return Convert((XmlElementReferenceExpression)expression);

			if (expression is AggregateElementReferenceExpression)
				return Convert((AggregateElementReferenceExpression)expression);

			// default
			{
				LiteElementReferenceExpression lite = new LiteElementReferenceExpression(expression.Name, expression.IsModified);
				InitializeLiteElementReferenceExpression(lite, expression);

				return lite;
			}
		}

		/// <summary>
		/// Shared setup for plain and aggregate references: multiplication-operator flag, name
		/// qualifier, location, fake flag and type arguments.
		/// </summary>
		private void InitializeLiteElementReferenceExpression(LiteElementReferenceExpression element, ElementReferenceExpression expression)
		{
			element.IsMulOperator = expression.IsMulOperator;

			ConvertNameQualifier(element, expression);

			ConvertLocation(element, expression);
			ConvertFakeFlag(element, expression);
			ConvertTypeArguments(element, expression.TypeArguments);
		}

		public IElementReferenceExpression Convert(AggregateElementReferenceExpression expression)
		{
			LiteAggregateElementReferenceExpression lite =
				new LiteAggregateElementReferenceExpression(expression.Name, expression.IsModified);
			InitializeLiteElementReferenceExpression(lite, expression);

			return lite;
		}

		public IElementReferenceExpression Convert(XmlAttributeReferenceExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			LiteXmlAttributeReferenceExpression lite = new LiteXmlAttributeReferenceExpression(qualifier, expression.Name);

			ConvertNameQualifier(lite, expression);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertTypeArguments(lite, expression.TypeArguments);

			return lite;
		}

		public IElementReferenceExpression Convert(XmlElementReferenceExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			LiteXmlElementReferenceExpression lite =
				new LiteXmlElementReferenceExpression(qualifier, expression.Name, expression.XmlReferenceType);

			ConvertNameQualifier(lite, expression);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertTypeArguments(lite, expression.TypeArguments);

			return lite;
		}

		/// <summary>
		/// ElementType picks the class: C++ qualified reference, pointer reference, qualified
		/// nested reference, or the general qualified reference.
		/// </summary>
		public IQualifiedElementReferenceExpression Convert(QualifiedElementReference expression)
		{
			if (expression == null)
				return null;

			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			LiteQualifiedElementReferenceExpression lite = null;

			if (expression.ElementType == LanguageElementType.CppQualifiedElementReference)
				lite = new LiteCppQualifiedElementReferenceExpression(qualifier, expression.Name, expression.IsModified);
			else if (expression.ElementType == LanguageElementType.PointerElementReference)
				lite = new LitePointerElementReference(qualifier, expression.Name, expression.IsModified);
			else if (expression.ElementType == LanguageElementType.QualifiedNestedReference)
				lite = new LiteQualifiedNestedReference(qualifier, expression.Name, expression.IsModified);
			else
				lite = new LiteQualifiedElementReferenceExpression(qualifier, expression.Name, expression.IsModified);

			lite.IsMulOperator = expression.IsMulOperator;
			ConvertNameQualifier(lite, expression);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertTypeArguments(lite, expression.TypeArguments);

			return lite;
		}

		/// <summary>
		/// The type character is stored with name and modified flag in the Lite reference.
		/// </summary>
		public ITypedElementReferenceExpression Convert(TypedElementReferenceExpression expression)
		{
			if (expression == null)
				return null;

			char tag = expression.TypeCharacter;
			string name = expression.Name;
			bool modified = expression.IsModified;

			ConvertExpression(expression.Qualifier);

			LiteTypedElementReferenceExpression lite = new LiteTypedElementReferenceExpression(name, modified, tag);

			ConvertNameQualifier(lite, expression);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertTypeArguments(lite, expression.TypeArguments);

			return lite;
		}

		/// <summary>
		/// A global alias becomes LiteGlobalQualifiedAliasExpression, which receives no name.
		/// </summary>
		public IQualifiedAliasExpression Convert(QualifiedAliasExpression expression)
		{
			if (expression == null)
				return null;

			QualifiedAliasExpression reference = expression;

			LiteQualifiedAliasExpression lite = null;
			if (reference.IsGlobal)
				lite = new LiteGlobalQualifiedAliasExpression(reference.IsModified);
			else
				lite = new LiteQualifiedAliasExpression(reference.Name, reference.IsModified);

			ConvertNameQualifier(lite, expression);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertTypeArguments(lite, expression.TypeArguments);

			return lite;
		}

		/// <summary>
		/// Arguments are converted after location; an object initializer is set only when one
		/// exists.
		/// </summary>
		public IObjectCreationExpression Convert(ObjectCreationExpression expression)
		{
			if (expression == null)
				return null;

			LiteTypeReferenceExpression type = ConvertExpression(expression.ObjectType) as LiteTypeReferenceExpression;
			LiteObjectCreationExpression lite = new LiteObjectCreationExpression(type);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			LiteExpression[] arguments = ConvertExpressions(expression.Arguments);
			if (arguments != null)
				for (int i = 0; i < arguments.Length; i++)
					lite.AddArgument(arguments[i]);
			if (expression.ObjectInitializer != null)
			{
				LiteObjectInitializerExpression initializer = ConvertExpression(expression.ObjectInitializer) as LiteObjectInitializerExpression;
				lite.SetObjectInitializer(initializer);
			}

			return lite;
		}

		public IExpression Convert(ObjectInitializerExpression expression)
		{
			if (expression == null)
				return null;

			LiteObjectInitializerExpression lite = new LiteObjectInitializerExpression();
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			LiteExpression[] initializers = ConvertExpressions(expression.Initializers);
			if (initializers != null)
				for (int i = 0; i < initializers.Length; i++)
					lite.AddInitializer(initializers[i]);

			return lite;
		}

		public IExpression Convert(MemberInitializerExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression value = ConvertExpression(expression.Value);
			LiteMemberInitializerExpression lite = new LiteMemberInitializerExpression(expression.Name, value);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IIndexerExpression Convert(IndexerExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression type = ConvertExpression(expression.Qualifier);
			LiteIndexerExpression lite = new LiteIndexerExpression(type);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			LiteExpression[] arguments = ConvertExpressions(expression.Arguments);
			if (arguments != null)
				for (int i = 0; i < arguments.Length; i++)
					lite.AddArgument(arguments[i]);

			return lite;
		}

		public IMethodReferenceExpression Convert(MethodReferenceExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression type = ConvertExpression(expression.Qualifier);
			LiteMethodReferenceExpression lite = new LiteMethodReferenceExpression(type, expression.Name);

			ConvertNameQualifier(lite, expression);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertTypeArguments(lite, expression.TypeArguments);

			return lite;
		}

		public IFunctionPointerTypeReference Convert(FunctionPointerTypeReference expression)
		{
			if (expression == null)
				return null;

			LiteFunctionPointerTypeReference lite = CreateFunctionPointerTypeReference(expression);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IMethodCallExpression Convert(GetXmlNamespaceOperator expression)
		{
			if (expression == null)
				return null;

			LiteGetXmlNamespaceOperator lite = new LiteGetXmlNamespaceOperator();

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			ConvertArguments(expression, lite);

			return lite;
		}

		/// <summary>
		/// Adds each argument that converts; a null argument collection adds nothing.
		/// </summary>
		private void ConvertArguments(MethodCallExpression methodCallExp, LiteMethodCallExpression liteMethodCall)
		{
			if (methodCallExp == null || liteMethodCall == null)
				return;

			ExpressionCollection arguments = methodCallExp.Arguments;
			if (arguments == null)
				return;

			LiteExpression[] convertedArguments = ConvertExpressions(arguments);
			if (convertedArguments == null)
				return;

			for (int i = 0; i < convertedArguments.Length; i++)
				liteMethodCall.AddArgument(convertedArguments[i]);
		}

		/// <summary>
		/// Aggregate method calls get LiteAggregateMethodCallExpression, other calls
		/// LiteMethodCallExpression, both with the converted qualifier.
		/// </summary>
		public IMethodCallExpression Convert(MethodCallExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression qualifier = ConvertExpression(expression.Qualifier);

			LiteMethodCallExpression lite = null;
			if (expression is AggregateMethodCallExpression)
				lite = new LiteAggregateMethodCallExpression(qualifier);
			else
				lite = new LiteMethodCallExpression(qualifier);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			ConvertArguments(expression, lite);

			return lite;
		}

		private void ConvertArguments(ShortInitializeExpression shortInit, LiteShortInitializeExpression liteShortInit)
		{
			if (shortInit == null || liteShortInit == null)
				return;

			ExpressionCollection arguments = shortInit.Arguments;
			if (arguments == null)
				return;

			LiteExpression[] convertedArguments = ConvertExpressions(arguments);
			if (convertedArguments == null)
				return;

			for (int i = 0; i < convertedArguments.Length; i++)
				liteShortInit.AddArgument(convertedArguments[i]);
		}

		public IShortInitializeExpression Convert(ShortInitializeExpression expression)
		{
			if (expression == null)
				return null;

			LiteShortInitializeExpression lite = new LiteShortInitializeExpression();

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			ConvertArguments(expression, lite);

			return lite;
		}

		/// <summary>
		/// Array references wrap the converted base type with Rank cast to ushort, plus converted
		/// bounds when the source lists any.
		/// </summary>
		private LiteTypeReferenceExpression CreateArrayTypeReference(TypeReferenceExpression expression)
		{
			LiteTypeReferenceExpression lite = null;

			// Converting base type
			LiteTypeReferenceExpression liteBaseType = (LiteTypeReferenceExpression)Convert(expression.BaseType);

			// Converting array of base type
			if (expression.ArrayBounds == null || expression.ArrayBounds.Count <= 0)
			{
				lite = new LiteArrayTypeReferenceExpression(liteBaseType, (ushort)expression.Rank);
			}
			else
			{
				LiteExpression[] arrayBounds = ConvertExpressions(expression.ArrayBounds);
				lite = new LiteArrayTypeReferenceExpression(liteBaseType, (ushort)expression.Rank, arrayBounds);
			}

			return lite;
		}

		/// <summary>
		/// Without a base type the pointer or reference is stored as a simple type reference by
		/// name; otherwise the base type is wrapped in LitePointerTypeReferenceExpression.
		/// </summary>
		private LiteTypeReferenceExpression CreatePointerTypeReference(TypeReferenceExpression expression)
		{
			LiteTypeReferenceExpression lite = null;

			if (expression.BaseType == null)
			{
				lite = new LiteSimpleTypeReferenceExpression(expression.Name);
			}
			else
			{
				// Converting base type
				LiteTypeReferenceExpression liteBaseType = (LiteTypeReferenceExpression)Convert(expression.BaseType);

				LitePointerTypeReferenceExpression pointer = new LitePointerTypeReferenceExpression(liteBaseType);
				lite = pointer;
			}

			return lite;
		}

		/// <summary>
		/// An unqualified generic becomes LiteSimpleGenericTypeReferenceExpression. A qualified one
		/// wraps the converted base type, falling back to the converted Qualifier as source when
		/// the base type gives null.
		/// </summary>
		private LiteTypeReferenceExpression CreateGenericTypeReference(TypeReferenceExpression expression)
		{
			LiteTypeReferenceExpression lite = null;

			if (expression.Qualifier == null)
			{
				lite = new LiteSimpleGenericTypeReferenceExpression(expression.Name);
				ConvertTypeArguments(lite, expression);
			}
			else
			{
				// Converting base type
				LiteTypeReferenceExpression liteBaseType = (LiteTypeReferenceExpression)Convert(expression.BaseType);

				LiteQualifiedTypeReferenceExpression generic = new LiteQualifiedGenericTypeReferenceExpression(expression.Name, liteBaseType);
				if (liteBaseType == null)
					generic.SetSource(ConvertExpression(expression.Qualifier));
				lite = generic;
				ConvertTypeArguments(lite, expression);
			}

			return lite;
		}

		/// <summary>
		/// Same qualified/unqualified split as the generic case, without type arguments.
		/// </summary>
		private LiteTypeReferenceExpression CreateTypeReference(TypeReferenceExpression expression)
		{
			if (expression == null)
				return null;

			LiteTypeReferenceExpression lite = null;

			if (expression.Qualifier == null)
			{
				lite = new LiteSimpleTypeReferenceExpression(expression.Name);
			}
			else
			{
				// Converting base type
				LiteTypeReferenceExpression liteBaseType = (LiteTypeReferenceExpression)Convert(expression.BaseType);

				LiteQualifiedTypeReferenceExpression qualified = new LiteQualifiedTypeReferenceExpression(expression.Name, liteBaseType);
				if (liteBaseType == null)
					qualified.SetSource(ConvertExpression(expression.Qualifier));
				lite = qualified;
			}

			return lite;
		}

		private bool IsPointerTypeRef(TypeReferenceExpression typeRef)
		{
			if (typeRef == null)
				return false;

			return (typeRef.IsPointerType || typeRef.IsReferenceType);
		}

		/// <summary>
		/// The return type is set only if it converts to a type reference; each converted parameter
		/// is added in order.
		/// </summary>
		private LiteFunctionPointerTypeReference CreateFunctionPointerTypeReference(TypeReferenceExpression expression)
		{
			if (expression == null)
				return null;

			FunctionPointerTypeReference ftpr = expression as FunctionPointerTypeReference;

			LiteFunctionPointerTypeReference lite = new LiteFunctionPointerTypeReference();

			// Process return type
			lite.SetReturnType(ConvertExpression(ftpr.ReturnType) as LiteTypeReferenceExpression);
	
			// Process parameters
			if (ftpr.ParametersCount > 0)
			{
				LiteParameterElementCollection lpec = ConvertParameters(ftpr.Parameters);
				for (int i = 0; i < lpec.Count; i++)
					lite.AddParameter(lpec[i] as IElement);
			}

			return lite;
		}

		/// <summary>
		/// Elaborated references are unwrapped to their source expression first. The Lite class is
		/// chosen by priority: array, pointer or reference, generic, function pointer, then plain
		/// type reference. The name qualifier and type properties are copied afterwards.
		/// </summary>
		public ITypeReferenceExpression Convert(TypeReferenceExpression expression)
		{
			if (expression == null)
				return null;

			ElaboratedTypeReference elaborated = expression as ElaboratedTypeReference;
			if (elaborated != null)
				expression = elaborated.SourceExpression as TypeReferenceExpression;

			if (expression == null)
				return null;

			LiteTypeReferenceExpression lite = null;

			if (expression.IsArrayType)
			{
				lite = CreateArrayTypeReference(expression);
			}
			else if (IsPointerTypeRef(expression))
			{
				lite = CreatePointerTypeReference(expression);
			}
			else if (expression.IsGeneric)
			{
				lite = CreateGenericTypeReference(expression);
			}
			else if (expression.ElementType == LanguageElementType.FunctionPointerTypeReference)
			{
				lite = CreateFunctionPointerTypeReference(expression);
			}
			else // default + LanguageElementType.TypeReferenceExpression
			{
				lite = CreateTypeReference(expression);
			}


			lite.NameQualifier = ConvertExpression(expression.NameQualifier);
			lite.SetTypeProperties(expression);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		/// <summary>
		/// Null is returned when the deleted expression itself does not convert.
		/// </summary>
		public IDeleteExpression Convert(DeleteExpression expression)
		{
			if (expression == null)
				return null;

			LiteExpression expr = ConvertExpression(expression.Expression);
			if (expr == null)
				return null;
			LiteDeleteExpression lite = new LiteDeleteExpression(expr);

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		/// <summary>
		/// Each contained expression that converts is added in order.
		/// </summary>
		public IComplexExpression Convert(ComplexExpression expression)
		{
			if (expression == null)
				return null;

			LiteComplexExpression lite = new LiteComplexExpression();
			LiteExpression[] liteExpressions = ConvertExpressions(expression.Expressions);
			if (liteExpressions != null && liteExpressions.Length > 0)
			{
				for (int i = 0; i < liteExpressions.Length; i++)
					lite.AddExpression(liteExpressions[i]);
			}

			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);

			return lite;
		}

		public IXmlExpression Convert(XmlExpression expression)
		{
			if (expression == null)
				return null;

			LiteXmlExpression lite = new LiteXmlExpression();
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertElementNodes(lite, expression, expression.Nodes);
			return lite;
		}

		/// <summary>
		/// Only XML doc elements, HTML elements, code embeddings and HTML attributes are converted;
		/// text, doc attributes and other node kinds give null.
		/// </summary>
		public IXmlNode Convert(XmlNode xmlNode)
		{
			if (xmlNode == null)
				return null;

			switch (xmlNode.ElementType)
			{
				case LanguageElementType.XmlDocElement:
					return Convert(xmlNode as BaseXmlNode) as LiteXmlNode;
				case LanguageElementType.HtmlElement:
					return Convert(xmlNode as HtmlElement);
				case LanguageElementType.AspCodeEmbedding:
					return Convert(xmlNode as AspCodeEmbedding);
				case LanguageElementType.HtmlAttribute:
					return Convert(xmlNode as HtmlAttribute);
				case LanguageElementType.XmlDocAttribute:
					// not converted
					break;
				case LanguageElementType.XmlDocText:
				case LanguageElementType.HtmlText:
				default:
					// not converted
					break;
			}

			return null;
		}

		/// <summary>
		/// Each attribute that converts is added before the child nodes are converted.
		/// </summary>
		public IHtmlElement Convert(HtmlElement element)
		{
			if (element == null)
				return null;

			LiteHtmlElement lite = new LiteHtmlElement();
			if (element.Attributes != null && element.Attributes.Count != 0)
				for (int i = 0; i < element.Attributes.Count; i++)
				{
					IHtmlAttribute attr = Convert(element.Attributes[i]);
					if (attr != null)
						lite.AddAttribute(attr);
				}

			ConvertLocation(lite, element);
			ConvertFakeFlag(lite, element);
			ConvertElementNodes(lite, element, element.Nodes);
			return lite;
		}

		public IAspCodeEmbedding Convert(AspCodeEmbedding element)
		{
			if (element == null)
				return null;

			LiteAspCodeEmbedding lite = new LiteAspCodeEmbedding();
			ConvertLocation(lite, element);
			ConvertFakeFlag(lite, element);
			ConvertElementNodes(lite, element, element.DetailNodes);
			return lite;
		}

		public IHtmlAttribute Convert(HtmlAttribute element)
		{
			if (element == null)
				return null;

			LiteExpression inlineExpression = ConvertExpression(element.InlineExpression);
			LiteHtmlAttribute lite = new LiteHtmlAttribute(inlineExpression, element.Value);
			ConvertLocation(lite, element);
			ConvertFakeFlag(lite, element);
			return lite;
		}

		/// <summary>
		/// Only attribute, attribute-list and external public or system ID declarations are
		/// converted; every other XML node type gives null.
		/// </summary>
		public IBaseXmlNode Convert(BaseXmlNode xmlNode)
		{
			if (xmlNode == null)
				return null;

			XmlNodeType type = xmlNode.XmlNodeType;

			switch (type)
			{
				case XmlNodeType.AttributeDecl:
					return Convert(xmlNode as XmlAttributeDeclaration) as LiteBaseXmlNode;
				case XmlNodeType.AttributeListDecl:
					return Convert(xmlNode as XmlAttributeListDeclaration) as LiteBaseXmlNode;
				case XmlNodeType.ExternalPublicID:
					return Convert(xmlNode as NewExternalIDPublicLink) as LiteBaseXmlNode;
				case XmlNodeType.ExternalSystemID:
					return Convert(xmlNode as NewExternalIDSystemLink) as LiteBaseXmlNode;
					// not converted:
				case XmlNodeType.Comment:
				case XmlNodeType.Deprecated:
				case XmlNodeType.Document:
				case XmlNodeType.DocumentFragment:
				case XmlNodeType.ElementDecl:
				case XmlNodeType.EndElement:
				case XmlNodeType.EntityDecl:
				case XmlNodeType.FreeText:
				case XmlNodeType.FreeTextContainer:
				case XmlNodeType.HtmlForeignElement:
				case XmlNodeType.HtmlServerControl:
				case XmlNodeType.Markup:
				case XmlNodeType.None:
				case XmlNodeType.Notation:
				case XmlNodeType.RootTag:
				case XmlNodeType.StartElement:
				case XmlNodeType.Text:
				case XmlNodeType.Whitespace:
				case XmlNodeType.XmlDeclaration:
				default:
					return null;
			}
		}

		public IBaseXmlNode Convert(XmlAttributeDeclaration xmlNode)
		{
			if (xmlNode == null)
				return null;

			LiteXmlAttributeDeclaration lite = new LiteXmlAttributeDeclaration();
			ConvertLocation(lite, xmlNode);
			ConvertFakeFlag(lite, xmlNode);

			return lite;
		}

		/// <summary>
		/// Each declared attribute is converted and added in order.
		/// </summary>
		public IBaseXmlNode Convert(XmlAttributeListDeclaration xmlNode)
		{
			if (xmlNode == null)
				return null;

			LiteXmlAttributeListDeclaration lite = new LiteXmlAttributeListDeclaration();
			for (int i = 0; i < xmlNode.AttributesDeclCount; i++)
				lite.AddAttributeDeclaration(Convert(xmlNode.AttributesDecl[i] as XmlAttributeDeclaration) as LiteElement);
			ConvertLocation(lite, xmlNode);
			ConvertFakeFlag(lite, xmlNode);

			return lite;
		}

		public IBaseXmlNode Convert(NewExternalIDPublicLink xmlNode)
		{
			if (xmlNode == null)
				return null;

			LiteNewExternalIDPublicLink lite = new LiteNewExternalIDPublicLink();
			ConvertLocation(lite, xmlNode);
			ConvertFakeFlag(lite, xmlNode);

			return lite;
		}

		public IBaseXmlNode Convert(NewExternalIDSystemLink xmlNode)
		{
			if (xmlNode == null)
				return null;

			LiteNewExternalIDSystemLink lite = new LiteNewExternalIDSystemLink();
			ConvertLocation(lite, xmlNode);
			ConvertFakeFlag(lite, xmlNode);

			return lite;
		}
		#endregion // Private
	}
}
