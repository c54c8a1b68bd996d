/*
 * Declares hiding the smart tag and reporting whether one is active.
 */
namespace DevExpress.SolriNex.Core
{
	public interface IRefactoringEngine
	{
		void HideSmartTag();
		bool IsSmartTagActive { get; }
	}
}
