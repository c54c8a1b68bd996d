#region #MemberVisibility
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Illegal is the zero value, so an unset field reads as Illegal rather than as a real access
	/// level.
	/// </summary>
	public enum MemberVisibility : byte
	{
		Illegal,
		Local,
		Param,
		Private,
		Protected,
		ProtectedInternal,
		Internal,
		Public,
		Published,
		Friend,
		ProtectedFriend,
		/// <summary>Seen from derived types in the same assembly only.</summary>
		ProtectedAndInternal,
		/// <summary>Accesses that only some languages write (a filter names them too).</summary>
		PublicProtected,
		PublicInternal,
		VisibilityMod,
		VisibilityModPublic,
		VisibilityModProtected,
		/// <summary>A method's static local, kept between its calls.</summary>
		Static,
		ProtectedOrInternal = ProtectedInternal,
		/// <summary>The metadata names of protected, protected internal and internal.</summary>
		Family = Protected,
		FamilyOrAssembly = ProtectedInternal,
		Assembly = Internal,
		/// <summary>No access written (an accessor's own, unset).</summary>
		None = Illegal,
		/// <summary>The access of a method written without one: public.</summary>
		Default = Public
	}
}
#endregion
