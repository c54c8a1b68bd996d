/*
 * Three-way comparison of doubles that treats values within an absolute tolerance as equal and
 * otherwise returns 1 or -1; the two-argument overloads use Epsilon.
 */
using System;

namespace DevExpress.ZenmeRix.Controls.Charts.Native {
	public static class CompareUtils {
		public const double Epsilon = 0.00001;

		public static int FastCompareDoubles(double number1, double number2, double epsilon) {
			double delta = number1 - number2;
			if (Math.Abs(delta) <= epsilon)
				return 0;
			return delta > 0.0 ? 1 : -1;
		}
		public static int FastCompareDoubles(double number1, double number2) {
			return FastCompareDoubles(number1, number2, Epsilon);
		}
		/// <summary>
		/// Equal infinities and a pair of NaNs return 0 before subtracting, because their
		/// difference would be NaN; a single NaN then gives -1, since NaN fails both the tolerance
		/// test and delta &gt; 0. FastCompareDoubles skips these checks.
		/// </summary>
		public static int CompareDoubles(double number1, double number2, double epsilon) {
			if (Double.IsNegativeInfinity(number1) && Double.IsNegativeInfinity(number2))
				return 0;
			if (Double.IsPositiveInfinity(number1) && Double.IsPositiveInfinity(number2))
				return 0;
			if (Double.IsNaN(number1) && Double.IsNaN(number2))
				return 0;
			double delta = number1 - number2;
			if (Math.Abs(delta) <= epsilon)
				return 0;
			return delta > 0.0 ? 1 : -1;
		}
		public static int CompareDoubles(double number1, double number2) {
			return CompareDoubles(number1, number2, Epsilon);
		}
	}
}
