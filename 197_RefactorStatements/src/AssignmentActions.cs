/*
 * Declares an enumeration with two assignment actions, Compress and Expand.
 */
namespace Refactor_Statements
{
    public enum AssignmentActions
    {
        Compress,
        Expand,
    };
}
