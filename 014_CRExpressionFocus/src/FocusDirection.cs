/*
 * Declares a two-value enum naming the directions Forward and Backward.
 */
namespace CR_ExpressionFocus
{
	public enum FocusDirection
	{
		/// <summary>
		/// Forward is zero, so it is the enum's default value.
		/// </summary>
		Forward,
		Backward
	} ;
}
