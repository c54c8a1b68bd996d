using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the code issues (SolriNex.Issues).
	/// </summary>
	public sealed partial class IssueServices : Service
	{
		internal IssueServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Issues"; }
		}
	}
}
