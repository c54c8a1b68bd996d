/*
 * Lists operation kinds; None is value zero, so it is the default.
 */
namespace Refactor_PropertyToMethod
{
  public enum PropertyOperation
  {
    None,
    ConvertSetter,
    ConvertGetter,
    ConvertProperty
  }
}
