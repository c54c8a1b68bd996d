// Stand-in for the control suite's check-as-you-type machinery (DevExpress.ZenmeRix.Controls.XtraSpellChecker.Native,
// DevExpress.ZenmeRix.Controls.Utils.Text): the manager that rechecks a text box in the background as it changes,
// underlines the errors found, offers their suggestions on a right click and carries out what is chosen; the
// lists and caches it keeps. It builds into part 066's assembly together with that fragment, whose background
// checker, text box wrapper and operations manager it drives (see Dictionaries.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils.Text;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Rules;

namespace DevExpress.ZenmeRix.Controls.Utils.Text {
	/// <summary>
	/// What the check-as-you-type manager needs of an edit control: its text, and where its characters show.
	/// </summary>
	public interface IEditControlWrapper {
		string Text { get; set; }
		bool Enabled { get; }
		bool ReadOnly { get; }
		Point GetPointByPosition(Position pos);
		Position GetPositionByPoint(Point p);
		void InvalidateRect(Rectangle rect);
		Graphics GetGraphics();
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Native {
	public delegate void GetThreadResultCallBack(object sender, EventArgs e);

	public class ActiveErrorChangedEventArgs : EventArgs {
		public ActiveErrorChangedEventArgs(Position startPosition, Position finishPosition, SpellCheckErrorBase error) { StartPosition = startPosition; FinishPosition = finishPosition; Error = error; }
		public Position StartPosition { get; private set; }
		public Position FinishPosition { get; private set; }
		public SpellCheckErrorBase Error { get; private set; }
	}
	public delegate void ActiveErrorChangedEventHandler(object sender, ActiveErrorChangedEventArgs e);

	/// <summary>
	/// The errors of misspelled words by word, so that a word met again needs no new suggestions.
	/// </summary>
	public class ErrorByWordCache {
		readonly Dictionary<string, SpellCheckErrorBase> errors = new Dictionary<string, SpellCheckErrorBase>();
		public void Add(SpellCheckErrorBase error) { errors[error.WrongWord] = error; }
		public SpellCheckErrorBase this[string word] { get { SpellCheckErrorBase error; return errors.TryGetValue(word, out error) ? error : null; } }
	}

	public class ExceptionPosition {
		public Position StartPosition { get; set; }
		public Position FinishPosition { get; set; }
		public override bool Equals(object obj) {
			ExceptionPosition other = obj as ExceptionPosition;
			return other != null && Equals(StartPosition, other.StartPosition) && Equals(FinishPosition, other.FinishPosition);
		}
		public override int GetHashCode() { return (StartPosition == null ? 0 : StartPosition.GetHashCode()) ^ (FinishPosition == null ? 0 : FinishPosition.GetHashCode() << 16); }
	}
	/// <summary>
	/// Ranges of the text the user chose to ignore once.
	/// </summary>
	public class ExceptionCache : List<ExceptionPosition> { }

	/// <summary>
	/// The dictionaries of a spell checker as one: finding a word in any, adding one to the custom dictionary.
	/// </summary>
	public class DictionaryHelper {
		readonly SpellCheckerBase spellChecker;
		public DictionaryHelper(SpellCheckerBase spellChecker) { this.spellChecker = spellChecker; }
		public bool FindWord(string word) { return spellChecker.Dictionaries.Exists(dictionary => dictionary.FindWord(word)); }
		public SpellCheckerCustomDictionary GetCustomDictionary() { return spellChecker.Dictionaries.GetCustomDictionary(); }
		public void AddWord(string word) {
			SpellCheckerCustomDictionary custom = GetCustomDictionary();
			if(custom != null) custom.AddWord(word);
		}
		public string Alphabet {
			get {
				HashSet<char> letters = new HashSet<char>();
				foreach(SpellCheckerDictionaryBase dictionary in spellChecker.Dictionaries) letters.UnionWith(dictionary.Alphabet);
				return new string(new List<char>(letters).ToArray());
			}
		}
	}

	/// <summary>
	/// The offset under a line of text where an error's wavy line goes.
	/// </summary>
	public static class UnderlineTextPositionCalculator {
		public static int CalculateUnderlinePosition(Graphics graphics, Font font) {
			FontFamily family = font.FontFamily;
			float ascent = font.Size * family.GetCellAscent(font.Style) / family.GetEmHeight(font.Style);
			return (int)Math.Ceiling(graphics.PageUnit == GraphicsUnit.Document ? ascent * 300f / 72f / (300f / graphics.DpiY) : ascent) + 1;
		}
	}

	public abstract class SpellCheckerCommand {
		public abstract void Execute(SpellCheckErrorBase error, string suggestion);
	}
	class OperationCommand : SpellCheckerCommand {
		readonly WinTextOperationsManager manager;
		readonly SpellCheckOperation operation;
		public OperationCommand(WinTextOperationsManager manager, SpellCheckOperation operation) { this.manager = manager; this.operation = operation; }
		public override void Execute(SpellCheckErrorBase error, string suggestion) { manager.DoSpellCheckOperation(operation, suggestion, error); }
	}
	public class WinSpellCheckerChangeCommand : SpellCheckerCommand {
		readonly CheckAsYouTypeOperationsManager manager;
		public WinSpellCheckerChangeCommand(CheckAsYouTypeOperationsManager manager, SpellChecker spellChecker) { this.manager = manager; }
		public override void Execute(SpellCheckErrorBase error, string suggestion) {
			error.Suggestion = suggestion;
			manager.ReplaceWord(error);
			manager.DoSpellCheckOperation(SpellCheckOperation.Change, suggestion, error);
		}
	}
	public class WinSpellCheckerDeleteCommand : SpellCheckerCommand {
		readonly CheckAsYouTypeOperationsManager manager;
		public WinSpellCheckerDeleteCommand(CheckAsYouTypeOperationsManager manager, SpellChecker spellChecker) { this.manager = manager; }
		public override void Execute(SpellCheckErrorBase error, string suggestion) { manager.Delete(error); }
	}
	public class WinSpellCheckerAddToDictionaryCommand : SpellCheckerCommand {
		readonly CheckAsYouTypeOperationsManager manager;
		public WinSpellCheckerAddToDictionaryCommand(CheckAsYouTypeOperationsManager manager) { this.manager = manager; }
		public override void Execute(SpellCheckErrorBase error, string suggestion) { manager.AddToDictionary(error.StartPosition, error.FinishPosition, error.WrongWord); }
	}
	public class WinSpellCheckerIgnoreCommand : SpellCheckerCommand {
		readonly CheckAsYouTypeOperationsManager manager;
		public WinSpellCheckerIgnoreCommand(CheckAsYouTypeOperationsManager manager) { this.manager = manager; }
		public override void Execute(SpellCheckErrorBase error, string suggestion) { manager.IgnoreOnce(error.StartPosition, error.FinishPosition, error.WrongWord); }
	}
	public class WinSpellCheckerIgnoreAllCommand : SpellCheckerCommand {
		readonly CheckAsYouTypeOperationsManager manager;
		public WinSpellCheckerIgnoreAllCommand(CheckAsYouTypeOperationsManager manager) { this.manager = manager; }
		public override void Execute(SpellCheckErrorBase error, string suggestion) { manager.IgnoreAll(error.WrongWord); }
	}
	/// <summary>
	/// The "no suggestions" line of the menu: choosing it does nothing.
	/// </summary>
	public class WinSpellCheckerNoSuggestionsCommand : SpellCheckerCommand {
		public WinSpellCheckerNoSuggestionsCommand(CheckAsYouTypeOperationsManager manager) { }
		public override void Execute(SpellCheckErrorBase error, string suggestion) { }
	}

	/// <summary>
	/// Carries out what the user chooses for an error: a command for each operation, and the lists it changes.
	/// </summary>
	public class WinTextOperationsManager {
		readonly SpellChecker spellChecker;
		readonly Dictionary<string, string> changeAllList = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
		public WinTextOperationsManager(SpellChecker spellChecker) { this.spellChecker = spellChecker; }
		public virtual SpellChecker SpellChecker { get { return spellChecker; } }
		public virtual StringCollection IgnoreList { get { return SpellChecker.IgnoreList; } }
		public virtual Dictionary<string, string> ChangeAllList { get { return changeAllList; } }
		public virtual DictionaryHelper DictionaryHelper { get { return new DictionaryHelper(SpellChecker); } }
		public SpellCheckerCommand GetCommand(SpellCheckOperation operation) { return CreateCommand(operation); }
		protected virtual SpellCheckerCommand CreateCommand(SpellCheckOperation operation) { return new OperationCommand(this, operation); }
		public virtual void IgnoreAll(string word) { if(!IgnoreList.Contains(word)) IgnoreList.Add(word); }
		public virtual void AddToDictionary(string word) { DictionaryHelper.AddWord(word); }
		public virtual void IgnoreOnce(Position start, Position finish, string word) { }
		public virtual void Delete(Position startPosition, Position finishPosition) { }
		public virtual void DoSpellCheckOperation(SpellCheckOperation operation, string suggestion, SpellCheckErrorBase error) {
			if(operation == SpellCheckOperation.ChangeAll || operation == SpellCheckOperation.Add) ChangeAllList[error.WrongWord] = suggestion;
		}
	}

	/// <summary>
	/// The errors shown in a text box: it keeps them, draws a wavy line under each and forgets those ignored.
	/// </summary>
	public class SpellCheckerViewInfoManager : NativeWindow {
		readonly IEditControlWrapper wrapper;
		readonly List<SpellCheckErrorBase> errors = new List<SpellCheckErrorBase>();
		public SpellCheckerViewInfoManager(TextBoxBase textBox, IEditControlWrapper wrapper) {
			this.wrapper = wrapper;
			if(textBox.IsHandleCreated) AssignHandle(textBox.Handle);
			textBox.HandleCreated += delegate { AssignHandle(textBox.Handle); };
			textBox.HandleDestroyed += delegate { ReleaseHandle(); };
		}
		public SpellCheckErrorBase GetErrorAt(Position position) {
			lock(errors) return errors.Find(error => error.StartPosition.ActualIntPosition <= position.ActualIntPosition && position.ActualIntPosition <= error.FinishPosition.ActualIntPosition);
		}
		public void SetErrors(IEnumerable errorList) {
			lock(errors) {
				errors.Clear();
				foreach(SpellCheckErrorBase error in errorList) errors.Add(error);
			}
			Repaint();
		}
		public void IgnoreWord(string word) {
			lock(errors) errors.RemoveAll(error => string.Equals(error.WrongWord, word, StringComparison.CurrentCultureIgnoreCase));
			Repaint();
		}
		public void IgnoreException(ExceptionPosition position) {
			lock(errors) errors.RemoveAll(error => Equals(error.StartPosition, position.StartPosition) && Equals(error.FinishPosition, position.FinishPosition));
			Repaint();
		}
		void Repaint() { if(Handle != IntPtr.Zero) wrapper.InvalidateRect(new Rectangle(0, 0, short.MaxValue, short.MaxValue)); }
		protected override void WndProc(ref Message m) {
			base.WndProc(ref m);
			const int WM_PAINT = 0x000F;
			if(m.Msg != WM_PAINT) return;
			SpellCheckErrorBase[] shown;
			lock(errors) shown = errors.ToArray();
			using(Graphics graphics = wrapper.GetGraphics()) {
				foreach(SpellCheckErrorBase error in shown) {
					Point start = wrapper.GetPointByPosition(error.StartPosition), end = wrapper.GetPointByPosition(error.FinishPosition);
					if(end.Y != start.Y) continue;
					for(int x = start.X; x < end.X; x += 4) {
						graphics.DrawLine(Pens.Red, x, start.Y + 1, x + 2, start.Y - 1);
						graphics.DrawLine(Pens.Red, x + 2, start.Y - 1, x + 4, start.Y + 1);
					}
				}
			}
		}
	}

	/// <summary>
	/// Checks a text box as the user types: each change starts a background check of its text, whose errors are
	/// underlined; a right click on an error offers its suggestions and the other choices.
	/// </summary>
	public class CheckAsYouTypeManager : IDisposable {
		readonly SpellChecker spellChecker;
		readonly TextBoxBase textBox;
		readonly TextBoxTextController textController;
		readonly CheckAsYouTypeOperationsManager operationsManager;
		readonly AsyncChecker checker;
		readonly SpellCheckerViewInfoManager viewInfoManager;
		readonly StringCollection ignoreAllList = new StringCollection();
		readonly Dictionary<string, string> changeAllList = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
		readonly Timer recheckTimer = new Timer { Interval = 500 };
		public CheckAsYouTypeManager(SpellChecker spellChecker, TextBoxBase textBox) {
			this.spellChecker = spellChecker;
			this.textBox = textBox;
			textController = new TextBoxTextController(textBox);
			operationsManager = new CheckAsYouTypeOperationsManager(this);
			checker = new AsyncChecker(OnChecked, spellChecker, this);
			viewInfoManager = new SpellCheckerViewInfoManager(textBox, new TextBoxWrapper(textBox, checker));
			textBox.TextChanged += OnTextChanged;
			textBox.MouseUp += OnMouseUp;
			recheckTimer.Tick += delegate { recheckTimer.Stop(); Recheck(); };
		}
		public SpellChecker SpellChecker { get { return spellChecker; } }
		public ISpellCheckTextControlController TextController { get { return textController; } }
		public CheckAsYouTypeOperationsManager OperationsManager { get { return operationsManager; } }
		public SpellCheckerViewInfoManager ViewInfoManager { get { return viewInfoManager; } }
		public StringCollection IgnoreAllList { get { return ignoreAllList; } }
		public Dictionary<string, string> ChangeAllList { get { return changeAllList; } }
		public DictionaryHelper DictionaryHelper { get { return new DictionaryHelper(spellChecker); } }
		public bool NeedRecheck { get; set; }
		public bool LockTextChanged { get; set; }
		public bool IsDisposing { get; private set; }
		internal bool DialogOpen { get; set; }
		public SpellCheckErrorBase GetErrorByWord(string word) { return checker.GetErrorByWord(word); }
		void OnTextChanged(object sender, EventArgs e) {
			if(LockTextChanged) return;
			NeedRecheck = true;
			recheckTimer.Stop();
			recheckTimer.Start();
		}
		/// <summary>
		/// Starts a new background check; the ignore-once ranges of the last one carry over where they are met again.
		/// </summary>
		public void Recheck() {
			if(IsDisposing) return;
			NeedRecheck = false;
			operationsManager.OldExceptionCache.Clear();
			operationsManager.OldExceptionCache.AddRange(operationsManager.ExceptionCache);
			operationsManager.ExceptionCache.Clear();
			textController.Text = textBox.Text;
			checker.Text = textBox.Text;
			checker.DoWork();
		}
		void OnChecked(object sender, EventArgs e) {
			if(IsDisposing || !textBox.IsHandleCreated) return;
			textBox.BeginInvoke(new MethodInvoker(delegate {
				ArrayList errors;
				lock(checker.ErrorList.SyncRoot) errors = new ArrayList(checker.ErrorList);
				viewInfoManager.SetErrors(errors);
				if(NeedRecheck) Recheck();
			}));
		}
		void OnMouseUp(object sender, MouseEventArgs e) {
			if(e.Button != MouseButtons.Right) return;
			SpellCheckErrorBase error = viewInfoManager.GetErrorAt(new IntPosition(textBox.GetCharIndexFromPosition(e.Location)));
			if(error == null) return;
			ContextMenuStrip menu = new ContextMenuStrip();
			foreach(SuggestionBase suggestion in error.Suggestions) AddItem(menu, suggestion.Suggestion, SpellCheckOperation.Change, error, suggestion.Suggestion);
			// The menu captions ("(no suggestions)", "Ignore", "Ignore All", "Add to Dictionary",
			// "Delete") are fixed English strings in this stub, whereas the suite takes its
			// spell-check menu captions from its localizer, so they can be translated there.
			if(error.Suggestions.Count == 0) AddItem(menu, "(no suggestions)", SpellCheckOperation.NoSuggestions, error, string.Empty).Enabled = false;
			menu.Items.Add(new ToolStripSeparator());
			AddItem(menu, "Ignore", SpellCheckOperation.Ignore, error, string.Empty);
			AddItem(menu, "Ignore All", SpellCheckOperation.IgnoreAll, error, string.Empty);
			if(operationsManager.CanAddAddToDictionaryItem()) AddItem(menu, "Add to Dictionary", SpellCheckOperation.AddToDictionary, error, string.Empty);
			AddItem(menu, "Delete", SpellCheckOperation.Delete, error, string.Empty);
			menu.Closed += delegate { textBox.BeginInvoke(new MethodInvoker(menu.Dispose)); };
			menu.Show(textBox, e.Location);
		}
		ToolStripItem AddItem(ContextMenuStrip menu, string text, SpellCheckOperation operation, SpellCheckErrorBase error, string suggestion) {
			return menu.Items.Add(text, null, delegate { operationsManager.GetCommand(operation).Execute(error, suggestion); });
		}
		public void Dispose() {
			if(IsDisposing) return;
			IsDisposing = true;
			recheckTimer.Dispose();
			textBox.TextChanged -= OnTextChanged;
			textBox.MouseUp -= OnMouseUp;
			checker.Dispose();
			viewInfoManager.ReleaseHandle();
		}
	}
}
