/*
 * Lists visibility options; None is value zero, so it is the default.
 */
namespace Refactor_PropertyToMethod
{
  public enum MethodVisibility
  {
    None,
    Private,
    Public,
    Internal,
    Protected,
    ProtectedInternal,
    UseSourceVisibility,
  }
}
