/*
 * Describes a key shortcut: modifier flags, key state and code, display name and side.
 */
namespace DevExpress.SolriNex.Core
{
	public interface IShortcut
	{
		bool Alt{get;}
		bool Shift{get;}
		bool Ctrl{get;}
		bool Extended{get;}
		int KeyState{get;}
		int KeyCode{get;}
		string DisplayName { get;}
		bool RightSide { get;}
	}
}
