namespace DevExpress.SolriNex.Core
{
    /// <summary>
    /// Bit and word helpers: the signed low and high words of a message parameter, and the bits of
    /// a 64-bit value (bit 0 the lowest).
    /// </summary>
    public static class Logic
    {
        public static int LO(int value)
        {
            return (short)(value & 0xFFFF);
        }

        public static int HI(int value)
        {
            return (short)((value >> 16) & 0xFFFF);
        }

        public static bool TestBit(long bits, int bit)
        {
            return (bits & (1L << bit)) != 0;
        }

        public static long SetBit(long bits, int bit)
        {
            return bits | (1L << bit);
        }

        public static long ClearBit(long bits, int bit)
        {
            return bits & ~(1L << bit);
        }

        /// <summary>
        /// The low count bits of the value, bit i at index i.
        /// </summary>
        public static bool[] ToArray(long value, int count)
        {
            bool[] result = new bool[count];
            for (int i = 0; i < count; i++)
                result[i] = TestBit(value, i);
            return result;
        }
    }
}
