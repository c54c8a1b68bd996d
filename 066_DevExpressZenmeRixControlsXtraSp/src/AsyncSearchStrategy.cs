/*
 * Adapts the simple text search strategy for background as-you-type checking. AsyncSearchStrategy
 * uses AsyncCheckingSpellCheckerState as its checking state and AsyncSpellCheckerRulesController
 * as its rules controller. That controller's error class manager builds
 * AsyncNotInDictionaryWordError, which reuses suggestions the CheckAsYouTypeManager already holds
 * for a word. Each error found is reported through ActiveErrorChanged, and checking then continues
 * without waiting for a user choice. A change to options in an as-you-type mode sets the manager's
 * NeedRecheck flag, which the checking state reads to stop the current pass.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Rules;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Native
{
	public class AsyncSearchStrategy : SimpleTextSearchStrategy
	{
		ActiveErrorChangedEventHandler activeErrorChanged;
		public AsyncSearchStrategy(SpellChecker spellChecker, ISpellCheckTextController textController)
			: base(spellChecker, textController)
		{
			// Seeds the ignore list with the manager's Ignore All words, so words already ignored
			// are not reported again; the text controller passed in is then replaced by a
			// SimpleTextController.
			IgnoreList.AddRange(Manager.IgnoreAllList);
			TextController = new SimpleTextController();
		}
		protected override SpellCheckerStateBase CreateSpellCheckerState(StrategyState fState)
		{
			if (fState == StrategyState.Checking)
				return new AsyncCheckingSpellCheckerState(this);
			return base.CreateSpellCheckerState(fState);
		}

		public virtual SpellChecker SpellChecker { get { return base.SpellChecker as SpellChecker; } }

		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		protected virtual CheckAsYouTypeManager Manager { get { return SpellChecker.Manager; } }
		public event ActiveErrorChangedEventHandler ActiveErrorChanged
		{
			add { activeErrorChanged += value; }
			remove { activeErrorChanged -= value; }
		}
		protected override void OnClientHandlingError(object sender, EventArgs e)
		{
			// Publishes the error to subscribers, then issues a Check operation with an empty
			// suggestion so the search moves past this error on its own.
			RaiseActiveErrorChanged();
			DoSpellCheckOperation(SpellCheckOperation.Check, string.Empty);
		}
		protected virtual void RaiseActiveErrorChanged()
		{
			if (activeErrorChanged != null)
				activeErrorChanged(this, new ActiveErrorChangedEventArgs(WordStartPosition, CurrentPosition, ActiveError));
		}
		protected override SpellCheckerRulesController CreateRulesController()
		{
			return new AsyncSpellCheckerRulesController(this);
		}
		protected internal virtual SpellCheckErrorBase GetErrorByWord(string word)
		{
			return Manager.GetErrorByWord(word);
		}
		public override void DoSpellCheckOperation(SpellCheckOperation operation, string suggestion)
		{
			UpdateActiveError(operation, suggestion);
			if (ShouldRaiseOperationCompletedEvent(operation))
				RaiseSpellCheckOperationCompleted(EventArgs.Empty);
		}
		/// <summary>
		/// Clears the positions, the active error and the cached states directly, without calling
		/// the base reset.
		/// </summary>
		protected override void Reset()
		{
			CurrentPosition = Position.Null;
			WordStartPosition = Position.Null;
			ActiveError = null;
			StateCache.Clear();
		}
	}
	public class AsyncSpellCheckerRulesController : SpellCheckerRulesController
	{
		public AsyncSpellCheckerRulesController(SearchStrategy strategy)
			: base(strategy)
		{
		}
		protected override SpellCheckerErrorClassManager CreateErrorClassManager()
		{
			return new AsyncSpellCheckerErrorClassManager();
		}
		public virtual SpellChecker SpellChecker { get { return base.SpellChecker as SpellChecker; } }
		protected override void OnSpellCheckerOptionsChanged(object sender, EventArgs e)
		{
			lock (this)
				base.OnSpellCheckerOptionsChanged(sender, e);
			// Only the base handling runs under the lock on the controller. Afterwards, in either
			// as-you-type mode and outside an options restore, the manager is told the text needs
			// a recheck.
			if (SpellChecker.IsCheckAsYouTypeMode || SpellChecker.IsCheckAsYouTypeAndDialogMode)
				if (!SpellChecker.IsOptionsRestoring)
					SpellChecker.Manager.NeedRecheck = true;
		}
	}
	public class AsyncSpellCheckerErrorClassManager : SpellCheckerErrorClassManager
	{
		public override SpellCheckErrorBase CreateNotInDictionaryWordError(SearchStrategy strategy)
		{ 
			return new AsyncNotInDictionaryWordError(strategy); 
		}
	}
	public class AsyncNotInDictionaryWordError : NotInDictionaryWordError
	{
		public AsyncNotInDictionaryWordError(SearchStrategy strategy)
			: base(strategy)
		{
		}
		protected internal AsyncSearchStrategy SearchStrategy { get { return base.SearchStrategy as AsyncSearchStrategy; } }
		protected override bool NotInDictionaryWordFound()
		{
			// If the manager already holds an error for this word, its suggestions are copied and
			// the found-handler runs directly, skipping the base lookup; otherwise the base path
			// runs.
			SpellCheckErrorBase exist = SearchStrategy.GetErrorByWord(WrongWord);
			if (exist == null)
				return base.NotInDictionaryWordFound();
			Suggestions.AddRange(exist.Suggestions);
			return OnNotInDictionaryWordFound();
		}
	}
}
