using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ReorderParams
	{
	public partial class ParamReorderRefactoring
		{
		/// <summary>
		/// The method the caret is in, as the document holds it now.
		/// </summary>
		private Method GetActiveMethod()
			{
			return RefactorUtils.GetActiveMethod();
			}
		}
	}
