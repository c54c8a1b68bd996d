using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A variable: a field (its parent is a type), a local, or a parameter. Its type is the
	/// member type; array name modifiers (the [] after a name) are detail nodes.
	/// </summary>
	[Serializable]
	public abstract class BaseVariable : Member, IBaseVariable
	{
		string _FullTypeName = String.Empty;
		/// <summary>
		/// Links the variable declared before this one in the same declaration; only a Variable
		/// keeps the link.
		/// </summary>
		public virtual void SetPreviousVariable(Variable variable)
		{
		}
		LanguageElementCollection _ArrayNameModifiers;
		bool _IsImplicit;
		bool _IsReturnedValue;
		bool _IsLiteral;
		bool _IsInitOnly;
		bool _HasType;
		string _ArrayModifier;
		TokenQueueBase _ArrayModifierQueue;
		TokenQueueBase _MemberTypeQueue;

		protected BaseVariable()
		{
			Visibility = MemberVisibility.Local;
		}
		protected BaseVariable(string name)
			: base(name)
		{
			Visibility = MemberVisibility.Local;
		}
		protected BaseVariable(string memberType, string name)
			: base(memberType, name)
		{
			Visibility = MemberVisibility.Local;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			BaseVariable variable = source as BaseVariable;
			if (variable == null)
				return;
			_FullTypeName = variable._FullTypeName;
			_IsImplicit = variable._IsImplicit;
			_IsReturnedValue = variable._IsReturnedValue;
			_IsLiteral = variable._IsLiteral;
			_IsInitOnly = variable._IsInitOnly;
			_HasType = variable._HasType;
			_ArrayModifier = variable._ArrayModifier;
			_ArrayModifierQueue = variable._ArrayModifierQueue;
			_MemberTypeQueue = variable._MemberTypeQueue;
			_ArrayNameModifiers = null;
			if (variable._ArrayNameModifiers != null)
				foreach (LanguageElement modifier in variable._ArrayNameModifiers)
					ArrayNameModifiers.Add(CloneDetail(variable, modifier, options));
		}

		#region As read from the source
		/// <summary>
		/// True when the declaration names its type ("As T").
		/// </summary>
		public bool HasType
		{
			get { return _HasType; }
			set { _HasType = value; }
		}
		/// <summary>
		/// The text of the array modifiers after the name ("(3)"), and their tokens.
		/// </summary>
		public string ArrayModifier
		{
			get { return _ArrayModifier; }
			set { _ArrayModifier = value; }
		}
		public TokenQueueBase ArrayModifierQueue
		{
			get { return _ArrayModifierQueue; }
			set { _ArrayModifierQueue = value; }
		}
		/// <summary>
		/// The tokens of the declared type.
		/// </summary>
		public TokenQueueBase MemberTypeQueue
		{
			get { return _MemberTypeQueue; }
			set { _MemberTypeQueue = value; }
		}
		#endregion

		#region Kind of variable
		/// <summary>
		/// A field: declared in a type.
		/// </summary>
		public override bool IsField
		{
			get { return !IsParameter && Parent is TypeDeclaration; }
		}
		public virtual bool IsParameter
		{
			get { return false; }
		}
		/// <summary>
		/// A local: declared in a method, accessor or statement, a parameter too.
		/// </summary>
		public bool IsLocal
		{
			get { return Parent != null && !(Parent is TypeDeclaration) && !(Parent is Namespace) && !(Parent is SourceFile); }
		}
		/// <summary>
		/// A variable the compiler declares: the result variable of a VB function, a query's
		/// range variable.
		/// </summary>
		/// <summary>
		/// For the loop variable of a foreach, the collection it iterates; else null.
		/// </summary>
		public Expression IterationExpression
		{
			get
			{
				ForEach loop = Parent as ForEach;
				return loop != null && loop.LoopVariable == this ? loop.Expression : null;
			}
		}
		public bool IsImplicit
		{
			get { return _IsImplicit; }
			set { _IsImplicit = value; }
		}
		/// <summary>
		/// The variable that holds the result of a VB function or property getter.
		/// </summary>
		public bool IsReturnedValue
		{
			get { return _IsReturnedValue; }
			set { _IsReturnedValue = value; }
		}
		/// <summary>
		/// A C++/CLI literal field.
		/// </summary>
		public bool IsLiteral
		{
			get { return _IsLiteral; }
			set { _IsLiteral = value; }
		}
		/// <summary>
		/// A C++/CLI initonly field.
		/// </summary>
		public bool IsInitOnly
		{
			get { return _IsInitOnly; }
			set { _IsInitOnly = value; }
		}
		public virtual bool IsAspxTag
		{
			get { return false; }
		}
		public virtual bool IsRunAtServer
		{
			get { return false; }
		}
		#endregion

		#region Type
		/// <summary>
		/// The namespace-qualified name of the variable's type, as the parser resolved it.
		/// </summary>
		public string FullTypeName
		{
			get { return String.IsNullOrEmpty(_FullTypeName) ? MemberType : _FullTypeName; }
		}
		public void SetFullTypeName(string fullTypeName)
		{
			_FullTypeName = fullTypeName == null ? String.Empty : fullTypeName;
		}
		public string GetTypeName()
		{
			return MemberType;
		}
		/// <summary>
		/// The array modifiers written after the name: int a[], Dim a() As Integer.
		/// </summary>
		public LanguageElementCollection ArrayNameModifiers
		{
			get
			{
				if (_ArrayNameModifiers == null)
					_ArrayNameModifiers = new LanguageElementCollection();
				return _ArrayNameModifiers;
			}
		}
		public bool HasArrayNameModifiers
		{
			get { return _ArrayNameModifiers != null && _ArrayNameModifiers.Count > 0; }
		}
		public void AddArrayNameModifier(LanguageElement modifier)
		{
			if (modifier == null)
				return;
			ArrayNameModifiers.Add(modifier);
			AddDetailNode(modifier);
		}
		#endregion

		#region References
		/// <summary>
		/// The element references in the variable's scope (the member of a parameter, the type of
		/// a field, the block of a local) that refer to it: references of its
		/// name that no nearer declaration of the same name hides, after the declaration for a
		/// local.
		/// </summary>
		public ArrayList References
		{
			get
			{
				ArrayList result = new ArrayList();
				LanguageElement scope = Parent;
				if (scope == null || String.IsNullOrEmpty(Name))
					return result;
				foreach (LanguageElement element in scope)
				{
					ElementReferenceExpression reference = element as ElementReferenceExpression;
					if (reference == null || reference.Name != Name)
						continue;
					if (reference.Qualifier != null && !(IsField && reference.Qualifier is ThisReferenceExpression))
						continue;
					if (IsLocal && reference.Range.Start < Range.Start)
						continue;
					if (IsHiddenAt(reference, scope))
						continue;
					result.Add(reference);
				}
				return result;
			}
		}
		/// <summary>
		/// True when another variable of the same name is declared between the reference and the
		/// scope: a parameter of an enclosing member or a local of an enclosing block, declared
		/// before the reference.
		/// </summary>
		bool IsHiddenAt(LanguageElement reference, LanguageElement scope)
		{
			for (LanguageElement parent = reference.Parent; parent != null && parent != scope.Parent; parent = parent.Parent)
			{
				for (int i = 0; i < parent.DetailNodeCount + parent.NodeCount; i++)
				{
					object node = i < parent.DetailNodeCount ? parent.DetailNodes[i] : parent.Nodes[i - parent.DetailNodeCount];
					BaseVariable variable = node as BaseVariable;
					if (variable == null || variable == this || variable.Name != Name)
						continue;
					if (variable.IsParameter || variable.Range.Start < reference.Range.Start)
						return true;
				}
				if (parent == scope)
					break;
			}
			return false;
		}
		#endregion

		IExpression IBaseVariable.NameQualifier
		{
			get { return NameQualifier; }
		}
	}

	/// <summary>
	/// A declared variable: a field or a local. Variables declared in one statement (int a, b;)
	/// are linked to each other.
	/// </summary>
	[Serializable]
	public class Variable : BaseVariable, IFieldElement, IVariableDeclarationStatement
	{
		Variable _PreviousVariable;
		Variable _NextVariable;
		Variable _AncestorVariable;
		Expression _BitFieldSize;
		LanguageElement _NodeLink;
		bool _IsAspxTag;
		bool _IsRunAtServer;
		bool _IsObjectCreationInit;
		bool _IsFixedSizeBuffer;
		bool _IsEvent;

		public Variable()
		{
		}
		public Variable(string name)
			: base(name)
		{
		}
		public Variable(string memberType, string name)
			: base(memberType, name)
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Variable variable = source as Variable;
			if (variable == null)
				return;
			_IsAspxTag = variable._IsAspxTag;
			_IsRunAtServer = variable._IsRunAtServer;
			_IsObjectCreationInit = variable._IsObjectCreationInit;
			_IsFixedSizeBuffer = variable._IsFixedSizeBuffer;
			_IsEvent = variable._IsEvent;
			_NodeLink = variable._NodeLink;
			_BitFieldSize = CloneDetail(variable, variable._BitFieldSize, options) as Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Variable result = new Variable();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Variable; }
		}
		public override int GetImageIndex()
		{
			return 19;
		}
		public override string ToString()
		{
			return Name;
		}

		#region Declaration list
		public Variable PreviousVariable
		{
			get { return _PreviousVariable; }
		}
		public Variable NextVariable
		{
			get { return _NextVariable; }
		}
		public override void SetPreviousVariable(Variable variable)
		{
			_PreviousVariable = variable;
		}
		public void SetNextVariable(BaseVariable variable)
		{
			_NextVariable = variable as Variable;
		}
		/// <summary>
		/// The first variable of the declaration that holds this one (C++ keeps the declarator
		/// that the others copy their type from).
		/// </summary>
		public void SetAncestorVariable(Variable variable)
		{
			_AncestorVariable = variable;
		}
		public Variable AncestorVariable
		{
			get { return _AncestorVariable; }
		}
		/// <summary>
		/// True when the variable is declared together with others: int a, b;
		/// </summary>
		public bool IsInDeclarationList
		{
			get { return _PreviousVariable != null || _NextVariable != null; }
		}
		/// <summary>
		/// True for a variable of a declaration list after the first: its modifiers are those
		/// written once, before the first.
		/// </summary>
		public bool InheritsModifiers
		{
			get { return _PreviousVariable != null; }
		}
		public bool IsStart
		{
			get { return _PreviousVariable == null && _NextVariable != null; }
		}
		public bool IsMiddle
		{
			get { return _PreviousVariable != null && _NextVariable != null; }
		}
		public bool IsEnd
		{
			get { return _PreviousVariable != null && _NextVariable == null; }
		}
		public Variable FirstVariable
		{
			get
			{
				Variable result = this;
				while (result._PreviousVariable != null && result._PreviousVariable != this)
					result = result._PreviousVariable;
				return result;
			}
		}
		public Variable LastVariable
		{
			get
			{
				Variable result = this;
				while (result._NextVariable != null && result._NextVariable != this)
					result = result._NextVariable;
				return result;
			}
		}
		/// <summary>
		/// The variables declared in the same statement, in order.
		/// </summary>
		public ArrayList GetDeclarationList()
		{
			ArrayList result = new ArrayList();
			for (Variable variable = FirstVariable; variable != null && !result.Contains(variable); variable = variable._NextVariable)
				result.Add(variable);
			return result;
		}
		/// <summary>
		/// The range to cut to delete the variable: the whole declaration, or for a variable of a
		/// declaration list its part of the list.
		/// </summary>
		public SourceRange GetCutRange()
		{
			if (!IsInDeclarationList)
				return Range;
			if (_NextVariable != null)
				return new SourceRange(NameRange.Start, _NextVariable.NameRange.Start);
			return new SourceRange(_PreviousVariable.Range.End, Range.End);
		}
		#endregion

		#region Fields
		public override bool IsConst
		{
			get { return this is Const || base.IsConst; }
			set { base.IsConst = value; }
		}
		/// <summary>
		/// A VB field declared with WithEvents, or a C++ event field.
		/// </summary>
		public bool IsEvent
		{
			get { return _IsEvent || IsWithEvents; }
			set { _IsEvent = value; }
		}
		public bool IsBitField
		{
			get { return _BitFieldSize != null; }
		}
		/// <summary>
		/// The width of a C++ bit field, or null.
		/// </summary>
		public Expression BitFieldSize
		{
			get { return _BitFieldSize; }
			set
			{
				if (_BitFieldSize != null)
					RemoveDetailNode(_BitFieldSize);
				_BitFieldSize = value;
				if (value != null)
					AddDetailNode(value);
			}
		}
		/// <summary>
		/// True when the variable is initialized by creating an object: Dim a As New Type.
		/// </summary>
		public bool IsObjectCreationInit
		{
			get { return _IsObjectCreationInit; }
			set { _IsObjectCreationInit = value; }
		}
		/// <summary>
		/// A fixed size buffer of an unsafe struct: fixed int a[4];
		/// </summary>
		public bool IsFixedSizeBuffer
		{
			get { return _IsFixedSizeBuffer; }
			set { _IsFixedSizeBuffer = value; }
		}
		/// <summary>
		/// A field that stands for a server control tag of an aspx page.
		/// </summary>
		public override bool IsAspxTag
		{
			get { return _IsAspxTag; }
		}
		public void SetIsAspxTag(bool isAspxTag)
		{
			_IsAspxTag = isAspxTag;
		}
		public override bool IsRunAtServer
		{
			get { return _IsRunAtServer; }
		}
		public void SetIsRunAtServer(bool isRunAtServer)
		{
			_IsRunAtServer = isRunAtServer;
		}
		/// <summary>
		/// The element the field stands for (the tag of an aspx field), or null.
		/// </summary>
		public LanguageElement NodeLink
		{
			get { return _NodeLink; }
			set { _NodeLink = value; }
		}
		public bool HasNodeLink
		{
			get { return _NodeLink != null; }
		}
		#endregion

		#region IFieldElement
		public virtual Expression GetInitializer()
		{
			return null;
		}
		IExpression IFieldElement.Expression
		{
			get { return GetInitializer(); }
		}
		IExpression IFieldElement.BitFieldSize
		{
			get { return _BitFieldSize; }
		}
		IElement IFieldElement.NodeLink
		{
			get { return _NodeLink; }
		}
		ICollection IHasArrayNameModifier.Modifiers
		{
			get { return ArrayNameModifiers; }
		}
		#endregion

		#region IVariableDeclarationStatement
		IExpression IVariableDeclarationStatement.Expression
		{
			get { return GetInitializer(); }
		}
		IExpression IVariableDeclarationStatement.BitFieldSize
		{
			get { return _BitFieldSize; }
		}
		bool IVariableDeclarationStatement.HasIterationExpression
		{
			get { return IterationExpression != null; }
		}
		IExpression IVariableDeclarationStatement.IterationExpression
		{
			get { return IterationExpression; }
		}
		#endregion
	}

	/// <summary>
	/// A variable declared with an initial value: int a = 5;
	/// </summary>
	[Serializable]
	public class InitializedVariable : Variable, InitializedValue
	{
		protected Expression _Expression;
		bool _IsShortInitialize;

		public InitializedVariable()
		{
		}
		public InitializedVariable(string name)
			: base(name)
		{
		}
		public InitializedVariable(string memberType, string name)
			: base(memberType, name)
		{
		}
		public InitializedVariable(string memberType, string name, Expression expression)
			: base(memberType, name)
		{
			Expression = expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			InitializedVariable variable = source as InitializedVariable;
			if (variable == null)
				return;
			_IsShortInitialize = variable._IsShortInitialize;
			_Expression = CloneDetail(variable, variable._Expression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			InitializedVariable result = new InitializedVariable();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.InitializedVariable; }
		}
		/// <summary>
		/// The initial value.
		/// </summary>
		public Expression Expression
		{
			get { return _Expression; }
			set
			{
				if (_Expression != null)
					RemoveDetailNode(_Expression);
				_Expression = value;
				if (value != null)
					AddDetailNode(value);
			}
		}
		public override Expression GetInitializer()
		{
			return _Expression;
		}
		/// <summary>
		/// True for the C++ short form of initialization: int a(5);
		/// </summary>
		public bool IsShortInitialize
		{
			get { return _IsShortInitialize; }
			set { _IsShortInitialize = value; }
		}
	}

	/// <summary>
	/// A constant: const int a = 5;
	/// </summary>
	[Serializable]
	public class Const : InitializedVariable, IConstElement
	{
		// A constant's specifiers say const, as a parsed one's do.
		public Const()
		{
			IsConst = true;
		}
		public Const(string name)
			: base(name)
		{
			IsConst = true;
		}
		public Const(string memberType, string name)
			: base(memberType, name)
		{
			IsConst = true;
		}
		public Const(string memberType, string name, Expression value)
			: base(memberType, name, value)
		{
			IsConst = true;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Const result = new Const();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Const; }
		}
		public override int GetImageIndex()
		{
			return 62;
		}
		/// <summary>
		/// The constant's value.
		/// </summary>
		public Expression Value
		{
			get { return Expression; }
			set { Expression = value; }
		}
		/// <summary>
		/// A constant is static.
		/// </summary>
		public override bool IsStatic
		{
			get { return true; }
			set { base.IsStatic = value; }
		}
	}

	public interface IConstElement : IFieldElement
	{
	}

	/// <summary>
	/// A variable whose type the compiler infers from its initial value: var a = 5; Dim a = 5.
	/// </summary>
	[Serializable]
	public class ImplicitVariable : InitializedVariable, IImplicitVariable
	{
		public ImplicitVariable()
		{
		}
		public ImplicitVariable(string name)
			: base(String.Empty, name)
		{
		}
		public ImplicitVariable(string name, Expression expression)
			: base(String.Empty, name, expression)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ImplicitVariable result = new ImplicitVariable();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ImplicitVariable; }
		}
	}

	public interface IImplicitVariable : IElement
	{
	}
}

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A parameter of a method, property, event, delegate or lambda.
	/// </summary>
	[Serializable]
	public class Param : BaseVariable, IParameterElement
	{
		ArgumentDirection _Direction = ArgumentDirection.In;
		bool _IsOptional;
		string _DefaultValue = String.Empty;
		Expression _DefaultValueExpression;

		public Param()
		{
			Visibility = MemberVisibility.Param;
		}
		public Param(string name)
			: base(name)
		{
			Visibility = MemberVisibility.Param;
		}
		public Param(string memberType, string name)
			: base(memberType, name)
		{
			Visibility = MemberVisibility.Param;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Param param = source as Param;
			if (param == null)
				return;
			_Direction = param._Direction;
			_IsOptional = param._IsOptional;
			_DefaultValue = param._DefaultValue;
			_DefaultValueExpression = CloneDetail(param, param._DefaultValueExpression, options) as Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Param result = new Param();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Parameter; }
		}
		public override int GetImageIndex()
		{
			return 66;
		}
		public override string ToString()
		{
			return Name;
		}
		public override bool IsParameter
		{
			get { return true; }
		}

		/// <summary>
		/// The parameter's type as written.
		/// </summary>
		public string ParamType
		{
			get { return MemberType; }
			set { MemberType = value; }
		}
		public ArgumentDirection Direction
		{
			get { return _Direction; }
			set { _Direction = value; }
		}
		public bool IsOutParam
		{
			get { return _Direction == ArgumentDirection.Out; }
		}
		/// <summary>
		/// A parameter passed by reference: ref (C#) or ByRef (VB).
		/// </summary>
		public bool IsReferenceParam
		{
			get { return _Direction == ArgumentDirection.Ref || _Direction == ArgumentDirection.InOut; }
		}
		public bool IsParamArray
		{
			get { return _Direction == ArgumentDirection.ParamArray; }
		}
		/// <summary>
		/// A parameter with a default value: Optional (VB), or = value.
		/// </summary>
		public bool IsOptional
		{
			get { return _IsOptional || _DefaultValueExpression != null; }
			set { _IsOptional = value; }
		}
		/// <summary>
		/// The default value as written, or an empty string.
		/// </summary>
		public string DefaultValue
		{
			get
			{
				if (String.IsNullOrEmpty(_DefaultValue) && _DefaultValueExpression != null)
					return _DefaultValueExpression.ToString();
				return _DefaultValue;
			}
			set { _DefaultValue = value == null ? String.Empty : value; }
		}
		public Expression DefaultValueExpression
		{
			get { return _DefaultValueExpression; }
			set
			{
				if (_DefaultValueExpression != null)
					RemoveDetailNode(_DefaultValueExpression);
				_DefaultValueExpression = value;
				if (value != null)
					AddDetailNode(value);
			}
		}
		/// <summary>
		/// The method that declares the parameter, or null.
		/// </summary>
		public Method GetParentMethod()
		{
			return Parent as Method;
		}
		void IParameterModifier.SetType(ITypeReferenceExpression type)
		{
			MemberTypeReference = type as TypeReferenceExpression;
		}
	}

	/// <summary>
	/// The first parameter of an extension method, marked with this: static void M(this T a).
	/// </summary>
	[Serializable]
	public class ExtensionMethodParam : Param, IExtensionMethodParam
	{
		public ExtensionMethodParam()
		{
		}
		public ExtensionMethodParam(string memberType, string name)
			: base(memberType, name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ExtensionMethodParam result = new ExtensionMethodParam();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ExtensionMethodParam; }
		}
	}

	public interface IExtensionMethodParam : IParameterElement
	{
	}
}
