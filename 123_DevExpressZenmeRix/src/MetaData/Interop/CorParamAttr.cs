namespace DevExpress.ZenmeRix.MetaData.Interop {
	/// <summary>
	/// Reads the ParamAttributes flags of a Param row (ECMA-335 Partition II, 23.1.13).
	/// </summary>
	static class CorParamAttr {
		const uint pdIn = 0x0001;
		const uint pdOut = 0x0002;
		const uint pdOptional = 0x0010;

		public static bool IsPdIn(uint flags) {
			return (flags & pdIn) != 0;
		}
		public static bool IsPdOut(uint flags) {
			return (flags & pdOut) != 0;
		}
		public static bool IsPdOptional(uint flags) {
			return (flags & pdOptional) != 0;
		}
	}
}
