/*
 * Supplies neutral defaults: false, the empty string, and an IntNum whose Item is 0.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser.Language.Preprocessing {
	public class Nothing {
		public static bool GetBool() {
			return false;
		}
		public static string GetString() {
			return String.Empty;
		}
		public static Number GetNumber() {
			return new IntNum() { Item = 0 };
		}
	}
}
