namespace DevExpress.ZenmeRix.MetaData.Interop {
	/// <summary>
	/// Reads the FieldAttributes flags of a Field row (ECMA-335 Partition II, 23.1.5).
	/// </summary>
	static class CorFieldAttr {
		const uint fdFieldAccessMask = 0x0007;
		const uint fdStatic = 0x0010;
		const uint fdInitOnly = 0x0020;
		const uint fdLiteral = 0x0040;
		const uint fdNotSerialized = 0x0080;

		/// <summary>
		/// The access values of fields and methods are the same, so methods read theirs here too.
		/// </summary>
		public static Visibility GetVisibility(uint flags) {
			switch(flags & fdFieldAccessMask) {
				case 1:
					return Visibility.Private;
				case 2:
					return Visibility.FamilyAndAssembly;
				case 3:
					return Visibility.Assembly;
				case 4:
					return Visibility.Family;
				case 5:
					return Visibility.FamilyOrAssembly;
				case 6:
					return Visibility.Public;
			}
			return Visibility.NotReferenceable;
		}
		public static bool IsFdStatic(uint flags) {
			return (flags & fdStatic) != 0;
		}
		public static bool IsFdInitOnly(uint flags) {
			return (flags & fdInitOnly) != 0;
		}
		public static bool IsFdLiteral(uint flags) {
			return (flags & fdLiteral) != 0;
		}
		public static bool IsFdNotSerialized(uint flags) {
			return (flags & fdNotSerialized) != 0;
		}
	}
}
