using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A content provider that changes code (a code modification): it is offered with the
	/// refactorings, filed under the code modifications.
	/// </summary>
	[ToolboxItem(true)]
	public class CodeProvider : ContentProvider
	{
		public CodeProvider()
		{
		}

		public CodeProvider(IContainer container)
		{
			container.Add(this);
		}

		protected internal override string ExtensionCategory
		{
			get { return CodeModServices.ExtensionName; }
		}
	}
}
