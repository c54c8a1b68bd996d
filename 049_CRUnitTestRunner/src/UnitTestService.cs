/*
 * Finds unit tests in the open solution, draws status icons (tiles) beside test methods, classes
 * and namespaces in the editor, and runs or debugs chosen tests in an external runner process that
 * reports back over a remoting channel. IDE events feed files and parse results into a background
 * searcher, whose ScopeChecked callbacks replace entries in the shared test collection.
 * SearchFinished returns the state to ServiceReady. Execute and Debug first build the affected
 * projects, then group the tests by project and start CR_ExtUnitTestRunner.exe with the channel
 * name. The runner's callbacks arrive on other threads and are posted to the captured main-thread
 * context before events are raised. InitializePlugIn must run first.
 */
extern alias Shell;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.ComponentModel;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core.Testing;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common.Processing;
using DevExpress.ZenmeRix.Controls;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.SolriNex.UserControls;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix;
using DevExpress.SolriNex.Interop;
using Action = DevExpress.SolriNex.Core.Action;
using Document = DevExpress.SolriNex.Core.Document;
using Process = System.Diagnostics.Process;
using TextDocument = DevExpress.SolriNex.Core.TextDocument;
using Thread = System.Threading.Thread;
using VisualizerType = DevExpress.SolriNex.Common.Processing.VisualizerType;

namespace CR_UnitTestRunner
{
  /// <summary>
  /// Acts as the plug-in, the engine registered with SolriNex.Interfaces, the listener assigned to
  /// TestMethod.Listener, and the owner of the test collection. The external runner drives it back
  /// through the remote interface region.
  /// </summary>
  public class UnitTestService : StandardPlugIn, IUnitTestServiceEngine, IUnitTestExecuteListener, ITestListListener
  {
    /// <summary>
    /// Side of a square tile icon in pixels. GetImageRect uses it both to shift the icon left of
    /// the range end and to size the icon rectangle.
    /// </summary>
    const int INT_ImageWidth = 16;
    const int INT_ImageTextBorder = 0;

    #region Public fields

    /// <summary>
    /// Set by InitializePlugIn. The constructor checks it, so a second instance created after the
    /// first skips creating its components.
    /// </summary>
    public static UnitTestService Instance;

    #endregion

    #region Private fields

    #region Components

    private IContainer components;
    private ImageList imgList;
    private ContextMenuStrip ctxTileMenu;
    private ToolStripMenuItem ctxTileRunItem;
    private BigFeedback bfBuildFailed;

    #endregion

    #region Tests

    /// <summary>
    /// Created lazily by InternalTests. Searcher callbacks, paint handlers and run requests all
    /// read and replace entries in this one collection.
    /// </summary>
    private TestMethodCollection _Tests;
    /// <summary>
    /// The icon under the last mouse-down. The tile context menu handlers and GetElementAtTile
    /// resolve their target from it.
    /// </summary>
    private TileIcon _ActiveTile;

    #endregion

    #region Options

    private UnitTestServiceOptions _Options;

    #endregion

    #region Tests searcher

    private TestsBackgroundSearcher _TestsSearcher;
    private IProgressVisualizer _ProgressVisualizer;

    #endregion

    #region Remoting

    /// <summary>
    /// Captured on the thread that runs InitializePlugIn. Every event raised from a runner or
    /// searcher callback is posted or sent through it.
    /// </summary>
    private SynchronizationContext _MainThreadContext;

    #endregion
    /// <summary>
    /// Moves between ServiceReady, Building (during a build), AnalysingSolution (while a project is
    /// being searched) and Running (after a runner starts). Execute and Debug refuse to start
    /// unless it is ServiceReady.
    /// </summary>
    private TestServiceState _ServiceState;
    private string _ChannelName;
    private IChannel _Channel;

    /// <summary>
    /// The tests of the current or last run, keyed by project name. The runner fetches it through
    /// GetTestsForDebug, and RepeatLastTests reuses it after the run.
    /// </summary>
    private Dictionary<string, TestMethodCollection> _TestsForRun;
    /// <summary>
    /// Maps a file path to the last-access time recorded when the searcher finished that file.
    /// FileChanged compares against it to decide whether a reparse needs a new search.
    /// </summary>
    private Hashtable _FileDates;

    /// <summary>
    /// Count of tests reported finished in the current run. OnTestExecuted divides it by
    /// _TotalTestCount to get the percentage.
    /// </summary>
    private int _TestsRunned;
    private int _TotalTestCount;

    private Process _TestRunnerProcess;

    /// <summary>
    /// Set when SolutionParsed fires. Until then, AfterParse only searches files that are open, and
    /// painting tiles is skipped.
    /// </summary>
    private bool _SolutionParsed;
    private bool _SolutionTestsSearched;
    /// <summary>
    /// Requests a full solution search. It is honoured as soon as the solution is parsed or a run
    /// finishes.
    /// </summary>
    private bool _NeedSearchAllTests;

    /// <summary>
    /// Names of projects whose files were already queued. A project is searched once, until
    /// StopProccessing clears the list.
    /// </summary>
    private List<string> _ProjectTestsSearched;
    /// <summary>
    /// Holds two kinds of entry. Plain file names are recorded by DocumentOpening before the
    /// solution is parsed. Entries of the form "path*project" are recorded by ProjectItemAdded and
    /// consumed when that file is loaded or parsed.
    /// </summary>
    private List<string> _OpenedFilesToSearch;

    /// <summary>
    /// True between OnBeginTestsUpdate and OnEndTestsUpdate. WaitEndOfSearch spins on it, and the
    /// action handlers refuse to start while it is set.
    /// </summary>
    private bool _Updating;

    private int _PercentageComplete;

    private OutputWindowPane _ZenmeRixTestPane;
    private IFeedback _Feedback;
    /// <summary>
    /// Named after the channel name. ThreadMethod holds it for the whole life of a runner process.
    /// </summary>
    private Mutex _Mutex;
    private ToolStripMenuItem ctxTileDebugItem;
    private Action actRunTest;
    private Action actDebugTest;
    private Action actRunSolutionTests;
    private Action actRunProjectTests;
    private Action actRunTestsAtCursor;
    private Action actRunFileTests;
    private ToolStripMenuItem ctxTileCopyMessage;
    /// <summary>
    /// Measures run duration for the output pane. It is started and stopped only when the pane
    /// exists and UseOutputWindow is on.
    /// </summary>
    private readonly HighResolutionTimer _Timer = new HighResolutionTimer();
    private Action actDebugTestsAtCursor;
    private Action actRepeatLastTests;
    private Action actRunFolderTests;

    #endregion Private fields

    #region Constructor

    /// <summary>
    /// When Instance is already set, returns before InitializeComponent. Such an instance has no
    /// components, menu or actions.
    /// </summary>
    public UnitTestService()
    {
      if (Instance != null)
        return;
      InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the designer-style components inside BeginInit/EndInit pairs. The image list keys are
    /// set by index, and this list is what Images.Get receives together with a status.
    /// actRunFolderTests reuses actRunFileTests_Execute, so a folder is handled as a project item
    /// with child items. The three code-window actions share one PositionMenuButton handler that
    /// reorders their buttons.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(UnitTestService));
      imgList = new ImageList(components);
      ctxTileMenu = new ContextMenuStrip(components);
      ctxTileRunItem = new ToolStripMenuItem();
      ctxTileDebugItem = new ToolStripMenuItem();
      ctxTileCopyMessage = new ToolStripMenuItem();
      bfBuildFailed = new BigFeedback(components);
      actRepeatLastTests = new Action(components);
      actRunTest = new Action(components);
      actDebugTest = new Action(components);
      actRunSolutionTests = new Action(components);
      actRunProjectTests = new Action(components);
      actRunTestsAtCursor = new Action(components);
      actRunFileTests = new Action(components);
      actDebugTestsAtCursor = new Action(components);
      actRunFolderTests = new Action(components);
      ctxTileMenu.SuspendLayout();
      ((ISupportInitialize)actRepeatLastTests).BeginInit();
      ((ISupportInitialize)actRunTest).BeginInit();
      ((ISupportInitialize)actDebugTest).BeginInit();
      ((ISupportInitialize)actRunSolutionTests).BeginInit();
      ((ISupportInitialize)actRunProjectTests).BeginInit();
      ((ISupportInitialize)actRunTestsAtCursor).BeginInit();
      ((ISupportInitialize)actRunFileTests).BeginInit();
      ((ISupportInitialize)actDebugTestsAtCursor).BeginInit();
      ((ISupportInitialize)actRunFolderTests).BeginInit();
      ((ISupportInitialize)this).BeginInit();
      // 
      // imgList
      // 
      imgList.ImageStream = (ImageListStreamer)resources.GetObject("imgList.ImageStream");
      imgList.TransparentColor = Color.White;
      imgList.Images.SetKeyName(0, "TestTube 16x16.png");
      imgList.Images.SetKeyName(1, "Test Passed.png");
      imgList.Images.SetKeyName(2, "TestFailed.png");
      imgList.Images.SetKeyName(3, "Ignored.png");
      imgList.Images.SetKeyName(4, "Test Passed With Changes.png");
      imgList.Images.SetKeyName(5, "Test Failed With Changes.png");
      // 
      // ctxTileMenu
      // 
      ctxTileMenu.Items.AddRange(new ToolStripItem[] { ctxTileRunItem, ctxTileDebugItem, ctxTileCopyMessage });
      ctxTileMenu.Name = "ctxTileMenu";
      ctxTileMenu.Size = new Size(152, 70);
      ctxTileMenu.Opening += ctxTileMenu_Opening;
      // 
      // ctxTileRunItem
      // 
      ctxTileRunItem.Image = (Image)Properties.Resources.ContextImg;
      ctxTileRunItem.ImageTransparentColor = Color.Fuchsia;
      ctxTileRunItem.Name = "ctxTileRunItem";
      ctxTileRunItem.Size = new Size(151, 22);
      ctxTileRunItem.Text = "Run test";
      ctxTileRunItem.Click += ctxTileRunItem_Click;
      // 
      // ctxTileDebugItem
      // 
      ctxTileDebugItem.Image = (Image)resources.GetObject("ctxTileDebugItem.Image");
      ctxTileDebugItem.Name = "ctxTileDebugItem";
      ctxTileDebugItem.Size = new Size(151, 22);
      ctxTileDebugItem.Text = "Debug test";
      ctxTileDebugItem.Click += ctxTileDebugItem_Click;
      // 
      // ctxTileCopyMessage
      // 
      ctxTileCopyMessage.Name = "ctxTileCopyMessage";
      ctxTileCopyMessage.Size = new Size(151, 22);
      ctxTileCopyMessage.Text = "Copy message";
      ctxTileCopyMessage.Click += ctxTileCopyMessage_Click;
      // 
      // bfBuildFailed
      // 
      bfBuildFailed.Text = "";
      // 
      // actRepeatLastTests
      // 
      actRepeatLastTests.ActionName = "RepeatLastTests";
      actRepeatLastTests.ButtonText = "Repeat last test(s)";
      actRepeatLastTests.CommonMenu = VsCommonBar.CodeWindow;
      actRepeatLastTests.Image = (Bitmap)resources.GetObject("actRepeatLastTests.Image");
      actRepeatLastTests.ImageBackColor = Color.FromArgb(255, 0, 255);
      actRepeatLastTests.Position = 4;
      actRepeatLastTests.Execute += actRepeatLastTests_Execute;
      actRepeatLastTests.PositionMenuButton += actCodeViewButton_PositionMenuButton;
      // 
      // actRunTest
      // 
      actRunTest.ActionName = "TestRun";
      actRunTest.CommonMenu = VsCommonBar.None;
      actRunTest.Description = "Run test";
      actRunTest.Image = (Bitmap)resources.GetObject("actRunTest.Image");
      actRunTest.ImageBackColor = Color.FromArgb(0, 254, 0);
      actRunTest.Position = -1;
      actRunTest.Execute += actRunTest_Execute;
      // 
      // actDebugTest
      // 
      actDebugTest.ActionName = "TestDebug";
      actDebugTest.CommonMenu = VsCommonBar.None;
      actDebugTest.Description = "Debug test";
      actDebugTest.Image = (Bitmap)resources.GetObject("actDebugTest.Image");
      actDebugTest.ImageBackColor = Color.FromArgb(0, 254, 0);
      actDebugTest.Position = -1;
      actDebugTest.Execute += actDebugTest_Execute;
      // 
      // actRunSolutionTests
      // 
      actRunSolutionTests.ActionName = "RunSolutionTests";
      actRunSolutionTests.ButtonText = "Run test(s)";
      actRunSolutionTests.CommonMenu = VsCommonBar.Solution;
      actRunSolutionTests.Image = Properties.Resources.ContextImg;
      actRunSolutionTests.ImageBackColor = Color.FromArgb(255, 0, 255);
      actRunSolutionTests.Position = 3;
      actRunSolutionTests.Execute += actRunSolutionTests_Execute;
      // 
      // actRunProjectTests
      // 
      actRunProjectTests.ActionName = "RunProjectTests";
      actRunProjectTests.ButtonText = "Run test(s)";
      actRunProjectTests.CommonMenu = VsCommonBar.Project;
      actRunProjectTests.Image = Properties.Resources.ContextImg;
      actRunProjectTests.ImageBackColor = Color.FromArgb(255, 0, 255);
      actRunProjectTests.Position = 7;
      actRunProjectTests.Execute += actRunProjectTests_Execute;
      // 
      // actRunTestsAtCursor
      // 
      actRunTestsAtCursor.ActionName = "RunTestAtCursor";
      actRunTestsAtCursor.ButtonText = "Run test(s)";
      actRunTestsAtCursor.CommonMenu = VsCommonBar.CodeWindow;
      actRunTestsAtCursor.Image = Properties.Resources.ContextImg;
      actRunTestsAtCursor.ImageBackColor = Color.FromArgb(255, 0, 255);
      actRunTestsAtCursor.Position = 2;
      actRunTestsAtCursor.Execute += actRunTestsAtCursor_Execute;
      actRunTestsAtCursor.PositionMenuButton += actCodeViewButton_PositionMenuButton;
      // 
      // actRunFileTests
      // 
      actRunFileTests.ActionName = "RunFileTests";
      actRunFileTests.ButtonText = "Run tests";
      actRunFileTests.CommonMenu = VsCommonBar.None;
      actRunFileTests.Image = Properties.Resources.ContextImg;
      actRunFileTests.ImageBackColor = Color.FromArgb(255, 0, 255);
      actRunFileTests.ParentMenu = "Item";
      actRunFileTests.Execute += actRunFileTests_Execute;
      // 
      // actDebugTestsAtCursor
      // 
      actDebugTestsAtCursor.ActionName = "DebugTestAtCursor";
      actDebugTestsAtCursor.ButtonText = "Debug test(s)";
      actDebugTestsAtCursor.CommonMenu = VsCommonBar.CodeWindow;
      actDebugTestsAtCursor.Image = Properties.Resources.ContextBug;
      actDebugTestsAtCursor.ImageBackColor = Color.FromArgb(255, 255, 255);
      actDebugTestsAtCursor.Position = 3;
      actDebugTestsAtCursor.Execute += actDebugTestsAtCursor_Execute;
      actDebugTestsAtCursor.PositionMenuButton += actCodeViewButton_PositionMenuButton;
      // 
      // actRunFolderTests
      // 
      actRunFolderTests.ActionName = "RunFolderTests";
      actRunFolderTests.ButtonText = "Run tests";
      actRunFolderTests.CommonMenu = VsCommonBar.None;
      actRunFolderTests.Image = Properties.Resources.ContextImg;
      actRunFolderTests.ImageBackColor = Color.FromArgb(255, 0, 255);
      actRunFolderTests.ParentMenu = "Folder";
      actRunFolderTests.Execute += actRunFileTests_Execute;
      // 
      // UnitTestService
      // 
      this.TileMouseEnter += UnitTestService_TileMouseEnter;
      this.TileMouseDown += UnitTestService_TileMouseDown;
      this.TileSetCursor += UnitTestService_TileSetCursor;
      this.TileMouseLeave += UnitTestService_TileMouseLeave;
      ctxTileMenu.ResumeLayout(false);
      ((ISupportInitialize)actRepeatLastTests).EndInit();
      ((ISupportInitialize)actRunTest).EndInit();
      ((ISupportInitialize)actDebugTest).EndInit();
      ((ISupportInitialize)actRunSolutionTests).EndInit();
      ((ISupportInitialize)actRunProjectTests).EndInit();
      ((ISupportInitialize)actRunTestsAtCursor).EndInit();
      ((ISupportInitialize)actRunFileTests).EndInit();
      ((ISupportInitialize)actDebugTestsAtCursor).EndInit();
      ((ISupportInitialize)actRunFolderTests).EndInit();
      ((ISupportInitialize)this).EndInit();
    }

