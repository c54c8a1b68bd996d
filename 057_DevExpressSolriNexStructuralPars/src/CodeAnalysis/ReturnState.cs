/*
 * Three explicitly numbered states, with None as the zero default value.
 */
namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
  public enum ReturnState
  {
    None = 0,
    PossiblyReturned = 1,
    Returned = 2
  }
}
