/*
 * Records which modifiers a declaration carries as one combined flags value, and separately where
 * in the source each modifier keyword and the visibility keyword were found. Every boolean
 * property reads and writes its single bit through Has and Set, so those properties and Flags
 * always agree. Ranges live in a dictionary that exists only after the first SetRange, so an
 * element with no recorded positions holds none. Clone gives the copy its own flags, visibility
 * range and dictionary.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The modifiers of a declaration (static, abstract, virtual, readonly, ...) and the source range
	/// of each modifier keyword and of the visibility keyword.
	/// </summary>
	[Serializable]
	public class AccessSpecifiers : ICloneable
	{
		/// <summary>
		/// Bitwise union of every modifier present; None means no modifier, which is what IsEmpty
		/// tests.
		/// </summary>
		AccessSpecifiersFlags _Flags;
		SourceRange _VisibilityRange;
		/// <summary>
		/// Null until SetRange is first called; keyed by a single flag, with one range per modifier
		/// keyword.
		/// </summary>
		Dictionary<AccessSpecifiersFlags, SourceRange> _Ranges;

		public AccessSpecifiers()
		{
		}

		#region Flags
		public bool Has(AccessSpecifiersFlags flag)
		{
			// True only when every bit of flag is set, so a combined value such as Static|ReadOnly
			// needs both bits; passing None always returns true, because the masked result is
			// None.
			return (_Flags & flag) == flag;
		}
		public void Set(AccessSpecifiersFlags flag, bool value)
		{
			// Setting ORs the bits in and clearing ANDs with their complement, so other modifiers
			// are never touched; for example, Static|Virtual followed by Set(Static, false) leaves
			// Virtual.
			if (value)
				_Flags |= flag;
			else
				_Flags &= ~flag;
		}
		public AccessSpecifiersFlags Flags
		{
			get { return _Flags; }
			// Replaces all modifiers at once but leaves recorded ranges alone, so a range can
			// remain for a flag that is no longer set.
			set { _Flags = value; }
		}
		public bool IsEmpty
		{
			get { return _Flags == AccessSpecifiersFlags.None; }
		}
		public bool IsAbstract { get { return Has(AccessSpecifiersFlags.Abstract); } set { Set(AccessSpecifiersFlags.Abstract, value); } }
		public bool IsOverride { get { return Has(AccessSpecifiersFlags.Override); } set { Set(AccessSpecifiersFlags.Override, value); } }
		public bool IsReadOnly { get { return Has(AccessSpecifiersFlags.ReadOnly); } set { Set(AccessSpecifiersFlags.ReadOnly, value); } }
		public bool IsStatic { get { return Has(AccessSpecifiersFlags.Static); } set { Set(AccessSpecifiersFlags.Static, value); } }
		public bool IsExtern { get { return Has(AccessSpecifiersFlags.Extern); } set { Set(AccessSpecifiersFlags.Extern, value); } }
		public bool IsVirtual { get { return Has(AccessSpecifiersFlags.Virtual); } set { Set(AccessSpecifiersFlags.Virtual, value); } }
		public bool IsNew { get { return Has(AccessSpecifiersFlags.New); } set { Set(AccessSpecifiersFlags.New, value); } }
		public bool IsVolatile { get { return Has(AccessSpecifiersFlags.Volatile); } set { Set(AccessSpecifiersFlags.Volatile, value); } }
		public bool IsSealed { get { return Has(AccessSpecifiersFlags.Sealed); } set { Set(AccessSpecifiersFlags.Sealed, value); } }
		public bool IsUnsafe { get { return Has(AccessSpecifiersFlags.Unsafe); } set { Set(AccessSpecifiersFlags.Unsafe, value); } }
		public bool IsWithEvents { get { return Has(AccessSpecifiersFlags.WithEvents); } set { Set(AccessSpecifiersFlags.WithEvents, value); } }
		public bool IsWriteOnly { get { return Has(AccessSpecifiersFlags.WriteOnly); } set { Set(AccessSpecifiersFlags.WriteOnly, value); } }
		public bool IsDefault { get { return Has(AccessSpecifiersFlags.Default); } set { Set(AccessSpecifiersFlags.Default, value); } }
		public bool IsOverloads { get { return Has(AccessSpecifiersFlags.Overloads); } set { Set(AccessSpecifiersFlags.Overloads, value); } }
		public bool IsAuto { get { return Has(AccessSpecifiersFlags.Auto); } set { Set(AccessSpecifiersFlags.Auto, value); } }
		public bool IsRegister { get { return Has(AccessSpecifiersFlags.Register); } set { Set(AccessSpecifiersFlags.Register, value); } }
		public bool IsInline { get { return Has(AccessSpecifiersFlags.Inline); } set { Set(AccessSpecifiersFlags.Inline, value); } }
		public bool IsExplicit { get { return Has(AccessSpecifiersFlags.Explicit); } set { Set(AccessSpecifiersFlags.Explicit, value); } }
		public bool IsFriend { get { return Has(AccessSpecifiersFlags.Friend); } set { Set(AccessSpecifiersFlags.Friend, value); } }
		public bool IsTypeDef { get { return Has(AccessSpecifiersFlags.TypeDef); } set { Set(AccessSpecifiersFlags.TypeDef, value); } }
		public bool IsMutable { get { return Has(AccessSpecifiersFlags.Mutable); } set { Set(AccessSpecifiersFlags.Mutable, value); } }
		public bool IsConst { get { return Has(AccessSpecifiersFlags.Const); } set { Set(AccessSpecifiersFlags.Const, value); } }
		public bool IsConstVolatile { get { return Has(AccessSpecifiersFlags.ConstVolatile); } set { Set(AccessSpecifiersFlags.ConstVolatile, value); } }
		public bool IsPartial { get { return Has(AccessSpecifiersFlags.Partial); } set { Set(AccessSpecifiersFlags.Partial, value); } }
		public bool IsPureVirtual { get { return Has(AccessSpecifiersFlags.PureVirtual); } set { Set(AccessSpecifiersFlags.PureVirtual, value); } }
		#endregion

		#region Ranges
		/// <summary>
		/// The range of the keyword of the modifier, or an empty range.
		/// </summary>
		public SourceRange GetRange(AccessSpecifiersFlags flag)
		{
			SourceRange range;
			// A flag with no recorded range, or no dictionary at all, yields SourceRange.Empty
			// rather than failing.
			if (_Ranges != null && _Ranges.TryGetValue(flag, out range))
				return range;
			return SourceRange.Empty;
		}
		public void SetRange(AccessSpecifiersFlags flag, SourceRange range)
		{
			if (_Ranges == null)
				_Ranges = new Dictionary<AccessSpecifiersFlags, SourceRange>();
			// Uses indexer assignment, so recording the same flag twice keeps only the later
			// range.
			_Ranges[flag] = range;
		}
		public void SetVisibilityRange(SourceRange range)
		{
			_VisibilityRange = range;
		}
		public SourceRange VisibilityRange
		{
			get { return _VisibilityRange; }
		}
		#endregion

		public AccessSpecifiers Clone()
		{
			AccessSpecifiers result = new AccessSpecifiers();
			result._Flags = _Flags;
			result._VisibilityRange = _VisibilityRange;
			if (_Ranges != null)
				result._Ranges = new Dictionary<AccessSpecifiersFlags, SourceRange>(_Ranges);
			return result;
		}
		/// <summary>
		/// Explicit interface member, so callers that hold the concrete type get the typed Clone
		/// instead.
		/// </summary>
		object ICloneable.Clone()
		{
			return Clone();
		}
		public override string ToString()
		{
			// Shows the enum's own formatting of the combined value, not the source keywords.
			return _Flags.ToString();
		}
	}
}