    #endregion Constructor

    #region Public methods

    /// <summary>
    /// The order matters. Instance and the TestMethod listener are set before the searcher exists.
    /// The searcher's events are wired before any file can be queued. The channel name is obtained
    /// before the mutex that is named after it.
    /// </summary>
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
      Instance = this;
      TestMethod.Listener = Instance;
      _TestsSearcher = new TestsBackgroundSearcher(this);
      _ProjectTestsSearched = new List<string>();
      _OpenedFilesToSearch = new List<string>();
      _FileDates = new Hashtable();
      _TestsSearcher.ScopeChecked += TestsSearcher_ScopeChecked;
      _TestsSearcher.SearchFinished += TestsSearcher_SearchFinished;

      // Must run on the IDE's UI thread, because later posts from the runner and searcher threads
      // target this context.
      _MainThreadContext = SynchronizationContext.Current;

      SolriNex.Interfaces.RegisterUnitTestEngine(this);

      _ChannelName = RemotingHelper.GetChannelName();
      // The channel name doubles as the mutex name, so the mutex is tied to this instance's
      // channel.
      _Mutex = MutexHelper.AcquireMutex(_ChannelName);

      HandleEvents();
      LoadOptions();
    }

    /// <summary>
    /// Undoes InitializePlugIn. It unsubscribes from the searcher before aborting it, so no
    /// ScopeChecked or SearchFinished callback reaches a half-torn-down service.
    /// </summary>
    public override void FinalizePlugIn()
    {
      UnHandleEvents();
      UnregisterServerChannel();
      if (_TestsSearcher != null)
      {
        _TestsSearcher.ScopeChecked -= TestsSearcher_ScopeChecked;
        _TestsSearcher.SearchFinished -= TestsSearcher_SearchFinished;
        _TestsSearcher.Abort();
        _TestsSearcher.Dispose();
        _TestsSearcher = null;
      }
      _MainThreadContext = null;

      _ChannelName = null;
      if (_Mutex != null)
      {
        _Mutex.Close();
        _Mutex = null;
      }
      SolriNex.Interfaces.UnRegisterUnitTestEngine();
      base.FinalizePlugIn();
    }

    #endregion Public methods

    #region Private methods

    #region Remote

    /// <summary>
    /// Unregisters any previous channel first, so only one server channel exists at a time. Both
    /// ThreadMethod and StartExternalRunnerWithDebug call it at the start of a run.
    /// </summary>
    private void RegisterServerChannel()
    {
      UnregisterServerChannel();
      _Channel = RemotingHelper.RegisterServerChannel(typeof(RemoteUnitTestService), _ChannelName);
    }

    private void UnregisterServerChannel()
    {
      // Taken at once: the runner's thread and the main thread both release it when a run ends.
      IChannel channel = Interlocked.Exchange(ref _Channel, null);
      if (channel != null)
        RemotingHelper.UnregisterServerChannel(channel);
    }

    #endregion

    #region Output Window

    /// <summary>
    /// Creates the pane on first use. It does nothing when no output window could be found.
    /// </summary>
    private void ClearOutputWindow()
    {
      InitializeVSPaneIfNeeded();
      if (_ZenmeRixTestPane == null)
        return;
      _ZenmeRixTestPane.Clear();
    }

    /// <summary>
    /// Looks up a window by its kind GUID and accepts it only when its Object is an
    /// EnvDTE.OutputWindow. The pane named "ZenmeRix test" is fetched by name; when that lookup
    /// throws, the catch creates the pane instead.
    /// </summary>
    private void InitializeVSPaneIfNeeded()
    {
      if (_ZenmeRixTestPane != null)
        return;
      var win = SolriNex.ApplicationObject.Windows.Item("{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}");
      if (win == null)
        return;
      
      if (!(win.Object is EnvDTE.OutputWindow ow))
        return;
      
      try
      {
        _ZenmeRixTestPane = ow.OutputWindowPanes.Item("ZenmeRix test");
      }
      catch
      {
        _ZenmeRixTestPane = ow.OutputWindowPanes.Add("ZenmeRix test");
      }
    }

    /// <summary>
    /// The feedback message is set regardless of options. Activating the pane, writing the header
    /// and starting _Timer happen only when the pane exists and UseOutputWindow is on;
    /// WriteFinishTestMessage reads the timer under the same condition.
    /// </summary>
    private void WriteStartTestMessage()
    {
      UpdateFeedbackMessage("Testing started");
      if (_ZenmeRixTestPane == null || !Options.UseOutputWindow)
        return;
      _ZenmeRixTestPane.Activate();
      _ZenmeRixTestPane.OutputString("Testing started:\r\n");
      _ZenmeRixTestPane.OutputString("\r\n");
      _Timer.Reset();
      _Timer.Start();
    }

    /// <summary>
    /// Merges every project group from _TestsForRun into one collection to count results. For
    /// example, one group with 3 passed and another with 1 failed and 1 ignored gives "Passed : 3,
    /// Failed : 1, Ignored : 1". When _TestsForRun is null, nothing is written.
    /// </summary>
    private void WriteFinishTestMessage()
    {
      if (_TestsForRun == null)
        return;
      TestMethodCollection tests = new TestMethodCollection();
      foreach (var group in _TestsForRun)
      {
        if (group.Value == null) continue;
        tests.AddRange(group.Value);
      }
      string message = string.Format("Passed : {0}, Failed : {1}, Ignored : {2} \r\n",
        tests.PassedCount, tests.FailedCount, tests.IgnoredCount);
      if (Options.ShowVSProgressBar)
        UpdateFeedbackMessage(message);
      if (_ZenmeRixTestPane == null || !Options.UseOutputWindow)
        return;
      _Timer.Stop();
      _ZenmeRixTestPane.OutputString(message);
      _ZenmeRixTestPane.OutputString(string.Format("Duration : {0}", _Timer.Duration));
    }

    private void WriteOutputText(string text)
    {
      if (_ZenmeRixTestPane == null)
        return;
      _ZenmeRixTestPane.OutputString(text);
    }

    /// <summary>
    /// Writes only failed, failed-with-changes and ignored results; passed and not-run results
    /// produce no output. For parameterised rows, the result's ToString is appended to the test
    /// name. The message and stack trace follow on their own lines.
    /// </summary>
    private void WriteTestResult(string testName, TestResult testResult)
    {
      if (testResult == null)
        return;
      if (testResult.Status != TestStatus.Failed && testResult.Status != TestStatus.FailedWithChanges && testResult.Status != TestStatus.Ignored)
        return;
      string template = (testResult.Status == TestStatus.Ignored) ? "{0}{1} has ignored:\r\n" : "{0}{1} has failed:\r\n";
      WriteOutputText(string.Format(template, testName, (testResult.Parameters != null) ? testResult.ToString() : string.Empty));
      if (!string.IsNullOrEmpty(testResult.Message))
      {
        WriteOutputText(testResult.Message);
        WriteOutputText("\r\n");
      }
      WriteOutputText(testResult.StackTrace);
      WriteOutputText("\r\n");
    }

    /// <summary>
    /// For a row test, each entry of RowResults is written separately; otherwise the single
    /// TestResult is written.
    /// </summary>
    private void LogTestResultInOutputWindow(TestMethod test)
    {
      if (test == null || test.TestResult == null || !Options.UseOutputWindow)
        return;
      InitializeVSPaneIfNeeded();
      if (test.RowResults != null && test.RowResults.Length > 0)
      {
        foreach (TestResult res in test.RowResults)
          WriteTestResult(test.Name, res);
        return;
      }
      WriteTestResult(test.Name, test.TestResult);
    }

    #endregion

    #region Feedback

    private void RegisterFeedback()
    {
      // A new feedback object is created for every run by ThreadMethod. UnregisterFeedback only
      // clears its progress.
      _Feedback = new Shell::DevExpress.SolriNex.Shell.Feedback(IDEState.AnyTime);
    }

    private void UnregisterFeedback()
    {
      if (_Feedback == null)
        return;
      _Feedback.ClearProgress();
    }

    private void UpdateFeedbackMessage(string message)
    {
      if (_Feedback == null || string.IsNullOrEmpty(message))
        return;
      _Feedback.Message = message;
    }

    /// <summary>
    /// Progress is always reported out of 100, so percentComplete is expected in the 0–100 range.
    /// </summary>
    private void UpdateFeedbackProgress(int percentComplete)
    {
      if (_Feedback == null || !Options.ShowVSProgressBar)
        return;
      _Feedback.UpdateProgress(percentComplete, 100);
    }

    #endregion

