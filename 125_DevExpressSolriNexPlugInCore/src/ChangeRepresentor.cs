using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// Hands a change representor the changes to make, when it is started without them.
	/// </summary>
	public delegate void ChangeRepresentorPrepareEventHandler(object sender, out IDocChangeElementCollection docChanges);

	/// <summary>
	/// Makes a refactoring's changes to the documents and files they belong to, as one undo step:
	/// Start takes the changes, or asks PrepareForStart for them, raises Started, makes them and
	/// raises Stopped. While IsPaused is set, Start makes no change. LeaveMarkers is kept for the
	/// designer (every plug-in sets it off: no marker is left where a change was made).
	/// </summary>
	[ToolboxItem(true)]
	public class ChangeRepresentor : Component, ISupportInitialize
	{
		private const string STR_UndoDescription = "Change representor";
		bool _IsPaused;
		bool _LeaveMarkers;

		public ChangeRepresentor()
		{
		}
		public ChangeRepresentor(IContainer container)
			: this()
		{
			if (container != null)
				container.Add(this);
		}

		void ISupportInitialize.BeginInit()
		{
		}
		void ISupportInitialize.EndInit()
		{
		}

		public void Start()
		{
			IDocChangeElementCollection docChanges = null;
			if (PrepareForStart != null)
				PrepareForStart(this, out docChanges);
			Start(docChanges);
		}
		public void Start(IDocChangeElementCollection docChanges)
		{
			if (_IsPaused || docChanges == null || docChanges.Count == 0)
				return;
			if (Started != null)
				Started(this, EventArgs.Empty);
			try
			{
				ApplyChanges(docChanges);
			}
			finally
			{
				if (Stopped != null)
					Stopped(this, EventArgs.Empty);
			}
		}

		void ApplyChanges(IDocChangeElementCollection docChanges)
		{
			SolriNex.Core.SolriNex.Source.ParseIfTextChanged();
			DocChangeContext context = new DocChangeContext();
			FileChangeCollection fileChanges = new FileChangeCollection();
			ICompoundAction action = SolriNex.Core.SolriNex.TextBuffers.NewMultiFileCompoundAction(STR_UndoDescription);
			try
			{
				for (int i = 0; i < docChanges.Count; i++)
				{
					IDocChangeElement element = docChanges[i];
					if (element.IsDiscChange)
						fileChanges.AddRange(element.FormFileChanges(context));
					else if (element.DocumentIsValid)
						element.ApplyChanges(context);
				}
				if (fileChanges.Count > 0)
					FileChangeExecutor.ApplyChanges(fileChanges, false);
			}
			finally
			{
				action.Close();
			}
		}
		public bool IsPaused
		{
			get { return _IsPaused; }
			set { _IsPaused = value; }
		}
		public bool LeaveMarkers
		{
			get { return _LeaveMarkers; }
			set { _LeaveMarkers = value; }
		}

		public event ChangeRepresentorPrepareEventHandler PrepareForStart;
		public event EventHandler Started;
		public event EventHandler Stopped;
	}
}
