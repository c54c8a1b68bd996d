/*
 * Converts between the three bit states and the characters '0', '1' and '*', and counts or
 * compares states. Any unrecognised character or state maps to the true case. Count over an Int64
 * counts set bits for True and Pattern and clear bits for False, so the caller chooses which mask
 * to pass.
 */
using System;
using System.Text;
using DevExpress.SolriNex.Core;

namespace Refactor_Engine{
	public class BitUtils {
		private BitUtils() { }

		private const Char CH_Pattern = '*';
		private const Char CH_True = '1';
		private const Char CH_False = '0';
		//---
		public static Char ToChar(BitState bit) {
			switch (bit) {
				case BitState.True: return CH_True;
				case BitState.False: return CH_False;
				case BitState.Pattern: return CH_Pattern;
				default: return CH_True;
			}
		}
		public static Boolean ToBoolean(BitState bit){
			if (IsTrue(bit)) {
				return true;
			}
			return false;
		}
		public static BitState FromChar(Char ch) {
			switch (ch) {
				case CH_True: return BitState.True;
				case CH_False: return BitState.False;
				case CH_Pattern: return BitState.Pattern;
				default: return BitState.True;
			}
		}
		/// <summary>
		/// Counts characters whose FromChar state equals bit; unknown characters count as True.
		/// </summary>
		public static Int32 Count(String s, BitState bit) {
			int result = 0;
			for (int i = 0; i < s.Length; i++) {
				BitState cur = FromChar(s[i]);
				if (cur == bit) {
					result++;
				}
			}
			return result;
		}
		public static Int32 Count(StringBuilder s, BitState bit) {
			String s0 = s.ToString();
			return Count(s0, bit);
		}
		/// <summary>
		/// Checks only the low length bits. True and Pattern both count set bits, so BitGroup
		/// passes _Bits for true and _Patterns for pattern, while False counts clear bits.
		/// </summary>
		public static Int32 Count(Int64 bits, Byte length, BitState bit) {
			Int32 result = 0;
			for (Byte i = 0; i < length; i++) {
				Boolean res = Logic.TestBit(bits, i);
				switch (bit) {
					case BitState.True:
					case BitState.Pattern:
						result = result + (res ? 1 : 0);
						break;
					case BitState.False:
						result = result + (!res ? 1 : 0);
						break;
				}
			}
			return result;
		}
		public static Boolean IsTrue(BitState bit) {
			return bit == BitState.True;
		}
		public static Boolean IsFalse(BitState bit) {
			return bit == BitState.False;
		}
		public static Boolean IsPattern(BitState bit) {
			return bit == BitState.Pattern;
		}
		/// <summary>
		/// A pattern in firstBit matches anything; a pattern in secondBit matches only a pattern.
		/// </summary>
		public static Boolean Matches(BitState firstBit, BitState secondBit) {
			if (firstBit == secondBit || IsPattern(firstBit)) {
				return true;
			}
			return false;
		}
	}
}
