/*
 * Declares profiling controls: whether an event key or area needs profiling, whether to log to
 * disk, and a start and end pair for named tasks.
 */
using DevExpress.SolriNex.Common;
namespace DevExpress.SolriNex.Core
{
	
	public interface IProfilingEngine
	{
		bool NeedProfileEvent(EventNexus.SolriNexEventKey key);
		IProfilingTask StartTask(string name);
		void EndTask(IProfilingTask task);
		bool NeedProfileContentProviders{get;}
		bool NeedProfileParsing{get;}
		bool NeedProfileResolving{get;}
		bool NeedProfileTemplates{get;}
		bool LogToDisk{get;}
	}
}
