/*
 * Two-value enum naming a choice between AllowExecuting and PreventExecuting.
 */
namespace ObmeLin
{
    internal enum FeaturesMode
    {
        AllowExecuting,
        PreventExecuting
    }
}
