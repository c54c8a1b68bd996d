/*
 * Declares the parameter-kind and check-kind choices. The exception refactoring passes
 * CheckType.ThrowException to both parameter selection and availability.
 */
namespace Refactor_CreateMethodContract {
  using DevExpress.SolriNex.Core;
  using DevExpress.SolriNex.Core.Replacement;
  using DevExpress.SolriNex.PlugInCore;
  using DevExpress.SolriNex.StructuralParser;
  using DevExpress.Refactor.Core;

  public enum ParamsType {
    Out, Ref
  }

  public enum CheckType {
    Exit, ThrowException, Assertion
  }
}
