/*
 * Callback interface for an asynchronous search: its methods report a start with the declaration,
 * each reference found, and a stop with the collected references or an abort, each with an
 * ISynchronizeInvoke.
 */
using System.ComponentModel;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public interface IAsyncFarListener
	{
		void OnStart(ISynchronizeInvoke sync, IElement declaration);
		void OnReferenceFound(ISynchronizeInvoke sync, IElement reference);
		void OnStop(ISynchronizeInvoke sync, IElementCollection references);
		void OnAbort(ISynchronizeInvoke sync);
	}
}
