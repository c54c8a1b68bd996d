/*
 * Models call-like expression nodes of a parsed syntax tree: method calls, element access, object
 * and array creation, initializers, anonymous methods and lambdas. Each node keeps its parts in
 * private fields and attaches them to itself through ElementParts or ExpressionCollection, either
 * as nodes or as detail nodes. Copying always runs the same way: Clone makes an empty instance of
 * the exact type, and CloneDataFrom fills it, first with the base data and then with this class's
 * own parts. ReplaceOwnedReference swaps one owned element for another in every part field.
 * Resolve hands the node to a resolver, typed as its own class, so the resolver can pick the
 * overload for that node kind.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A call of a method: the method reference is its qualifier (a node), the arguments are its
	/// detail nodes.
	/// </summary>
	[Serializable]
	public class MethodCallExpression : Expression, IMethodCallExpression, IHasArguments, IHasParens, IHasQualifier
	{
		/// <summary>
		/// The called reference, attached as a node; it may be null when the call is built with the
		/// parameterless constructor.
		/// </summary>
		Expression _Qualifier;
		/// <summary>
		/// Stays null until Arguments is first read or set, so a call without arguments allocates
		/// no collection.
		/// </summary>
		ExpressionCollection _Arguments;
		SourceRange _ParensRange;

		public MethodCallExpression()
		{
		}
		public MethodCallExpression(Expression qualifier)
		{
			// Going through the property attaches the qualifier to this call before its name and
			// ranges are copied.
			Qualifier = qualifier;
			if (qualifier != null)
			{
				// The call starts with the qualifier's name, full range and name range, so a call
				// built from a reference can be found and shown by that name.
				_Name = qualifier.Name;
				SetRange(qualifier.Range);
				NameRange = qualifier.NameRange;
			}
		}
		/// <summary>
		/// The base data is copied first, whatever the source's type; the call's own parts are
		/// copied only when the source really is a MethodCallExpression, and otherwise they stay as
		/// they were.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			MethodCallExpression call = source as MethodCallExpression;
			if (call == null)
				return;
			// A range is copied as a value, while the qualifier and the arguments are cloned, and
			// both the source and this copy are passed in.
			_ParensRange = call._ParensRange;
			_Qualifier = ElementParts.GetClone(call, this, call._Qualifier, options) as Expression;
			// A null argument collection in the source is handed on as it is, so it is up to
			// CloneParts whether the copy gets an empty collection or none.
			_Arguments = ExpressionCollection.CloneParts(call, this, call._Arguments, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// The qualifier field takes the value Swap returns, but the argument collection is
			// swapped in place and the return value is ignored; both steps are needed so a
			// replacement is found whether it is the callee or an argument.
			_Qualifier = ElementParts.Swap(_Qualifier, oldElement, newElement);
			ElementParts.Swap(_Arguments, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// An empty instance of this exact type is filled by CloneDataFrom, so a subclass
			// overrides both methods to keep its own type and fields in the copy.
			MethodCallExpression result = new MethodCallExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			// A null resolver gives null instead of an exception; otherwise the resolver does the
			// work, with this typed as MethodCallExpression.
			return resolver == null ? null : resolver.Resolve(this);
		}

		/// <summary>
		/// The method called: its reference with what it is called on.
		/// </summary>
		public Expression Qualifier
		{
			get { return _Qualifier; }
			// The field takes the result of ReplaceNode rather than the value passed in, so the
			// old qualifier and the new one are handled by ElementParts.
			set { _Qualifier = ElementParts.ReplaceNode(this, _Qualifier, value); }
		}
#pragma warning disable 618
		/// <summary>
		/// An older name for Qualifier; the setter goes through Qualifier, so it attaches the new
		/// value the same way.
		/// </summary>
		Expression IHasSource.Source
		{
			get { return Qualifier; }
			set { Qualifier = value; }
		}
#pragma warning restore 618
		public ExpressionCollection Arguments
		{
			get
			{
				// Created on first read with this call as owner, so callers can always add to the
				// result without a null check.
				if (_Arguments == null)
					_Arguments = new ExpressionCollection(this);
				return _Arguments;
			}
			// Replace receives the old collection as well, so the new one is tied to this call
			// through ExpressionCollection.
			set { _Arguments = ExpressionCollection.Replace(this, _Arguments, value); }
		}
		public void AddArgument(Expression argument)
		{
			// A null argument is dropped without error, and a non-null one also creates the
			// collection if it does not exist yet.
			if (argument != null)
				Arguments.Add(argument);
		}
		public void SetArguments(ExpressionCollection arguments)
		{
			Arguments = arguments;
		}
		public int ArgumentsCount
		{
			// Reads the field rather than Arguments, so counting never allocates; a call that
			// never had arguments gives 0.
			get { return _Arguments == null ? 0 : _Arguments.Count; }
		}
		public SourceRange ParensRange
		{
			get { return _ParensRange; }
			set { _ParensRange = value; }
		}
		public override int Level
		{
			// A call without a qualifier is at level 1; otherwise it takes the qualifier's level.
			get { return _Qualifier == null ? 1 : _Qualifier.Level; }
		}
		public override string ToString()
		{
			// The qualifier and the joined arguments go into the usual call form: a qualifier
			// shown as Foo with arguments a and b becomes Foo, then a and b inside parentheses in
			// the form Join gives. A null argument collection is passed to Join as it is.
			return String.Format("{0}({1})", _Qualifier, ExpressionCollection.Join(_Arguments));
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.MethodCallExpression; }
		}

		IExpressionCollection IMethodCallExpression.Arguments
		{
			get { return Arguments; }
		}
		IExpressionCollection IWithArguments.Args
		{
			get { return Arguments; }
		}
		/// <summary>
		/// The called reference, as the resolver reads a call.
		/// </summary>
		IExpression IWithSource.Source
		{
			get { return _Qualifier; }
		}
		bool IGenericExpression.IsGeneric
		{
			// True only when the qualifier is a ReferenceExpressionBase whose type-argument
			// collection exists and holds at least one entry; a qualifier of any other kind, or a
			// null one, gives false.
			get { return TypeArgumentsOf(_Qualifier) != null && TypeArgumentsOf(_Qualifier).Count > 0; }
		}
		ITypeReferenceExpressionCollection IGenericExpression.TypeArguments
		{
			get { return TypeArgumentsOf(_Qualifier); }
		}
		int IGenericExpression.TypeArity
		{
			get
			{
				// The arity comes from the qualifier's reference, and is 0 when the qualifier is
				// missing or of another kind.
				ReferenceExpressionBase reference = _Qualifier as ReferenceExpressionBase;
				return reference == null ? 0 : reference.TypeArity;
			}
		}
		/// <summary>
		/// Returns null for anything but a ReferenceExpressionBase, which callers test before they
		/// read Count.
		/// </summary>
		static TypeReferenceExpressionCollection TypeArgumentsOf(Expression expression)
		{
			ReferenceExpressionBase reference = expression as ReferenceExpressionBase;
			return reference == null ? null : reference.TypeArguments;
		}
	}

	/// <summary>
	/// An element access: a[i], or a call of an indexed property.
	/// </summary>
	[Serializable]
	public class IndexerExpression : Expression, IIndexerExpression, IHasArguments
	{
		/// <summary>
		/// The indexed expression, attached as a node like a call's qualifier.
		/// </summary>
		Expression _Qualifier;
		ExpressionCollection _Arguments;

		public IndexerExpression()
		{
		}
		/// <summary>
		/// Takes the indexed expression's name, range and name range, in the same way the call
		/// constructor does.
		/// </summary>
		public IndexerExpression(Expression qualifier)
		{
			Qualifier = qualifier;
			if (qualifier != null)
			{
				_Name = qualifier.Name;
				SetRange(qualifier.Range);
				NameRange = qualifier.NameRange;
			}
		}
		/// <summary>
		/// The same order as for calls: base data first, then the qualifier and arguments, only
		/// when the source is an IndexerExpression.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			IndexerExpression indexer = source as IndexerExpression;
			if (indexer == null)
				return;
			_Qualifier = ElementParts.GetClone(indexer, this, indexer._Qualifier, options) as Expression;
			_Arguments = ExpressionCollection.CloneParts(indexer, this, indexer._Arguments, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// The qualifier field takes the value Swap returns, while the argument collection is
			// swapped in place.
			_Qualifier = ElementParts.Swap(_Qualifier, oldElement, newElement);
			ElementParts.Swap(_Arguments, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			IndexerExpression result = new IndexerExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		/// <summary>
		/// What is indexed.
		/// </summary>
		public Expression Qualifier
		{
			get { return _Qualifier; }
			set { _Qualifier = ElementParts.ReplaceNode(this, _Qualifier, value); }
		}
		public ExpressionCollection Arguments
		{
			get
			{
				// Created lazily with this indexer as owner; ArgumentsCount avoids this by reading
				// the field.
				if (_Arguments == null)
					_Arguments = new ExpressionCollection(this);
				return _Arguments;
			}
			set { _Arguments = ExpressionCollection.Replace(this, _Arguments, value); }
		}
		public void AddArgument(Expression argument)
		{
			if (argument != null)
				Arguments.Add(argument);
		}
		public int ArgumentsCount
		{
			get { return _Arguments == null ? 0 : _Arguments.Count; }
		}
		public override string ToString()
		{
			// Same form as a call but with brackets, so a qualifier a with argument i reads a[i].
			return String.Format("{0}[{1}]", _Qualifier, ExpressionCollection.Join(_Arguments));
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.IndexerExpression; }
		}
		IExpressionCollection IIndexerExpression.Arguments
		{
			get { return Arguments; }
		}
		IExpression IWithSource.Source
		{
			get { return _Qualifier; }
		}
	}

	/// <summary>
	/// new T(arguments) { initializers }: the type is a node, arguments and the initializer are
	/// detail nodes.
	/// </summary>
	[Serializable]
	public class ObjectCreationExpression : Expression, IObjectCreationExpression, IHasArguments, IHasParens
	{
		/// <summary>
		/// The created type, attached as a node.
		/// </summary>
		TypeReferenceExpression _ObjectType;
		ExpressionCollection _Arguments;
		/// <summary>
		/// The trailing initializer block, attached as a detail node through ReplaceDetail.
		/// </summary>
		ObjectInitializerExpression _ObjectInitializer;
		SourceRange _ParensRange;
		bool _HasNOGCModifier;

		/// <summary>
		/// True for a creation on the native heap written with Managed C++'s __nogc.
		/// </summary>
		public bool HasNOGCModifier
		{
			get { return _HasNOGCModifier; }
			set { _HasNOGCModifier = value; }
		}
		public ObjectCreationExpression()
		{
		}
		/// <summary>
		/// Copies only the type's name and name range, not its full range, unlike the call and
		/// indexer constructors.
		/// </summary>
		public ObjectCreationExpression(TypeReferenceExpression objectType)
		{
			ObjectType = objectType;
			if (objectType != null)
			{
				_Name = objectType.Name;
				NameRange = objectType.NameRange;
			}
		}
		/// <summary>
		/// The chained constructor attaches the type first, and only then are the arguments set
		/// through the property, so they too are tied to this node.
		/// </summary>
		public ObjectCreationExpression(TypeReferenceExpression objectType, ExpressionCollection arguments)
			: this(objectType)
		{
			Arguments = arguments;
		}
		/// <summary>
		/// The source must be an ObjectCreationExpression; the type and initializer are cloned one
		/// by one and the arguments as a collection.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ObjectCreationExpression creation = source as ObjectCreationExpression;
			if (creation == null)
				return;
			_ParensRange = creation._ParensRange;
			_ObjectType = ElementParts.GetClone(creation, this, creation._ObjectType, options) as TypeReferenceExpression;
			_ObjectInitializer = ElementParts.GetClone(creation, this, creation._ObjectInitializer, options) as ObjectInitializerExpression;
			_Arguments = ExpressionCollection.CloneParts(creation, this, creation._Arguments, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// Both single parts take the value Swap returns, so a replaced type or initializer is
			// stored again; the arguments are swapped in place.
			_ObjectType = ElementParts.Swap(_ObjectType, oldElement, newElement);
			_ObjectInitializer = ElementParts.Swap(_ObjectInitializer, oldElement, newElement);
			ElementParts.Swap(_Arguments, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ObjectCreationExpression result = new ObjectCreationExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public TypeReferenceExpression ObjectType
		{
			get { return _ObjectType; }
			set { _ObjectType = ElementParts.ReplaceNode(this, _ObjectType, value); }
		}
		public ExpressionCollection Arguments
		{
			get
			{
				if (_Arguments == null)
					_Arguments = new ExpressionCollection(this);
				return _Arguments;
			}
			set { _Arguments = ExpressionCollection.Replace(this, _Arguments, value); }
		}
		public void AddArgument(Expression argument)
		{
			if (argument != null)
				Arguments.Add(argument);
		}
		public int ArgumentsCount
		{
			get { return _Arguments == null ? 0 : _Arguments.Count; }
		}
		public ObjectInitializerExpression ObjectInitializer
		{
			get { return _ObjectInitializer; }
			// ReplaceDetail, not ReplaceNode, so the initializer is kept with the node's details
			// rather than with the type and the arguments.
			set { _ObjectInitializer = ElementParts.ReplaceDetail(this, _ObjectInitializer, value); }
		}
		public SourceRange ParensRange
		{
			get { return _ParensRange; }
			set { _ParensRange = value; }
		}
		public override string ToString()
		{
			// The text holds the type and the arguments only; the initializer is left out of it.
			return String.Format("new {0}({1})", _ObjectType, ExpressionCollection.Join(_Arguments));
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ObjectCreationExpression; }
		}
		ITypeReferenceExpression IObjectCreationExpression.ObjectType
		{
			get { return _ObjectType; }
		}
		IObjectInitializerExpression IObjectCreationExpression.ObjectInitializer
		{
			get { return _ObjectInitializer; }
		}
		IExpressionCollection IObjectCreationExpression.Arguments
		{
			get { return Arguments; }
		}
	}

	/// <summary>
	/// new T[dimensions] { initializer }.
	/// </summary>
	[Serializable]
	public class ArrayCreateExpression : Expression, IArrayCreateExpression
	{
		/// <summary>
		/// The element type, attached as a node.
		/// </summary>
		TypeReferenceExpression _BaseType;
		/// <summary>
		/// The sizes; there is no setter, so they are changed only through the collection the
		/// getter returns.
		/// </summary>
		ExpressionCollection _Dimensions;
		ArrayInitializerExpression _Initializer;
		bool _IsStackAlloc;
		ArrayKindModifier _ArrayKind;
		bool _HasNOGCModifier;

		/// <summary>
		/// True for a creation on the native heap written with Managed C++'s __nogc.
		/// </summary>
		public bool HasNOGCModifier
		{
			get { return _HasNOGCModifier; }
			set { _HasNOGCModifier = value; }
		}

		public ArrayCreateExpression()
		{
		}
		/// <summary>
		/// Only the name range is taken from the type; the name and the full range are left as they
		/// are.
		/// </summary>
		public ArrayCreateExpression(TypeReferenceExpression baseType)
		{
			BaseType = baseType;
			if (baseType != null)
				NameRange = baseType.NameRange;
		}
		public ArrayCreateExpression(TypeReferenceExpression baseType, ExpressionCollection dimensions)
			: this(baseType)
		{
			// Each size is added one by one to this node's own collection, so the collection
			// passed in is never adopted; null gives no sizes.
			if (dimensions != null)
				foreach (Expression dimension in dimensions)
					Dimensions.Add(dimension);
		}
		public ArrayCreateExpression(TypeReferenceExpression baseType, ExpressionCollection dimensions, ArrayInitializerExpression initializer)
			: this(baseType, dimensions)
		{
			// The two constructors it chains to run first, so the type and sizes are attached
			// before the initializer.
			Initializer = initializer;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ArrayCreateExpression creation = source as ArrayCreateExpression;
			if (creation == null)
				return;
			// The stackalloc flag and the array kind are plain values copied from the source; the
			// type, initializer and sizes are cloned.
			_IsStackAlloc = creation._IsStackAlloc;
			_ArrayKind = creation._ArrayKind;
			_BaseType = ElementParts.GetClone(creation, this, creation._BaseType, options) as TypeReferenceExpression;
			_Initializer = ElementParts.GetClone(creation, this, creation._Initializer, options) as ArrayInitializerExpression;
			_Dimensions = ExpressionCollection.CloneParts(creation, this, creation._Dimensions, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_BaseType = ElementParts.Swap(_BaseType, oldElement, newElement);
			// The type and the initializer take the value Swap returns, and the size collection is
			// swapped in place.
			_Initializer = ElementParts.Swap(_Initializer, oldElement, newElement);
			ElementParts.Swap(_Dimensions, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ArrayCreateExpression result = new ArrayCreateExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		/// <summary>
		/// The type of the elements.
		/// </summary>
		public TypeReferenceExpression BaseType
		{
			get { return _BaseType; }
			set { _BaseType = ElementParts.ReplaceNode(this, _BaseType, value); }
		}
		/// <summary>
		/// The sizes given in the brackets.
		/// </summary>
		public ExpressionCollection Dimensions
		{
			get
			{
				// Created on first use with this node as owner; the constructors that take sizes
				// fill it through here.
				if (_Dimensions == null)
					_Dimensions = new ExpressionCollection(this);
				return _Dimensions;
			}
		}
		public ArrayInitializerExpression Initializer
		{
			get { return _Initializer; }
			// Attached as a detail node through ReplaceDetail, so an initializer counts with the
			// details and not with the type.
			set { _Initializer = ElementParts.ReplaceDetail(this, _Initializer, value); }
		}
		/// <summary>
		/// True for C#'s stackalloc.
		/// </summary>
		public bool IsStackAlloc
		{
			get { return _IsStackAlloc; }
			set { _IsStackAlloc = value; }
		}
		/// <summary>
		/// The C++/CLI heap (__gc, __nogc) or marker (^, %) of the created array.
		/// </summary>
		public ArrayKindModifier ArrayKind
		{
			get { return _ArrayKind; }
			set { _ArrayKind = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ArrayCreateExpression; }
		}
		ITypeReferenceExpression IArrayCreateExpression.BaseType
		{
			get { return _BaseType; }
		}
		IExpressionCollection IArrayCreateExpression.Dimensions
		{
			get { return Dimensions; }
		}
		IArrayInitializerExpression IArrayCreateExpression.Initializer
		{
			get { return _Initializer; }
		}
	}

	/// <summary>
	/// { a, b, c }: the elements of an array.
	/// </summary>
	[Serializable]
	public class ArrayInitializerExpression : Expression, IArrayInitializerExpression
	{
		/// <summary>
		/// The elements, created lazily with this node as owner.
		/// </summary>
		ExpressionCollection _Initializers;

		public ArrayInitializerExpression()
		{
		}
		public ArrayInitializerExpression(ExpressionCollection initializers)
		{
			// Items are copied one by one into this node's own collection rather than adopting the
			// one passed in; null or empty gives no elements.
			if (initializers != null)
				foreach (Expression initializer in initializers)
					Initializers.Add(initializer);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ArrayInitializerExpression initializer = source as ArrayInitializerExpression;
			if (initializer != null)
				_Initializers = ExpressionCollection.CloneParts(initializer, this, initializer._Initializers, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			ElementParts.Swap(_Initializers, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ArrayInitializerExpression result = new ArrayInitializerExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public ExpressionCollection Initializers
		{
			get
			{
				if (_Initializers == null)
					_Initializers = new ExpressionCollection(this);
				return _Initializers;
			}
		}
		public override string ToString()
		{
			// Braces round the joined elements, so elements a, b and c read as {, then the joined
			// a, b and c, then }. A null collection is passed to Join as it is.
			return "{" + ExpressionCollection.Join(_Initializers) + "}";
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ArrayInitializerExpression; }
		}
		IExpressionCollection IArrayInitializerExpression.Initializers
		{
			get { return Initializers; }
		}
	}

	/// <summary>
	/// { A = 1, B = 2 } after an object creation.
	/// </summary>
	[Serializable]
	public class ObjectInitializerExpression : Expression, IObjectInitializerExpression
	{
		/// <summary>
		/// The member assignments, created lazily with this initializer as owner.
		/// </summary>
		ExpressionCollection _Initializers;

		public ObjectInitializerExpression()
		{
		}
		/// <summary>
		/// Items are copied one by one into this initializer's collection; a null collection gives
		/// none.
		/// </summary>
		public ObjectInitializerExpression(ExpressionCollection initializers)
		{
			if (initializers != null)
				foreach (Expression initializer in initializers)
					Initializers.Add(initializer);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ObjectInitializerExpression initializer = source as ObjectInitializerExpression;
			if (initializer != null)
				_Initializers = ExpressionCollection.CloneParts(initializer, this, initializer._Initializers, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			ElementParts.Swap(_Initializers, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ObjectInitializerExpression result = new ObjectInitializerExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public ExpressionCollection Initializers
		{
			get
			{
				if (_Initializers == null)
					_Initializers = new ExpressionCollection(this);
				return _Initializers;
			}
		}
		public void AddInitializer(Expression initializer)
		{
			// A null initializer is ignored; any other one is added and creates the collection
			// when needed.
			if (initializer != null)
				Initializers.Add(initializer);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ObjectInitializerExpression; }
		}
		IExpressionCollection IObjectInitializerExpression.Initializers
		{
			get { return Initializers; }
		}
	}

	/// <summary>
	/// Name = value inside an object initializer or an anonymous type.
	/// </summary>
	[Serializable]
	public class MemberInitializerExpression : Expression, IMemberInitializerExpression
	{
		/// <summary>
		/// The assigned value, attached as a detail node; the member's name is kept in the
		/// inherited name field.
		/// </summary>
		Expression _Value;
		bool _IsKey;

		public MemberInitializerExpression()
		{
		}
		/// <summary>
		/// The name goes straight into the field, and the value goes through the property so it is
		/// attached.
		/// </summary>
		public MemberInitializerExpression(string name, Expression value)
		{
			_Name = name;
			Value = value;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			MemberInitializerExpression initializer = source as MemberInitializerExpression;
			if (initializer == null)
				return;
			// The key flag is copied as a plain value; the value expression is cloned.
			_IsKey = initializer._IsKey;
			_Value = ElementParts.GetClone(initializer, this, initializer._Value, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Value = ElementParts.Swap(_Value, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			MemberInitializerExpression result = new MemberInitializerExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public Expression Value
		{
			get { return _Value; }
			// ReplaceDetail keeps the value among this node's details, and the field takes its
			// return value.
			set { _Value = ElementParts.ReplaceDetail(this, _Value, value); }
		}
		/// <summary>
		/// True for a member of an anonymous type that takes part in its equality (VB's Key).
		/// </summary>
		public bool IsKey
		{
			get { return _IsKey; }
			set { _IsKey = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.MemberInitializerExpression; }
		}
		IExpression IMemberInitializerExpression.Value
		{
			get { return _Value; }
		}
	}

	/// <summary>
	/// delegate (parameters) { statements }: the parameters are detail nodes, the statements
	/// nodes.
	/// </summary>
	[Serializable]
	public class AnonymousMethodExpression : Expression, IAnonymousMethodExpression, IWithParameters
	{
		/// <summary>
		/// The parameter list; it is made with no owner, so attaching each parameter is done by
		/// AddParameter.
		/// </summary>
		LanguageElementCollection _Parameters;
		SourceRange _BlockStart;
		SourceRange _BlockEnd;
		SourceRange _ParamOpenRange;
		SourceRange _ParamCloseRange;

		public AnonymousMethodExpression()
		{
		}
		/// <summary>
		/// The ranges are plain values; each parameter is cloned one by one into a new list, and a
		/// source without a list leaves this copy's list null.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			AnonymousMethodExpression method = source as AnonymousMethodExpression;
			if (method == null)
				return;
			_BlockStart = method._BlockStart;
			_BlockEnd = method._BlockEnd;
			_ParamOpenRange = method._ParamOpenRange;
			_ParamCloseRange = method._ParamCloseRange;
			if (method._Parameters != null)
			{
				_Parameters = new LanguageElementCollection();
				foreach (LanguageElement parameter in method._Parameters)
					_Parameters.Add(ElementParts.GetClone(method, this, parameter, options));
			}
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// The parameter list is swapped in place; statements are not held in a field, so there
			// is nothing else to update here.
			ElementParts.Swap(_Parameters, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AnonymousMethodExpression result = new AnonymousMethodExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		/// <summary>
		/// The parameters (Param elements, or lambda parameters without types).
		/// </summary>
		public LanguageElementCollection Parameters
		{
			get
			{
				// Created empty on first read; an element added to this list directly is not
				// attached as a detail node.
				if (_Parameters == null)
					_Parameters = new LanguageElementCollection();
				return _Parameters;
			}
		}
		public int ParameterCount
		{
			get { return _Parameters == null ? 0 : _Parameters.Count; }
		}
		public void AddParameter(LanguageElement parameter)
		{
			if (parameter == null)
				return;
			// Both steps are needed: the list is what Parameters and ParameterCount read, and the
			// detail node attaches the parameter to the tree.
			Parameters.Add(parameter);
			AddDetailNode(parameter);
		}
		public void AddStatement(LanguageElement statement)
		{
			// A statement becomes a plain node of this method and is not stored in any field.
			AddNode(statement);
		}
		public SourceRange BlockStart
		{
			get { return _BlockStart; }
			set { _BlockStart = value; }
		}
		public SourceRange BlockEnd
		{
			get { return _BlockEnd; }
			set { _BlockEnd = value; }
		}
		public SourceRange ParamOpenRange
		{
			get { return _ParamOpenRange; }
			set { _ParamOpenRange = value; }
		}
		public SourceRange ParamCloseRange
		{
			get { return _ParamCloseRange; }
			set { _ParamCloseRange = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AnonymousMethodExpression; }
		}
		IParameterElementCollection IWithParameters.Parameters
		{
			// Goes through the IAnonymousMethodExpression member, so both interfaces give the same
			// filtered view.
			get { return ((IAnonymousMethodExpression)this).Parameters; }
		}
		IParameterElementCollection IAnonymousMethodExpression.Parameters
		{
			get
			{
				// A new collection is built on each read, so changes to it do not reach this node.
				// Only IParameterElement entries are taken: a list of two Param elements and one
				// other element gives two.
				LiteParameterElementCollection result = new LiteParameterElementCollection();
				if (_Parameters != null)
					foreach (LanguageElement parameter in _Parameters)
						if (parameter is IParameterElement)
							result.Add(parameter);
				return result;
			}
		}
	}

	/// <summary>
	/// (parameters) => body; an expression body is the lambda's one node.
	/// </summary>
	[Serializable]
	public class LambdaExpression : AnonymousMethodExpression, ILambdaExpression
	{
		/// <summary>
		/// The range of the arrow; the parameters and body are kept by the base class.
		/// </summary>
		SourceRange _OperatorRange;

		public LambdaExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			// The base copies the parameters and the ranges first; the arrow range is copied only
			// when the source is a lambda as well.
			base.CloneDataFrom(source, options);
			LambdaExpression lambda = source as LambdaExpression;
			if (lambda != null)
				_OperatorRange = lambda._OperatorRange;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			LambdaExpression result = new LambdaExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			// Overridden so the resolver gets this typed as LambdaExpression, and overload
			// resolution then picks its most specific method for a lambda over the one for
			// anonymous methods.
			return resolver == null ? null : resolver.Resolve(this);
		}
		/// <summary>
		/// The range of the lambda operator (=&gt;).
		/// </summary>
		public SourceRange OperatorRange
		{
			get { return _OperatorRange; }
			set { _OperatorRange = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.LambdaExpression; }
		}
	}
}
