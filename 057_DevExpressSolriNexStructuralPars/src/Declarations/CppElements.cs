/*
 * Defines parse-tree nodes for C++ declarations: bit fields, extern blocks, template headers and
 * parameters, function pointer types, and parenthesized initializers. Every concrete node follows
 * the same copy protocol: Clone creates an instance of its own class and calls CloneDataFrom.
 * CloneDataFrom first lets the base copy shared data, then copies this class's fields only when
 * the source is of the same class. Sub-expressions held in fields are assigned through
 * ElementParts, and ReplaceOwnedReference passes them through ElementParts.Swap so a field can
 * follow a node that is replaced in the tree. Template parameter defaults are instead plain
 * fields.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A C++ field of a given number of bits ("int flags : 3;"): the size is its detail node.
	/// </summary>
	[Serializable]
	public class BitFieldVariable : Variable
	{
		/// <summary>
		/// Held in a field beside the node lists, so it is changed through the setter, and
		/// CloneDataFrom and ReplaceOwnedReference handle it explicitly.
		/// </summary>
		Expression _BitFieldSize;

		public BitFieldVariable()
		{
		}
		public BitFieldVariable(string name)
			: base(name)
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			// Base data is copied first, so this class's field is set after the common ones.
			base.CloneDataFrom(source, options);
			// The as-cast leaves the size unset when copying from a plain Variable.
			BitFieldVariable bitField = source as BitFieldVariable;
			if (bitField != null)
				_BitFieldSize = ElementParts.GetClone(bitField, this, bitField._BitFieldSize, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// The base call handles inherited fields first; then the size field is kept in step
			// when its node is the one being replaced.
			_BitFieldSize = ElementParts.Swap(_BitFieldSize, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Creating its own class here is what keeps a copy's runtime type; each subclass
			// repeats this pattern.
			BitFieldVariable result = new BitFieldVariable();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression BitFieldSize
		{
			get { return _BitFieldSize; }
			set { _BitFieldSize = ElementParts.ReplaceDetail(this, _BitFieldSize, value); }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.BitFieldVariable; }
		}
	}

	/// <summary>
	/// A volatile bit field ("volatile int ready : 1;").
	/// </summary>
	[Serializable]
	public class BitFieldVolatile : BitFieldVariable
	{
		public BitFieldVolatile()
		{
		}
		public BitFieldVolatile(string name)
			: base(name)
		{
		}
		/// <summary>
		/// Overridden so a copy stays a BitFieldVolatile instead of becoming a BitFieldVariable;
		/// the size is copied by the inherited CloneDataFrom.
		/// </summary>
		public override BaseElement Clone(ElementCloneOptions options)
		{
			BitFieldVolatile result = new BitFieldVolatile();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.BitFieldVolatile; }
		}
	}

	/// <summary>
	/// A const bit field with its value ("const int mode : 2 = 1;").
	/// </summary>
	[Serializable]
	public class BitFieldConst : Const
	{
		/// <summary>
		/// Same shape as BitFieldVariable's size field, repeated because this class derives from
		/// Const instead.
		/// </summary>
		Expression _BitFieldSize;

		public BitFieldConst()
		{
		}
		public BitFieldConst(string name)
			: base(name)
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			BitFieldConst bitField = source as BitFieldConst;
			if (bitField != null)
				_BitFieldSize = ElementParts.GetClone(bitField, this, bitField._BitFieldSize, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_BitFieldSize = ElementParts.Swap(_BitFieldSize, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			BitFieldConst result = new BitFieldConst();
			result.CloneDataFrom(this, options);
			return result;
		}
		public Expression BitFieldSize
		{
			get { return _BitFieldSize; }
			set { _BitFieldSize = ElementParts.ReplaceDetail(this, _BitFieldSize, value); }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.BitFieldConst; }
		}
	}

	/// <summary>
	/// extern "C" int f(); or extern "C" { ... }: the declarations are its nodes; HasBrackets
	/// tells the braced form.
	/// </summary>
	[Serializable]
	public class ExternDeclaration : LanguageElement, IExternDeclaration
	{
		bool _HasBrackets;

		public ExternDeclaration()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ExternDeclaration declaration = source as ExternDeclaration;
			// Only this flag is copied by this class; everything else comes from the base
			// CloneDataFrom.
			if (declaration != null)
				_HasBrackets = declaration._HasBrackets;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ExternDeclaration result = new ExternDeclaration();
			result.CloneDataFrom(this, options);
			return result;
		}
		public bool HasBrackets
		{
			get { return _HasBrackets; }
			set { _HasBrackets = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ExternDeclaration; }
		}
	}

	/// <summary>
	/// template &lt;class T, int N&gt; before a declaration: the templated declaration is its
	/// node, the template parameters are its detail nodes.
	/// </summary>
	[Serializable]
	public class TemplateModifier : LanguageElement
	{
		bool _IsExport;

		public TemplateModifier()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TemplateModifier modifier = source as TemplateModifier;
			if (modifier != null)
				_IsExport = modifier._IsExport;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TemplateModifier result = new TemplateModifier();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// True for "export template".
		/// </summary>
		public bool IsExport
		{
			get { return _IsExport; }
			set { _IsExport = value; }
		}
		/// <summary>
		/// The template parameters, in order.
		/// </summary>
		public LanguageElementCollection Parameters
		{
			get
			{
				LanguageElementCollection result = new LanguageElementCollection();
				// A fresh collection of every detail node in order on each call; adding to it does
				// not add a parameter, which is what AddParameter is for.
				for (int i = 0; i < DetailNodeCount; i++)
					result.Add(DetailNodes[i]);
				return result;
			}
		}
		public int ParametersCount
		{
			get { return DetailNodeCount; }
		}
		public void AddParameter(LanguageElement parameter)
		{
			// Null parameters are ignored.
			if (parameter != null)
				AddDetailNode(parameter);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TemplateModifier; }
		}
	}

	public interface IClassTemplateParameter : ITemplateParameter
	{
	}
	public interface INamedTemplateParameter : ITemplateParameter
	{
	}

	/// <summary>
	/// A parameter of a C++ template and the default written after '='.
	/// </summary>
	[Serializable]
	public abstract class TemplateParameter : CodeElement
	{
		Expression _DefaultValue;

		protected TemplateParameter()
		{
		}
		protected TemplateParameter(string name, Expression defaultValue)
		{
			_Name = name;
			_DefaultValue = defaultValue;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TemplateParameter parameter = source as TemplateParameter;
			// Cloned directly with Clone rather than through ElementParts, since the default is
			// not a detail node; a null default stays null.
			if (parameter != null && parameter._DefaultValue != null)
				_DefaultValue = parameter._DefaultValue.Clone(options) as Expression;
		}
		/// <summary>
		/// The default; not among the detail nodes, which hold a nested template's parameters.
		/// </summary>
		public Expression DefaultValue
		{
			get { return _DefaultValue; }
			// Plain assignment with no detail-node bookkeeping, unlike the bit field sizes.
			set { _DefaultValue = value; }
		}
	}

	/// <summary>
	/// template &lt;class T = int&gt;
	/// </summary>
	[Serializable]
	public class ClassTemplateParameter : TemplateParameter
	{
		public ClassTemplateParameter()
		{
		}
		public ClassTemplateParameter(string name, TypeReferenceExpression defaultType)
			: base(name, defaultType)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ClassTemplateParameter result = new ClassTemplateParameter();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ClassTemplateParameter; }
		}
	}

	/// <summary>
	/// template &lt;typename T = int&gt;
	/// </summary>
	[Serializable]
	public class NamedTemplateParameter : TemplateParameter
	{
		public NamedTemplateParameter()
		{
		}
		public NamedTemplateParameter(string name, TypeReferenceExpression defaultType)
			: base(name, defaultType)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			NamedTemplateParameter result = new NamedTemplateParameter();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.NamedTemplateParameter; }
		}
	}

	/// <summary>
	/// template &lt;template &lt;class U&gt; class C = Default&gt;: its own parameters are its
	/// detail nodes.
	/// </summary>
	[Serializable]
	public class NestedTemplateParameter : TemplateParameter
	{
		public NestedTemplateParameter()
		{
		}
		public NestedTemplateParameter(string name, Expression defaultValue, LanguageElementCollection parameters)
			: base(name, defaultValue)
		{
			// Null entries are skipped, and each remaining one becomes a detail node in the given
			// order, which is the order Parameters reads back.
			if (parameters != null)
				foreach (LanguageElement parameter in parameters)
					if (parameter != null)
						AddDetailNode(parameter);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			NestedTemplateParameter result = new NestedTemplateParameter();
			result.CloneDataFrom(this, options);
			return result;
		}
		public LanguageElementCollection Parameters
		{
			get
			{
				LanguageElementCollection result = new LanguageElementCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					result.Add(DetailNodes[i]);
				return result;
			}
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.NestedTemplateParameter; }
		}
	}

	/// <summary>
	/// A pointer to a function or member function, "int (C::*)(char) const": the return type,
	/// the class qualifier, the parameters (detail nodes) and the const/volatile after them.
	/// </summary>
	[Serializable]
	public class FunctionPointerTypeReference : TypeReferenceExpression, IFunctionPointerTypeReference
	{
		TypeReferenceExpression _ReturnType;
		Expression _NameQualifier;
		LanguageElementCollection _Parameters;
		/// <summary>
		/// Never null: created here, and replaced in CloneDataFrom by an independent copy, so
		/// callers can set const or volatile on AccessSpecifiers directly.
		/// </summary>
		AccessSpecifiers _AccessSpecifiers = new AccessSpecifiers();

		public FunctionPointerTypeReference()
		{
		}
		public FunctionPointerTypeReference(TypeReferenceExpression returnType)
		{
			// Goes through the property, so the return type is recorded the same way as any later
			// assignment.
			ReturnType = returnType;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			FunctionPointerTypeReference reference = source as FunctionPointerTypeReference;
			if (reference == null)
				return;
			_ReturnType = ElementParts.GetClone(reference, this, reference._ReturnType, options) as TypeReferenceExpression;
			_NameQualifier = ElementParts.GetClone(reference, this, reference._NameQualifier, options) as Expression;
			// The parameter list is rebuilt for the copy through QueryExpressionBase.CloneList,
			// with both the source and this copy passed along.
			_Parameters = QueryExpressionBase.CloneList(reference, this, reference._Parameters, options);
			// Cloned, so const or volatile changes on the copy do not reach the source.
			_AccessSpecifiers = reference._AccessSpecifiers.Clone();
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_ReturnType = ElementParts.Swap(_ReturnType, oldElement, newElement);
			_NameQualifier = ElementParts.Swap(_NameQualifier, oldElement, newElement);
			// The list is swapped in place, so the field itself is not reassigned.
			ElementParts.Swap(_Parameters, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			FunctionPointerTypeReference result = new FunctionPointerTypeReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public TypeReferenceExpression ReturnType
		{
			get { return _ReturnType; }
			set { _ReturnType = ElementParts.ReplaceDetail(this, _ReturnType, value); }
		}
		/// <summary>
		/// The class of a pointer to member ("C" of "C::*"), null otherwise.
		/// </summary>
		public Expression NameQualifier
		{
			get { return _NameQualifier; }
			set { _NameQualifier = ElementParts.ReplaceDetail(this, _NameQualifier, value); }
		}
		public LanguageElementCollection Parameters
		{
			// Null until AddParameter first runs; ParametersCount treats that as 0.
			get { return _Parameters; }
		}
		public int ParametersCount
		{
			get { return _Parameters == null ? 0 : _Parameters.Count; }
		}
		public void AddParameter(LanguageElement parameter)
		{
			if (parameter == null)
				return;
			if (_Parameters == null)
				_Parameters = new LanguageElementCollection();
			// Each parameter goes into both the list and the detail nodes, so the two stay in the
			// same order.
			_Parameters.Add(parameter);
			AddDetailNode(parameter);
		}
		/// <summary>
		/// const and volatile written after the parameters.
		/// </summary>
		public AccessSpecifiers AccessSpecifiers
		{
			get { return _AccessSpecifiers; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.FunctionPointerTypeReference; }
		}
		IElementCollection IFunctionPointerTypeReference.Parameters
		{
			// Converted on each read for the interface view.
			get { return QueryExpressionBase.ToElements(_Parameters); }
		}
		ITypeReferenceExpression IFunctionPointerTypeReference.ReturnType
		{
			get { return _ReturnType; }
		}
	}

	/// <summary>
	/// The parenthesized initializer of a C++ declaration, "Point p(1, 2);".
	/// </summary>
	[Serializable]
	public class ShortInitializeExpression : Expression, IShortInitializeExpression, IHasParens
	{
		ExpressionCollection _Arguments;
		SourceRange _ParensRange;

		public ShortInitializeExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ShortInitializeExpression expression = source as ShortInitializeExpression;
			if (expression == null)
				return;
			// Copied as a value: it records where the parentheses are.
			_ParensRange = expression._ParensRange;
			// Arguments are rebuilt for the copy through ExpressionCollection.CloneParts, with the
			// source and this copy passed along.
			_Arguments = ExpressionCollection.CloneParts(expression, this, expression._Arguments, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			ElementParts.Swap(_Arguments, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ShortInitializeExpression result = new ShortInitializeExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public ExpressionCollection Arguments
		{
			get
			{
				// Created on first read with this expression as its owner, so AddArgument never
				// sees null.
				if (_Arguments == null)
					_Arguments = new ExpressionCollection(this);
				return _Arguments;
			}
		}
		public void AddArgument(Expression argument)
		{
			if (argument != null)
				Arguments.Add(argument);
		}
		/// <summary>
		/// Same effect as the ParensRange setter.
		/// </summary>
		public void SetParensRange(SourceRange range)
		{
			_ParensRange = range;
		}
		public SourceRange ParensRange
		{
			get { return _ParensRange; }
			set { _ParensRange = value; }
		}
		public override string ToString()
		{
			// Reads the field rather than Arguments, so printing never creates the list; the
			// joined argument text is wrapped in parentheses.
			return "(" + ExpressionCollection.Join(_Arguments) + ")";
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ShortInitializeExpression; }
		}
		IExpressionCollection IShortInitializeExpression.Arguments
		{
			get { return Arguments; }
		}
	}
}
