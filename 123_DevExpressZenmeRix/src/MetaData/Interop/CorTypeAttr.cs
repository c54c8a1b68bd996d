namespace DevExpress.ZenmeRix.MetaData.Interop {
	/// <summary>
	/// Reads the TypeAttributes flags of a TypeDef row (ECMA-335 Partition II, 23.1.15).
	/// </summary>
	static class CorTypeAttr {
		const uint tdVisibilityMask = 0x0007;
		const uint tdNestedPublic = 0x0002;
		const uint tdInterface = 0x0020;
		const uint tdAbstract = 0x0080;
		const uint tdSealed = 0x0100;

		/// <summary>
		/// A top-level type that is not public is visible to its assembly only.
		/// </summary>
		public static Visibility GetVisibility(uint flags) {
			switch(flags & tdVisibilityMask) {
				case 0:
					return Visibility.Assembly;
				case 1:
				case 2:
					return Visibility.Public;
				case 3:
					return Visibility.Private;
				case 4:
					return Visibility.Family;
				case 5:
					return Visibility.Assembly;
				case 6:
					return Visibility.FamilyAndAssembly;
			}
			return Visibility.FamilyOrAssembly;
		}
		public static bool IsTdNested(uint flags) {
			return (flags & tdVisibilityMask) >= tdNestedPublic;
		}
		public static bool IsTdInterface(uint flags) {
			return (flags & tdInterface) != 0;
		}
		public static bool IsTdAbstract(uint flags) {
			return (flags & tdAbstract) != 0;
		}
		public static bool IsTdSealed(uint flags) {
			return (flags & tdSealed) != 0;
		}
	}
}
