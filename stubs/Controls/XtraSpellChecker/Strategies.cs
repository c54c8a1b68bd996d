// Stand-in for the control suite's spell checking engine (DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser,
// .Strategies, .Rules): positions in a text, the text controllers that read and change words, the search
// strategy that walks the words state by state, and the rules that find the errors. It builds into part 066's
// assembly together with that fragment (see Dictionaries.cs).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Native;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Rules;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser {
	public enum SpellCheckOperation { Check, Ignore, IgnoreAll, Change, ChangeAll, Delete, AddToDictionary, Add, NoSuggestions, Cancel }

	/// <summary>
	/// A place in a checked text.
	/// </summary>
	public abstract class Position {
		public static Position Null { get { return IntPosition.Null; } }
		public abstract int ActualIntPosition { get; }
		public static Position Add(Position position, Position offset) { return new IntPosition(position.ActualIntPosition + offset.ActualIntPosition); }
		public override bool Equals(object obj) { Position other = obj as Position; return other != null && other.ActualIntPosition == ActualIntPosition; }
		public override int GetHashCode() { return ActualIntPosition; }
	}

	/// <summary>
	/// A place given as a character index.
	/// </summary>
	public class IntPosition : Position {
		readonly int position;
		public IntPosition(int position) { this.position = position; }
		public static new IntPosition Null { get { return new IntPosition(0); } }
		public override int ActualIntPosition { get { return position; } }
		public override string ToString() { return position.ToString(); }
	}

	public interface ISpellCheckTextController {
		string Text { get; set; }
		/// <summary>
		/// The first word at or after the place; false at the end of the text.
		/// </summary>
		bool GetNextWord(Position from, out Position start, out Position finish);
		string GetWord(Position start, Position finish);
		void ReplaceWord(Position start, Position finish, string word);
		void DeleteWord(ref Position start, ref Position finish);
		Position GetTextLength(string text);
		Position GetPrevPosition(Position position);
	}

	public interface ISpellCheckTextControlController : ISpellCheckTextController {
		string EditControlText { get; }
		void Select(Position start, Position finish);
	}

	/// <summary>
	/// Words in a text held in memory: runs of letters and digits with the apostrophes, hyphens, dots, @ and
	/// slashes inside them, so that e-mail and web addresses read as one word.
	/// </summary>
	public class SimpleTextController : ISpellCheckTextController {
		static readonly Regex word = new Regex(@"[\p{L}\p{N}](?:[\p{L}\p{N}'@./:_-]*[\p{L}\p{N}])?", RegexOptions.Compiled);
		string text = string.Empty;
		public virtual string Text { get { return text; } set { text = value ?? string.Empty; } }
		public bool GetNextWord(Position from, out Position start, out Position finish) {
			Match match = word.Match(Text, Math.Min(Math.Max(0, from.ActualIntPosition), Text.Length));
			start = finish = null;
			if(!match.Success) return false;
			start = new IntPosition(match.Index);
			finish = new IntPosition(match.Index + match.Length);
			return true;
		}
		public string GetWord(Position start, Position finish) { return Text.Substring(start.ActualIntPosition, finish.ActualIntPosition - start.ActualIntPosition); }
		public virtual void ReplaceWord(Position start, Position finish, string replacement) {
			Text = Text.Substring(0, start.ActualIntPosition) + replacement + Text.Substring(finish.ActualIntPosition);
		}
		/// <summary>
		/// Deletes the word with the blank before it, and leaves the range of what was deleted.
		/// </summary>
		public void DeleteWord(ref Position start, ref Position finish) {
			int from = start.ActualIntPosition;
			while(from > 0 && char.IsWhiteSpace(Text[from - 1])) from--;
			start = new IntPosition(from);
			ReplaceWord(start, finish, string.Empty);
		}
		public Position GetTextLength(string value) { return new IntPosition(value.Length); }
		public Position GetPrevPosition(Position position) { return new IntPosition(Math.Max(0, position.ActualIntPosition - 1)); }
	}

	/// <summary>
	/// The words of a text box, checked while the user edits it.
	/// </summary>
	public class TextBoxTextController : SimpleTextController, ISpellCheckTextControlController {
		readonly TextBoxBase textBox;
		public TextBoxTextController(TextBoxBase textBox) { this.textBox = textBox; base.Text = textBox.Text; }
		public string EditControlText { get { return textBox.Text; } }
		public override void ReplaceWord(Position start, Position finish, string replacement) {
			base.ReplaceWord(start, finish, replacement);
			textBox.Select(start.ActualIntPosition, finish.ActualIntPosition - start.ActualIntPosition);
			textBox.SelectedText = replacement;
		}
		public void Select(Position start, Position finish) { textBox.Select(start.ActualIntPosition, finish.ActualIntPosition - start.ActualIntPosition); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Rules {
	/// <summary>
	/// A word the rules object to, where it is, and what it might be changed to.
	/// </summary>
	public class SpellCheckErrorBase {
		readonly SuggestionCollection suggestions = new SuggestionCollection();
		string suggestion;
		public SpellCheckErrorBase(SearchStrategy strategy) {
			SearchStrategy = strategy;
			StartPosition = strategy.WordStartPosition;
			FinishPosition = strategy.CurrentPosition;
			WrongWord = strategy.TextController.GetWord(StartPosition, FinishPosition);
		}
		protected internal SearchStrategy SearchStrategy { get; private set; }
		public string WrongWord { get; private set; }
		public Position StartPosition { get; private set; }
		public Position FinishPosition { get; private set; }
		public SuggestionCollection Suggestions { get { return suggestions; } }
		/// <summary>
		/// The word to change to: the one chosen, else the best suggestion.
		/// </summary>
		public string Suggestion {
			get { return suggestion ?? (suggestions.Count > 0 ? suggestions[0].Suggestion : string.Empty); }
			set { suggestion = value; }
		}
		/// <summary>
		/// Whether the error stands once the rules have looked closer.
		/// </summary>
		protected internal virtual bool Confirm() { return true; }
	}

	/// <summary>
	/// A word no dictionary knows; its suggestions are the dictionaries' nearest words.
	/// </summary>
	public class NotInDictionaryWordError : SpellCheckErrorBase {
		public NotInDictionaryWordError(SearchStrategy strategy) : base(strategy) { }
		protected internal override bool Confirm() { return NotInDictionaryWordFound(); }
		protected virtual bool NotInDictionaryWordFound() {
			Suggestions.AddRange(SearchStrategy.SpellChecker.GetSuggestions(WrongWord));
			return OnNotInDictionaryWordFound();
		}
		protected bool OnNotInDictionaryWordFound() { return true; }
	}

	/// <summary>
	/// The same word twice in a row; the suggestion is to delete it.
	/// </summary>
	public class RepeatedWordError : SpellCheckErrorBase {
		public RepeatedWordError(SearchStrategy strategy) : base(strategy) { Suggestion = string.Empty; }
	}

	public class SpellCheckerErrorClassManager {
		public virtual SpellCheckErrorBase CreateNotInDictionaryWordError(SearchStrategy strategy) { return new NotInDictionaryWordError(strategy); }
		public virtual SpellCheckErrorBase CreateRepeatedWordError(SearchStrategy strategy) { return new RepeatedWordError(strategy); }
	}

	/// <summary>
	/// Applies the spelling options and the dictionaries to each word of a strategy.
	/// </summary>
	public class SpellCheckerRulesController : IDisposable {
		static readonly Regex email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$"), url = new Regex(@"^(https?://|ftp://|www\.)", RegexOptions.IgnoreCase);
		readonly SearchStrategy strategy;
		SpellCheckerErrorClassManager errorClassManager;
		string previousWord;
		public SpellCheckerRulesController(SearchStrategy strategy) {
			this.strategy = strategy;
			strategy.SpellChecker.OptionsChanged += OnSpellCheckerOptionsChanged;
		}
		public SpellCheckerBase SpellChecker { get { return strategy.SpellChecker; } }
		protected virtual SpellCheckerErrorClassManager CreateErrorClassManager() { return new SpellCheckerErrorClassManager(); }
		SpellCheckerErrorClassManager ErrorClassManager { get { return errorClassManager ?? (errorClassManager = CreateErrorClassManager()); } }
		protected virtual void OnSpellCheckerOptionsChanged(object sender, EventArgs e) { previousWord = null; }
		/// <summary>
		/// Whether the options leave the word alone: an address, a word with digits, an upper- or mixed-case word.
		/// </summary>
		public bool IsIgnoredByOptions(string word) {
			OptionsSpelling options = SpellChecker.OptionsSpelling;
			if(OptionsSpelling.Is(options.IgnoreEmails, true) && email.IsMatch(word)) return true;
			if(OptionsSpelling.Is(options.IgnoreUrls, true) && url.IsMatch(word)) return true;
			if(OptionsSpelling.Is(options.IgnoreWordsWithNumbers, true) && Regex.IsMatch(word, @"\d")) return true;
			bool hasUpper = false, hasLower = false;
			foreach(char letter in word) { hasUpper |= char.IsUpper(letter); hasLower |= char.IsLower(letter); }
			if(OptionsSpelling.Is(options.IgnoreUpperCaseWords, true) && hasUpper && !hasLower) return true;
			if(OptionsSpelling.Is(options.IgnoreMixedCaseWords, false) && hasUpper && hasLower && word.Substring(1).ToLowerInvariant() != word.Substring(1)) return true;
			return false;
		}
		/// <summary>
		/// The error of the strategy's current word, or null when the word is right.
		/// </summary>
		public SpellCheckErrorBase CheckWord(string word) {
			bool repeated = previousWord != null && string.Equals(previousWord, word, StringComparison.CurrentCultureIgnoreCase);
			previousWord = word;
			if(repeated && !OptionsSpelling.Is(SpellChecker.OptionsSpelling.IgnoreRepeatedWords, false)) return ErrorClassManager.CreateRepeatedWordError(strategy);
			if(new DictionaryHelper(SpellChecker).FindWord(word)) return null;
			SpellCheckErrorBase error = ErrorClassManager.CreateNotInDictionaryWordError(strategy);
			return error.Confirm() ? error : null;
		}
		public void Dispose() { strategy.SpellChecker.OptionsChanged -= OnSpellCheckerOptionsChanged; }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies {
	public enum StrategyState { Checking, CheckingMainPart, CheckingMainPartSilent, CheckingAfterMainPart, CheckingBeforeMainPart, Stopped }

	/// <summary>
	/// Walks the words of a text in states; the Checking state takes one word a step, skips the words to skip,
	/// and hands each error to the spell checker.
	/// </summary>
	public class SearchStrategy : IDisposable {
		readonly SpellCheckerBase spellChecker;
		readonly StringCollection ignoreList = new StringCollection();
		readonly Dictionary<string, string> changeAllList = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
		readonly Dictionary<StrategyState, SpellCheckerStateBase> stateCache = new Dictionary<StrategyState, SpellCheckerStateBase>();
		SpellCheckerRulesController rulesController;
		public event EventHandler SpellCheckOperationCompleted;
		public SearchStrategy(SpellCheckerBase spellChecker, ISpellCheckTextController textController) {
			this.spellChecker = spellChecker;
			TextController = textController ?? new SimpleTextController();
			CurrentPosition = WordStartPosition = Position.Null;
		}
		public SpellCheckerBase SpellChecker { get { return spellChecker; } }
		public ISpellCheckTextController TextController { get; set; }
		public string Text { get { return TextController.Text; } set { TextController.Text = value; } }
		public StringCollection IgnoreList { get { return ignoreList; } }
		public Dictionary<string, string> ChangeAllList { get { return changeAllList; } }
		public Dictionary<StrategyState, SpellCheckerStateBase> StateCache { get { return stateCache; } }
		public Position WordStartPosition { get; set; }
		public Position CurrentPosition { get; set; }
		public SpellCheckErrorBase ActiveError { get; set; }
		public StrategyState State { get; set; }
		public SpellCheckerRulesController RulesController { get { return rulesController ?? (rulesController = CreateRulesController()); } }
		protected virtual SpellCheckerRulesController CreateRulesController() { return new SpellCheckerRulesController(this); }
		protected virtual StrategyState FirstState { get { return StrategyState.Checking; } }
		protected virtual SpellCheckerStateBase CreateSpellCheckerState(StrategyState state) { return new CheckingSpellCheckerState(this); }
		SpellCheckerStateBase GetState(StrategyState state) {
			SpellCheckerStateBase result;
			if(!stateCache.TryGetValue(state, out result)) stateCache[state] = result = CreateSpellCheckerState(state);
			return result;
		}
		/// <summary>
		/// Checks the text from its start until a state stops the strategy.
		/// </summary>
		public virtual void Check() {
			Reset();
			State = FirstState;
			while(State != StrategyState.Stopped) GetState(State).DoOperation();
		}
		protected virtual void Reset() {
			CurrentPosition = WordStartPosition = Position.Null;
			ActiveError = null;
			stateCache.Clear();
		}
		/// <summary>
		/// The checked word was found wrong: the spell checker decides what happens to it.
		/// </summary>
		protected internal void RaiseErrorFound() { OnClientHandlingError(this, EventArgs.Empty); }
		protected virtual void OnClientHandlingError(object sender, EventArgs e) { spellChecker.HandleError(this); }
		/// <summary>
		/// Does what was decided with the active error, reports the word and goes on checking.
		/// </summary>
		public virtual void DoSpellCheckOperation(SpellCheckOperation operation, string suggestion) {
			SpellCheckErrorBase error = ActiveError;
			UpdateActiveError(operation, suggestion);
			if(error != null) {
				bool repeated = error is RepeatedWordError;
				if(repeated) spellChecker.RaiseRepeatedWordFound(new RepeatedWordFoundEventArgs(error.WrongWord, error.StartPosition));
				else spellChecker.RaiseAfterCheckWord(new AfterCheckWordEventArgs(error.WrongWord, error.Suggestion, error.StartPosition, operation));
			}
			if(ShouldRaiseOperationCompletedEvent(operation)) RaiseSpellCheckOperationCompleted(EventArgs.Empty);
		}
		/// <summary>
		/// Applies the operation to the text and the lists: a change or deletion moves the current place after it.
		/// </summary>
		protected void UpdateActiveError(SpellCheckOperation operation, string suggestion) {
			SpellCheckErrorBase error = ActiveError;
			if(error == null) return;
			if(operation == SpellCheckOperation.Change || operation == SpellCheckOperation.ChangeAll) error.Suggestion = suggestion;
			switch(operation) {
				case SpellCheckOperation.IgnoreAll: IgnoreList.Add(error.WrongWord); break;
				case SpellCheckOperation.AddToDictionary: new DictionaryHelper(spellChecker).AddWord(error.WrongWord); break;
				case SpellCheckOperation.ChangeAll:
					changeAllList[error.WrongWord] = suggestion;
					goto case SpellCheckOperation.Change;
				case SpellCheckOperation.Change:
					TextController.ReplaceWord(error.StartPosition, error.FinishPosition, suggestion);
					CurrentPosition = Position.Add(error.StartPosition, TextController.GetTextLength(suggestion));
					break;
				case SpellCheckOperation.Delete:
					Position start = error.StartPosition, finish = error.FinishPosition;
					TextController.DeleteWord(ref start, ref finish);
					CurrentPosition = start;
					break;
			}
			ActiveError = null;
		}
		protected bool ShouldRaiseOperationCompletedEvent(SpellCheckOperation operation) { return operation != SpellCheckOperation.Check && operation != SpellCheckOperation.NoSuggestions; }
		protected void RaiseSpellCheckOperationCompleted(EventArgs e) { if(SpellCheckOperationCompleted != null) SpellCheckOperationCompleted(this, e); }
		public virtual void Dispose() { if(rulesController != null) rulesController.Dispose(); }
	}

	public class SimpleTextSearchStrategy : SearchStrategy {
		public SimpleTextSearchStrategy(SpellCheckerBase spellChecker, ISpellCheckTextController textController) : base(spellChecker, textController) { }
	}

	/// <summary>
	/// Checks a part of the text first (the selection, say), then the rest after it, then the rest before it.
	/// </summary>
	public class PartTextSearchStrategy : SearchStrategy {
		public PartTextSearchStrategy(SpellCheckerBase spellChecker, ISpellCheckTextController textController, Position mainPartStart, Position mainPartFinish)
			: base(spellChecker, textController) { MainPartStart = mainPartStart; MainPartFinish = mainPartFinish; }
		public Position MainPartStart { get; private set; }
		public Position MainPartFinish { get; private set; }
		protected override StrategyState FirstState { get { return StrategyState.CheckingMainPart; } }
		protected override SpellCheckerStateBase CreateSpellCheckerState(StrategyState state) {
			switch(state) {
				case StrategyState.CheckingMainPartSilent: return new CheckingMainPartSilentSpellCheckerState(this);
				case StrategyState.CheckingAfterMainPart: return new CheckingAfterMainPartSpellCheckerState(this);
				case StrategyState.CheckingBeforeMainPart: return new CheckingBeforeMainPartSpellCheckerState(this);
				default: return new CheckingMainPartSpellCheckerState(this);
			}
		}
	}

	public abstract class SpellCheckerStateBase {
		protected SpellCheckerStateBase(SearchStrategy strategy) { SearchStrategy = strategy; }
		public SearchStrategy SearchStrategy { get; private set; }
		public SpellCheckerBase SpellChecker { get { return SearchStrategy.SpellChecker; } }
		public void DoOperation() { DoOperationCore(); }
		protected abstract void DoOperationCore();
	}

	/// <summary>
	/// One step: the next word, skipped or checked; at the end of its range the strategy moves to the next state.
	/// </summary>
	public class CheckingSpellCheckerState : SpellCheckerStateBase {
		public CheckingSpellCheckerState(SearchStrategy strategy) : base(strategy) { }
		protected virtual int RangeEnd { get { return int.MaxValue; } }
		protected virtual StrategyState NextState { get { return StrategyState.Stopped; } }
		protected override void DoOperationCore() {
			Position start, finish;
			if(!SearchStrategy.TextController.GetNextWord(SearchStrategy.CurrentPosition, out start, out finish) || start.ActualIntPosition >= RangeEnd) {
				SearchStrategy.State = NextState;
				return;
			}
			SearchStrategy.WordStartPosition = start;
			SearchStrategy.CurrentPosition = finish;
			if(ShouldProcessWordWithoutChecking()) return;
			string word = SearchStrategy.TextController.GetWord(start, finish);
			string change;
			if(SearchStrategy.ChangeAllList.TryGetValue(word, out change)) {
				SearchStrategy.ActiveError = new NotInDictionaryWordError(SearchStrategy);
				SearchStrategy.DoSpellCheckOperation(SpellCheckOperation.Change, change);
				return;
			}
			SpellCheckErrorBase error = SearchStrategy.RulesController.CheckWord(word);
			if(error == null) {
				SearchStrategy.SpellChecker.RaiseAfterCheckWord(new AfterCheckWordEventArgs(word, word, start, SpellCheckOperation.Check));
				return;
			}
			SearchStrategy.ActiveError = error;
			SearchStrategy.RaiseErrorFound();
		}
		/// <summary>
		/// Whether the word is passed over: ignored, or left alone by the options.
		/// </summary>
		protected virtual bool ShouldProcessWordWithoutChecking() {
			string word = SearchStrategy.TextController.GetWord(SearchStrategy.WordStartPosition, SearchStrategy.CurrentPosition);
			return SearchStrategy.IgnoreList.Exists(ignored => string.Equals(ignored, word, StringComparison.CurrentCultureIgnoreCase))
				|| SpellChecker.IgnoreList.Exists(ignored => string.Equals(ignored, word, StringComparison.CurrentCultureIgnoreCase))
				|| SearchStrategy.RulesController.IsIgnoredByOptions(word);
		}
	}

	public class CheckingMainPartSpellCheckerState : CheckingSpellCheckerState {
		public CheckingMainPartSpellCheckerState(PartTextSearchStrategy strategy) : base(strategy) { }
		PartTextSearchStrategy Part { get { return (PartTextSearchStrategy)SearchStrategy; } }
		protected override int RangeEnd { get { return Part.MainPartFinish.ActualIntPosition; } }
		protected override StrategyState NextState { get { return StrategyState.CheckingAfterMainPart; } }
		protected override void DoOperationCore() {
			if(SearchStrategy.CurrentPosition.ActualIntPosition < Part.MainPartStart.ActualIntPosition) SearchStrategy.CurrentPosition = Part.MainPartStart;
			base.DoOperationCore();
		}
	}
	/// <summary>
	/// The main part when it is all there is to check: nothing follows it.
	/// </summary>
	public class CheckingMainPartSilentSpellCheckerState : CheckingMainPartSpellCheckerState {
		public CheckingMainPartSilentSpellCheckerState(PartTextSearchStrategy strategy) : base(strategy) { }
		protected override StrategyState NextState { get { return StrategyState.Stopped; } }
	}
	public class CheckingAfterMainPartSpellCheckerState : CheckingSpellCheckerState {
		public CheckingAfterMainPartSpellCheckerState(PartTextSearchStrategy strategy) : base(strategy) { }
		protected override StrategyState NextState { get { return StrategyState.CheckingBeforeMainPart; } }
		protected override void DoOperationCore() {
			PartTextSearchStrategy part = (PartTextSearchStrategy)SearchStrategy;
			if(SearchStrategy.CurrentPosition.ActualIntPosition < part.MainPartFinish.ActualIntPosition) SearchStrategy.CurrentPosition = part.MainPartFinish;
			base.DoOperationCore();
			if(SearchStrategy.State == StrategyState.CheckingBeforeMainPart) SearchStrategy.CurrentPosition = Position.Null;
		}
	}
	public class CheckingBeforeMainPartSpellCheckerState : CheckingSpellCheckerState {
		public CheckingBeforeMainPartSpellCheckerState(PartTextSearchStrategy strategy) : base(strategy) { }
		protected override int RangeEnd { get { return ((PartTextSearchStrategy)SearchStrategy).MainPartStart.ActualIntPosition; } }
	}
}
