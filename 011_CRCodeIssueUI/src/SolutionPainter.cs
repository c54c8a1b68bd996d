/*
 * Keeps a solution-wide cache of project painters and uses it to draw the code issue strip and to
 * map mouse positions back to files or projects. A static constructor hooks solution, project and
 * item change events, and each handler only calls Invalidate to drop the cache. The next
 * PaintIssues call rebuilds the cache, recomputes the per-file pixel width from the strip width,
 * and paints each project in turn. GetElement relies on the width and cache left by the latest
 * paint, so it returns null until the strip has been painted after a change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.StructuralParser;

using EnvDTE;
using SP = DevExpress.SolriNex.StructuralParser;
using System.ComponentModel;

namespace CR_CodeIssueUI {
  public class SolutionPainter {
    /// <summary>
    /// Runs once before the class is first used, so the handlers and bitmaps are set up without an
    /// explicit initialization call; nothing here unsubscribes the handlers.
    /// </summary>
    static SolutionPainter() {
      EventNexus.DocumentRenamed += EventNexus_DocumentRenamed;
      EventNexus.ProjectAdded += EventNexus_ProjectAdded;
      EventNexus.ProjectItemAdded += EventNexus_ProjectItemAdded;
      EventNexus.ProjectItemRemoved += EventNexus_ProjectItemRemoved;
      EventNexus.ProjectItemRenamed += EventNexus_ProjectItemRenamed;
      EventNexus.ProjectRemoved += EventNexus_ProjectRemoved;
      EventNexus.ProjectRenamed += EventNexus_ProjectRenamed;
      EventNexus.SolutionConfigurationChanged += EventNexus_SolutionConfigurationChanged;
      EventNexus.SolutionItemAdded += EventNexus_SolutionItemAdded;
      EventNexus.SolutionItemRemoved += EventNexus_SolutionItemRemoved;
      EventNexus.SolutionItemRenamed += EventNexus_SolutionItemRenamed;
      EventNexus.SolutionOpened += EventNexus_SolutionOpened;
      EventNexus.AfterSolutionClosing += EventNexus_AfterSolutionClosing;
      LoadImages();
    }

    /// <summary>
    /// Pixels per file across the whole strip. PaintIssues sets it and GetElement reads it;
    /// Invalidate does not reset it.
    /// </summary>
    private static double _FileWidth;
    public static double FileWidth { get { return _FileWidth; } }

    private static List<ProjectPainter> _ProjectPainters;
    public static List<ProjectPainter> ProjectPainters { get { return _ProjectPainters; } }

    private static int _TotalFiles;

    [EditorBrowsable(EditorBrowsableState.Never)]
    private static Bitmap _FileImage2px;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static Bitmap FileImage2px { get { return _FileImage2px; } }
    private static Bitmap _FileImage3px;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static Bitmap FileImage3px { get { return _FileImage3px; } }
    private static Bitmap _FileImage4px;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static Bitmap FileImage4px { get { return _FileImage4px; } }
    private static Bitmap _FileImage5px;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static Bitmap FileImage5px { get { return _FileImage5px; } }

    /// <summary>
    /// Each bitmap is read from a resource in the assembly of CodeSmellEnginePlugIn. If one fails,
    /// the exception is logged, and that bitmap and any loaded after it stay null.
    /// </summary>
    private static void LoadImages() {
      // Note: To avoid a crash when running within the designer Task 116533,
      // we have to cache the images here.
      try {
        _FileImage2px = new Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FilePainter.2px.png");
        _FileImage3px = new Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FilePainter.3px.png");
        _FileImage4px = new Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FilePainter.4px.png");
        _FileImage5px = new Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FilePainter.5px.png");
      } catch (Exception ex) {
        Log.SendException("Could not load FilePainter images from CodeSmellEnginePlugIn.", ex);
      }
    }

    private static void EventNexus_AfterSolutionClosing() {
      Invalidate();
    }

    private static void EventNexus_SolutionOpened() {
      Invalidate();
    }

    private static void EventNexus_SolutionItemRenamed(ProjectItem projectItem, string oldName) {
      Invalidate();
    }

    private static void EventNexus_SolutionItemRemoved(ProjectItem projectItem) {
      Invalidate();
    }

    private static void EventNexus_SolutionItemAdded(ProjectItem projectItem) {
      Invalidate();
    }

    private static void EventNexus_SolutionConfigurationChanged(SolutionConfigurationChangedEventArgs ea) {
      Invalidate();
    }

    private static void EventNexus_ProjectRenamed(Project project, string oldName) {
      Invalidate();
    }

    private static void EventNexus_ProjectRemoved(Project project) {
      Invalidate();
    }

    private static void EventNexus_ProjectItemRenamed(ProjectItem projectItem, string oldName) {
      Invalidate();
    }

    private static void EventNexus_ProjectItemRemoved(ProjectItem projectItem) {
      Invalidate();
    }

    private static void EventNexus_ProjectItemAdded(ProjectItem projectItem) {
      Invalidate();
    }

    private static void EventNexus_ProjectAdded(Project project) {
      Invalidate();
    }

    private static void EventNexus_DocumentRenamed(DocumentRenamedEventArgs ea) {
      Invalidate();
    }

    /// <summary>
    /// Gives projects consecutive index ranges in solution order: projects with 3, 0 and 5 files
    /// start at 0, 3 and 3, and the total is 8. The list is replaced by an empty one before the
    /// null check. So with no active solution the cache is still non-null and is not rebuilt until
    /// the next Invalidate.
    /// </summary>
    private static void RebuildProjectPainters() {
      _ProjectPainters = new List<ProjectPainter>();
      SolutionElement solutionElement = SolriNex.Source.ActiveSolution;
      if (solutionElement == null)
        return;
      int fileIndex = 0;
      ProjectPainter newProjectPainter;
      foreach (ProjectElement projectElement in solutionElement.AllProjects) {
        newProjectPainter = new ProjectPainter(fileIndex, projectElement);
        _ProjectPainters.Add(newProjectPainter);
        fileIndex += newProjectPainter.NumFiles;
      }
      _TotalFiles = fileIndex;
    }

    /// <summary>
    /// A linear scan over the ranges. A project with no files has EndingIndex below StartingIndex
    /// and is never matched.
    /// </summary>
    private static ProjectPainter GetProjectPainter(int fileIndex) {
      if (_ProjectPainters == null)
        return null;
      foreach (ProjectPainter projectPainter in _ProjectPainters) {
        if (fileIndex >= projectPainter.StartingIndex && fileIndex <= projectPainter.EndingIndex)
          return projectPainter;
      }
      return null;
    }

    /// <summary>
    /// The next PaintIssues sees the null list and rebuilds it from the current solution; the
    /// highlight image held by FilePainter is cleared as well.
    /// </summary>
    private static void Invalidate() {
      _TotalFiles = 0;
      _ProjectPainters = null;
      FilePainter.HighlightImage = null;
    }

    public static LanguageElement GetElement(int X, int Y) {
      if (_FileWidth == 0)
        return null;
      // With 2.5 pixels per file, X 11 gives index 4. Positions past the last file find no project
      // and return null.
      int fileIndex = (int)(Math.Floor((double)X / _FileWidth));
      ProjectPainter projectPainter = GetProjectPainter(fileIndex);
      if (projectPainter == null)
        return null;
      // Rows with Y above 6 fall on the project bar drawn by ProjectPainter.Paint, so they select
      // the project. Rows 0 to 6 cover the file indicators and select a file.
      if (Y > 6)
        return projectPainter.ProjectElement;
      else
        return projectPainter.GetFile(fileIndex);
    }

    public static void PaintIssues(Graphics graphics, TextView textView, Rectangle rect) {
      // The background is filled before the empty check, so the margin is cleared even when there
      // is nothing to draw.
      Color backgroundColor = SolriNex.VSSettings.IndicatorMargin.BackgroundColor;
      using (SolidBrush backgroundBrush = new SolidBrush(backgroundColor))
        graphics.FillRectangle(backgroundBrush, rect);
      if (_ProjectPainters == null)
        RebuildProjectPainters();
      if (_TotalFiles <= 0)
        return;
      // Files share the strip width evenly; 400 pixels and 160 files give 2.5 pixels each, so
      // large solutions get fractional widths.
      _FileWidth = (double)rect.Width / _TotalFiles;

      // Draw them all.
      bool isOdd = false;
      foreach (ProjectPainter projectPainter in _ProjectPainters) {
        projectPainter.Paint(graphics, rect, _FileWidth, isOdd);
        isOdd = !isOdd;
      }
    }

    private static string _FileNameUnderMouse;
    public static string FileNameUnderMouse { 
      get { 
        return _FileNameUnderMouse;
      } 
      // Both setters only store a changed value; nothing else here reacts to the change.
      set { 
        if (_FileNameUnderMouse == value)
          return;
        _FileNameUnderMouse = value;
      } 
    }

    private static string _ProjectNameUnderMouse;
    public static string ProjectNameUnderMouse {
      get {
        return _ProjectNameUnderMouse;

      } set {
        if (_ProjectNameUnderMouse == value) 
          return;
        _ProjectNameUnderMouse = value;
      }
    }
  }
}
