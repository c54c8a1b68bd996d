/*
 * Searches code elements for unit tests on a low-priority background thread, fed by a work queue
 * guarded by m_QueueLock. The first enqueue starts the thread. The worker waits for one pulse when
 * the queue is empty or the solution is not yet parsed, then drains the queue under one shared
 * resolver, asking the service's test providers which types are fixtures and which methods are
 * tests. Each element's tests, and a search-finished signal after every batch, are posted to the
 * synchronization context captured at construction once the test service stops running. Clear,
 * also run by Dispose, drops pending work and suppresses those notifications.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core.Testing;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Threading;

using System;
using System.Collections.Generic;
using System.Threading;
using Monitor = System.Threading.Monitor;

namespace CR_UnitTestRunner
{
	public class TestsBackgroundSearcher : IDisposable
	{
		public delegate void FinishCheckHandler();
		public delegate void ScopeCheckedHandler(IElement scope, TestMethodCollection tests);

		/// <summary>
		/// Both notifications are posted through this, so the searcher must be created on a thread
		/// that has a current SynchronizationContext.
		/// </summary>
		private SynchronizationContext m_MainContext;
		/// <summary>
		/// Touched only while m_QueueLock is held. That lock is also the monitor the worker waits
		/// on and that every enqueue or Clear pulses.
		/// </summary>
		private LinkedList<IElement> m_Queue = new LinkedList<IElement>();
		private object m_QueueLock = new object();
		private Thread m_Thread;
		private bool m_Disposing;
		private bool m_Cleared;
		/// <summary>
		/// Set by SolutionParsed and reset by AfterSolutionClosing; while it is false, the worker
		/// waits for a pulse before draining.
		/// </summary>
		private bool _SolutionParsed;

		/// <summary>
		/// Both counters reset when a dequeue empties the queue, so together with RemainingItems
		/// they give batch progress: 10 added and 4 remaining means 6 processed.
		/// </summary>
		private int m_AddedItemsCount;
		private int m_RemovedItemsCount;

		private UnitTestService m_UnitService;

		private SourceTreeResolver m_Resolver;
		#region Events

		public event FinishCheckHandler SearchFinished;

		public event ScopeCheckedHandler ScopeChecked;

		#endregion

		public TestsBackgroundSearcher(UnitTestService service)
		{
			if (service == null)
			{
				throw new ArgumentNullException("service", "service is null.");
			}
			m_UnitService = service;

			m_MainContext = SynchronizationContext.Current;
			EventNexus.SolutionParsed += EventNexus_SolutionParsed;
			EventNexus.AfterSolutionClosing += EventNexus_AfterSolutionClosing;
		}

		~TestsBackgroundSearcher()
		{
			Dispose(false);
			EventNexus.SolutionParsed -= EventNexus_SolutionParsed;
			EventNexus.AfterSolutionClosing -= EventNexus_AfterSolutionClosing;
		}

		#region Thread logic

		/// <summary>
		/// Called under the queue lock by the enqueue helpers whenever no live worker exists, so
		/// the first enqueue starts a thread and an exited one is replaced.
		/// </summary>
		void StartThread()
		{
			m_Thread = new Thread(new ThreadStart(ProcessQueueAsync));
			m_Thread.Priority = ThreadPriority.Lowest;
			m_Thread.IsBackground = true;
			m_Thread.Name = @"ZenmeRix UnitTests Searcher Thread";
			m_Thread.Start();
		}

		void EnqueueInternal(IElement item)
		{
			if (IsThreadAlive == false)
			{
				StartThread();
			}
			m_Queue.AddLast(item);
			m_Cleared = false;
			m_AddedItemsCount++;
		}

		void EnqueueFirstInternal(IElement item)
		{
			if (IsThreadAlive == false)
			{
				StartThread();
			}
			m_Queue.AddFirst(item);
			m_Cleared = false;
			m_AddedItemsCount++;
		}

		IElement DequeueInternal()
		{
			LinkedListNode<IElement> first = m_Queue.First;
			m_Queue.RemoveFirst();
			m_RemovedItemsCount++;
			if (m_Queue.Count == 0)
			{
				ClearStatistic();
			}
			return first.Value;
		}

		private void ClearStatistic()
		{
			m_AddedItemsCount = 0;
			m_RemovedItemsCount = 0;
		}

		IElement GetNextItem()
		{
			SynchronizationManager.Enter(m_QueueLock);
			try
			{
				if (m_Queue.Count == 0)
				{
					return null;
				}
				return DequeueInternal();
			}
			finally
			{
				SynchronizationManager.Exit(m_QueueLock);
			}
		}

		int GetItemCount()
		{
			SynchronizationManager.Enter(m_QueueLock);
			try
			{
				return m_Queue.Count;
			}
			finally
			{
				SynchronizationManager.Exit(m_QueueLock);
			}
		}

		/// <summary>
		/// Waits at most once: any pulse, even one sent while the solution is still unparsed, lets
		/// the worker go on to drain the queue.
		/// </summary>
		void WaitForQueueChange()
		{
			SynchronizationManager.Enter(m_QueueLock);
			try
			{
				if (m_Queue.Count == 0 || _SolutionParsed == false)
				{
					Monitor.Wait(m_QueueLock);
				}
			}
			finally
			{
				SynchronizationManager.Exit(m_QueueLock);
			}
		}

		/// <summary>
		/// Each wake-up drains the queue inside one BeginResolve/EndResolve pair and swallows
		/// exceptions. It then discards the resolver so the next batch gets a fresh one, and
		/// signals completion.
		/// </summary>
		void ProcessQueueAsync()
		{
			while (m_Disposing == false)
			{
				WaitForQueueChange();
				// Dispose sets m_Disposing and then pulses through Clear, so the woken thread
				// exits here.
				if (m_Disposing == true)
					return;
				try
				{
					try
					{
						Resolver.BeginResolve();
						ProcessQueueItems();
					}
					catch
					{
					}
				}
				finally
				{
					Resolver.EndResolve();
					m_Resolver = null;
					OnFinishCheck();
				}
			}
		}

		void ProcessQueueItems()
		{
			IElement bItem = GetNextItem();
			while (bItem != null)
			{
				try
				{
					ProcessItemAsync(bItem);
				}
				catch (Exception)
				{
				}
				bItem = GetNextItem();
			}
		}
		/// <summary>
		/// Reports nothing when the element's project has no providers; otherwise the element's
		/// tests are reported, even when none were found.
		/// </summary>
		void ProcessItemAsync(IElement element) 
		{
			TestMethodCollection testMethods = new TestMethodCollection();
			UnitTestProvider[] providers = m_UnitService.GetProviderForProjects(element.Project);
			if (providers == null || providers.Length == 0)
			{
				return;
			}
			if (element is ITypeElement)
			{
				CollectTestMethods(providers, element, testMethods);
			}
			else if (element is IMethodElement)
			{
				UnitTestProvider provider = null;
				ITypeElement fixture = GetParentFixture(element, providers, out provider);
				// With no enclosing fixture, both fixture and provider are null, so the overload
				// below returns false and the collection stays empty.
				CollectTestMethods(provider, (IMethodElement)element, fixture, testMethods);
			}
			else
			{
				CollectTestMethods(providers, element, testMethods);
			}
			OnScopeChecked(element, testMethods);
		}

		ITypeElement GetParentFixture(IElement element, UnitTestProvider[] providers, out UnitTestProvider provider) 
		{
			provider = null;
			if (element == null)
			{
				return null;
			}
			ITypeElement parent;
			for (parent = element.ParentType; parent != null; parent = parent.ParentType)
			{
				foreach (UnitTestProvider p in providers)
				{
					if (p.TypeIsTestFixture(parent))
					{
						provider = p;
						return parent;
					}
				}
			}
			return null;
		}

		void CollectTestMethods(UnitTestProvider[] providers, IElement scope, TestMethodCollection result) 
		{
			if (scope == null || result == null)
			{
				return;
			}
			// Only a source-file scope narrows the fixture's own methods to that file; any other
			// scope leaves the name empty and applies no file filter.
			string fileName = scope is ISourceFile ? scope.Name : string.Empty;
			ElementTypeFilter filter = new ElementTypeFilter(LanguageElementType.Type);
			foreach (ITypeElement type in SourceModelUtils.GetElementEnumerator(scope, filter))
			{
				CollectTestMethods(providers, type, result, fileName);
			}
		}

		void CollectTestMethods(UnitTestProvider[] providers, ITypeElement type, TestMethodCollection result, string fileName) 
		{
			if (providers == null || type == null || result == null || type.IsAbstract)
			{
				return;
			}

			List<IMethodElement> overrideMethods = new List<IMethodElement>();

			UnitTestProvider provider = null;
			// There is no break here, so when several providers accept the type, the last one in
			// array order is used.
			foreach (UnitTestProvider p in providers)
			{
				if (p.TypeIsTestFixture(type))
				{
					provider = p;
				}
			}
			if (provider == null)
			{
				return;
			}
			for (ITypeElement currentType = type; currentType != null; )
			{
				ElementTypeFilter typeFilter = new ElementTypeFilter(LanguageElementType.Method);
				foreach (IMethodElement method in SourceModelUtils.GetElementEnumerator(currentType, typeFilter))
				{
					// Walking from the fixture toward its bases, a virtual, abstract or override
					// method is skipped if it matches an already-taken override by name and base
					// member, so a test overridden in a derived type is collected once.
					if (method.IsOverride || method.IsAbstract || method.IsVirtual)
					{
						bool isDuplicate = false;
						foreach (IMethodElement overrideMethod in overrideMethods)
						{
							if (overrideMethod.Name == method.Name && Resolver.GetBaseMember(overrideMethod) == Resolver.GetBaseMember(method))
							{
								isDuplicate = true;
								break;
							}
						}
						if (isDuplicate)
							continue;
					}
					if (method.ParentType == currentType)
					{
						// The file filter applies only to the fixture itself. Example: for a
						// partial fixture in A.cs and B.cs, scanning A.cs takes only the methods
						// whose first file is A.cs, while all base-type methods are taken.
						if (currentType != type || string.IsNullOrEmpty(fileName) || (method.FirstFile != null && method.FirstFile.Name == fileName))
						{
							// Tests found in base types are registered under the derived fixture.
							CollectTestMethods(provider, method, type, result);
							if (method.IsOverride)
							{
								overrideMethods.Add(method);
							}
						}
					}
				}
				if (provider.SupportsTestsFromBaseTypes)
				{
					currentType = currentType.GetBaseType(Resolver);
				}
				else
				{
					currentType = null;
				}
			}
		}
		/// <summary>
		/// Returns false without changing result when an argument is null, when neither method nor
		/// fixture has a project, or when the provider rejects the method; otherwise the provider
		/// decides.
		/// </summary>
		bool CollectTestMethods(UnitTestProvider provider, IMethodElement method, ITypeElement fixture, TestMethodCollection result)
		{
			if (provider == null || method == null || fixture == null || result == null)
			{
				return false;
			}
			if (method.Project == null && fixture.Project == null)
			{
				return false;
			}
			if (provider.QualifiesAsTestMethod(method) == false)
			{
				return false;
			}
			return provider.AddTestMethodIfPossible(method, fixture, result, Resolver);
		}
		/// <summary>
		/// The flag is set before Clear, so the pulse from Clear finds it and the worker stops.
		/// </summary>
		void Dispose(bool disposing)
		{
			m_Disposing = true;
			Clear();
		}

		/// <summary>
		/// This compares identity, so two different objects for the same code both pass
		/// EnqueueUnique.
		/// </summary>
		bool AreSame(IElement first, IElement second)
		{
			return ReferenceEquals(first, second);
		}

		bool ContansItem(IElement item)
		{
			foreach (IElement element in m_Queue)
			{
				if (AreSame(element, item))
				{
					return true;
				}
			}
			return false;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		SourceTreeResolver Resolver
		{
			get
			{
				if (m_Resolver == null)
				{
					m_Resolver = new SourceTreeResolver();
				}
				return m_Resolver;
			}
		}
		#endregion

		#region Public methods

		public void Abort()
		{
			if (m_Thread == null)
			{
				return;
			}
			m_Thread.Abort();
		}

		public void Enqueue(IElement item)
		{
			if (item == null)
			{
				return;
			}
			SynchronizationManager.Enter(m_QueueLock);
			try
			{
				EnqueueInternal(item);
				Monitor.Pulse(m_QueueLock);
			}
			finally
			{
				SynchronizationManager.Exit(m_QueueLock);
			}
		}

		public void EnqueueUnique(IElement item)
		{
			if (item == null)
			{
				return;
			}
			SynchronizationManager.Enter(m_QueueLock);
			try
			{
				if (ContansItem(item) == false)
				{
					EnqueueInternal(item);
					Monitor.Pulse(m_QueueLock);
				}
			}
			finally
			{
				SynchronizationManager.Exit(m_QueueLock);
			}
		}

		public void EnqueueFirst(IElement item)
		{
			SynchronizationManager.Enter(m_QueueLock);
			try
			{
				EnqueueFirstInternal(item);
				Monitor.Pulse(m_QueueLock);
			}
			finally
			{
				SynchronizationManager.Exit(m_QueueLock);
			}
		}

		/// <summary>
		/// Pulses once after the whole batch rather than once per item.
		/// </summary>
		public void Enqueue(IEnumerable<IElement> items)
		{
			if (items == null)
			{
				return;
			}
			SynchronizationManager.Enter(m_QueueLock);
			try
			{
				foreach (IElement item in items)
				{
					EnqueueInternal(item);
				}
				if (m_Queue.Count > 0)
				{
					Monitor.Pulse(m_QueueLock);
				}
			}
			finally
			{
				SynchronizationManager.Exit(m_QueueLock);
			}
		}

		public void EnqueueUnique(IEnumerable<IElement> items)
		{
			if (items == null)
			{
				return;
			}
			SynchronizationManager.Enter(m_QueueLock);
			try
			{
				foreach (IElement item in items)
				{
					if (ContansItem(item) == false)
					{
						EnqueueInternal(item);
					}
				}
				if (m_Queue.Count > 0)
				{
					Monitor.Pulse(m_QueueLock);
				}
			}
			finally
			{
				SynchronizationManager.Exit(m_QueueLock);
			}
		}

		/// <summary>
		/// Setting m_Cleared drops notifications still waiting to be posted, including those for
		/// the item in progress, until the next enqueue resets it.
		/// </summary>
		public void Clear()
		{
			SynchronizationManager.Enter(m_QueueLock);
			try
			{
				m_Queue.Clear();
				m_Cleared = true;
				Monitor.Pulse(m_QueueLock);
			}
			finally
			{
				SynchronizationManager.Exit(m_QueueLock);
			}
		}

		#endregion

		#region Properties
		public bool IsThreadAlive
		{
			get
			{
				return m_Thread != null && m_Thread.IsAlive;
			}
		}

		public int RemainingItems
		{
			get
			{
				return GetItemCount();
			}
		}

		public int TotalCount
		{
			get
			{
				return m_AddedItemsCount;
			}
		}
		#endregion

		#region Event Handling
		private void EventNexus_SolutionParsed(object sender, EventArgs e)
		{
			_SolutionParsed = true;
			SynchronizationManager.Enter(m_QueueLock);
			try
			{
				Monitor.Pulse(m_QueueLock);
			}
			finally
			{
				SynchronizationManager.Exit(m_QueueLock);
			}
		}

		private void EventNexus_AfterSolutionClosing()
		{
			_SolutionParsed = false;
		}
		#endregion


		#region OnEvent

		/// <summary>
		/// Polls every 100 ms until disposing or until the test service stops running; the handler
		/// then runs on the captured context, not on this worker thread.
		/// </summary>
		private void OnFinishCheck()
		{
			while (m_Disposing == false && m_UnitService.ServiceState == TestServiceState.Running)
			{
				System.Threading.Thread.Sleep(100);
			}
			if (m_Disposing || m_Cleared)
			{
				return;
			}
			m_MainContext.Post(e =>
			{
				if (SearchFinished != null)
				{
					SearchFinished();
				}
			}, null);
		}

		/// <summary>
		/// Blocks the worker in 100 ms steps while tests run, so later queue items wait too.
		/// </summary>
		private void OnScopeChecked(IElement scope, TestMethodCollection tests)
		{
			while (m_UnitService.ServiceState == TestServiceState.Running)
			{
				System.Threading.Thread.Sleep(100);
			}
			if (m_Cleared)
			{
				return;
			}
			m_MainContext.Post(e =>
			{
				if (ScopeChecked != null)
				{
					ScopeChecked(scope, tests);
				}
			}, null);
		}

		#endregion
	}
}
