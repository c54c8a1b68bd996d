/*
 * Carries out the spell-check actions of check-as-you-type mode (change, delete, ignore once,
 * ignore all, add to dictionary, auto-correct entries) on a text control and keeps the underline
 * state consistent. Lists, dictionary access and the text controller all come from the owning
 * CheckAsYouTypeManager, so this class mostly forwards state to it. Edits to the text run with
 * LockTextChanged raised and set NeedRecheck afterwards. Ignore-once decisions are stored as
 * start/finish ranges in ExceptionCache, and IsException carries matches over from
 * OldExceptionCache.
 */
namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Native {
	using System;
	using System.Collections.Generic;
    using DevExpress.ZenmeRix.Controls.XtraSpellChecker;
	using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;
	using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Rules;
	using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;


	/// <summary>
	/// Passes null to the base constructor because SpellChecker is overridden to read from the
	/// manager.
	/// </summary>
	public class CheckAsYouTypeOperationsManager : WinTextOperationsManager {
		CheckAsYouTypeManager manager;
		ExceptionCache exceptionCache = new ExceptionCache();
		/// <summary>
		/// IsException looks up ranges here, and each hit is copied into exceptionCache.
		/// </summary>
		ExceptionCache oldExceptionCache = new ExceptionCache();

		public CheckAsYouTypeOperationsManager(CheckAsYouTypeManager manager) : base(null) {
			this.manager = manager;
		}
		public ISpellCheckTextControlController TextController { get { return Manager.TextController; } }
		public CheckAsYouTypeManager Manager { get { return manager; } }
		public override SpellChecker SpellChecker { get { return Manager.SpellChecker; } }

		/// <summary>
		/// The positions are not used; the word is added the same way as the single-argument
		/// overload.
		/// </summary>
		public virtual void AddToDictionary(Position startPosition, Position finishPosition, string word) {
			AddToDictionary(word);
		}
		/// <summary>
		/// Returns Win-specific commands bound to this manager for the six listed operations; any
		/// other operation falls through to the base factory.
		/// </summary>
		protected override SpellCheckerCommand CreateCommand(SpellCheckOperation operation) {
			switch(operation) {
				case SpellCheckOperation.Change: return new WinSpellCheckerChangeCommand(this, this.SpellChecker);
				case SpellCheckOperation.Delete: return new WinSpellCheckerDeleteCommand(this, this.SpellChecker);
				case SpellCheckOperation.AddToDictionary: return new WinSpellCheckerAddToDictionaryCommand(this);
				case SpellCheckOperation.Ignore: return new WinSpellCheckerIgnoreCommand(this);
				case SpellCheckOperation.IgnoreAll: return new WinSpellCheckerIgnoreAllCommand(this);
				case SpellCheckOperation.NoSuggestions: return new WinSpellCheckerNoSuggestionsCommand(this);
			}
			return base.CreateCommand(operation);
		}

		public override StringCollection IgnoreList { get { return Manager.IgnoreAllList; } }
		public override Dictionary<string, string> ChangeAllList { get { return Manager.ChangeAllList; } }
		public override void IgnoreAll(string word) {
			IgnoreAllWord(word);
		}
		public override DictionaryHelper DictionaryHelper { get { return Manager.DictionaryHelper; } }
		public virtual void ReplaceWord(SpellCheckErrorBase currentError) {
			ReplaceWord(currentError.StartPosition, currentError.FinishPosition, currentError.Suggestion);
		}
		/// <summary>
		/// Takes the wrong word before the replacement so it can still be passed to IgnoreWord once
		/// the text has changed. The caret goes just after the inserted text: for start 10 and a
		/// suggestion whose GetTextLength is 3, it lands at 13. The finally block clears the lock
		/// and asks for a recheck even if an edit step throws.
		/// </summary>
		public virtual  void ReplaceWord(Position startPosition, Position finishPosition, string suggestion) {
			Manager.LockTextChanged = true;
			try {
				// Copies the live control text into the controller first, so positions and the
				// edit apply to the current contents.
				TextController.Text = TextController.EditControlText;
				string wrongWord = TextController.GetWord(startPosition, finishPosition);
				TextController.ReplaceWord(startPosition, finishPosition, suggestion);
				Position newCaretPosition = Position.Add(startPosition, TextController.GetTextLength(suggestion));
				TextController.Select(newCaretPosition, newCaretPosition);
				Manager.ViewInfoManager.IgnoreWord(wrongWord);
			} finally {
				Manager.LockTextChanged = false;
				Manager.NeedRecheck = true;
			}
		}

		public virtual void Delete(SpellCheckErrorBase currentError) {
			Delete(currentError.StartPosition, currentError.FinishPosition);
		}

		/// <summary>
		/// Follows the same lock, sync and recheck pattern as ReplaceWord.
		/// </summary>
		public override void Delete(Position startPosition, Position finishPosition) {
			Manager.LockTextChanged = true;
			try {
				TextController.Text = TextController.EditControlText;
				Position startPos = startPosition;
				Position finishPos = finishPosition;
				// The caret target is worked out before the deletion, while startPos still points
				// at the deleted word.
				Position newCaretPosition = TextController.GetPrevPosition(startPos);
				TextController.DeleteWord(ref startPos, ref finishPos);
				TextController.Select(newCaretPosition, newCaretPosition);
			} finally {
				Manager.LockTextChanged = false;
				Manager.NeedRecheck = true;
			}

		}

		public virtual bool CanAddAddToDictionaryItem() {
			// A menu item for adding to the dictionary makes sense only when a custom dictionary
			// exists to receive the word.
			return this.DictionaryHelper.GetCustomDictionary() != null;
		}

		protected virtual void RemoveWordFromErrorsList(string word) {
			Manager.ViewInfoManager.IgnoreWord(word);
		}
		protected virtual void RemoveExceptionFromErrorList(ExceptionPosition pos) {
			Manager.ViewInfoManager.IgnoreException(pos);
		}


		public virtual void IgnoreAllWord(string word) {
			IgnoreList.Add(word);
			RemoveWordFromErrorsList(word);
		}
		public override void IgnoreOnce(Position start, Position finish, string word) {
			ExceptionPosition exc = new ExceptionPosition();
			exc.StartPosition = start;
			exc.FinishPosition = finish;
			AddExceptionToExceptionsCache(exc);
		}


		public override void AddToDictionary(string word) {
			this.DictionaryHelper.AddWord(word);
			RemoveWordFromErrorsList(word);
		}


		protected internal virtual ExceptionCache ExceptionCache { get { return exceptionCache; } }
		protected internal virtual ExceptionCache OldExceptionCache { get { return oldExceptionCache; } }

		/// <summary>
		/// Adds a range only once and clears its underline only when it is new, so repeated ignores
		/// of the same range do nothing.
		/// </summary>
		public virtual void AddExceptionToExceptionsCache(ExceptionPosition exc) {
			if(!this.ExceptionCache.Contains(exc)) {
				this.ExceptionCache.Add(exc);
				RemoveExceptionFromErrorList(exc);
			}
		}

		/// <summary>
		/// Checks only the old cache. A match is added to the current cache without a duplicate
		/// check, unlike AddExceptionToExceptionsCache.
		/// </summary>
		public virtual bool IsException(Position startPosition, Position finishPosition) {
			ExceptionPosition exc = new ExceptionPosition();
			exc.FinishPosition = finishPosition;
			exc.StartPosition = startPosition;
			bool isException = OldExceptionCache.Contains(exc);
			if(isException)
				this.ExceptionCache.Add(exc);
			return isException;
		}
		public override void DoSpellCheckOperation(SpellCheckOperation operation, string suggestion, SpellCheckErrorBase error) {
			ExceptionPosition exc;
			switch(operation) {
				case SpellCheckOperation.Ignore:
					IgnoreOnce(error.StartPosition, error.FinishPosition, error.WrongWord);
					break;
				case SpellCheckOperation.IgnoreAll:
					IgnoreAllWord(error.WrongWord);
					break;
				case SpellCheckOperation.AddToDictionary:
					AddToDictionary(error.WrongWord);
					break;
				case SpellCheckOperation.Change:
				// A suggestion missing from the dictionaries would be flagged again after the
				// change, so its new range is marked as ignored. For a start of 4 and the
				// suggestion "teh", the range is 4 to 7.
				case SpellCheckOperation.ChangeAll: {
						if(!this.DictionaryHelper.FindWord(suggestion)) {
							exc = new ExceptionPosition();
							exc.StartPosition = error.StartPosition;
							exc.FinishPosition = IntPosition.Add(error.StartPosition, new IntPosition(suggestion.Length));
							AddExceptionToExceptionsCache(exc);
							Manager.NeedRecheck = true;
						}
						break;
					}
				case SpellCheckOperation.Delete: {
						Manager.ViewInfoManager.IgnoreWord(error.WrongWord);
						Manager.NeedRecheck = true;
						break;
					}
				// Removes any existing key first, because Dictionary.Add throws on a duplicate
				// key. This makes the call overwrite the earlier suggestion.
				case SpellCheckOperation.Add: {
						if(ChangeAllList.ContainsKey(error.WrongWord))
							ChangeAllList.Remove(error.WrongWord);
						ChangeAllList.Add(error.WrongWord, error.Suggestion);
						break;
					}
			}
		}
	}
}
