using System;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface IClassElement : ITypeElement
	{
	}
	public interface IStructElement : ITypeElement
	{
	}
	public interface IInterfaceElement : ITypeElement
	{
	}
	public interface IModuleElement : ITypeElement
	{
	}

	/// <summary>
	/// A class declaration.
	/// </summary>
	[Serializable]
	public class Class : TypeDeclaration, IClassElement
	{
		public Class()
		{
		}
		public Class(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Class result = new Class();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Class; }
		}
		public override int GetImageIndex()
		{
			return 5;
		}
	}

	/// <summary>
	/// A struct declaration.
	/// </summary>
	[Serializable]
	public class Struct : TypeDeclaration, IStructElement
	{
		public Struct()
		{
		}
		public Struct(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Struct result = new Struct();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Struct; }
		}
		public override int GetImageIndex()
		{
			return 49;
		}
	}

	/// <summary>
	/// An interface declaration. Its members are public and have no bodies.
	/// </summary>
	[Serializable]
	public class Interface : TypeDeclaration, IInterfaceElement
	{
		public Interface()
		{
		}
		public Interface(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Interface result = new Interface();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Interface; }
		}
		public override int GetImageIndex()
		{
			return 27;
		}
	}

	/// <summary>
	/// A VB module: a class whose members are all shared.
	/// </summary>
	[Serializable]
	public class Module : TypeDeclaration, IModuleElement
	{
		public Module()
		{
		}
		public Module(string name)
			: base(name)
		{
		}
		/// <summary>
		/// A module built from ready-made parts: its name, members and ranges.
		/// </summary>
		public Module(string name, SourceRange nameRange, LanguageElementCollection block, SourceRange range)
			: base(name)
		{
			_NameRange = nameRange;
			AddNodes(block);
			SetRange(range);
		}
		/// <summary>
		/// The kind of the Module keyword in the statement being read, as the language's tokens
		/// give it; -1 when none stands there.
		/// </summary>
		protected int ModuleToken
		{
			get
			{
				TokenQueueBase queue = Parser == null ? null : Parser.StatementQueue;
				if (queue != null)
					foreach (Token token in queue)
						if (String.Compare(token.Value, "Module", StringComparison.OrdinalIgnoreCase) == 0)
							return token.Type;
				return -1;
			}
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Module result = new Module();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Module; }
		}
		public override int GetImageIndex()
		{
			return 5;
		}
		/// <summary>
		/// A module is static: its members are shared.
		/// </summary>
		public override bool IsStatic
		{
			get { return true; }
			set { }
		}
	}

	/// <summary>
	/// An enumeration. Its elements are its nodes.
	/// </summary>
	[Serializable]
	public class Enumeration : TypeDeclaration, IEnumerationElement
	{
		protected string _UnderlyingType = String.Empty;
		SourceRange _UnderlyingTypeRange;
		SourceRange _AsRange;
		bool _IsEnumClass;

		public Enumeration()
		{
		}
		public Enumeration(string name)
			: base(name)
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Enumeration enumeration = source as Enumeration;
			if (enumeration == null)
				return;
			_UnderlyingType = enumeration._UnderlyingType;
			_UnderlyingTypeRange = enumeration._UnderlyingTypeRange;
			_AsRange = enumeration._AsRange;
			_IsEnumClass = enumeration._IsEnumClass;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Enumeration result = new Enumeration();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Enum; }
		}
		public override int GetImageIndex()
		{
			return 16;
		}
		/// <summary>
		/// The underlying integral type as written, or an empty string.
		/// </summary>
		public string UnderlyingType
		{
			get { return _UnderlyingType; }
			set { _UnderlyingType = value == null ? String.Empty : value; }
		}
		public SourceRange UnderlyingTypeRange
		{
			get { return _UnderlyingTypeRange; }
			set { _UnderlyingTypeRange = value; }
		}
		/// <summary>
		/// The range of the word that brings in the underlying type (Visual Basic's As).
		/// </summary>
		public SourceRange AsRange
		{
			get { return _AsRange; }
			set { _AsRange = value; }
		}
		/// <summary>
		/// True for a C++ scoped enumeration (enum class).
		/// </summary>
		public bool IsEnumClass
		{
			get { return _IsEnumClass; }
			set { _IsEnumClass = value; }
		}
	}

	/// <summary>
	/// An element of an enumeration, with the value expression it is given, if any.
	/// </summary>
	[Serializable]
	public class EnumElement : Member, IEnumElement
	{
		protected string _Value = String.Empty;
		Expression _ValueExpression;

		public EnumElement()
		{
		}
		public EnumElement(string name)
			: base(name)
		{
		}
		public EnumElement(string name, Expression value)
			: base(name)
		{
			ValueExpression = value;
		}
		public EnumElement(string name, int startLine, int startOffset)
			: base(name)
		{
			SetStart(new SourcePoint(startLine, startOffset));
			_NameRange = new SourceRange(startLine, startOffset, startLine, startOffset + (name == null ? 0 : name.Length));
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			EnumElement element = source as EnumElement;
			if (element == null)
				return;
			_Value = element._Value;
			_ValueExpression = CloneDetail(element, element._ValueExpression, options) as Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			EnumElement result = new EnumElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.EnumElement; }
		}
		public override int GetImageIndex()
		{
			return 15;
		}
		/// <summary>
		/// The value as written, or an empty string.
		/// </summary>
		public string Value
		{
			get
			{
				if (String.IsNullOrEmpty(_Value) && _ValueExpression != null)
					return _ValueExpression.ToString();
				return _Value;
			}
			set { _Value = value == null ? String.Empty : value; }
		}
		/// <summary>
		/// The expression of the value, or null when the element takes the next value.
		/// </summary>
		public Expression ValueExpression
		{
			get { return _ValueExpression; }
			set
			{
				if (_ValueExpression != null)
					RemoveDetailNode(_ValueExpression);
				_ValueExpression = value;
				if (value != null)
					AddDetailNode(value);
			}
		}
		IExpression IEnumElement.ValueExpression
		{
			get { return _ValueExpression; }
		}
	}
}
