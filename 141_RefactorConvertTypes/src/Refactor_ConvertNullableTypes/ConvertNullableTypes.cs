/*
 * Declares an enum with two choices, Full and Short.
 */
namespace Refactor_ConvertNullableTypes
{
    public enum ConvertNullableTypes
    {
        Full,
        Short
    }
}
