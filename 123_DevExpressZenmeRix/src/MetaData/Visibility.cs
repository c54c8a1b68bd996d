/*
 * Access levels run from Private at 0 to Public at 5, and NotReferenceable sits below them at -1.
 */
namespace DevExpress.ZenmeRix.MetaData {

	public enum Visibility {
		NotReferenceable = -1,
		Private = 0,
		Family = 1,
		Assembly = 2,
		FamilyAndAssembly = 3,
		FamilyOrAssembly = 4,
		Public = 5
	}
}
