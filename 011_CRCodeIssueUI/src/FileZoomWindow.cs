using System;
using System.Drawing;
using System.Windows.Forms;

using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
	/// <summary>
	/// Popup that shows the active file and its neighbours in the same project at INT_ScaleSize
	/// times the width of the solution strip, placed above that strip. One shared instance lives in
	/// _FileZoomWindow and is reused by ShowWindow.
	/// </summary>
	class FileZoomWindow : MessageHintBase
	{
		private const int INT_ScaleSize					= 2;		//Single file width is 2 pixels when zomming in
		private const int INT_MinimalFileWidth			= 20;		//Files shouldn't be smaller than 20 pixels
		private const int INT_ValidMouseMoveRectHeight	= 10;		//Along with &_SolutionRect height
		
		//Members
		private Rectangle	_FileRect;								//Single file rectangle
		private int			_BorderOffset;							//Border offset
		private File		_LastActiveFile;						//Last active file
		private List<File>	_Files			= new List<File>();		//Files collection used for drawing
		private CodeIssueOptions _Options;							//Options
		private bool		_DoNotShowWindow;						//To close hint if no file collections available

		private TextView	_TextView;								//TextView
		private SourceFile	_SourceFile;							//Background image source file
		private Rectangle	_SolutionRect;							//Solution issues rectangle in the TextView
		private bool		_WaitingForMouseHover;

		private static ICodeIssueManager _Manager;					//Manager
		private static System.Windows.Forms.Timer _ClosingTimer;	//Closing timer
		private static System.Windows.Forms.Timer _MouseMoveTimer;	//MouseMove timer
		private static FileZoomWindow _FileZoomWindow;				//File zoom window
		private static Point	_MousePosition;						//Mouse position

		#region Constructor
		/// <summary>
		/// Creates file zoom window
		/// </summary>
		/// <param name="activeFile">Source file</param>
		/// <param name="textView">Text view</param>
		public FileZoomWindow(SourceFile activeFile, TextView textView)
		{
			this.BackColor = Color.White;

			BorderColor = Color.FromArgb(123, 140, 186);
			IsDragableByMouse = false;
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			// The border offset must match the padding in GetWindowSize (6 with a border, 4
			// without), or the last file rectangle gets clipped.
			_BorderOffset = (HasBorder ? 3 : 2);

			InitTimers();
			InitEvents(InitEventsMode.Subscribe);
			InitWindow(activeFile, textView);
		}
		#endregion

		#region Destructor
		/// <summary>
		/// Destroys file zoom window
		/// </summary>
		~FileZoomWindow()
		{
			// The timers are static, so cleaning up here also drops the timers of any instance
			// that currently owns them.
			CleanUpWindow();
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Gets file zoom window position
		/// </summary>
		/// <param name="textView">Text view</param>
		/// <param name="solutionIssuesRect">Solutions issues rectangle</param>
		/// <returns>
		/// Position for the file zoom window in the text view
		/// </returns>
		private Point GetWindowPos(TextView textView, Rectangle solutionIssuesRect)
		{
			Point pos = Cursor.Position;
			int width, height;

			Size size = Size;
			width = size.Width;
			height = Size.Height;
			// The window sits directly above the solution issues strip, so its bottom edge touches
			// the strip's top.
			pos.Y = solutionIssuesRect.Y - height;		//Set above the solutions rect
			pos.X = pos.X - width / 2;					//Align to single items in the middle

			Rectangle viewBounds = textView.ScreenBounds;
			int maxWidth = viewBounds.X + viewBounds.Width;
			if (pos.X + width > maxWidth)
				pos.X = maxWidth - width;				//Move to the left if there is no space
			// This check runs after the right-edge clamp, so a window wider than the view keeps
			// its left edge on the view and spills past the right edge.
			if (pos.X < viewBounds.X)
				pos.X = viewBounds.X;					//If window is bigger than view bounds, then move it to the left

			return pos;
		}

		/// <summary>
		/// Gets file zoom window size
		/// </summary>
		/// <returns>
		/// Size of the file zoom window in the text view
		/// </returns>
		private Size GetWindowSize()
		{
			// Each file is drawn at INT_ScaleSize times its width, plus one pixel of separator per
			// file. For example, a 20 px file, 5 files and a border give 20*5*2 + 6 + 5 = 211 px
			// wide, and 5*2 + 6 = 16 px high.
			int width = _FileRect.Width * FilesCount * INT_ScaleSize;
			int height = _FileRect.Height * INT_ScaleSize;
			int popupBounds = HasBorder ? 6 : 4;

			return new Size(width + popupBounds + FilesCount, height + popupBounds);
		}

		/// <summary>
		/// Gets first fileInfo with fileName
		/// </summary>
		/// <param name="fileName">Name of the file</param>
		/// <returns>First <see langword="fileInfo"/> if found</returns>
		private File GetFileByName(string fileName, out Rectangle fileRect)
		{
			fileRect = Rectangle.Empty;
			int total = _Files.Count;
			for (int fileIndex = 0; fileIndex < total; fileIndex++)
			{
				File file = _Files[fileIndex];
				if (file.FileName == fileName)
				{
					// The X position assumes fixed steps of width*INT_ScaleSize. GetFileRect adds
					// one pixel to each rectangle, so this value drifts by one pixel per index
					// from the layout used by RepaintWindow and GetFileUnderMouse.
					fileRect = GetFileRect(fileIndex * _FileRect.Width * INT_ScaleSize + _BorderOffset);
					return file;
				}
			}
			return null;

		}

		/// <summary>
		/// Gets single file rectangle
		/// </summary>
		/// <param name="xOffset">Offset to left x</param>
		/// <returns>Single file rectangle</returns>
		private Rectangle GetFileRect(int xOffset)
		{
			return new Rectangle(xOffset, _BorderOffset, _FileRect.Width * INT_ScaleSize + 1, _FileRect.Height * INT_ScaleSize);
		}

		/// <summary>
		/// Gets file from the CurrentProject.Files collection that contains mouse position
		/// </summary>
		/// <param name="fileRect">Rectangle of the found file</param>
		private File GetFileUnderMouse(out Rectangle fileRect)
		{
			fileRect = Rectangle.Empty;
			int xOffset = _BorderOffset;
			Point pos = PointToClient(Cursor.Position);
			// Only the horizontal position is tested. Y is pinned inside the file row, so any
			// cursor height over a column selects that file.
			pos.Y = _BorderOffset + 1;

			for (int i = 0; i < _Files.Count; i++)
			{
				fileRect = GetFileRect(xOffset);
				// The step is the full rectangle width including the extra pixel, matching
				// RepaintWindow so that hit testing and drawing line up.
				xOffset += fileRect.Width;
				if (fileRect.Contains(pos))
					return _Files[i];
			}
			return null;
		}

		/// <summary>
		/// Subscribes to or unsubscribes from window, timers and tools events
		/// </summary>
		/// <param name="initMode">Init events mode</param>
		private void InitEvents(InitEventsMode initMode)
		{
			switch (initMode)
			{
				case InitEventsMode.Subscribe:
					this.Paint					+= new PaintEventHandler(FileZoomWindow_Paint);
					this.MouseMove				+= new MouseEventHandler(FileZoomWindow_MouseMove);
					this.MouseClick				+= new MouseEventHandler(FileZoomWindow_MouseClick);
					this.MouseLeave				+= new EventHandler(FileZoomWindow_MouseLeave);
					EventNexus.OptionsChanged	+= new OptionsChangedEventHandler(EventNexus_OptionsChanged);
					break;
				// The misspelled enum member is the one declared below, so both names must change
				// together.
				case InitEventsMode.Unsubscibe:
					this.Paint					-= new PaintEventHandler(FileZoomWindow_Paint);
					this.MouseMove				-= new MouseEventHandler(FileZoomWindow_MouseMove);
					this.MouseClick				-= new MouseEventHandler(FileZoomWindow_MouseClick);
					this.MouseLeave				-= new EventHandler(FileZoomWindow_MouseLeave);
					EventNexus.OptionsChanged	-= new OptionsChangedEventHandler(EventNexus_OptionsChanged);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Initializes timers
		/// </summary>
		private void InitTimers()
		{
			// The timers are static and recreated by each new instance. The last constructed
			// window owns them.
			_ClosingTimer			= new System.Windows.Forms.Timer();
			// A close request waits 800 ms before ClosingTimer_Tick checks whether the cursor has
			// come back over the window or the strip.
			_ClosingTimer.Interval	= 800;
			_ClosingTimer.Enabled	= false;
			_ClosingTimer.Tick		+= new EventHandler(ClosingTimer_Tick);

			_MouseMoveTimer			= new System.Windows.Forms.Timer();
			// Cursor polling every 100 ms. Two ticks at the same position count as a hover, see
			// MouseMoveTimer_Tick.
			_MouseMoveTimer.Interval = 100;
			_MouseMoveTimer.Enabled	= true;
			_MouseMoveTimer.Tick	+= new EventHandler(MouseMoveTimer_Tick);
		}

		/// <summary>
		/// Inits the window
		/// </summary>
		/// <param name="activeFile">Active file</param>
		/// <param name="textView">Text view</param>
		private void InitWindow(SourceFile activeFile, TextView textView)
		{
			int width = (int)Math.Max(1, Math.Round(SolutionPainter.FileWidth));
			// If a single file already spans more pixels than the configured count, zooming adds
			// nothing, so the window is marked not to show.
			if (width > Options.PixelsCount)
			{
				_DoNotShowWindow = true;
				return;
			}

			// Zoomed files are at least INT_MinimalFileWidth pixels wide, however narrow they are
			// in the strip.
			width = (int)Math.Max(INT_MinimalFileWidth, Math.Round(SolutionPainter.FileWidth));
			_TextView			= textView;
			_SourceFile			= activeFile;
			_SolutionRect		= _Manager.SolutionIssuesRect;
			_Files				= GetFilesToShow(activeFile);

			_FileRect			= new Rectangle(0, 0, width, 5);
			// An empty file list suppresses showing. Size and location are still computed, so a
			// later call can reuse this instance.
			_DoNotShowWindow	= (_Files == null || _Files.Count == 0);
			HasShadow			= true;
			Size				= GetWindowSize();
			Location			= GetWindowPos(textView, _SolutionRect);
		}

		/// <summary>
		/// Closes file hint
		/// </summary>
		private void CloseFileHint()
		{
			FileHint.HideHint();
		}

		/// <summary>
		/// Cleans up window
		/// </summary>
		private void CleanUpWindow()
		{
			CloseFileHint();
			InitEvents(InitEventsMode.Unsubscibe);
			// After cleanup _Files is null, so FilesCount and RepaintWindow must not run on this
			// instance afterwards.
			_Files					= null;
			_TextView				= null;
			_SourceFile				= null;
			_LastActiveFile			= null;

			//Clean up timers
			if (_ClosingTimer != null)
			{
				_ClosingTimer.Tick	-= new EventHandler(ClosingTimer_Tick);
				_ClosingTimer		= null;
			}
			if (_MouseMoveTimer != null)
			{
				_MouseMoveTimer.Tick-= new EventHandler(MouseMoveTimer_Tick);
				_MouseMoveTimer		= null;
			}
		}

		/// <summary>
		/// Repaints file zoom window
		/// </summary>
		/// <param name="graphics">Window graphics</param>
		private void RepaintWindow(Graphics graphics)
		{
			int xOffset = _BorderOffset;
			FilePainter fPainter = new FilePainter();

			foreach (File file in _Files)
			{
				Rectangle fileRect = GetFileRect(xOffset);
				fPainter.Paint(graphics, fileRect, file, true);
				xOffset += fileRect.Width;
			}
		}

		/// <summary>
		/// Contains mouse cursor
		/// </summary>
		/// <returns>
		/// <see langword="true"/> if hint window does contain mouse
		/// </returns>
		private bool ContainsCursor()
		{
			Rectangle mouseRect = _SolutionRect;
			// The hover zone extends INT_ValidMouseMoveRectHeight pixels below the strip, so small
			// downward moves don't close the window.
			mouseRect.Height += INT_ValidMouseMoveRectHeight;
			// The window only counts when it is topmost. A covered window does not keep itself
			// open.
			return (Bounds.Contains(Cursor.Position) && IsTopmost) || mouseRect.Contains(Cursor.Position);
		}

		/// <summary>
		/// Starts closing timer
		/// </summary>
		private static void StartClosing()
		{
			// This only arms the timer. Hiding is decided on its tick by ContainsCursor.
			_ClosingTimer.Enabled = true;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Gets files to show in the <see cref="FileZoomWindow"/>
		/// </summary>
		/// <param name="activeFile">Active source file</param>
		public List<File> GetFilesToShow(SourceFile activeFile)
		{
			int count = Options.FilesCount;
			return GetFilesToShow(activeFile, count);
		}
		public List<File> GetFilesToShow(SourceFile activeFile, int count)
		{
			List<File> activeFiles = new List<File>();
			List<ProjectPainter> projectPainters = SolutionPainter.ProjectPainters;
			if (projectPainters == null) return activeFiles;
			
			FilePainter fPainter = new FilePainter();
			foreach (ProjectPainter projectPainter in projectPainters)
			{
				for (int i = 0; i < projectPainter.Files.Count; i++)
				{
					File file = projectPainter.Files[i];
					if (file.SourceFile == activeFile)
					{
						// count2 is the number of files taken: the requested count, capped at the
						// project's file count.
						int count1 = projectPainter.Files.Count, count2 = count;
						if (count1 < count)
							count2 = count1;
						File[] copyFiles = new File[count2];
						
						// Centres the window on the active file, then clamps it to the list. For
						// example, with 10 files, count 5 and i 8: startPos 6 goes over the end,
						// so it becomes 10-5=5, covering files 5 to 9.
						int startPos = i - (count/2);
						if (startPos < 0)
							startPos = 0;
						if ((count2 + startPos) > count1)
							startPos = count1 - count2;

						projectPainter.Files.CopyTo(startPos, copyFiles, 0, count2);
						// Files from every project whose list contains activeFile are appended,
						// and each match adds its own window.
						activeFiles.AddRange(copyFiles);
					}
				}
			}
			return activeFiles;
		}
		public static void ShowWindow(ICodeIssueManager manager, SourceFile file, TextView textView)
		{
			if (manager == null)
				throw new System.ArgumentNullException("manager");
			_Manager = manager;

			//Create instance
			if (_FileZoomWindow == null)
				_FileZoomWindow = new FileZoomWindow(file, textView);
			else
				_FileZoomWindow.InitWindow(file, textView);

			if (_FileZoomWindow._DoNotShowWindow)
				return;

			//Start mouse move timer
			if (_MouseMoveTimer != null)
				_MouseMoveTimer.Enabled = true;

			//Show window if its not visible
			if (!_FileZoomWindow.Visible)
				_FileZoomWindow.Show();
		}
		public static void HideWindow(bool forceClose)
		{
			if (_FileZoomWindow != null)
			{
				if (forceClose)
					_FileZoomWindow.HideEverything();
				else
					StartClosing();
			}
		}
		#endregion

		#region HideEverything
		/// <summary>
		/// Closes all hint or state windows and hides <see cref="FileZoomWindow"/>
		/// </summary>
		private void HideEverything()
		{
			_ClosingTimer.Enabled = false;
			_MouseMoveTimer.Enabled = false;
			HasShadow = false;
			Visible = false;
			FileHint.HideHint();

			// Subscribers are told on every hide, forced or delayed.
			if (HintHidden != null)
				HintHidden.Invoke(this, new EventArgs());
		}
		#endregion

		#region Events
		public static event EventHandler HintHidden;
		#endregion

		#region Public members
		public List<File> Files { get { return _Files; } }
		#endregion

		#region Properties
		/// <summary>
		/// Gets files count from collection
		/// </summary>
		private int FilesCount { get { return _Files.Count; } }

		/// <summary>
		/// Gets options
		/// </summary>
		private void SetOptions()
		{
			_Options = new CodeIssueOptions();
			_Options.Load();
		}
		private CodeIssueOptions Options
		{
			get
			{
				// Options load lazily on first use and reload when the CodeIssues options page
				// changes.
				if (_Options == null)
					SetOptions();
				return _Options;
			}
		}

		/// <summary>
		/// Gets <see cref="FileZoomWindow"/> instance
		/// </summary>
		public static FileZoomWindow Instance { get { return _FileZoomWindow; } }
		/// <summary>
		/// Gets whether <see cref="FileZoomWindow"/> is active (visible in window).
		/// </summary>
		public static bool IsActive { get { return _FileZoomWindow != null && _FileZoomWindow.Visible; } }
		/// <summary>
		/// Gets window position
		/// </summary>
		public static Point Position { get { return _FileZoomWindow == null ? Point.Empty : _FileZoomWindow.Location; } }

		#endregion

		#region Events handling (private)
		/// <summary>
		/// Repaints window when <see cref="Control.Paint"/> event occurs
		/// </summary>
		/// <param name="sender"><see cref="FileZoomWindow"/> instance</param>
		/// <param name="e">Paint event arguments</param>
		private void FileZoomWindow_Paint(object sender, PaintEventArgs e)
		{
			RepaintWindow(e.Graphics);
		}

		/// <summary>
		/// Called when active file changes in the <see cref="FileZoomWindow"/>
		/// </summary>
		/// <param name="file">File information</param>
		/// <param name="fileRect">File rectangle</param>
		private void OnActiveFileChanged(File file, Rectangle fileRect)
		{
			// The project strip is rebuilt around the hovered file, and its file hint is shown at
			// that file's left edge, level with the window's top.
			_Manager.InitSolutionPainter(file.SourceFile);
			_Manager.RepaintSolutionIssuesRect();
			using (Graphics graphics = CreateGraphics())
				RepaintWindow(graphics);

			Point pos = PointToScreen(fileRect.Location);
			pos.Y = Location.Y;
			FileHint.ShowHint(file.SourceFile, pos);
		}

		/// <summary>
		/// Repaints window when <see cref="Control.MouseMove"/> event occurs
		/// </summary>
		/// <param name="sender"><see cref="FileZoomWindow"/> instance</param>
		/// <param name="e">MouseMove event arguments</param>
		private void FileZoomWindow_MouseMove(object sender, MouseEventArgs e)
		{
			Rectangle fileRect = Rectangle.Empty;
			File file = null;
			// Outside the window, the highlight falls back to the file the window was opened for.
			if (Bounds.Contains(Cursor.Position))
				file = GetFileUnderMouse(out fileRect);
			else if (_SourceFile != null)
				file = GetFileByName(_SourceFile.Name, out fileRect);

			if (file == null)
				return;

			// Repainting and the hint happen only when the hovered file changes, not on every
			// mouse move.
			if (file != _LastActiveFile)
			{
				SolutionPainter.FileNameUnderMouse = file.FileName;
				OnActiveFileChanged(file, fileRect);
				_LastActiveFile = file;
			}
		}

		/// <summary>
		/// Activates source file when <see cref="Control.MouseClick"/> event occurs
		/// </summary>
		/// <param name="sender"><see cref="FileZoomWindow"/> instance</param>
		/// <param name="e">MouseClick event arguments</param>
		private void FileZoomWindow_MouseClick(object sender, MouseEventArgs e)
		{
			Rectangle fileRect;
			File fileInfo = GetFileUnderMouse(out fileRect);

			if (fileInfo == null)
				return;

			SolriNex.File.Activate(fileInfo.FileName);
			// Activating a file can dispose this window, so it is only redrawn while it still
			// exists.
			if (!IsDisposed)
				RepaintWindow(CreateGraphics());
		}

		/// <summary>
		/// Starts timer if mouse leaves the <see cref="FileZoomWindow"/>
		/// </summary>
		/// <param name="sender"><see cref="FileZoomWindow"/> instance</param>
		/// <param name="e">MouseLeave event arguments</param>
		private void FileZoomWindow_MouseLeave(object sender, EventArgs e)
		{
			StartClosing();
		}
		#endregion

		#region Timers handling
		/// <summary>
		/// Called when closing timer elapses
		/// </summary>
		private void ClosingTimer_Tick(object sender, EventArgs e)
		{
			if (!ContainsCursor())
				HideEverything();
		}

		/// <summary>
		/// Tracks mouse move position in the <see cref="EventHandler"/>
		/// </summary>
		/// <param name="sender"><see cref="FileZoomWindow"/> instance</param>
		/// <param name="e">MouseMove event arguments</param>
		private void MouseMoveTimer_Tick(object sender, EventArgs e)
		{
			//Mouse moved beyond the Position point
			if (_MousePosition != Cursor.Position)
			{
				// A moved cursor resets the hover wait. The next tick at the same position counts
				// as a hover.
				_MousePosition = Cursor.Position;
				_WaitingForMouseHover = true;
				return;
			}

			//Mouse is not moving, drawing issues in the intersect point
			if (_WaitingForMouseHover && _MousePosition == Cursor.Position)
			{
				_WaitingForMouseHover = false;
				// Hovering over the popup itself, or above the strip, does not retarget the
				// window.
				if (Bounds.Contains(_MousePosition) || _MousePosition.Y < _SolutionRect.Y)
					return;

				int xPos = _MousePosition.X - _SolutionRect.X;
				SourceFile file = SolutionPainter.GetElement(xPos, 1) as SourceFile;
				if (file == null)
					return;
				if (_SourceFile != file)
				{
					// Hovering over a different file in the strip re-centres the window on it,
					// then a synthetic move highlights that file.
					ShowWindow(_Manager, file, _TextView);
					FileZoomWindow_MouseMove(this, new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
				}
			}
		}
		#endregion

		#region DevExpress events
		/// <summary>
		/// Reloads options
		/// </summary>
		/// <param name="ea">Options changed event arguments</param>
		private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
		{
			if (ea.OptionsPages.Contains(typeof(OptCodeIssues)))
				SetOptions();
		}
		#endregion

		private enum InitEventsMode { Subscribe = 0, Unsubscibe = 1 }
	}
}
