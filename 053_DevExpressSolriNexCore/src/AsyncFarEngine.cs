using System;
using System.Threading;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Finds all references off the calling thread: a request's search runs on a background
	/// thread and tells its listener of the start, each reference found in each scope, and the
	/// whole list at the end, or of the abort when the search fails.
	/// </summary>
	public sealed class AsyncFarEngine
	{
		static readonly AsyncFarEngine _Instance = new AsyncFarEngine();

		AsyncFarEngine()
		{
		}

		public static AsyncFarEngine Instance
		{
			get { return _Instance; }
		}

		public void FindReferencesAsync(AsyncFarRequest request)
		{
			if (request == null || request.Target == null)
				return;
			Thread thread = new Thread(delegate() { FindReferences(request); });
			thread.IsBackground = true;
			thread.Name = "Find all references";
			thread.Start();
		}

		static void FindReferences(AsyncFarRequest request)
		{
			IAsyncFarListener listener = request.Listener;
			IElementCollection result = new IElementCollection();
			try
			{
				if (listener != null)
					listener.OnStart(request.SyncObject, request.Target);
				foreach (IElement scope in request.Scopes)
				{
					IElementCollection references = request.Target.FindAllReferences(scope);
					if (references == null)
						continue;
					foreach (IElement reference in references)
					{
						result.Add(reference);
						if (listener != null)
							listener.OnReferenceFound(request.SyncObject, reference);
					}
				}
			}
			catch (Exception ex)
			{
				DevExpress.SolriNex.Diagnostics.Core.Log.SendException(ex);
				if (listener != null)
					listener.OnAbort(request.SyncObject);
				return;
			}
			if (listener != null)
				listener.OnStop(request.SyncObject, result);
		}
	}
}
