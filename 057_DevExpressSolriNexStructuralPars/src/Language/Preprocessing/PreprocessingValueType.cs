/*
 * Tags a preprocessing value's kind in one byte; None is zero.
 */
namespace DevExpress.SolriNex.StructuralParser.Language.Preprocessing
{
  public enum PreprocessingValueType : byte
  {
    None,
    String,
    Bool,
    IntNumber,
    FloatNumber,
    Nothing
  }
}
