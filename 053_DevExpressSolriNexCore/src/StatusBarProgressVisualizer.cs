using System;
using DevExpress.SolriNex.Common.Processing;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Shows how far a search or a task got on the IDE's status bar, under its description, while it
	/// is the progress service's active visualizer (or none is).
	/// </summary>
	internal class StatusBarProgressVisualizer : IProgressVisualizer
	{
		readonly ProgressService _Service;
		string _Description = String.Empty;
		int _Count;

		public StatusBarProgressVisualizer(ProgressService service)
		{
			_Service = service;
		}

		void ShowProgress(bool inProgress, int done, int total)
		{
			if (!_Service.IsShown(this) || SolriNex.ApplicationObject == null)
				return;
			EnvDTE.StatusBar statusBar = SolriNex.ApplicationObject.StatusBar;
			if (statusBar != null)
				statusBar.Progress(inProgress, _Description, done, total);
		}

		public void ProcessingStarted(int count)
		{
			_Count = count;
			ShowProgress(true, 0, Math.Max(count, 0));
		}
		public void ItemProcessed(IElement element, int total, int left)
		{
			ShowProgress(true, total - left, total);
		}
		public void ProcessingFinished()
		{
			ShowProgress(false, _Count, _Count);
			_Service.Release(this);
		}
		public bool ProcessingAborted
		{
			get { return false; }
		}
		public string Description
		{
			set { _Description = value == null ? String.Empty : value; }
		}
	}
}
