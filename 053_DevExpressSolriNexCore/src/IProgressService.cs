/*
 * Hands out progress visualizers by VisualizerType, or by a Type plus an argument array,
 * optionally in the background and made active; SetActive and IsActive manage the active
 * visualizer.
 */
using System;
using DevExpress.SolriNex.Common.Processing;

namespace DevExpress.SolriNex.Core
{
	public interface IProgressService
	{
		bool SetActive(IProgressVisualizer visualizer);
		bool IsActive(IProgressVisualizer visualizer);
		IProgressVisualizer GetProgressVisualizer(VisualizerType visualizerType);
		IProgressVisualizer GetProgressVisualizer(VisualizerType visualizerType, bool inBackground);
		IProgressVisualizer GetProgressVisualizer(VisualizerType visualizerType, bool inBackground, bool setActive);
		IProgressVisualizer GetProgressVisualizer(Type visualizerType, object[] args, bool inBackground, bool setActive);
	}
}
