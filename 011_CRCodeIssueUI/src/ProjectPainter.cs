/*
 * Builds and paints one project's segment of a solution-wide strip of file indicators. The
 * constructor keeps only compiled source files, rates each by its line count and sorts them. The
 * caller supplies a starting index, so the project's files occupy a contiguous global range from
 * StartingIndex to EndingIndex. GetFile turns a global index back into a source file. Paint places
 * the project bar and one indicator per file by multiplying global indices by the per-file pixel
 * width it is given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;
using SP = DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
  public class ProjectPainter {
    private List<File> _Files = new List<File>();
    private int _StartingIndex;
    private int _NumFiles;

    public ProjectPainter(int startingIndex, ProjectElement projectElement) {
      _ProjectElement = projectElement;
      _NumFiles = 0;
      _StartingIndex = startingIndex;
      SourceFile sourceFile;
      // Only files whose build action is Compile are kept, so other project items take no index
      // and no space in the strip.
      foreach(LanguageElement file in projectElement.AllFiles) {
        sourceFile = file as SourceFile;
        if (sourceFile != null && sourceFile.BuildAction == SourceFileBuildAction.Compile) {
          // Calculate the overal code issue summary for the file.
          CodeIssueType fileOverallCodeIssueType = GetIssueSummary(sourceFile);
          _Files.Add(new File(sourceFile, fileOverallCodeIssueType));
          _NumFiles++;
        }
      }
      // Sort the List by Filename
      _Files.Sort(new FileComparer());
    }

    /// <summary>
    /// For a project with no kept files this is StartingIndex minus one, so no index falls in its
    /// range.
    /// </summary>
    public int EndingIndex { get { return _StartingIndex + _Files.Count - 1; } }

    public List<File> Files { get { return _Files; } }
    public SourceFile GetFile(int fileIndex) {
      // Converts a solution-wide index to a position in this project's sorted list. With
      // StartingIndex 10, index 12 gives the third file, and any index outside the project returns
      // null.
      int calculatedIndex = fileIndex - _StartingIndex;
      if (calculatedIndex < 0 || calculatedIndex >= NumFiles)
        return null;
      return _Files[calculatedIndex].SourceFile;
    }

    /// <summary>
    /// Rates a file by line count alone: over 2000 lines is CriticalError, over 1000 is Error, over
    /// 500 is Warning, and anything else is None. So 1500 lines gives Error and exactly 500 gives
    /// None.
    /// </summary>
    private CodeIssueType GetIssueSummary(SourceFile fileNode) {
      if (fileNode == null)
        return CodeIssueType.None;
      if (fileNode.LinesCount > 2000)
        return CodeIssueType.CriticalError;
      if (fileNode.LinesCount > 1000)
        return CodeIssueType.Error;
      if (fileNode.LinesCount > 500)
        return CodeIssueType.Warning;
      return CodeIssueType.None;
    }

    public string Name { get { return _ProjectElement.Name; } }

    public int NumFiles { get { return _Files.Count; } }

    private ProjectElement _ProjectElement;
    public ProjectElement ProjectElement { get { return _ProjectElement; } }

    public int StartingIndex { get { return _StartingIndex; } }

    public void Paint(Graphics graphics, Rectangle rect, double fileWidth, bool isOdd) {
      if (fileWidth < 0)
        fileWidth = 0;
      Color odd = Color.FromArgb(199, 226, 249);
      Color oddBorder = Color.FromArgb(146, 195, 238);
      Color even = Color.FromArgb(149, 199, 243);
      Color evenBorder = Color.FromArgb(102, 169, 228);
      Color rightProjectEdge = Color.FromArgb(126, 183, 232);
      Color BackgroundColor;
      Color BorderColor;
      if (isOdd) {
        BackgroundColor = odd;
        BorderColor = even;
      } else {
        BackgroundColor = oddBorder;
        BorderColor = evenBorder;
      }
      Brush projectBrush = new SolidBrush(BackgroundColor);
      Pen projectPen = new Pen(BorderColor);
      // The width is rounded up and the start rounded down so adjacent bars touch. With 3 files at
      // 2.5 pixels each, starting at index 4, the bar spans x 10 to 18.
      int projectWidth = (int)Math.Ceiling(_NumFiles * fileWidth);
      double projectStartingX = _StartingIndex * fileWidth;
      int roundedProjectStartingX = (int)Math.Floor(projectStartingX);
      Rectangle projectRectangle = new Rectangle(roundedProjectStartingX, 6, projectWidth, 4);
      graphics.FillRectangle(projectBrush, projectRectangle);
      projectBrush.Dispose();
      int projectRight = roundedProjectStartingX + projectWidth;
      graphics.DrawLine(projectPen, roundedProjectStartingX, 6, projectRight, 6);
      // Paint Right Side of Project Bar:
      projectPen.Dispose();
      using (Pen projectEndPen = new Pen(rightProjectEdge)) {
        graphics.DrawLine(projectEndPen, projectRight, 6, projectRight, 10);
      }

      // Paint Issue Indicators:
      FilePainter filePainter = new FilePainter();
      {
        int indicatorHeight = 5;
        // Each indicator is at least one pixel wide even when files are narrower than a pixel. Its
        // x is computed from the unrounded project start, so rounding errors do not accumulate
        // along the strip.
        int indicatorWidth = (int)Math.Max(1, Math.Round(fileWidth));
        for (int i = 0; i < _Files.Count; i++) {
          int x = (int)Math.Round((i * fileWidth) + projectStartingX);
          Rectangle drawRectangle = new Rectangle(x, 0, indicatorWidth, indicatorHeight);
          filePainter.Paint(graphics, drawRectangle, _Files[i]);
        }
      }
    }
  }
}
