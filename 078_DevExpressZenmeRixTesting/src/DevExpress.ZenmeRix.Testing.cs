/*
 * Keeps two kinds of test cleanup state. FileCleanUpHelper queues file and directory paths, and a
 * one-shot timer deletes one queued item per tick under a shared lock, then rearms itself 100 ms
 * later while work remains. SettingsModifier snapshots twelve text editor language settings when
 * it is built and passes property changes straight through to the live settings. Restore, or
 * disposal through a using block, writes the snapshot back.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using DevExpress.SolriNex.Core;
using EnvDTE;

namespace DevExpress.ZenmeRix.Testing {
	internal sealed class FileCleanUpHelper {
		/// <summary>
		/// Created with infinite due time and period, so it never fires until AddFile or
		/// AddDirectory arms it, and each arming yields a single tick.
		/// </summary>
		private static System.Threading.Timer g_Timer = new System.Threading.Timer(new TimerCallback(TimerTick), null, Timeout.Infinite, Timeout.Infinite);
		/// <summary>
		/// Holds path strings and is touched only inside g_Lock, by CleanUpNext, AddFile and
		/// AddDirectory.
		/// </summary>
		private static Queue g_Files = new Queue();
		private static Queue g_Directories = new Queue();
		private static object g_Lock = new object();
		private FileCleanUpHelper() { }
		private static void CleanUpNextFile() {
			// Relies on CleanUpNext having checked that the queue is non-empty.
			string filePath = (string)g_Files.Dequeue();

			try {
				File.Delete(filePath);
			}
			catch {
				// A failed delete moves the path to the back, so other queued files are tried
				// first. A path that never deletes keeps the queue non-empty and the timer
				// rearming every 100 ms.
				g_Files.Enqueue(filePath);
			}
		}
		private static void CleanUpNextDirectory() {
			string directoryPath = (string)g_Directories.Dequeue();

			try {
				// The true flag deletes the directory's contents too.
				Directory.Delete(directoryPath, true);
			}
			catch {
				g_Directories.Enqueue(directoryPath);
			}
		}
		private static bool CleanUpNext() {
			lock (g_Lock) {
				// Directories are attempted only once the file queue is empty.
				if (g_Files.Count > 0) {
					CleanUpNextFile();
					return true;
				}
				else if (g_Directories.Count > 0) {
					CleanUpNextDirectory();
					return true;
				}
				else
					return false;
			}
		}
		private static void TimerTick(object state) {
			// Disarms first so no second tick overlaps this one. The timer is rearmed only if an
			// item was processed, so it stays idle once both queues are empty.
			g_Timer.Change(Timeout.Infinite, Timeout.Infinite);

			if (CleanUpNext())
				g_Timer.Change(100, Timeout.Infinite);
		}
		public static void AddFile(string filePath) {
			lock (g_Lock) {
				// Stopping and rearming resets the delay, so a burst of adds at 0, 50 and 80 ms
				// gives a first delete near 180 ms.
				g_Timer.Change(Timeout.Infinite, Timeout.Infinite);

				g_Files.Enqueue(filePath);

				g_Timer.Change(100, Timeout.Infinite);
			}
		}
		public static void AddDirectory(string directoryPath) {
			lock (g_Lock) {
				g_Timer.Change(Timeout.Infinite, Timeout.Infinite);

				g_Directories.Enqueue(directoryPath);

				g_Timer.Change(100, Timeout.Infinite);
			}
		}
	}
	internal class SettingsModifier : IDisposable {
		private TextEditorLanguageSettings _Settings;
		private bool _OriginalAutoListMembers;
		private bool _OriginalAutoListParams;
		private bool _OriginalEnableLeftClickForURLs;
		private bool _OriginalHideAdvancedMembers;
		private short _OriginalIndentSize;
		private vsIndentStyle _OriginalIndentStyle;
		private bool _OriginalInsertTabs;
		private bool _OriginalShowLineNumbers;
		private bool _OriginalShowNavigatorBar;
		private short _OriginalTabSize;
		private bool _OriginalVirtualSpace;
		private bool _OriginalWordWrap;
		/// <summary>
		/// The snapshot is taken here, so Restore returns to construction-time values even if
		/// settings changed elsewhere later.
		/// </summary>
		public SettingsModifier(TextEditorLanguageSettings settings) {
			_Settings = settings;

			_OriginalAutoListMembers = _Settings.AutoListMembers;
			_OriginalAutoListParams = _Settings.AutoListParams;
			_OriginalEnableLeftClickForURLs = _Settings.EnableLeftClickForURLs;
			_OriginalHideAdvancedMembers = _Settings.HideAdvancedMembers;
			_OriginalIndentSize = _Settings.IndentSize;
			_OriginalIndentStyle = _Settings.IndentStyle;
			_OriginalInsertTabs = _Settings.InsertTabs;
			_OriginalShowLineNumbers = _Settings.ShowLineNumbers;
			_OriginalShowNavigatorBar = _Settings.ShowNavigationBar;
			_OriginalTabSize = _Settings.TabSize;
			_OriginalVirtualSpace = _Settings.VirtualSpace;
			_OriginalWordWrap = _Settings.WordWrap;
		}
		/// <summary>
		/// Writes go straight to the live settings and take effect immediately; only the
		/// constructor's snapshot is kept.
		/// </summary>
		public bool AutoListMembers { get { return _Settings.AutoListMembers; } set { _Settings.AutoListMembers = value; } }
		public bool AutoListParams { get { return _Settings.AutoListParams; } set { _Settings.AutoListParams = value; } }
		public bool EnableLeftClickForURLs { get { return _Settings.EnableLeftClickForURLs; } set { _Settings.EnableLeftClickForURLs = value; } }
		public bool HideAdvancedMembers { get { return _Settings.HideAdvancedMembers; } set { _Settings.HideAdvancedMembers = value; } }
		public short IndentSize { get { return _Settings.IndentSize; } set { _Settings.IndentSize = value; } }
		public vsIndentStyle IndentStyle { get { return _Settings.IndentStyle; } set { _Settings.IndentStyle = value; } }
		public bool InsertTabs { get { return _Settings.InsertTabs; } set { _Settings.InsertTabs = value; } }
		public bool ShowLineNumbers { get { return _Settings.ShowLineNumbers; } set { _Settings.ShowLineNumbers = value; } }
		public bool ShowNavigationBar { get { return _Settings.ShowNavigationBar; } set { _Settings.ShowNavigationBar = value; } }
		public short TabSize { get { return _Settings.TabSize; } set { _Settings.TabSize = value; } }
		public bool VirtualSpace { get { return _Settings.VirtualSpace; } set { _Settings.VirtualSpace = value; } }
		public bool WordWrap { get { return _Settings.WordWrap; } set { _Settings.WordWrap = value; } }
		/// <summary>
		/// Writes the same snapshot each time, so repeated calls are harmless.
		/// </summary>
		public void Restore() {
			_Settings.AutoListMembers = _OriginalAutoListMembers;
			_Settings.AutoListParams = _OriginalAutoListParams;
			_Settings.EnableLeftClickForURLs = _OriginalEnableLeftClickForURLs;
			_Settings.HideAdvancedMembers = _OriginalHideAdvancedMembers;
			_Settings.IndentSize = _OriginalIndentSize;
			_Settings.IndentStyle = _OriginalIndentStyle;
			_Settings.InsertTabs = _OriginalInsertTabs;
			_Settings.ShowLineNumbers = _OriginalShowLineNumbers;
			_Settings.ShowNavigationBar = _OriginalShowNavigatorBar;
			_Settings.TabSize = _OriginalTabSize;
			_Settings.VirtualSpace = _OriginalVirtualSpace;
			_Settings.WordWrap = _OriginalWordWrap;
		}
		/// <summary>
		/// Explicit implementation, so Dispose is reached only through an IDisposable reference or
		/// a using block.
		/// </summary>
		void IDisposable.Dispose() { Restore(); }
	}
}
