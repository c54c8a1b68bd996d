using System.Collections;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The variables that text expansions share while they expand (SolriNex.TextExpansions.Variables),
	/// by name without regard to case.
	/// </summary>
	public class TextExpansionVariables
	{
		readonly Hashtable _Variables = new Hashtable(System.StringComparer.OrdinalIgnoreCase);

		public Hashtable Variables
		{
			get { return _Variables; }
		}

		public void Clear()
		{
			_Variables.Clear();
		}
	}
}
