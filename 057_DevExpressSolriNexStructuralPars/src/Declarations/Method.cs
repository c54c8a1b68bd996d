using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A method: a function, a procedure, a constructor, a destructor or finalizer, an operator.
	/// Its statements are its nodes; its parameters, generic modifier, return type reference and
	/// constructor initializer are detail nodes.
	/// </summary>
	[Serializable]
	public partial class Method : MemberWithParameters, IMethodElement, IHasParens
	{
		MethodTypeEnum _MethodType = MethodTypeEnum.Void;
		MethodFlags _MethodFlags;
		protected SourceRange _MethodKeyWordRange;
		protected SourceRange _AsRange;
		ExpressionCollection _HandlesExpressions;
		StringCollection _Handles;
		BaseVariable _ImplicitVariable;
		OperatorType _OverloadsOperator;
		string _Lib = String.Empty;
		string _Alias = String.Empty;
		string _CharsetModifier = String.Empty;
		bool _IsMemberFunctionConst;
		bool _GenerateCodeBlock = true;
		bool _MethodHasTryBlock;
		CallingConventionSpecifier _CallingConvention;

		public Method()
		{
		}
		public Method(string name)
			: base(name)
		{
		}
		public Method(string memberType, string name)
			: base(memberType, name)
		{
			_MethodType = String.IsNullOrEmpty(memberType) || memberType == "void" ? MethodTypeEnum.Void : MethodTypeEnum.Function;
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Method method = source as Method;
			if (method == null)
				return;
			_MethodType = method._MethodType;
			_MethodFlags = method._MethodFlags;
			_MethodKeyWordRange = method._MethodKeyWordRange;
			_AsRange = method._AsRange;
			_OverloadsOperator = method._OverloadsOperator;
			_Lib = method._Lib;
			_Alias = method._Alias;
			_CharsetModifier = method._CharsetModifier;
			_IsMemberFunctionConst = method._IsMemberFunctionConst;
			_GenerateCodeBlock = method._GenerateCodeBlock;
			_MethodHasTryBlock = method._MethodHasTryBlock;
			_CallingConvention = method._CallingConvention;
			if (method._Handles != null)
				foreach (string handles in method._Handles)
					Handles.Add(handles);
			if (method._HandlesExpressions != null)
				foreach (Expression expression in method._HandlesExpressions)
					AddHandlesExpression(CloneDetail(method, expression, options) as Expression);
			if (method._ImplicitVariable != null)
			{
				_ImplicitVariable = (BaseVariable)method._ImplicitVariable.Clone(options);
				_ImplicitVariable.SetParent(this);
			}
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Method result = new Method();
			result.CloneDataFrom(this, options);
			return result;
		}

		#region Description
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Method; }
		}
		public override int GetImageIndex()
		{
			return 30;
		}
		public MethodTypeEnum MethodType
		{
			get { return _MethodType; }
			set { _MethodType = value; }
		}
		public bool IsConstructor
		{
			get { return _MethodType == MethodTypeEnum.Constructor; }
			set
			{
				if (value)
					_MethodType = MethodTypeEnum.Constructor;
				else if (_MethodType == MethodTypeEnum.Constructor)
					_MethodType = MethodTypeEnum.Void;
			}
		}
		public bool IsDestructor
		{
			get { return _MethodType == MethodTypeEnum.Destructor; }
			set
			{
				if (value)
					_MethodType = MethodTypeEnum.Destructor;
				else if (_MethodType == MethodTypeEnum.Destructor)
					_MethodType = MethodTypeEnum.Void;
			}
		}
		public bool IsFinalizer
		{
			get { return _MethodType == MethodTypeEnum.Finalizer; }
			set
			{
				if (value)
					_MethodType = MethodTypeEnum.Finalizer;
				else if (_MethodType == MethodTypeEnum.Finalizer)
					_MethodType = MethodTypeEnum.Void;
			}
		}
		/// <summary>
		/// A static constructor.
		/// </summary>
		public bool IsTypeInitializer
		{
			get { return IsConstructor && IsStatic; }
		}
		public override string ToString()
		{
			return Signature;
		}
		#endregion

		#region Operators
		bool HasFlag(MethodFlags flag)
		{
			return (_MethodFlags & flag) == flag;
		}
		void SetFlag(MethodFlags flag, bool value)
		{
			if (value)
				_MethodFlags |= flag;
			else
				_MethodFlags &= ~flag;
		}
		public bool IsClassOperator
		{
			get { return HasFlag(MethodFlags.IsClassOperator); }
			set { SetFlag(MethodFlags.IsClassOperator, value); }
		}
		public bool IsImplicitCast
		{
			get { return HasFlag(MethodFlags.IsImplicitCast); }
			set { SetFlag(MethodFlags.IsImplicitCast, value); }
		}
		public bool IsExplicitCast
		{
			get { return HasFlag(MethodFlags.IsExplicitCast); }
			set { SetFlag(MethodFlags.IsExplicitCast, value); }
		}
		/// <summary>
		/// The operator an operator method overloads.
		/// </summary>
		public OperatorType OverloadsOperator
		{
			get { return _OverloadsOperator; }
			set { _OverloadsOperator = value; }
		}
		#endregion

		#region Ranges
		/// <summary>
		/// The range of the keyword that declares the method (Sub, Function, Operator).
		/// </summary>
		public SourceRange MethodKeyWordRange
		{
			get { return _MethodKeyWordRange; }
			set { _MethodKeyWordRange = value; }
		}
		/// <summary>
		/// The range of VB's As keyword before the return type.
		/// </summary>
		public SourceRange AsRange
		{
			get { return _AsRange; }
			set { _AsRange = value; }
		}
		#endregion

		#region Handles
		/// <summary>
		/// The events the method handles (VB's Handles clause), as expressions.
		/// </summary>
		public ExpressionCollection HandlesExpressions
		{
			get
			{
				if (_HandlesExpressions == null)
					_HandlesExpressions = new ExpressionCollection();
				return _HandlesExpressions;
			}
		}
		/// <summary>
		/// The events the method handles, as written.
		/// </summary>
		public StringCollection Handles
		{
			get
			{
				if (_Handles == null)
					_Handles = new StringCollection();
				return _Handles;
			}
		}
		public void AddHandlesExpression(Expression expression)
		{
			if (expression == null)
				return;
			HandlesExpressions.Add(expression);
			AddDetailNode(expression);
		}
		IExpressionCollection IMethodElement.HandlesExpressions
		{
			get { return HandlesExpressions; }
		}
		IExpressionCollection IMethodElement.ImplementsExpressions
		{
			get { return ImplementsExpressions; }
		}
		#endregion

		#region Implicit variable
		/// <summary>
		/// The variable that holds a VB function's result under the function's name.
		/// </summary>
		public BaseVariable ImplicitVariable
		{
			get { return _ImplicitVariable; }
			set
			{
				_ImplicitVariable = value;
				if (value != null)
					value.SetParent(this);
			}
		}
		public bool HasImplicitVariable
		{
			get { return _ImplicitVariable != null; }
		}
		IBaseVariable IMethodElement.ImplicitVariable
		{
			get { return _ImplicitVariable; }
		}
		#endregion

		#region Kinds of method
		bool HasAttribute(string name)
		{
			foreach (object item in Attributes)
			{
				Attribute attribute = item as Attribute;
				if (attribute == null)
					continue;
				string attributeName = attribute.Name;
				int dot = attributeName.LastIndexOf('.');
				if (dot >= 0)
					attributeName = attributeName.Substring(dot + 1);
				if (String.Compare(attributeName, name, StringComparison.OrdinalIgnoreCase) == 0
					|| String.Compare(attributeName, name + "Attribute", StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			return false;
		}
		/// <summary>
		/// A static method whose first parameter is marked with this (C#), or that carries the
		/// Extension attribute (VB).
		/// </summary>
		public bool IsExtensionMethod()
		{
			if (ParameterCount == 0)
				return false;
			if (Parameters[0] is ExtensionMethodParam && IsStatic)
				return true;
			return HasAttribute("Extension");
		}
		/// <summary>
		/// The static Main method, the program's entry point.
		/// </summary>
		public bool IsMainProcedure()
		{
			return IsStatic && String.Compare(Name, "Main", StringComparison.OrdinalIgnoreCase) == 0;
		}
		/// <summary>
		/// The designer's InitializeComponent method.
		/// </summary>
		public bool IsInitializeComponent()
		{
			return ParameterCount == 0 && String.Compare(Name, "InitializeComponent", StringComparison.OrdinalIgnoreCase) == 0;
		}
		/// <summary>
		/// True when the method has any of the given characteristics.
		/// </summary>
		public bool HasCharacteristics(MethodCharacteristics characteristics)
		{
			return (GetCharacteristics() & characteristics) != 0;
		}
		MethodCharacteristics GetCharacteristics()
		{
			MethodCharacteristics result = MethodCharacteristics.None;
			if (IsAbstract)
				result |= MethodCharacteristics.VirtualAbstract;
			else if (IsOverride)
				result |= IsSealed ? MethodCharacteristics.VirtualSealed | MethodCharacteristics.VirtualOverride : MethodCharacteristics.VirtualOverride;
			else if (IsVirtual)
				result |= MethodCharacteristics.VirtualStandard;
			if (IsNew)
				result |= MethodCharacteristics.VirtualNewSlot;
			if (IsExtern)
				result |= MethodCharacteristics.Extern;
			if (IsPartial)
				result |= MethodCharacteristics.Partial;
			if (IsExtensionMethod())
				result |= MethodCharacteristics.Extension;
			if (ParameterCount > 0)
			{
				result |= MethodCharacteristics.HasParameters;
				IParameterElement last = Parameters[ParameterCount - 1] as IParameterElement;
				if (last != null && last.IsParamArray)
					result |= MethodCharacteristics.VariableArguments;
			}
			if (IsExplicitInterfaceMember)
				result |= MethodCharacteristics.ExplicitImplementation;
			if (SourceModelUtils.IsEventHandler(this))
				result |= MethodCharacteristics.EventHandler;
			if (MethodType == MethodTypeEnum.Property)
				result |= MethodCharacteristics.Property;
			if (MethodType == MethodTypeEnum.Event)
				result |= MethodCharacteristics.Event;
			if (IsImplicitCast)
				result |= MethodCharacteristics.Implicit;
			if (IsExplicitCast)
				result |= MethodCharacteristics.Explicit;
			if (IsImplicitCast || IsExplicitCast || OverloadsOperator != OperatorType.None)
				result |= MethodCharacteristics.Operator;
			return result;
		}
		public bool IsEventHandler()
		{
			return SourceModelUtils.IsEventHandler(this);
		}
		public bool HasDllImportAttribute
		{
			get { return HasAttribute("DllImport"); }
		}
		public bool IsWebMethod
		{
			get { return HasAttribute("WebMethod"); }
		}
		#endregion

		#region External methods and C++
		/// <summary>
		/// The library of a VB Declare statement.
		/// </summary>
		public string Lib
		{
			get { return _Lib; }
			set { _Lib = value == null ? String.Empty : value; }
		}
		public string Alias
		{
			get { return _Alias; }
			set { _Alias = value == null ? String.Empty : value; }
		}
		/// <summary>
		/// Ansi, Unicode or Auto of a VB Declare statement.
		/// </summary>
		public string CharsetModifier
		{
			get { return _CharsetModifier; }
			set { _CharsetModifier = value == null ? String.Empty : value; }
		}
		/// <summary>
		/// A C++ const member function.
		/// </summary>
		public bool IsMemberFunctionConst
		{
			get { return _IsMemberFunctionConst; }
			set { _IsMemberFunctionConst = value; }
		}
		/// <summary>
		/// The C++ calling convention written with the function (__stdcall, __cdecl, ...).
		/// </summary>
		public CallingConventionSpecifier CallingConvention
		{
			get { return _CallingConvention; }
			set { _CallingConvention = value; }
		}
		/// <summary>
		/// False when the code generator writes the declaration only.
		/// </summary>
		public bool GenerateCodeBlock
		{
			get { return _GenerateCodeBlock; }
			set { _GenerateCodeBlock = value; }
		}
		/// <summary>
		/// A C++ function-try-block.
		/// </summary>
		public bool MethodHasTryBlock
		{
			get { return _MethodHasTryBlock; }
			set { _MethodHasTryBlock = value; }
		}
		#endregion

		#region Constructor initializer
		/// <summary>
		/// The base(...) or this(...) call of a constructor, or null.
		/// </summary>
		public ConstructorInitializer Initializer
		{
			get
			{
				for (int i = 0; i < NodeCount; i++)
					if (Nodes[i] is ConstructorInitializer)
						return (ConstructorInitializer)Nodes[i];
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is ConstructorInitializer)
						return (ConstructorInitializer)DetailNodes[i];
				return null;
			}
		}
		public bool HasInitializer
		{
			get { return Initializer != null; }
		}
		#endregion

		/// <summary>
		/// A new method like this one, its body included (a copy to build another member from).
		/// </summary>
		public Method CreateMethod()
		{
			return (Method)Clone();
		}
		/// <summary>
		/// A prototype of the method: its signature without the body.
		/// </summary>
		public MethodPrototype CreateMethodPrototype()
		{
			MethodPrototype result = new MethodPrototype(MemberType, Name);
			result.MethodType = _MethodType;
			result.Visibility = Visibility;
			result.IsDefaultVisibility = IsDefaultVisibility;
			result.SetAccessSpecifiers(AccessSpecifiers.Clone());
			result.IsMemberFunctionConst = _IsMemberFunctionConst;
			result.CharsetModifier = _CharsetModifier;
			if (MemberTypeReference != null)
				result.MemberTypeReference = (TypeReferenceExpression)MemberTypeReference.Clone();
			if (GenericModifier != null)
				result.SetGenericModifier((GenericModifier)GenericModifier.Clone());
			for (int i = 0; i < ParameterCount; i++)
			{
				Param parameter = Parameters[i] as Param;
				if (parameter != null)
					result.AddParameter((Param)parameter.Clone());
			}
			return result;
		}
	}

	/// <summary>
	/// A method declared without a body: a C++ prototype, a method of a delegate.
	/// </summary>
	[Serializable]
	public class MethodPrototype : Method, IMethodPrototypeElement
	{
		public MethodPrototype()
		{
		}
		public MethodPrototype(string name)
			: base(name)
		{
		}
		public MethodPrototype(string memberType, string name)
			: base(memberType, name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			MethodPrototype result = new MethodPrototype();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.MethodPrototype; }
		}
		public override bool HasDelimitedBlock
		{
			get { return false; }
		}
	}

	public interface IMethodPrototypeElement : IMethodElement
	{
	}

	/// <summary>
	/// The calling conventions of C++ functions.
	/// </summary>
	public enum CallingConventionSpecifier
	{
		None,
		Cdecl,
		Clrcall,
		Stdcall,
		Fastcall,
		Thiscall,
		Vectorcall,
		Pascal,
		Fortran,
		Syscall,
		Far,
		Near,
		Export
	}
}

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The call of another constructor that a constructor starts with: : base(...), : this(...),
	/// or in C++ a member initializer. The target (a C++ member) is the first node; the arguments
	/// are the detail nodes.
	/// </summary>
	[Serializable]
	public class ConstructorInitializer : CodeElement, IConstructorInitializerElement, IHasArguments
	{
		InitializerTarget _Target = InitializerTarget.Ancestor;
		SourceRange _ParensRange;

		public ConstructorInitializer()
		{
		}
		public ConstructorInitializer(InitializerTarget target)
		{
			_Target = target;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ConstructorInitializer initializer = source as ConstructorInitializer;
			if (initializer == null)
				return;
			_Target = initializer._Target;
			_ParensRange = initializer._ParensRange;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ConstructorInitializer result = new ConstructorInitializer();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ConstructorInitializer; }
		}
		/// <summary>
		/// What the initializer calls: the base class's constructor, one of this class, or (C++) a
		/// member.
		/// </summary>
		public InitializerTarget Target
		{
			get { return _Target; }
			set { _Target = value; }
		}
		public bool IsBase
		{
			get { return _Target == InitializerTarget.Ancestor; }
		}
		public bool IsThis
		{
			get { return _Target == InitializerTarget.ThisClass; }
		}
		public void SetIsBase(bool isBase)
		{
			if (isBase)
				_Target = InitializerTarget.Ancestor;
		}
		public void SetIsThis(bool isThis)
		{
			if (isThis)
				_Target = InitializerTarget.ThisClass;
			else if (_Target == InitializerTarget.ThisClass)
				_Target = InitializerTarget.Ancestor;
		}
		/// <summary>
		/// The arguments of the call.
		/// </summary>
		public ExpressionCollection Arguments
		{
			get
			{
				ExpressionCollection result = new ExpressionCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is Expression)
						result.Add((Expression)DetailNodes[i]);
				return result;
			}
			set
			{
				if (value == null)
					return;
				foreach (Expression argument in value)
					if (argument != null && !DetailNodes.Contains(argument))
						AddDetailNode(argument);
			}
		}
		public void SetArguments(ICollection arguments)
		{
			for (int i = DetailNodeCount - 1; i >= 0; i--)
				if (DetailNodes[i] is Expression)
					RemoveDetailNode((Expression)DetailNodes[i]);
			AddDetailNodes(arguments);
		}
		public void AddArgument(Expression argument)
		{
			if (argument != null)
				AddDetailNode(argument);
		}
		public int ArgumentsCount
		{
			get { return Arguments.Count; }
		}
		/// <summary>
		/// The member a C++ member initializer sets, or null.
		/// </summary>
		public Expression Expression
		{
			get { return NodeCount == 0 ? null : Nodes[0] as Expression; }
		}
		public SourceRange ParensRange
		{
			get { return _ParensRange; }
			set { _ParensRange = value; }
		}
		IExpressionCollection IConstructorInitializerElement.Arguments
		{
			get { return Arguments; }
		}
		IExpression IConstructorInitializerElement.Expression
		{
			get { return Expression; }
		}
		/// <summary>
		/// The constructor the initializer calls, as the registered source tree resolver finds it.
		/// </summary>
		public override IElement GetDeclaration()
		{
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			return resolver == null ? null : resolver.GetDeclaration(this);
		}
	}
}
