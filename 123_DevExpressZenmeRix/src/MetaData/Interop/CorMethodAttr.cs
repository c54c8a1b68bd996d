/*
 * Tests single bits of a MethodDef row's flags word. Each method masks one bit and reports whether
 * it is set, ignoring all other bits.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	/// <summary>
	/// Reads the MethodAttributes flags of a MethodDef row (ECMA-335 Partition II, 23.1.10).
	/// </summary>
	static class CorMethodAttr {
		/// <summary>
		/// Masks for the bits tested below. For example, flags 0x0050 hold mdStatic and mdVirtual,
		/// so IsMdStatic and IsMdVirtual are true while IsMdFinal is false.
		/// </summary>
		const uint mdStatic = 0x0010;
		const uint mdFinal = 0x0020;
		const uint mdVirtual = 0x0040;
		const uint mdHideBySig = 0x0080;
		const uint mdNewSlot = 0x0100;
		const uint mdAbstract = 0x0400;
		const uint mdRTSpecialName = 0x1000;

		public static bool IsMdStatic(uint flags) {
			return (flags & mdStatic) != 0;
		}
		public static bool IsMdFinal(uint flags) {
			return (flags & mdFinal) != 0;
		}
		public static bool IsMdVirtual(uint flags) {
			return (flags & mdVirtual) != 0;
		}
		public static bool IsMdHideBySig(uint flags) {
			return (flags & mdHideBySig) != 0;
		}
		public static bool IsMdNewSlot(uint flags) {
			return (flags & mdNewSlot) != 0;
		}
		public static bool IsMdAbstract(uint flags) {
			return (flags & mdAbstract) != 0;
		}
		public static bool IsMdRTSpecialName(uint flags) {
			return (flags & mdRTSpecialName) != 0;
		}
	}
}
