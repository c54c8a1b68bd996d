/*
 * Four inheritance models; an unset field reads as Default, value 0.
 */
#region #InheritanceModel
namespace DevExpress.SolriNex.StructuralParser
{
	public enum InheritanceModel
	{
		Default, 
		Single, 
		Multiple, 
		Virtual 
	};
}
#endregion
