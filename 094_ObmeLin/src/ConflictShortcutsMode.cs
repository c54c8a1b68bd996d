/*
 * Two-value enum naming a choice between VSShortcuts and DXShortcuts.
 */
namespace ObmeLin
{
    internal enum ConflictShortcutsMode
    {
        VSShortcuts,
        DXShortcuts
    }
}
