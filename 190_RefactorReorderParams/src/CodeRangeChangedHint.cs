using DevExpress.SolriNex.Core;

namespace Refactor_ReorderParams
{
	/// <summary>
	/// The hint beside a method whose code the reordering changes beyond its header (what it
	/// returns and assigns), telling the user so.
	/// </summary>
	public class CodeRangeChangedHint : MessageHintBase
	{
		const string STR_Text = "The code of the method changes with its parameters.";

		public CodeRangeChangedHint()
		{
			Text = STR_Text;
		}

		/// <summary>
		/// Sizes the hint to its text.
		/// </summary>
		public void SetOptimalSize()
		{
			BestLayout();
		}
	}
}
