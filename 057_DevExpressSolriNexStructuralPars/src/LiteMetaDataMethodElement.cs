/*
 * Gives methods read from metadata a parameter list, a type-parameter list and a byte of four
 * flags. It keeps these in step across visiting, child enumeration, replacement, cloning and
 * serialization. The lists are set through the Parameters and TypeParameters setters, which also
 * parent them, and the flags through SetFlag. The procedure, constructor and destructor classes
 * differ only in the clone they create and in IsConstructor, IsDestructor and MethodType. Members
 * that metadata cannot supply return fixed empty or false values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Base of the methods read from compiled assemblies: the parameters, the type parameters
	/// and the flags that metadata gives (extension method, operators). A metadata method has
	/// no body, Handles clauses, implicit variable or library.
	/// </summary>
	[Serializable]
	internal abstract class LiteMetaDataMethodElement : LiteMetaDataMemberElement, IMethodElement
	{
		/// <summary>
		/// Bit positions handed to LiteElementHelper for _Flags. All four share the one byte that
		/// WriteData writes, so a new flag needs an unused position here.
		/// </summary>
		const byte BIT_Extension = 0;
		const byte BIT_ClassOperator = 1;
		const byte BIT_ImplicitCast = 2;
		const byte BIT_ExplicitCast = 3;

		LiteParameterElementCollection _ParametersList;
		LiteTypeParameterCollection _TypeParameters;
		byte _Flags;

		public LiteMetaDataMethodElement()
		{
		}
		public LiteMetaDataMethodElement(string name)
			: base(name)
		{
		}

		#region Children
		/// <summary>
		/// Base children first, then type parameters, then parameters; GetAllChildren yields in the
		/// same order.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_TypeParameters != null)
				LiteModelUtils.VisitNodeList(_TypeParameters, visitor);
			if (_ParametersList != null)
				LiteModelUtils.VisitNodeList(_ParametersList, visitor);
		}
		/// <summary>
		/// Reaches the base enumeration from an ordinary method, which keeps the base call out of
		/// the iterator below, where base access is not verifiable in C#.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_TypeParameters != null)
				foreach (IElement parameter in _TypeParameters)
					yield return parameter;
			if (_ParametersList != null)
				foreach (IElement parameter in _ParametersList)
					yield return parameter;
		}
		/// <summary>
		/// Parameters are searched before type parameters, and only an element found in neither
		/// goes to the base class.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_ParametersList, oldElement))
			{
				LiteElementHelper.Replace(_ParametersList, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_TypeParameters, oldElement))
			{
				LiteElementHelper.Replace(_TypeParameters, oldElement, newElement);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataMethodElement method = source as LiteMetaDataMethodElement;
			if (method == null)
				return;
			// Flags are copied as one byte; the lists go through the setters so that their clones
			// are parented to this method.
			_Flags = method._Flags;
			if (method._ParametersList != null)
				Parameters = method._ParametersList.DeepClone(options) as LiteParameterElementCollection;
			if (method._TypeParameters != null)
				TypeParameters = method._TypeParameters.DeepClone(options) as LiteTypeParameterCollection;
		}
		#endregion

		bool GetFlag(byte bit)
		{
			return LiteElementHelper.BitIsSet(_Flags, bit);
		}
		void SetFlag(byte bit, bool value)
		{
			LiteElementHelper.ChangeBit(ref _Flags, bit, value);
		}
		public void SetExtension(bool isExtension)
		{
			SetFlag(BIT_Extension, isExtension);
		}

		#region Serialization
		/// <summary>
		/// After the member data: parameters, type parameters and the flag byte.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			// ReadData reads back in exactly this order; moving the flag byte ahead of the lists
			// would misalign every later value.
			base.WriteData(writer);
			Write(writer, _ParametersList);
			Write(writer, _TypeParameters);
			writer.Write(_Flags);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements<LiteParameterElementCollection>(ref _ParametersList, reader);
			ReadElements<LiteTypeParameterCollection>(ref _TypeParameters, reader);
			_Flags = reader.ReadByte();
		}
		#endregion

		#region IMethodElement
		/// <summary>
		/// The list is taken over and its parameters are parented to the method.
		/// </summary>
		public IParameterElementCollection Parameters
		{
			get
			{
				if (_ParametersList == null)
					return EmptyLiteElements.EmptyIParameterElementCollection;
				return _ParametersList;
			}
			set
			{
				_ParametersList = value as LiteParameterElementCollection;
				SetParent(_ParametersList);
			}
		}
		public ITypeParameterCollection TypeParameters
		{
			get
			{
				if (_TypeParameters == null)
					return EmptyLiteElements.EmptyITypeParameterCollection;
				return _TypeParameters;
			}
			set
			{
				_TypeParameters = value as LiteTypeParameterCollection;
				SetParent(_TypeParameters);
			}
		}
		public bool IsExtensionMethod()
		{
			return GetFlag(BIT_Extension);
		}
		public bool IsMainProcedure()
		{
			// Case is ignored, so a static method named MAIN or main also counts; an instance
			// method named Main does not.
			return IsStatic && String.Compare(Name, "Main", StringComparison.OrdinalIgnoreCase) == 0;
		}
		/// <summary>
		/// True only for a method with no parameters whose name matches InitializeComponent in any
		/// case.
		/// </summary>
		public bool IsInitializeComponent()
		{
			return Parameters.Count == 0 && String.Compare(Name, "InitializeComponent", StringComparison.OrdinalIgnoreCase) == 0;
		}
		/// <summary>
		/// Base metadata methods have no return type, and this class ignores any value set.
		/// </summary>
		public virtual ITypeReferenceExpression Type
		{
			get { return null; }
			set { }
		}
		public bool IsGeneric
		{
			get { return _TypeParameters != null && _TypeParameters.Count > 0; }
		}
		public bool IsActivatedGeneric
		{
			get { return false; }
		}
		public IGenericElement GenericTemplate
		{
			get { return null; }
		}
		public virtual bool IsConstructor
		{
			get { return false; }
		}
		public virtual bool IsDestructor
		{
			get { return false; }
		}
		public bool IsTypeInitializer
		{
			// A static constructor reports true; an instance constructor or any other method does
			// not.
			get { return IsConstructor && IsStatic; }
		}
		public virtual MethodTypeEnum MethodType
		{
			get { return MethodTypeEnum.Void; }
		}
		public bool HasImplicitVariable
		{
			get { return false; }
		}
		public IBaseVariable ImplicitVariable
		{
			get { return null; }
		}
		public bool IsMemberFunctionConst
		{
			get { return false; }
		}
		/// <summary>
		/// The operator and cast flags can be set on any method; nothing here ties them to each
		/// other or to MethodType.
		/// </summary>
		public bool IsClassOperator
		{
			get { return GetFlag(BIT_ClassOperator); }
			set { SetFlag(BIT_ClassOperator, value); }
		}
		public bool IsImplicitCast
		{
			get { return GetFlag(BIT_ImplicitCast); }
			set { SetFlag(BIT_ImplicitCast, value); }
		}
		public bool IsExplicitCast
		{
			get { return GetFlag(BIT_ExplicitCast); }
			set { SetFlag(BIT_ExplicitCast, value); }
		}
		public bool IsWebMethod
		{
			// Looks for an attribute named WebMethod among the member's attributes, through
			// LiteMethodElement.HasAttribute.
			get { return LiteMethodElement.HasAttribute(Attributes, "WebMethod"); }
		}
		public IExpressionCollection HandlesExpressions
		{
			get { return EmptyLiteElements.EmptyIExpressionCollection; }
		}
		public IExpressionCollection ImplementsExpressions
		{
			get { return EmptyLiteElements.EmptyIExpressionCollection; }
		}
		public string Lib
		{
			get { return String.Empty; }
		}
		public string Alias
		{
			get { return String.Empty; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Method; }
		}
		public override int ImageIndex
		{
			get { return 30; }
		}
		#endregion
	}

	/// <summary>
	/// A method that returns no value.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataProcedureElement : LiteMetaDataMethodElement
	{
		public LiteMetaDataProcedureElement()
		{
		}
		public LiteMetaDataProcedureElement(string name)
			: base(name)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Each subclass clones into its own class, so the clone keeps the same metadata kind
			// when written.
			LiteMetaDataProcedureElement clone = new LiteMetaDataProcedureElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
	}

	/// <summary>
	/// A constructor; the converter names it after its type.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataConstructorElement : LiteMetaDataMethodElement
	{
		public LiteMetaDataConstructorElement()
		{
		}
		public LiteMetaDataConstructorElement(string name)
			: base(name)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataConstructorElement clone = new LiteMetaDataConstructorElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		/// <summary>
		/// Marks constructors and, together with IsStatic, makes IsTypeInitializer true.
		/// </summary>
		public override bool IsConstructor
		{
			get { return true; }
		}
		public override MethodTypeEnum MethodType
		{
			get { return MethodTypeEnum.Constructor; }
		}
	}

	/// <summary>
	/// A destructor.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataDestructorElement : LiteMetaDataMethodElement
	{
		public LiteMetaDataDestructorElement()
		{
		}
		public LiteMetaDataDestructorElement(string name)
			: base(name)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataDestructorElement clone = new LiteMetaDataDestructorElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override bool IsDestructor
		{
			get { return true; }
		}
		public override MethodTypeEnum MethodType
		{
			get { return MethodTypeEnum.Destructor; }
		}
	}
}
