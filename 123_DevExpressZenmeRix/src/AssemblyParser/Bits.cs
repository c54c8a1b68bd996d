/*
 * Expands a 64-bit value into a bool array where index i holds bit i.
 */
namespace DevExpress.ZenmeRix.AssemblyParser {
	internal static class Bits {
		internal static bool[] ToArray(ulong value) {
			bool[] bits = new bool[64];
			for(byte i=0; i<64; i++) 
				bits[i] = ((value & ((ulong)1<<i))>>i == 1);
			return bits;
		}
	}
}
