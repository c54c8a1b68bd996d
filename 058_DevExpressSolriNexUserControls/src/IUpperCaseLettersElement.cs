/*
 * Exposes the fields that UpperCaseElementComparer ranks elements by.
 */
namespace DevExpress.SolriNex.UserControls {
  public interface IUpperCaseLettersElement {
    string Name { get; }
    bool HasUpperCaseMatch { get; }
    string UpperCaseLetters { get; }
  }
}
