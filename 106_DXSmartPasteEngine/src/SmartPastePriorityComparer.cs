namespace DX_SmartPasteEngine
{
	using System.Collections;
	using DevExpress.SolriNex.Extensions;

	/// <summary>
	/// Orders smart paste extensions by Priority, highest first.
	/// </summary>
	public class SmartPastePriorityComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return ((SmartPasteExtension)y).Priority.CompareTo(((SmartPasteExtension)x).Priority);
		}
	}
}
