namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	/// <summary>
	/// Which member visibilities a scope loads when it leaves out internal or private members.
	/// </summary>
	internal static class MemberVisibility {
		/// <summary>
		/// What another assembly can reach: public members and those that derived types see.
		/// </summary>
		public static bool IsVisibleWithoutInternals(Visibility visibility) {
			return visibility == Visibility.Public || visibility == Visibility.Family || visibility == Visibility.FamilyOrAssembly;
		}
		public static bool IsVisibleWithoutPrivates(Visibility visibility) {
			return visibility != Visibility.Private && visibility != Visibility.NotReferenceable;
		}
	}
}
