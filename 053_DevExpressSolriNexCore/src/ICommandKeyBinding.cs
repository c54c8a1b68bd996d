/*
 * Read-only description of a command bound to a first and second shortcut, with parameters,
 * comments, display text and modifier-key state.
 */
namespace DevExpress.SolriNex.Core
{
	public interface ICommandKeyBinding
	{
		IShortcut	Key1				{get;}
		IShortcut	Key2				{get;}
		string		Command				{get;}
		string		Parameters			{get;}
		string		Comments			{get;}
		string		MouseBindingName	{get;}
		string		DisplayShortcut		{get;}
		string		DisplayCommand		{get;}
		string		KeyName				{get;}
		bool		ShiftKeyDown		{get;}
		bool		AltKeyDown			{get;}
		bool		CtrlKeyDown			{get;}
	}
}
