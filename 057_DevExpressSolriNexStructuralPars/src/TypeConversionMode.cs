/*
 * Byte-backed; ExplicitConversion is 0, so an unset field reads as explicit, not NoConversion.
 */
#region #TypeConversionMode
namespace DevExpress.SolriNex.StructuralParser
{
	public enum TypeConversionMode : byte
	{
		ExplicitConversion,
		ImplicitConversion,
		ImplicitAndExplicitConversion,
		ImplicitOrExplicitConversion,
		NoConversion
	}
}
#endregion
