/*
 * Lists access levels for a declaration, with None for no modifier.
 */
namespace DevExpress.Refactor.Core
{
	#region DevExpress.Refactor.Core.DeclarationVisibility
	public enum DeclarationVisibility
	{
		None,
		Private,
		Public,
		Internal,
		Protected,
		ProtectedInternal
	}
	#endregion
}
