using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace TelraTro.VariableParametrs
{
	/// <summary>
	/// What a const or volatile qualifier makes of a declared type.
	/// </summary>
	public enum CppDeclaratorType
	{
		Variable,
		Const,
		Volatile,
		ConstVolatile,
		Function
	}

	/// <summary>
	/// What the parser gathers about one declaration while it reads it: the tokens of its
	/// specifiers (static, virtual, inline, typedef, ...), their range (RangePrefix) and the
	/// declarator's (RangeVariable), the name and its pointer, array and function parts
	/// (NestedList), the parameters of a function, its qualifiers, calling convention, overrides
	/// and attributes. One declarator serves the declarations of one statement, in turn.
	/// </summary>
	public class CppDeclarator
	{
		ArrayList _NestedList = new ArrayList();
		ArrayList _OverrideList = new ArrayList();
		bool _ParseWithoutVarName;

		public Token AbstractToken, AutoToken, CallingToken, ExplicitToken, FriendToken, InlineToken, MutableToken, NewToken;
		public Token OverrideToken, RegisterToken, SealedToken, StaticToken, TypeDefToken, VirtualToken;
		public LanguageElementCollection Attributes;
		public LanguageElementCollection ParameterCollection;
		public TypeReferenceExpressionCollection ExceptionSpecification;
		public ArrayList FunctionPointerModifiers;
		public ConstVolatileQualifier ConstVolatileQualifier;
		public CallingConventionSpecifier CallingSpecifier;
		public CppDeclaratorType ForwardBaseType, BackwardBaseType;
		public SourceRange BackwardBaseTypeRange, ConstRange, ParamOpenRange, ParamCloseRange, RangePrefix, RangeVariable;
		public bool HasType, IsFunction, IsFunctionPointer, IsMemberFunctionConst, IsNullBody, IsOverriding, IsPostfix, IsPrefix, IsShortInitializer;
		public string FullName = String.Empty;
		public string SecondNameType = String.Empty;

		public bool IsAuto
		{
			get { return AutoToken != null; }
		}
		public bool IsMutable
		{
			get { return MutableToken != null; }
		}
		public bool IsRegister
		{
			get { return RegisterToken != null; }
		}
		public bool IsStatic
		{
			get { return StaticToken != null; }
		}
		/// <summary>
		/// Function for a function's declarator, else Variable.
		/// </summary>
		public CppDeclaratorType Variable
		{
			get { return IsFunction ? CppDeclaratorType.Function : CppDeclaratorType.Variable; }
		}
		/// <summary>
		/// True where the declarator names nothing (a type alone); its name is not read then.
		/// </summary>
		public bool ParseWithoutVarName
		{
			get { return _ParseWithoutVarName; }
			set { _ParseWithoutVarName = value; }
		}
		/// <summary>
		/// The pointer, reference, array and function parts of the declarator, outermost first.
		/// </summary>
		public ArrayList NestedList
		{
			get { return _NestedList; }
		}
		public ArrayList OverrideList
		{
			get { return _OverrideList; }
		}
		public void ResetNestedList()
		{
			_NestedList = new ArrayList();
		}
	}

	/// <summary>
	/// One pointer, reference, handle or array part of a declarator ("*", "&amp;", "^", "%", "C::*", "[n]"):
	/// the kind of reference it makes (TypeValue), its qualifiers (MemberType), whether it is a
	/// managed one, its garbage-collection kind, the class of a pointer to member (BasedTarget)
	/// and its range.
	/// </summary>
	public class PostfixDeclarator
	{
		public TypeReferenceExpression BasedTarget;
		public GCReferenceType GCType;
		public bool IsManaged;
		public CppDeclaratorType MemberType;
		public SourceRange RangeValue;
		public TypeReferenceType TypeValue;
		/// <summary>
		/// For an array part, its rank and its size (null when the brackets hold none).
		/// </summary>
		public int Rank;
		public Expression Size;
	}
}
