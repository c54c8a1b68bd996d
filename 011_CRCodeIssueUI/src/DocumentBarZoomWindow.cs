/*
 * Shows one pop-up at a time that zooms into part of the document issue bar. It holds one
 * container per code issue, and its right side tapers into an arrow that points back at the bar.
 * ShowWindow closes any current instance and builds a new one. The constructor sorts the issues,
 * creates the containers, scales the metrics from the scroll bar width, stacks the containers and
 * cuts the window to its shaped region before the window is shown. HideWindow closes the window in
 * one of three ways: at once, only when the cursor is outside both the window and the bar, or
 * after a one-second timer that checks the cursor again. CloseWindow can restore the saved view
 * position, unhooks the global events through CleanUp and uses a static flag to block a second
 * close while one is running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.StructuralParser;
using Messages = DevExpress.SolriNex.Diagnostics.Messages;

namespace CR_CodeIssueUI
{
	/// <summary>
	/// Only one window is tracked, in _Instance, so the static members describe that current
	/// window.
	/// </summary>
	internal class DocumentBarZoomWindow : MessageHintBase
	{
		#region Members

		/// <summary>
		/// Assigned to FadeInTime in InitializeWindow.
		/// </summary>
		private const int INT_FadeInTime = 400;

		/// <summary>
		/// Set by GetWindowRegion to the top Y and left X of the flat band in the arrow. The
		/// drawing code reads both, so GetWindowRegion must run before the first paint.
		/// </summary>
		private int INT_WindowSecondNarrowingTop = 0;
		private int INT_WindowSecondNarrowingLeft = 0;

		private List<DocumentBarIssueContainer> _IssueContainers;
		/// <summary>
		/// Replaced by ShowWindow and cleared by CloseWindow.
		/// </summary>
		private static DocumentBarZoomWindow _Instance;
		/// <summary>
		/// Read by CloseWindow. FixLinkLabel sets it to false before it applies a fix, so closing
		/// afterwards does not move the view back.
		/// </summary>
		private static bool _ShouldRestoreViewPosition = false;
		/// <summary>
		/// True only while CloseWindow runs. It makes a nested call return early and makes IsValid
		/// false.
		/// </summary>
		private static bool _IsClosing = false;
		/// <summary>
		/// Captured in the constructor while the text view is live. It is static so that
		/// CloseWindow can restore it after the instance is gone.
		/// </summary>
		private static ViewPosition _ViewPosition;

		/// <summary>
		/// Issue bar rectangle from the manager. HasMouseCursor checks the screen cursor position
		/// against it, so hovering the bar counts as still being inside the window.
		/// </summary>
		private Rectangle _DocumentBarRect;
		/// <summary>
		/// Outline built by GetWindowRegion, kept so its points can be reused to draw the diagonal
		/// border lines.
		/// </summary>
		private GraphicsPath _WindowPath;
		private Timer _ClosingTimer;
		private List<CodeIssue> _Issues;

		#endregion
		#region ColorStyleMembers

		/// <summary>
		/// Colors of the straight top, left and bottom edges. The top color is also used for the
		/// arrow outline.
		/// </summary>
		private Color Color_WindowTopBorder = Color.FromArgb(115, 132, 178);
		private Color Color_WindowLeftBorder = Color.FromArgb(150, 162, 197);
		private Color Color_WindowBottomBorder = Color.FromArgb( 95, 111, 156);

		/// <summary>
		/// Single-pixel shades at (0,0) and along the bottom row at x = 0 to 3, drawn by
		/// DrawWindowBorderPixels.
		/// </summary>
		private Color Color_WindowTopLeftPixel =    Color.FromArgb(126, 141, 185);
		private Color Color_WindowBottomLeftPixel0 = Color.FromArgb(124, 139, 183);
		private Color Color_WindowBottomLeftPixel1 = Color.FromArgb(113, 129, 176);
		private Color Color_WindowBottomLeftPixel2 = Color.FromArgb(106, 122, 168);
		private Color Color_WindowBottomLeftPixel3 = Color.FromArgb( 99, 115, 161);
		#endregion
		#region MetricsMembers

		/// <summary>
		/// Defaults that stay in effect when InitializeDimentions gets a scroll bar width of zero
		/// or less.
		/// </summary>
		private int INT_ContainerMiddleOffset = 13;
		private int INT_ContainerBorderOffset = 4;
		private int INT_WindowFirstNarrowingLength = 42;
		private int INT_WindowSecondNarrowingLength = 23;
		private int INT_WindowThirdNarrowingLength = 9;
		private int INT_WindowSecondNarrowingHeight = 39;
		private int INT_ContainerGapHeight = 5;
		private int INT_ContainerGapBorderOffset = 4;

		#endregion
		#region Constructors

		/// <summary>
		/// The order of the calls matters. The containers must exist before InitializeDimentions,
		/// which uses their count. The metrics must be set before InitializeWindow lays out the
		/// containers and builds the region. The issues list is sorted in place, so ShowWindow
		/// passes a copy.
		/// </summary>
		public DocumentBarZoomWindow(ICodeIssueManager manager, Point location, List<CodeIssue> issues, bool doFadeIn)
		{
			if (issues == null)
				throw new ArgumentNullException("issues");

			// User paint with double buffering lets OnPaint draw the whole shaped window itself.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			issues.Sort(new CodeIssueRangeSorter());
			TextView textView = manager.TextView;
			this._Issues = issues;
			this._DocumentBarRect = manager.DocumentIssuesRect;
			this._IssueContainers = CreateIssueContainers(issues, textView);
			// If the view is gone, _ViewPosition keeps its current value, which is null after a
			// CleanUp.
			if (textView != null && !textView.IsDisposed && !textView.IsDisposing)
				_ViewPosition = textView.GetPosition();

			InitializeComponent();
			InitializeDimentions(manager.ScrollBarWidth);
			InitializeWindow(location, doFadeIn);
			InitializeTimer();
			InitializeEvents();
		}

		#endregion

		#region public Properties

		#region Overriden

		/// <summary>
		/// See MSDN.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Adds the drop-shadow class style to the window.
				cp.ClassStyle |= DevExpress.SolriNex.Win32.Constants.CS_DROPSHADOW;
				return cp;
			}
		}

		#endregion

		/// <summary>
		/// Stops the closing timer from calling back and unhooks the static EventNexus handlers,
		/// which would otherwise keep calling HideWindow. It then disposes the containers and drops
		/// the issue data. CloseWindow calls it after Hide and before Close.
		/// </summary>
		internal void CleanUp()
		{
			if (_ClosingTimer != null)
			{
				_ClosingTimer.Tick -= new EventHandler(ClosingTimer_Tick);
				_ClosingTimer = null;
			}

			EventNexus.TextViewDeactivated -= EventNexus_TextViewDeactivated;
			EventNexus.VisualStudioDeactivated -= EventNexus_VisualStudioDeactivated;
			EventNexus.EditorMouseEnter -= EventNexus_EditorMouseEnter;
			EventNexus.EditorCharacterTyping -= EventNexus_EditorCharacterTyping;

			foreach (DocumentBarIssueContainer container in _IssueContainers)
				container.Dispose();

			this._Issues = null;
			this._IssueContainers = null;
			_ViewPosition = null;
		}
		/// <summary>
		/// Closes the window.
		/// </summary>
		private static void CloseWindow()
		{
			try
			{
				if (_Instance == null || _IsClosing)
					return;

				_IsClosing = true;

				if (_ShouldRestoreViewPosition && _ViewPosition != null)
					_ViewPosition.Restore();

				_Instance.Hide();
				_Instance.CleanUp();
				_Instance.Close();
				_Instance = null;
			}
			catch (Exception exception)
			{
				Messages.Log.SendException(exception);
			}
			finally
			{
				_IsClosing = false;
			}
		}
		/// <summary>
		/// Builds one container per issue, in the sorted order. A null list gives an empty result.
		/// </summary>
		private List<DocumentBarIssueContainer> CreateIssueContainers(List<CodeIssue> issues, TextView textView)
		{
			List<DocumentBarIssueContainer> result = new List<DocumentBarIssueContainer>();

			if (issues == null)
				return result;

			foreach (CodeIssue issue in issues)
				result.Add(new DocumentBarIssueContainer(issue, textView));

			return result;
		}
		/// <summary>
		/// Builds the wedge that links one container to its band inside the arrow. The path runs
		/// from the container's top-right corner to the band's top-left and top-right, out to the
		/// arrow tip, back along the band's bottom edge and in to the container's bottom-right
		/// corner. The band starts at yGapOffset and is INT_ContainerGapHeight tall. FillPath
		/// closes the figure along the container's right edge.
		/// </summary>
		private GraphicsPath GetContainerNarrowingPath(DocumentBarIssueContainer container, int yGapOffset)
		{
			int narrowingPointLeft = INT_WindowSecondNarrowingLeft - 2;
			int narrowingPointTop = yGapOffset;
			int narrowingPointRight = INT_WindowSecondNarrowingLeft + INT_WindowSecondNarrowingLength - 2;
			int narrowingPointBottom = yGapOffset;

			int containerX = container.Right;
			int containerY = container.Top;

			// By now GetWindowRegion has widened the window to the arrow tip, so Width is the
			// tip's X.
			int rightWindowPointX = this.Width;
			int rightWindowPointY = INT_WindowSecondNarrowingTop + INT_WindowSecondNarrowingHeight / 2;

			// The first coordinate must be the left container point,
			// so the path could be filled correctly.
			List<Point> points = new List<Point>();
			points.Add(new Point(containerX, containerY));
			points.Add(new Point(narrowingPointLeft, narrowingPointTop));
			points.Add(new Point(narrowingPointRight, narrowingPointBottom));
			points.Add(new Point(rightWindowPointX, rightWindowPointY));
			points.Add(new Point(narrowingPointRight, yGapOffset + INT_ContainerGapHeight));
			points.Add(new Point(narrowingPointLeft, yGapOffset + INT_ContainerGapHeight));
			points.Add(new Point(container.Right, container.Bottom - 1));

			GraphicsPath containerNarrowingPath = new GraphicsPath();
			containerNarrowingPath.AddLines(points.ToArray());

			return containerNarrowingPath;
		}
		/// <summary>
		/// Traces the current body rectangle with a tapered arrow on its right side. From the
		/// top-right corner the outline slants out by INT_WindowFirstNarrowingLength to a flat band
		/// that is INT_WindowSecondNarrowingHeight tall and centred vertically. It runs
		/// INT_WindowSecondNarrowingLength along the band, reaches a point
		/// INT_WindowThirdNarrowingLength further out, and mirrors back down to (0, Height). For
		/// example, Width 100, Height 60 and the default metrics give (99,0), (141,11), (164,11),
		/// tip (173,30), (164,49), (141,49), (99,60), and the window becomes 173 wide.
		/// </summary>
		private Region GetWindowRegion()
		{
			int leftTopX = 0;
			int leftTopY = 0;
			int rightX = this.Width - 1;
			int rightY = leftTopY;
			int firstNarrowingPointX = rightX + INT_WindowFirstNarrowingLength;
			int firstNarrowingPointY = this.Height / 2 - INT_WindowSecondNarrowingHeight / 2;
			int secondNarrowingPointX = firstNarrowingPointX + INT_WindowSecondNarrowingLength;
			int secondNarrowingPointY = firstNarrowingPointY;
			int thirdNarrowingPointX = secondNarrowingPointX + INT_WindowThirdNarrowingLength;
			int thirdNarrowingPointY = secondNarrowingPointY + INT_WindowSecondNarrowingHeight / 2;

			int theLastNarrowingPointX = secondNarrowingPointX;
			int theLastNarrowingPointY = thirdNarrowingPointY + INT_WindowSecondNarrowingHeight / 2;
			int forthPointX = firstNarrowingPointX;
			int forthPointY = theLastNarrowingPointY;
			int fifthPointX = rightX;
			int fifthPointY = this.Height;

			int leftTopX1 = 0;
			int leftTopY1 = this.Height;

			List<Point> points = new List<Point>();
			points.Add(new Point(leftTopX, leftTopY));
			points.Add(new Point(rightX, rightY));
			points.Add(new Point(firstNarrowingPointX, firstNarrowingPointY));
			points.Add(new Point(secondNarrowingPointX, secondNarrowingPointY));
			points.Add(new Point(thirdNarrowingPointX, thirdNarrowingPointY));
			points.Add(new Point(theLastNarrowingPointX, theLastNarrowingPointY));
			points.Add(new Point(forthPointX, forthPointY));
			points.Add(new Point(fifthPointX, fifthPointY));
			points.Add(new Point(leftTopX1, leftTopY1));

			GraphicsPath path = new GraphicsPath();
			path.AddLines(points.ToArray());

			// Side effects: the band position is stored for drawing and the Size is widened to the
			// tip. The body size must therefore be set before this call.
			INT_WindowSecondNarrowingTop = secondNarrowingPointY;
			INT_WindowSecondNarrowingLeft = firstNarrowingPointX;
			this.Size = new Size(thirdNarrowingPointX, this.Height);
			_WindowPath = path;

			return new Region(path);
		}
		/// <summary>
		/// Initializes a component.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			//
			// DocumentBarZoomWindow
			//
			this.BackColor = Color.White;
			ClientSize = new System.Drawing.Size(72, 52);
			Name = "DocumentBarZoomWindow";
			ResumeLayout(false);

		}
		private void InitializeDimentions(int scrollBarWidth)
		{
			// A width of zero or less keeps the default metrics, including a fixed band height of
			// 39 whatever the number of containers.
			if (scrollBarWidth <= 0)
				return;
			// Get the number of containers.
			int numOfContainers = this._IssueContainers.Count;
			// Calculate new dimentions.
			INT_ContainerMiddleOffset = (int)(scrollBarWidth * 0.85);
			INT_ContainerBorderOffset = (int)(scrollBarWidth * 0.25);

			INT_WindowFirstNarrowingLength = (int)(scrollBarWidth * 3);
			INT_WindowSecondNarrowingLength = (int)(scrollBarWidth * 1.2);
			INT_WindowThirdNarrowingLength = (int)(scrollBarWidth * 0.55);

			INT_ContainerGapHeight = (int)(scrollBarWidth * 0.35);
			INT_ContainerGapBorderOffset = (int)(scrollBarWidth * 0.25);
			// The band holds one gap per container with a gap of equal height between each pair,
			// so there are 2n-1 gaps, plus a border offset at each end and 2 more. With a width of
			// 17 and 3 containers, the gap is 5 and the border offset is 4, so the height is
			// 5*5+8+2 = 35.
			INT_WindowSecondNarrowingHeight = ((numOfContainers * 2) - 1) * (INT_ContainerGapHeight) + (INT_ContainerGapBorderOffset * 2) + 2;
		}
		/// <summary>
		/// The EventNexus subscriptions are static events and must be removed in CleanUp.
		/// </summary>
		private void InitializeEvents()
		{
			this.MouseEnter += new EventHandler(DocumentBarZoomWindow_MouseEnter);
			this.MouseLeave += new EventHandler(DocumentBarZoomWindow_MouseLeave);

			EventNexus.TextViewDeactivated += new TextViewHandler(EventNexus_TextViewDeactivated);
			EventNexus.VisualStudioDeactivated += new DefaultHandler(EventNexus_VisualStudioDeactivated);
			EventNexus.EditorMouseEnter += new EditorEventHandler(EventNexus_EditorMouseEnter);
			EventNexus.EditorCharacterTyping += new EditorCharacterTypingEventHandler(EventNexus_EditorCharacterTyping);
		}
		/// <summary>
		/// One-second timer that starts disabled. StartClosing turns it on and ClosingTimer_Tick
		/// turns it off again.
		/// </summary>
		private void InitializeTimer()
		{
			_ClosingTimer = new Timer();
			_ClosingTimer.Interval = 1000;
			_ClosingTimer.Enabled = false;
			_ClosingTimer.Tick += new EventHandler(ClosingTimer_Tick);
		}
		/// <summary>
		/// Stacks the containers down the left border offset with INT_ContainerMiddleOffset between
		/// them, then gives all of them the widest width. For two containers 20 and 30 tall with
		/// offsets 4 and 13, they sit at y=4 and y=37 and the body is 4+20+13+30+4 = 71 tall. The
		/// body size must be set before GetWindowRegion, which adds the arrow.
		/// </summary>
		private void InitializeWindow(Point location, bool doFadeIn)
		{
			int maxContainerWidth = 0;
			int verticalOffset = INT_ContainerBorderOffset;

			foreach (DocumentBarIssueContainer container in _IssueContainers)
			{
				// Set the location.
				container.Location = new System.Drawing.Point(INT_ContainerBorderOffset, verticalOffset);
				// Increment the vertical offset.
				verticalOffset += container.Height;
				verticalOffset += INT_ContainerMiddleOffset;
				// Keep track of the widest container.
				if (maxContainerWidth < container.Width)
				{
					maxContainerWidth = container.Width;
				}
				// Add container to the list.
				Controls.Add(container);
			}
			UpdateIssueContainers(maxContainerWidth);
			// Make last adjustment to the vertical size of the window.
			verticalOffset -= INT_ContainerMiddleOffset;
			verticalOffset += INT_ContainerBorderOffset;
			// Add the border offsets to the horizontal size of the window.
			maxContainerWidth += INT_ContainerBorderOffset * 2;
			// Set the fade in option before showing window.
			FadeIn = doFadeIn;
			FadeInTime = DocumentBarZoomWindow.INT_FadeInTime;
			IsDragableByMouse = false;
			// Correct height of the window.
			Size = new Size(maxContainerWidth, verticalOffset);
			Region = GetWindowRegion();
			// Calculate the window's location based on the parameters passed.
			Point bubblePoint = location;
			// Width already includes the arrow here, so the tip lands on location and the window
			// is centred on it vertically.
			bubblePoint.Offset(-this.Width, -(this.Height / 2));
			this.Location = bubblePoint;
		}

		private void StartClosing()
		{
			// Turning the timer off and on again restarts the countdown, so the full second is
			// measured from the latest request.
			if (_ClosingTimer != null)
			{
				if (_ClosingTimer.Enabled)
					_ClosingTimer.Enabled = false;

				_ClosingTimer.Enabled = true;
			}
		}

		private void UpdateIssueContainers(int width)
		{
            foreach (DocumentBarIssueContainer container in this._IssueContainers)
            {
                container.Width = width;
            }
		}
		/// <summary>
		/// The window stays open while the cursor is over its shaped region or over the issue bar
		/// itself.
		/// </summary>
		private bool HasMouseCursor
		{
			get
			{
				return _Instance.ContainsCursor || _DocumentBarRect.Contains(Cursor.Position);
			}
		}

		#endregion
		#region Public Methods

		/// <summary>
		/// Calls RaiseMouseLeave on every container when the cursor enters the window body.
		/// </summary>
		public void InvalidateContainers()
		{
			foreach (DocumentBarIssueContainer container in _IssueContainers)
				container.RaiseMouseLeave();
		}
		/// <summary>
		/// Gets a value indicating whether the window contains the cursor.
		/// </summary>
		public bool ContainsCursor
		{
			get
			{
				Point p = Cursor.Position;

				p = this.PointToClient(p);

				return this.Region.IsVisible(p);
			}
		}
		/// <summary>
		/// Gets a collection of issues shown in a window.
		/// </summary>
		public static CodeIssue[] Issues
		{
			// Returns a copy of the current issues, or null when no window is open.
			get
			{
				if (_Instance != null && _Instance._Issues != null)
					return _Instance._Issues.ToArray();
				else
					return null;
			}
		}
		/// <summary>
		/// Gets a value indicating whether the pop-up window is valid.
		/// </summary>
		public bool IsValid
		{
			get { return !IsDisposed && !_IsClosing; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether the ViewPosition should be restored after applying a Fix.
		/// </summary>
		public static bool ShouldRestoreViewPosition
		{
			get { return _ShouldRestoreViewPosition; }
			set { _ShouldRestoreViewPosition = value; }
		}

		public static bool IsActive
		{
			get { return _Instance != null && _Instance.Visible; }
		}

		/// <summary>
		/// Hides the window without cleanup. FixLinkLabel calls this before applying a fix and then
		/// closes the window with HideWindow.
		/// </summary>
		internal static void MakeInvisible()
		{
			if (_Instance != null)
				_Instance.Visible = false;
		}

		/// <summary>
		/// Returns early if the editor lacks focus. Any current window is closed before the manager
		/// and text view are checked, so a call that shows nothing can still close the old window.
		/// The issues are copied because the constructor sorts its list.
		/// </summary>
		public static void ShowWindow(ICodeIssueManager manager, Point location, CodeIssue[] issues, bool doFadeIn)
		{
			if (!SolriNex.Editor.HasFocus)
				return;

			if (_Instance != null)
				CloseWindow();

			if (manager == null)
				return;

			TextView textView = manager.TextView;

			if (textView == null || textView.IsDisposed || textView.IsDisposing)
				return;

			_Instance = new DocumentBarZoomWindow(manager, location, new List<CodeIssue>(issues), doFadeIn);

			if (_Instance.IsValid)
				_Instance.Show();
		}
		/// <summary>
		/// ForceClosing closes at once. CloseIfNotActive closes only when the cursor is outside
		/// both the window and the bar. UseTimer leaves the decision to the timer tick. Any other
		/// value does nothing.
		/// </summary>
		public static void HideWindow(CloseHintMode mode)
		{
			if (_Instance == null)
				return;

			switch (mode)
			{
				case CloseHintMode.ForceClosing:
					CloseWindow();
					break;
				case CloseHintMode.CloseIfNotActive:
					if (!_Instance.HasMouseCursor)
						HideWindow(CloseHintMode.ForceClosing);
					break;
				case CloseHintMode.UseTimer:
					_Instance.StartClosing();
					break;
				default:
					break;
			}
		}

		#endregion

		#region Drawing Methods
		private void DrawContainersNarrowings(Graphics g)
		{
			// The first band starts one border offset below the band top, and each later band
			// starts two gap heights lower, which matches the band-height formula. With top 11,
			// border 4 and gap 5, the bands start at 15, 25 and 35.
			int yGapOffset = INT_WindowSecondNarrowingTop + INT_ContainerGapBorderOffset;

			for (int i = 0; i < this._IssueContainers.Count; i++)
			{
				DocumentBarIssueContainer container = _IssueContainers[i];
				GraphicsPath path = GetContainerNarrowingPath(container, yGapOffset);

				using (Brush brush = new SolidBrush(container.NarrowingColor))
				{
					g.FillPath(brush, path);
				}

				yGapOffset += INT_ContainerGapHeight * 2;

				DrawNarrowingBorder(g, path.PathPoints, container.NarrowingColor);
			}
		}
		/// <summary>
		/// Outlines the wedge by joining each path point to the one before it, in a colour darkened
		/// by 20 with anti-aliasing. The closing segment back to the first point is not drawn, so
		/// the edge against the container stays open. The old smoothing mode is restored even if
		/// drawing fails.
		/// </summary>
		private void DrawNarrowingBorder(Graphics g, PointF[] pathPoints, Color narrowingColor)
		{
			SmoothingMode oldMode = g.SmoothingMode;
			try
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;

				Color color = SolriNex.Color.AdjustBrightness(narrowingColor, -20);

				using (Pen pen = new Pen(color))
				{
					for (int i = 1; i < pathPoints.Length; i++)
					{
						g.DrawLine(pen, pathPoints[i], pathPoints[i - 1]);
					}
				}
			}
			finally
			{
				g.SmoothingMode = oldMode;
			}
		}
		/// <summary>
		/// The bottom edge starts at x=4 because DrawWindowBorderPixels shades x = 0 to 3 of that
		/// row.
		/// </summary>
		private void DrawWindowBorderLines(Graphics g)
		{
			using (Pen pen = new Pen(Color_WindowTopBorder))
			{
				g.DrawLine(pen, new Point(0, 0), new Point(this.Width, 0));
			}
			using (Pen pen = new Pen(Color_WindowLeftBorder))
			{
				g.DrawLine(pen, new Point(0, 0), new Point(0, this.Height));
			}
			using (Pen pen = new Pen(Color_WindowBottomBorder))
			{
				g.DrawLine(pen, new Point(4, this.Height - 1), new Point(this.Width, this.Height - 1));
			}

			DrawWindowBorderRegionLines(g);
		}
		private void DrawWindowBorderPixels(Graphics g)
		{
			using (Pen pen = new Pen(Color_WindowTopLeftPixel))
			{
				Point point = new Point(0, 0);
				g.DrawLine(pen, point, point);
			}
			using (Pen pen = new Pen(Color_WindowBottomLeftPixel0))
			{
				Point point0 = new Point(0, this.Height - 1);
				Point point1 = new Point(1, this.Height - 1);
				g.DrawLine(pen, point0, point1);
			}
			using (Pen pen = new Pen(Color_WindowBottomLeftPixel1))
			{
				Point point0 = new Point(1, this.Height - 1);
				Point point1 = new Point(2, this.Height - 1);
				g.DrawLine(pen, point0, point1);
			}
			using (Pen pen = new Pen(Color_WindowBottomLeftPixel2))
			{
				Point point0 = new Point(2, this.Height - 1);
				Point point1 = new Point(3, this.Height - 1);
				g.DrawLine(pen, point0, point1);
			}
			using (Pen pen = new Pen(Color_WindowBottomLeftPixel3))
			{
				Point point0 = new Point(3, this.Height - 1);
				Point point1 = new Point(4, this.Height - 1);
				g.DrawLine(pen, point0, point1);
			}
		}
		/// <summary>
		/// Path points 1 to 7 are the top-right corner, the upper slant end, the band top end, the
		/// tip, the band bottom end, the lower slant start and the bottom-right corner. Segments 2,
		/// 4, 5 and 7 are the diagonals and are drawn twice, the second time one pixel to the left,
		/// to thicken them. Segment 6, the band's bottom edge, is moved up one pixel. Segment 3 is
		/// drawn as it is.
		/// </summary>
		private void DrawWindowBorderRegionLines(Graphics g)
		{
			PointF[] points = _WindowPath.PathPoints;
			SmoothingMode oldMode = g.SmoothingMode;
			try
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;

				using (Pen pen = new Pen(Color_WindowTopBorder))
				{
					// Draw from second point to the second last point.
					for (int i = 2; i < points.Length - 1; i++)
					{
						PointF point0 = points[i];
						PointF point1 = points[i - 1];

						if (i == 2 || i == 4 || i == 5 || i == 7)
						{
							g.DrawLine(pen, point0, point1);

							point0.X -= 1;
							point1.X -= 1;
						}
						else if (i == 6)
						{
							point0.Y -= 1;
							point1.Y -= 1;
						}

						g.DrawLine(pen, point0, point1);
					}

				}
			}
			finally
			{
				g.SmoothingMode = oldMode;
			}
		}

		#endregion

		/// <summary>
		/// The wedges are painted first so that the border lines and pixels end up on top of them.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Graphics g = e.Graphics;

			DrawContainersNarrowings(g);
			DrawWindowBorderLines(g);
			DrawWindowBorderPixels(g);
		}

		void DocumentBarZoomWindow_MouseLeave(object sender, EventArgs e)
		{
			// Leaving the window does not close it at once. The timer gives the cursor a second to
			// come back.
			HideWindow(CloseHintMode.UseTimer);
		}
		void DocumentBarZoomWindow_MouseEnter(object sender, EventArgs e)
		{
			InvalidateContainers();
		}
		void EventNexus_TextViewDeactivated(TextViewEventArgs ea)
		{
			// Closes only if the cursor is outside both the window and the bar.
			HideWindow(CloseHintMode.CloseIfNotActive);
		}
		void EventNexus_VisualStudioDeactivated()
		{
			HideWindow(CloseHintMode.ForceClosing);
		}
		void EventNexus_EditorMouseEnter(EditorEventArgs ea)
		{
			HideWindow(CloseHintMode.UseTimer);
		}
		void EventNexus_EditorCharacterTyping(EditorCharacterTypingEventArgs ea)
		{
			// Typing in the editor closes the window at once.
			HideWindow(CloseHintMode.ForceClosing);
		}
		void ClosingTimer_Tick(object sender, EventArgs e)
		{
			// The timer fires once per request. If the cursor is still inside, the window stays
			// open until another UseTimer request.
			_ClosingTimer.Enabled = false;

			if (_Instance != null && !_Instance.HasMouseCursor)
				HideWindow(CloseHintMode.ForceClosing);
		}
	}
}
