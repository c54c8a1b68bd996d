/*
 * Declares three enumerations; each starts with None, which as value zero is each one's default.
 */
namespace Refactor_MethodToProperty {
  public enum ExpansionHandling {
    None, AddTerminator, TrimStart
  }

  public enum RefactoringMode {
    None, ChangingMethodCalls
  }

  public enum TransformMode {
    None, TransformToGetter, TransformToSetter, TransformToProperty
  }

}
