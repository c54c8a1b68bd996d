// IDE stand-in (stubs/Ide): the editor's own Edit.Cut, Edit.Copy and Edit.Paste (the IDE's standard command group),
// over the clipboard and the active view's selection, and Edit.LineEnd and Edit.SelectionCancel (the text editor's
// command group), which move the active view's caret, and the command name mapping service (SVsCmdNameMapping) that
// names a command by its group and ID. Throws NotSupportedException in the members that no caller of this tree calls.
namespace IdeStandIn {
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.Shell.Interop;

	static class EditCommands {
		const string STR_StandardCommandGuid = "{5EFC7975-14BC-11CF-9B2B-00AA00573819}";
		const int Copy = 15;
		const int Cut = 16;
		const int Paste = 26;
		const string STR_TextEditorCommandGuid = "{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}";
		const int LineEnd = 23;
		const int SelectionCancel = 103;

		internal static void Add(CommandsObject collection, List<CommandObject> commands) {
			commands.Add(new CommandObject(collection, "Edit.Copy", STR_StandardCommandGuid, Copy, null, "Copy"));
			commands.Add(new CommandObject(collection, "Edit.Cut", STR_StandardCommandGuid, Cut, null, "Cut"));
			commands.Add(new CommandObject(collection, "Edit.Paste", STR_StandardCommandGuid, Paste, null, "Paste"));
			commands.Add(new CommandObject(collection, "Edit.LineEnd", STR_TextEditorCommandGuid, LineEnd, null, "Line End"));
			commands.Add(new CommandObject(collection, "Edit.SelectionCancel", STR_TextEditorCommandGuid, SelectionCancel, null, "Selection Cancel"));
		}

		/// <summary>
		/// Copy puts the selected text on the clipboard, Cut also deletes it; Paste puts the clipboard's text in place of
		/// the selection, the caret after it. LineEnd puts the caret at the end of its line, SelectionCancel where it
		/// is, each with no selection. Commands of other groups are left alone.
		/// </summary>
		internal static void Run(DteObject dte, string guid, int id) {
			TextViewObject view = dte.ServiceObjects.TextManager.ActiveView;
			if (view != null && new Guid(guid) == new Guid(STR_TextEditorCommandGuid) && (id == LineEnd || id == SelectionCancel)) {
				int caret = id == LineEnd ? view.Buffer.LineEnd(view.Buffer.LineOf(view.ActiveOffset)) : view.ActiveOffset;
				view.Select(caret, caret);
			}
			if (view == null || new Guid(guid) != new Guid(STR_StandardCommandGuid))
				return;
			int start = Math.Min(view.AnchorOffset, view.ActiveOffset), end = Math.Max(view.AnchorOffset, view.ActiveOffset);
			if (id == Copy || id == Cut) {
				if (start < end)
					Clipboard.SetText(view.Buffer.GetText(start, end));
				if (id == Copy)
					return;
			}
			else if (id != Paste)
				return;
			string text = id == Paste ? Clipboard.GetText() : String.Empty;
			view.Buffer.Replace(start, end - start, text);
			view.Select(start + text.Length, start + text.Length);
		}
	}

	/// <summary>The commands' names, as the host's command table holds them.</summary>
	public class CommandNameMappingObject : IVsCmdNameMapping {
		DteObject _Dte;
		public CommandNameMappingObject(DteObject dte) {
			_Dte = dte;
		}
		public int MapGUIDIDToName(ref Guid pGuidCmdGroup, uint dwCmdID, VSCMDNAMEOPTS CmdNameOpts, out string pbstrCanonicalName) {
			pbstrCanonicalName = null;
			foreach (CommandObject command in _Dte.CommandsObject.List)
				if (new Guid(command.Guid) == pGuidCmdGroup && command.ID == dwCmdID)
					pbstrCanonicalName = command.Name;
			return pbstrCanonicalName == null ? HResult.E_FAIL : HResult.S_OK;
		}
		public int MapNameToGUIDID(string szCanonicalName, out Guid pGuidCmdGroup, out uint pdwCmdID) { throw new NotSupportedException(); }
		public int EnumNames(VSCMDNAMEOPTS CmdNameOpts, out IEnumString ppEnumString) { throw new NotSupportedException(); }
		public int EnumMacroNames(VSCMDNAMEOPTS MacroNameOpts, out IEnumString ppEnumString) { throw new NotSupportedException(); }
		public int GetLastUpdated(out uint pdwLastUpdated) { throw new NotSupportedException(); }
	}
}
