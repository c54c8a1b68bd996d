/*
 * Holds the data that every method-like declaration adds to a member: parameters, type parameters,
 * Handles expressions, an implicit variable, the Lib and Alias strings, and four flags packed into
 * one byte. A parser builds an instance through the Add and Set methods, each of which creates its
 * list on first use and passes new nodes to LiteElementHelper with this method as owner. The same
 * fields are then visited, listed, replaced, deep-cloned and serialized in matching orders. The
 * member base handles the implements list and the body. Constructors and bodiless constructor
 * prototypes derive from it and override only identity properties.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Base of the compact methods (procedures, functions, constructors, destructors, accessors).
	/// Adds the parameters, type parameters, Handles clauses, the implicit variable and the method
	/// flags to the member base; the body statements are its code children.
	/// </summary>
	[Serializable]
	abstract class LiteMethodElement : LiteMemberElement, IMethodElement
	{
		/// <summary>
		/// Bit positions inside _Flags, one per flag property; each property reads and writes only
		/// its own bit through GetFlag and SetFlag, so the four flags share one byte that WriteData
		/// stores whole.
		/// </summary>
		const byte BIT_MemberFunctionConst = 0;
		const byte BIT_ClassOperator = 1;
		const byte BIT_ImplicitCast = 2;
		const byte BIT_ExplicitCast = 3;

		LiteParameterElementCollection _ParametersList;
		LiteTypeParameterCollection _TypeParameters;
		/// <summary>
		/// Kept apart from the implements expressions, which live in the member base and are
		/// reached through Implements.
		/// </summary>
		LiteExpressionCollection _HandlesList;
		IBaseVariable _ImplicitVariable;
		/// <summary>
		/// Lib and Alias may be null in memory; the getters and WriteData both turn null into an
		/// empty string, so after a round trip they are empty and read the same.
		/// </summary>
		string _Lib;
		string _Alias;
		byte _Flags;

		public LiteMethodElement()
		{
		}
		public LiteMethodElement(string name)
			: base(name)
		{
		}

		#region Children
		/// <summary>
		/// The visitor sees type parameters, parameters and Handles expressions before anything the
		/// member base visits.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_TypeParameters != null)
				LiteModelUtils.VisitNodeList(_TypeParameters, visitor);
			if (_ParametersList != null)
				LiteModelUtils.VisitNodeList(_ParametersList, visitor);
			if (_HandlesList != null)
				LiteModelUtils.VisitNodeList(_HandlesList, visitor);
			base.Accept(visitor);
		}
		/// <summary>
		/// Type parameters, parameters and Handles clauses come before the implements and the
		/// body, which the member base yields after them.
		/// </summary>
		protected override IEnumerable<IElement> GetDescendantChildrenOverride()
		{
			if (_TypeParameters != null)
				foreach (IElement parameter in _TypeParameters)
					yield return parameter;
			if (_ParametersList != null)
				foreach (IElement parameter in _ParametersList)
					yield return parameter;
			if (_HandlesList != null)
				foreach (IElement handles in _HandlesList)
					yield return handles;
		}
		/// <summary>
		/// The lists are searched in a fixed order, and the first one that holds oldElement takes
		/// the replacement; only when none does is the implicit variable tried, and then the member
		/// base.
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
			if (LiteElementHelper.Contains(_HandlesList, oldElement))
			{
				LiteElementHelper.Replace(_HandlesList, oldElement, newElement);
				return;
			}
			if (oldElement != null && oldElement == _ImplicitVariable)
			{
				// Assigning through the property parents the new variable to this method.
				ImplicitVariable = newElement as IBaseVariable;
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMethodElement method = source as LiteMethodElement;
			if (method == null)
				return;
			// Scalars are copied as they are; the lists and the implicit variable are deep-cloned
			// with the same options and handed to SetParent or the property so they belong to this
			// copy.
			_Lib = method._Lib;
			_Alias = method._Alias;
			_Flags = method._Flags;
			if (method._ParametersList != null)
			{
				_ParametersList = method._ParametersList.DeepClone(options) as LiteParameterElementCollection;
				SetParent(_ParametersList);
			}
			if (method._TypeParameters != null)
			{
				_TypeParameters = method._TypeParameters.DeepClone(options) as LiteTypeParameterCollection;
				SetParent(_TypeParameters);
			}
			if (method._HandlesList != null)
			{
				_HandlesList = method._HandlesList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_HandlesList);
			}
			if (method._ImplicitVariable != null)
				ImplicitVariable = method._ImplicitVariable.Clone(options) as IBaseVariable;
		}
		#endregion

		#region Building
		/// <summary>
		/// Creates the list on first access, so every path through it leaves a real list behind,
		/// even an empty one.
		/// </summary>
		LiteParameterElementCollection ParametersList
		{
			get
			{
				if (_ParametersList == null)
					_ParametersList = new LiteParameterElementCollection();
				return _ParametersList;
			}
		}
		public void AddParameter(LiteParameterElement parameter)
		{
			if (parameter == null)
				return;
			LiteElementHelper.AddElement(this, ParametersList, parameter);
		}
		public void AddParameters(LiteParameterElementCollection parameters)
		{
			if (parameters == null)
				return;
			// A whole collection is appended after any existing parameters.
			LiteElementHelper.AddElements(this, ParametersList, parameters);
		}
		/// <summary>
		/// Clears first, so null leaves the method without parameters.
		/// </summary>
		public void SetParameters(LiteParameterElementCollection parameters)
		{
			// Because ParametersList creates the list, a call with null still leaves an empty list
			// rather than none.
			ParametersList.Clear();
			AddParameters(parameters);
		}
		public void AddTypeParameter(LiteTypeParameterElement parameter)
		{
			if (parameter == null)
				return;
			if (_TypeParameters == null)
				_TypeParameters = new LiteTypeParameterCollection();
			LiteElementHelper.AddElement(this, _TypeParameters, parameter);
		}
		public void AddHandlesExpression(LiteExpression expression)
		{
			if (expression == null)
				return;
			if (_HandlesList == null)
				_HandlesList = new LiteExpressionCollection();
			LiteElementHelper.AddElement(this, _HandlesList, expression);
		}
		/// <summary>
		/// Each expression goes through the member base's AddImplements in array order.
		/// </summary>
		public void AddImplementsExpressions(LiteExpression[] expressions)
		{
			if (expressions == null)
				return;
			for (int i = 0; i < expressions.Length; i++)
				AddImplements(expressions[i]);
		}
		bool GetFlag(byte bit)
		{
			return LiteElementHelper.BitIsSet(_Flags, bit);
		}
		void SetFlag(byte bit, bool value)
		{
			LiteElementHelper.ChangeBit(ref _Flags, bit, value);
		}
		/// <summary>
		/// True when an attribute of the name (with or without the Attribute suffix, qualified or
		/// not, in any case) is applied to the method.
		/// </summary>
		internal static bool HasAttribute(IAttributeElementCollection attributes, string name)
		{
			if (attributes == null)
				return false;
			// The attribute collection is untyped, so items that are not elements, or that have no
			// name, are skipped.
			foreach (object item in attributes)
			{
				IElement attribute = item as IElement;
				if (attribute == null || attribute.Name == null)
					continue;
				string attributeName = attribute.Name;
				// Only the part after the last dot is compared:
				// System.Runtime.CompilerServices.ExtensionAttribute becomes ExtensionAttribute,
				// which equals the searched Extension plus the suffix.
				int dot = attributeName.LastIndexOf('.');
				if (dot >= 0)
					attributeName = attributeName.Substring(dot + 1);
				if (String.Compare(attributeName, name, StringComparison.OrdinalIgnoreCase) == 0
					|| String.Compare(attributeName, name + "Attribute", StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			return false;
		}
		#endregion

		#region Serialization
		/// <summary>
		/// After the member data: parameters, type parameters, Handles clauses, implicit variable,
		/// Lib, Alias and the flag byte; ReadData reads them in the same order.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _ParametersList);
			Write(writer, _TypeParameters);
			Write(writer, _HandlesList);
			// The implicit variable is written in its LiteElement form.
			Write(writer, _ImplicitVariable as LiteElement);
			// Null strings become empty because BinaryWriter.Write(string) throws on null.
			writer.Write(_Lib == null ? String.Empty : _Lib);
			writer.Write(_Alias == null ? String.Empty : _Alias);
			writer.Write(_Flags);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements<LiteParameterElementCollection>(ref _ParametersList, reader);
			ReadElements<LiteTypeParameterCollection>(ref _TypeParameters, reader);
			ReadElements<LiteExpressionCollection>(ref _HandlesList, reader);
			// Read through the property so that the restored variable is parented to this method.
			ImplicitVariable = Read(reader) as IBaseVariable;
			_Lib = reader.ReadString();
			_Alias = reader.ReadString();
			_Flags = reader.ReadByte();
		}
		#endregion

		#region IMethodElement
		/// <summary>
		/// A method with no parameters is never an extension method, even with the Extension
		/// attribute. Otherwise a static method whose first parameter is an IExtensionMethodParam
		/// qualifies, and failing that, the attribute decides.
		/// </summary>
		public bool IsExtensionMethod()
		{
			if (_ParametersList == null || _ParametersList.Count == 0)
				return false;
			if (_ParametersList[0] is IExtensionMethodParam && IsStatic)
				return true;
			return HasAttribute(Attributes, "Extension");
		}
		/// <summary>
		/// The name is compared without regard to case, so a static method named main or MAIN also
		/// counts.
		/// </summary>
		public bool IsMainProcedure()
		{
			return IsStatic && String.Compare(Name, "Main", StringComparison.OrdinalIgnoreCase) == 0;
		}
		/// <summary>
		/// Parameters returns the empty collection when no list exists, so the count is read from a
		/// collection that is never null.
		/// </summary>
		public bool IsInitializeComponent()
		{
			return Parameters.Count == 0 && String.Compare(Name, "InitializeComponent", StringComparison.OrdinalIgnoreCase) == 0;
		}
		/// <summary>
		/// Always null at this level; it is virtual.
		/// </summary>
		public virtual ITypeReferenceExpression Type
		{
			get { return null; }
		}
		public IParameterElementCollection Parameters
		{
			get
			{
				if (_ParametersList == null)
					return EmptyLiteElements.EmptyIParameterElementCollection;
				return _ParametersList;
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
		}
		/// <summary>
		/// A type-parameter list that exists but is empty still counts as non-generic.
		/// </summary>
		public bool IsGeneric
		{
			get { return _TypeParameters != null && _TypeParameters.Count > 0; }
		}
		public virtual bool IsActivatedGeneric
		{
			get { return false; }
		}
		public virtual IGenericElement GenericTemplate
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
		public virtual bool IsTypeInitializer
		{
			get { return false; }
		}
		/// <summary>
		/// Derived from IsConstructor, so constructor subclasses report Constructor without
		/// overriding this; anything else reports Void unless overridden.
		/// </summary>
		public virtual MethodTypeEnum MethodType
		{
			get { return IsConstructor ? MethodTypeEnum.Constructor : MethodTypeEnum.Void; }
		}
		public bool HasImplicitVariable
		{
			get { return _ImplicitVariable != null; }
		}
		/// <summary>
		/// The variable a VB function returns through; it is parented to the method.
		/// </summary>
		public IBaseVariable ImplicitVariable
		{
			get { return _ImplicitVariable; }
			set
			{
				_ImplicitVariable = value;
				// Only values that implement IElementModifier can be parented; others are stored
				// as they are, and null clears the variable.
				IElementModifier modifier = value as IElementModifier;
				if (modifier != null)
					modifier.SetParent(this);
			}
		}
		public bool IsMemberFunctionConst
		{
			get { return GetFlag(BIT_MemberFunctionConst); }
			set { SetFlag(BIT_MemberFunctionConst, value); }
		}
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
		/// <summary>
		/// Looked up by attribute name on each read, so WebMethod and WebMethodAttribute, qualified
		/// or not, both count.
		/// </summary>
		public bool IsWebMethod
		{
			get { return HasAttribute(Attributes, "WebMethod"); }
		}
		public IExpressionCollection HandlesExpressions
		{
			get
			{
				if (_HandlesList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _HandlesList;
			}
		}
		/// <summary>
		/// The implements list itself belongs to the member base.
		/// </summary>
		public IExpressionCollection ImplementsExpressions
		{
			get { return Implements; }
		}
		public string Lib
		{
			get { return _Lib == null ? String.Empty : _Lib; }
			set { _Lib = value; }
		}
		public string Alias
		{
			get { return _Alias == null ? String.Empty : _Alias; }
			set { _Alias = value; }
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
	/// An instance constructor, with the initializer that calls another constructor as its
	/// first code child.
	/// </summary>
	[Serializable]
	internal class LiteConstructorElement : LiteMethodElement
	{
		public LiteConstructorElement()
		{
		}
		/// <summary>
		/// The initializer is added before any body statement can be, which makes it the first code
		/// child.
		/// </summary>
		public LiteConstructorElement(string name, LiteConstructorInitializerElement initializer)
			: base(name)
		{
			if (initializer != null)
				AddChild(initializer);
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteConstructorElement element = new LiteConstructorElement();
			element.CloneDataFrom(this, options);
			return element;
		}
		/// <summary>
		/// Through the base rule in MethodType, this also makes the method report Constructor.
		/// </summary>
		public override bool IsConstructor
		{
			get { return true; }
		}
	}

	/// <summary>
	/// A constructor declared without a body.
	/// </summary>
	[Serializable]
	internal class LiteConstructorPrototype : LiteConstructorElement, IMethodPrototypeElement
	{
		public LiteConstructorPrototype()
		{
		}
		public LiteConstructorPrototype(string name, LiteConstructorInitializerElement initializer)
			: base(name, initializer)
		{
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteConstructorPrototype element = new LiteConstructorPrototype();
			element.CloneDataFrom(this, options);
			return element;
		}
		/// <summary>
		/// IsConstructor is inherited, so a prototype is still a constructor; only the element type
		/// changes.
		/// </summary>
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.MethodPrototype; }
		}
	}
}
