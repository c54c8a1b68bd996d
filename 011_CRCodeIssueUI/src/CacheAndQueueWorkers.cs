/*
 * Keeps a per-project cache in two files under a storage folder and runs queued work on a
 * background thread. CacheManager writes a signature file (an entry count, then per entry a
 * missing flag and, for existing sources, its relative path, write time, size and byte range) and
 * a content file holding each entry's nodes back to back. Readers walk the signature records in
 * order and, depending on whether the source file's size or write time differ, read that entry's
 * range or seek past it. SimpleQueueWorker lazily starts a lowest-priority background thread that
 * sleeps on the queue lock until items arrive, then drains them through ProcessItemAsync;
 * ChangeQueueWorker passes each change's affected items to its Checked handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using System.Collections;
using System.Threading;
using Monitor = System.Threading.Monitor;
using DevExpress.ZenmeRix.Threading;
using System.Drawing;
using System.IO;
using DevExpress.SolriNex.Diagnostics.Parser;

namespace CR_CodeIssueUI {
	/// <summary>
	/// Describes one cached source file: its size and write time at caching, used to tell whether
	/// it has changed since, and the byte range its nodes occupy in the content file.
	/// </summary>
	public class CacheItemSignature {
		private string _Path;
		/// <summary>
		/// Absolute offset in the content file where this entry's nodes begin; EndPosition is where
		/// they end, so End minus Start is the entry's length in bytes.
		/// </summary>
		private long _StartPosition;
		private long _EndPosition;
		private long _Size;
		private DateTime _LastWriteTime;
		public CacheItemSignature(string name) {
			_Path = name;
		}
		public DateTime LastWriteTime {
			get { return _LastWriteTime; }
			set { _LastWriteTime = value; }
		}
		public long Size {
			get { return _Size; }
			set { _Size = value; }
		}
		public string Path {
			get { return _Path; }
			set { _Path = value; }
		}
		public long StartPosition {
			get { return _StartPosition; }
			set { _StartPosition = value; }
		}
		public long EndPosition {
			get { return _EndPosition; }
			set { _EndPosition = value; }
		}
	}
	public class CacheManager {
		const string STR_ContentFileName = "content.dxcache";
		const string STR_SignatureFileName = "signature.dxcache";

		#region Functions
		/// <summary>
		/// With createNew an existing file is deleted and recreated empty; otherwise a missing file
		/// gives null instead of an exception, which callers treat as no cache.
		/// </summary>
		Stream GetFileStream(string fileName, bool createNew) {
			if (string.IsNullOrEmpty(fileName)) return null;
			FileMode mode = FileMode.Open;
			bool fileExists = System.IO.File.Exists(fileName);
			if (createNew) {
				mode = FileMode.Create;
				if (fileExists)
					System.IO.File.Delete(fileName);
			}
			else if (!fileExists) return null;
			return new FileStream(fileName, mode);
		}
		Stream GetNodesStream(string projectRoot, bool createNew) {
			if (string.IsNullOrEmpty(projectRoot)) return null;
			string fileName = Path.Combine(projectRoot, STR_ContentFileName);
			return GetFileStream(fileName, createNew);
		}
		Stream GetSignatureStream(string projectRoot, bool createNew) {
			if (string.IsNullOrEmpty(projectRoot)) return null;
			string fileName = Path.Combine(projectRoot, STR_SignatureFileName);
			return GetFileStream(fileName, createNew);
		}
		void CloseStream(Stream stream) {
			if (stream == null) return;
			stream.Close();
		}
		/// <summary>
		/// Returns null when the file does not exist, so callers must check before using the
		/// signature.
		/// </summary>
		CacheItemSignature GetFileSignature(string name) {
			FileInfo info = new FileInfo(name);
			if (!info.Exists) return null;
			CacheItemSignature signature = new CacheItemSignature(name);
			signature.LastWriteTime = info.LastWriteTime;
			signature.Size = info.Length;
			return signature;
		}
		/// <summary>
		/// Writes an Int32 count, then each element; DeserializeNodes reads the same layout. Each
		/// element is detached from its parent first, which changes the live elements in the
		/// collection, not just their serialized form.
		/// </summary>
		void SerializeNodes(IElementCollection nodes, BinaryWriter writer) {
			writer.Write(nodes.Count);
			LighterElementSerializer serializer = new LighterElementSerializer();
			for (int i = 0; i < nodes.Count; i++) {
				IElement element = nodes[i];
				if (element == null) throw new Exception("Element was null");
				IElementModifier modifier = element as IElementModifier;
				if(modifier != null)
					modifier.SetParent(null);
				serializer.Serialize(writer, element);
			}
			writer.Flush();
		}
		void SerializeSignature(CacheItemSignature signature, string projectRoot, BinaryWriter writer) {
			string path = signature.Path;
			string projectRelativePath = string.Empty;
			// A path containing the root has the root and one separator removed, e.g. root "C:\P"
			// and "C:\P\a.cs" give "a.cs"; other paths are stored whole. On reading, Path.Combine
			// restores "C:\P\a.cs", and a rooted stored path comes back unchanged.
			if (path.IndexOf(projectRoot) == -1) {
				projectRelativePath = path;
			} else {
				projectRelativePath = path.Remove(0, projectRoot.Length + 1);
			}
			writer.Write(projectRelativePath);
			writer.Write(signature.LastWriteTime.ToBinary());
			writer.Write(signature.Size);
			writer.Write(signature.StartPosition);
			writer.Write(signature.EndPosition);
			writer.Flush();
		}
		/// <summary>
		/// Every entry writes a Boolean first: true for a source file that no longer exists, with
		/// nothing more written for it in either file, so readers stay aligned with the entry
		/// count.
		/// </summary>
		void SerializeSourceFile(string projectRoot, string path, IElementCollection nodes, BinaryWriter nodesWriter, BinaryWriter signatureWriter) {
			if (!System.IO.File.Exists(path)) {
				signatureWriter.Write(true);
				return;
			} else {
				signatureWriter.Write(false);
				CacheItemSignature signature = GetFileSignature(path);
				// The offsets are taken from the content stream just before and after writing,
				// giving the exact range later read back or skipped.
				signature.StartPosition = nodesWriter.BaseStream.Position;
				SerializeNodes(nodes, nodesWriter);
				signature.EndPosition = nodesWriter.BaseStream.Position;
				SerializeSignature(signature, projectRoot, signatureWriter);
				return;
			}
		}
		/// <summary>
		/// Same layout as the collection overload, but the bytes are copied as they are, which is
		/// how unchanged entries loaded by LoadUnchangedItems can be written back without
		/// deserializing.
		/// </summary>
		void SerializeSourceFile(string projectRoot, string path, byte[] nodes, BinaryWriter nodesWriter, BinaryWriter signatureWriter) {
			if (!System.IO.File.Exists(path)) {
				signatureWriter.Write(true);
				return;
			} else {
				signatureWriter.Write(false);
				CacheItemSignature signature = GetFileSignature(path);
				signature.StartPosition = nodesWriter.BaseStream.Position;
				nodesWriter.Write(nodes);
				signature.EndPosition = nodesWriter.BaseStream.Position;
				SerializeSignature(signature, projectRoot, signatureWriter);
				return;
			}
		}
		CacheItemSignature DeserializeSignature(BinaryReader reader, string projectRoot) {
			// A true flag means no record follows and no content was written, so nothing is read
			// from the content stream for that entry.
			bool missingSignature = reader.ReadBoolean();
			if (missingSignature) return null;
			string path = reader.ReadString();
			string fullPath = Path.Combine(projectRoot, path);
			CacheItemSignature signature = new CacheItemSignature(fullPath);
			signature.LastWriteTime = DateTime.FromBinary(reader.ReadInt64());
			signature.Size = reader.ReadInt64();
			signature.StartPosition = reader.ReadInt64();
			signature.EndPosition = reader.ReadInt64();
			return signature;
		}
		IElementCollection DeserializeNodes(BinaryReader reader) {
			IElementCollection result = new IElementCollection();
			int nodesCount = reader.ReadInt32();
			LighterElementSerializer serializer = new LighterElementSerializer();
			for (int i = 0; i < nodesCount; i++) {
				IElement element = serializer.Deserialize(reader);
				result.Add(element);
			}
			return result;
		}
		void DeserializeSourceFile(BinaryReader signatureReader, BinaryReader nodesReader, string projectRoot, out string path, out IElementCollection nodes) {
			CacheItemSignature signature = DeserializeSignature(signatureReader, projectRoot);
			path = signature.Path;
			nodes = DeserializeNodes(nodesReader);
		}
		/// <summary>
		/// A source file that has since disappeared counts as unchanged, since GetFileSignature
		/// returns null for it.
		/// </summary>
		bool FileWasChanged(CacheItemSignature storedSignature) {
			CacheItemSignature fileSignature = GetFileSignature(storedSignature.Path);
			if (fileSignature == null) return false;
			return fileSignature.Size != storedSignature.Size || fileSignature.LastWriteTime != storedSignature.LastWriteTime;
		}
		IElementCollection GetFileContent(BinaryReader nodesReader) {
			return DeserializeNodes(nodesReader);
		}
		/// <summary>
		/// Reads from the current position, so the reader must already be at the entry's
		/// StartPosition; with entries processed in order it is. E.g. start 100 and end 340 read
		/// 240 bytes.
		/// </summary>
		byte[] GetFileContent(BinaryReader nodesReader, CacheItemSignature signature) {
			long length = signature.EndPosition - signature.StartPosition;
			return nodesReader.ReadBytes((int)length);
		}
		/// <summary>
		/// Seeks to the absolute end of the entry rather than reading past it, which keeps the next
		/// entry's range aligned whatever this one held.
		/// </summary>
		void SkipNodes(CacheItemSignature signature, BinaryReader nodesReader) {
			Stream stream = nodesReader.BaseStream;
			stream.Seek(signature.EndPosition, SeekOrigin.Begin);
		}
		void CreateZenmeRixFolder(string projectRoot) {
			if (!Directory.Exists(projectRoot))
				Directory.CreateDirectory(projectRoot);
		}
		#endregion

		/// <summary>
		/// All errors are logged and swallowed, so a failed write can leave both files recreated
		/// but partial; the inner finally closes the streams even on the early return.
		/// </summary>
		public void SerializeCache(Dictionary<string, object> cache, string projectRoot, string storagePath) {
			try {
				CreateZenmeRixFolder(storagePath);

				Stream nodesStream = GetNodesStream(storagePath, true);
				Stream signatureStream = GetSignatureStream(storagePath, true);
				try {
					if (nodesStream == null || signatureStream == null) return;
					BinaryWriter nodesWriter = new BinaryWriter(nodesStream);
					BinaryWriter signatureWriter = new BinaryWriter(signatureStream);
					// The count covers every entry, including those later written as missing,
					// matching the loop readers run.
					signatureWriter.Write(cache.Count); //write file count
					foreach (var pair in cache) {
						// Values that are not element collections are taken as raw bytes already
						// serialized in the content format.
						IElementCollection nodes = pair.Value as IElementCollection;
						if (nodes != null) {
							SerializeSourceFile(projectRoot, pair.Key, nodes, nodesWriter, signatureWriter);
							continue;
						}
						SerializeSourceFile(projectRoot, pair.Key, pair.Value as byte[], nodesWriter, signatureWriter);
					}
				} finally {
					CloseStream(nodesStream);
					CloseStream(signatureStream);
				}
			} catch (Exception e) {
				Log.SendException("Exception while trying to serialize cache", e);
			}
		}
		/// <summary>
		/// Returns deserialized nodes only for entries whose source changed since caching, skipping
		/// the rest. Entries must be read in signature order, as the content stream is read
		/// sequentially; a duplicate path makes Add throw, and the catch then returns the entries
		/// gathered so far.
		/// </summary>
		public Dictionary<string, IElementCollection> DeserializeChangedItems(string projectRoot, string storagePath) {
			Dictionary<string, IElementCollection> result = new Dictionary<string, IElementCollection>();
			try {
				Stream nodesStream = GetNodesStream(storagePath, false);
				Stream signatureStream = GetSignatureStream(storagePath, false);
				try {
					if (nodesStream == null || signatureStream == null) return result;
					BinaryReader nodesReader = new BinaryReader(nodesStream);
					BinaryReader signatureReader = new BinaryReader(signatureStream);
					int count = signatureReader.ReadInt32();
					for (int i = 0; i < count; i++) {
						string fileName = string.Empty;
						IElementCollection content = null;
						CacheItemSignature signature = DeserializeSignature(signatureReader, projectRoot);
						if (signature != null) {
							if (FileWasChanged(signature)) {
								content = GetFileContent(nodesReader);
								result.Add(signature.Path, content);
							} else {
								SkipNodes(signature, nodesReader);
							}
						}
					}
					return result;
				} finally {
					CloseStream(nodesStream);
					CloseStream(signatureStream);
				}
			} catch (Exception e) {
				Log.SendException("Exception while trying to deserialize cache", e);
				return result;
			}
		}
		/// <summary>
		/// The counterpart of DeserializeChangedItems: keeps the raw bytes of entries whose source
		/// is unchanged and seeks past changed ones.
		/// </summary>
		public Dictionary<string, byte[]> LoadUnchangedItems(string projectRoot, string storagePath) {
			Dictionary<string, byte[]> result = new Dictionary<string, byte[]>();
			try {
				Stream nodesStream = GetNodesStream(storagePath, false);
				Stream signatureStream = GetSignatureStream(storagePath, false);
				try {
					if (nodesStream == null || signatureStream == null) return result;
					BinaryReader nodesReader = new BinaryReader(nodesStream);
					BinaryReader signatureReader = new BinaryReader(signatureStream);
					int count = signatureReader.ReadInt32();
					for (int i = 0; i < count; i++) {
						string fileName = string.Empty;
						byte[] content = null;
						CacheItemSignature signature = DeserializeSignature(signatureReader, projectRoot);
						if (signature != null) {
							if (FileWasChanged(signature)) {
								SkipNodes(signature, nodesReader);
							} else {
								content = GetFileContent(nodesReader, signature);
								result.Add(signature.Path, content);
							}
						}
					}
					return result;
				} finally {
					CloseStream(nodesStream);
					CloseStream(signatureStream);
				}
			} catch (Exception e) {
				Log.SendException("Exception while trying to deserialize cache", e);
				return result;
			}
		}
	}
	public abstract class SimpleQueueWorker<T> : IDisposable {
		LinkedList<T> m_Queue = new LinkedList<T>();

		Thread m_Thread;
		bool m_IsWorking;
		object m_QueueLock = new object();
		bool m_Disposing;

		/// <summary>
		/// Kept as doubles so the percentage below divides without integer truncation before the
		/// final cast.
		/// </summary>
		double m_AddedItemsCount;
		double m_RemovedItemsCount;

		public SimpleQueueWorker() { }

		#region Properties
		protected virtual string ThreadName { get { return string.Empty; } }
		public bool IsWorking { get { return m_IsWorking; } }
		public bool IsThreadAlive { get { return m_Thread != null && m_Thread.IsAlive; } }

		public int RemainingItems { get { return GetItemCount(); } }
		public int ProcessProportion { get { return GetProcessProportion(); } }

		protected LinkedList<T> InnerQueue { get { return m_Queue; } }
		protected object InnerQueueLock { get { return m_QueueLock; } }
		#endregion
		#region Private methods
		void StartThread() {
			m_Thread = new Thread(ProcessQueueAsync);
			m_Thread.Priority = ThreadPriority.Lowest;
			m_Thread.IsBackground = true;

			if (!string.IsNullOrEmpty(ThreadName))
				m_Thread.Name = ThreadName;

			m_Thread.Start();
		}
		/// <summary>
		/// Called with the queue lock held; the first enqueue, or one after the thread ended,
		/// starts the worker thread.
		/// </summary>
		void EnqueueInternal(T item) {
			if (!IsThreadAlive) StartThread();
			m_Queue.AddLast(item);
			m_AddedItemsCount++;
		}
		void EnqueueFirstInternal(T item) {
			if (!IsThreadAlive) StartThread();
			m_Queue.AddFirst(item);
			m_AddedItemsCount++;
		}
		/// <summary>
		/// When the queue empties the counters reset, so progress is measured per batch rather than
		/// over the worker's lifetime.
		/// </summary>
		T DequeueInternal() {
			LinkedListNode<T> result = m_Queue.First;
			m_Queue.RemoveFirst();
			m_RemovedItemsCount++;
			if (m_Queue.Count == 0)
				ClearStatistic();
			return result.Value;
		}
		void RemoveItemInternal(T item) {
			m_Queue.Remove(item);
			m_RemovedItemsCount++;
			if (m_Queue.Count == 0)
				ClearStatistic();
		}
		void ClearStatistic() {
			m_AddedItemsCount = 0;
			m_RemovedItemsCount = 0;
		}
		/// <summary>
		/// Returns default(T) on an empty queue, which for reference types is null and ends
		/// ProcessQueueItems' loop.
		/// </summary>
		T GetNextItem() {
			T result;
			SynchronizationManager.Enter(m_QueueLock);
			try {
				if (m_Queue.Count == 0) return default(T);
				result = DequeueInternal();
			} finally {
				SynchronizationManager.Exit(m_QueueLock);
			}
			return result;
		}
		int GetItemCount() {
			SynchronizationManager.Enter(m_QueueLock);
			try {
				return m_Queue.Count;
			} finally {
				SynchronizationManager.Exit(m_QueueLock);
			}
		}
		/// <summary>
		/// Percentage of the current batch done, e.g. 8 added and 2 removed give 25. No items,
		/// everything removed, or a single item not yet taken all report 100.
		/// </summary>
		int GetProcessProportion() {
			SynchronizationManager.Enter(m_QueueLock);
			try {
				if (m_AddedItemsCount == 0 ||
					m_RemovedItemsCount >= m_AddedItemsCount ||
					(m_AddedItemsCount == 1 && m_RemovedItemsCount == 0))
					return 100;
				return (int)((m_RemovedItemsCount * 100) / m_AddedItemsCount);
			} finally {
				SynchronizationManager.Exit(m_QueueLock);
			}
		}
		/// <summary>
		/// Waits only if the queue is empty, because a Pulse sent while no one waits is lost; items
		/// added during processing are thus still found. Monitor.Wait releases the lock while
		/// sleeping and retakes it when pulsed.
		/// </summary>
		void WaitForQueueChange() {
			SynchronizationManager.Enter(m_QueueLock);
			try {
				if (m_Queue.Count == 0)
					Monitor.Wait(m_QueueLock);
			} finally {
				SynchronizationManager.Exit(m_QueueLock);
			}
		}
		/// <summary>
		/// Runs until disposed; exceptions from a pass are swallowed so the thread keeps going.
		/// Dispose sets the flag and Clear pulses, waking the thread so it sees the flag and
		/// returns.
		/// </summary>
		void ProcessQueueAsync() {
			while (!m_Disposing) {
				WaitForQueueChange();
				if (m_Disposing) return;
				m_IsWorking = true;
				try {
					ProcessQueueItems();
				} catch (Exception) {
				} finally {
					m_IsWorking = false;
				}
			}
		}
		/// <summary>
		/// An enqueued null item also ends the pass, the same as an empty queue.
		/// </summary>
		void ProcessQueueItems() {
			for (T item = GetNextItem(); item != null; item = GetNextItem())
				try {
					ProcessItemAsync(item);
				} catch (Exception) {
				}
		}
		#endregion

		protected abstract void ProcessItemAsync(T item);
		virtual protected void RemoveItem(T item) {
			RemoveItemInternal(item);
		}

		#region IDisposable Members
		~SimpleQueueWorker() {
			Dispose(false);
		}

		protected void Dispose(bool disposing) {
			m_Disposing = true;
			Clear();
		}
		/// <summary>
		/// Used only by the Unique enqueue methods; override it to treat distinct objects with the
		/// same content as duplicates.
		/// </summary>
		protected virtual bool AreSame(T first, T second) {
			return object.ReferenceEquals(first, second);
		}
		/// <summary>
		/// A linear scan, so each unique enqueue costs time in proportion to the queue length.
		/// </summary>
		protected bool ContansItem(T item) {
			foreach (T queueItem in m_Queue) {
				if (AreSame(queueItem, item))
					return true;
			}
			return false;
		}
		#endregion
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		public void Abort() {
			if (m_Thread == null) return;
			m_Thread.Abort();
		}
		public void Enqueue(T item) {
			SynchronizationManager.Enter(m_QueueLock);
			try {
				EnqueueInternal(item);
				Monitor.Pulse(m_QueueLock);
			} finally {
				SynchronizationManager.Exit(m_QueueLock);
			}
		}
		public void EnqueueUnique(T item) {
			SynchronizationManager.Enter(m_QueueLock);
			try {
				if (!ContansItem(item)) {
					EnqueueInternal(item);
					Monitor.Pulse(m_QueueLock);
				}
			} finally {
				SynchronizationManager.Exit(m_QueueLock);
			}
		}
		/// <summary>
		/// Puts the item at the head so it is the next one taken, ahead of everything already
		/// waiting.
		/// </summary>
		public void EnqueueFirst(T item) {
			SynchronizationManager.Enter(m_QueueLock);
			try {
				EnqueueFirstInternal(item);
				Monitor.Pulse(m_QueueLock);
			} finally {
				SynchronizationManager.Exit(m_QueueLock);
			}
		}
		/// <summary>
		/// One Pulse after the whole batch is enough, since only the single worker thread waits on
		/// this lock.
		/// </summary>
		public void Enqueue(IEnumerable<T> items) {
			if (items == null) return;
			SynchronizationManager.Enter(m_QueueLock);
			try {
				foreach (T item in items) {
					EnqueueInternal(item);
				}
				if (m_Queue.Count > 0)
					Monitor.Pulse(m_QueueLock);
			} finally {
				SynchronizationManager.Exit(m_QueueLock);
			}
		}
		public void EnqueueUnique(IEnumerable<T> items) {
			if (items == null) return;
			SynchronizationManager.Enter(m_QueueLock);
			try {
				foreach (T item in items) {
					if (!ContansItem(item))
						EnqueueInternal(item);
				}
				if (m_Queue.Count > 0)
					Monitor.Pulse(m_QueueLock);
			} finally {
				SynchronizationManager.Exit(m_QueueLock);
			}
		}
		public void Clear() {
			SynchronizationManager.Enter(m_QueueLock);
			try {
				m_Queue.Clear();
				Monitor.Pulse(m_QueueLock);
			} finally {
				SynchronizationManager.Exit(m_QueueLock);
			}
		}
	}
	public class ChangeQueueWorker : SimpleQueueWorker<ChangeDescriptor> {
		private EventHandler<ChangeCheckedEventArgs> _CheckedHandler;

		#region Constructor, Destructor
		public ChangeQueueWorker() { }
		#endregion

		/// <summary>
		/// Runs on the worker thread, so Checked handlers are called there and not on the caller's
		/// thread.
		/// </summary>
		protected override void ProcessItemAsync(ChangeDescriptor item) {
			if (item == null) return;
			IEnumerable<ChangeDescriptorItem> mergedChanges = item.AffectedItems;
			OnChecked(item, mergedChanges);
		}

		protected virtual void OnChecked(ChangeDescriptor change, IEnumerable<ChangeDescriptorItem> items) {
			if (items == null) return;
			// Copying the delegate first keeps a handler removed between the check and the call
			// from nulling it; exceptions are logged so they do not end the item's processing.
			EventHandler<ChangeCheckedEventArgs> checkedHandler = _CheckedHandler;
			if (checkedHandler == null) return;
			try {
				ChangeCheckedEventArgs args = new ChangeCheckedEventArgs(change, items);
				checkedHandler(this, args);
			} catch (Exception e) {
				DevExpress.SolriNex.Diagnostics.Core.Log.SendExceptionSync(e);
			}
		}

		#region Properties
		protected override string ThreadName {
			get { return "CodeIssue Change Thread"; }
		}
		#endregion

		#region Events
		public event EventHandler<ChangeCheckedEventArgs> Checked {
			add { _CheckedHandler += value; }
			remove { _CheckedHandler -= value; }
		}
		#endregion
	}
}
