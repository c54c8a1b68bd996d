/*
 * Shows a borderless popup form that summarizes one source file. It has a header with the file
 * name and an icon chosen by the file's extension, and a body listing byte, line, type and issue
 * counts. ShowHint keeps a single static instance, and on each call it refills the data and reruns
 * sizing, placement, shaping and shadow setup. HideHint only makes the form invisible so it can be
 * reused. A second FileHint built with isShadow set acts as a dark translucent copy behind the
 * hint and skips all data and layout work.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;

using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
	internal class FileHint : MessageHintBase {
		private System.Drawing.Color HeaderBorderColor
			= System.Drawing.Color.FromArgb(100, System.Drawing.Color.Gray);
		private System.Drawing.Color HeaderBackColor
			= System.Drawing.Color.FromArgb(221, 221, 221);
		private System.Drawing.Color HeaderTextColor
			= System.Drawing.Color.Gray;
		private System.Drawing.Color MetricNameColor
			= System.Drawing.Color.FromArgb(170, System.Drawing.Color.Navy);
		private System.Drawing.Color MetricValueColor
			= System.Drawing.Color.Navy;

		private const string FontHeaderName = "Arial";
		private const string FontMetricName = "Arial";
		private const float FontHeaderSize = 9f;
		private const float FontMetricSize = 8f;

		private const int HeaderWidth = 180;
		private const int HeaderHeight = 24;
		private const int MetricXOffset = 16;
		private const int MetricYOffset = 3;

		private const int IconXOffset = 4;
		private const int IconSize = 11;

		private const int IconFileXOffset = 1;
		private const int IconFileSize = 16;

		/// <summary>
		/// Minimum form height; InitHintSize only grows it when the metric rows need more room.
		/// </summary>
		private const int HintHeight = 100;
		/// <summary>
		/// Size of the diagonal cut at the top right corner, used by the region shape and by the
		/// header border so the top line stops where the cut begins.
		/// </summary>
		private const int CornerSize = 17;
		/// <summary>
		/// Extra gap left between the hint's bottom and a given start point.
		/// </summary>
		private const int ShadowWidth = 4;

		private string _FileName;
		private FileMetricCollection _FileMetrics;

		/// <summary>
		/// Shadow form of a non-shadow hint, created once by InitHintShadows and closed in
		/// CleanUpHint.
		/// </summary>
		private FileHint _HintShadow;
		private bool _IsShadow;
		/// <summary>
		/// Anchor set by InitHintProperties; a Y of zero or less means the hint is placed relative
		/// to the cursor instead.
		/// </summary>
		private Point _StartPoint;

		public FileHint(SourceFile file) : this(file, Point.Empty) { }
		public FileHint(SourceFile file, Point startPoint) : this(file, startPoint, false)	{ }

		/// <summary>
		/// The one hint reused by ShowHint and HideHint across calls.
		/// </summary>
		private static FileHint _FileHint;
		/// <summary>
		/// Header bitmap loaded from resources by the first constructor and shared by every later
		/// instance.
		/// </summary>
		private static Bitmap _HeaderImage;

		private System.Windows.Forms.Panel pnlHeader;
		private System.Windows.Forms.Panel pnlBody;

		#region Constructors --------------------------------------------------------------------------

		private FileHint(SourceFile file, Point startPoint, bool isShadow) {
			// The panels must exist before the Init steps size the form and before shadow setup
			// hides them.
			InitializeComponent();

			if (_HeaderImage == null) {
				_HeaderImage = new Bitmap(typeof(CodeSmellEnginePlugIn), "Resources.FileHintHeader240.bmp");
			}

			// Set before InitHintInfo so a shadow, built with a null file, skips data and layout
			// work.
			IsShadow = isShadow;

			InitHintInfo(file);

			InitHintProperties(startPoint);
		}
		private void InitializeComponent() {
			this.pnlBody = new System.Windows.Forms.Panel();
			this.pnlHeader = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// pnlBody
			// 
			this.pnlBody.BackColor = System.Drawing.Color.White;
			this.pnlBody.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlBody.Location = new System.Drawing.Point(0, 24);
			this.pnlBody.Name = "pnlBody";
			this.pnlBody.Size = new System.Drawing.Size(180, 76);
			this.pnlBody.TabIndex = 1;
			this.pnlBody.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlBody_Paint);
			// 
			// pnlHeader
			// 
			this.pnlHeader.BackColor = System.Drawing.Color.White;
			this.pnlHeader.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlHeader.Location = new System.Drawing.Point(0, 0);
			this.pnlHeader.Name = "pnlHeader";
			this.pnlHeader.Size = new System.Drawing.Size(180, 24);
			this.pnlHeader.TabIndex = 0;
			this.pnlHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlHeader_Paint);
			// 
			// FileHint
			// 
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.ClientSize = new System.Drawing.Size(180, 100);
			this.Controls.Add(this.pnlBody);
			this.Controls.Add(this.pnlHeader);
			this.DisplayTime = 10000;
			this.DoubleBuffered = true;
			this.FadeIn = false;
			this.FadeOut = false;
			this.HasBorder = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FileHint";
			this.ShadowSize = 1;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FileHint_FormClosing);
			this.ResumeLayout(false);

		}

		#endregion Constructors -----------------------------------------------------------------------

		/// <summary>
		/// Runs on FormClosing: drops the data, detaches this form from its owner, then detaches
		/// the shadow from its own owner and closes it.
		/// </summary>
		private void CleanUpHint() {
			_FileName = null;
			_FileMetrics = null;

			if (Owner != null) {
				Owner.RemoveOwnedForm(this);
				Owner = null;
			}

			if (_HintShadow != null) {
				if (_HintShadow.Owner != null) {
					_HintShadow.Owner.RemoveOwnedForm(_HintShadow);
					_HintShadow.Owner = null;
				}
				_HintShadow.Close();
				_HintShadow = null;
			}
		}
		/// <summary>
		/// Counts cached issues by type, with FutureError counted as a hint and other types
		/// ignored; a null cache leaves all three counts at zero.
		/// </summary>
		private void GetFileIssuesCount(SourceFile file, out int errors, out int warnings, out int hints) {
			errors = 0;
			warnings = 0;
			hints = 0;

			IEnumerable<CodeIssue> issues = SolriNex.Issues.GetCachedCodeIssues(file);
			if (issues == null) {
				return;
			}

			foreach (CodeIssue issue in issues) {
				switch (issue.Type) {
					case CodeIssueType.FutureError:
						++hints;
						break;
					case CodeIssueType.Warning:
						++warnings;
						break;
					case CodeIssueType.Error:
						++errors;
						break;
				}
			}
		}
		/// <summary>
		/// Returns zero for a null file or for a name that is not an existing path on disk;
		/// otherwise returns the parsed line count.
		/// </summary>
		private long GetFileLinesCount(SourceFile file) {
			if (file == null) {
				return 0;
			}

			bool exists = System.IO.File.Exists(file.Name);
			if (!exists) {
				return 0;
			}

			return file.LinesCount;
		}
		/// <summary>
		/// Any failure, such as an empty or invalid path or a missing file when Length is read,
		/// yields zero instead of an exception.
		/// </summary>
		private long GetFileSize(string fileName) {
			try {
				FileInfo fileInfo = new FileInfo(fileName);
				return fileInfo.Length;
			}
			catch {
				return 0;
			}
		}
		private int GetFileTypesCount(SourceFile file) {
			int typesCount = 0;

			// Counts every element the enumerator yields under the type filter.
			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(file, ElementFilters.Type);
			foreach (IElement element in elements) {
				typesCount++;
			}

			return typesCount;
		}
		/// <summary>
		/// Places the hint above the start point, or 10 pixels above the cursor when no start point
		/// was given, then flips it left if it would pass the right edge of the cursor's screen
		/// working area. Example: cursor X 1800, width 180 and working area right 1920 give a right
		/// edge of 1980, so X becomes 1800 - 181 = 1619.
		/// </summary>
		private void InitHintLocation(FileHint hint) {
			if (hint.IsShadow) {
				return;
			}

			Point currentPoint = Cursor.Position;
			Point hintPoint = currentPoint;

			if (_StartPoint.Y > 0) {
				hintPoint.Y = _StartPoint.Y - hint.Height - ShadowWidth;
				hintPoint.X = _StartPoint.X;
			}
			else {
				hintPoint.Offset(0, -hint.Height - 10);
			}

			int hintRight = hintPoint.X + hint.Width;

			Rectangle progRect = Screen.GetWorkingArea(currentPoint);
			if (hintRight > progRect.Right) {
				hintPoint.Offset(-(hint.Width + 1), 0);
			}

			hint.Location = hintPoint;
		}
		private void InitHintShadows(FileHint hint) {
			if (hint.IsShadow) {
				return;
			}

			// The shadow owns the hint, and owned forms stay in front of their owner, so the hint
			// draws above its shadow.
			if (HintShadow == null) {
				HintShadow = new FileHint(null, _StartPoint, true);
				hint.Owner = HintShadow;
			}

			// Runs on every call, so a reused hint's shadow follows its new location, size and
			// shape.
			InitShadowProperties(hint);

			HintShadow.Show();
		}
		private void InitShadowProperties(FileHint hint) {
			if (HintShadow == null) {
				return;
			}

			HintShadow.StartPosition = FormStartPosition.Manual;
			// Offset 4 pixels right and down so only a thin dark edge shows past the hint.
			HintShadow.Location = new Point(hint.Location.X + 4, hint.Location.Y + 4);

			HintShadow.pnlHeader.Visible = false;
			HintShadow.pnlBody.Visible = false;

			HintShadow.Width = hint.Width;
			HintShadow.Height = hint.Height;
			HintShadow.BackColor = System.Drawing.Color.DarkGray;
			// Copies the hint's current region, so InitHintShape must already have run.
			HintShadow.Region = new System.Drawing.Region(hint.Region.GetRegionData());
			HintShadow.Opacity = 0.6;
		}
		/// <summary>
		/// Clips the form to a five-point polygon whose top right corner is cut diagonally; with
		/// width 180 the cut runs from (164, 0) to (180, 17).
		/// </summary>
		private void InitHintShape(FileHint hint) {
			if (hint.IsShadow) {
				return;
			}

			// Create the Graphics path with the top right corner cut off
			GraphicsPath graphicsPath = new GraphicsPath();
			Point[] path = new Point[5];
			// Top left corner of the form
			path[0] = new Point(0, 0);
			// Top edge, up to the start of the cut corner
			path[1] = new Point(hint.Width - CornerSize + 1, 0);
			// Diagonally down to the right edge
			path[2] = new Point(hint.Width, CornerSize);
			// Lower right corner of the form
			path[3] = new Point(hint.Width, hint.Height);
			// Lower left corner of the form
			path[4] = new Point(0, hint.Height);

			graphicsPath.AddLines(path);
			hint.Region = new Region(graphicsPath);
		}
		/// <summary>
		/// Width is the larger of 180 and the caption width plus 52 pixels for icon and padding;
		/// height is the larger of 100 and the header plus one row per metric. Example: six metrics
		/// measuring 14 pixels high give 24 + 17 * 6 + 3 = 129.
		/// </summary>
		private void InitHintSize(FileHint hint) {
			if (hint.IsShadow) {
				return;
			}

			int hintWidth = HeaderWidth;
			int hintHeight = HintHeight;

			Graphics g = hint.CreateGraphics();

			using (Font nameFont = new Font(FontHeaderName, FontHeaderSize)) {
				SizeF nameSizeF = g.MeasureString(hint.FileName, nameFont);
				int nameSizeWidth = 17 + IconFileXOffset + (int)nameSizeF.Width + 34;
				if (nameSizeWidth > hintWidth) {
					hintWidth = nameSizeWidth;
				}
			}

			if (hint.FileMetrics.Count > 0) {
				// Only the first metric's name is measured, and its height stands in for every
				// row.
				string longestMetricName = hint.FileMetrics[0].Name;
				using (Font metricFont = new Font(FontMetricName, FontMetricSize)) {
					SizeF metricSizeF = g.MeasureString(longestMetricName, metricFont);
					int maxHintHeight = HeaderHeight
						 + (((int)metricSizeF.Height + MetricYOffset) * hint.FileMetrics.Count)
						 + MetricYOffset;

					// Grow the hint if necessary.
					if (maxHintHeight > hintHeight) {
						hintHeight = maxHintHeight;
					}
				}
			}

			g.Dispose();
			hint.Size = new Size(hintWidth, hintHeight);
		}

		#region Drawing -------------------------------------------------------------------------------

		/// <summary>
		/// Fills the header light gray, then copies the rightmost 24-pixel square of the header
		/// bitmap onto the right end of the header, where the corner is cut.
		/// </summary>
		private void DrawHeaderBackground(Graphics g) {
			if (_HeaderImage == null) {
				return;
			}

			int cornerSize = HeaderHeight;

			using (Brush brush = new SolidBrush(System.Drawing.Color.FromArgb(241, 241, 241))) {
				g.FillRectangle(brush, pnlHeader.Bounds);
			}

			Rectangle destRect = new Rectangle(pnlHeader.Width - cornerSize, 1,
																cornerSize, cornerSize);
			Rectangle sourceRect = new Rectangle(_HeaderImage.Width - cornerSize, 1,
																cornerSize, cornerSize);
			g.DrawImage(_HeaderImage, destRect, sourceRect, GraphicsUnit.Pixel);
		}
		private void DrawHeaderBorder(Graphics g) {
			using (Pen headerBorder = new Pen(HeaderBorderColor)) {
				int x1 = 0;
				// Stops where the diagonal cut begins, matching the shape's second point; the
				// diagonal and the right side get no line.
				int x2 = pnlHeader.Width - CornerSize + 1;
				int x3 = 0;
				int x4 = pnlHeader.Height;

				// Header title border.
				g.DrawLine(headerBorder, x1, x3, x2, x3); // top
				g.DrawLine(headerBorder, x1, x3, x1, x4); // left
			}
		}
		private void DrawHeaderCaption(Graphics g) {
			using (Font nameFont = new Font(FontHeaderName, FontHeaderSize, FontStyle.Bold)) {
				using (Brush nameBrush = new SolidBrush(HeaderTextColor)) {
					StringFormat nameFormat = new StringFormat();
					nameFormat.Alignment = StringAlignment.Center;
					nameFormat.LineAlignment = StringAlignment.Center;
					nameFormat.Trimming = StringTrimming.None;

					g.DrawString(FileName, nameFont, nameBrush, pnlHeader.ClientRectangle, nameFormat);
				}
			}
		}
		private void DrawHeaderIcon(Graphics g) {
			DrawHeaderIcon(g, Path.GetExtension(FileName));
		}
		/// <summary>
		/// Looks up an embedded icon named from the extension, so Foo.cs asks for Resources.cs.ico
		/// next to CodeSmellEnginePlugIn's namespace. A missing resource falls back once to the
		/// .unknown icon, and the check on iconPath stops the recursion if that is missing too.
		/// Errors are logged and leave the header without an icon.
		/// </summary>
		private void DrawHeaderIcon(Graphics g, string iconPath) {
			try {
				string resourceName = string.Format("Resources{0}.ico", iconPath);

				Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(CodeSmellEnginePlugIn), resourceName);
				if (resourceStream != null) {
					using (Icon icon = new Icon(resourceStream)) {
						Rectangle iconRect = new Rectangle(IconFileXOffset + 3, 4, IconFileSize, IconFileSize);
						g.DrawImage(icon.ToBitmap(), iconRect);
					}
				}
				else {
					if (iconPath != ".unknown") {
						DrawHeaderIcon(g, ".unknown");
					}
				}
			}
			catch (Exception ex) {
				DevExpress.SolriNex.Diagnostics.General.Log.SendException(ex);
			}
		}
		private void DrawMetricsBorder(Graphics g) {
			using (Pen border = new Pen(HeaderBackColor)) {
				int x1 = 0 ;
				int x2 = pnlBody.Width - 1;
				int x3 = 0;
				int x4 = pnlBody.Height - 1;

				g.DrawLine(border, x1, x3, x1, x4); // left
				g.DrawLine(border, x1, x4, x2, x4); // bottom
				g.DrawLine(border, x2, x3, x2, x4); // right
			}
		}
		private void DrawMetricsIcon(Graphics g, int metricYPoint, FileMetric metric) {
			if (!string.IsNullOrEmpty(metric.IconPath)) {
				try {
					// A resource that fails to load is ignored, so that row has no icon; Bytes,
					// Lines and Types have no icon path and skip this step.
					using (Bitmap iconImage = new Bitmap(typeof(CodeSmellEnginePlugIn), metric.IconPath)) {
						Rectangle iconRect = new Rectangle(IconXOffset, metricYPoint + 1, IconSize, IconSize);
						g.DrawImage(iconImage, iconRect);
					}
				}
				catch { }
			}
		}
		/// <summary>
		/// Draws each metric as an italic name with a colon at x 16, its value right after the
		/// measured name, and its icon at the left. Rows start 3 pixels down and step by the name
		/// height plus 3.
		/// </summary>
		private void DrawMetricsInfo(Graphics g) {
			int metricYPoint = MetricYOffset;
			using (Font metricFont = new Font(FontMetricName, FontMetricSize, FontStyle.Italic)) {
				using (Brush metricNameBrush = new SolidBrush(MetricNameColor)) {
					using (Brush metricValueBrush = new SolidBrush(MetricValueColor)) {
						foreach (FileMetric fileMetric in FileMetrics) {
							string metricName = fileMetric.Name + ":";
							PointF metricPoint = new PointF(MetricXOffset, metricYPoint);
							g.DrawString(metricName, metricFont, metricNameBrush, metricPoint);

							SizeF metricNameSize = g.MeasureString(metricName, metricFont);

							string metricValue = fileMetric.Value;
							PointF valuePoint = new PointF(MetricXOffset + metricNameSize.Width, metricYPoint);
							g.DrawString(metricValue, metricFont, metricValueBrush, valuePoint);

							DrawMetricsIcon(g, metricYPoint, fileMetric);

							metricYPoint += (int)metricNameSize.Height + MetricYOffset;
						}
					}
				}
			}
		}

		#endregion Drawing ----------------------------------------------------------------------------

		#region Initialization ------------------------------------------------------------------------

		/// <summary>
		/// Returns early for shadows and for a null file. FileName keeps only the name part for
		/// display, while the full path is used for the byte count. The six metrics are added in a
		/// fixed order, and only the issue counts carry icons.
		/// </summary>
		public void InitHintInfo(SourceFile file) {
			if (IsShadow) {
				return;
			}

			SourceFile sourceFile = file;
			if (sourceFile == null) {
				return;
			}

			string fileName = sourceFile.Name;

			FileName = Path.GetFileName(fileName);

			int errors;
			int warnings;
			int hints;
			GetFileIssuesCount(sourceFile, out errors, out warnings, out hints);

			FileMetricCollection metrics = new FileMetricCollection();
			metrics.Add(new FileMetric("Bytes", GetFileSize(fileName)));
			metrics.Add(new FileMetric("Lines", GetFileLinesCount(sourceFile)));
			metrics.Add(new FileMetric("Types", GetFileTypesCount(sourceFile)));
			metrics.Add(new FileMetric("Errors", errors, HintingHelper.FileHasErrorsImage));
			metrics.Add(new FileMetric("Warnings", warnings, HintingHelper.FileHasWarningsImage));
			metrics.Add(new FileMetric("Hints", hints, HintingHelper.FileHasHintsImage));

			FileMetrics = metrics;
		}
		/// <summary>
		/// Order matters: size comes first because location and shape read Width and Height, and
		/// shape must come before the shadow, which copies the region.
		/// </summary>
		public void InitHintProperties(Point startPoint) {
			_StartPoint = startPoint;
			InitHintSize(this);
			InitHintLocation(this);
			InitHintShape(this);
			InitHintShadows(this);
		}

		#endregion Initialization ---------------------------------------------------------------------

		#region Interface -----------------------------------------------------------------------------

		/// <summary>
		/// Creates the single hint on first use; later calls refill the same form with the new file
		/// and position before showing it.
		/// </summary>
		public static void ShowHint(SourceFile file, Point startPoint) {
			if (_FileHint == null) {
				_FileHint = new FileHint(file, startPoint);
			}
			else {
				_FileHint.InitHintInfo(file);
				_FileHint.InitHintProperties(startPoint);
			}
 
			_FileHint.Show();
		}
		/// <summary>
		/// Hides rather than closes, so FormClosing cleanup does not run and ShowHint can reuse the
		/// form and its shadow.
		/// </summary>
		public static void HideHint() {
			if (_FileHint != null) {
				_FileHint.Visible = false;
				if (_FileHint.HintShadow != null) {
					_FileHint.HintShadow.Visible = false;
				}
			}
		}
		#endregion Interface --------------------------------------------------------------------------

		public FileMetricCollection FileMetrics {
			get {
				// Lazily supplies an empty collection so sizing and drawing never see null.
				if (_FileMetrics == null) {
					_FileMetrics = new FileMetricCollection();
				}
				return _FileMetrics;
			}
			set {
				_FileMetrics = value;
			}
		}
		public string FileName {
			get {
				// A null name reads as an empty string.
				if (_FileName == null) {
					_FileName = string.Empty;
				}
				return _FileName;
			}
			set {
				_FileName = value;
			}
		}
		public FileHint HintShadow {
			get {
				return _HintShadow;
			}
			set {
				_HintShadow = value;
			}
		}
		public bool IsShadow {
			get {
				return _IsShadow;
			}
			set {
				_IsShadow = value;
			}
		}
		/// <summary>
		/// The background is drawn first so the caption, icon and border are painted over it.
		/// </summary>
		private void pnlHeader_Paint(object sender, PaintEventArgs e) {
			Graphics g = e.Graphics;
			DrawHeaderBackground(g);
			DrawHeaderCaption(g);
			DrawHeaderIcon(g);
			DrawHeaderBorder(g);
		}
		private void pnlBody_Paint(object sender, PaintEventArgs e) {
			Graphics g = e.Graphics;
			DrawMetricsInfo(g);
			DrawMetricsBorder(g);
		}
		private void FileHint_FormClosing(object sender, FormClosingEventArgs e) {
			CleanUpHint();
		}
	}
}
