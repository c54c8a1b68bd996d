/*
 * Profiling service whose StartTask returns a task to hand back to EndTask, plus flags for parse
 * profiling, resolve profiling and logging to disk.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IProfilingService {
		DevExpress.SolriNex.Common.IProfilingTask StartTask(string name);
		void EndTask(DevExpress.SolriNex.Common.IProfilingTask task);
		bool NeedProfileParsing { get; }
		bool NeedProfileResolving { get; }
		bool LogToDisk { get; }
	}
}
