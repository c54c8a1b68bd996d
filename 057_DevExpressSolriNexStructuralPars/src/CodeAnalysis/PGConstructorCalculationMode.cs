/*
 * Defines two modes, Sequence and Parallel, for calculating constructors.
 */
namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
  enum PGConstructorCalculationMode
  {
    Sequence,
    Parallel
  }
}
