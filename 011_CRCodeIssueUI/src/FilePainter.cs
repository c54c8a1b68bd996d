/*
 * Draws small bars for files and code issues by cutting 5-pixel-high tiles out of sprite bitmaps
 * held by SolutionPainter. The target width, clamped to 2–5, picks the bitmap; a state picks the
 * tile column and the issue type picks the row. Bars wider than 5 pixels are stretched by keeping
 * the 2-pixel edges and repeating the middle column, at the same height or doubled by the scaled
 * variant. File bars in the file zoom window's list that are neither active nor under the mouse
 * are swapped for a shared light-blue bitmap.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.SolriNex.Core;

using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
	class FilePainter {
		/// <summary>
		/// This is the height of one sprite tile: sheet rows are this far apart, and both wide
		/// drawing paths draw exactly this many source rows.
		/// </summary>
		public const int FileHeight = 5;
		public static Bitmap HighlightImage;

		/// <summary>
		/// Maps an issue type to a sprite row. Error, AspSyntaxError and the first custom pair use
		/// row 0, the second pair row 1, RelevantSource row 2, the third pair row 3, Warning row 4
		/// and Hint row 5; any other type, Empty included, falls to row 0.
		/// </summary>
		int GeIssueTypeOffset(CodeIssueType issueType) {
			CodeIssueType type = issueType;
			switch (type) {
				case CodeIssueType.Error:
				case CodeIssueType.AspSyntaxError:
					return 0;
				case CodeIssueType.CustomError1:
				case CodeIssueType.CustomHint1:
					return 0;
				case CodeIssueType.CustomError2:
				case CodeIssueType.CustomHint2:
					return 1;
				case CodeIssueType.CustomError3:
				case CodeIssueType.CustomHint3:
					return 3;
				case CodeIssueType.Warning:
					return 4;
				case CodeIssueType.RelevantSource:
					return 2;
				case CodeIssueType.Hint:
					return 5;
				default:
					return 0;
			}
		}

		CodeIssueType GetCodeIssueType(File file) {
			if (file == null)
				return CodeIssueType.Empty;
			SourceFile sourceFile = file.SourceFile;
			if (!SolriNex.Issues.HasCachedCodeIssues(sourceFile))
				return CodeIssueType.Empty;
			// This also stores the worst cached type on the file.
			file.IssueType = SolriNex.Issues.GetWorst(sourceFile);
			return file.IssueType;
		}

		int GetFileIssueTypeOffset(File file) {
			CodeIssueType issueType = GetCodeIssueType(file);
			return GeIssueTypeOffset(issueType);
		}

		/// <summary>
		/// Picks the sprite column: 0 for the active file, 1 for the file under the mouse, and 2
		/// otherwise or whenever the IDE is inactive.
		/// </summary>
		int GetFileStateOffset(File file) {
			if (!SolriNex.IDE.IsActive)
				return 2;
			if (file.IsActive)
				return 0;
			if (MouseOverFile(file))
				return 1;
			return 2;
		}

		Bitmap GetImage(int imageWidth, int stateOffset, int issueTypeOffset, out Rectangle srcRect) {
			if (imageWidth < 2)
				imageWidth = 2;
			if (imageWidth > 5)
				imageWidth = 5;
			// Tiles are width apart across and 5 apart down. A 26-pixel bar clamps to 5, so column
			// 1 with Warning (row 4) takes tile (5, 20, 5, 5) from the 5-pixel sheet.
			srcRect = new Rectangle(imageWidth * stateOffset, FileHeight * issueTypeOffset, imageWidth, FileHeight);
			switch (imageWidth) {
				case 2:
					return SolutionPainter.FileImage2px;
				case 3:
					return SolutionPainter.FileImage3px;
				case 4:
					return SolutionPainter.FileImage4px;
			}
			return SolutionPainter.FileImage5px;
		}

		Bitmap GetIssueImage(int imageWidth, MouseState state, CodeIssueType issueType, out Rectangle srcRect) {
			int issueTypeOffset = GeIssueTypeOffset(issueType);
			// The MouseState value is used directly as the sprite column.
			return GetImage(imageWidth, (int)state, issueTypeOffset, out srcRect);
		}
		
		Bitmap GetFileImage(File file, int fileRectWidth, out Rectangle srcRect) {
			int stateOffset = GetFileStateOffset(file);
			int issueTypeOffset = GetFileIssueTypeOffset(file);
			return GetImage(fileRectWidth, stateOffset, issueTypeOffset, out srcRect);
		}

		void DrawWideImage(Graphics graphics, Bitmap image, Rectangle drawRect, Rectangle imageSrcRect) {
			Rectangle edgeDrawRect = drawRect;
			edgeDrawRect.Width = 2;
			Rectangle edgeSrcRect = imageSrcRect;
			edgeSrcRect.Width = 2;
			graphics.DrawImage(image, edgeDrawRect, edgeSrcRect, GraphicsUnit.Pixel);
			edgeDrawRect = drawRect;
			edgeDrawRect.X = edgeDrawRect.X + edgeDrawRect.Width - 2;
			edgeDrawRect.Width = 2;
			edgeSrcRect = imageSrcRect;
			edgeSrcRect.X = edgeSrcRect.X + edgeSrcRect.Width - 2;
			edgeSrcRect.Width = 2;
			graphics.DrawImage(image, edgeDrawRect, edgeSrcRect, GraphicsUnit.Pixel);
			int startX = drawRect.X + 2;
			// Middle lines take the tile's third column: for a 26-wide bar at x = 5, the edges
			// cover 5–6 and 29–30 and the lines run from 7 to 28 inclusive.
			int endX = (drawRect.X + drawRect.Width) - 2 - 1;
			int startY = drawRect.Y;
			for (int i = 0; i < FileHeight; i++) {
				Color pixel = image.GetPixel(imageSrcRect.X + 2, imageSrcRect.Y + i);
				using (Pen pen = new Pen(pixel)) {
					Point startPoint = new Point(startX, startY + i);
					Point endPoint = new Point(endX, startY + i);
					graphics.DrawLine(pen, startPoint, endPoint);
				}
			}
		}

		void DrawWideImageScaled(Graphics graphics, Bitmap image, Rectangle drawRect, Rectangle imageSrcRect) {
			int srcX = imageSrcRect.X;
			int srcY = imageSrcRect.Y;
			int x = drawRect.X;
			int y = drawRect.Y;
			int width = drawRect.Width;
			// Reads the whole 5-by-5 tile first; each pixel is then drawn as a 2-by-2 block,
			// giving a 10-pixel-tall bar.
			Color[,] colorArray = new Color[5, 5];
			for (int i = 0; i < 5; i++) {
				for (int j = 0; j < 5; j++) {
					Color pixel = image.GetPixel(srcX + i, srcY + j);
					colorArray[i, j] = pixel;
				}
			}
			for (int k = 0; k < 2; k++) {
				for (int m = 0; m < FileHeight; m++) {
					Rectangle rect = new Rectangle(x + (k * 2), y + (m * 2), 2, 2);
					using (Brush brush = new SolidBrush(colorArray[k, m])) {
						graphics.FillRectangle(brush, rect);
					}
				}
			}
			for (int n = 3; n < 5; n++) {
				for (int row = 0; row < FileHeight; row++) {
					// Columns 3 and 4 fill the last four target pixels, at x + width - 4 and x +
					// width - 2.
					Rectangle rightRect = new Rectangle((x + width) - 4 + ((n - 3) * 2), y + (row * 2), 2, 2);
					using (Brush rightBrush = new SolidBrush(colorArray[n, row])) {
						graphics.FillRectangle(rightBrush, rightRect);
					}
				}
			}
			for (int row = 0; row < FileHeight; row++) {
				// Column 2 spans the width - 8 pixels between the 4-pixel edges.
				Rectangle middleRect = new Rectangle(x + 4, y + (row * 2), width - (2 * 4), 2);
				using (Brush middleBrush = new SolidBrush(colorArray[2, row])) {
					graphics.FillRectangle(middleBrush, middleRect);
				}
			}
		}

		void DrawImage(Graphics graphics, Bitmap image, Rectangle drawRect, Rectangle sourceRect, bool scale) {
			if (graphics == null || image == null)
				return;
			int width = drawRect.Width;
			// A bar up to 5 pixels wide takes a whole tile and is drawn directly; only wider ones
			// need the edge-preserving stretch.
			if (width <= 5) {
				graphics.DrawImage(image, drawRect, sourceRect, GraphicsUnit.Pixel);
				return;
			}
			if (scale)
				DrawWideImageScaled(graphics, image, drawRect, sourceRect);
			else
				DrawWideImage(graphics, image, drawRect, sourceRect);
		}

		bool MouseOverFile(File file) {
			// A file matches by file name and by project name from SolutionPainter; an empty
			// project name under the mouse never matches.
			return file == null ? false : 
				file.FileName == SolutionPainter.FileNameUnderMouse && 
				file.SourceFile != null && 
				file.SourceFile.Project != null && 
				!SolriNex.StrUtil.IsNullOrEmpty(SolutionPainter.ProjectNameUnderMouse) && 
				file.SourceFile.Project.Name == SolutionPainter.ProjectNameUnderMouse;
		}
		
		public void Paint(Graphics graphics, Rectangle fileRect, File file) {
			Paint(graphics, fileRect, file, false);
		}

		public void Paint(Graphics graphics, Rectangle drawRect, File file, bool scale) {
			if (graphics == null || file == null)
				return;
			Rectangle rect;
			int drawRectWidth = drawRect.Width;
			Bitmap image = GetFileImage(file, drawRectWidth, out rect);
			if (!scale && FileZoomWindow.IsActive && FileZoomWindow.Instance != null) {
				System.Collections.Generic.List<File> files = FileZoomWindow.Instance.Files;
				if (files != null && files.Count > 0 && 
						files.Contains(file) && 
						!file.IsActive && 
						!MouseOverFile(file)) {
					// The highlight bitmap is made from the first image that needs it, remade
					// when a larger image needs it, and shared by all painters; it takes that
					// image's size, then is filled with light blue.
					if (HighlightImage == null || HighlightImage.Width < image.Width || HighlightImage.Height < image.Height) {
						HighlightImage = image.Clone() as Bitmap;
						using (Graphics gr = Graphics.FromImage(HighlightImage)) {
							gr.Clear(Color.LightBlue);
						}
					}
					image = HighlightImage;
				}
			}
			// rect was computed for the sprite image, and it still fits HighlightImage because
			// that bitmap is regrown whenever it is smaller than the image.
			DrawImage(graphics, image, drawRect, rect, scale);
		}

		public void Paint(Graphics graphics, Rectangle drawRect, CodeIssue issue, MouseState state) {
			if (graphics == null || issue == null)
				return;
			Rectangle rect;
			int drawRectWidth = drawRect.Width;
			Bitmap image = GetIssueImage(drawRectWidth, state, issue.Type, out rect);
			// Issue bars never take the highlight path and are never scaled.
			DrawImage(graphics, image, drawRect, rect, false);
		}
	}
}
