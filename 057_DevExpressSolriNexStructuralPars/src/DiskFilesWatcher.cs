/*
 * Watches the folder that contains a project's file and passes disk changes on to the project. The
 * constructor resolves the project's full name to an absolute path and takes its directory. It
 * creates a FileSystemWatcher only when that directory exists. Start configures the watcher and
 * attaches the handlers, and Stop detaches them. Each change, creation, deletion or rename reaches
 * the project as a changed path unless the project is closed. A renamed directory is also reported
 * with its old and new paths.
 */
using System;
using System.IO;
using DevExpress.SolriNex.Diagnostics.Parser;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Provides members for watching the disk directory of a project.
	/// </summary>
	public class DiskFilesWatcher {
		ProjectElement _Project;
		FileSystemWatcher _Watcher;

		/// <summary>
		/// Initializes a new instance of the DiskFilesWatcher class.
		/// </summary>
		/// <param name="project">The project to associate.</param>
		public DiskFilesWatcher(ProjectElement project) {
			if (project == null) throw new NullReferenceException("project");
			_Project = project;
			string projectDir = project.FullName;
			// Without a project name there is nothing to watch, so the watcher stays null and
			// Start, Stop and ehError return at once.
			if (projectDir == null || projectDir.Length == 0) return;
			try {
				projectDir = Path.GetFullPath(projectDir);
			}
			catch (Exception exception) {
				// If the path can't be resolved, projectDir keeps the unresolved name and the
				// steps below still run on it.
				Log.SendException("Couldn't get project full path.", exception);
				Log.SendMsg("Project path is set to: {0}", projectDir);
			}
			if (projectDir == null || projectDir.Length == 0) return;
			// A file path becomes its folder here, e.g. C:\Src\App\App.csproj gives C:\Src\App,
			// which is the folder that gets watched.
			projectDir = Path.GetDirectoryName(projectDir);
			if (!Directory.Exists(projectDir)) return;
			LoadFileSystemWatcher(projectDir);
		}

		ProjectElement Project {
			get { return _Project; }
		}
		FileSystemWatcher Watcher {
			get { return _Watcher; }
		}

		void LoadFileSystemWatcher(string path) {
			_Watcher = new FileSystemWatcher(path);
		}

		#region Watcher event handlers
		void ehChanged(object sender, System.IO.FileSystemEventArgs e) {
			OnFileChanged(e.FullPath);
		}
		void ehCreated(object sender, System.IO.FileSystemEventArgs e) {
			OnFileChanged(e.FullPath);
		}
		void ehDeleted(object sender, System.IO.FileSystemEventArgs e) {
			OnFileChanged(e.FullPath);
		}
		/// <summary>
		/// Only the new path is reported as changed; when that path is now a directory, the project
		/// also gets both paths to rename it.
		/// </summary>
		void ehRenamed(object sender, System.IO.RenamedEventArgs e) {
			OnFileChanged(e.FullPath);
			if (Directory.Exists(e.FullPath))
				OnDirectoryRenamed(e.OldFullPath, e.FullPath);
		}
		/// <summary>
		/// Raising is switched off and back on, but only if the watched folder still exists, so a
		/// removed folder leaves the watcher silent; exceptions here are ignored.
		/// </summary>
		void ehError(object sender, System.IO.ErrorEventArgs e) {
			if (Watcher == null) return;
			try {
				Watcher.EnableRaisingEvents = false;
				if (Directory.Exists(Watcher.Path))
					Watcher.EnableRaisingEvents = true;
			}
			catch (Exception) {
				return;
			}
		}
		/// <summary>
		/// After disposal the field is cleared, which makes every public method and ehError return
		/// early.
		/// </summary>
		void ehDisposed(object sender, EventArgs e) {
			_Watcher = null;
		}
		#endregion
		void OnFileChanged(string path) {
			if (Project.IsClosed) return;
			Project.NotifyFileChanged(path);
		}
		void OnDirectoryRenamed(string oldFullPath, string newFullPath) {
			if (Project.IsClosed) return;
			Project.RenameDirectory(oldFullPath, newFullPath);
		}
		/// <summary>
		/// Starts watching a project disk directory.
		/// </summary>
		public void Start() {
			if (Watcher == null) return;
			// With a synchronization service, handler calls are marshalled through that object
			// rather than arriving on the watcher's own threads.
			if (ParserServices.HasSynchronizationService) {
				Watcher.SynchronizingObject = ParserServices.Synchronization;
			}
			Watcher.EnableRaisingEvents = true;
			Watcher.IncludeSubdirectories = true;
			// Only file names, directory names and last-write times raise events, across the whole
			// subfolder tree.
			Watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;
			// watcher events:
			Watcher.Changed += new System.IO.FileSystemEventHandler(this.ehChanged);
			Watcher.Created += new System.IO.FileSystemEventHandler(this.ehCreated);
			Watcher.Deleted += new System.IO.FileSystemEventHandler(this.ehDeleted);
			Watcher.Renamed += new System.IO.RenamedEventHandler(this.ehRenamed);
			Watcher.Error += new System.IO.ErrorEventHandler(this.ehError);
			Watcher.Disposed += new EventHandler(this.ehDisposed);
		}
		/// <summary>
		/// Stops watching a project disk directory.
		/// </summary>
		public void Stop() {
			if (Watcher == null) return;
			// Stop detaches handlers but does not dispose the watcher, so Start can attach them
			// again later.
			Watcher.SynchronizingObject = null;
			Watcher.EnableRaisingEvents = false;
			Watcher.Changed -= new System.IO.FileSystemEventHandler(this.ehChanged);
			Watcher.Created -= new System.IO.FileSystemEventHandler(this.ehCreated);
			Watcher.Deleted -= new System.IO.FileSystemEventHandler(this.ehDeleted);
			Watcher.Renamed -= new System.IO.RenamedEventHandler(this.ehRenamed);
			Watcher.Error -= new System.IO.ErrorEventHandler(this.ehError);
			Watcher.Disposed -= new EventHandler(this.ehDisposed);
		}
	}
}
