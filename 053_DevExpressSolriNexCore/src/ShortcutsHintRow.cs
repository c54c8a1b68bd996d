using System;
using System.Collections;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The icon a shortcuts hint shows beside a row.
	/// </summary>
	public enum BehaviorIcon
	{
		None,
		Accept,
		Add,
		Alert,
		Cancel,
		Check,
		Close,
		Close_NoCheck,
		Commit,
		Default,
		Down,
		Enter,
		Esc,
		EscapeKey,
		Info,
		Key,
		Keyboard,
		Mouse,
		Ok,
		NONE = None
	}

	/// <summary>
	/// One row of a shortcuts hint: the action (whose key the hint shows), what it does, the icon
	/// and the row's style. A hidden row is kept but not shown.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ShortcutsHintRow
	{
		string _ActionName = String.Empty;
		string _Behavior = String.Empty;
		BehaviorIcon _Icon;
		string _RowName = String.Empty;
		RowStyle _RowStyle;
		bool _Visible = true;

		public string ActionName
		{
			get { return _ActionName; }
			set { _ActionName = value; }
		}
		public string Behavior
		{
			get { return _Behavior; }
			set { _Behavior = value; }
		}
		public BehaviorIcon Icon
		{
			get { return _Icon; }
			set { _Icon = value; }
		}
		public string RowName
		{
			get { return _RowName; }
			set { _RowName = value; }
		}
		public RowStyle RowStyle
		{
			get { return _RowStyle; }
			set { _RowStyle = value; }
		}
		public bool Visible
		{
			get { return _Visible; }
			set { _Visible = value; }
		}
	}

	/// <summary>
	/// The rows of a shortcuts hint, in the order they are shown.
	/// </summary>
	public class ShortcutsHintRows : CollectionBase
	{
		public ShortcutsHintRow this[int index]
		{
			get { return (ShortcutsHintRow)List[index]; }
		}

		public void Add(ShortcutsHintRow row)
		{
			List.Add(row);
		}

		public void AddRange(ShortcutsHintRow[] rows)
		{
			foreach (ShortcutsHintRow row in rows)
				Add(row);
		}

		/// <summary>
		/// Gives every row of the action the new text for what it does.
		/// </summary>
		public void ChangeBehaviorDescription(string actionName, string newDescription)
		{
			foreach (ShortcutsHintRow row in List)
				if (row.ActionName == actionName)
					row.Behavior = newDescription;
		}
	}

	public class GetAvailableShortcutsEventArgs : EventArgs
	{
		ShortcutsHintRows _AvailableShortcuts;

		public GetAvailableShortcutsEventArgs(ShortcutsHintRows availableShortcuts)
		{
			_AvailableShortcuts = availableShortcuts;
		}

		/// <summary>
		/// The rows that handlers add their shortcuts to.
		/// </summary>
		public ShortcutsHintRows AvailableShortcuts
		{
			get { return _AvailableShortcuts; }
			set { _AvailableShortcuts = value; }
		}
	}
}
