namespace DevExpress.SolriNex.StructuralParser.Language.Preprocessing {
	/// <summary>
	/// A numeric value of a preprocessor constant or expression: an integer (IntNum) or a real
	/// (FloatNum).
	/// </summary>
	public abstract class Number {
		public abstract decimal ToDecimal();
		/// <summary>
		/// Numbers are equal when their values are, whatever their kinds: 8 equals 8.0.
		/// </summary>
		public bool IsEqualTo(Number other) {
			return other != null && ToDecimal() == other.ToDecimal();
		}
	}
	public class IntNum : Number {
		public long Item;
		public override decimal ToDecimal() {
			return Item;
		}
	}
	public class FloatNum : Number {
		public decimal Item;
		public override decimal ToDecimal() {
			return Item;
		}
	}
}
