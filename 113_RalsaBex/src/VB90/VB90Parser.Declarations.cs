using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.VB90
{
	/// <summary>
	/// Option and Imports statements, namespaces, types and their members. A declaration's
	/// range runs from its first modifier (or keyword) to the end of its last line: "End Class"
	/// for a type, "End Sub" for a method; its header is its block's start, its End statement the
	/// block's end.
	/// </summary>
	public partial class VB90Parser
	{
		#region Files and namespaces
		/// <summary>
		/// The statements of a file: Option, Imports, assembly attributes and namespace members.
		/// </summary>
		void FileMembers()
		{
			while (true)
			{
				SkipLineEnds();
				if (la.Type == Tokens.EOF)
					return;
				int start = _Index;
				if (la.Type == Tokens.Option)
					OptionStatement();
				else if (la.Type == Tokens.Imports)
					ImportsStatement();
				else
					NamespaceMember();
				SkipIfStuck(start);
			}
		}
		/// <summary>
		/// Namespace members up to the End Namespace that closes the namespace (a stray End
		/// statement at the top of a file is passed over).
		/// </summary>
		void NamespaceMembers()
		{
			while (true)
			{
				SkipLineEnds();
				if (la.Type == Tokens.EOF || IsEnd(Tokens.Namespace))
					return;
				int start = _Index;
				NamespaceMember();
				SkipIfStuck(start);
			}
		}
		void NamespaceMember()
		{
			if (la.Type == Tokens.Namespace)
				NamespaceDeclaration();
			else if (la.Type == Tokens.LessThan && IsGlobalAttributeSection())
			{
				foreach (AttributeSection section in Attributes())
					AddNode(section);
				EndStatement();
			}
			else if (la.Type == Tokens.EndToken)
			{
				_ErrorCount++;
				SkipToLineEnd();
			}
			else
				TypeOrMemberDeclaration(null);
		}
		/// <summary>
		/// "Option Explicit On", "Option Strict Off", "Option Compare Text", "Option Infer On".
		/// </summary>
		void OptionStatement()
		{
			Get();
			Token start = t;
			OptionStatement element = new OptionStatement();
			switch (la.Type)
			{
				case Tokens.Explicit: element.Type = OptionType.Explicit; break;
				case Tokens.Strict: element.Type = OptionType.Strict; break;
				case Tokens.Compare: element.Type = OptionType.Compare; break;
				case Tokens.Infer: element.Type = OptionType.Infer; break;
				default:
					_ErrorCount++;
					break;
			}
			Get();
			element.State = element.Type == OptionType.Compare ? OptionState.Binary : OptionState.On;
			if (Accept(Tokens.Off))
				element.State = OptionState.Off;
			else if (Accept(Tokens.Text))
				element.State = OptionState.Text;
			else if (!Accept(Tokens.On))
				Accept(Tokens.Binary);
			element.Name = SourceText(start, t);
			element.SetRange(GetRange(start, t));
			AddNode(element);
			EndStatement();
		}
		/// <summary>
		/// "Imports N", "Imports A = N", "Imports &lt;xmlns:p="..."&gt;", clauses separated by
		/// commas: a namespace reference each, with the name as its expression (after the alias's
		/// name for an alias); the file's imports and aliases record it.
		/// </summary>
		void ImportsStatement()
		{
			Get();
			Token start = t;
			bool first = true;
			do
			{
				Token clauseStart = first ? start : la;
				first = false;
				if (la.Type == Tokens.XmlExpressionNode || la.Type == Tokens.LessThan)
				{
					// An XML namespace import: it names no namespace of code.
					while (!AtStatementEnd && la.Type != Tokens.Comma)
						Get();
					continue;
				}
				Token alias = null;
				if (IsIdentifier(la) && Peek(1).Type == Tokens.EqualsSymbol)
				{
					alias = la;
					Get();
					Get();
				}
				Token nameStart = la;
				TypeReferenceExpression target = TypeName();
				if (target == null)
				{
					_ErrorCount++;
					break;
				}
				string name = target.ToString();
				NamespaceReference reference = alias == null ? new NamespaceReference(name) : new NamespaceReference(alias.EscapedValue, name);
				reference.NameRange = GetRange(nameStart, t);
				if (alias != null)
				{
					reference.AliasNameRange = alias.Range;
					reference.AddDetailNode(new ElementReferenceExpression(alias.EscapedValue, alias.Range));
				}
				reference.AddDetailNode(target);
				reference.SetRange(GetRange(clauseStart, t));
				AddNode(reference);
				SourceFile file = reference.FileNode;
				if (file == null || name.Length == 0)
					continue;
				if (alias != null)
				{
					file.AliasList.Add(alias.EscapedValue, name);
					if (!file.AliasHash.ContainsKey(alias.EscapedValue))
						file.AliasHash.Add(alias.EscapedValue, target.Clone());
				}
				else if (file.UsingList.IndexOfKey(name) < 0)
					file.UsingList.Add(name, name);
			}
			while (Accept(Tokens.Comma));
			EndStatement();
		}
		void NamespaceDeclaration()
		{
			Get();
			Token start = t;
			Token nameStart = la;
			StringBuilder name = new StringBuilder();
			if (Accept(Tokens.Global))
			{
				name.Append(t.Value);
				Accept(Tokens.Dot);
				name.Append('.');
			}
			while (IsIdentifier(la) || (name.Length > 0 && la.Type != Tokens.LineTerminator && la.Type != Tokens.EOF && t.Type == Tokens.Dot))
			{
				Get();
				name.Append(t.EscapedValue);
				if (la.Type != Tokens.Dot)
					break;
				Get();
				name.Append('.');
			}
			Namespace element = new Namespace(name.ToString());
			element.NameRange = GetRange(nameStart, t);
			SourceRange header = GetRange(start, t);
			element.SetRange(header);
			EndStatement();
			OpenContext(element);
			NamespaceMembers();
			SetBlock(element, header, EndBlock(Tokens.Namespace));
			element.SetRange(GetRange(start, t));
			CloseContext();
		}
		#endregion

		#region Modifiers
		static bool IsModifier(int type)
		{
			switch (type)
			{
				case Tokens.Public: case Tokens.Private: case Tokens.Protected: case Tokens.Friend:
				case Tokens.Shared: case Tokens.Static: case Tokens.Shadows: case Tokens.MustInherit:
				case Tokens.NotInheritable: case Tokens.MustOverride: case Tokens.Overridable:
				case Tokens.NotOverridable: case Tokens.Overrides: case Tokens.Overloads: case Tokens.ReadOnly:
				case Tokens.WriteOnly: case Tokens.WithEvents: case Tokens.Default: case Tokens.Partial:
				case Tokens.Dim: case Tokens.Widening: case Tokens.Narrowing:
					return true;
			}
			return false;
		}
		List<Token> Modifiers()
		{
			List<Token> result = new List<Token>();
			while (IsModifier(la.Type))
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
			bool isPublic = false, isPrivate = false, isProtected = false, isFriend = false;
			foreach (Token token in modifiers)
			{
				switch (token.Type)
				{
					case Tokens.Public: isPublic = true; break;
					case Tokens.Private: isPrivate = true; break;
					case Tokens.Protected: isProtected = true; break;
					case Tokens.Friend: isFriend = true; break;
					case Tokens.Shared:
					case Tokens.Static:
						element.IsStatic = true;
						element.SetStaticRange(token);
						continue;
					case Tokens.MustInherit:
					case Tokens.MustOverride:
						element.IsAbstract = true;
						element.SetVirtualOverrideAbstractRange(token);
						continue;
					case Tokens.Overridable:
						element.IsVirtual = true;
						element.SetVirtualOverrideAbstractRange(token);
						continue;
					case Tokens.Overrides:
						element.IsOverride = true;
						element.SetVirtualOverrideAbstractRange(token);
						continue;
					case Tokens.NotInheritable:
					case Tokens.NotOverridable:
						element.IsSealed = true;
						element.SetSealedRange(token);
						continue;
					case Tokens.Shadows:
						element.IsNew = true;
						element.SetNewRange(token);
						continue;
					case Tokens.Overloads:
						element.IsOverloads = true;
						element.SetOverloadsRange(token);
						continue;
					case Tokens.ReadOnly:
						element.IsReadOnly = true;
						element.SetReadOnlyRange(token);
						continue;
					case Tokens.WriteOnly:
						element.IsWriteOnly = true;
						element.SetWriteOnlyRange(token);
						continue;
					case Tokens.WithEvents:
						element.IsWithEvents = true;
						element.SetWithEventsRange(token);
						continue;
					case Tokens.Default:
						element.IsDefault = true;
						element.SetDefaultRange(token);
						continue;
					case Tokens.Partial:
						element.IsPartial = true;
						continue;
					default:
						continue;
				}
				if (visibilityStart == null)
					visibilityStart = token;
				visibilityEnd = token;
			}
			if (visibilityStart == null)
				return;
			MemberVisibility visibility = MemberVisibility.Private;
			if (isProtected && isFriend)
				visibility = MemberVisibility.ProtectedInternal;
			else if (isProtected)
				visibility = MemberVisibility.Protected;
			else if (isFriend)
				visibility = MemberVisibility.Internal;
			else if (isPublic)
				visibility = MemberVisibility.Public;
			else if (isPrivate)
				visibility = MemberVisibility.Private;
			element.SetVisibility(visibility, GetRange(visibilityStart, visibilityEnd));
		}
		/// <summary>
		/// The visibility a declaration has when it names none: public in an interface, for an
		/// enumeration's elements, for methods, properties and events, and for the fields of a
		/// structure; friend for a type outside a type; private for other fields (and for Dim).
		/// </summary>
		void SetDefaultVisibility(AccessSpecifiedElement element)
		{
			if (Context is Interface || Context is Enumeration)
				element.Visibility = MemberVisibility.Public;
			else if (element is TypeDeclaration || element is DelegateDefinition)
				element.Visibility = Context is TypeDeclaration ? MemberVisibility.Public : MemberVisibility.Internal;
			else if (element is BaseVariable)
				element.Visibility = Context is Struct ? MemberVisibility.Public : MemberVisibility.Private;
			else
				element.Visibility = MemberVisibility.Public;
			element.IsDefaultVisibility = true;
		}
		void ApplyDeclarationParts(AccessSpecifiedElement element, List<AttributeSection> attributes, List<Token> modifiers)
		{
			SetDefaultVisibility(element);
			ApplyModifiers(element, modifiers);
			if (Context is Module && !(element is TypeDeclaration) && !(element is DelegateDefinition))
				element.IsStatic = true;
			ApplyAttributes(element, attributes);
		}
		#endregion

		#region Attributes
		/// <summary>
		/// "&lt;Assembly: A&gt;" or "&lt;Module: A&gt;".
		/// </summary>
		bool IsGlobalAttributeSection()
		{
			return (Peek(1).Type == Tokens.Assembly || Peek(1).Type == Tokens.Module) && Peek(2).Type == Tokens.Colon;
		}
		List<AttributeSection> Attributes()
		{
			List<AttributeSection> result = new List<AttributeSection>();
			while (la.Type == Tokens.LessThan)
			{
				int start = _Index;
				result.Add(AttributeSection());
				SkipIfStuck(start);
				// An attribute stands on the line of what it marks, or (with a continuation) on a
				// line of its own before it.
				if (la.Type == Tokens.LineTerminator && Peek(1).Type == Tokens.LessThan)
					_Index++;
			}
			if (result.Count > 0 && la.Type == Tokens.LineTerminator && !(Context is Method))
				_Index++;
			return result;
		}
		/// <summary>
		/// "&lt;target: A(1), B(X:=2)&gt;": the section and its attributes; a named argument is an
		/// attribute variable initializer.
		/// </summary>
		AttributeSection AttributeSection()
		{
			Token start = la;
			Expect(Tokens.LessThan);
			AttributeSection section = new Basic.AttributeSection();
			if ((la.Type == Tokens.Assembly || la.Type == Tokens.Module) && Peek(1).Type == Tokens.Colon)
			{
				section.Name = la.Value;
				Get();
				Get();
			}
			while (la.Type != Tokens.GreaterThan && la.Type != Tokens.LineTerminator && la.Type != Tokens.EOF)
			{
				int attributeStart = _Index;
				DevExpress.SolriNex.StructuralParser.Attribute attribute = Attribute();
				if (attribute != null)
					section.AddNode(attribute);
				if (!Accept(Tokens.Comma))
					break;
				SkipIfStuck(attributeStart);
			}
			Expect(Tokens.GreaterThan);
			section.SetRange(GetRange(start, t));
			return section;
		}
		DevExpress.SolriNex.StructuralParser.Attribute Attribute()
		{
			if (!IsIdentifier(la) && la.Type != Tokens.Global)
			{
				_ErrorCount++;
				return null;
			}
			Token start = la;
			TypeReferenceExpression name = TypeName(false);
			DevExpress.SolriNex.StructuralParser.Attribute attribute = new DevExpress.SolriNex.StructuralParser.Attribute();
			if (name != null)
			{
				attribute.Name = name.Name;
				attribute.NameRange = name.NameRange;
				if (name.Qualifier != null)
				{
					Expression qualifier = name.Qualifier;
					name.Qualifier = null;
					attribute.Qualifier = qualifier;
				}
			}
			if (Accept(Tokens.ParenOpen))
			{
				while (la.Type != Tokens.ParenClose && !AtStatementEnd)
				{
					int argumentStart = _Index;
					if (IsIdentifier(la) && Peek(1).Type == Tokens.ColonEquals)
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
					if (!Accept(Tokens.Comma))
						break;
					SkipIfStuck(argumentStart);
				}
				Expect(Tokens.ParenClose);
			}
			attribute.SetRange(GetRange(start, t));
			return attribute;
		}
		static void ApplyAttributes(CodeElement element, List<AttributeSection> attributes)
		{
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
			List<AttributeSection> attributes = Attributes();
			List<Token> modifiers = Modifiers();
			Token start = modifiers.Count > 0 ? modifiers[0] : la;
			switch (la.Type)
			{
				case Tokens.Class:
				case Tokens.Structure:
				case Tokens.Interface:
				case Tokens.Module:
					TypeDeclaration(start, attributes, modifiers);
					return;
				case Tokens.Enum:
					EnumDeclaration(start, attributes, modifiers);
					return;
				case Tokens.Delegate:
					DelegateDeclaration(start, attributes, modifiers);
					return;
			}
			if (type == null)
			{
				// Nothing else stands in a namespace: skip what cannot be read.
				_ErrorCount++;
				SkipToLineEnd();
				return;
			}
			MemberDeclaration(type, start, attributes, modifiers);
		}
		void TypeDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			Token keyword = la;
			Get();
			TypeDeclaration type;
			if (keyword.Type == Tokens.Class)
				type = new Basic.Class();
			else if (keyword.Type == Tokens.Structure)
				type = new Basic.Struct();
			else if (keyword.Type == Tokens.Interface)
				type = new Basic.Interface();
			else
				type = new Basic.Module();
			ApplyDeclarationParts(type, attributes, modifiers);
			if (ExpectIdentifier())
			{
				type.Name = t.EscapedValue;
				type.NameRange = t.Range;
			}
			if (IsTypeParameterListStart())
				type.SetGenericModifier(TypeParameterList());
			SourceRange header = GetRange(start, t);
			type.SetRange(header);
			EndStatement();
			OpenContext(type);
			TypeMembers(type);
			SetBlock(type, header, EndBlock(keyword.Type));
			type.SetRange(GetRange(start, t));
			CloseContext();
		}
		/// <summary>
		/// The members of a type up to the End statement that closes it; Inherits and Implements
		/// lines name its ancestors.
		/// </summary>
		void TypeMembers(TypeDeclaration type)
		{
			while (true)
			{
				SkipLineEnds();
				if (la.Type == Tokens.EOF || (la.Type == Tokens.EndToken && IsTypeEnd(Peek(1).Type)))
					return;
				int start = _Index;
				if (la.Type == Tokens.Inherits)
					InheritsStatement(type);
				else if (la.Type == Tokens.Implements)
					ImplementsStatement(type);
				else if (la.Type == Tokens.EndToken)
				{
					_ErrorCount++;
					SkipToLineEnd();
				}
				else
					TypeOrMemberDeclaration(type);
				SkipIfStuck(start);
			}
		}
		static bool IsTypeEnd(int type)
		{
			return type == Tokens.Class || type == Tokens.Structure || type == Tokens.Interface || type == Tokens.Module
				|| type == Tokens.Enum || type == Tokens.Namespace;
		}
		/// <summary>
		/// "Inherits A" (an interface's "Inherits I1, I2"): the first ancestor of a class is its
		/// base type, the others are secondary ancestors.
		/// </summary>
		void InheritsStatement(TypeDeclaration type)
		{
			Get();
			do
			{
				TypeReferenceExpression ancestor = TypeName();
				if (ancestor == null)
					break;
				if (type is Class && type.PrimaryAncestorType == null)
					type.PrimaryAncestorType = ancestor;
				else
					type.AddSecondaryAncestorType(ancestor);
			}
			while (Accept(Tokens.Comma));
			EndStatement();
		}
		void ImplementsStatement(TypeDeclaration type)
		{
			Get();
			do
			{
				TypeReferenceExpression ancestor = TypeName();
				if (ancestor == null)
					break;
				type.AddSecondaryAncestorType(ancestor);
			}
			while (Accept(Tokens.Comma));
			EndStatement();
		}
		void EnumDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			Get();
			Enumeration element = new Basic.Enumeration();
			ApplyDeclarationParts(element, attributes, modifiers);
			if (ExpectIdentifier())
			{
				element.Name = t.EscapedValue;
				element.NameRange = t.Range;
			}
			if (Accept(Tokens.As))
			{
				TypeReferenceExpression underlyingType = TypeName();
				if (underlyingType != null)
				{
					element.UnderlyingType = underlyingType.ToString();
					element.UnderlyingTypeRange = underlyingType.Range;
				}
			}
			SourceRange header = GetRange(start, t);
			element.SetRange(header);
			EndStatement();
			OpenContext(element);
			EnumMembers(element);
			SetBlock(element, header, EndBlock(Tokens.Enum));
			element.SetRange(GetRange(start, t));
			CloseContext();
		}
		/// <summary>
		/// The elements of an enumeration, one a line: "Name" or "Name = value".
		/// </summary>
		void EnumMembers(Enumeration enumeration)
		{
			while (true)
			{
				SkipLineEnds();
				if (la.Type == Tokens.EOF || la.Type == Tokens.EndToken)
					return;
				int start = _Index;
				List<AttributeSection> attributes = Attributes();
				if (IsIdentifier(la) || (la.Type != Tokens.LessThan && la.Type != Tokens.LineTerminator && Peek(1).Type == Tokens.EqualsSymbol))
				{
					Get();
					Token nameToken = t;
					EnumElement element = new EnumElement(nameToken.EscapedValue);
					element.NameRange = nameToken.Range;
					element.Visibility = MemberVisibility.Public;
					ApplyAttributes(element, attributes);
					if (Accept(Tokens.EqualsSymbol))
					{
						Expression value = Expression();
						if (value != null)
						{
							element.ValueExpression = value;
							element.Value = value.ToString();
						}
					}
					element.SetRange(GetRange(nameToken, t));
					AddNode(element);
				}
				EndStatement();
				SkipIfStuck(start);
			}
		}
		/// <summary>
		/// "Delegate Sub A(...)" or "Delegate Function B(Of T)(...) As T".
		/// </summary>
		void DelegateDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			Get();
			DelegateDefinition element = new Basic.DelegateDefinition();
			ApplyDeclarationParts(element, attributes, modifiers);
			bool isFunction = la.Type == Tokens.Function;
			if (!Accept(Tokens.Sub) && !Accept(Tokens.Function))
				_ErrorCount++;
			if (ExpectIdentifier())
			{
				element.Name = t.EscapedValue;
				element.NameRange = t.Range;
			}
			if (IsTypeParameterListStart())
				element.SetGenericModifier(TypeParameterList());
			FormalParameters(element);
			if (isFunction && Accept(Tokens.As))
			{
				Attributes();
				SetMemberType(element, TypeName());
			}
			else if (!isFunction)
				element.MemberType = "Void";
			element.SetRange(GetRange(start, t));
			AddNode(element);
			EndStatement();
		}
		#endregion

		#region Generics
		/// <summary>
		/// "(Of" after a declaration's name.
		/// </summary>
		bool IsTypeParameterListStart()
		{
			return la.Type == Tokens.ParenOpen && Peek(1).Type == Tokens.Of;
		}
		/// <summary>
		/// "(Of T, U As {IComparable, New})": the type parameters with their constraints.
		/// </summary>
		GenericModifier TypeParameterList()
		{
			Token start = la;
			Get();
			Get();
			TypeParameterCollection parameters = new TypeParameterCollection();
			while (la.Type != Tokens.ParenClose && !AtStatementEnd)
			{
				int parameterStart = _Index;
				Accept(Tokens.In);
				if (IsIdentifier(la))
				{
					Get();
					Token nameToken = t;
					TypeParameter parameter = new TypeParameter(t.EscapedValue, new TypeParameterConstraintCollection(), t.Range);
					parameter.NameRange = t.Range;
					if (Accept(Tokens.As))
					{
						if (Accept(Tokens.CurlyBraceOpen))
						{
							do
								TypeParameterConstraint(parameter, nameToken);
							while (Accept(Tokens.Comma));
							Expect(Tokens.CurlyBraceClose);
						}
						else
							TypeParameterConstraint(parameter, nameToken);
						parameter.SetRange(GetRange(nameToken, t));
					}
					parameters.Add(parameter);
				}
				if (!Accept(Tokens.Comma))
					break;
				SkipIfStuck(parameterStart);
			}
			Expect(Tokens.ParenClose);
			return new GenericModifier(parameters, GetRange(start, t));
		}
		/// <summary>
		/// One constraint: Class, Structure, New or a type.
		/// </summary>
		void TypeParameterConstraint(TypeParameter parameter, Token nameToken)
		{
			Token constraintStart = la;
			TypeParameterConstraint constraint = null;
			if (Accept(Tokens.Class))
				constraint = new ClassTypeParameterConstraint(t.Value, t.Range);
			else if (Accept(Tokens.Structure))
				constraint = new StructTypeParameterConstraint(t.Value, t.Range);
			else if (Accept(Tokens.New))
				constraint = new NewTypeParameterConstraint(t.Value, t.Range);
			else
			{
				TypeReferenceExpression type = TypeName();
				if (type == null)
				{
					_ErrorCount++;
					return;
				}
				constraint = new NamedTypeParameterConstraint(type);
				constraint.SetRange(type.Range);
			}
			parameter.AddDetailNode(constraint);
		}
		#endregion

		#region Members
		void MemberDeclaration(TypeDeclaration type, Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			switch (la.Type)
			{
				case Tokens.Sub:
				case Tokens.Function:
					MethodDeclaration(start, attributes, modifiers);
					return;
				case Tokens.Operator:
					OperatorDeclaration(start, attributes, modifiers);
					return;
				case Tokens.Property:
					PropertyDeclaration(start, attributes, modifiers);
					return;
				case Tokens.Event:
					EventDeclaration(start, attributes, modifiers, false);
					return;
				case Tokens.Custom:
					if (Peek(1).Type == Tokens.Event)
					{
						Get();
						EventDeclaration(start, attributes, modifiers, true);
						return;
					}
					break;
				case Tokens.Declare:
					DeclareDeclaration(start, attributes, modifiers);
					return;
				case Tokens.Const:
					Get();
					FieldDeclaration(start, attributes, modifiers, true);
					return;
			}
			if (modifiers.Count > 0 && IsIdentifier(la))
			{
				FieldDeclaration(start, attributes, modifiers, false);
				return;
			}
			_ErrorCount++;
			SkipToLineEnd();
		}
		void SetMemberType(Member member, TypeReferenceExpression memberType)
		{
			if (memberType == null)
				return;
			member.MemberTypeReference = memberType;
			member.TypeRange = memberType.Range;
		}
		/// <summary>
		/// "Dim a, b As Integer, c As String = "x"" or "Const A = 1": the fields of a type,
		/// with the declaration's attributes and modifiers.
		/// </summary>
		void FieldDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers, bool isConst)
		{
			List<Variable> fields = VariableDeclarators(start, isConst);
			foreach (Variable field in fields)
			{
				ApplyDeclarationParts(field, field == fields[0] ? attributes : null, modifiers);
				if (isConst)
					field.IsConst = true;
				AddNode(field);
			}
			EndStatement();
		}
		/// <summary>
		/// Sub and Function: "Sub A(...) Handles B.C", "Function F(Of T)(...) As T Implements
		/// I.F", with a body up to End Sub (End Function); an interface's and a MustOverride
		/// method have none. "Sub New" is a constructor.
		/// </summary>
		void MethodDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			Token keyword = la;
			Get();
			Method method = new Basic.Method();
			method.MethodKeyWordRange = keyword.Range;
			bool isFunction = keyword.Type == Tokens.Function;
			method.MethodType = isFunction ? MethodTypeEnum.Function : MethodTypeEnum.Void;
			if (Accept(Tokens.New))
			{
				method.Name = t.Value;
				method.NameRange = t.Range;
				method.MethodType = MethodTypeEnum.Constructor;
			}
			else if (ExpectIdentifier())
			{
				method.Name = t.EscapedValue;
				method.NameRange = t.Range;
			}
			ApplyDeclarationParts(method, attributes, modifiers);
			if (method.IsConstructor && method.IsStatic)
				method.MethodType = MethodTypeEnum.Constructor;
			if (IsTypeParameterListStart())
				method.SetGenericModifier(TypeParameterList());
			FormalParameters(method);
			if (isFunction)
				ReturnType(method);
			else
				method.MemberType = "Void";
			MethodClauses(method);
			SourceRange header = GetRange(start, t);
			method.SetRange(header);
			EndStatement();
			OpenContext(method);
			if (!(Context.Parent is Interface) && !method.IsAbstract)
			{
				Statements();
				SetBlock(method, header, EndBlock(keyword.Type));
				method.SetRange(GetRange(start, t));
			}
			CloseContext();
		}
		/// <summary>
		/// "As [attributes] Type" of a function, property or operator.
		/// </summary>
		void ReturnType(Member member)
		{
			if (!Accept(Tokens.As))
				return;
			Method method = member as Method;
			if (method != null)
				method.AsRange = t.Range;
			Attributes();
			SetMemberType(member, TypeName());
		}
		/// <summary>
		/// "Handles A.B, C.D" and "Implements I.M, J.N" after a method's signature.
		/// </summary>
		void MethodClauses(Member member)
		{
			while (la.Type == Tokens.Handles || la.Type == Tokens.Implements)
			{
				bool handles = la.Type == Tokens.Handles;
				Get();
				do
				{
					Expression expression = QualifiedNameExpression();
					if (expression == null)
						break;
					Method method = member as Method;
					if (handles && method != null)
					{
						method.AddHandlesExpression(expression);
						method.Handles.Add(expression.ToString());
					}
					else if (!handles)
					{
						member.IsExplicitInterfaceMember = true;
						member.AddImplementsExpression(expression);
					}
				}
				while (Accept(Tokens.Comma));
			}
		}
		/// <summary>
		/// "Operator +(a As T, b As T) As T", "Widening Operator CType(...) As U": a method named
		/// by its operator.
		/// </summary>
		void OperatorDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			Get();
			Method method = new Basic.Method();
			method.MethodKeyWordRange = t.Range;
			method.IsClassOperator = true;
			method.MethodType = MethodTypeEnum.Function;
			Token operatorToken = la;
			Get();
			method.Name = operatorToken.Value;
			method.NameRange = operatorToken.Range;
			foreach (Token modifier in modifiers)
			{
				if (modifier.Type == Tokens.Widening)
					method.IsImplicitCast = true;
				else if (modifier.Type == Tokens.Narrowing)
					method.IsExplicitCast = true;
			}
			ApplyDeclarationParts(method, attributes, modifiers);
			FormalParameters(method);
			ReturnType(method);
			method.OverloadsOperator = VBOperatorType(operatorToken, method.ParameterCount);
			SourceRange header = GetRange(start, t);
			method.SetRange(header);
			EndStatement();
			OpenContext(method);
			Statements();
			SetBlock(method, header, EndBlock(Tokens.Operator));
			method.SetRange(GetRange(start, t));
			CloseContext();
		}
		static OperatorType VBOperatorType(Token token, int parameterCount)
		{
			bool unary = parameterCount == 1;
			switch (token.Type)
			{
				case Tokens.Plus: return unary ? OperatorType.UnaryPlus : OperatorType.Addition;
				case Tokens.Minus: return unary ? OperatorType.UnaryNegation : OperatorType.Subtraction;
				case Tokens.Asterisk: return OperatorType.Multiply;
				case Tokens.Slash: return OperatorType.Division;
				case Tokens.Mod: return OperatorType.Modulus;
				case Tokens.And: return OperatorType.BitwiseAnd;
				case Tokens.Or: return OperatorType.BitwiseOr;
				case Tokens.Xor: return OperatorType.ExclusiveOr;
				case Tokens.Not: return OperatorType.LogicalNot;
				case Tokens.ShiftLeft: return OperatorType.LeftShift;
				case Tokens.ShiftRight: return OperatorType.RightShift;
				case Tokens.EqualsSymbol: return OperatorType.Equality;
				case Tokens.NotEquals: return OperatorType.Inequality;
				case Tokens.LessThan: return OperatorType.LessThan;
				case Tokens.GreaterThan: return OperatorType.GreaterThan;
				case Tokens.LessOrEqual: return OperatorType.LessThanOrEqual;
				case Tokens.GreaterOrEqual: return OperatorType.GreaterThanOrEqual;
			}
			return OperatorType.None;
		}
		/// <summary>
		/// "Property P(...) As T" with Get and Set blocks up to End Property; a ReadOnly,
		/// WriteOnly or MustOverride property of an interface has none, an auto-implemented one
		/// ("Property P As T = v") neither.
		/// </summary>
		void PropertyDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			Get();
			Property property = new Basic.Property();
			if (ExpectIdentifier())
			{
				property.Name = t.EscapedValue;
				property.NameRange = t.Range;
			}
			ApplyDeclarationParts(property, attributes, modifiers);
			if (la.Type == Tokens.ParenOpen)
				FormalParameters(property);
			ReturnType(property);
			if (Accept(Tokens.EqualsSymbol))
				Expression();
			MethodClauses(property);
			SourceRange header = GetRange(start, t);
			property.SetRange(header);
			EndStatement();
			OpenContext(property);
			if (!(Context.Parent is Interface) && !property.IsAbstract && IsAccessorNext(Tokens.Get, Tokens.Set))
			{
				Accessors(property, Tokens.Property);
				SetBlock(property, header, EndBlock(Tokens.Property));
				property.SetRange(GetRange(start, t));
			}
			CloseContext();
		}
		/// <summary>
		/// True when the next line holds an accessor (after its attributes and modifiers).
		/// </summary>
		bool IsAccessorNext(params int[] accessors)
		{
			int i = _Index;
			while (_Reader[i].Type == Tokens.LineTerminator || _Reader[i].Type == Tokens.Colon)
				i++;
			while (_Reader[i].Type == Tokens.LessThan)
			{
				while (_Reader[i].Type != Tokens.GreaterThan && _Reader[i].Type != Tokens.EOF)
					i++;
				i++;
				if (_Reader[i].Type == Tokens.LineTerminator)
					i++;
			}
			while (IsModifier(_Reader[i].Type))
				i++;
			foreach (int accessor in accessors)
				if (_Reader[i].Type == accessor)
					return true;
			return false;
		}
		/// <summary>
		/// The accessors of a property (Get, Set) or a custom event (AddHandler, RemoveHandler,
		/// RaiseEvent), each a node of the member, its body up to its End statement.
		/// </summary>
		void Accessors(Member member, int endKeyword)
		{
			while (true)
			{
				SkipLineEnds();
				if (la.Type == Tokens.EOF || IsEnd(endKeyword))
					return;
				int accessorStart = _Index;
				List<AttributeSection> attributes = Attributes();
				List<Token> modifiers = Modifiers();
				Token accessorToken = la;
				Accessor accessor = null;
				switch (la.Type)
				{
					case Tokens.Get: accessor = new Basic.Get(); break;
					case Tokens.Set: accessor = new Basic.Set(); break;
					case Tokens.AddHandler: accessor = new Basic.EventAdd(); break;
					case Tokens.RemoveHandler: accessor = new Basic.EventRemove(); break;
					case Tokens.RaiseEvent: accessor = new Basic.EventRaise(); break;
				}
				if (accessor == null || (la.Type == Tokens.EndToken))
				{
					_ErrorCount++;
					SkipToLineEnd();
					SkipIfStuck(accessorStart);
					continue;
				}
				Get();
				accessor.Name = accessorToken.Value;
				accessor.NameRange = accessorToken.Range;
				accessor.Visibility = member.Visibility;
				ApplyModifiers(accessor, modifiers);
				ApplyAttributes(accessor, attributes);
				if (la.Type == Tokens.ParenOpen)
					FormalParameters(accessor);
				Token accessorRangeStart = modifiers.Count > 0 ? modifiers[0] : accessorToken;
				SourceRange header = GetRange(accessorRangeStart, t);
				accessor.SetRange(header);
				EndStatement();
				OpenContext(accessor);
				Statements();
				SetBlock(accessor, header, EndBlock(accessorToken.Type));
				accessor.SetRange(GetRange(accessorRangeStart, t));
				CloseContext();
			}
		}
		/// <summary>
		/// "Event E(a As T)", "Event E As Handler Implements I.E" or a custom event with its
		/// AddHandler, RemoveHandler and RaiseEvent blocks up to End Event.
		/// </summary>
		void EventDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers, bool isCustom)
		{
			Get();
			Event element = new Basic.Event();
			if (ExpectIdentifier())
			{
				element.Name = t.EscapedValue;
				element.NameRange = t.Range;
			}
			ApplyDeclarationParts(element, attributes, modifiers);
			element.IsInterfaceEvent = Context is Interface;
			if (la.Type == Tokens.ParenOpen)
				FormalParameters(element);
			if (Accept(Tokens.As))
				SetMemberType(element, TypeName());
			MethodClauses(element);
			SourceRange header = GetRange(start, t);
			element.SetRange(header);
			EndStatement();
			OpenContext(element);
			if (isCustom)
			{
				Accessors(element, Tokens.Event);
				SetBlock(element, header, EndBlock(Tokens.Event));
				element.SetRange(GetRange(start, t));
			}
			CloseContext();
		}
		/// <summary>
		/// "Declare Auto Function F Lib "x.dll" Alias "G" (...) As T": an external method.
		/// </summary>
		void DeclareDeclaration(Token start, List<AttributeSection> attributes, List<Token> modifiers)
		{
			Get();
			Method method = new Basic.Method();
			method.IsExtern = true;
			method.SetExternRange(t.Range);
			if (Accept(Tokens.Ansi) || Accept(Tokens.Unicode) || Accept(Tokens.Auto))
				method.CharsetModifier = t.Value;
			bool isFunction = la.Type == Tokens.Function;
			if (Accept(Tokens.Sub) || Accept(Tokens.Function))
				method.MethodKeyWordRange = t.Range;
			else
				_ErrorCount++;
			method.MethodType = isFunction ? MethodTypeEnum.Function : MethodTypeEnum.Void;
			if (ExpectIdentifier())
			{
				method.Name = t.EscapedValue;
				method.NameRange = t.Range;
			}
			ApplyDeclarationParts(method, attributes, modifiers);
			if (Accept(Tokens.Lib) && Expect(Tokens.StringLiteral))
				method.Lib = StringValue(t.Value);
			if (Accept(Tokens.Alias) && Expect(Tokens.StringLiteral))
				method.Alias = StringValue(t.Value);
			FormalParameters(method);
			if (isFunction)
				ReturnType(method);
			else
				method.MemberType = "Void";
			method.SetRange(GetRange(start, t));
			AddNode(method);
			EndStatement();
		}
		/// <summary>
		/// The text of a string literal, without its quotes.
		/// </summary>
		static string StringValue(string literal)
		{
			if (literal.Length < 2)
				return String.Empty;
			return literal.Substring(1, literal.Length - 2).Replace("\"\"", "\"");
		}
		#endregion

		#region Variables
		/// <summary>
		/// "a, b As Integer, c(10) As String, d As New T(), e = 1" (the parser is after Dim, a
		/// modifier or Const): one variable each, linked in their declaration list. The names
		/// before an As take its type; one with an initializer is an initialized variable. The
		/// first one's range starts at start, the others' at their names; each ends with its
		/// type or initializer.
		/// </summary>
		List<Variable> VariableDeclarators(Token start, bool isConst)
		{
			List<Variable> result = new List<Variable>();
			List<Variable> untyped = new List<Variable>();
			Token elementStart = start;
			while (IsIdentifier(la))
			{
				Get();
				Token nameToken = t;
				LanguageElementCollection bounds = null;
				int rank = 0;
				if (la.Type == Tokens.ParenOpen)
					bounds = ArrayNameModifier(out rank);
				Accept(Tokens.Question);
				TypeReferenceExpression type = null;
				Expression initializer = null;
				bool asNew = false;
				if (Accept(Tokens.As))
				{
					if (la.Type == Tokens.New)
					{
						asNew = true;
						initializer = NewExpression();
						ObjectCreationExpression creation = initializer as ObjectCreationExpression;
						if (creation != null && creation.ObjectType != null)
							type = (TypeReferenceExpression)creation.ObjectType.Clone();
					}
					else
						type = TypeName();
				}
				if (!asNew && Accept(Tokens.EqualsSymbol))
					initializer = Expression();
				Variable variable;
				if (isConst)
					variable = new Const(nameToken.EscapedValue);
				else if (initializer != null)
					variable = new InitializedVariable(nameToken.EscapedValue);
				else
					variable = new Variable(nameToken.EscapedValue);
				variable.NameRange = nameToken.Range;
				if (bounds != null)
					foreach (LanguageElement modifier in bounds)
						variable.AddArrayNameModifier(modifier);
				if (type != null)
				{
					if (rank > 0)
						type = new TypeReferenceExpression(type, rank);
					SetVariableType(variable, type);
					foreach (Variable previous in untyped)
						SetVariableType(previous, (TypeReferenceExpression)type.Clone());
					untyped.Clear();
				}
				else if (initializer == null)
					untyped.Add(variable);
				InitializedVariable initialized = variable as InitializedVariable;
				if (initialized != null)
					initialized.Expression = initializer;
				if (result.Count > 0)
				{
					Variable previous = result[result.Count - 1];
					previous.SetNextVariable(variable);
					variable.SetPreviousVariable(previous);
					variable.SetAncestorVariable(result[0]);
				}
				variable.SetRange(GetRange(elementStart, t));
				result.Add(variable);
				if (la.Type != Tokens.Comma || !IsIdentifier(Peek(1)))
					break;
				Get();
				elementStart = la;
			}
			foreach (Variable variable in untyped)
				if (variable.MemberTypeReference == null)
					variable.MemberType = "Object";
			if (result.Count == 0)
			{
				_ErrorCount++;
				SkipToLineEnd();
			}
			return result;
		}
		void SetVariableType(BaseVariable variable, TypeReferenceExpression type)
		{
			SetMemberType(variable, type);
			variable.SetFullTypeName(FullTypeName(type.ToString()));
		}
		/// <summary>
		/// "(10)", "(,)", "(2, 3)" after a variable's name: its bounds, an array name modifier
		/// each parenthesized list; rank is the number of dimensions of the first (0 with none).
		/// </summary>
		LanguageElementCollection ArrayNameModifier(out int rank)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			rank = 0;
			while (la.Type == Tokens.ParenOpen)
			{
				Token open = la;
				Get();
				ExpressionCollection sizes = new ExpressionCollection();
				int dimensions = 1;
				while (la.Type != Tokens.ParenClose && !AtStatementEnd)
				{
					int start = _Index;
					if (la.Type != Tokens.Comma)
					{
						Expression bound = Expression();
						if (bound != null && Accept(Tokens.ToToken))
							bound = Expression();
						if (bound != null)
							sizes.Add(bound);
					}
					if (!Accept(Tokens.Comma))
						break;
					dimensions++;
					SkipIfStuck(start);
				}
				Expect(Tokens.ParenClose);
				ArrayNameModifier modifier = new ArrayNameModifier(dimensions, sizes);
				foreach (Expression size in sizes)
					modifier.AddDetailNode(size);
				modifier.SetRange(GetRange(open, t));
				result.Add(modifier);
				if (rank == 0)
					rank = dimensions;
			}
			return result;
		}
		#endregion

		#region Parameters
		/// <summary>
		/// "(ByVal a As T, Optional ByRef b As U = 1, ParamArray c() As V)": the parameters,
		/// added to the member with the range of the parentheses.
		/// </summary>
		void FormalParameters(MemberWithParameters member)
		{
			if (!Accept(Tokens.ParenOpen))
				return;
			Token openToken = t;
			while (la.Type != Tokens.ParenClose && !AtStatementEnd)
			{
				int start = _Index;
				Param parameter = FormalParameter();
				if (parameter != null)
					member.AddParameter(parameter);
				if (!Accept(Tokens.Comma))
					break;
				SkipIfStuck(start);
			}
			if (Expect(Tokens.ParenClose))
				member.SetParensRange(openToken.Range, t.Range);
		}
		/// <summary>
		/// "&lt;A&gt; Optional ByRef name() As T = value": a parameter from its first modifier (or
		/// its name) to its default value or type.
		/// </summary>
		Param FormalParameter()
		{
			List<AttributeSection> attributes = Attributes();
			Token start = la;
			ArgumentDirection direction = ArgumentDirection.In;
			bool isOptional = false;
			while (true)
			{
				if (la.Type == Tokens.ByRef)
					direction = ArgumentDirection.Ref;
				else if (la.Type == Tokens.ByVal)
				{
				}
				else if (la.Type == Tokens.ParamArray)
					direction = ArgumentDirection.ParamArray;
				else if (la.Type == Tokens.Optional)
					isOptional = true;
				else
					break;
				Get();
			}
			if (!ExpectIdentifier())
				return null;
			Param parameter = new Basic.Param();
			parameter.Name = t.EscapedValue;
			parameter.NameRange = t.Range;
			parameter.Direction = direction;
			int rank = 0;
			if (la.Type == Tokens.ParenOpen)
				ArrayNameModifier(out rank);
			Accept(Tokens.Question);
			if (Accept(Tokens.As))
			{
				TypeReferenceExpression type = TypeName();
				if (type != null)
				{
					if (rank > 0)
						type = new TypeReferenceExpression(type, rank);
					SetVariableType(parameter, type);
				}
			}
			else
				parameter.MemberType = "Object";
			if (Accept(Tokens.EqualsSymbol))
			{
				Expression value = Expression();
				if (value != null)
					parameter.DefaultValueExpression = value;
			}
			parameter.IsOptional = isOptional;
			ApplyAttributes(parameter, attributes);
			parameter.SetRange(GetRange(start, t));
			return parameter;
		}
		#endregion
	}
}