    /// <summary>
    /// Returns an empty string unless the single selected Solution Explorer item is a project with
    /// a name. FindProjectInActiveSolution maps an empty name to null.
    /// </summary>
    private string GetSelectedProjectName()
    {
      UIHierarchyItem selectedItem = GetSelectedItemInSolutionExplorer();
      if (selectedItem == null)
        return string.Empty;
      if (!(selectedItem.Object is EnvDTE.Project proj) || string.IsNullOrEmpty(proj.Name))
        return string.Empty;
      return proj.Name;
    }

    private ProjectElement FindProjectInActiveSolution(string projectName)
    {
      if (string.IsNullOrEmpty(projectName))
        return null;

      SolutionElement solution = SolriNex.Source.ActiveSolution;
      if (solution == null)
        return null;
      return solution.GetProject(projectName);
    }

    private ProjectElement GetSelectedProject()
    {
      string projectName = GetSelectedProjectName();
      return FindProjectInActiveSolution(projectName);
    }

    /// <summary>
    /// With forceSearch, each compilable file is queued and the method blocks in WaitEndOfSearch
    /// until the searcher finishes. It returns every compilable file found under the item, not only
    /// the files with tests, but only if at least one test lives in them; otherwise it returns
    /// null.
    /// </summary>
    private List<SourceFile> GetSelectedProjectItemsWithTests(bool forceSearch)
    {
      UIHierarchyItem selectedItem = GetSelectedItemInSolutionExplorer();
      if (selectedItem == null)
        return null;
      if (!(selectedItem.Object is ProjectItem projectItem) || projectItem.ContainingProject == null)
        return null;
      ProjectElement project = FindProjectInActiveSolution(projectItem.ContainingProject.Name);
      if (project == null)
        return null;
      List<SourceFile> files = GetFilesForProjectItem(forceSearch, projectItem, project);
      if (forceSearch)
        WaitEndOfSearch();
      var tests = GetTestsInFiles(files);
      if (tests != null && tests.Count > 0)
        return files;
      return null;
    }

    /// <summary>
    /// ProjectItem.FileNames is 1-based, so the loop runs from 1 to FileCount. A path that is not a
    /// project file but is a directory is treated as a folder, and its child items are collected
    /// recursively.
    /// </summary>
    private List<SourceFile> GetFilesForProjectItem(bool forceSearch, ProjectItem projectItem, ProjectElement project)
    {
      List<SourceFile> files = new List<SourceFile>();
      for (short i = 1; i <= projectItem.FileCount; i++)
      {
        string projectItemPath = projectItem.FileNames[i];
        if (string.IsNullOrEmpty(projectItemPath))
          continue;
        SourceFile file = project.FindDiskFile(projectItemPath);
        if (file == null)
        {
          if (Directory.Exists(projectItemPath))
          {
            foreach (ProjectItem childProjectItem in projectItem.ProjectItems)
              files.AddRange(GetFilesForProjectItem(forceSearch, childProjectItem, project));
          }
        }
        else if (FileIsCompilable(file))
        {
          files.Add(file);
          if (forceSearch)
          {
            // OnBeginTestsUpdate is called once per file, but only the first call in a batch
            // raises BeginTestsUpdate, because of the _Updating guard.
            OnBeginTestsUpdate();
            _TestsSearcher.Enqueue(file);
          }
        }
      }
      return files;
    }

    /// <summary>
    /// SelectedItems may come back as a single UIHierarchyItem or as an object array. Only a
    /// one-element array is accepted directly; otherwise the tree under the first root item is
    /// searched for the first selected node.
    /// </summary>
    private UIHierarchyItem GetSelectedItemInSolutionExplorer()
    {
      UIHierarchy solutionExplorer = SolriNex.ApplicationObject.Windows.Item("{3AE79031-E1BC-11D0-8F78-00A0C9110057}").Object as UIHierarchy;
      if (solutionExplorer.SelectedItems == null)
        return null;
      if (solutionExplorer.SelectedItems is UIHierarchyItem item)
        return item;
      if (solutionExplorer.SelectedItems is object[] items && items.Length == 1)
      {
        item = items[0] as UIHierarchyItem;
        if (item != null)
          return item;
      }
      if (solutionExplorer != null && solutionExplorer.UIHierarchyItems.Count > 0)
        return GetSelectedItemInSolutionExplorer(solutionExplorer.UIHierarchyItems.Item(1));
      return null;
    }

    /// <summary>
    /// Depth-first walk using the 1-based UIHierarchyItems indices. It returns the first child, or
    /// the first descendant, whose IsSelected is true.
    /// </summary>
    private UIHierarchyItem GetSelectedItemInSolutionExplorer(UIHierarchyItem item)
    {
      if (item.UIHierarchyItems.Count > 0)
      {
        for (int i = 1; i <= item.UIHierarchyItems.Count; i++)
        {
          UIHierarchyItem childItem = item.UIHierarchyItems.Item(i);
          if (childItem != null && childItem.IsSelected)
            return childItem;
          UIHierarchyItem selectedItem = GetSelectedItemInSolutionExplorer(childItem);
          if (selectedItem != null && selectedItem.IsSelected)
            return selectedItem;
        }
      }
      return null;
    }

    private bool FileIsCompilable(SourceFile fileNode)
    {
      if (fileNode == null)
        return false;
      return fileNode.BuildAction == SourceFileBuildAction.Compile;
    }

    private void RunTests(List<SourceFile> files)
    {
      if (files == null || files.Count == 0)
        return;
      TestMethodCollection tests = GetTestsInFiles(files);
      if (tests != null && tests.Count > 0)
        Execute(tests);
    }

    /// <summary>
    /// Collects the distinct, non-empty SourceFile names into a dictionary used as a set. It then
    /// keeps each test whose File matches one of them. The result is never null, though it may be
    /// empty.
    /// </summary>
    private TestMethodCollection GetTestsInFiles(List<SourceFile> files)
    {
      TestMethodCollection ret = new TestMethodCollection();
      if (InternalTests == null)
        return ret;
      var uniqueFiles = new Dictionary<string, string>();
      string fileName;
      
      foreach (var file in files)
      {
        fileName = file.Name ?? "";
        if (!string.IsNullOrEmpty(fileName) && !uniqueFiles.ContainsKey(fileName))
          uniqueFiles.Add(fileName, fileName);
      }
      for (int i = 0; i < InternalTests.Count; i++)
      {
        TestMethod test = InternalTests[i];
        if(test == null)
          continue;
        fileName = test.File ?? "";
        if(string.IsNullOrEmpty(fileName))
          continue;
        if (uniqueFiles.ContainsKey(fileName))
          ret.Add(test);
      }
      return ret;
    }

    private void RunTests(ProjectElement project)
    {
      if (project == null)
        return;
      TestMethodCollection tests = GetTestsFromProject(project);
      if (tests == null || tests.Count == 0)
        return;
      Execute(tests);
    }

    /// <summary>
    /// Matches tests to the project by name, ignoring case (string.Compare with ignoreCase true).
    /// </summary>
    private TestMethodCollection GetTestsFromProject(ProjectElement project)
    {
      if (InternalTests == null)
        return null;
      TestMethodCollection ret = new TestMethodCollection();
      for (int i = 0; i < InternalTests.Count; i++)
      {
        TestMethod test = InternalTests[i];
        if (test == null)
          continue;
        if (string.Compare(project.Name, test.ProjectName, true) == 0)
          ret.Add(test);
      }
      return ret;
    }

    /// <summary>
    /// Passes the whole collection, so SetupStartTests sees equal counts and performs one solution
    /// build instead of building each project.
    /// </summary>
    private void RunTests(SolutionElement solution)
    {
      if (solution == null || InternalTests == null || InternalTests.Count == 0)
        return;
      Execute(InternalTests);
    }

    /// <summary>
    /// Returns a TestMethod, a TestMethodCollection or null, tried from the narrowest scope
    /// outward: first the method enclosing the caret, then a type with at least one test, then
    /// every test whose NamespaceFullName equals the enclosing namespace. The namespace result is
    /// returned even when empty.
    /// </summary>
    private object GetTestObjectAtCaret()
    {
      if (InternalTests == null)
        return null;
      LanguageElement node = SolriNex.Source.GetNodeAt(SolriNex.Caret.Line, SolriNex.Caret.Offset);
      if (node == null)
        return null;
      IMethodElement method = node as IMethodElement;
      if (method == null)
        method = node.GetParentMethod();
      if (method != null)
      {
        TestMethod testMethod = InternalTests[method.FullName];
        if (testMethod != null)
          return testMethod;
      }

      ITypeElement type = node as ITypeElement;
      if (type == null)
        type = node.GetParentTypeDeclaration() as ITypeElement;
      if (type != null)
      {
        TestMethodCollection tests = InternalTests.GetTestsByFixture(type.FullName);
        if (tests != null && tests.Count > 0)
          return tests;
      }

      INamespaceElement ns = node as INamespaceElement;
      if (ns == null)
        ns = node.GetParentNamespace();
      if (ns != null)
      {
        string nsfn = ns.FullName;
        TestMethodCollection tests = new TestMethodCollection();
        for (int i = 0, count = InternalTests.Count; i < count; i++)
        {
          TestMethod t = InternalTests[i];
          if (t.NamespaceFullName == nsfn)
            tests.Add(t);
        }
        return tests;
      }
      return null;
    }

    /// <summary>
    /// Creates one empty group for each name in tests.Projects, then files each test under its
    /// ProjectName. Every test's ProjectName must appear in Projects, otherwise the dictionary
    /// indexer throws.
    /// </summary>
    private Dictionary<string, TestMethodCollection> FilterTestsByProject(TestMethodCollection tests)
    {
      var testsByProject = new Dictionary<string, TestMethodCollection>();
      if (tests == null || tests.Count <= 0 || tests.Projects == null || tests.Projects.Length <= 0)
        return testsByProject;
      for (int i = 0; i < tests.Projects.Length; i++)
        testsByProject.Add(tests.Projects[i], new TestMethodCollection());
      for (int i = 0; i < tests.Count; i++)
      {
        TestMethod test = tests[i];
        TestMethodCollection testGroup = testsByProject[test.ProjectName];
        testGroup.Add(test);
      }
      return testsByProject;
    }

    #region Handling Events

    /// <summary>
    /// ProjectItemLoaded and ProjectItemParsed share one handler. AssemblyResolve is hooked here so
    /// remoting can load this plug-in's assembly by name.
    /// </summary>
    private void HandleEvents()
    {
      EventNexus.DocumentRenamed += EventNexus_DocumentRenamed;
      EventNexus.DocumentOpening += EventNexus_DocumentOpening;
      EventNexus.ProjectItemRemoved += EventNexus_ProjectItemRemoved;
      EventNexus.ProjectItemAdded += EventNexus_ProjectItemAdded;
      EventNexus.ProjectItemLoaded += EventNexus_ProjectItemLoadedParsed;
      EventNexus.ProjectItemParsed += EventNexus_ProjectItemLoadedParsed;
      EventNexus.AfterParse += EventNexus_AfterParse;
      EventNexus.AfterSolutionClosing += EventNexus_AfterSolutionClosing;
      EventNexus.SolutionParsed += EventNexus_SolutionParsed;
      EventNexus.SolutionOpened += EventNexus_SolutionOpened;
      EventNexus.EditorPaintLanguageElement += EventNexus_EditorPaintLanguageElement;
      EventNexus.OptionsChanged += EventNexus_OptionsChanged;
      EventNexus.ProjectRenamed += EventNexus_ProjectRenamed;
      AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
      EventNexus.DebuggerEnterDesignMode += EventNexus_DebuggerEnterDesignMode;
      EventNexus.EditorScrolled += EventNexus_EditorScrolled;
      EventNexus.ZenmeRixLoaded += EventNexus_ZenmeRixLoaded;
    }

    private void UnHandleEvents()
    {
      EventNexus.ProjectRenamed -= EventNexus_ProjectRenamed;
      EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
      EventNexus.ProjectItemRemoved -= EventNexus_ProjectItemRemoved;
      EventNexus.ProjectItemAdded -= EventNexus_ProjectItemAdded;
      EventNexus.ProjectItemLoaded -= EventNexus_ProjectItemLoadedParsed;
      EventNexus.ProjectItemParsed -= EventNexus_ProjectItemLoadedParsed;
      EventNexus.EditorPaintLanguageElement -= EventNexus_EditorPaintLanguageElement;
      EventNexus.AfterParse -= EventNexus_AfterParse;
      EventNexus.AfterSolutionClosing -= EventNexus_AfterSolutionClosing;
      EventNexus.SolutionParsed -= EventNexus_SolutionParsed;
      EventNexus.SolutionOpened -= EventNexus_SolutionOpened;
      EventNexus.DocumentRenamed -= EventNexus_DocumentRenamed;
      EventNexus.DocumentOpening -= EventNexus_DocumentOpening;
      AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
      EventNexus.DebuggerEnterDesignMode -= EventNexus_DebuggerEnterDesignMode;
      EventNexus.EditorScrolled -= EventNexus_EditorScrolled;
      EventNexus.ZenmeRixLoaded -= EventNexus_ZenmeRixLoaded;
    }

