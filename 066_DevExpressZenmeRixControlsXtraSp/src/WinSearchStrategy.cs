/*
 * Specializes each checking state of the spell checker so that words inside the
 * CheckAsYouTypeManager's exception ranges are passed over without checking. Each Win state first
 * asks its base. Only when the base would check the word does it lock the manager and ask its
 * OperationsManager whether the span from WordStartPosition to CurrentPosition is an exception.
 * AsyncCheckingSpellCheckerState adds a stop test before every checking step, ending the pass when
 * the manager needs a recheck or is being disposed.
 */
using System.Diagnostics.CodeAnalysis;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Rules;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Native
{
	public class WinCheckingSpellCheckerState : CheckingSpellCheckerState
	{
		public WinCheckingSpellCheckerState(SearchStrategy strategy)
			: base(strategy)
		{
		}
		public virtual SpellChecker SpellChecker { get { return base.SpellChecker as SpellChecker; } }
		protected CheckAsYouTypeManager Manager { get { return SpellChecker.Manager; } }
		protected override bool ShouldProcessWordWithoutChecking()
		{
			bool result = base.ShouldProcessWordWithoutChecking();
			if (result)
				return result;
			// Locking on the manager serializes this query with any other code that locks the same
			// manager object.
			lock (Manager)
				result = Manager.OperationsManager.IsException(SearchStrategy.WordStartPosition, SearchStrategy.CurrentPosition);
			return result;
		}
	}
	public class WinCheckingAfterMainPartSpellCheckerState : CheckingAfterMainPartSpellCheckerState
	{
		public WinCheckingAfterMainPartSpellCheckerState(PartTextSearchStrategy strategy)
			: base(strategy)
		{
		}
		public virtual SpellChecker SpellChecker { get { return base.SpellChecker as SpellChecker; } }
		protected CheckAsYouTypeManager Manager { get { return SpellChecker.Manager; } }
		/// <summary>
		/// Like the plain checking state, this one always consults the exception ranges.
		/// </summary>
		protected override bool ShouldProcessWordWithoutChecking()
		{
			bool result = base.ShouldProcessWordWithoutChecking();
			if (result)
				return result;
			// Exception ranges are consulted only when the base check returns false; a true result
			// from the base returns early.
			lock (Manager)
				result = Manager.OperationsManager.IsException(SearchStrategy.WordStartPosition, SearchStrategy.CurrentPosition);
			return result;
		}
	}

	public class WinCheckingBeforeMainPartSpellCheckerState : CheckingBeforeMainPartSpellCheckerState
	{
		public WinCheckingBeforeMainPartSpellCheckerState(PartTextSearchStrategy strategy): base(strategy)
		{
		}
		public virtual SpellChecker SpellChecker { get { return base.SpellChecker as SpellChecker; } }
		protected CheckAsYouTypeManager Manager { get { return SpellChecker.Manager; } }
		protected override bool ShouldProcessWordWithoutChecking()
		{
			bool result = base.ShouldProcessWordWithoutChecking();
			if (result)
				return result;
			lock (Manager)
				result = Manager.OperationsManager.IsException(SearchStrategy.WordStartPosition, SearchStrategy.CurrentPosition);
			return result;
		}
	}
	public class WinCheckingMainPartSpellCheckerState : CheckingMainPartSpellCheckerState
	{
		public WinCheckingMainPartSpellCheckerState(PartTextSearchStrategy strategy)
			: base(strategy)
		{
		}
		public virtual SpellChecker SpellChecker { get { return base.SpellChecker as SpellChecker; } }
		protected CheckAsYouTypeManager Manager { get { return SpellChecker.Manager; } }
		protected override bool ShouldProcessWordWithoutChecking()
		{
			bool result = base.ShouldProcessWordWithoutChecking();
			if (result)
				return result;
			lock (Manager)
				result = Manager.OperationsManager.IsException(SearchStrategy.WordStartPosition, SearchStrategy.CurrentPosition);
			return result;
		}
	}
	public class WinCheckingMainPartSilentSpellCheckerState : CheckingMainPartSilentSpellCheckerState
	{
		public WinCheckingMainPartSilentSpellCheckerState(PartTextSearchStrategy strategy)
			: base(strategy)
		{
		}
		public virtual SpellChecker SpellChecker { get { return base.SpellChecker as SpellChecker; } }
		protected CheckAsYouTypeManager Manager { get { return SpellChecker.Manager; } }
		protected override bool ShouldProcessWordWithoutChecking()
		{
			bool result = base.ShouldProcessWordWithoutChecking();
			if (result)
				return result;
			lock (Manager)
				result = Manager.OperationsManager.IsException(SearchStrategy.WordStartPosition, SearchStrategy.CurrentPosition);
			return result;
		}
	}
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling"), SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class AsyncCheckingSpellCheckerState : WinCheckingSpellCheckerState
	{
		public AsyncCheckingSpellCheckerState(AsyncSearchStrategy strategy)
			: base(strategy)
		{
		}
		/// <summary>
		/// Narrows the strategy type with "as", so this returns null if the strategy is not an
		/// AsyncSearchStrategy.
		/// </summary>
		public virtual AsyncSearchStrategy SearchStrategy { get { return base.SearchStrategy as AsyncSearchStrategy; } }
		protected virtual bool ShouldStopChecking()
		{
			// Either flag stops the pass; NeedRecheck is set when spell checker options change in
			// an as-you-type mode.
			return Manager.NeedRecheck || Manager.IsDisposing;
		}
		protected override void DoOperationCore()
		{
			// Tested before each step, so raising NeedRecheck or disposing the manager halts the
			// pass at the next step with the strategy marked Stopped.
			if (ShouldStopChecking())
			{
				SearchStrategy.State = StrategyState.Stopped;
				return;
			}
			base.DoOperationCore();
		}
	}
}
