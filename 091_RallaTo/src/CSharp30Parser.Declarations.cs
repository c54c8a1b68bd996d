/*
 * Parses declarations into a tree of code elements: namespaces, extern alias and using directives,
 * attribute sections, classes, structs, interfaces, enums, delegates, their members and
 * parameters. NamespaceMembers calls NamespaceMember for each declaration, and that hands
 * non-directive input to TypeOrMemberDeclaration, which reads attributes and modifiers and then
 * dispatches on the token that follows. Every container is passed to OpenContext before its
 * contents are read and to CloseContext after its closing token, so AddNode attaches children to
 * the innermost open element. Each element's range is set once at its header and reset after its
 * last token. Error recovery bumps _ErrorCount, and each loop hands SkipIfStuck the _Index it saw
 * before an item.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo
{
	/// <summary>
	/// Namespaces, usings, types and their members.
	/// </summary>
	public partial class CSharp30Parser
	{
		#region Namespaces
		/// <summary>
		/// Namespace members up to the brace that closes the namespace; at the top of a file, up
		/// to the end (a stray closing brace is passed over).
		/// </summary>
		void NamespaceMembers()
		{
			// A closing brace ends the loop only when Context is a Namespace, leaving the brace
			// for NamespaceDeclaration to Expect. At file level it counts as an error and is
			// passed so the loop can go on to EOF.
			while (la.Type != TokenType.EOF)
			{
				if (la.Type == TokenType.CloseCurly)
				{
					if (Context is Namespace)
						return;
					_ErrorCount++;
					Get();
					continue;
				}
				// The index before the member goes to SkipIfStuck, so a member that reads no
				// tokens cannot hold the loop in place.
				int start = _Index;
				NamespaceMember();
				SkipIfStuck(start);
			}
		}
		void NamespaceMember()
		{
			// "extern" starts an alias directive only when the next word is "alias"; otherwise it
			// is a modifier. A bracket is read here only for an assembly or module target, and any
			// other section goes on as the attributes of a declaration.
			if (la.Type == TokenType.Extern && IsWord(Peek(1), "alias"))
				ExternAliasDirective();
			else if (la.Type == TokenType.Using)
				UsingDirective();
			else if (la.Type == TokenType.Namespace)
				NamespaceDeclaration();
			else if (la.Type == TokenType.OpenBracket && IsGlobalAttributeSection())
				AddNode(AttributeSection());
			else
				TypeOrMemberDeclaration(null);
		}
		void ExternAliasDirective()
		{
			Token start = la;
			// The two Get calls pass "extern" and "alias", which NamespaceMember has already
			// checked.
			Get();
			Get();
			ExternAlias alias = new ExternAlias();
			// A missing name leaves the alias unnamed, but the node is still added with a range
			// that reaches the semicolon.
			if (Expect(TokenType.Identifier))
			{
				alias.Name = t.EscapedValue;
				alias.NameRange = t.Range;
			}
			Expect(TokenType.SemiColon);
			alias.SetRange(GetRange(start, t));
			AddNode(alias);
		}
		/// <summary>
		/// "using N;" or "using A = N;": a namespace reference, with the name as its expression
		/// (after the alias's name for an alias); the file's usings and aliases record it.
		/// </summary>
		void UsingDirective()
		{
			Token start = la;
			Get();
			Token alias = null;
			// An identifier followed by "=" marks "using A = N;". The alias token is kept, and
			// both it and the "=" are passed before the name is read.
			if (la.Type == TokenType.Identifier && Peek(1).Type == TokenType.Assign)
			{
				alias = la;
				Get();
				Get();
			}
			Token nameStart = la;
			Expression target = QualifiedName();
			SourceRange nameRange = GetRange(nameStart, t);
			// With no readable name, the directive gets an empty name: the node is still added,
			// but the file's lists are not touched (see below).
			string name = target == null ? String.Empty : target.ToString();
			Expect(TokenType.SemiColon);
			NamespaceReference reference = alias == null ? new NamespaceReference(name) : new NamespaceReference(alias.EscapedValue, name);
			reference.NameRange = nameRange;
			if (alias != null)
			{
				reference.AliasNameRange = alias.Range;
				// The alias name's reference goes in as the first detail node, so the target, when
				// present, is always the second.
				reference.AddDetailNode(new ElementReferenceExpression(alias.EscapedValue, alias.Range));
			}
			if (target != null)
				reference.AddDetailNode(target);
			reference.SetRange(GetRange(start, t));
			AddNode(reference);
			SourceFile file = reference.FileNode;
			// The reference may have no FileNode, and empty names are never recorded.
			if (file == null || name.Length == 0)
				return;
			// An alias goes to AliasList on every directive, but AliasHash keeps only the first
			// target per alias name, stored as a Clone rather than the detail node itself. A plain
			// using is added to UsingList once per name, so a repeated "using System;" is recorded
			// once.
			if (alias != null)
			{
				file.AliasList.Add(alias.EscapedValue, name);
				if (target != null && !file.AliasHash.ContainsKey(alias.EscapedValue))
					file.AliasHash.Add(alias.EscapedValue, target.Clone());
			}
			else if (file.UsingList.IndexOfKey(name) < 0)
				file.UsingList.Add(name, name);
		}
		void NamespaceDeclaration()
		{
			Token start = la;
			Get();
			Token nameStart = la;
			StringBuilder name = new StringBuilder();
			// Collects a dotted name such as "A.B.C". A dot that is not followed by an identifier
			// is still appended, so "namespace A. {" gives "A.".
			while (la.Type == TokenType.Identifier)
			{
				Get();
				name.Append(t.EscapedValue);
				if (la.Type != TokenType.Dot)
					break;
				Get();
				name.Append('.');
			}
			// The first range covers only the header. It is reset after the closing brace and the
			// optional semicolon.
			Namespace element = new Namespace(name.ToString());
			element.NameRange = GetRange(nameStart, t);
			element.SetRange(GetRange(start, t));
			// The context opens before the members, so AddNode attaches them to this namespace and
			// the close-brace check in NamespaceMembers sees a Namespace.
			OpenContext(element);
			// ReadBlockStart takes t's range, so it is called only right after a successful Expect
			// of the brace. ReadBlockEnd is handled the same way.
			if (Expect(TokenType.OpenCurly))
				ReadBlockStart(element);
			NamespaceMembers();
			if (Expect(TokenType.CloseCurly))
				ReadBlockEnd(element);
			Accept(TokenType.SemiColon);
			element.SetRange(GetRange(start, t));
			CloseContext();
		}
		void ReadBlockStart(DelimiterCapableBlock element)
		{
			element.SetBlockStart(t.Range);
			element.SetBlockType(DelimiterBlockType.Curly);
		}
		void ReadBlockEnd(DelimiterCapableBlock element)
		{
			element.SetBlockEnd(t.Range);
		}
		#endregion

		#region Modifiers
		/// <summary>
		/// The keyword set is fixed. "partial" is an identifier and counts only before class,
		/// struct, interface or void, so a field or type named partial is not taken as a modifier.
		/// </summary>
		static bool IsModifier(Token token, Token next)
		{
			switch (token.Type)
			{
				case TokenType.Public: case TokenType.Private: case TokenType.Protected: case TokenType.Internal:
				case TokenType.Static: case TokenType.Abstract: case TokenType.Virtual: case TokenType.Override:
				case TokenType.Sealed: case TokenType.New: case TokenType.Readonly: case TokenType.Extern:
				case TokenType.Unsafe: case TokenType.Volatile:
					return true;
				case TokenType.Identifier:
					// "partial" before class, struct, interface or void.
					return token.Value == "partial" && (next.Type == TokenType.Class || next.Type == TokenType.Struct
						|| next.Type == TokenType.Interface || next.Type == TokenType.Void);
			}
			return false;
		}
		List<Token> Modifiers()
		{
			List<Token> result = new List<Token>();
			// "new" followed by "(" stops the loop, so that token is left for the declaration that
			// follows.
			while (IsModifier(la, Peek(1)) && !(la.Type == TokenType.New && Peek(1).Type == TokenType.OpenParen))
			{
				result.Add(la);
				Get();
			}
			return result;
		}
		/// <summary>
		/// Gives the element the visibility and modifiers the tokens name, with their ranges.
		/// </summary>
		static void ApplyModifiers(AccessSpecifiedElement element, List<Token> modifiers)
		{
			Token visibilityStart = null;
			Token visibilityEnd = null;
			bool isPublic = false, isPrivate = false, isProtected = false, isInternal = false;
			// Visibility keywords break out of the switch to record the first and last visibility
			// token. Every other modifier sets its flag and continues past that bookkeeping.
			foreach (Token token in modifiers)
			{
				switch (token.Type)
				{
					case TokenType.Public: isPublic = true; break;
					case TokenType.Private: isPrivate = true; break;
					case TokenType.Protected: isProtected = true; break;
					case TokenType.Internal: isInternal = true; break;
					case TokenType.Static:
						element.IsStatic = true;
						element.SetStaticRange(token);
						continue;
					case TokenType.Abstract:
						element.IsAbstract = true;
						element.SetVirtualOverrideAbstractRange(token);
						continue;
					case TokenType.Virtual:
						element.IsVirtual = true;
						element.SetVirtualOverrideAbstractRange(token);
						continue;
					case TokenType.Override:
						element.IsOverride = true;
						element.SetVirtualOverrideAbstractRange(token);
						continue;
					case TokenType.Sealed:
						element.IsSealed = true;
						element.SetSealedRange(token);
						continue;
					case TokenType.New:
						element.IsNew = true;
						element.SetNewRange(token);
						continue;
					case TokenType.Readonly:
						element.IsReadOnly = true;
						element.SetReadOnlyRange(token);
						continue;
					case TokenType.Extern:
						element.IsExtern = true;
						element.SetExternRange(token.Range);
						continue;
					case TokenType.Unsafe:
						element.IsUnsafe = true;
						element.SetUnsafeRange(token.Range);
						continue;
					case TokenType.Volatile:
						element.IsVolatile = true;
						continue;
					default:
						// Only a token whose value is "partial" changes the element here; anything
						// else in the list is ignored.
						if (token.Value == "partial")
							element.IsPartial = true;
						continue;
				}
				if (visibilityStart == null)
					visibilityStart = token;
				visibilityEnd = token;
			}
			// Without a visibility keyword, the element keeps what SetDefaultVisibility gave it.
			if (visibilityStart == null)
				return;
			// The flags are tested in a fixed order: protected with internal gives
			// ProtectedInternal, then protected, internal, public and private in turn. For
			// example, "protected static internal" gives ProtectedInternal, with a range from
			// "protected" to "internal" that takes in "static".
			MemberVisibility visibility = MemberVisibility.Private;
			if (isProtected && isInternal)
				visibility = MemberVisibility.ProtectedInternal;
			else if (isProtected)
				visibility = MemberVisibility.Protected;
			else if (isInternal)
				visibility = MemberVisibility.Internal;
			else if (isPublic)
				visibility = MemberVisibility.Public;
			else if (isPrivate)
				visibility = MemberVisibility.Private;
			element.SetVisibility(visibility, GetRange(visibilityStart, visibilityEnd));
		}
		/// <summary>
		/// The visibility a declaration has when it names none: public in an interface and for an
		/// enum's elements, internal for a type outside a type, else private.
		/// </summary>
		void SetDefaultVisibility(AccessSpecifiedElement element)
		{
			// Context is the container the declaration sits in, since elements are given their
			// visibility before their own context opens.
			if (Context is Interface || Context is Enumeration)
				element.Visibility = MemberVisibility.Public;
			else if (element is TypeDeclaration || element is DelegateDefinition)
				element.Visibility = Context is TypeDeclaration ? MemberVisibility.Private : MemberVisibility.Internal;
			else
				element.Visibility = MemberVisibility.Private;
		}
		void ApplyDeclarationParts(AccessSpecifiedElement element, List<AttributeSection> attributes, List<Token> modifiers)
		{
			// The default comes first so that ApplyModifiers replaces it only when a visibility
			// keyword appears.
			SetDefaultVisibility(element);
			ApplyModifiers(element, modifiers);
			ApplyAttributes(element, attributes);
		}
		#endregion

		#region Attributes
		bool IsGlobalAttributeSection()
		{
			Token target = Peek(1);
			// "[assembly: X]" and "[module: X]" qualify; "[assembly]" with no colon does not.
			return (IsWord(target, "assembly") || IsWord(target, "module")) && Peek(2).Type == TokenType.Colon;
		}
		List<AttributeSection> Attributes()
		{
			List<AttributeSection> result = new List<AttributeSection>();
			while (la.Type == TokenType.OpenBracket)
			{
				int start = _Index;
				result.Add(AttributeSection());
				// Each consecutive "[...]" becomes one section, in source order.
				SkipIfStuck(start);
			}
			return result;
		}
		/// <summary>
		/// "[target: A(1), B(X = 2)]": the section and its attributes; a named argument is an
		/// attribute variable initializer.
		/// </summary>
		AttributeSection AttributeSection()
		{
			Token start = la;
			Expect(TokenType.OpenBracket);
			AttributeSection section = new AttributeSection();
			// A target is any identifier or keyword followed by a colon, such as "return:" or
			// "assembly:". Its text becomes the section's Name, and both tokens are passed.
			if ((la.Type == TokenType.Identifier || TokenType.IsKeyword(la.Type)) && Peek(1).Type == TokenType.Colon)
			{
				section.Name = la.Value;
				Get();
				Get();
			}
			// Attributes are separated by commas, and a missing comma ends the list. After a
			// trailing comma, as in "[A,]", the loop stops at the bracket.
			while (la.Type != TokenType.CloseBracket && la.Type != TokenType.EOF)
			{
				int attributeStart = _Index;
				DevExpress.SolriNex.StructuralParser.Attribute attribute = Attribute();
				if (attribute != null)
					section.AddNode(attribute);
				if (!Accept(TokenType.Comma))
					break;
				SkipIfStuck(attributeStart);
			}
			Expect(TokenType.CloseBracket);
			section.SetRange(GetRange(start, t));
			return section;
		}
		DevExpress.SolriNex.StructuralParser.Attribute Attribute()
		{
			// A non-identifier gives null and counts an error. The section then needs a comma to
			// continue.
			if (la.Type != TokenType.Identifier)
			{
				_ErrorCount++;
				return null;
			}
			Token start = la;
			Expression name = QualifiedName();
			DevExpress.SolriNex.StructuralParser.Attribute attribute = new DevExpress.SolriNex.StructuralParser.Attribute();
			// For "System.Obsolete" the name and its range come from the last part. The qualifier
			// is detached from the reference and set on the attribute, so it hangs under one node
			// only. A name that is not a ReferenceExpressionBase leaves the attribute unnamed.
			ReferenceExpressionBase reference = name as ReferenceExpressionBase;
			if (reference != null)
			{
				attribute.Name = reference.Name;
				attribute.NameRange = reference.NameRange;
				if (reference.Qualifier != null)
				{
					Expression qualifier = reference.Qualifier;
					reference.Qualifier = null;
					attribute.Qualifier = qualifier;
				}
			}
			if (Accept(TokenType.OpenParen))
			{
				while (la.Type != TokenType.CloseParen && la.Type != TokenType.EOF)
				{
					int argumentStart = _Index;
					// An identifier followed by "=" marks a named argument such as "X = 2". Its
					// left side becomes a reference, and its range runs from the name to the end
					// of the value.
					if (la.Type == TokenType.Identifier && Peek(1).Type == TokenType.Assign)
					{
						Token nameToken = la;
						Get();
						Get();
						ElementReferenceExpression left = new ElementReferenceExpression(nameToken.EscapedValue, nameToken.Range);
						Expression value = Expression();
						AttributeVariableInitializer initializer = new AttributeVariableInitializer(left, value);
						initializer.SetRange(GetRange(nameToken, t));
						attribute.AddArgument(initializer);
					}
					else
					{
						Expression argument = Expression();
						if (argument != null)
							attribute.AddArgument(argument);
					}
					if (!Accept(TokenType.Comma))
						break;
					SkipIfStuck(argumentStart);
				}
				Expect(TokenType.CloseParen);
			}
			attribute.SetRange(GetRange(start, t));
			return attribute;
		}
		static void ApplyAttributes(CodeElement element, List<AttributeSection> attributes)
		{
			// Null stands for no attributes. FieldDeclarators passes it for every field but the
			// first.
			if (attributes == null)
				return;
			foreach (AttributeSection section in attributes)
				element.AddAttributeSection(section);
		}
		#endregion

		#region Types
		/// <summary>
		/// A declaration in a namespace or a type: attributes and modifiers, then a type, or (in a
		/// type) a member.
		/// </summary>
		void TypeOrMemberDeclaration(TypeDeclaration type)
		{
			// Attributes and modifiers are read before the kind of declaration is known. The range
			// starts at the first modifier or, with none, at the token after the attributes, so
			// attributes are never inside it.
			List<AttributeSection> attributes = Attributes();
			List<Token> modifiers = Modifiers();
			Token start = modifiers.Count > 0 ? modifiers[0] : la;
			switch (la.Type)
			{
				case TokenType.Class:
				case TokenType.Struct:
				case TokenType.Interface:
					ClassDeclaration(start, attributes, modifiers);
					return;
				case TokenType.Enum:
					EnumDeclaration(start, attributes, modifiers);
					return;
				case TokenType.Delegate:
					DelegateDeclaration(start, attributes, modifiers);
					return;
			}
			// A null type means namespace level, where only types may stand.
			if (type == null)
			{
				// Nothing else stands in a namespace: skip what cannot be read.
				_ErrorCount++;
				SkipToStatementEnd();
				return;
			}
			MemberDeclaration(type, start, attributes, modifiers);
		}
		void ClassDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			Token keyword = la;
			Get();
			TypeDeclaration type;
			// The keyword picks the element kind; anything but class or struct here is interface.
			if (keyword.Type == TokenType.Class)
				type = new CSharp.Class();
			else if (keyword.Type == TokenType.Struct)
				type = new Struct();
			else
				type = new Interface();
			ApplyDeclarationParts(type, attributes, modifiers);
			if (Expect(TokenType.Identifier))
			{
				type.Name = t.EscapedValue;
				type.NameRange = t.Range;
			}
			if (la.Type == TokenType.LessThan)
				type.SetGenericModifier(TypeParameterList());
			// In a class or struct the first base type is the primary ancestor and the rest are
			// secondary. In an interface all of them are secondary: "class A : B, IC" makes B
			// primary, and "interface I : IA, IB" makes both secondary. A base type that cannot be
			// read ends the list.
			if (Accept(TokenType.Colon))
			{
				bool first = true;
				do
				{
					TypeReferenceExpression ancestor = Type();
					if (ancestor == null)
						break;
					if (first && !(type is Interface))
						type.PrimaryAncestorType = ancestor;
					else
						type.AddSecondaryAncestorType(ancestor);
					first = false;
				}
				while (Accept(TokenType.Comma));
			}
			// Constraints follow the base list. GenericModifier is null for a non-generic type,
			// and the constraints are then read but attached to nothing.
			TypeParameterConstraints(type.GenericModifier);
			// The header range is set before the context opens and reset after the closing brace
			// and the optional semicolon.
			type.SetRange(GetRange(start, t));
			OpenContext(type);
			if (Expect(TokenType.OpenCurly))
			{
				ReadBlockStart(type);
				TypeMembers(type);
				if (Expect(TokenType.CloseCurly))
					ReadBlockEnd(type);
			}
			Accept(TokenType.SemiColon);
			type.SetRange(GetRange(start, t));
			CloseContext();
		}
		/// <summary>
		/// The members of a type up to the brace that closes it.
		/// </summary>
		void TypeMembers(TypeDeclaration type)
		{
			// The closing brace is left for ClassDeclaration to Expect.
			while (la.Type != TokenType.EOF && la.Type != TokenType.CloseCurly)
			{
				int start = _Index;
				TypeOrMemberDeclaration(type);
				SkipIfStuck(start);
			}
		}
		void EnumDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			Get();
			Enumeration enumeration = new Enumeration();
			ApplyDeclarationParts(enumeration, attributes, modifiers);
			if (Expect(TokenType.Identifier))
			{
				enumeration.Name = t.EscapedValue;
				enumeration.NameRange = t.Range;
			}
			// The underlying type is stored as its text, for example "byte", together with its
			// range.
			if (Accept(TokenType.Colon))
			{
				TypeReferenceExpression underlyingType = Type();
				if (underlyingType != null)
				{
					enumeration.UnderlyingType = underlyingType.ToString();
					enumeration.UnderlyingTypeRange = underlyingType.Range;
				}
			}
			enumeration.SetRange(GetRange(start, t));
			OpenContext(enumeration);
			if (Expect(TokenType.OpenCurly))
			{
				ReadBlockStart(enumeration);
				EnumMembers(enumeration);
				if (Expect(TokenType.CloseCurly))
					ReadBlockEnd(enumeration);
			}
			Accept(TokenType.SemiColon);
			enumeration.SetRange(GetRange(start, t));
			CloseContext();
		}
		/// <summary>
		/// "A, B = 2, C": the elements; each ends with its value (its comma is not in its range).
		/// </summary>
		void EnumMembers(Enumeration enumeration)
		{
			while (la.Type != TokenType.EOF && la.Type != TokenType.CloseCurly)
			{
				int start = _Index;
				// Attributes come before each element's name and are kept only when a name
				// follows.
				List<AttributeSection> attributes = Attributes();
				if (Expect(TokenType.Identifier))
				{
					Token nameToken = t;
					EnumElement element = new EnumElement(nameToken.EscapedValue);
					element.NameRange = nameToken.Range;
					element.Visibility = MemberVisibility.Public;
					ApplyAttributes(element, attributes);
					// The value is kept both as an expression and as joined token text. For
					// example, "B = 1 << 2" gives the Value "1<<2".
					if (Accept(TokenType.Assign))
					{
						Token valueStart = la;
						Expression value = Expression();
						if (value != null)
						{
							element.ValueExpression = value;
							element.Value = SourceText(valueStart, t);
						}
					}
					// The range runs from the name to the end of the value, so attributes and the
					// comma lie outside it.
					element.SetRange(GetRange(nameToken, t));
					AddNode(element);
				}
				// A comma or the closing brace lets the loop go on, so a trailing comma as in "A,
				// B," is accepted. Anything else goes to SkipIfStuck.
				if (!Accept(TokenType.Comma) && la.Type != TokenType.CloseCurly)
					SkipIfStuck(start);
			}
		}
		/// <summary>
		/// The text of the tokens from start to end, with no space between them (as "1&lt;&lt;2").
		/// </summary>
		string SourceText(Token start, Token end)
		{
			StringBuilder result = new StringBuilder();
			// Follows the Next links from start and stops at end. If end is never met, it takes
			// every token to the end of the chain.
			for (Token token = start; token != null; token = token.Next)
			{
				result.Append(token.Value);
				if (token == end)
					break;
			}
			return result.ToString();
		}
		void DelegateDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			Get();
			DelegateDefinition element = new CSharp.DelegateDefinition();
			ApplyDeclarationParts(element, attributes, modifiers);
			// The return type comes before the name, and the type parameters after it.
			TypeReferenceExpression returnType = Type();
			if (returnType != null)
			{
				element.MemberTypeReference = returnType;
				element.TypeRange = returnType.Range;
			}
			if (Expect(TokenType.Identifier))
			{
				element.Name = t.EscapedValue;
				element.NameRange = t.Range;
			}
			if (la.Type == TokenType.LessThan)
				element.SetGenericModifier(TypeParameterList());
			// The parameters are read before the constraints, matching "delegate T D<T>(T x) where
			// T : class;".
			FormalParameters(element, TokenType.OpenParen, TokenType.CloseParen);
			TypeParameterConstraints(element.GenericModifier);
			Expect(TokenType.SemiColon);
			element.SetRange(GetRange(start, t));
			AddNode(element);
		}
		#endregion

		#region Generics
		/// <summary>
		/// "&lt;T, [A] U&gt;" of a declaration.
		/// </summary>
		GenericModifier TypeParameterList()
		{
			Token start = la;
			Get();
			TypeParameterCollection parameters = new TypeParameterCollection();
			while (la.Type != TokenType.GreaterThan && la.Type != TokenType.EOF)
			{
				int parameterStart = _Index;
				Attributes();
				if (la.Type == TokenType.Identifier)
				{
					Get();
					// Each parameter starts with its own empty constraint collection, which
					// TypeParameterConstraints fills.
					TypeParameter parameter = new TypeParameter(t.EscapedValue, new TypeParameterConstraintCollection(), t.Range);
					parameter.NameRange = t.Range;
					parameters.Add(parameter);
				}
				if (!Accept(TokenType.Comma))
					break;
				SkipIfStuck(parameterStart);
			}
			Expect(TokenType.GreaterThan);
			// The modifier's range runs from "<" to ">".
			return new GenericModifier(parameters, GetRange(start, t));
		}
		/// <summary>
		/// "where T : class, IComparable&lt;T&gt;, new()": each constraint goes to its type
		/// parameter.
		/// </summary>
		void TypeParameterConstraints(GenericModifier modifier)
		{
			// "where" is a contextual word, so the name-and-colon lookahead is required. The first
			// two Get calls pass "where" and the name, and the one after the lookup passes the
			// colon.
			while (IsWord(la, "where") && Peek(1).Type == TokenType.Identifier && Peek(2).Type == TokenType.Colon)
			{
				Get();
				Get();
				Token nameToken = t;
				// Constraints on an unknown name, or on a declaration with no GenericModifier, are
				// read but attached to nothing.
				TypeParameter parameter = modifier == null ? null : modifier.TypeParameters.Find(nameToken.EscapedValue);
				Get();
				do
				{
					Token constraintStart = la;
					TypeParameterConstraint constraint = null;
					if (la.Type == TokenType.Class)
					{
						Get();
						constraint = new ClassTypeParameterConstraint(t.Value, t.Range);
					}
					else if (la.Type == TokenType.Struct)
					{
						Get();
						constraint = new StructTypeParameterConstraint(t.Value, t.Range);
					}
					else if (la.Type == TokenType.New)
					{
						Get();
						Expect(TokenType.OpenParen);
						Expect(TokenType.CloseParen);
						// "new()" is named by fixed text, with a range from "new" to ")".
						constraint = new NewTypeParameterConstraint("new()", GetRange(constraintStart, t));
					}
					else
					{
						TypeReferenceExpression type = Type();
						// A constraint that cannot be read as a type ends the list.
						if (type == null)
							break;
						constraint = new NamedTypeParameterConstraint(type);
						constraint.SetRange(type.Range);
					}
					if (parameter != null)
						parameter.AddDetailNode(constraint);
				}
				while (Accept(TokenType.Comma));
			}
		}
		#endregion

		#region Members
		void MemberDeclaration(TypeDeclaration type, Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			// Keywords pick const, event, destructor and conversion operators. After that, an
			// identifier directly followed by "(" is a constructor, because it has no return type:
			// "Foo(int x)" matches, while "void Foo(...)" does not.
			switch (la.Type)
			{
				case TokenType.Const:
					FieldDeclaration(start, attributes, modifiers, true);
					return;
				case TokenType.Event:
					EventDeclaration(start, attributes, modifiers);
					return;
				case TokenType.Tilde:
					DestructorDeclaration(start, attributes, modifiers);
					return;
				case TokenType.Implicit:
				case TokenType.Explicit:
					OperatorDeclaration(start, attributes, modifiers, null);
					return;
			}
			if (la.Type == TokenType.Identifier && Peek(1).Type == TokenType.OpenParen)
			{
				ConstructorDeclaration(start, attributes, modifiers);
				return;
			}
			// Anything that cannot begin a type counts an error and is skipped.
			if (!IsTypeStart(la))
			{
				_ErrorCount++;
				SkipToStatementEnd();
				return;
			}
			TypeReferenceExpression memberType = Type();
			// "int operator +(...)" reaches this point after its return type; conversion operators
			// were taken above.
			if (la.Type == TokenType.Operator)
			{
				OperatorDeclaration(start, attributes, modifiers, memberType);
				return;
			}
			Expression qualifier;
			Token nameToken = MemberName(out qualifier);
			if (nameToken == null)
			{
				SkipToStatementEnd();
				return;
			}
			// After the name, "this" means an indexer, "(" or "<" a method, "{" a property, and
			// anything else a field list.
			if (nameToken.Type == TokenType.This)
				IndexerDeclaration(start, attributes, modifiers, memberType, qualifier, nameToken);
			else if (la.Type == TokenType.OpenParen || la.Type == TokenType.LessThan)
				MethodDeclaration(start, attributes, modifiers, memberType, qualifier, nameToken);
			else if (la.Type == TokenType.OpenCurly)
				PropertyDeclaration(start, attributes, modifiers, memberType, qualifier, nameToken);
			else
				FieldDeclarators(start, attributes, modifiers, memberType, nameToken, false);
		}
		/// <summary>
		/// The name of a member, with the interface that qualifies an explicit implementation
		/// ("IList&lt;T&gt;.this", "IDisposable.Dispose"); null when there is none.
		/// </summary>
		Token MemberName(out Expression qualifier)
		{
			// Each identifier followed by a dot becomes a part of the qualifier chain. For
			// "IList<T>.this", IList<T> becomes the qualifier and "this" is returned. For
			// "IDisposable.Dispose", IDisposable is the qualifier and Dispose is returned.
			qualifier = null;
			while (true)
			{
				if (la.Type == TokenType.This)
				{
					Get();
					return t;
				}
				if (!Expect(TokenType.Identifier))
					return null;
				Token name = t;
				TypeReferenceExpressionCollection typeArguments = null;
				// Type arguments are read only when a dot follows the list, so the "<" of a
				// generic method "Foo<T>(" is left for TypeParameterList.
				if (la.Type == TokenType.LessThan && IsTypeArgumentListFollowedBy(TokenType.Dot))
					typeArguments = TypeArgumentList();
				if (la.Type != TokenType.Dot)
					return name;
				TypeReferenceExpression part = new TypeReferenceExpression(name.EscapedValue, name.Range, qualifier as TypeReferenceExpression);
				part.NameRange = name.Range;
				if (typeArguments != null)
					foreach (TypeReferenceExpression argument in typeArguments)
						part.AddTypeArgument(argument);
				// Each part's range starts at the start of the whole chain.
				part.SetRange(qualifier == null ? GetRange(name, t) : GetRange(qualifier, t));
				qualifier = part;
				Get();
			}
		}
		void SetName(Member member, Token nameToken, Expression qualifier)
		{
			member.Name = nameToken.EscapedValue;
			member.NameRange = nameToken.Range;
			if (qualifier != null)
				member.NameQualifier = qualifier;
		}
		void SetMemberType(Member member, TypeReferenceExpression memberType)
		{
			if (memberType == null)
				return;
			member.MemberTypeReference = memberType;
			member.TypeRange = memberType.Range;
		}
		void FieldDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers, bool isConst)
		{
			Get();
			TypeReferenceExpression memberType = Type();
			// A const needs a name after its type; without one the statement is skipped.
			if (!Expect(TokenType.Identifier))
			{
				SkipToStatementEnd();
				return;
			}
			FieldDeclarators(start, attributes, modifiers, memberType, t, isConst);
		}
		/// <summary>
		/// "a = 1, b, c = 2;" after the type of a field or constant: the declaration's attributes
		/// and modifiers go to each, and the last one ends with the semicolon.
		/// </summary>
		void FieldDeclarators(Token start, List<AttributeSection> attributes, List<Token> modifiers, TypeReferenceExpression memberType, Token nameToken, bool isConst)
		{
			// Only the first field gets the attributes, but every field gets the modifiers.
			List<Variable> fields = Declarators(start, memberType, nameToken, isConst);
			foreach (Variable field in fields)
			{
				ApplyDeclarationParts(field, field == fields[0] ? attributes : null, modifiers);
				AddNode(field);
			}
			Expect(TokenType.SemiColon);
			// Declarators always returns at least one variable, so the list is never empty here.
			// Only the last field's range takes in the semicolon.
			Variable last = fields[fields.Count - 1];
			last.SetRange(GetRange(last, t));
		}
		/// <summary>
		/// "a = 1, b, c = 2" after a type (the parser is after the first name): one variable each,
		/// linked in their declaration list. The first one's range starts at start, the others' at
		/// their names; each ends with its initializer. "var" declares implicitly typed ones.
		/// </summary>
		List<Variable> Declarators(Token start, TypeReferenceExpression memberType, Token nameToken, bool isConst)
		{
			List<Variable> result = new List<Variable>();
			// Only a plain "var", neither qualified nor generic, declares implicitly typed
			// variables.
			bool isImplicit = memberType != null && memberType.Name == "var" && memberType.Qualifier == null && !memberType.IsGeneric;
			Token elementStart = start;
			while (true)
			{
				Variable variable = NewVariable(memberType, nameToken, isConst, isImplicit);
				// The first variable takes memberType itself. Later ones get a Clone and are
				// linked to their previous and next variables and to the first. In "int a = 1,
				// b;", a's range runs from start to 1, and b's covers only "b".
				if (result.Count == 0)
					SetMemberType(variable, memberType);
				else
				{
					Variable previous = result[result.Count - 1];
					if (memberType != null)
					{
						variable.MemberTypeReference = (TypeReferenceExpression)memberType.Clone();
						variable.TypeRange = memberType.Range;
					}
					previous.SetNextVariable(variable);
					variable.SetPreviousVariable(previous);
					variable.SetAncestorVariable(result[0]);
				}
				variable.SetRange(GetRange(elementStart, t));
				result.Add(variable);
				// The loop continues only for a comma followed by an identifier. The two Get calls
				// pass the comma and the name.
				if (la.Type != TokenType.Comma || Peek(1).Type != TokenType.Identifier)
					break;
				Get();
				Get();
				nameToken = t;
				elementStart = t;
			}
			return result;
		}
		/// <summary>
		/// A variable named by nameToken (the parser is after it); with an initializer ("= 1",
		/// "= { 1, 2 }") it is an initialized variable, an implicitly typed one ("var") or a
		/// constant. A fixed size buffer's "[n]" is read into it.
		/// </summary>
		Variable NewVariable(TypeReferenceExpression memberType, Token nameToken, bool isConst, bool isImplicit)
		{
			Variable variable;
			// "[n]" marks a fixed size buffer; its size expression becomes a detail node.
			if (la.Type == TokenType.OpenBracket)
			{
				Get();
				Expression size = Expression();
				Expect(TokenType.CloseBracket);
				variable = new Variable(nameToken.EscapedValue);
				variable.IsFixedSizeBuffer = true;
				if (size != null)
					variable.AddDetailNode(size);
			}
			else if (Accept(TokenType.Assign))
			{
				// A brace begins an array initializer such as "{ 1, 2 }".
				Expression initializer = la.Type == TokenType.OpenCurly ? ArrayInitializer() : Expression();
				InitializedVariable initialized;
				// Const wins over implicit typing, which wins over a plain initialized variable.
				if (isConst)
					initialized = new Const(nameToken.EscapedValue);
				else if (isImplicit)
					initialized = new ImplicitVariable(nameToken.EscapedValue);
				else
					initialized = new InitializedVariable(nameToken.EscapedValue);
				if (initializer != null)
					initialized.Expression = initializer;
				variable = initialized;
			}
			else if (isConst)
				variable = new Const(nameToken.EscapedValue);
			else
				variable = new Variable(nameToken.EscapedValue);
			variable.NameRange = nameToken.Range;
			// The variable's full type name comes from the type's text.
			if (memberType != null)
				variable.SetFullTypeName(GetFullTypeName(memberType.ToString()));
			return variable;
		}
		void ConstructorDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			// This Get passes the name; the lookahead in MemberDeclaration has already seen the
			// "(" that follows it.
			Get();
			Method method = new CSharp.Method();
			method.MethodType = MethodTypeEnum.Constructor;
			SetName(method, t, null);
			ApplyDeclarationParts(method, attributes, modifiers);
			FormalParameters(method, TokenType.OpenParen, TokenType.CloseParen);
			method.SetRange(GetRange(start, t));
			// The context opens before the initializer so that AddNode makes the
			// ConstructorInitializer a node of this constructor.
			OpenContext(method);
			if (la.Type == TokenType.Colon)
				ConstructorInitializer();
			MethodBody(method);
			method.SetRange(GetRange(start, t));
			CloseContext();
		}
		/// <summary>
		/// ": base(...)" or ": this(...)": a node of the constructor, from the keyword to the
		/// closing parenthesis.
		/// </summary>
		void ConstructorInitializer()
		{
			Get();
			ConstructorInitializer initializer = new CSharp.ConstructorInitializer();
			// The range starts at "this" or "base", so the colon lies outside it.
			Token start = la;
			if (Accept(TokenType.This))
				initializer.SetIsThis(true);
			else if (Accept(TokenType.Base))
				initializer.SetIsBase(true);
			else
				_ErrorCount++;
			initializer.Name = t.Value;
			initializer.NameRange = t.Range;
			Token open = la;
			ExpressionCollection arguments = Arguments(TokenType.OpenParen, TokenType.CloseParen);
			initializer.SetArguments(arguments);
			// ParensRange covers the argument list from its opening to its closing parenthesis.
			initializer.ParensRange = GetRange(open, t);
			initializer.SetRange(GetRange(start, t));
			AddNode(initializer);
		}
		void DestructorDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			Get();
			Token tilde = t;
			Method method = new CSharp.Method();
			method.MethodType = MethodTypeEnum.Destructor;
			if (Expect(TokenType.Identifier))
			{
				// The name is "~" joined to the identifier, such as "~Foo", with a range from the
				// tilde.
				method.Name = "~" + t.EscapedValue;
				method.NameRange = GetRange(tilde, t);
			}
			ApplyDeclarationParts(method, attributes, modifiers);
			FormalParameters(method, TokenType.OpenParen, TokenType.CloseParen);
			method.SetRange(GetRange(start, t));
			OpenContext(method);
			MethodBody(method);
			method.SetRange(GetRange(start, t));
			CloseContext();
		}
		void MethodDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers, TypeReferenceExpression memberType, Expression qualifier, Token nameToken)
		{
			Method method = new CSharp.Method();
			SetName(method, nameToken, qualifier);
			SetMemberType(method, memberType);
			// Only a return type named "void" gives a Void method; any other type gives Function.
			method.MethodType = memberType != null && memberType.Name == "void" ? MethodTypeEnum.Void : MethodTypeEnum.Function;
			ApplyDeclarationParts(method, attributes, modifiers);
			if (la.Type == TokenType.LessThan)
				method.SetGenericModifier(TypeParameterList());
			FormalParameters(method, TokenType.OpenParen, TokenType.CloseParen);
			TypeParameterConstraints(method.GenericModifier);
			method.SetRange(GetRange(start, t));
			OpenContext(method);
			MethodBody(method);
			method.SetRange(GetRange(start, t));
			CloseContext();
		}
		/// <summary>
		/// "operator +(...)", "implicit operator T(...)": a method named as the framework names the
		/// operator (op_Addition, op_Implicit).
		/// </summary>
		void OperatorDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers, TypeReferenceExpression memberType)
		{
			Method method = new CSharp.Method();
			method.IsClassOperator = true;
			// For a conversion, MemberDeclaration passes a null memberType, which is then taken
			// from the type after "operator". Its range serves as the name range.
			if (la.Type == TokenType.Implicit || la.Type == TokenType.Explicit)
			{
				bool isImplicit = la.Type == TokenType.Implicit;
				Get();
				Expect(TokenType.Operator);
				method.IsImplicitCast = isImplicit;
				method.IsExplicitCast = !isImplicit;
				memberType = Type();
				method.Name = isImplicit ? "op_Implicit" : "op_Explicit";
				if (memberType != null)
					method.NameRange = memberType.Range;
			}
			else
			{
				// This Get passes "operator". The symbol's tokens are joined until "(", so
				// "operator +" gives "+".
				Get();
				Token operatorStart = la;
				StringBuilder symbol = new StringBuilder();
				while (la.Type != TokenType.OpenParen && la.Type != TokenType.EOF && la.Type != TokenType.SemiColon)
				{
					symbol.Append(la.Value);
					Get();
				}
				method.Name = symbol.ToString();
				method.NameRange = GetRange(operatorStart, t);
			}
			SetMemberType(method, memberType);
			method.MethodType = MethodTypeEnum.Function;
			ApplyDeclarationParts(method, attributes, modifiers);
			FormalParameters(method, TokenType.OpenParen, TokenType.CloseParen);
			// Every symbol but true and false is resolved with the parameter count, which is why
			// this step comes after FormalParameters.
			if (method.Name == "true" || method.Name == "false")
				method.Name = method.Name == "true" ? "op_True" : "op_False";
			else if (!method.IsImplicitCast && !method.IsExplicitCast)
			{
				method.OverloadsOperator = CSharpOperatorHelper.GetOperatorType(method.Name, method.ParameterCount);
				method.Name = CSharpOperatorHelper.GetOperatorName(method.OverloadsOperator, method.ParameterCount);
			}
			method.SetRange(GetRange(start, t));
			OpenContext(method);
			MethodBody(method);
			method.SetRange(GetRange(start, t));
			CloseContext();
		}
		/// <summary>
		/// A body in braces, read into the context, or the semicolon of a method with none.
		/// </summary>
		void MethodBody(DelimiterCapableBlock member)
		{
			// A member without braces, such as an abstract, extern or interface method, ends with
			// its semicolon.
			if (la.Type == TokenType.OpenCurly)
			{
				Get();
				ReadBlockStart(member);
				Statements();
				if (Expect(TokenType.CloseCurly))
					ReadBlockEnd(member);
			}
			else
				Expect(TokenType.SemiColon);
		}
		void PropertyDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers, TypeReferenceExpression memberType, Expression qualifier, Token nameToken)
		{
			Property property = new CSharp.Property();
			SetName(property, nameToken, qualifier);
			SetMemberType(property, memberType);
			ApplyDeclarationParts(property, attributes, modifiers);
			// The header range is set here, and Accessors extends it to the closing brace.
			property.SetRange(GetRange(start, t));
			Accessors(property, start);
		}
		/// <summary>
		/// "this[int index]" (or "IList.this[...]"): a property named Item, with its parameters in
		/// brackets.
		/// </summary>
		void IndexerDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers, TypeReferenceExpression memberType, Expression qualifier, Token nameToken)
		{
			Property property = new CSharp.Property();
			SetName(property, nameToken, qualifier);
			// SetName gives the "this" token's range and the qualifier; only the name is then
			// replaced with Item.
			property.Name = "Item";
			SetMemberType(property, memberType);
			ApplyDeclarationParts(property, attributes, modifiers);
			FormalParameters(property, TokenType.OpenBracket, TokenType.CloseBracket);
			property.SetRange(GetRange(start, t));
			Accessors(property, start);
		}
		/// <summary>
		/// "{ get { ... } private set; }" of a property (get and set) or an event (add and
		/// remove): each accessor a node of the member; accessors with no body make an auto
		/// property.
		/// </summary>
		void Accessors(Member member, Token start)
		{
			// The member's context is open while the accessors are read, so each one becomes its
			// node.
			OpenContext(member);
			if (Expect(TokenType.OpenCurly))
			{
				ReadBlockStart(member);
				bool hasBody = false;
				bool hasAccessor = false;
				while (la.Type != TokenType.CloseCurly && la.Type != TokenType.EOF)
				{
					int accessorStart = _Index;
					List<AttributeSection> attributes = Attributes();
					List<Token> modifiers = Modifiers();
					Token accessorToken = la;
					Accessor accessor = null;
					// get and set count only in a property, and add and remove only in an event.
					// Any other word counts an error and is skipped.
					if (member is Property && IsWord(la, "get"))
						accessor = new Get();
					else if (member is Property && IsWord(la, "set"))
						accessor = new Set();
					else if (member is Event && IsWord(la, "add"))
						accessor = new EventAdd();
					else if (member is Event && IsWord(la, "remove"))
						accessor = new EventRemove();
					if (accessor == null)
					{
						_ErrorCount++;
						SkipToStatementEnd();
						SkipIfStuck(accessorStart);
						continue;
					}
					// A set, add or remove accessor holds its implicit parameter, value.
					if (!(accessor is Get))
						accessor.ImplicitVariable = new Param(member.MemberType, "value");
					Get();
					hasAccessor = true;
					accessor.Name = accessorToken.Value;
					accessor.NameRange = accessorToken.Range;
					// An accessor starts with its member's visibility. A modifier such as "private
					// set" replaces it through ApplyModifiers.
					accessor.Visibility = member.Visibility;
					ApplyModifiers(accessor, modifiers);
					ApplyAttributes(accessor, attributes);
					Token accessorRangeStart = modifiers.Count > 0 ? modifiers[0] : accessorToken;
					accessor.SetRange(GetRange(accessorRangeStart, t));
					OpenContext(accessor);
					// A single accessor with a body is enough to keep the property from being
					// auto-implemented.
					if (la.Type == TokenType.OpenCurly)
						hasBody = true;
					MethodBody(accessor);
					accessor.SetRange(GetRange(accessorRangeStart, t));
					CloseContext();
				}
				if (Expect(TokenType.CloseCurly))
					ReadBlockEnd(member);
				Property property = member as Property;
				// Context here is the member, so its Parent is the type. For example, "int X {
				// get; set; }" in a class is auto-implemented, while "{ }" with no accessor or an
				// abstract property is not.
				if (property != null && hasAccessor && !hasBody && !(Context.Parent is Interface) && !property.IsAbstract && !property.IsExtern)
					property.IsAutoImplemented = true;
			}
			member.SetRange(GetRange(start, t));
			CloseContext();
		}
		/// <summary>
		/// "event T A;", "event T A, B;" (field-like events, one each) or "event T A { add
		/// {...} remove {...} }".
		/// </summary>
		void EventDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			Get();
			TypeReferenceExpression memberType = Type();
			Expression qualifier;
			Token nameToken = MemberName(out qualifier);
			if (nameToken == null)
			{
				SkipToStatementEnd();
				return;
			}
			Token elementStart = start;
			while (true)
			{
				Event element = new CSharp.Event();
				SetName(element, nameToken, qualifier);
				// The first event takes memberType itself, and each later one in "event T A, B;"
				// takes a Clone.
				SetMemberType(element, elementStart == start ? memberType : (TypeReferenceExpression)memberType.Clone());
				ApplyDeclarationParts(element, attributes, modifiers);
				element.IsInterfaceEvent = Context is Interface;
				// The accessor form closes the declaration through Accessors and has no semicolon.
				if (la.Type == TokenType.OpenCurly)
				{
					Accessors(element, start);
					return;
				}
				if (Accept(TokenType.Assign))
				{
					Expression initializer = Expression();
					if (initializer != null)
						element.Initializer = initializer;
				}
				element.SetRange(GetRange(elementStart, t));
				AddNode(element);
				// After a comma a name is required. The qualifier is cleared so that only the
				// first name keeps an explicit interface.
				if (!Accept(TokenType.Comma) || !Expect(TokenType.Identifier))
					break;
				nameToken = t;
				elementStart = t;
				qualifier = null;
			}
			Expect(TokenType.SemiColon);
		}
		#endregion

		#region Parameters
		/// <summary>
		/// The parameters between the delimiters (parentheses, or the brackets of an indexer),
		/// added to the member with the range of the delimiters.
		/// </summary>
		void FormalParameters(MemberWithParameters member, int open, int close)
		{
			// Without the opening delimiter, no parameters and no parens range are set.
			if (!Expect(open))
				return;
			Token openToken = t;
			while (la.Type != close && la.Type != TokenType.EOF)
			{
				int start = _Index;
				// isFirst follows ParameterCount, so a parameter that could not be read does not
				// count as the first.
				Param parameter = FormalParameter(member.ParameterCount == 0);
				if (parameter != null)
					member.AddParameter(parameter);
				if (!Accept(TokenType.Comma))
					break;
				SkipIfStuck(start);
			}
			// The parens range is set only when the closing delimiter matches.
			if (Expect(close))
				member.SetParensRange(openToken.Range, t.Range);
		}
		/// <summary>
		/// "[A] ref T name": a parameter from its first modifier (or its type) to its name; "this"
		/// makes it the parameter of an extension method (on any but the first, the code issue
		/// reports it).
		/// </summary>
		Param FormalParameter(bool isFirst)
		{
			List<AttributeSection> attributes = Attributes();
			Token start = la;
			ArgumentDirection direction = ArgumentDirection.In;
			bool isExtension = false;
			// Modifiers may repeat in any order; the last of ref, out and params gives the
			// direction, and "this" marks an extension parameter.
			while (true)
			{
				if (la.Type == TokenType.Ref)
					direction = ArgumentDirection.Ref;
				else if (la.Type == TokenType.Out)
					direction = ArgumentDirection.Out;
				else if (la.Type == TokenType.Params)
					direction = ArgumentDirection.ParamArray;
				else if (la.Type == TokenType.This)
					isExtension = true;
				else
					break;
				Get();
			}
			TypeReferenceExpression type = Type();
			// A missing type or name gives null, and FormalParameters then adds nothing.
			if (type == null || !Expect(TokenType.Identifier))
				return null;
			Param parameter = isExtension ? new ExtensionMethodParam() : new Param();
			parameter.Name = t.EscapedValue;
			parameter.NameRange = t.Range;
			parameter.Direction = direction;
			parameter.MemberTypeReference = type;
			parameter.TypeRange = type.Range;
			parameter.SetFullTypeName(GetFullTypeName(type.ToString()));
			ApplyAttributes(parameter, attributes);
			// The range runs from the first modifier, or the type, to the name, so attributes lie
			// outside it.
			parameter.SetRange(GetRange(start, t));
			return parameter;
		}
		#endregion
	}
}
