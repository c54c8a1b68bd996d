/*
 * Defines the C++ and C++/CLI type kinds as thin subclasses of the general Class, Struct and
 * Interface elements. Each class is paired with a marker interface, so callers can test the kind
 * by interface type as well as by ElementType. Every class adds only two things. Its Clone builds
 * an empty instance of its own concrete type and copies state in through CloneDataFrom, so a clone
 * keeps its kind. Its ElementType override returns its own LanguageElementType value. Names pass
 * straight to the base constructors, and all data, members and ranges live in the base classes.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The marker interfaces have no members of their own. Each only narrows its base element
	/// interface, so a test such as element is IRefClassElement picks out one kind, while code
	/// written for IClassElement still accepts it.
	/// </summary>
	public interface IRefClassElement : IClassElement
	{
	}
	public interface IRefStructElement : IStructElement
	{
	}
	public interface IValueClassElement : IClassElement
	{
	}
	public interface IValueStructElement : IStructElement
	{
	}
	public interface IInterfaceClassElement : IInterfaceElement
	{
	}
	public interface IInterfaceStructElement : IInterfaceElement
	{
	}
	/// <summary>
	/// A union is modelled as a class, so anything that takes an IClassElement also takes a union.
	/// </summary>
	public interface IUnionElement : IClassElement
	{
	}

	/// <summary>
	/// A C++/CLI reference class (ref class).
	/// </summary>
	[Serializable]
	public class ManagedClass : Class, IRefClassElement
	{
		public ManagedClass()
		{
		}
		public ManagedClass(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Creating the concrete type here and filling it through CloneDataFrom keeps the
			// clone's ElementType equal to the original's; every class in this file repeats this
			// pattern.
			ManagedClass result = new ManagedClass();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			// This value, not the base class, tells a ManagedClass apart from a plain Class
			// carrying the same data.
			get { return LanguageElementType.ManagedClass; }
		}
	}

	/// <summary>
	/// A C++/CLI reference struct (ref struct).
	/// </summary>
	[Serializable]
	public class ManagedStruct : Struct, IRefStructElement
	{
		public ManagedStruct()
		{
		}
		public ManagedStruct(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ManagedStruct result = new ManagedStruct();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ManagedStruct; }
		}
	}

	/// <summary>
	/// A C++/CLI value class.
	/// </summary>
	[Serializable]
	public class ValueClass : Class, IValueClassElement
	{
		public ValueClass()
		{
		}
		public ValueClass(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ValueClass result = new ValueClass();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ValueClass; }
		}
	}

	/// <summary>
	/// A C++/CLI value struct.
	/// </summary>
	[Serializable]
	public class ValueStruct : Struct, IValueStructElement
	{
		public ValueStruct()
		{
		}
		public ValueStruct(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ValueStruct result = new ValueStruct();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ValueStruct; }
		}
	}

	/// <summary>
	/// A C++/CLI interface class.
	/// </summary>
	[Serializable]
	public class InterfaceClass : Interface, IInterfaceClassElement
	{
		/// <summary>
		/// This derives from Interface rather than Class, so interface class and interface struct
		/// differ only in ElementType and marker interface.
		/// </summary>
		public InterfaceClass()
		{
		}
		public InterfaceClass(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			InterfaceClass result = new InterfaceClass();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.InterfaceClass; }
		}
	}

	/// <summary>
	/// A C++/CLI interface struct.
	/// </summary>
	[Serializable]
	public class InterfaceStruct : Interface, IInterfaceStructElement
	{
		public InterfaceStruct()
		{
		}
		public InterfaceStruct(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			InterfaceStruct result = new InterfaceStruct();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.InterfaceStruct; }
		}
	}

	/// <summary>
	/// A C++ union: a class whose fields share their storage.
	/// </summary>
	[Serializable]
	public class Union : Class, IUnionElement
	{
		public Union()
		{
		}
		public Union(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Same pattern as the other kinds: the empty Union receives the source's data, so the
			// clone still reports LanguageElementType.Union.
			Union result = new Union();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Union; }
		}
	}
}
