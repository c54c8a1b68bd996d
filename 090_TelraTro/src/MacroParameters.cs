/*
 * Declares a class with only a public parameterless constructor and no state.
 */
namespace TelraTro {
using DevExpress.SolriNex.StructuralParser;

public class MacroParameters {
  public MacroParameters() {
  }
}
}
