// IDE stand-in (stubs/Ide): the result codes that the host's VSIP interfaces return.
namespace IdeStandIn {
	static class HResult {
		public const int S_OK = 0;
		public const int S_FALSE = 1;
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int E_NOINTERFACE = unchecked((int)0x80004002);
		public const int E_INVALIDARG = unchecked((int)0x80070057);
	}
}
