/*
 * Enumerations naming loop control keywords and the ways a loop can be run in parallel.
 */
namespace Refactor_Parallel
{
    public enum LoopKeyword
    {
        Break,
        Continue,
        YieldReturn,
        YieldBreak,
        Return
    }

    public enum ModeParallel
    {
        AsParallel,
        For,
        ForEach,
        None
    }
}
