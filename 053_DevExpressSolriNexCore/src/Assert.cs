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
	}
}
