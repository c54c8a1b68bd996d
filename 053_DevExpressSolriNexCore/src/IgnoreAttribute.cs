using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Marks a test method that the test runner skips; Reason tells why (TestInfo.IgnoreReason).
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class IgnoreAttribute : Attribute
	{
		private string _Reason;

		public IgnoreAttribute()
			: this(string.Empty)
		{
		}

		public IgnoreAttribute(string reason)
		{
			_Reason = reason == null ? string.Empty : reason;
		}

		public string Reason
		{
			get { return _Reason; }
		}
	}
}
