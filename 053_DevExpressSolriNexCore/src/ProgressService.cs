using System;
using DevExpress.SolriNex.Common.Processing;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for progress shown for long tasks (SolriNex.ProgressService).
	/// </summary>
	public sealed class ProgressService : Service
	{
		IProgressVisualizer _Active;

		internal ProgressService() : base()
		{
		}

		/// <summary>
		/// A visualizer that shows progress on the IDE's status bar; with setActive it becomes the one
		/// shown until it finishes. The status bar shows the progress of work in the background and
		/// in the foreground alike.
		/// </summary>
		public IProgressVisualizer GetProgressVisualizer(DevExpress.SolriNex.Common.Processing.VisualizerType visualizerType, bool inBackground, bool setActive)
		{
			IProgressVisualizer visualizer = new StatusBarProgressVisualizer(this);
			if (setActive)
				_Active = visualizer;
			return visualizer;
		}
		internal bool IsShown(IProgressVisualizer visualizer)
		{
			return _Active == null || _Active == visualizer;
		}
		internal void Release(IProgressVisualizer visualizer)
		{
			if (_Active == visualizer)
				_Active = null;
		}

		protected internal override string Name
		{
			get { return "ProgressService"; }
		}
	}
}
