namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The access written before a C++ base class ("class A : public virtual B"). Default (none
	/// written) is Unspecified, which the code generator writes as nothing.
	/// </summary>
	public enum AncestorVisibilityType
	{
		Unspecified,
		Default = Unspecified,
		Public,
		Private,
		Protected,
		Internal,
		ProtectedPublic,
		ProtectedPrivate,
		PrivateProtected,
		PublicProtected,
		Virtual,
		PublicVirtual,
		ProtectedVirtual,
		VirtualPublic,
		VirtualProtected
	}
}
