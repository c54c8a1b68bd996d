using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A content provider that adds a contract to a method (guard clauses, assertions, checks of
	/// out parameters), offered through SolriNex.Contract.
	/// </summary>
	[ToolboxItem(true)]
	public class ContractProvider : ContentProvider
	{
		public ContractProvider()
		{
		}

		public ContractProvider(IContainer container)
		{
			container.Add(this);
		}

		protected internal override string ExtensionCategory
		{
			get { return ContractServices.ExtensionName; }
		}
	}
}
