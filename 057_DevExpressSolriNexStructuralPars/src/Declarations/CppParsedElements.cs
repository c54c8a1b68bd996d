using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// How an inline assembler block is written: "__asm", the older "_asm", or the string of a
	/// file-scope asm("...") declaration.
	/// </summary>
	public enum AssemblerStatementType
	{
		Underscore,
		Msvc,
		UnsafeAssemblerCode
	}

	/// <summary>
	/// An inline assembler block or line: its text, which is not C++, as it stands.
	/// </summary>
	public class AssemblerStatement : Statement
	{
		string _AssemblerCode = String.Empty;
		AssemblerStatementType _StatementType;

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AssemblerStatement; }
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AssemblerStatement result = new AssemblerStatement();
			result.CloneDataFrom(this, options);
			result._AssemblerCode = _AssemblerCode;
			result._StatementType = _StatementType;
			return result;
		}
		public string AssemblerCode
		{
			get { return _AssemblerCode; }
			set { _AssemblerCode = value == null ? String.Empty : value; }
		}
		public AssemblerStatementType StatementType
		{
			get { return _StatementType; }
			set { _StatementType = value; }
		}
	}

	/// <summary>
	/// A structured exception handler's "__except (filter) { ... }": the filter expression (a
	/// detail node) and the block.
	/// </summary>
	public class Except : ParentingStatement
	{
		Expression _ExceptionExpression;

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Except; }
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Except result = new Except();
			result.CloneDataFrom(this, options);
			if (_ExceptionExpression != null && result.DetailNodes.Count > 0)
				result._ExceptionExpression = result.DetailNodes[0] as Expression;
			return result;
		}
		public Expression ExceptionExpression
		{
			get { return _ExceptionExpression; }
			set { _ExceptionExpression = value; }
		}
	}

	/// <summary>
	/// "using N::name;": the name a declaration brings into scope.
	/// </summary>
	public class UsingDeclaration : CodeElement
	{
		Expression _Reference;

		public UsingDeclaration()
		{
		}
		public UsingDeclaration(Expression reference)
		{
			_Reference = reference;
			if (reference != null)
			{
				AddDetailNode(reference);
				Name = reference.ToString();
			}
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.UsingDeclaration; }
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			UsingDeclaration result = new UsingDeclaration();
			result.CloneDataFrom(this, options);
			if (_Reference != null && result.DetailNodes.Count > 0)
				result._Reference = result.DetailNodes[0] as Expression;
			return result;
		}
		public Expression Reference
		{
			get { return _Reference; }
		}
	}

	/// <summary>
	/// An access declaration in a class, "Base::member;": the member (a qualified type
	/// reference, a detail node) and the access it gets there.
	/// </summary>
	public class AccessDeclaration : CodeElement
	{
		TypeReferenceExpression _Member;
		MemberVisibility _Visibility;

		public AccessDeclaration()
		{
		}
		public AccessDeclaration(TypeReferenceExpression member)
		{
			_Member = member;
			if (member != null)
			{
				AddDetailNode(member);
				Name = member.Name;
			}
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AccessDeclaration; }
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AccessDeclaration result = new AccessDeclaration();
			result.CloneDataFrom(this, options);
			result._Visibility = _Visibility;
			if (_Member != null && result.DetailNodes.Count > 0)
				result._Member = result.DetailNodes[0] as TypeReferenceExpression;
			return result;
		}
		public TypeReferenceExpression Member
		{
			get { return _Member; }
		}
		public MemberVisibility Visibility
		{
			get { return _Visibility; }
			set { _Visibility = value; }
		}
	}

	/// <summary>
	/// The "template" keyword that marks a dependent name as a template ("p->template f&lt;T&gt;()");
	/// the name it marks is its source.
	/// </summary>
	public class TemplateExpression : Expression
	{
		Expression _Source;

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TemplateExpression; }
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TemplateExpression result = new TemplateExpression();
			result.CloneDataFrom(this, options);
			if (_Source != null && result.DetailNodes.Count > 0)
				result._Source = result.DetailNodes[0] as Expression;
			return result;
		}
		public Expression Source
		{
			get { return _Source; }
			set
			{
				_Source = value;
				if (value != null)
					AddDetailNode(value);
			}
		}
	}

	/// <summary>
	/// A generic type parameter declared with "class" (C++/CLI: generic &lt;class T&gt;).
	/// </summary>
	public class ClassTypeParameter : TypeParameter
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ClassTypeParameter; }
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ClassTypeParameter result = new ClassTypeParameter();
			result.CloneDataFrom(this, options);
			return result;
		}
	}

	/// <summary>
	/// A generic type parameter declared with "typename".
	/// </summary>
	public class TypenameTypeParameter : TypeParameter
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypenameTypeParameter; }
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TypenameTypeParameter result = new TypenameTypeParameter();
			result.CloneDataFrom(this, options);
			return result;
		}
	}

	/// <summary>
	/// The constraint "where T : value class".
	/// </summary>
	public class ValueClassTypeParameterConstraint : TypeParameterConstraint
	{
		protected ValueClassTypeParameterConstraint()
		{
		}
		public ValueClassTypeParameterConstraint(string name, SourceRange range)
			: base(name, range)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ValueClassTypeParameterConstraint result = new ValueClassTypeParameterConstraint();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ValueClassTypeParameterConstraint; }
		}
	}

	/// <summary>
	/// The constraint "where T : value struct".
	/// </summary>
	public class ValueStructTypeParameterConstraint : TypeParameterConstraint
	{
		protected ValueStructTypeParameterConstraint()
		{
		}
		public ValueStructTypeParameterConstraint(string name, SourceRange range)
			: base(name, range)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ValueStructTypeParameterConstraint result = new ValueStructTypeParameterConstraint();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ValueStructTypeParameterConstraint; }
		}
	}
}
