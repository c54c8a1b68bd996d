using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Names an exception that a test method is expected to throw; the test passes when it throws
	/// an exception of exactly that type (TestProviderBase.RunTest).
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ExpectedAttribute : Attribute
	{
		private readonly string _ExceptionTypeName;

		public ExpectedAttribute(Type exceptionType)
			: this(exceptionType.FullName)
		{
		}

		public ExpectedAttribute(string exceptionTypeName)
		{
			_ExceptionTypeName = exceptionTypeName;
		}

		/// <summary>
		/// The full name of the exception's type.
		/// </summary>
		public string ExceptionTypeName
		{
			get { return _ExceptionTypeName; }
		}
	}
}
