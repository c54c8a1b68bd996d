// IDE stand-in (stubs/Ide): the editor's insertion UI (IVsInsertionUI), the list a view shows for a completion set
// (IVsTextViewEx.InvokeInsertionUI): the set's entries under the prefix text, in a window of its own. The entry the
// user picks (a double click, or OK or Enter on the selected one) is committed to the set with the commit character.
namespace IdeStandIn {
	using System;
	using System.Windows.Forms;
	using Microsoft.VisualStudio.TextManager.Interop;

	public class InsertionUIForm : Form, IVsInsertionUI {
		IVsCompletionSet _Set;
		string _CommitCharacters;
		ListBox _List = new ListBox();
		Button _OK = new Button();

		public InsertionUIForm(IVsCompletionSet set, string prefixText, string commitCharacters) {
			_Set = set;
			_CommitCharacters = commitCharacters ?? String.Empty;
			Text = prefixText;
			ShowInTaskbar = false;
			_List.Name = "list";
			_List.Dock = DockStyle.Fill;
			for (int i = 0; i < set.GetCount(); i++) {
				string text;
				set.GetDisplayText(i, out text, new int[1]);
				_List.Items.Add(text);
			}
			_List.DoubleClick += delegate { Commit(); };
			_OK.Name = "ok";
			_OK.Text = "OK";
			_OK.Dock = DockStyle.Bottom;
			_OK.Click += delegate { Commit(); };
			AcceptButton = _OK;
			Controls.Add(_List);
			Controls.Add(_OK);
		}

		void Commit() {
			if (_List.SelectedIndex < 0)
				return;
			string completeWord;
			_Set.OnCommit(String.Empty, _List.SelectedIndex, 1, _CommitCharacters.Length > 0 ? _CommitCharacters[0] : (ushort)0, out completeWord);
		}

		public int GetWindowHandle(out IntPtr phwnd) {
			phwnd = Handle;
			return HResult.S_OK;
		}
		/// <summary>Hides the list for good, as the editor dismisses it.</summary>
		int IVsInsertionUI.Hide() {
			Close();
			return HResult.S_OK;
		}
	}
}