    #endregion Handling Events

    #region Build

    private bool BuildSolution()
    {
      // An empty name makes BuildProject build the whole solution.
      return BuildProject(string.Empty);
    }

    /// <summary>
    /// Rejects re-entry while a build is running. The previous state is restored in the finally
    /// block, so a caller that was ServiceReady is ServiceReady again afterwards. The name is
    /// resolved to the EnvDTE UniqueName when a project is found; otherwise it is used as given.
    /// Both build calls wait for the build to finish.
    /// </summary>
    private bool BuildProject(string name)
    {
      if (ServiceState == TestServiceState.Building)
        return false;
      TestServiceState prevState = ServiceState;
      _ServiceState = TestServiceState.Building;
      try
      {
        SolutionBuild build = SolriNex.Solution.Active.SolutionBuild;
        if (build == null)
          return false;

        Project project = SolriNex.Solution.FindEnvDTEProject(name);
        string projName = project == null ? name : project.UniqueName;
        if (string.IsNullOrEmpty(projName))
          build.Build(true);
        else
        {
          // A project build needs the active solution configuration name; without one the method
          // reports failure without building.
          string activeConfig = build.ActiveConfiguration != null ? build.ActiveConfiguration.Name : string.Empty;
          if (string.IsNullOrEmpty(activeConfig))
            return false;
          build.BuildProject(activeConfig, projName, true);
        }
        // LastBuildInfo counts the projects that failed, so zero means success.
        bool buildSucceeded = build.LastBuildInfo == 0;
        if (!buildSucceeded)
        {
          if (string.IsNullOrEmpty(projName))
            ShowBigError("Build\nsolution\nfailed");
          else
            ShowBigError(string.Format("Build\n'{0}'\nfailed", name));
        }
        return buildSucceeded;
      }
      catch (Exception ex)
      {
        Log.SendExceptionSync(ex);
        return false;
      }
      finally
      {
        _ServiceState = prevState;
      }
    }

    #endregion

    private void ShowBigError(string text)
    {
      if (string.IsNullOrEmpty(text))
        return;
      bfBuildFailed.Text = text;
      bfBuildFailed.Show();
    }

    /// <summary>
    /// When the requested tests are the whole collection, one solution build is made. Otherwise
    /// each project in tests.Projects is built in turn, stopping at the first failure. For example,
    /// tests drawn from two projects mean two project builds.
    /// </summary>
    private bool SetupStartTests(TestMethodCollection tests)
    {
      if (tests == null)
        return false;
      if (tests.Count == InternalTests.Count)
        return BuildSolution();
      foreach (string project in tests.Projects)
        if (!BuildProject(project))
          return false;
      return true;
    }

    /// <summary>
    /// Climbs from the active element through its parents to the nearest type or method. It returns
    /// null when the caret lies outside both.
    /// </summary>
    private IElement GetActiveValidElement()
    {
      IElement part = SolriNex.Source.Active;
      while (part != null)
      {
        if (part is ITypeElement || part is IMethodElement)
          return part;
        part = part.Parent;
      }
      return null;
    }

    #region Tiles

    /// <summary>
    /// Places the icon so that its right edge sits at the end point of the range, then pads the
    /// rectangle by one pixel on every side. For example, an end point at (200, 40) gives X 184 and
    /// a rectangle at (183, 39) of size 18×18.
    /// </summary>
    private Rectangle GetImageRect(TextView view, SourceRange range)
    {
      if (range.IsEmpty)
        return Rectangle.Empty;
      if (!view.GetPoint(range.End, out var point))
        return Rectangle.Empty;
      point.X -= INT_ImageWidth;
      return new Rectangle(point.X - 1, point.Y - 1, 
        INT_ImageWidth + 2, INT_ImageWidth + 2);
    }

    private TileIcon GetActiveTile(Tile activeTile)
    {
      if (activeTile == null)
        return null;
      if (activeTile.Object is TileIcon icon)
        return icon;
      return null;
    }

    /// <summary>
    /// The tile sits at the end of a line or before an attribute section, so the node found at its
    /// point may precede the declaration. Following siblings are walked until a method, type or
    /// namespace is reached.
    /// </summary>
    private IElement GetElementAtTile()
    {
      if (_ActiveTile == null)
        return null;
    
      TextDocument doc = SolriNex.Documents.ActiveTextDocument;
      if (doc == null)
        return null;
      IElement element = doc.GetNodeAt(_ActiveTile.Point);
      while (element != null && !(element is IMethodElement) && !(element is ITypeElement) && !(element is INamespaceElement))
        element = element.NextSibling;
      return element;
    }

    /// <summary>
    /// A method runs its own test and a type runs its fixture. A namespace first forces a full
    /// solution search and waits for it, so that tests in files not yet searched are included.
    /// </summary>
    private void RunItemAtTile()
    {
      IElement element = GetElementAtTile();
      if (element == null)
        return;
      if (element is IMethodElement)
      {
        Execute(InternalTests[element.FullName]);
        return;
      }

      if (element is ITypeElement type)
      {
        Execute(InternalTests.GetTestsByFixture(type.FullName));
        return;
      }
      _NeedSearchAllTests = true;
      FindTestsInSolutionIfNeeded();
      WaitEndOfSearch();
      Execute(InternalTests.GetTestsByNamespace(element.FullName));
    }

    private void DebugItemAtTile()
    {
      IElement element = GetElementAtTile();
      if (element == null)
        return;
      if (element is IMethodElement)
      {
        Debug(InternalTests[element.FullName]);
        return;
      }

      if (element is ITypeElement type)
      {
        Debug(InternalTests.GetTestsByFixture(type.FullName));
        return;
      }
      Debug(InternalTests.GetTestsByNamespace(element.FullName));
    }

    /// <summary>
    /// Opens the context menu just below the tile's bottom-left corner, converted from view
    /// coordinates to screen coordinates.
    /// </summary>
    private void ShowUnitTestMenuAtTile(Tile tile)
    {
      if (tile == null)
        return;
      TextView view = tile.TextView;
      if (view == null)
        return;
      Rectangle bounds = tile.Bounds;
      Point point = view.ToScreenPoint(new Point(bounds.Left, bounds.Bottom));
      ctxTileMenu.Show(point);
    }

    #endregion

    /// <summary>
    /// Repaints the whole active view, but only when that view shows the given file.
    /// </summary>
    private void RepaintIfNeeded(string fileName)
    {
      if (string.IsNullOrEmpty(fileName))
        return;
      TextView view = SolriNex.TextViews.Active;
      if (view == null)
        return;
      if (view.FileNode == null || view.FileNode.Name != fileName)
        return;
      view.Repaint();
    }

    /// <summary>
    /// Repaints just the method icon and the fixture icon of the test, using the tile ranges stored
    /// by GetMethodTile. It does nothing unless the active view shows the test's file.
    /// </summary>
    private void RepaintIfNeeded(TestMethod test)
    {
      if (test == null)
        return;
      TextView view = SolriNex.TextViews.Active;
      if (view == null)
        return;
      if (view.FileNode == null)
        return;
      if (test.File != view.FileNode.Name)
        return;
      Rectangle rect = Rectangle.Empty;
      SourceRange fixtureTileRange = test.FixtureTileRange;
      if (!test.TileRange.IsEmpty)
      {
        rect = GetImageRect(view, test.TileRange);
        view.Repaint(rect);
      }
      if (fixtureTileRange.IsEmpty)
        return;
      rect = GetImageRect(view, test.FixtureTileRange);
      view.Repaint(rect);
    }

    /// <summary>
    /// Counts every failed row, but lists the parameters of only the first nine. The tenth failure
    /// adds a bold ellipsis, and later ones are only counted. For example, 12 failed rows give nine
    /// parameter lines, the ellipsis and "Failed 12 tests." The angle-bracket tags are tooltip
    /// markup.
    /// </summary>
    private string GetFailedRowsTooltipText(TestMethod test)
    {
      string params_ = string.Empty;
      int count = 0;
      foreach (TestResult result in test.RowResults)
        if (result.Status == TestStatus.Failed)
        {
          if (!string.IsNullOrEmpty(params_))
            params_ += "\n";
          string mes = string.Empty;
          foreach (string param in result.Parameters)
          {
            if (!string.IsNullOrEmpty(mes))
              mes += ", ";
            mes += param;
          }
          count++;
          if (count < 10)
            params_ += mes;
          else if (count == 10)
            params_ += "\n<size=12><b>...</b></size>";
        }
      return string.Format("<b>Failed {0} tests.</b>\nFailed with parameters:\n<i>{1}</i>", count, params_);
    }

    /// <summary>
    /// Row tests use the per-row text. A failure with neither a message nor an exception message
    /// gets a plain one-line text. Otherwise a bold heading is followed by whichever of message,
    /// exception message and stack trace are present.
    /// </summary>
    private string GetFailedTooltipText(TestMethod test)
    {
      if (test.RowResults != null && test.RowResults.Length > 0)
        return GetFailedRowsTooltipText(test);
      if (test.TestResult == null || (string.IsNullOrEmpty(test.TestResult.Message) && string.IsNullOrEmpty(test.TestResult.ExceptionMessage)))
        return "Test has failed.";
      string ret = "<b>Test has failed.</b>";
      if (!string.IsNullOrEmpty(test.TestResult.Message))
        ret += string.Format("\n<size=11>{0}</size>", test.TestResult.Message);
      if (!string.IsNullOrEmpty(test.TestResult.ExceptionMessage))
        ret += string.Format("\n{0}", test.TestResult.ExceptionMessage);
      if (!string.IsNullOrEmpty(test.TestResult.StackTrace))
        ret += string.Format("\n<b>Stack:</b>\n<color=0,0,255>{0}</color>", test.TestResult.StackTrace);
      return ret;
    }

    private string GetTooltipText(TestMethod test)
    {
      if (test == null)
        return string.Empty;
      switch (test.Status)
      {
        case TestStatus.NotRun:
          return "Test is ready to run.";
        case TestStatus.Passed:
          return "Test has passed.";
        case TestStatus.Failed:
          return GetFailedTooltipText(test);
        case TestStatus.Ignored:
          string ret = "Test has been ignored.";
          if (test.TestResult != null && !string.IsNullOrEmpty(test.TestResult.Message))
            ret = string.Format("<b>Test has been ignored.</b>\n{0}", test.TestResult.Message);
          return ret;
        case TestStatus.PassedWithChanges:
          return "Test has passed however there have\nbeen changes to code since the last run.";
        case TestStatus.FailedWithChanges:
          return "Test has failed however there have\nbeen changes to code since the last run.";
      }
      return string.Empty;
    }

    /// <summary>
    /// Tallies the fixture's tests by status; tests that are neither failed, passed nor ignored
    /// count as pending. For example, five tests with 1 failed and 3 passed give three lines: "1
    /// failed", "3 passed" and "1 pending". Empty categories are left out, and lines are joined
    /// with "\r".
    /// </summary>
    private string GetTooltipText(ITypeElement type)
    {
      if (type == null || string.IsNullOrEmpty(type.FullName))
        return string.Empty;
      int countPassed = 0;
      int countFailed = 0;
      int countIgnored = 0;
      TestMethodCollection tests = InternalTests.GetTestsByFixture(type.FullName);
      if (tests == null || tests.Count == 0)
        return string.Empty;
      foreach (TestMethod test in tests)
      {
        if (test.Status == TestStatus.FailedWithChanges || test.Status == TestStatus.Failed)
          countFailed++;
        if (test.Status == TestStatus.PassedWithChanges || test.Status == TestStatus.Passed)
          countPassed++;
        if (test.Status == TestStatus.Ignored)
          countIgnored++;
      }
      int countNoRun = tests.Count - countPassed - countFailed - countIgnored;
      string ret = string.Empty;
      if (countFailed > 0)
        ret += (string.IsNullOrEmpty(ret) ? "" : "\r") + string.Format("<b><color=255,0,0>{0} failed</color></b>", countFailed);
      if (countIgnored > 0)
        ret += (string.IsNullOrEmpty(ret) ? "" : "\r") + string.Format("<color=255,148,0>{0} ignored</color>", countIgnored);
      if (countPassed > 0)
        ret += (string.IsNullOrEmpty(ret) ? "" : "\r") + string.Format("<color=0,128,0>{0} passed</color>", countPassed);
      if (countNoRun > 0)
        ret += (string.IsNullOrEmpty(ret) ? "" : "\r") + string.Format("<color=100,100,100>{0} pending</color>", countNoRun);
      return ret;
    }

