/*
 * Test checks that throw InvalidOperationException when they fail. Every overload ends in
 * IsTrue(bool, string), except the string comparison, which builds its own message and shows
 * whitespace or HTML as the options ask.
 */
using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The checks of the core's test helpers: a check that fails throws, which fails the running
	/// test.
	/// </summary>
	public static class Assert
	{
		public static void IsTrue(bool condition)
		{
			IsTrue(condition, "The condition is false.");
		}

		public static void IsTrue(bool condition, string message)
		{
			if (!condition)
				throw new InvalidOperationException(message);
		}

		public static void IsTrue(bool condition, string format, params object[] args)
		{
			// The message is formatted before the check, even when the condition holds.
			IsTrue(condition, String.Format(format, args));
		}

		public static void IsFalse(bool condition)
		{
			IsTrue(!condition, "The condition is true.");
		}

		public static void IsNotNull(object value)
		{
			IsNotNull(value, "The value is null.");
		}

		public static void IsNotNull(object value, string message)
		{
			IsTrue(value != null, message);
		}

		public static void AreEqual(object value, object expected)
		{
			// The message lists the expected value first, then the actual one.
			AreEqual(value, expected, "Expected {0} but was {1}.", expected, value);
		}

		public static void AreEqual(object value, object expected, string format, params object[] args)
		{
			// Object.Equals treats two nulls as equal and a single null as unequal.
			IsTrue(Object.Equals(value, expected), format, args);
		}

		/// <summary>
		/// Compares two texts; a failure shows both, formatted as the options say.
		/// </summary>
		public static void AreEqual(string value, string expected, ResultFormatOptions options)
		{
			if (value == expected)
				return;
			throw new InvalidOperationException(String.Format("Expected:{2}{0}{2}But was:{2}{1}", Format(expected, options), Format(value, options), Environment.NewLine));
		}

		static string Format(string text, ResultFormatOptions options)
		{
			if (text == null)
				return "(null)";
			// Spaces become middle dots, tabs become arrows, CR becomes a visible \r, and LF
			// becomes a visible \n followed by a real line break, so "a b" plus LF shows as a·b\n
			// and then a new line.
			if ((options & ResultFormatOptions.ShowWhitespace) != 0)
				text = text.Replace(' ', '\u00B7').Replace("\t", "\u2192").Replace("\r", "\\r").Replace("\n", "\\n" + Environment.NewLine);
			// Runs after the whitespace step, so the line breaks that step added also get a <br>.
			if ((options & ResultFormatOptions.HtmlFormatting) != 0)
				text = System.Net.WebUtility.HtmlEncode(text).Replace(Environment.NewLine, "<br>" + Environment.NewLine);
			return text;
		}
	}
}
