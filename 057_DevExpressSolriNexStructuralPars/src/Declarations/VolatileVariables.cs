using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A C++ volatile variable ("volatile int ready;").
	/// </summary>
	[Serializable]
	public class Volatile : Variable
	{
		public Volatile()
		{
		}
		public Volatile(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Volatile result = new Volatile();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Volatile; }
		}
	}

	/// <summary>
	/// A C++ volatile variable with its initial value ("volatile int ready = 0;").
	/// </summary>
	[Serializable]
	public class InitializedVolatile : InitializedVariable
	{
		/// <summary>
		/// The initial value (the same as Expression).
		/// </summary>
		public Expression Value
		{
			get { return Expression; }
			set { Expression = value; }
		}
		public InitializedVolatile()
		{
		}
		public InitializedVolatile(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			InitializedVolatile result = new InitializedVolatile();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.InitializedVolatile; }
		}
	}

	/// <summary>
	/// A C++ const volatile variable with its value ("const volatile int port = 0x60;").
	/// </summary>
	[Serializable]
	public class ConstVolatile : Const
	{
		public ConstVolatile()
		{
		}
		public ConstVolatile(string name)
			: base(name)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ConstVolatile result = new ConstVolatile();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ConstVolatile; }
		}
	}
}
