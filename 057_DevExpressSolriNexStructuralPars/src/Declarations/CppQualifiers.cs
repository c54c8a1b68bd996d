using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The kind of a C++/CLI array or object creation: the garbage-collected (__gc) or native
	/// (__nogc) heap, or the handle (^) or tracking (%) marker written after the type.
	/// </summary>
	public enum ArrayKindModifier
	{
		None,
		Managed,
		NOGC,
		Modifier,
		Platform
	}

	/// <summary>
	/// The storage class written before a C++ declaration's type.
	/// </summary>
	public enum ArrayStorageClassQualifier
	{
		None,
		Mutable,
		Static,
		Auto,
		Register,
		Extern,
		Typedef,
		Friend
	}

	/// <summary>
	/// The const and volatile qualifiers read after a C++ declarator, and the range they cover.
	/// </summary>
	public class ConstVolatileQualifier
	{
		bool _IsConst;
		bool _IsVolatile;
		SourceRange _Range = SourceRange.Empty;

		public bool IsConst
		{
			get { return _IsConst; }
			set { _IsConst = value; }
		}
		public bool IsVolatile
		{
			get { return _IsVolatile; }
			set { _IsVolatile = value; }
		}
		public SourceRange Range
		{
			get { return _Range; }
			set { _Range = value; }
		}
	}
}
