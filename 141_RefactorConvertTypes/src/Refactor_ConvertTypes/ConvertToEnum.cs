/*
 * Chooses the conversion direction: built-in type name or system type name.
 */
namespace Refactor_ConvertTypes {
    public enum ConvertToEnum {
        BuiltInType,
        SystemType
    }
}
