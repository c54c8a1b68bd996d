using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A property or an indexer (a property with parameters). Its accessors (get and set) are its
	/// nodes.
	/// </summary>
	[Serializable]
	public class Property : MemberWithParameters, IPropertyElement
	{
		bool _IsAutoImplemented;
		protected SourceRange _IndexOpenRange;
		protected SourceRange _IndexCloseRange;

		public Property()
		{
		}
		public Property(string name)
			: base(name)
		{
		}
		public Property(string memberType, string name)
			: base(memberType, name)
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Property property = source as Property;
			if (property == null)
				return;
			_IsAutoImplemented = property._IsAutoImplemented;
			_IndexOpenRange = property._IndexOpenRange;
			_IndexCloseRange = property._IndexCloseRange;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Property result = new Property();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Property; }
		}
		public override int GetImageIndex()
		{
			return 34;
		}

		#region Accessors
		public Get Getter
		{
			get { return FindChildByElementType(LanguageElementType.PropertyAccessorGet, false) as Get; }
		}
		public Set Setter
		{
			get { return FindChildByElementType(LanguageElementType.PropertyAccessorSet, false) as Set; }
		}
		public bool HasGetter
		{
			get { return Getter != null; }
		}
		public bool HasSetter
		{
			get { return Setter != null; }
		}
		IMethodElement IPropertyElement.GetMethod
		{
			get { return Getter; }
		}
		IMethodElement IPropertyElement.SetMethod
		{
			get { return Setter; }
		}
		/// <summary>
		/// Read-only: declared so (VB), or with a getter and no setter.
		/// </summary>
		public override bool IsReadOnly
		{
			get { return base.IsReadOnly || (HasGetter && !HasSetter); }
			set { base.IsReadOnly = value; }
		}
		public override bool IsWriteOnly
		{
			get { return base.IsWriteOnly || (HasSetter && !HasGetter); }
			set { base.IsWriteOnly = value; }
		}
		/// <summary>
		/// A property whose accessors have no bodies, the compiler supplying its storage.
		/// </summary>
		public bool IsAutoImplemented
		{
			get { return _IsAutoImplemented; }
			set { _IsAutoImplemented = value; }
		}
		#endregion

		#region Indexers
		/// <summary>
		/// An indexer, or a property with parameters (VB).
		/// </summary>
		public bool IsIndexed
		{
			get { return ParameterCount > 0; }
		}
		public SourceRange IndexOpenRange
		{
			get { return _IndexOpenRange; }
		}
		public SourceRange IndexCloseRange
		{
			get { return _IndexCloseRange; }
		}
		#endregion
	}

	/// <summary>
	/// An event. Its accessors (add, remove, raise) are its nodes.
	/// </summary>
	[Serializable]
	public class Event : MemberWithParameters, IEventElement
	{
		Expression _Initializer;
		bool _IsInterfaceEvent;

		public Event()
		{
		}
		public Event(string name)
			: base(name)
		{
		}
		public Event(string memberType, string name)
			: base(memberType, name)
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Event element = source as Event;
			if (element == null)
				return;
			_IsInterfaceEvent = element._IsInterfaceEvent;
			_Initializer = CloneDetail(element, element._Initializer, options) as Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Event result = new Event();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Event; }
		}
		public override int GetImageIndex()
		{
			return 17;
		}
		public EventAdd Adder
		{
			get { return FindChildByElementType(LanguageElementType.EventAdd, false) as EventAdd; }
		}
		public EventRemove Remover
		{
			get { return FindChildByElementType(LanguageElementType.EventRemove, false) as EventRemove; }
		}
		public EventRaise Raise
		{
			get { return FindChildByElementType(LanguageElementType.EventRaise, false) as EventRaise; }
		}
		IMethodElement IEventElement.AddMethod
		{
			get { return Adder; }
		}
		IMethodElement IEventElement.RemoveMethod
		{
			get { return Remover; }
		}
		IMethodElement IEventElement.RaiseMethod
		{
			get { return Raise; }
		}
		/// <summary>
		/// The handler a field-like event is initialized with, or null.
		/// </summary>
		public Expression Initializer
		{
			get { return _Initializer; }
			set
			{
				ClearInitializer();
				_Initializer = value;
				if (value != null)
					AddDetailNode(value);
			}
		}
		IExpression IEventElement.Initializer
		{
			get { return _Initializer; }
		}
		public void ClearInitializer()
		{
			if (_Initializer != null)
				RemoveDetailNode(_Initializer);
			_Initializer = null;
		}
		/// <summary>
		/// A C++ event declared in an interface.
		/// </summary>
		public bool IsInterfaceEvent
		{
			get { return _IsInterfaceEvent; }
			set { _IsInterfaceEvent = value; }
		}
	}

	/// <summary>
	/// An accessor of a property or an event. Its statements are its nodes.
	/// </summary>
	[Serializable]
	public abstract class Accessor : MemberWithParameters, IMethodElement
	{
		bool _IsPrototype;
		BaseVariable _ImplicitVariable;

		protected Accessor()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Accessor accessor = source as Accessor;
			if (accessor != null)
				_IsPrototype = accessor._IsPrototype;
		}
		/// <summary>
		/// A C++ accessor declared without a body.
		/// </summary>
		public bool IsPrototype
		{
			get { return _IsPrototype; }
			set { _IsPrototype = value; }
		}
		public override bool HasDelimitedBlock
		{
			get { return !_IsPrototype && base.HasDelimitedBlock; }
		}
		/// <summary>
		/// The property that holds the accessor, or null.
		/// </summary>
		public Property GetParentProperty()
		{
			return Parent as Property;
		}
		/// <summary>
		/// The variable that holds a VB get accessor's result under the property's name.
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

		#region IMethodElement
		/// <summary>
		/// An accessor is a method of a property or of an event.
		/// </summary>
		MethodTypeEnum IMethodElement.MethodType
		{
			get { return this is EventAccessor ? MethodTypeEnum.Event : MethodTypeEnum.Property; }
		}
		bool IMethodElement.IsExtensionMethod()
		{
			return false;
		}
		bool IMethodElement.IsMainProcedure()
		{
			return false;
		}
		bool IMethodElement.IsInitializeComponent()
		{
			return false;
		}
		bool IMethodElement.IsConstructor
		{
			get { return false; }
		}
		bool IMethodElement.IsDestructor
		{
			get { return false; }
		}
		bool IMethodElement.IsTypeInitializer
		{
			get { return false; }
		}
		IBaseVariable IMethodElement.ImplicitVariable
		{
			get { return _ImplicitVariable; }
		}
		bool IMethodElement.IsMemberFunctionConst
		{
			get { return false; }
		}
		bool IMethodElement.IsClassOperator
		{
			get { return false; }
		}
		bool IMethodElement.IsImplicitCast
		{
			get { return false; }
		}
		bool IMethodElement.IsExplicitCast
		{
			get { return false; }
		}
		bool IMethodElement.IsWebMethod
		{
			get { return false; }
		}
		/// <summary>
		/// An accessor handles no event.
		/// </summary>
		IExpressionCollection IMethodElement.HandlesExpressions
		{
			get { return new ExpressionCollection(); }
		}
		IExpressionCollection IMethodElement.ImplementsExpressions
		{
			get { return ImplementsExpressions; }
		}
		string IMethodElement.Lib
		{
			get { return String.Empty; }
		}
		string IMethodElement.Alias
		{
			get { return String.Empty; }
		}
		#endregion
	}

	/// <summary>
	/// An accessor of a property: get or set.
	/// </summary>
	[Serializable]
	public abstract class PropertyAccessor : Accessor
	{
		protected PropertyAccessor()
		{
		}
		/// <summary>
		/// The name of the property that holds the accessor.
		/// </summary>
		public string PropertyName
		{
			get
			{
				Property property = GetParentProperty();
				return property == null ? String.Empty : property.Name;
			}
		}
		/// <summary>
		/// The type the accessor gets or sets (C++ accessors declare it).
		/// </summary>
		public TypeReferenceExpression AcessorType
		{
			get { return MemberTypeReference; }
			set { MemberTypeReference = value; }
		}
	}

	/// <summary>
	/// The get accessor of a property.
	/// </summary>
	[Serializable]
	public class Get : PropertyAccessor
	{
		public Get()
		{
			_Name = "get";
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Get result = new Get();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.PropertyAccessorGet; }
		}
	}

	/// <summary>
	/// The set accessor of a property. Its parameter, value, is implicit in C#.
	/// </summary>
	[Serializable]
	public class Set : PropertyAccessor
	{
		public Set()
		{
			_Name = "set";
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Set result = new Set();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.PropertyAccessorSet; }
		}
	}

	/// <summary>
	/// An accessor of an event: add, remove or raise.
	/// </summary>
	[Serializable]
	public abstract class EventAccessor : Accessor
	{
		protected EventAccessor()
		{
		}
		/// <summary>
		/// The name of the event that holds the accessor.
		/// </summary>
		public string EventName
		{
			get
			{
				Event parent = Parent as Event;
				return parent == null ? String.Empty : parent.Name;
			}
		}
	}

	[Serializable]
	public class EventAdd : EventAccessor
	{
		public EventAdd()
		{
			_Name = "add";
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			EventAdd result = new EventAdd();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.EventAdd; }
		}
	}

	[Serializable]
	public class EventRemove : EventAccessor
	{
		public EventRemove()
		{
			_Name = "remove";
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			EventRemove result = new EventRemove();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.EventRemove; }
		}
	}

	[Serializable]
	public class EventRaise : EventAccessor
	{
		public EventRaise()
		{
			_Name = "raise";
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			EventRaise result = new EventRaise();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.EventRaise; }
		}
	}
}