    /// <summary>
    /// Methods, classes and namespaces pass through unchanged. An attribute is mapped to the method
    /// or class it decorates, so painting the attribute places the owner's tile. Anything else
    /// yields null.
    /// </summary>
    private LanguageElement GetCorrectElement(LanguageElement element)
    {
      if (element == null) return null;
      if (element is Method || element is Class || element is Namespace)
        return element;
      if (!(element is DevExpress.SolriNex.StructuralParser.Attribute attr))
        return null;
      if (attr.TargetNode is Method || attr.TargetNode is Class)
        return attr.TargetNode;
      return null;
    }

    private SourceRange GetBestTileRange(LanguageElement element, TextDocument doc)
    {
      SourcePoint point = GetBestTilePosition(element, doc);
      // The tile range starts at the chosen point and spans two characters. An empty point gives
      // an empty range.
      return point.IsEmpty ? SourceRange.Empty : new SourceRange(point.Line, point.Offset, point.Line, point.Offset + 2);
    }

    /// <summary>
    /// Collects the distinct attribute sections that own the attributes, keeping their first-seen
    /// order.
    /// </summary>
    private IAttributeSectionElement[] GetAttributeSections(IAttributeElementCollection coll)
    {
      List<IAttributeSectionElement> parents = new List<IAttributeSectionElement>();
      if (coll == null)
        return parents.ToArray();
      foreach (IAttributeElement attr in coll)
      {
        if (!(attr.Parent is IAttributeSectionElement parent))
          continue;
        if (!parents.Contains(parent))
          parents.Add(parent);
      }
      return parents.ToArray();
    }

    private SourcePoint GetBestTilePosition(LanguageElement element, TextDocument doc)
    {
      if (element == null || doc == null)
        return SourcePoint.Empty;
      SourcePoint point = element.NameRange.Start;
      if (element is IHasAttributes hasAttrs && hasAttrs.Attributes != null && hasAttrs.Attributes.Count > 0)
      {
        IAttributeSectionElement[] parents = GetAttributeSections(hasAttrs.Attributes);
        for (int i = 0; i < parents.Length; i++)
        {
          SourcePoint new_ = parents[i].FirstNameRange.Start;
          if (i == 0)
            point = new_;
          else if (point.Line < new_.Line)
            point = new_;
        }
        int column = doc.OffsetToTabColumn(point.Line, point.Offset);
        int line = point.Line;
        SourcePoint start = element.NameRange.Start;
        if (line == start.Line || column < 3)
          return new SourcePoint(point.Line, doc.GetLastCharacterOffset(point.Line));
        return new SourcePoint(point.Line, point.Offset - 2);
      }
      return new SourcePoint(point.Line, doc.GetLastCharacterOffset(point.Line));
    }

    /// <summary>
    /// Has a side effect: it stores the method's tile range, and its class's tile range, on the
    /// TestMethod, which RepaintIfNeeded later uses. It returns null when the method has no test or
    /// the icon point is off-screen.
    /// </summary>
    private TileIcon GetMethodTile(Method method, SourceRange tileRange, TextView view, out Rectangle rect)
    {
      rect = Rectangle.Empty;
      if (method == null || tileRange.IsEmpty || view == null)
        return null;
      TestMethod test = InternalTests[method.FullName];
      if (test == null)
        return null;
      SourceRange fTileRange = GetBestTileRange(method.Parent, view.TextDocument);
      if (!fTileRange.IsEmpty) 
        test.SetFixtureTileRange(fTileRange);
      test.SetTileRange(tileRange);
      rect = GetImageRect(view, tileRange);
      if (rect.IsEmpty)
        return null;
      TileIcon ret = new TileIcon(view, rect, Images.Get(imgList.Images, test.Status), tileRange.End, TestElement.Method);
      ret.ToolTipText = GetTooltipText(test);
      return ret;
    }

    /// <summary>
    /// Shows a tile only for a class that has at least one test. The icon reflects the fixture's
    /// aggregated status and carries the per-status tooltip.
    /// </summary>
    private TileIcon GetTypeTile(TypeDeclaration type, SourceRange tileRange, TextView view, out Rectangle rect)
    {
      rect = Rectangle.Empty;
      if (type == null || tileRange.IsEmpty || view == null)
        return null;
      if (InternalTests.GetTestsByFixture(type.FullName).Count == 0)
        return null;
      rect = GetImageRect(view, tileRange);
      if (rect.IsEmpty)
        return null;
      TestStatus status = InternalTests.GetFixtureStatus(type.FullName);
      TileIcon ret = new TileIcon(view, rect, Images.Get(imgList.Images, status), tileRange.End, TestElement.Class);
      ret.ToolTipText = GetTooltipText(type);
      return ret;
    }

    /// <summary>
    /// Scans for any test in exactly this namespace before drawing a tile. The icon reflects the
    /// namespace's aggregated status, uses the Class element kind, and has no tooltip.
    /// </summary>
    private TileIcon GetNamespaceTile(INamespaceElement ns, SourceRange tileRange, TextView view, out Rectangle iconRect)
    {
      iconRect = Rectangle.Empty;
      if (ns == null || tileRange.IsEmpty || view == null)
        return null;
      string fullName = ns.FullName;
      bool exists = false;
      for (int i = 0; i < InternalTests.Count; i++)
        if (InternalTests[i].NamespaceFullName == fullName)
        {
          exists = true;
          break;
        }
      if (!exists)
        return null;
      iconRect = GetImageRect(view, tileRange);
      if (iconRect.IsEmpty)
        return null;
      TestStatus status = InternalTests.GetNamespaceStatus(fullName);
      return new TileIcon(view, iconRect, Images.Get(imgList.Images, status), tileRange.End, TestElement.Class);
    }

    /// <summary>
    /// Runs at most once per solution, only after the solution is parsed, and only while the
    /// service is ready or already analysing. For each project, files that already hold known tests
    /// are skipped. The flag is set once queuing is done, while the search itself continues in the
    /// background.
    /// </summary>
    private void FindTestsInSolutionIfNeeded()
    {
      if (!_SolutionParsed || _SolutionTestsSearched)
        return;
      if (ServiceState != TestServiceState.ServiceReady && ServiceState != TestServiceState.AnalysingSolution)
        return;
      AttributeCache.ClearAttributeCache();
      SolutionElement solution = SolriNex.Source.ActiveSolution;
      if (solution == null)
        return;
      Dictionary<string, List<string>> filesInProjects = GetExistingFiles();
      foreach (ProjectElement project in solution.AllProjects)
      {
        List<string> filesToSkip = filesInProjects.ContainsKey(project.Name) ? filesInProjects[project.Name] : null;
        FindTestsInProjectIfNeeded(project, filesToSkip);
      }
      _SolutionTestsSearched = true;
    }

    /// <summary>
    /// Maps each project name to the distinct files that already contain tests. The searches use it
    /// to skip files that need no new scan.
    /// </summary>
    private Dictionary<string, List<string>> GetExistingFiles()
    {
      Dictionary<string, List<string>> filesInProjects = new Dictionary<string, List<string>>();
      if (InternalTests == null)
        return filesInProjects;
      for (int i = 0, count = InternalTests.Count; i < count; i++)
      {
        TestMethod test = InternalTests[i];
        List<string> files;
        if (filesInProjects.ContainsKey(test.ProjectName))
          files = filesInProjects[test.ProjectName];
        else
        {
          files = new List<string>();
          filesInProjects.Add(test.ProjectName, files);
        }
        if (!files.Contains(test.File))
          files.Add(test.File);
      }
      return filesInProjects;
    }

    private void FindTestsInProjectIfNeeded(ProjectElement project)
    {
      if (project == null)
        return;
      Dictionary<string, List<string>> filesInProjects = GetExistingFiles();
      FindTestsInProjectIfNeeded(project, filesInProjects.ContainsKey(project.Name) ? filesInProjects[project.Name] : null);
    }

    /// <summary>
    /// Marks the project as searched before queuing, so repeated requests do nothing. Setting
    /// AnalysingSolution suppresses TestAdded and TestRemoved events until SearchFinished restores
    /// ServiceReady. Source files are compared by FilePath, other files by Name.
    /// </summary>
    private void FindTestsInProjectIfNeeded(ProjectElement project, List<string> filesToSkip)
    {
      if (project == null || _ProjectTestsSearched.Contains(project.Name))
        return;
      string ns = project.DefaultNamespace;
      _ProjectTestsSearched.Add(project.Name);
      AttributeCache.ClearAttributeCache();
      OnBeginTestsUpdate();
      _ServiceState = TestServiceState.AnalysingSolution;
      foreach (ISourceFile file in project.AllFiles)
      {
        if (filesToSkip != null)
        {
          string displayName = file is SourceFile ? (file as SourceFile).FilePath : file.Name;
          if (filesToSkip.Contains(displayName))
            continue;
        }
        _TestsSearcher.Enqueue(file);
      }
    }

    /// <summary>
    /// Blocks the caller while pumping window messages every 100 ms, until OnEndTestsUpdate clears
    /// _Updating. It returns at once when no search is in progress.
    /// </summary>
    private void WaitEndOfSearch()
    {
      while (_Updating)
      {
        Thread.Sleep(100);
        Application.DoEvents();
      }
    }

