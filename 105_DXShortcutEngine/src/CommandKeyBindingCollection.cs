using System;
using System.Collections;
using DevExpress.SolriNex.Core;

namespace DX_ShortcutEngine
{
	/// <summary>
	/// Bindings in the order the shortcuts page holds them; the lookups see only the bindings that
	/// are enabled at all levels.
	/// </summary>
	public class CommandKeyBindingCollection : CollectionBase
	{
		#region Comparers
		class BindingComparer : IComparer
		{
			private SortOrder _Order;

			public BindingComparer(SortOrder order)
			{
				_Order = order;
			}

			static string KeyOf(CommandKeyBinding binding, SortOrder order)
			{
				switch (order)
				{
					case SortOrder.ByCommand:
						return binding.DisplayCommand;
					case SortOrder.ByContext:
						return binding.ReadableContext;
					default:
						return binding.DisplayShortcut;
				}
			}

			public int Compare(object x, object y)
			{
				return String.Compare(KeyOf((CommandKeyBinding)x, _Order), KeyOf((CommandKeyBinding)y, _Order), StringComparison.OrdinalIgnoreCase);
			}
		}
		#endregion

		public static IComparer GetComparer(SortOrder order)
		{
			return new BindingComparer(order);
		}

		public int Add(CommandKeyBinding binding)
		{
			return List.Add(binding);
		}

		public void AddRange(CommandKeyBindingCollection bindings)
		{
			foreach (CommandKeyBinding binding in bindings)
				Add(binding);
		}

		public void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
		}

		/// <summary>
		/// The bindings of these keys (second unassigned for a single key). waitingForSecondKey
		/// tells that, for a single key, a chord starts with it.
		/// </summary>
		public CommandKeyBindingCollection FindGroup(Shortcut first, Shortcut second, out bool waitingForSecondKey)
		{
			CommandKeyBindingCollection result = new CommandKeyBindingCollection();
			waitingForSecondKey = false;
			foreach (CommandKeyBinding binding in this)
			{
				if (!binding.IsCompletelyEnabled || binding.Binding != BindingType.Keyboard)
					continue;
				if (binding.Matches(first, second))
					result.Add(binding);
				else if (!second.Assigned && binding.Key2.Assigned && binding.Key1.Matches(first))
					waitingForSecondKey = true;
			}
			return result;
		}

		/// <summary>
		/// The first binding of these keys that is available here.
		/// </summary>
		public CommandKeyBinding Find(Shortcut first, Shortcut second, out bool waitingForSecondKey)
		{
			foreach (CommandKeyBinding binding in FindGroup(first, second, out waitingForSecondKey))
				if (binding.IsAvailable)
					return binding;
			return null;
		}

		/// <summary>
		/// The binding shown under this name (its DisplayShortcut).
		/// </summary>
		public CommandKeyBinding Find(string keyName)
		{
			foreach (CommandKeyBinding binding in this)
				if (binding.DisplayShortcut == keyName)
					return binding;
			return null;
		}

		/// <summary>
		/// The first available mouse binding of the event's action.
		/// </summary>
		public CommandKeyBinding Find(EditorMouseEventArgs ea)
		{
			MouseShortcut mouse = MouseShortcut.FromEvent(ea);
			if (mouse == null)
				return null;
			foreach (CommandKeyBinding binding in this)
				if (binding.Matches(mouse) && binding.IsAvailable)
					return binding;
			return null;
		}

		public CommandKeyBinding this[int index]
		{
			get { return (CommandKeyBinding)List[index]; }
		}
	}
}
