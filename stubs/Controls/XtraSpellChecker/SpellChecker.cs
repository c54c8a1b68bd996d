// Stand-in for the control suite's spell checker (DevExpress.ZenmeRix.Controls.XtraSpellChecker): checks text word
// by word against its dictionaries and spelling options, suggests the dictionary's nearest words, reports each
// word and each repeated word, and with a dialog lets the user change, ignore or add words. It builds into part
// 066's assembly together with that fragment (see Dictionaries.cs).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Native;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Rules;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker {
	public enum SpellingFormType { Outlook, Word }
	public enum SpellCheckMode { OnDemand, AsYouType }

	public class StringCollection : List<string> { }

	public class SuggestionBase {
		public SuggestionBase(string suggestion, int distance) { Suggestion = suggestion; Distance = distance; }
		public string Suggestion { get; private set; }
		public int Distance { get; private set; }
		public override string ToString() { return Suggestion; }
	}
	public class SuggestionCollection : List<SuggestionBase> { }

	/// <summary>
	/// Which kinds of words the checker skips. Default leaves e-mail addresses, web addresses, words with digits
	/// and upper-case words alone, and checks mixed-case words and repeated words.
	/// </summary>
	public class OptionsSpelling {
		DefaultBoolean ignoreEmails, ignoreUrls, ignoreWordsWithNumbers, ignoreUpperCaseWords, ignoreMixedCaseWords, ignoreRepeatedWords;
		public event EventHandler Changed;
		public DefaultBoolean IgnoreEmails { get { return ignoreEmails; } set { ignoreEmails = value; OnChanged(); } }
		public DefaultBoolean IgnoreUrls { get { return ignoreUrls; } set { ignoreUrls = value; OnChanged(); } }
		public DefaultBoolean IgnoreWordsWithNumbers { get { return ignoreWordsWithNumbers; } set { ignoreWordsWithNumbers = value; OnChanged(); } }
		public DefaultBoolean IgnoreUpperCaseWords { get { return ignoreUpperCaseWords; } set { ignoreUpperCaseWords = value; OnChanged(); } }
		public DefaultBoolean IgnoreMixedCaseWords { get { return ignoreMixedCaseWords; } set { ignoreMixedCaseWords = value; OnChanged(); } }
		public DefaultBoolean IgnoreRepeatedWords { get { return ignoreRepeatedWords; } set { ignoreRepeatedWords = value; OnChanged(); } }
		internal static bool Is(DefaultBoolean value, bool byDefault) { return value == DefaultBoolean.Default ? byDefault : value == DefaultBoolean.True; }
		public void Assign(OptionsSpelling source) {
			ignoreEmails = source.ignoreEmails; ignoreUrls = source.ignoreUrls; ignoreWordsWithNumbers = source.ignoreWordsWithNumbers;
			ignoreUpperCaseWords = source.ignoreUpperCaseWords; ignoreMixedCaseWords = source.ignoreMixedCaseWords; ignoreRepeatedWords = source.ignoreRepeatedWords;
			OnChanged();
		}
		void OnChanged() { if(Changed != null) Changed(this, EventArgs.Empty); }
	}

	public class AfterCheckWordEventArgs : EventArgs {
		public AfterCheckWordEventArgs(string originalWord, string changedWord, Position startPosition, SpellCheckOperation result) {
			OriginalWord = originalWord; ChangedWord = changedWord; StartPosition = startPosition; Result = result;
		}
		public string OriginalWord { get; private set; }
		public string ChangedWord { get; private set; }
		public Position StartPosition { get; private set; }
		public SpellCheckOperation Result { get; private set; }
	}
	public delegate void AfterCheckWordEventHandler(object sender, AfterCheckWordEventArgs e);

	public class RepeatedWordFoundEventArgs : EventArgs {
		public RepeatedWordFoundEventArgs(string word, Position startPosition) { Word = word; StartPosition = startPosition; }
		public string Word { get; private set; }
		public Position StartPosition { get; private set; }
	}
	public delegate void RepeatedWordFoundEventHandler(object sender, RepeatedWordFoundEventArgs e);

	public class FormShowingEventArgs : EventArgs {
		public bool Handled { get; set; }
	}
	public delegate void FormShowingEventHandler(object sender, FormShowingEventArgs e);

	/// <summary>
	/// Checks text with no dialog: each word is reported through AfterCheckWord (a misspelled one with the word
	/// it would change to, its best suggestion) and each repeated word through RepeatedWordFound.
	/// </summary>
	public class SpellCheckerBase {
		readonly DictionaryCollection dictionaries = new DictionaryCollection();
		readonly StringCollection ignoreList = new StringCollection();
		readonly OptionsSpelling optionsSpelling = new OptionsSpelling();
		public event AfterCheckWordEventHandler AfterCheckWord;
		public event RepeatedWordFoundEventHandler RepeatedWordFound;
		public event EventHandler AfterCheck;
		public event EventHandler OptionsChanged;
		public SpellCheckerBase() { optionsSpelling.Changed += delegate { if(OptionsChanged != null) OptionsChanged(this, EventArgs.Empty); }; }
		public DictionaryCollection Dictionaries { get { return dictionaries; } }
		public StringCollection IgnoreList { get { return ignoreList; } }
		public OptionsSpelling OptionsSpelling { get { return optionsSpelling; } }
		public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
		/// <summary>
		/// Checks the text and returns it with the changes the checking made.
		/// </summary>
		public virtual string Check(string text) {
			SimpleTextSearchStrategy strategy = CreateSearchStrategy();
			strategy.Text = text ?? string.Empty;
			strategy.Check();
			if(AfterCheck != null) AfterCheck(this, EventArgs.Empty);
			return strategy.Text;
		}
		protected virtual SimpleTextSearchStrategy CreateSearchStrategy() { return new SimpleTextSearchStrategy(this, new SimpleTextController()); }
		/// <summary>
		/// How the strategy goes on when it finds an error: here the error is reported and checking continues.
		/// </summary>
		protected internal virtual void HandleError(SearchStrategy strategy) {
			strategy.DoSpellCheckOperation(SpellCheckOperation.Check, string.Empty);
		}
		protected internal void RaiseAfterCheckWord(AfterCheckWordEventArgs e) { if(AfterCheckWord != null) AfterCheckWord(this, e); }
		protected internal void RaiseRepeatedWordFound(RepeatedWordFoundEventArgs e) { if(RepeatedWordFound != null) RepeatedWordFound(this, e); }
		/// <summary>
		/// The dictionary words nearest the word: one change (a letter deleted, added, swapped or replaced) away,
		/// or two when none is one away.
		/// </summary>
		public SuggestionCollection GetSuggestions(string word) {
			SuggestionCollection result = new SuggestionCollection();
			DictionaryHelper helper = new DictionaryHelper(this);
			if(string.IsNullOrEmpty(word)) return result;
			string alphabet = helper.Alphabet;
			HashSet<string> seen = new HashSet<string>();
			List<string> near = Edits(word, alphabet);
			foreach(string candidate in near) if(seen.Add(candidate) && helper.FindWord(candidate)) result.Add(new SuggestionBase(MatchCase(word, candidate), 1));
			if(result.Count == 0 && word.Length < 24)
				foreach(string first in near)
					foreach(string candidate in Edits(first, alphabet))
						if(seen.Add(candidate) && helper.FindWord(candidate)) result.Add(new SuggestionBase(MatchCase(word, candidate), 2));
			return result;
		}
		static List<string> Edits(string word, string alphabet) {
			List<string> edits = new List<string>();
			for(int i = 0; i <= word.Length; i++) {
				if(i < word.Length) edits.Add(word.Remove(i, 1));
				if(i < word.Length - 1) edits.Add(word.Substring(0, i) + word[i + 1] + word[i] + word.Substring(i + 2));
				foreach(char letter in alphabet) {
					if(i < word.Length && letter != char.ToLowerInvariant(word[i])) edits.Add(word.Substring(0, i) + letter + word.Substring(i + 1));
					edits.Add(word.Insert(i, letter.ToString()));
				}
			}
			return edits;
		}
		string MatchCase(string word, string suggestion) {
			if(word.Length > 0 && char.IsUpper(word[0]) && suggestion.Length > 0) return char.ToUpper(suggestion[0], Culture) + suggestion.Substring(1);
			return suggestion;
		}
	}

	/// <summary>
	/// A spell checker with a spelling dialog, and the checking of text boxes as the user types.
	/// </summary>
	public class SpellChecker : SpellCheckerBase {
		readonly Dictionary<TextBoxBase, CheckAsYouTypeManager> managers = new Dictionary<TextBoxBase, CheckAsYouTypeManager>();
		CheckAsYouTypeManager manager;
		public event FormShowingEventHandler CheckCompleteFormShowing;
		public SpellingFormType SpellingFormType { get; set; }
		public SpellCheckMode SpellCheckMode { get; set; }
		public Control ParentContainer { get; set; }
		public bool UseSharedDictionaries { get; set; }
		public bool IsCheckAsYouTypeMode { get { return SpellCheckMode == SpellCheckMode.AsYouType; } }
		public bool IsCheckAsYouTypeAndDialogMode { get { return IsCheckAsYouTypeMode && manager != null && manager.DialogOpen; } }
		public bool IsOptionsRestoring { get; private set; }
		/// <summary>
		/// Takes the spelling options over without telling the check-as-you-type managers to check again.
		/// </summary>
		public void RestoreOptions(OptionsSpelling options) {
			IsOptionsRestoring = true;
			try { OptionsSpelling.Assign(options); } finally { IsOptionsRestoring = false; }
		}
		/// <summary>
		/// The check-as-you-type manager of the text box being checked.
		/// </summary>
		public CheckAsYouTypeManager Manager { get { return manager; } }
		/// <summary>
		/// In check-as-you-type mode, starts checking the text box as the user types; otherwise checks its text
		/// with the dialog and puts the result back.
		/// </summary>
		public void Check(TextBoxBase textBox) {
			if(IsCheckAsYouTypeMode) {
				if(!managers.TryGetValue(textBox, out manager)) {
					manager = new CheckAsYouTypeManager(this, textBox);
					managers.Add(textBox, manager);
					textBox.Disposed += delegate { managers[textBox].Dispose(); managers.Remove(textBox); };
				}
				manager.Recheck();
				return;
			}
			textBox.Text = Check(textBox.Text);
		}
		public override string Check(string text) {
			string result = base.Check(text);
			FormShowingEventArgs showing = new FormShowingEventArgs();
			if(CheckCompleteFormShowing != null) CheckCompleteFormShowing(this, showing);
			if(!showing.Handled) MessageBox.Show(ParentContainer, "The spelling check is complete.", "Spelling");
			return result;
		}
		/// <summary>
		/// Asks the user in the spelling dialog what to do with the error, and does it.
		/// </summary>
		protected internal override void HandleError(SearchStrategy strategy) {
			using(SpellingForm form = new SpellingForm(strategy.ActiveError, SpellingFormType)) {
				if(manager != null) manager.DialogOpen = true;
				try { form.ShowDialog(ParentContainer); } finally { if(manager != null) manager.DialogOpen = false; }
				if(form.Operation == SpellCheckOperation.Cancel) strategy.State = StrategyState.Stopped;
				else strategy.DoSpellCheckOperation(form.Operation, form.Suggestion);
			}
		}
	}

	/// <summary>
	/// The spelling dialog: the word not in the dictionary, its suggestions and the choices.
	/// </summary>
	class SpellingForm : Form {
		readonly TextBox changeTo = new TextBox();
		readonly ListBox suggestions = new ListBox();
		public SpellingForm(SpellCheckErrorBase error, SpellingFormType type) {
			Text = "Spelling";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(400, 220);
			Label label = new Label { Text = (error is RepeatedWordError ? "Repeated word: " : "Not in dictionary: ") + error.WrongWord, Bounds = new Rectangle(8, 8, 280, 20) };
			changeTo.Bounds = new Rectangle(8, 32, 280, 20);
			changeTo.Text = error.Suggestion;
			suggestions.Bounds = new Rectangle(8, 58, 280, 150);
			foreach(SuggestionBase suggestion in error.Suggestions) suggestions.Items.Add(suggestion.Suggestion);
			suggestions.SelectedIndexChanged += delegate { if(suggestions.SelectedItem != null) changeTo.Text = (string)suggestions.SelectedItem; };
			Controls.AddRange(new Control[] { label, changeTo, suggestions });
			int y = 8;
			foreach(SpellCheckOperation operation in new[] { SpellCheckOperation.Ignore, SpellCheckOperation.IgnoreAll, SpellCheckOperation.Change,
				SpellCheckOperation.ChangeAll, SpellCheckOperation.AddToDictionary, SpellCheckOperation.Delete, SpellCheckOperation.Cancel }) {
				SpellCheckOperation chosen = operation;
				Button button = new Button { Text = operation.ToString(), Bounds = new Rectangle(296, y, 96, 24) };
				button.Click += delegate { Operation = chosen; Close(); };
				Controls.Add(button);
				if(operation == SpellCheckOperation.Cancel) CancelButton = button;
				y += 29;
			}
			Operation = SpellCheckOperation.Cancel;
		}
		public SpellCheckOperation Operation { get; private set; }
		public string Suggestion { get { return changeTo.Text; } }
	}
}
