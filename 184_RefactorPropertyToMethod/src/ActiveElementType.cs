/*
 * Lists element kinds; Invalid is value zero, so it is the default.
 */
namespace Refactor_PropertyToMethod
{
  public enum ActiveElementType
  {
    Invalid,
    Setter,
    Getter,
    Property
  }
}