    /// <summary>
    /// The channel is registered before the launch because the runner receives the channel name as
    /// its argument and connects back through it. The debug target structure is sized, copied into
    /// COM task memory and launched as one target. Any exception or a failing HRESULT yields false.
    /// </summary>
    private bool StartExternalRunnerWithDebug(string file)
    {
      RegisterServerChannel();
      try
      {
        VsDebugTargetInfo2 info = new VsDebugTargetInfo2();
        info.bstrExe = file;
        info.bstrCurDir = Path.GetDirectoryName(file);
        info.bstrArg = _ChannelName;
        info.hStdError = IntPtr.Zero;
        info.hStdInput = IntPtr.Zero;
        info.hStdOutput = IntPtr.Zero;
        info.fSendToOutputWindow = false;
        info.dwDebugEngineCount = 0;
        info.guidLaunchDebugEngine = VSConstants.CLSID_ComPlusOnlyDebugEngine;
        info.LaunchFlags = 0x40;
        info.dlo = 1;
        info.cbSize = (uint)Marshal.SizeOf(info);
        IVsDebugger2 dbg = Services.QueryService(typeof(SVsShellDebugger).GUID, typeof(IVsDebugger2).GUID) as IVsDebugger2;
        if (dbg == null)
          return false;
        IntPtr pInfo = Marshal.AllocCoTaskMem((int)info.cbSize);
        Marshal.StructureToPtr(info, pInfo, false);
        int hr = dbg.LaunchDebugTargets2((uint)1, pInfo);
        if (hr != VSConstants.S_OK)
          return false;
      }
      catch (Exception ex)
      {
        Log.SendExceptionSync(ex);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Resets results, for all tests or only the chosen ones depending on ClearAllBeforeRun. It
    /// then looks for the runner executable beside this assembly. _TestsForRun and the counters are
    /// set before the runner starts, because the runner reads them back through the remote
    /// interface. A non-debug run starts on a worker thread and returns true before the process has
    /// started.
    /// </summary>
    private bool ExecuteExternalRunner(TestMethodCollection tests, bool debug)
    {
      if (tests == null || tests.Count == 0)
        return false;
      if (Options.ClearAllBeforeRun)
        InternalTests.ResetTests();
      else
        tests.ResetTests();

      string dxCodeRunnerDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      string runnerFile = Path.Combine(dxCodeRunnerDir, "CR_ExtUnitTestRunner.exe");
      if (!File.Exists(runnerFile))
      {
        ShowBigError("SolriNex Test runner\rnot found");
        return false;
      }
      _TestsForRun = FilterTestsByProject(tests);
      _TotalTestCount = tests.Count;
      _TestsRunned = 0;
      // Fills AssemblySearcher entries for each project. The runner can read them through
      // GetAssemblySearcherCache, and OnExecuteFinished clears them.
      foreach (string project in tests.Projects)
        AssemblySearcher.FindByProjectName(project);
      if (debug)
      {
        if (!StartExternalRunnerWithDebug(runnerFile))
        {
          ShowBigError("Error startup\rSolriNex Test runner");
          _TestsForRun = null;
          return false;
        }
      }
      else
      {
        Thread runTests = new Thread(ThreadMethod);
        runTests.Start(runnerFile);
      }
      return true;
    }

    /// <summary>
    /// Runs on the worker thread started by ExecuteExternalRunner. It registers the channel, takes
    /// the named mutex, prepares feedback and the output pane, then starts the runner with the
    /// channel name and blocks until it exits. The finally block releases the mutex and the channel
    /// even if the start throws. The channel release is also posted by OnExecuteFinished, and the
    /// Interlocked exchange makes the second release do nothing.
    /// </summary>
    private void ThreadMethod(object parameter)
    {
      string filePath = parameter as string;
      if (filePath == null)
        return;
      RegisterServerChannel();
      _Mutex.WaitOne();
      try
      {
        RegisterFeedback();
        ClearOutputWindow();
        WriteStartTestMessage();
        _TestRunnerProcess = Process.Start(filePath, _ChannelName);
        _TestRunnerProcess.WaitForExit();
        _TestRunnerProcess = null;
      }
      finally
      {
        _Mutex.ReleaseMutex();
        UnregisterServerChannel();
      }
    }
    #region Actions

    /// <summary>
    /// Drops every character from '&lt;' through the matching '&gt;'. The inner loop stops on
    /// '&gt;', and the for loop's increment steps past it. For example, "&lt;b&gt;Test&lt;/b&gt; x"
    /// becomes "Test x". An unclosed '&lt;' drops the rest of the text.
    /// </summary>
    private string RemoveHtmlTags(string text)
    {
      string ret = string.Empty;
      if (string.IsNullOrEmpty(text))
        return ret;
      for (int i = 0; i < text.Length; i++)
      {
        if (text[i] != '<')
          ret += text[i];
        else
          while (i < text.Length && text[i] != '>')
            i++;
      }
      return ret;
    }

    /// <summary>
    /// Aborts any run, then resets every search flag, queue and cache, so the next solution starts
    /// from scratch. Listeners are told through TestsCleared.
    /// </summary>
    private void StopProccessing()
    {
      AbortTestRun();

      _SolutionParsed = false;
      _SolutionTestsSearched = false;
      _TestsSearcher.Clear();
      _ProjectTestsSearched.Clear();
      _OpenedFilesToSearch.Clear();
      _FileDates.Clear();
      _ServiceState = TestServiceState.ServiceReady;
      if (ProgressVisualizer != null)
      {
        ProgressVisualizer.ProcessingFinished();
        _ProgressVisualizer = null;
      }
      InternalTests.Clear();
      OnTestsCleared();
    }

    /// <summary>
    /// Keeps the three code-window buttons at positions 1, 2 and 3. Each is found by its caption.
    /// </summary>
    private void SortCodeViewButtons(IMenuContainer container)
    {
      if (container == null)
        return;
      MoveButtonIfNeeded(container, actRunTestsAtCursor, 1);
      MoveButtonIfNeeded(container, actDebugTestsAtCursor, 2);
      MoveButtonIfNeeded(container, actRepeatLastTests, 3);
    }

    private void MoveButtonIfNeeded(IMenuContainer container, Action action, int index)
    {
      if (container == null || action == null || index < 0)
        return;
      IMenuButton button = container.FindByCaption(action.ButtonText) as IMenuButton;
      if (button == null)
        return;
      if (button.Index == index)
        return;
      button.MoveTo(index);
    }

    #endregion Actions

    /// <summary>
    /// Matches the full document path exactly, including case.
    /// </summary>
    private bool FileIsOpened(string fileName)
    {
      if (string.IsNullOrEmpty(fileName))
        return false;
      if (SolriNex.Documents == null || SolriNex.Documents.AllDocuments == null)
        return false;
      foreach (TextDocument doc in SolriNex.Documents.AllDocuments)
        if (doc.FullName == fileName)
          return true;
      return false;
    }

    private void LoadOptions()
    {
      using (DecoupledStorage storage = OptUnitTestService.Storage)
        Options.Load(storage);
    }

    /// <summary>
    /// When the feature is disabled, every action's menu button is removed; otherwise each action
    /// is registered with the IDE again.
    /// </summary>
    private void UpdateButtonsForActions()
    {
      if (!Options.Enabled)
      {
        actDebugTest.DeleteMenuButton();
        actDebugTestsAtCursor.DeleteMenuButton();
        actRunFileTests.DeleteMenuButton();
        actRunFolderTests.DeleteMenuButton();
        actRunProjectTests.DeleteMenuButton();
        actRunSolutionTests.DeleteMenuButton();
        actRunTest.DeleteMenuButton();
        actRunTestsAtCursor.DeleteMenuButton();
        actRepeatLastTests.DeleteMenuButton();
        return;
      }
      SolriNex.Command.RegisterWithIDE(actDebugTest);
      SolriNex.Command.RegisterWithIDE(actDebugTestsAtCursor);
      SolriNex.Command.RegisterWithIDE(actRunFileTests);
      SolriNex.Command.RegisterWithIDE(actRunFolderTests);
      SolriNex.Command.RegisterWithIDE(actRunProjectTests);
      SolriNex.Command.RegisterWithIDE(actRunSolutionTests);
      SolriNex.Command.RegisterWithIDE(actRunTest);
      SolriNex.Command.RegisterWithIDE(actRunTestsAtCursor);
      SolriNex.Command.RegisterWithIDE(actRepeatLastTests);
    }

    /// <summary>
    /// Builds a new array from the plug-in extensions on every read, so callers in loops pay that
    /// cost on each access.
    /// </summary>
    private UnitTestProvider[] Providers
    {
      get 
      {
        PlugInExtension[] exts = SolriNex.PlugInExtensions["UnitTestProvider"];
        UnitTestProvider[] ret = new UnitTestProvider[exts.Length];
        exts.CopyTo(ret, 0);
        return ret;
      }
    }

    /// <summary>
    /// _Options is assigned before LoadOptions runs. LoadOptions itself reads Options, and the
    /// assignment stops that read from re-entering this branch.
    /// </summary>
    private UnitTestServiceOptions Options
    {
      get
      {
        if (_Options == null)
        {
          _Options = new UnitTestServiceOptions();
          LoadOptions();
        }
        return _Options;
      }
    }

    /// <summary>
    /// Created on first use and labelled for the search. It is dropped when processing finishes, so
    /// the next search gets a new visualizer.
    /// </summary>
    private IProgressVisualizer ProgressVisualizer
    {
      get
      {
        if (_ProgressVisualizer == null)
        {
          if (SolriNex.ProgressService == null)
            return null;
          _ProgressVisualizer = SolriNex.ProgressService.GetProgressVisualizer(VisualizerType.ProgressBar, true, true);
          if (_ProgressVisualizer == null)
            return null;
          _ProgressVisualizer.Description = "Searching for unit tests";
        }
        return _ProgressVisualizer;
      }
    }

    public IChannel Channel
    {
      get { return _Channel; }
    }

    #endregion Private methods

    #region Internal properties

    /// <summary>
    /// Never returns null. The collection is created with this service as its owner.
    /// </summary>
    TestMethodCollection InternalTests
    {
      get
      {
        if (_Tests == null)
          _Tests = new TestMethodCollection(this);
        return _Tests;
      }
    }

    /// <summary>
    /// True while the Control key is held. It decides whether a tile click runs immediately.
    /// </summary>
    private static bool ControlKeyIsDown => (Control.ModifierKeys & Keys.Control) == Keys.Control;

    #endregion Internal properties

    #region IUnitTestServiceEngine

    public void Execute(TestMethod method)
    {
      if (method == null)
        return;
      TestMethodCollection tests = new TestMethodCollection();
      tests.Add(method);
      Execute(tests);
    }

    /// <summary>
    /// Starts only from ServiceReady and only after the required builds succeed. The state becomes
    /// Running only when the runner was actually launched.
    /// </summary>
    public void Execute(TestMethodCollection tests)
    {
      if (tests == null || ServiceState != TestServiceState.ServiceReady || !SetupStartTests(tests))
        return;
      if (!ExecuteExternalRunner(tests, false))
        return;
      _ServiceState = TestServiceState.Running;
    }

    public void Debug(TestMethod test)
    {
      if (test == null)
        return;
      TestMethodCollection tests = new TestMethodCollection();
      tests.Add(test);
      Debug(tests);
    }

    /// <summary>
    /// Same path as Execute, but launches the runner under the debugger. It clears the output pane
    /// here because ThreadMethod does not run on this path.
    /// </summary>
    public void Debug(TestMethodCollection tests)
    {
      if (tests == null || ServiceState != TestServiceState.ServiceReady || !SetupStartTests(tests))
        return;
      if (!ExecuteExternalRunner(tests, true))
        return;
      ClearOutputWindow();
      _ServiceState = TestServiceState.Running;
    }

    /// <summary>
    /// Kills the runner process if one is running, then finishes the run. OnExecuteFinished only
    /// posts the channel release unless the state is Running.
    /// </summary>
    public void AbortTestRun()
    {
      if (_TestRunnerProcess != null)
        _TestRunnerProcess.Kill();
      OnExecuteFinished();
    }

    /// <summary>
    /// Returns the providers that report support for the project; the result is an empty array when
    /// none do and null for a null project.
    /// </summary>
    public UnitTestProvider[] GetProviderForProjects(IProjectElement project)
    {
      if (project == null)
        return null;
      List<UnitTestProvider> ret = new List<UnitTestProvider>();
      foreach (UnitTestProvider provider in Providers)
        if (provider.SupportsProject(project))
          ret.Add(provider);
      return ret.ToArray();
    }

    #endregion

    #region remote interface

    public override object InitializeLifetimeService()
    {
      // A null lifetime lease keeps the remoted object alive for as long as the process runs.
      return null;
    }

    /// <summary>
    /// Looks up each test of the last run again by full name in the current collection, because
    /// searches may have replaced the instances since. Tests that no longer exist are dropped.
    /// </summary>
    public void RepeatLastTests()
    {
      if (_TestsForRun == null || _TestsForRun.Count == 0)
        return;
      TestMethodCollection tests = new TestMethodCollection();
      foreach (var group in _TestsForRun)
      {
        if (group.Value == null)
          continue;
        foreach (TestMethod t in group.Value)
        {
          TestMethod testToAdd = InternalTests[t.FullName];
          if (testToAdd != null)
            tests.Add(testToAdd);
        }
      }
      Execute(tests);
    }

    public bool CanRepeatLastTests()
    {
      if (_TestsForRun == null || _TestsForRun.Count == 0)
        return false;
      return true;
    }

    public IDictionary<string, string> GetAssemblySearcherCache()
    {
      return AssemblySearcher.Cache;
    }

    public Dictionary<string, TestMethodCollection> GetTestsForDebug()
    {
      return _TestsForRun;
    }

    public void LogException(string message, System.Exception ex)
    {
      Log.SendExceptionSync(message, ex);
    }

    /// <summary>
    /// Maps each provider's name to the runtime types of its available tasks, so the runner can
    /// know them.
    /// </summary>
    public Dictionary<string, List<Type>> GetProvidersTasks()
    {
      var ret = new Dictionary<string, List<Type>>();
      foreach (UnitTestProvider provider in Providers)
      {
        List<Type> tasks = new List<Type>();
        foreach (TestExecuteTask task in provider.AvailableTasks)
          tasks.Add(task.GetType());
        ret.Add(provider.ProviderName, tasks);
      }
      return ret;
    }

    public TestServiceState ServiceState
    {
      get { return _ServiceState; }
    }

    public string[] ProvidersLocations
    {
      get
      {
        string[] ret = new string[Providers.Length];
        for (int i = 0; i < Providers.Length; i++)
          ret[i] = Providers[i].AssemlyLocation;
        return ret;
      }
    }

    /// <summary>
    /// Reading this property requests a full solution search. The search starts now if the solution
    /// is already parsed, or later when SolutionParsed fires.
    /// </summary>
    public TestMethodCollection Tests
    {
      get
      {
        _NeedSearchAllTests = true;
        FindTestsInSolutionIfNeeded();
        return InternalTests;
      }
    }

    #endregion

    #region Event handlers

    private void EventNexus_SolutionOpened()
    {
      // A new solution discards every test, queue and flag left over from the previous one.
      StopProccessing();
      AttributeCache.ClearAttributeCache();
    }

    /// <summary>
    /// Enables parse-driven searching and runs a full search that was requested before parsing
    /// finished.
    /// </summary>
    private void EventNexus_SolutionParsed(object sender, EventArgs e)
    {
      if (!Options.Enabled)
        return;
      _SolutionParsed = true;
      if (_NeedSearchAllTests)
        FindTestsInSolutionIfNeeded();
    }

    private void EventNexus_AfterSolutionClosing()
    {
      StopProccessing();
    }

    /// <summary>
    /// Before the solution is parsed, AfterParse searches only files recorded here or currently
    /// open.
    /// </summary>
    private void EventNexus_DocumentOpening(DocumentOpeningEventArgs ea)
    {
      if (_SolutionParsed)
        return;
      _OpenedFilesToSearch.Add(ea.FileName);
    }

    /// <summary>
    /// A file with no stored time, or one that no longer exists, counts as changed. Otherwise its
    /// current last-access time is compared with the time stored when it was last searched.
    /// </summary>
    private bool FileChanged(string file)
    {
      if (_FileDates[file] == null)
        return true;
      if (!File.Exists(file))
        return true;
      DateTime dt = File.GetLastAccessTime(file);
      return ((DateTime)_FileDates[file] != dt);
    }

    private void StoreFileDate(string file)
    {
      if (!File.Exists(file))
        return;
      _FileDates[file] = File.GetLastAccessTime(file);
    }

    /// <summary>
    /// Before the solution is parsed, only files that were opened are queued, each at most once.
    /// Afterwards, a parsed file is queued at the front when it holds no known tests, has unsaved
    /// edits, or its time differs from the stored one.
    /// </summary>
    private void EventNexus_AfterParse(AfterParseEventArgs ea)
    {
      if (!Options.Enabled)
        return;
      AttributeCache.ClearAttributeCache(ea.FileName);
      IElement parseResult = ea.ParseResult;
      if (parseResult == null)
        return;
      string fileName = ea.FileName;
      if (!_SolutionParsed)
      {
        if (_OpenedFilesToSearch.Contains(fileName) || FileIsOpened(fileName))
        {
          _OpenedFilesToSearch.Remove(fileName);
          _TestsSearcher.Enqueue(parseResult);
        }
        return;
      }
      bool containedMethod = false;
      for (int i = 0; i < InternalTests.Count; i++)
      {
        TestMethod test = InternalTests[i];
        if (test.File == fileName || test.MethodFile == fileName)
        {
          containedMethod = true;
          break;
        }
      }
      if (!containedMethod || (ea.TextDocument != null && ea.TextDocument.HasChangesInMemory()) || FileChanged(fileName))
        _TestsSearcher.EnqueueFirst(parseResult);
    }

    /// <summary>
    /// Updates both the fixture file and the method file of every test, so that lookups by file
    /// name keep working after the rename.
    /// </summary>
    private void EventNexus_DocumentRenamed(DocumentRenamedEventArgs ea)
    {
      AttributeCache.RenameDocument(ea.OldName, ea.NewName);
      foreach (TestMethod test in InternalTests)
      {
        if (test.File == ea.OldName)
          test.SetFile(ea.NewName);
        if (test.MethodFile == ea.OldName)
          test.SetMethodFile(ea.NewName);
      }
    }

    /// <summary>
    /// Skips tiles while an incremental parse is in progress on the caret line. It also skips lines
    /// outside the view and lines hidden in a collapsed region, except the line that starts the
    /// region. A tile is added only where none exists yet. It is then drawn highlighted when it is
    /// the view's active tile, or over the selection or the normal background colour.
    /// </summary>
    private void EventNexus_EditorPaintLanguageElement(EditorPaintLanguageElementEventArgs ea)
    {
      if (!Options.Enabled || !Options.EnableTiles || !_SolutionParsed)
        return;
      TextDocument doc = ea.PaintArgs.TextDocument;
      if (doc.ParseState == DocumentParseState.Incremental && ea.LanguageElement.StartLine == ea.PaintArgs.CaretLine)
        return;
      LanguageElement element = GetCorrectElement(ea.LanguageElement);
      if (element == null)
        return;
      SourceRange tileRange = GetBestTileRange(element, ea.PaintArgs.TextDocument);
      if (tileRange.IsEmpty)
        return;
      TextView view = ea.PaintArgs.TextView;
      int line = tileRange.Start.Line;
      if (!ea.PaintArgs.LineInView(line))
        return;
      if (ea.PaintArgs.LineInCollapsedRegion(line) && !ea.PaintArgs.LineIsStartOfRegion(line))
        return;
      TileIcon tileIcon = null;
      Rectangle iconRect = Rectangle.Empty;
      if (element is Method)
        tileIcon = GetMethodTile(element as Method, tileRange, view, out iconRect);
      else if (element is TypeDeclaration)
        tileIcon = GetTypeTile(element as TypeDeclaration, tileRange, view, out iconRect);
      else if (element is Namespace)
        tileIcon = GetNamespaceTile(element as Namespace, tileRange, view, out iconRect);
      if (tileIcon == null || iconRect.IsEmpty)
        return;
      if (view.GetTileAt(iconRect.Location.X, iconRect.Location.Y) != null)
        return;
      view.AddTile(NewTile(iconRect, tileIcon));
      TileIcon activeTile = GetActiveTile(view.ActiveTile);
      if (activeTile != null && activeTile.Equals(tileIcon))
      {
        tileIcon.DrawSelected(view.Graphics);
        return;
      }
      if (ea.PaintArgs.InSelection(tileRange.Start.Line, tileRange.Start.Offset))
        tileIcon.Draw(view.Graphics, ea.PaintArgs.SelectedTextBackgroundColor);
      else
        tileIcon.Draw(view.Graphics, ea.PaintArgs.BackgroundColor);
    }

    /// <summary>
    /// Reacts only when this plug-in's options page changed. Enabling queues the whole solution for
    /// searching; disabling stops all processing. The buttons are refreshed in both cases.
    /// </summary>
    private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
    {
      if (!ea.OptionsPages.Contains(typeof(OptUnitTestService)))
        return;
      bool wasEnabled = Options.Enabled;
      LoadOptions();
      if (!wasEnabled && Options.Enabled)
        _TestsSearcher.Enqueue(SolriNex.Source.ActiveSolution);
      if (wasEnabled && !Options.Enabled)
        StopProccessing();
      UpdateButtonsForActions();
    }

    private void EventNexus_ProjectRenamed(Project project, string oldName)
    {
      if (project == null)
        return;
      string projectName = project.Name;
      for (int i = 0, count = InternalTests.Count; i < count; i++)
      {
        TestMethod test = InternalTests[i];
        if (test.ProjectName == oldName)
          test.SetProjectName(projectName);
      }
    }

    /// <summary>
    /// When a debug session ends while a run is active, the run is treated as finished.
    /// </summary>
    private void EventNexus_DebuggerEnterDesignMode(DebuggerEnterModeEventArgs ea)
    {
      if (ServiceState == TestServiceState.Running)
        OnExecuteFinished();
    }

    private void EventNexus_EditorScrolled(EditorScrolledEventArgs ea)
    {
      ctxTileMenu.Hide();
      TileIcon.HideToolTip();
    }

    /// <summary>
    /// Replacing each removed file's tests with an empty collection removes them from the
    /// collection.
    /// </summary>
    private void EventNexus_ProjectItemRemoved(ProjectItem projectItem)
    {
      if (projectItem == null || projectItem.FileCount == 0)
        return;
      short fileCount = projectItem.FileCount;
      for (short i = 1; i <= fileCount; i++)
      {
        string projectItemPath = projectItem.FileNames[i];
        if (!string.IsNullOrEmpty(projectItemPath))
          InternalTests.ReplaceMethodsInFileOrFixture(projectItemPath, true, new TestMethodCollection());
      }
    }

    /// <summary>
    /// Locks on this, like the other handlers that touch the pending list. Each added file is
    /// recorded as "path*project", so that once the file is loaded or parsed it can be found in the
    /// right project.
    /// </summary>
    private void EventNexus_ProjectItemAdded(ProjectItem projectItem)
    {
      lock(this)
      {
        if (projectItem == null || projectItem.FileCount == 0)
          return;
        if (projectItem.ContainingProject == null)
          return;
        string projectName = projectItem.ContainingProject.Name;
        ProjectElement project = FindProjectInActiveSolution(projectName);
        if (project == null)
          return;
        short fileCount = projectItem.FileCount;
        for (short i = 1; i <= fileCount; i++)
        {
          string projectItemPath = projectItem.FileNames[i];
          _OpenedFilesToSearch.Add(string.Format("{0}*{1}", projectItemPath, projectName));
        }
      }
    }

    /// <summary>
    /// Iterates backwards because matches are removed from the list. For example, an entry
    /// "Foo.cs*Tests", when ea.FileName is "Foo.cs", resolves project Tests and queues that file at
    /// the front of the search.
    /// </summary>
    private void EventNexus_ProjectItemLoadedParsed(CacheElementUpdateEventArgs ea)
    {
      lock (this)
      {
        if (string.IsNullOrEmpty(ea.FileName))
          return;
        for (int i = _OpenedFilesToSearch.Count - 1; i >= 0; i--)
        {
          string fileName = _OpenedFilesToSearch[i];
          if (fileName.StartsWith(ea.FileName) && fileName.Contains("*"))
          {
            string projName = fileName.Split('*')[1];
            ProjectElement project = FindProjectInActiveSolution(projName);
            if (project != null)
            {
              ISourceFile sourceFile = project.FindDiskFile(ea.FileName);
              _TestsSearcher.EnqueueFirst(sourceFile);
              _OpenedFilesToSearch.Remove(fileName);
            }
          }
        }
      }
    }

    private void EventNexus_ZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
    {
      UpdateButtonsForActions();
    }

    #endregion Event handlers

    #region GUI handlers

    private void UnitTestService_TileMouseEnter(object sender, TileEventArgs ea)
    {
      TileIcon icon = GetActiveTile(ea.Tile);
      if (icon == null)
        return;
      ea.Tile.Invalidate();
      icon.ShowToolTip();
    }

    private void UnitTestService_TileMouseLeave(object sender, TileEventArgs ea)
    {
      TileIcon icon = GetActiveTile(ea.Tile);
      if (icon == null)
        return;
      ea.Tile.Invalidate();
      TileIcon.HideToolTip();
    }

    /// <summary>
    /// Ctrl+click runs the tile's tests immediately; a plain click opens the menu. Either way the
    /// mouse event is cancelled, so the editor does not also handle the click.
    /// </summary>
    private void UnitTestService_TileMouseDown(object sender, TileMouseEventArgs ea)
    {
      _ActiveTile = GetActiveTile(ea.Tile);
      if (_ActiveTile == null)
        return;
      TileIcon.HideToolTip();
      if (ControlKeyIsDown)
        RunItemAtTile();
      else
        ShowUnitTestMenuAtTile(ea.Tile);
      ea.MouseArgs.Cancel = true;
    }

    /// <summary>
    /// Shows the hand cursor over test tiles and cancels the editor's own cursor change.
    /// </summary>
    private void UnitTestService_TileSetCursor(object sender, TileSetCursorEventArgs ea)
    {
      TileIcon icon = GetActiveTile(ea.Tile);
      if (icon == null)
        return;
      Cursor.Current = Cursors.Hand;
      ea.SetCursorArgs.Cancel = true;
    }

    /// <summary>
    /// Run and Debug are enabled only while the service is ready. Their captions are plural for
    /// classes and namespaces. Copy message appears only for a single test that failed or was
    /// ignored, and the finally block sets its visibility even on an early return.
    /// </summary>
    private void ctxTileMenu_Opening(object sender, CancelEventArgs e)
    {
      bool showCopyMessage = false;
      try
      {
        bool enableUnitTestItems = ServiceState == TestServiceState.ServiceReady;
        ctxTileDebugItem.Enabled = enableUnitTestItems;
        ctxTileRunItem.Enabled = enableUnitTestItems;
        IElement element = GetElementAtTile();
        if (element == null)
          return;
        TestMethodCollection tests = null;
        if (!(element is IMethodElement))
        {
          if (element is IClassElement)
            tests = InternalTests.GetTestsByFixture(element.FullName);
          else if (element is Namespace)
            tests = InternalTests.GetTestsByNamespace(element.FullName);
          if (tests == null || tests.Count == 0)
            return;
          ctxTileRunItem.Text = "Run tests";
          ctxTileDebugItem.Text = "Debug tests";
        }
        else
        {
          ctxTileRunItem.Text = "Run test";
          ctxTileDebugItem.Text = "Debug test";
        }

        TestMethod method = InternalTests[element.FullName];
        if (method != null)
        {
          if (method.Status == TestStatus.FailedWithChanges
            || method.Status == TestStatus.Failed
            || method.Status == TestStatus.Ignored)
            showCopyMessage = true;
        }
      }
      finally 
      {
        ctxTileCopyMessage.Visible = showCopyMessage;
      }
    }

    private void ctxTileRunItem_Click(object sender, EventArgs e)
    {
      RunItemAtTile();
    }

    private void ctxTileDebugItem_Click(object sender, EventArgs e)
    {
      DebugItemAtTile();
    }

    /// <summary>
    /// Copies the active tile's tooltip with its markup tags removed.
    /// </summary>
    private void ctxTileCopyMessage_Click(object sender, EventArgs e)
    {
      if (_ActiveTile == null)
        return;
      string copyText = this.RemoveHtmlTags(_ActiveTile.ToolTipText);
      Clipboard.SetText(copyText);
    }

    /// <summary>
    /// Uses the element enclosing the caret: a method runs its test, and any type is treated as a
    /// fixture.
    /// </summary>
    private void actRunTest_Execute(ExecuteEventArgs ea)
    {
      IElement element = GetActiveValidElement();
      if (element == null)
        return;
      if (element is IMethodElement)
      {
        Execute(InternalTests[element.FullName]);
        return;
      }
      Execute(InternalTests.GetTestsByFixture(element.FullName));
    }

    private void actDebugTest_Execute(ExecuteEventArgs ea)
    {
      IElement element = GetActiveValidElement();
      if (element == null)
        return;
      if (element is IMethodElement)
      {
        Debug(InternalTests[element.FullName]);
        return;
      }
      Debug(InternalTests.GetTestsByFixture(element.FullName));
    }

    #endregion GUI handlers

    /// <summary>
    /// Locked on this because it runs on the searcher's side. A file scope replaces that file's
    /// tests, repaints it and records its time. A type scope replaces the fixture's tests, and a
    /// method scope replaces one test. Progress is reported only while more than 10 items remain.
    /// </summary>
    private void TestsSearcher_ScopeChecked(IElement scope, TestMethodCollection tests)
    {
      lock(this)
      {
        try
        {
          if (scope == null || tests == null)
            return;
          if (SolriNex.Source == null || SolriNex.Source.ActiveSolution == null || SolriNex.Source.ActiveSolution.IsEmpty)
            return;
          if (scope is ISourceFile)
          {
            InternalTests.ReplaceMethodsInFileOrFixture(scope.Name, true, tests);
            RepaintIfNeeded(scope.Name);
            StoreFileDate(scope.Name);
          }
          else if (scope is ITypeElement)
            InternalTests.ReplaceMethodsInFileOrFixture(scope.FullName, false, tests);
          else if (scope is IMethodElement && tests.Count > 0)
            InternalTests.ReplaceMethod(tests[0]);
          if (_TestsSearcher.RemainingItems > 10 && ProgressVisualizer != null)
            ProgressVisualizer.ItemProcessed(scope, _TestsSearcher.TotalCount, _TestsSearcher.RemainingItems);
        }
        catch (Exception ex)
        {
          Log.SendException(ex);
        }
      }
    }

    /// <summary>
    /// Closes the visualizer, returns the state to ServiceReady and ends the update batch, which
    /// releases any WaitEndOfSearch loop.
    /// </summary>
    private void TestsSearcher_SearchFinished()
    {
      if (_ProgressVisualizer != null)
      {
        _ProgressVisualizer.ProcessingFinished();
        _ProgressVisualizer = null;
      }
      _ServiceState = TestServiceState.ServiceReady;
      OnEndTestsUpdate();
    }

    /// <summary>
    /// Resolves any name starting with "CR_UnitTestRunner" to the assembly holding
    /// RemoteUnitTestService. Other names return null, so other resolvers can handle them.
    /// </summary>
    private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {
      bool result = args.Name.StartsWith("CR_UnitTestRunner");
      if (!result)
        return null;
      return typeof(RemoteUnitTestService).Assembly;
    }

    /// <summary>
    /// Ignored while a search or a run is in progress. It queues the whole solution if that was not
    /// done yet and waits before running.
    /// </summary>
    private void actRunSolutionTests_Execute(ExecuteEventArgs ea)
    {
      if (_Updating || ServiceState == TestServiceState.Running)
        return;
      FindTestsInSolutionIfNeeded();
      WaitEndOfSearch();
      if (InternalTests == null || InternalTests.Count == 0)
        return;
      RunTests(SolriNex.Source.ActiveSolution);
    }

    private void actRunProjectTests_Execute(ExecuteEventArgs ea)
    {
      if (_Updating || ServiceState == TestServiceState.Running)
        return;
      ProjectElement project = GetSelectedProject();
      if (project == null)
        return;
      FindTestsInProjectIfNeeded(project);
      WaitEndOfSearch();
      if (InternalTests == null || InternalTests.Count == 0)
        return;
      RunTests(project);
    }

    /// <summary>
    /// Does not start a search; it uses only tests already known.
    /// </summary>
    private void actRunTestsAtCursor_Execute(ExecuteEventArgs ea)
    {
      if (InternalTests == null || InternalTests.Count == 0)
        return;
      if (_Updating || ServiceState == TestServiceState.Running)
        return;
      object test = GetTestObjectAtCaret();
      if (test == null)
        return;
      TestMethod method = test as TestMethod;
      if (method != null)
      {
        Execute(method);
        return;
      }
      TestMethodCollection tests = test as TestMethodCollection;
      if (tests != null)
        Execute(tests);
    }

    /// <summary>
    /// Forces a search of the selected item's files and waits for it, so new or edited tests are
    /// included.
    /// </summary>
    private void actRunFileTests_Execute(ExecuteEventArgs ea)
    {
      if (_Updating || ServiceState == TestServiceState.Running)
        return;
      List<SourceFile> files = GetSelectedProjectItemsWithTests(true);
      if (files == null || files.Count == 0)
        return;
      if (InternalTests == null || InternalTests.Count == 0)
        return;
      RunTests(files);
    }

    private void actDebugTestsAtCursor_Execute(ExecuteEventArgs ea)
    {
      if (InternalTests == null || InternalTests.Count == 0)
        return;
      if (_Updating || ServiceState == TestServiceState.Running)
        return;
      object test = GetTestObjectAtCaret();
      if (test == null)
        return;
      TestMethod method = test as TestMethod;
      if (method != null)
      {
        Debug(method);
        return;
      }
      TestMethodCollection tests = test as TestMethodCollection;
      if (tests != null)
        Debug(tests);
    }

    private void actRepeatLastTests_Execute(ExecuteEventArgs ea)
    {
      RepeatLastTests();
    }

    private void actCodeViewButton_PositionMenuButton(PositionMenuButtonEventArgs ea)
    {
      SortCodeViewButtons(ea.Container);
    }

    #region ITestListListener

    #region Events

    public event TestEmptyHandler BeginTestsUpdate;
    public event TestEmptyHandler EndTestsUpdate;
    public event TestEmptyHandler ExecuteFinished;
    public event TestEmptyHandler ExecuteStarted;
    public event TestEmptyHandler TestsCleared;
    public event TestChangedHandler TestChanged;
    public event TestHandler TestAdded;
    public event TestHandler TestRemoved;
    public event TestRowHandler TestRowExecuted;
    public event TestHandler TestExecuted;
    public event TestHandler TestStartExecute;
    public event TestExecuteProgressChangedHandler TestExecuteProgressChanged;

    #endregion Events

    #region Fire events

    /// <summary>
    /// Only the first call of a batch raises BeginTestsUpdate. Exceptions from handlers are logged,
    /// not thrown.
    /// </summary>
    private void OnBeginTestsUpdate()
    {
      if (_Updating)
        return;
      _Updating = true;
      if (BeginTestsUpdate != null)
      {
        try
        {
          BeginTestsUpdate();
        }
        catch (Exception ex)
        {
          Log.SendException(ex);
        }
      }
    }

    /// <summary>
    /// Clears _Updating only after the handlers have run, so WaitEndOfSearch keeps waiting until
    /// listeners have seen the end.
    /// </summary>
    private void OnEndTestsUpdate()
    {
      Log.Send(string.Format("TestRunnerServer End update. Updating={0}", _Updating));
      if (!_Updating)
        return;
      if (EndTestsUpdate != null)
      {
        try
        {
          EndTestsUpdate();
        }
        catch (Exception ex)
        {
          Log.SendException(ex);
        }
      }
      _Updating = false;
    }

    /// <summary>
    /// Reached from the runner, from AbortTestRun and from the debugger returning to design mode.
    /// Only a Running state is finished here. It clears the cache, writes the summary, resets the
    /// counter and posts ExecuteFinished to the main thread. Afterwards it starts any deferred
    /// solution search.
    /// </summary>
    public void OnExecuteFinished()
    {
      // The channel is released on the main thread: the runner calls this through the channel, and stopping a
      // channel ends the calls it is serving (Mono aborts their threads).
      _MainThreadContext.Post(e => UnregisterServerChannel(), null);
      if (ServiceState != TestServiceState.Running)
        return;
      UnregisterFeedback();
      _ServiceState = TestServiceState.ServiceReady;
      AssemblySearcher.ClearCache();
      WriteFinishTestMessage();
      _TestsRunned = 0;
      if (ExecuteFinished == null)
        return;
      try
      {
        _MainThreadContext.Post(e => ExecuteFinished(), null);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
      if (_NeedSearchAllTests)
        FindTestsInSolutionIfNeeded();
    }

    /// <summary>
    /// Called by the runner. The event is posted to the main thread.
    /// </summary>
    public void OnExecuteStarted()
    {
      if (ExecuteStarted == null)
        return;
      _ServiceState = TestServiceState.Running;
      try
      {
        _MainThreadContext.Post(e => ExecuteStarted(), null);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    private void OnTestsCleared()
    {
      if (TestsCleared == null)
        return;
      try
      {
        TestsCleared();
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    /// <summary>
    /// Always posted to the main thread, because repainting the view and the TestChanged handlers
    /// need the UI thread.
    /// </summary>
    private void OnTestsChanged(TestMethod test, TestStatus oldStatus)
    {
      try
      {
        _MainThreadContext.Post(e =>
          {
            RepaintIfNeeded(test);
            if (TestChanged != null)
              TestChanged(test, oldStatus);
        }, null);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    /// <summary>
    /// Suppressed while a project is being analysed. Send is used rather than Post, so the listener
    /// sees each addition before the collection changes further.
    /// </summary>
    private void OnTestAdded(TestMethod test)
    {
      if (TestAdded == null)
        return;
      if (ServiceState == TestServiceState.AnalysingSolution)
        return;
      try
      {
        _MainThreadContext.Send(e => TestAdded(test), null );
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    private void OnTestRemoved(TestMethod test)
    {
      if (TestRemoved == null)
        return;
      if (ServiceState == TestServiceState.AnalysingSolution)
        return;
      try
      {
        _MainThreadContext.Send(e => TestRemoved(test), null);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    /// <summary>
    /// Progress uses the count minus one, so a run of 4 reports 0, 25, 50 and 75. A value is raised
    /// only when it differs from the last one.
    /// </summary>
    private void OnTestExecuted(TestMethod test)
    {
      LogTestResultInOutputWindow(test);
      if (ServiceState == TestServiceState.Running && _TestsForRun != null)
      {
        _TestsRunned++;
        int newPercentComplete = ((_TestsRunned - 1) * 100) / _TotalTestCount;
        if(newPercentComplete != _PercentageComplete)
        {
          _PercentageComplete = newPercentComplete;
          OnTestExecuteProgressChanged(_PercentageComplete);
        }
      }
      if (TestExecuted == null)
        return;
      try
      {
        _MainThreadContext.Post(e => TestExecuted(test), null);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    private void OnTestStartExecute(TestMethod test)
    {
      if (TestStartExecute == null)
        return;
      try
      {
        _MainThreadContext.Post(e => TestStartExecute(test), null);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    private void OnTestRowExecuted(TestMethod test, TestResult result)
    {
      if (TestRowExecuted == null)
        return;
      try
      {
        _MainThreadContext.Post(e => TestRowExecuted(test, result), null);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    private void OnTestExecuteProgressChanged(int percent)
    {
      UpdateFeedbackProgress(percent);
      if (TestExecuteProgressChanged == null)
        return;
      try
      {
        _MainThreadContext.Post(e => TestExecuteProgressChanged(percent), null);
      }
      catch (Exception ex)
      {
        Log.SendException(ex);
      }
    }

    #endregion Fire events

    /// <summary>
    /// These listener methods receive calls from TestMethod.Listener and from the runner, and
    /// forward each one to its matching event raiser.
    /// </summary>
    public void RowTestExecuteFinished(TestMethod test, TestResult result)
    {
      OnTestRowExecuted(test, result);
    }

    public void TestExecuteFinished(TestMethod test)
    {
      OnTestExecuted(test);
    }

    public void TestExecuteStarted(TestMethod test)
    {
      OnTestStartExecute(test);
    }

    public void Added(TestMethod test)
    {
      OnTestAdded(test);
    }

    public void Changed(TestMethod test, TestStatus oldStatus)
    {
      OnTestsChanged(test, oldStatus);
    }

    public void Cleared()
    {
      OnTestsCleared();
    }

    public void Removed(TestMethod test)
    {
      OnTestRemoved(test);
    }

    #endregion

    #region Delegates

    /// <summary>
    /// Signatures of the events above.
    /// </summary>
    public delegate void TestChangedHandler(TestMethod test, TestStatus oldStatus);
    public delegate void TestEmptyHandler();
    public delegate void TestExecuteProgressChangedHandler(int percent);
    public delegate void TestHandler(TestMethod test);
    public delegate void TestRowHandler(TestMethod test, TestResult result);

    #endregion Delegates
  }
}
