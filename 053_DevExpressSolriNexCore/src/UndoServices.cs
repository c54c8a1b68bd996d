using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The host's undo stack as the core sees it: whether an undo or a redo is running now (the
	/// undo monitor sets it around the host's Edit.Undo and Edit.Redo commands).
	/// </summary>
	public sealed class UndoServices : Service
	{
		bool _IsUndoing;
		bool _IsRedoing;

		internal UndoServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "UndoStack"; }
		}

		internal void SetUndoing(bool value)
		{
			_IsUndoing = value;
		}
		internal void SetRedoing(bool value)
		{
			_IsRedoing = value;
		}

		public bool IsUndoing
		{
			get { return _IsUndoing; }
		}
		public bool IsRedoing
		{
			get { return _IsRedoing; }
		}
	}
}
