/*
 * Exception type for the test framework, carrying a message and an optional inner exception.
 */
using System;

namespace DevExpress.SolriNex.Core
{
	public class TestException : Exception
	{
		public TestException()
		{
		}

		public TestException(string aMessage) : base(aMessage)
		{
		}

		public TestException(string aMessage, Exception aInnerException) : base(aMessage, aInnerException)
		{
		}
	}
}
