/*
 * Forwards each event of a designer-droppable component to the event of the same kind on
 * EventNexus, which is reached through its type name, so every instance feeds the same shared
 * events. Each add or remove accessor first updates a private delegate-to-count table through
 * AddHandler or RemoveHandler, then passes the same delegate on with += or -=. The table records
 * what this instance subscribed, and Dispose hands it to EventNexus.RemoveHandlers before
 * disposing the base class. ISupportInitialize calls from designer-generated code reach two
 * protected virtual hooks, which are empty here so that derived components can override them.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Collections;

namespace DevExpress.ZenmeRix.PlugInCore {
  /// <summary>
  /// Marked as a toolbox item so the forms designer offers it for dropping onto a design surface.
  /// The private _Handlers table is null until the first subscription, and it returns to null when
  /// its last entry is removed and after disposal, so every reader checks for null first. Its keys
  /// are the subscribed delegates and its values are boxed int counts. Hashtable compares keys with
  /// Delegate.Equals, so two separately created delegates of the same type for the same target and
  /// method share one entry.
  /// </summary>
  [ToolboxItem(true)]
  public class ZenmeRixEvents : DevExpress.SolriNex.Core.CoreEventHub, ISupportInitialize {
    // Fields
    private Hashtable _Handlers;

    // Constructors
    public ZenmeRixEvents(IContainer container) : base() {
      // Registering with the container lets a standard Container dispose this component when the
      // container itself is disposed, and that runs Dispose(true) below. A null container throws
      // NullReferenceException here, after the base constructor has already run.
      container.Add(this);
    }

    /// <summary>
    /// Used when the component is created in code without a container. The caller then owns
    /// disposal, and only Dispose passes the recorded subscriptions to EventNexus.RemoveHandlers.
    /// </summary>
    public ZenmeRixEvents() : base() {
    }

    // Methods
    protected override void Dispose(bool disposing) {
      // Only the explicit-dispose path touches the table. When disposing is false, the Hashtable
      // is left alone, following the usual finalizer rule that other managed objects may already
      // have been collected.
      if (disposing) {
        // The table is null when nothing was ever subscribed or when every subscription has been
        // removed again, and in those cases nothing is passed to the nexus.
        if (_Handlers != null)
          DevExpress.SolriNex.Core.EventNexus.RemoveHandlers(_Handlers);
        // Clearing the field makes a second Dispose call skip the nexus call. A subscription made
        // after disposal starts a fresh table through AddHandler.
        _Handlers = null;
      }
      // The base class is disposed last, so its teardown runs after this instance's recorded
      // subscriptions have been handed to the nexus.
      base.Dispose(disposing);
    }
    /// <summary>
    /// The explicit implementation keeps BeginInit off the public surface. Designer-generated code
    /// reaches it by casting to ISupportInitialize and calls it before setting properties and
    /// wiring events.
    /// </summary>
    void ISupportInitialize.BeginInit() {
      BeginInit();
    }
    /// <summary>
    /// Called by generated code after its initialization block ends. It forwards to the overridable
    /// hook so a derived component can act once every property and event in that block has been
    /// set.
    /// </summary>
    void ISupportInitialize.EndInit() {
      EndInit();
    }
    /// <summary>
    /// Empty here. An override runs before the designer's initialization block, and calling this
    /// base version adds nothing.
    /// </summary>
    protected virtual void BeginInit() {
    }
    /// <summary>
    /// Empty here. An override runs once the initialization block is complete, and there is no base
    /// behaviour to preserve.
    /// </summary>
    protected virtual void EndInit() {
    }
    /// <summary>
    /// Increments the count recorded for a delegate and creates the table on first use. The key is
    /// only the delegate, so the count spans every event at once: a BuildEventHandler for one
    /// method added to BuildBegin and then to BuildDone gives one entry with count 2. A null
    /// delegate throws ArgumentNullException from Hashtable.ContainsKey, before the accessor
    /// reaches the nexus.
    /// </summary>
    private void AddHandler(object handler) {
      // Lazy creation means a component that never gets a subscriber never allocates a table. It
      // matches RemoveHandler, which drops the table once it is empty.
      if (_Handlers == null)
        _Handlers = new Hashtable();
      // The first subscription of a delegate stores 1. The value is boxed, which is why the else
      // branch unboxes it with an int cast.
      if (!_Handlers.ContainsKey(handler))
        _Handlers.Add(handler, 1);
      else {
        // Only this method and RemoveHandler write values, and both write ints, so this cast
        // cannot meet any other type.
        int count = (int) _Handlers[handler];
        // Writes the incremented count back; for example, a third add of the same delegate turns 2
        // into 3.
        _Handlers[handler] = count + 1;
      }
    }
    /// <summary>
    /// Undoes one AddHandler count for a delegate, removing the key when the count would reach zero
    /// and dropping the table when it becomes empty. Delegates never recorded by this instance
    /// leave the table unchanged, but the calling accessor still unsubscribes them from the nexus
    /// afterwards.
    /// </summary>
    private void RemoveHandler(object handler) {
      // Returning early when the table is absent also means a null delegate never reaches
      // ContainsKey in that state. With a table present, a null delegate throws
      // ArgumentNullException on the next check.
      if (_Handlers == null)
        return;
      // A delegate subscribed through another instance, or already removed as many times as it was
      // added, is ignored. This keeps every stored count at 1 or more.
      if (!_Handlers.ContainsKey(handler))
        return;
      // Stored counts are always at least 1, because a key at 1 is deleted rather than
      // decremented.
      int count = (int) _Handlers[handler];
      // Worked case: a delegate added twice holds 2. The first remove writes 1 in the else branch,
      // and the second remove takes this branch and deletes the key.
      if (count == 1) {
        // Deleting the key instead of storing 0 keeps every entry a positive count of live
        // subscriptions for what Dispose passes on.
        _Handlers.Remove(handler);
        // Setting the field to null restores the never-subscribed state, so Dispose skips the
        // nexus call and the next AddHandler creates a new table.
        if (_Handlers.Count == 0)
          _Handlers = null;
      }
      else
        _Handlers[handler] = count - 1;
    }


    // Events
    #region BuildBegin
    [Category("Build"), Description("Occurs before the solution builds, before a batch build begins, or just before a project begins to build.")]
    public event DevExpress.SolriNex.Core.BuildEventHandler BuildBegin {
      // Every event in this class uses this accessor pattern: the first line keeps this instance's
      // count table in step, and the second forwards the same delegate to the shared nexus event.
      // All instances feed the same nexus events, so a handler added through one instance can be
      // removed through another. Only the counts are kept per instance.
      add {
        // The count is updated before the += runs, so a null value fails in AddHandler and never
        // reaches the nexus.
        AddHandler(value);
        // BuildBegin and BuildDone both take BuildEventHandler, so one method hooked to both
        // events shares a single table key.
        DevExpress.SolriNex.Core.EventNexus.BuildBegin += value;
      }
      // Removal mirrors the add order: the count is decremented first, then the delegate is taken
      // off the nexus event.
      remove {
        // A delegate this instance never recorded passes through RemoveHandler unchanged, yet the
        // next line still removes it from the nexus event.
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.BuildBegin -= value;
      }
    }
    #endregion // BuildBegin

    #region BuildDone
    /// <summary>
    /// Uses the same BuildEventHandler type as BuildBegin. Removing a handler from one of the two
    /// events leaves a count of 1 for the other.
    /// </summary>
    [Category("Build"), Description("Occurs after a solution build completes.")]
    public event DevExpress.SolriNex.Core.BuildEventHandler BuildDone {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.BuildDone += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.BuildDone -= value;
      }
    }
    #endregion // BuildDone

    #region ProjectBuildBegin
    /// <summary>
    /// BuildProjectBeginHandler is used by no other event here, so each of its table entries
    /// reflects subscriptions to this event alone.
    /// </summary>
    [Category("Build"), Description("Occurs when a project configuration build begins.")]
    public event DevExpress.SolriNex.Core.BuildProjectBeginHandler ProjectBuildBegin {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectBuildBegin += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectBuildBegin -= value;
      }
    }
    #endregion // ProjectBuildBegin

    #region ProjectBuildDone
    /// <summary>
    /// Its delegate type differs from ProjectBuildBegin's, so begin and done handlers for the same
    /// object never collide in the table.
    /// </summary>
    [Category("Build"), Description("Occurs after a project configuration build completes.")]
    public event DevExpress.SolriNex.Core.BuildProjectDoneHandler ProjectBuildDone {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectBuildDone += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectBuildDone -= value;
      }
    }
    #endregion // ProjectBuildDone

    #region CommandExecuting
    /// <summary>
    /// The hidden BeforeExecuteCommand event near the end of the class points callers here through
    /// its Obsolete message. The two events use different delegate types and different nexus
    /// events, so moving a handler from one to the other also means changing its delegate type.
    /// </summary>
    [Category("Commands"), Description("Occurs when a Visual Studio command is about to execute.")]
    public event DevExpress.SolriNex.Core.CommandExecutingEventHandler CommandExecuting {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.CommandExecuting += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.CommandExecuting -= value;
      }
    }
    #endregion // CommandExecuting
    #region CommandExecuted
    /// <summary>
    /// AfterExecuteCommand's Obsolete message names this event. A component subscribing through
    /// both records two distinct keys, because the delegate types differ.
    /// </summary>
    [Category("Commands"), Description("Occurs when Visual Studio command has been executed.")]
    public event DevExpress.SolriNex.Core.CommandExecutedEventHandler CommandExecuted {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.CommandExecuted += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.CommandExecuted -= value;
      }
    }
    #endregion // CommandExecuted


    #region DebuggerContextChanged
    /// <summary>
    /// Each of the six debugger events has its own delegate type, so a handler's count for one
    /// debugger event never mixes with another's.
    /// </summary>
    [Category("Debugger"), Description("Occurs whenever the current process, program, thread, or stack is changed.")]
    public event DevExpress.SolriNex.Core.DebuggerContextChangedHandler DebuggerContextChanged {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DebuggerContextChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DebuggerContextChanged -= value;
      }
    }
    #endregion // DebuggerContextChanged

    #region DebuggerEnterBreakMode
    /// <summary>
    /// Forwards to a nexus event of the identical name, so renaming either side requires changing
    /// both accessors together.
    /// </summary>
    [Category("Debugger"), Description("Occurs when the debugger enters break mode. This event is fired regardless of how break mode is established.")]
    public event DevExpress.SolriNex.Core.DebuggerEnterBreakModeHandler DebuggerEnterBreakMode {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DebuggerEnterBreakMode += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DebuggerEnterBreakMode -= value;
      }
    }
    #endregion // DebuggerEnterBreakMode

    #region DebuggerEnterDesignMode
    /// <summary>
    /// Adding the same delegate twice raises its count to 2 and subscribes it twice on the nexus.
    /// Two removes are then needed before the key leaves the table.
    /// </summary>
    [Category("Debugger"), Description("Occurs when the debugger leaves run mode or debug mode. This event is fired whenever design mode is established after debugging.")]
    public event DevExpress.SolriNex.Core.DebuggerEnterDesignModeHandler DebuggerEnterDesignMode {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DebuggerEnterDesignMode += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DebuggerEnterDesignMode -= value;
      }
    }
    #endregion // DebuggerEnterDesignMode

    #region DebuggerEnterRunMode
    /// <summary>
    /// If this is the last entry this instance holds, removing its only DebuggerEnterRunMode
    /// handler sets the table back to null.
    /// </summary>
    [Category("Debugger"), Description("Occurs when entering run mode. This event may not fire when stepping. It is typically best used when you are updating the user interface.")]
    public event DevExpress.SolriNex.Core.DebuggerEnterRunModeHandler DebuggerEnterRunMode {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DebuggerEnterRunMode += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DebuggerEnterRunMode -= value;
      }
    }
    #endregion // DebuggerEnterRunMode

    #region DebuggerExceptionNotHandled

    /// <summary>
    /// Its handler type is distinct from DebuggerExceptionThrown's, so a class handling both must
    /// supply a separate delegate for each.
    /// </summary>
    [Category("Debugger"), Description("Occurs before OnEnterBreakMode.")]
    public event DevExpress.SolriNex.Core.DebuggerExceptionNotHandledHandler DebuggerExceptionNotHandled {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DebuggerExceptionNotHandled += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DebuggerExceptionNotHandled -= value;
      }
    }
    #endregion // DebuggerExceptionNotHandled

    #region DebuggerExceptionThrown
    /// <summary>
    /// The property grid shows the Description text for the event, and the Debugger category groups
    /// it with the other five debugger events.
    /// </summary>
    [Category("Debugger"), Description("Thrown before OnEnterBreakMode.")]
    public event DevExpress.SolriNex.Core.DebuggerExceptionThrownHandler DebuggerExceptionThrown {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DebuggerExceptionThrown += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DebuggerExceptionThrown -= value;
      }
    }
    #endregion // DebuggerExceptionThrown

    #region WindowActivated
    /// <summary>
    /// WindowActivatedHandler is used only by this event, unlike WindowClosing and WindowCreated,
    /// which share WindowHandler.
    /// </summary>
    [Category("Window"), Description("Occurs when a window or document receives focus.")]
    public event DevExpress.SolriNex.Core.WindowActivatedHandler WindowActivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.WindowActivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.WindowActivated -= value;
      }
    }
    #endregion // WindowActivated

    #region WindowClosing
    /// <summary>
    /// Shares WindowHandler with WindowCreated. A method subscribed to both through one instance is
    /// one table entry with count 2.
    /// </summary>
    [Category("Window"), Description("Occurs when a window or document closes.")]
    public event DevExpress.SolriNex.Core.WindowHandler WindowClosing {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.WindowClosing += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.WindowClosing -= value;
      }
    }
    #endregion // WindowClosing

    #region WindowCreated
    /// <summary>
    /// Worked case: add h here (count 1), add h to WindowClosing (count 2), then remove h here. The
    /// table holds h with count 1, and on the nexus only the WindowClosing subscription remains.
    /// </summary>
    [Category("Window"), Description("Occurs when a window is created or a document is opened.")]
    public event DevExpress.SolriNex.Core.WindowHandler WindowCreated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.WindowCreated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.WindowCreated -= value;
      }
    }
    #endregion // WindowCreated

    #region WindowMoved
    /// <summary>
    /// Has a delegate type of its own, so its counts are independent of the other window events.
    /// </summary>
    [Category("Window"), Description("Occurs when a window is moved.")]
    public event DevExpress.SolriNex.Core.WindowMovedHandler WindowMoved {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.WindowMoved += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.WindowMoved -= value;
      }
    }
    #endregion // WindowMoved

    #region DocumentClosing
    /// <summary>
    /// DocumentEventHandler is shared by DocumentClosing, DocumentOpened, DocumentSaved,
    /// DocumentActivated and DocumentDeactivated. One handler on all five counts 5 under a single
    /// key.
    /// </summary>
    [Category("Document"), Description("Occurs when a document is closing.")]
    public event DevExpress.SolriNex.Core.DocumentEventHandler DocumentClosing {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentClosing += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentClosing -= value;
      }
    }
    #endregion // DocumentClosing

    #region DocumentOpened
    /// <summary>
    /// DocumentOpening below uses a different delegate type, so opening and opened handlers are
    /// counted separately.
    /// </summary>
    [Category("Document"), Description("Occurs when a document is opened.")]
    public event DevExpress.SolriNex.Core.DocumentEventHandler DocumentOpened {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentOpened += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentOpened -= value;
      }
    }
    #endregion // DocumentOpened

    #region DocumentOpening
    /// <summary>
    /// DocumentOpeningEventHandler is used only here, so this event's key never merges with the
    /// DocumentEventHandler group.
    /// </summary>
    [Category("Document"), Description("Occurs when a document is opening.")]
    public event DevExpress.SolriNex.Core.DocumentOpeningEventHandler DocumentOpening {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentOpening += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentOpening -= value;
      }
    }
    #endregion // DocumentOpening

    #region DocumentSaved
    /// <summary>
    /// Part of the DocumentEventHandler group. The count for a shared handler reaches zero only
    /// after it has been removed from every group event it was added to through this instance.
    /// </summary>
    [Category("Document"), Description("Occurs when a document is saved.")]
    public event DevExpress.SolriNex.Core.DocumentEventHandler DocumentSaved {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentSaved += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentSaved -= value;
      }
    }
    #endregion // DocumentSaved

    #region DocumentRenamed
    /// <summary>
    /// DocumentRenamedEventHandler is separate from the DocumentEventHandler group and from the
    /// types used by ProjectRenamed and SolutionRenamed.
    /// </summary>
    [Category("Document"), Description("Occurs when a document is renamed.")]
    public event DevExpress.SolriNex.Core.DocumentRenamedEventHandler DocumentRenamed {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentRenamed += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentRenamed -= value;
      }
    }
    #endregion // DocumentRenamed

    #region DocumentActivated
    /// <summary>
    /// Its delegate type differs from that of TextDocumentActivated below, so a component listening
    /// to both records two keys.
    /// </summary>
    [Category("Document"), Description("Occurs when a document is activated.")]
    public event DevExpress.SolriNex.Core.DocumentEventHandler DocumentActivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentActivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentActivated -= value;
      }
    }
    #endregion // DocumentActivated

    #region DocumentDeactivated
    /// <summary>
    /// Last member of the DocumentEventHandler group. One method subscribed to both
    /// DocumentActivated and this event is counted 2 under one key.
    /// </summary>
    [Category("Document"), Description("Occurs when a document is deactivated.")]
    public event DevExpress.SolriNex.Core.DocumentEventHandler DocumentDeactivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentDeactivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentDeactivated -= value;
      }
    }
    #endregion // DocumentDeactivated

    #region TextDocumentActivated
    /// <summary>
    /// Its Description repeats DocumentActivated's text, so in the property grid the two events
    /// differ only by name and handler type.
    /// </summary>
    [Category("Document"), Description("Occurs when a document is activated.")]
    public event DevExpress.SolriNex.Core.TextDocumentEventHandler TextDocumentActivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.TextDocumentActivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.TextDocumentActivated -= value;
      }
    }
    #endregion // TextDocumentActivated

    #region TextDocumentDeactivated
    /// <summary>
    /// Shares TextDocumentEventHandler with TextDocumentActivated, making the pair a counting group
    /// of two events.
    /// </summary>
    [Category("Document"), Description("Occurs when a document is deactivated.")]
    public event DevExpress.SolriNex.Core.TextDocumentEventHandler TextDocumentDeactivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.TextDocumentDeactivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.TextDocumentDeactivated -= value;
      }
    }
    #endregion // TextDocumentDeactivated

    #region DocumentLanguageChanged
    /// <summary>
    /// Has a dedicated handler type, and so does DocumentExtensionChanged below, so their counts
    /// stay independent of each other.
    /// </summary>
    [Category("Document"), Description("Occurs when a document with a different source language is activated.")]
    public event DevExpress.SolriNex.Core.DocumentLanguageChangedHandler DocumentLanguageChanged {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentLanguageChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentLanguageChanged -= value;
      }
    }
    #endregion // DocumentLanguageChanged

    #region DocumentExtensionChanged
    /// <summary>
    /// The property grid shows this long Description as written. The accessors contain nothing
    /// specific to file extensions.
    /// </summary>
    [Category("Document"), Description("Occurs when the file extension of a newly activated document is different from the file extension of the previously active document.")]
    public event DevExpress.SolriNex.Core.DocumentExtensionChangedHandler DocumentExtensionChanged {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentExtensionChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DocumentExtensionChanged -= value;
      }
    }
    #endregion // DocumentExtensionChanged

    #region DesignerDeactivated
    /// <summary>
    /// DesignerHandler is shared with DesignerActivated just below, so one method on both events is
    /// one entry counted 2.
    /// </summary>
    [Category("Designer"), Description("Occurs when a designer is deactivated.")]
    public event DevExpress.SolriNex.Core.DesignerHandler DesignerDeactivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DesignerDeactivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DesignerDeactivated -= value;
      }
    }
    #endregion // DesignerDeactivated

    #region DesignerActivated
    /// <summary>
    /// Declaration order has no effect on counting; only the shared DesignerHandler type links this
    /// event to DesignerDeactivated.
    /// </summary>
    [Category("Designer"), Description("Occurs when a designer is activated.")]
    public event DevExpress.SolriNex.Core.DesignerHandler DesignerActivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DesignerActivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.DesignerActivated -= value;
      }
    }
    #endregion // DesignerActivated

    #region ProjectSelectionChange
    /// <summary>
    /// DefaultHandler is the most widely shared type in the class. Thirteen events, from
    /// ProjectSelectionChange to VisualStudioDeactivated, take it, and one delegate across all of
    /// them is one counting key.
    /// </summary>
    [Category("Project Selection"), Description("Occurs when a selection in the Solution Explorer changes. This event is also fired when project files are renamed.")]
    public event DevExpress.SolriNex.Core.DefaultHandler ProjectSelectionChange {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectSelectionChange += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectSelectionChange -= value;
      }
    }
    #endregion // ProjectSelectionChange

    #region AfterClosingSolution
    /// <summary>
    /// The public name differs from the nexus event it forwards to, AfterSolutionClosing, so anyone
    /// tracing this event on the nexus side must search for that name.
    /// </summary>
    [Category("Solution"), Description("Occurs immediately after closing a solution.")]
    public event DevExpress.SolriNex.Core.DefaultHandler AfterClosingSolution {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.AfterSolutionClosing += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.AfterSolutionClosing -= value;
      }
    }
    #endregion // AfterClosingSolution

    #region BeforeClosingSolution
    /// <summary>
    /// Forwards to BeforeSolutionClosing, whose word order is swapped in the same way as its After
    /// counterpart. One DefaultHandler on both events is one key counted 2.
    /// </summary>
    [Category("Solution"), Description("Occurs immediately before closing a solution.")]
    public event DevExpress.SolriNex.Core.DefaultHandler BeforeClosingSolution {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.BeforeSolutionClosing += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.BeforeSolutionClosing -= value;
      }
    }
    #endregion // BeforeClosingSolution

    #region SolutionOpened
    /// <summary>
    /// Its nexus name matches its own. An instance that adds one method to both SolutionOpened and
    /// AfterClosingSolution holds it once with count 2.
    /// </summary>
    [Category("Solution"), Description("Occurs immediately after opening a solution or project.")]
    public event DevExpress.SolriNex.Core.DefaultHandler SolutionOpened {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SolutionOpened += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SolutionOpened -= value;
      }
    }
    #endregion // SolutionOpened

    #region ProjectAdded
    /// <summary>
    /// ProjectHandler is shared with ProjectRemoved only; ProjectRenamed below takes its own
    /// ProjectRenamedHandler.
    /// </summary>
    [Category("Solution"), Description("Occurs immediately after adding a project to the solution.")]
    public event DevExpress.SolriNex.Core.ProjectHandler ProjectAdded {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectAdded += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectAdded -= value;
      }
    }
    #endregion // ProjectAdded

    #region ProjectRemoved
    /// <summary>
    /// Removing a handler from this event while it is still on ProjectAdded decrements the shared
    /// count from 2 to 1 rather than deleting the key.
    /// </summary>
    [Category("Solution"), Description("Occurs immediately after removing a project from the solution.")]
    public event DevExpress.SolriNex.Core.ProjectHandler ProjectRemoved {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectRemoved += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectRemoved -= value;
      }
    }
    #endregion // ProjectRemoved

    #region ProjectRenamed
    /// <summary>
    /// Has a unique delegate type, so rename handlers are counted apart from the added and removed
    /// pair.
    /// </summary>
    [Category("Solution"), Description("Occurs immediately after renaming a project in the solution.")]
    public event DevExpress.SolriNex.Core.ProjectRenamedHandler ProjectRenamed {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectRenamed += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectRenamed -= value;
      }
    }
    #endregion // ProjectRenamed

    #region QueryCloseSolution
    /// <summary>
    /// Forwards to QuerySolutionClose, a differently ordered name on the nexus. Its
    /// QueryCloseHandler type is not shared with the closing events that take DefaultHandler.
    /// </summary>
    [Category("Solution"), Description("Occurs before the BeforeClosingSolution event.")]
    public event DevExpress.SolriNex.Core.QueryCloseHandler QueryCloseSolution {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.QuerySolutionClose += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.QuerySolutionClose -= value;
      }
    }
    #endregion // QueryCloseSolution

    #region SolutionRenamed
    /// <summary>
    /// RenamedHandler differs from ProjectRenamedHandler and DocumentRenamedEventHandler, so the
    /// three rename events never share keys.
    /// </summary>
    [Category("Solution"), Description("Occurs after renaming a solution.")]
    public event DevExpress.SolriNex.Core.RenamedHandler SolutionRenamed {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SolutionRenamed += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SolutionRenamed -= value;
      }
    }
    #endregion // SolutionRenamed

    #region ModeChanged
    /// <summary>
    /// DTEModeChangedHandler appears only here, so the count for its handlers is independent of
    /// every other event.
    /// </summary>
    [Category("DTE"), Description("Occurs when the IDE mode changes (e.g., from Design mode to Debug mode).")]
    public event DevExpress.SolriNex.Core.DTEModeChangedHandler ModeChanged {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ModeChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ModeChanged -= value;
      }
    }
    #endregion // ModeChanged

    #region BeginShutdown
    /// <summary>
    /// Joins the DefaultHandler group. A handler still held here at disposal is among the entries
    /// Dispose hands to EventNexus.RemoveHandlers.
    /// </summary>
    [Category("DTE"), Description("Occurs just before Visual Studio shuts down.")]
    public event DevExpress.SolriNex.Core.DefaultHandler BeginShutdown {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.BeginShutdown += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.BeginShutdown -= value;
      }
    }
    #endregion // BeginShutdown

    #region MacrosRuntimeReset
    /// <summary>
    /// The Category value is a plain string, so the property grid groups this event with
    /// ModeChanged, BeginShutdown and StartupComplete whatever their delegate types.
    /// </summary>
    [Category("DTE"), Description("Occurs when the macro runtime execution engine resets, clearing all global variable data and losing all event connections.")]
    public event DevExpress.SolriNex.Core.DefaultHandler MacrosRuntimeReset {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.MacrosRuntimeReset += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.MacrosRuntimeReset -= value;
      }
    }
    #endregion // MacrosRuntimeReset

    #region StartupComplete
    /// <summary>
    /// Shares the DefaultHandler key with the other twelve events of that type, so a handler also
    /// added to BeginShutdown counts 2.
    /// </summary>
    [Category("DTE"), Description("Occurs after the host application completes its startup routines, provided that both the ZenmeRix and your add-in load at environment startup.")]
    public event DevExpress.SolriNex.Core.DefaultHandler StartupComplete {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.StartupComplete += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.StartupComplete -= value;
      }
    }
    #endregion // StartupComplete

    #region FindDone
    /// <summary>
    /// FindDoneHandler is used only here, in a category of its own.
    /// </summary>
    [Category("Find"), Description("Occurs after a Find-in-files with a results list operation completes.")]
    public event DevExpress.SolriNex.Core.FindDoneHandler FindDone {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.FindDone += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.FindDone -= value;
      }
    }
    #endregion // FindDone

    #region MiscFileAdded
    /// <summary>
    /// ProjectItemHandler is shared by six events: the added and removed events for miscellaneous
    /// files, project items and solution items.
    /// </summary>
    [Category("Miscellaneous Files"), Description("Occurs immediately after you open a file that is not contained inside of any open projects.")]
    public event DevExpress.SolriNex.Core.ProjectItemHandler MiscFileAdded {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.MiscFileAdded += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.MiscFileAdded -= value;
      }
    }
    #endregion // MiscFileAdded

    #region MiscFileRemoved
    /// <summary>
    /// A handler added through one instance to both MiscFileAdded and this event is one key with
    /// count 2. Removing it from both returns the table to null if nothing else is held.
    /// </summary>
    [Category("Miscellaneous Files"), Description("Occurs immediately after you remove a file that is not contained inside of any open projects.")]
    public event DevExpress.SolriNex.Core.ProjectItemHandler MiscFileRemoved {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.MiscFileRemoved += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.MiscFileRemoved -= value;
      }
    }
    #endregion // MiscFileRemoved

    #region MiscFileRenamed
    /// <summary>
    /// ProjectItemRenamedHandler is shared by the three renamed events for miscellaneous files,
    /// project items and solution items, and stays separate from the ProjectItemHandler group.
    /// </summary>
    [Category("Miscellaneous Files"), Description("Occurs immediately after you rename a file that is not contained inside of any open projects.")]
    public event DevExpress.SolriNex.Core.ProjectItemRenamedHandler MiscFileRenamed {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.MiscFileRenamed += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.MiscFileRenamed -= value;
      }
    }
    #endregion // MiscFileRenamed

    #region ProjectItemAdded
    /// <summary>
    /// Uses the same ProjectItemHandler type as the miscellaneous-file events, so one method used
    /// for both file and project-item additions is tracked under one key.
    /// </summary>
    [Category("Project Items"), Description("Occurs immediately after you add an item to a project.")]
    public event DevExpress.SolriNex.Core.ProjectItemHandler ProjectItemAdded {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectItemAdded += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectItemAdded -= value;
      }
    }
    #endregion // ProjectItemAdded

    #region ProjectItemRemoved
    /// <summary>
    /// This remove accessor decrements the shared ProjectItemHandler count. A count of 6 means
    /// either one subscription on each of the six events or fewer events with duplicate adds.
    /// </summary>
    [Category("Project Items"), Description("Occurs immediately after you remove an item from a project.")]
    public event DevExpress.SolriNex.Core.ProjectItemHandler ProjectItemRemoved {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectItemRemoved += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectItemRemoved -= value;
      }
    }
    #endregion // ProjectItemRemoved

    #region ProjectItemRenamed
    /// <summary>
    /// Member of the three-event ProjectItemRenamedHandler group. Its keys never merge with the
    /// ProjectItemHandler group, because the delegate types differ.
    /// </summary>
    [Category("Project Items"), Description("Occurs immediately after you rename an item in a project.")]
    public event DevExpress.SolriNex.Core.ProjectItemRenamedHandler ProjectItemRenamed {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectItemRenamed += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ProjectItemRenamed -= value;
      }
    }
    #endregion // ProjectItemRenamed

    #region SolutionItemAdded
    /// <summary>
    /// Uses ProjectItemHandler even though it concerns solution items, so key sharing follows the
    /// delegate type, not the category.
    /// </summary>
    [Category("Solution Items"), Description("Occurs immediately after you add a solution item to the solution.")]
    public event DevExpress.SolriNex.Core.ProjectItemHandler SolutionItemAdded {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SolutionItemAdded += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SolutionItemAdded -= value;
      }
    }
    #endregion // SolutionItemAdded

    #region SolutionItemRemoved
    /// <summary>
    /// The category strings Solution Items, Project Items and Miscellaneous Files split these six
    /// events into three property-grid groups, while the table treats them as one type.
    /// </summary>
    [Category("Solution Items"), Description("Occurs immediately after you remove a solution item from the solution.")]
    public event DevExpress.SolriNex.Core.ProjectItemHandler SolutionItemRemoved {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SolutionItemRemoved += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SolutionItemRemoved -= value;
      }
    }
    #endregion // SolutionItemRemoved

    #region SolutionItemRenamed
    /// <summary>
    /// Third ProjectItemRenamedHandler event; one method on all three renamed events counts 3.
    /// </summary>
    [Category("Solution Items"), Description("Occurs immediately after you rename a solution item in the solution.")]
    public event DevExpress.SolriNex.Core.ProjectItemRenamedHandler SolutionItemRenamed {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SolutionItemRenamed += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SolutionItemRenamed -= value;
      }
    }
    #endregion // SolutionItemRenamed

    #region SolutionConfigurationChanged
    /// <summary>
    /// Declared apart from the other Solution-category events, yet its Category string groups it
    /// with them in the property grid.
    /// </summary>
    [Category("Solution"), Description("Occurs after changing the solution configuration.")]
    public event DevExpress.SolriNex.Core.SolutionConfigurationChangedEventHandler SolutionConfigurationChanged {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SolutionConfigurationChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SolutionConfigurationChanged -= value;
      }
    }
    #endregion // SolutionConfigurationChanged


    #region OptionsChanged
    /// <summary>
    /// First of the ZenmeRix-category events. OptionsChanged, BeforeParse, AfterParse,
    /// AfterPreprocessMacro and FeatureInvoked each have a unique delegate type.
    /// </summary>
    [Category("ZenmeRix"), Description("Occurs when ZenmeRix options have changed.")]
    public event DevExpress.SolriNex.Core.OptionsChangedEventHandler OptionsChanged {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.OptionsChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.OptionsChanged -= value;
      }
    }
    #endregion // OptionsChanged

    #region BeforeParse
    /// <summary>
    /// BeforeParseEventHandler and AfterParseEventHandler differ, so a component that watches both
    /// sides of a parse records two keys.
    /// </summary>
    [Category("ZenmeRix"), Description("Occurs before ZenmeRix is about to parse a file.")]
    public event DevExpress.SolriNex.Core.BeforeParseEventHandler BeforeParse {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.BeforeParse += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.BeforeParse -= value;
      }
    }
    #endregion // BeforeParse

    #region AfterParse
    /// <summary>
    /// Counted independently of BeforeParse, so removing only the before handler leaves this
    /// entry's count unchanged.
    /// </summary>
    [Category("ZenmeRix"), Description("Occurs after the ZenmeRix parses a file.")]
    public event DevExpress.SolriNex.Core.AfterParseEventHandler AfterParse {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.AfterParse += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.AfterParse -= value;
      }
    }
    #endregion // AfterParse

    #region AfterPreprocessMacro
    /// <summary>
    /// A single add here yields count 1, and at disposal that entry is passed to the nexus along
    /// with all the others.
    /// </summary>
    [Category("ZenmeRix"), Description("Occurs when ZenmeRix finishes parsing a file that has redefined conditional comilation sybols.")]
    public event DevExpress.SolriNex.Core.AfterPreprocessMacroEventHandler AfterPreprocessMacro {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.AfterPreprocessMacro += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.AfterPreprocessMacro -= value;
      }
    }
    #endregion // AfterPreprocessMacro

    #region FeatureInvoked
    /// <summary>
    /// FeatureInvokedEventHandler is used only by this event.
    /// </summary>
    [Category("ZenmeRix"), Description("Occurs when a feature that displays an ActionHint is invoked. This event will fire even if the ActionHint is disabled.")]
    public event DevExpress.SolriNex.Core.FeatureInvokedEventHandler FeatureInvoked {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.FeatureInvoked += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.FeatureInvoked -= value;
      }
    }
    #endregion // FeatureInvoked

    #region EditorMouseDoubleClick
    /// <summary>
    /// EditorMouseEventHandler is shared by five events: double-click, down, up, move and wheel.
    /// Enter, leave and hover take EditorEventHandler instead.
    /// </summary>
    [Category("Editor"), Description("Occurs when the mouse double-clicks in the editor.")]
    public event DevExpress.SolriNex.Core.EditorMouseEventHandler EditorMouseDoubleClick {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseDoubleClick += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseDoubleClick -= value;
      }
    }
    #endregion // EditorMouseDoubleClick

    #region EditorMouseEnter
    /// <summary>
    /// One of three EditorEventHandler events, with EditorMouseLeave and EditorMouseHover; a single
    /// method on all three counts 3.
    /// </summary>
    [Category("Editor"), Description("Occurs when the mouse enters the editor.")]
    public event DevExpress.SolriNex.Core.EditorEventHandler EditorMouseEnter {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseEnter += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseEnter -= value;
      }
    }
    #endregion // EditorMouseEnter

    #region EditorMouseLeave
    /// <summary>
    /// Removing a shared EditorEventHandler from this event alone leaves its key holding the count
    /// of its remaining enter and hover subscriptions.
    /// </summary>
    [Category("Editor"), Description("Occurs when the mouse leaves the editor.")]
    public event DevExpress.SolriNex.Core.EditorEventHandler EditorMouseLeave {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseLeave += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseLeave -= value;
      }
    }
    #endregion // EditorMouseLeave

    #region EditorMouseHover
    /// <summary>
    /// Its delegate type differs from EditorMouseMove's, so hover and move handlers are never the
    /// same key, even for the same target object.
    /// </summary>
    [Category("Editor"), Description("Occurs when the mouse is hovering in the editor.")]
    public event DevExpress.SolriNex.Core.EditorEventHandler EditorMouseHover {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseHover += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseHover -= value;
      }
    }
    #endregion // EditorMouseHover

    #region EditorMouseDown
    /// <summary>
    /// A method subscribed to both EditorMouseDown and EditorMouseUp holds one key counted 2.
    /// </summary>
    [Category("Editor"), Description("Occurs when the mouse is down in the editor.")]
    public event DevExpress.SolriNex.Core.EditorMouseEventHandler EditorMouseDown {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseDown += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseDown -= value;
      }
    }
    #endregion // EditorMouseDown

    #region EditorMouseUp
    /// <summary>
    /// Within the EditorMouseEventHandler group the order of removals does not matter, because each
    /// remove only decrements the shared count.
    /// </summary>
    [Category("Editor"), Description("Occurs when the mouse is up in the editor.")]
    public event DevExpress.SolriNex.Core.EditorMouseEventHandler EditorMouseUp {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseUp += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseUp -= value;
      }
    }
    #endregion // EditorMouseUp

    #region EditorMouseMove
    /// <summary>
    /// Frequently raised events go through the same accessors. The table is touched only on
    /// subscribe and unsubscribe, never when the nexus raises the event.
    /// </summary>
    [Category("Editor"), Description("Occurs when the mouse is moved in the editor. This event only fires if the editor has focus. It will not fire if the VS menu system is active (e.g., the editor context menu is up or a VS 2005 smart tag is active).")]
    public event DevExpress.SolriNex.Core.EditorMouseEventHandler EditorMouseMove {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseMove += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseMove -= value;
      }
    }
    #endregion // EditorMouseMove

    #region EditorMouseWheel
    /// <summary>
    /// Fifth EditorMouseEventHandler event; a handler on all five counts 5.
    /// </summary>
    [Category("Editor"), Description("Occurs when the mouse wheel is moved in the editor.")]
    public event DevExpress.SolriNex.Core.EditorMouseEventHandler EditorMouseWheel {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseWheel += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMouseWheel -= value;
      }
    }
    #endregion // EditorMouseWheel

    #region EditorCharacterCancelled
    /// <summary>
    /// The three character events each take a different delegate type, so cancelled, typing and
    /// typed handlers are counted separately.
    /// </summary>
    [Category("Editor"), Description("Occurs when a character being typed in the editor has been cancelled by another plug-in.")]
    public event DevExpress.SolriNex.Core.EditorCharacterCancelledEventHandler EditorCharacterCancelled {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorCharacterCancelled += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorCharacterCancelled -= value;
      }
    }
    #endregion // EditorCharacterCancelled

    #region EditorCharacterTyping
    /// <summary>
    /// Nothing in these accessors orders this event relative to EditorCharacterTyped; that order is
    /// set by whatever raises the nexus events.
    /// </summary>
    [Category("Editor"), Description("Occurs when a character is being typed in the editor.")]
    public event DevExpress.SolriNex.Core.EditorCharacterTypingEventHandler EditorCharacterTyping {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorCharacterTyping += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorCharacterTyping -= value;
      }
    }
    #endregion // EditorCharacterTyping

    #region EditorCharacterTyped
    /// <summary>
    /// Has its own delegate type, so a single add followed by a single remove returns the table to
    /// its previous state, or to null if it was empty.
    /// </summary>
    [Category("Editor"), Description("Occurs when a character is typed in the editor.")]
    public event DevExpress.SolriNex.Core.EditorCharacterTypedEventHandler EditorCharacterTyped {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorCharacterTyped += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorCharacterTyped -= value;
      }
    }
    #endregion // EditorCharacterTyped

    #region EditorContextMenuShowing
    /// <summary>
    /// EditorContextMenuShowingEventHandler is used only by this event.
    /// </summary>
    [Category("Editor"), Description("Occurs when the context menu is about to be displayed in the editor.")]
    public event DevExpress.SolriNex.Core.EditorContextMenuShowingEventHandler EditorContextMenuShowing {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorContextMenuShowing += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorContextMenuShowing -= value;
      }
    }
    #endregion // EditorContextMenuShowing

    #region EditorFontChanged
    /// <summary>
    /// SimpleEventHandler appears only here, so this event is not part of the DefaultHandler
    /// counting group.
    /// </summary>
    [Category("Editor"), Description("Occurs when the user changes the editor font.")]
    public event DevExpress.SolriNex.Core.SimpleEventHandler EditorFontChanged {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorFontChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorFontChanged -= value;
      }
    }
    #endregion // EditorFontChanged

    #region EditorIdle
    /// <summary>
    /// Has its own delegate type. The repeated raising described in its Description happens on the
    /// nexus side and leaves the count table untouched.
    /// </summary>
    [Category("Editor"), Description("Occurs when the editor initially becomes idle, and is subsequently called at repeated intervals until the editor returns to an active state.")]
    public event DevExpress.SolriNex.Core.EditorIdleEventHandler EditorIdle {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorIdle += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorIdle -= value;
      }
    }
    #endregion // EditorIdle

    #region EditorMappingChanged
    /// <summary>
    /// EditorMappingChangedEventHandler is used only here.
    /// </summary>
    [Category("Editor"), Description("Occurs when the Visual Studio remaps the lines visible in editor. This happens when a region is expanded or collapsed, word wrapping is enabled or a file is opened in the editor.")]
    public event DevExpress.SolriNex.Core.EditorMappingChangedEventHandler EditorMappingChanged {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMappingChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorMappingChanged -= value;
      }
    }
    #endregion // EditorMappingChanged

    #region EditorPaintBackground
    /// <summary>
    /// EditorPaintEventHandler is shared by EditorPaintBackground, EditorPaint and
    /// EditorPaintForeground. Only the Description texts give an order between them; this code does
    /// not.
    /// </summary>
    [Category("Editor"), Description("Occurs when the editor is painting, called before the EditorPaint event, used for low-priority screen adornments that can be overlapped by higher priority adornments.")]
    public event DevExpress.SolriNex.Core.EditorPaintEventHandler EditorPaintBackground {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorPaintBackground += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorPaintBackground -= value;
      }
    }
    #endregion // EditorPaintBackground

    #region EditorPaint
    /// <summary>
    /// A method that paints in all three layers counts 3 under one key; removing it from
    /// EditorPaint alone leaves 2.
    /// </summary>
    [Category("Editor"), Description("Occurs when the editor is painting.")]
    public event DevExpress.SolriNex.Core.EditorPaintEventHandler EditorPaint {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorPaint += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorPaint -= value;
      }
    }
    #endregion // EditorPaint

    #region EditorPaintLanguageElement
    /// <summary>
    /// EditorPaintLanguageElementEventHandler is shared by four events: language element, string,
    /// comment and XML doc comment painting.
    /// </summary>
    [Category("Editor"), Description("Occurs when the editor is painting, called once for each language element in the text view.")]
    public event DevExpress.SolriNex.Core.EditorPaintLanguageElementEventHandler EditorPaintLanguageElement {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorPaintLanguageElement += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorPaintLanguageElement -= value;
      }
    }
    #endregion // EditorPaintLanguageElement

    #region EditorPaintString
    /// <summary>
    /// Uses the language-element handler type, so one painting method can be attached here and to
    /// EditorPaintComment for a count of 2.
    /// </summary>
    [Category("Editor"), Description("Occurs when the editor is painting, called once for each string in the text view.")]
    public event DevExpress.SolriNex.Core.EditorPaintLanguageElementEventHandler EditorPaintString {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorPaintString += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorPaintString -= value;
      }
    }
    #endregion // EditorPaintString

    #region EditorPaintComment
    /// <summary>
    /// A remove here decrements the shared language-element key. The key stays while its count from
    /// the other three events is above zero.
    /// </summary>
    [Category("Editor"), Description("Occurs when the editor is painting, called once for each comment in the text view.")]
    public event DevExpress.SolriNex.Core.EditorPaintLanguageElementEventHandler EditorPaintComment {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorPaintComment += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorPaintComment -= value;
      }
    }
    #endregion // EditorPaintComment

    #region EditorPaintXmlDocComment
    /// <summary>
    /// Fourth event of the language-element group; a method on all four counts 4.
    /// </summary>
    [Category("Editor"), Description("Occurs when the editor is painting, called once for each XML Doc comment in the text view.")]
    public event DevExpress.SolriNex.Core.EditorPaintLanguageElementEventHandler EditorPaintXmlDocComment {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorPaintXmlDocComment += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorPaintXmlDocComment -= value;
      }
    }
    #endregion // EditorPaintXmlDocComment

    #region EditorPaintForeground
    /// <summary>
    /// Third EditorPaintEventHandler event, forwarding to a nexus event of the same name.
    /// </summary>
    [Category("Editor"), Description("Occurs when the editor is painting, called after the EditorPaint event, used for high-priority screen adornments that should not be obscurred by other adornments.")]
    public event DevExpress.SolriNex.Core.EditorPaintEventHandler EditorPaintForeground {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground -= value;
      }
    }
    #endregion // EditorPaintForeground

    #region EditorScrolled
    /// <summary>
    /// EditorScrolledEventHandler is used only by this event.
    /// </summary>
    [Category("Editor"), Description("Occurs when the editor is scrolled.")]
    public event DevExpress.SolriNex.Core.EditorScrolledEventHandler EditorScrolled {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorScrolled += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorScrolled -= value;
      }
    }
    #endregion // EditorScrolled

    #region EditorSetCursor
    /// <summary>
    /// Has a Category but no Description attribute, so the property grid lists it under Editor with
    /// an empty description pane.
    /// </summary>
    [Category("Editor")]
    public event DevExpress.SolriNex.Core.EditorSetCursorEventHandler EditorSetCursor {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorSetCursor += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorSetCursor -= value;
      }
    }
    #endregion // EditorSetCursor

    #region EditorValidateClipRegion
    /// <summary>
    /// Its handler type differs from EditorValidateLanguageElementClipRegion's, so whole-view and
    /// per-element clip handlers are separate keys.
    /// </summary>
    [Category("Editor"), Description("Occurs before Visual Studio paints a TextView. If your plug-in paints entirely over an area of the view, you can handle this event to block out the area that will be painted. This will prevent Visual Studio from painting in areas you reserve.")]
    public event DevExpress.SolriNex.Core.EditorValidateClipRegionEventHandler EditorValidateClipRegion {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorValidateClipRegion += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorValidateClipRegion -= value;
      }
    }
    #endregion // EditorValidateClipRegion

    #region EditorValidateLanguageElementClipRegion
    /// <summary>
    /// The per-element variant gets its own key even when the same object also handles
    /// EditorValidateClipRegion.
    /// </summary>
    [Category("Editor"), Description("Occurs before Visual Studio paints a TextView, called once for each LanguageElement in view. If your plug-in paints entirely over an area of the view that corresponds to a LanguageElement, you can handle this event to block out the area that will be painted. This will prevent Visual Studio from painting in areas you reserve.")]
    public event DevExpress.SolriNex.Core.EditorValidateLanguageElementClipRegionEventHandler EditorValidateLanguageElementClipRegion {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorValidateLanguageElementClipRegion += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.EditorValidateLanguageElementClipRegion -= value;
      }
    }
    #endregion // EditorValidateLanguageElementClipRegion

    #region IntellisenseActivated
    /// <summary>
    /// Back in the DefaultHandler group: a delegate used for any of the thirteen DefaultHandler
    /// events shares one key with its other uses.
    /// </summary>
    [Category("Editor"), Description("Occurs when the intellisense is activated in the editor.")]
    public event DevExpress.SolriNex.Core.DefaultHandler IntellisenseActivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.IntellisenseActivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.IntellisenseActivated -= value;
      }
    }
    #endregion // IntellisenseActivated

    #region IntellisenseDeactivated
    /// <summary>
    /// Together with IntellisenseActivated, one method hooked to both events gives count 2 under
    /// its DefaultHandler key.
    /// </summary>
    [Category("Editor"), Description("Occurs when the intellisense is deactivated in the editor.")]
    public event DevExpress.SolriNex.Core.DefaultHandler IntellisenseDeactivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.IntellisenseDeactivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.IntellisenseDeactivated -= value;
      }
    }
    #endregion // IntellisenseDeactivated

    #region TipWindowActivated
    /// <summary>
    /// Also a DefaultHandler event, so its count mixes with solution and shutdown subscriptions
    /// made with the same delegate.
    /// </summary>
    [Category("Editor"), Description("Occurs when the tip window is activated in the editor.")]
    public event DevExpress.SolriNex.Core.DefaultHandler TipWindowActivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.TipWindowActivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.TipWindowActivated -= value;
      }
    }
    #endregion // TipWindowActivated

    #region TipWindowDeactivated
    /// <summary>
    /// Worked case: add h to TipWindowActivated (count 1), then remove h here. RemoveHandler
    /// deletes the key, while the nexus TipWindowActivated subscription remains in place.
    /// </summary>
    [Category("Editor"), Description("Occurs when the tip window is deactivated in the editor.")]
    public event DevExpress.SolriNex.Core.DefaultHandler TipWindowDeactivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.TipWindowDeactivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.TipWindowDeactivated -= value;
      }
    }
    #endregion // TipWindowDeactivated

    #region TextChanged
    /// <summary>
    /// TextChangedEventHandler is used only here.
    /// </summary>
    [Category("Editor"), Description("Occurs when any text is changed in the editor.")]
    public event DevExpress.SolriNex.Core.TextChangedEventHandler TextChanged {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.TextChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.TextChanged -= value;
      }
    }
    #endregion // TextChanged

    #region LineChangesCommitted
    /// <summary>
    /// The public name differs from the nexus event that receives the delegate, LineChanged.
    /// </summary>
    [Category("Editor"), Description("Occurs when line changes are committed (e.g., Enter key is pressed or the cursor moves away from the line that was modified).")]
    public event DevExpress.SolriNex.Core.LineChangedHandler LineChangesCommitted {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.LineChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.LineChanged -= value;
      }
    }
    #endregion // LineChangesCommitted

    #region TextViewActivated
    /// <summary>
    /// TextViewHandler is shared with TextViewDeactivated, so one method handling both focus
    /// changes is one key counted 2.
    /// </summary>
    [Category("Editor"), Description("Occurs when focus is set to a text view.")]
    public event DevExpress.SolriNex.Core.TextViewHandler TextViewActivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.TextViewActivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.TextViewActivated -= value;
      }
    }
    #endregion // TextViewActivated

    #region TextViewDeactivated
    /// <summary>
    /// Second TextViewHandler event; removing the shared method from both events deletes its key.
    /// </summary>
    [Category("Editor"), Description("Occurs when focus is removed from a text view.")]
    public event DevExpress.SolriNex.Core.TextViewHandler TextViewDeactivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.TextViewDeactivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.TextViewDeactivated -= value;
      }
    }
    #endregion // TextViewDeactivated

    #region CaretMoved
    /// <summary>
    /// CaretMovedEventHandler and SelectionChangedEventHandler differ, so caret and selection
    /// handlers are counted separately.
    /// </summary>
    [Category("Editor"), Description("Occurs when the line number or column changes in the active file. Also occurs when a file is activated.")]
    public event DevExpress.SolriNex.Core.CaretMovedEventHandler CaretMoved {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.CaretMoved += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.CaretMoved -= value;
      }
    }
    #endregion // CaretMoved

    #region SelectionChanged
    /// <summary>
    /// Has a unique delegate type, and its nexus event has the same name.
    /// </summary>
    [Category("Editor"), Description("Occurs when the selection changes in the active file. Also occurs when a file is activated.")]
    public event DevExpress.SolriNex.Core.SelectionChangedEventHandler SelectionChanged {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SelectionChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SelectionChanged -= value;
      }
    }
    #endregion // SelectionChanged

    #region SmartTagShowing
    /// <summary>
    /// The three smart tag events each take their own handler type, so no two of them share a key.
    /// </summary>
    [Category("Editor"), Description("Occurs when smart tag is about to be shown.")]
    public event DevExpress.SolriNex.Core.SmartTagShowingEventHandler SmartTagShowing {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SmartTagShowing += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SmartTagShowing -= value;
      }
    }
    #endregion // SmartTagShowing

    #region SmartTagHiding
    /// <summary>
    /// Counted apart from SmartTagShowing even when one object handles both showing and hiding.
    /// </summary>
    [Category("Editor"), Description("Occurs when smart tag is about to be hidden.")]
    public event DevExpress.SolriNex.Core.SmartTagHidingEventHandler SmartTagHiding {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SmartTagHiding += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SmartTagHiding -= value;
      }
    }
    #endregion // SmartTagHiding

    #region SmartTagMenuHiding
    /// <summary>
    /// SmartTagMenuHidingEventHandler is distinct from SmartTagHidingEventHandler, so menu hiding
    /// and tag hiding are separate keys.
    /// </summary>
    [Category("Editor"), Description("Occurs when smart tag menu is about to be hidden.")]
    public event DevExpress.SolriNex.Core.SmartTagMenuHidingEventHandler SmartTagMenuHiding {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SmartTagMenuHiding += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.SmartTagMenuHiding -= value;
      }
    }
    #endregion // SmartTagMenuHiding

    #region MarkerDropped
    /// <summary>
    /// MarkerEventHandler is shared with MarkerCollected; a method on both events counts 2.
    /// </summary>
    [Category("Markers"), Description("Occurs when a marker is dropped.")]
    public event DevExpress.SolriNex.Core.MarkerEventHandler MarkerDropped {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.MarkerDropped += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.MarkerDropped -= value;
      }
    }
    #endregion // MarkerDropped

    #region MarkerCollected
    /// <summary>
    /// Removing the shared marker handler from this event alone leaves a count of 1 for
    /// MarkerDropped.
    /// </summary>
    [Category("Markers"), Description("Occurs when a marker is collected.")]
    public event DevExpress.SolriNex.Core.MarkerEventHandler MarkerCollected {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.MarkerCollected += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.MarkerCollected -= value;
      }
    }
    #endregion // MarkerCollected

    #region ReferenceAdded
    /// <summary>
    /// ReferenceEventHandler is shared by ReferenceAdded, ReferenceChanged and ReferenceRemoved, a
    /// group of three.
    /// </summary>
    [Category("Project"), Description("Occurs when a reference is added to a project.")]
    public event DevExpress.SolriNex.Core.ReferenceEventHandler ReferenceAdded {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ReferenceAdded += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ReferenceAdded -= value;
      }
    }
    #endregion // ReferenceAdded

    #region ReferenceChanged
    /// <summary>
    /// The middle member of the reference group; one method on all three events counts 3.
    /// </summary>
    [Category("Project"), Description("Occurs when a project reference is changed.")]
    public event DevExpress.SolriNex.Core.ReferenceEventHandler ReferenceChanged {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ReferenceChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ReferenceChanged -= value;
      }
    }
    #endregion // ReferenceChanged

    #region ReferenceRemoved
    /// <summary>
    /// A remove here decrements the shared ReferenceEventHandler key rather than a count of its
    /// own.
    /// </summary>
    [Category("Project"), Description("Occurs when a reference is removed from a project.")]
    public event DevExpress.SolriNex.Core.ReferenceEventHandler ReferenceRemoved {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ReferenceRemoved += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ReferenceRemoved -= value;
      }
    }
    #endregion // ReferenceRemoved

    #region ImportAdded
    /// <summary>
    /// ImportEventHandler is shared with ImportRemoved only.
    /// </summary>
    [Category("Project"), Description("Occurs when an import is added to a project.")]
    public event DevExpress.SolriNex.Core.ImportEventHandler ImportAdded {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ImportAdded += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ImportAdded -= value;
      }
    }
    #endregion // ImportAdded

    #region ImportRemoved
    /// <summary>
    /// Second ImportEventHandler event; adding and removing the same method on both leaves the
    /// table as it was.
    /// </summary>
    [Category("Project"), Description("Occurs when an import is removed from a project.")]
    public event DevExpress.SolriNex.Core.ImportEventHandler ImportRemoved {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ImportRemoved += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ImportRemoved -= value;
      }
    }
    #endregion // ImportRemoved

    #region LanguageElementActivated
    /// <summary>
    /// Placed in the Editor category although it is declared among the project events; its delegate
    /// type is unique.
    /// </summary>
    [Category("Editor"), Description("Occurs when the caret moves into a different language element (e.g., try block, for-loop, method, property, class, etc.).")]
    public event DevExpress.SolriNex.Core.LanguageElementActivatedEventHandler LanguageElementActivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.LanguageElementActivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.LanguageElementActivated -= value;
      }
    }
    #endregion // LanguageElementActivated

    #region GetAvailableShortcuts
    /// <summary>
    /// Has its own handler type and joins OptionsChanged and the parse events in the ZenmeRix
    /// category of the property grid.
    /// </summary>
    [Category("ZenmeRix"), Description("Occurs when a hinting or discoverability plug-in requests a list of available shortcuts for the current context. If you would like your plug-in to participate in this discoverability, handle this event and add the Actions that are available.")]
    public event DevExpress.SolriNex.Core.GetAvailableShortcutsEventHandler GetAvailableShortcuts {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.GetAvailableShortcuts += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.GetAvailableShortcuts -= value;
      }
    }
    #endregion // GetAvailableShortcuts

    #region PopupMemberMenu
    /// <summary>
    /// PopupMemberMenuEventHandler is used only here.
    /// </summary>
    [Category("ZenmeRix"), Description("Occurs when a member popup menu appears. Handlers may add custom menu items to participate on this special menu.")]
    public event DevExpress.SolriNex.Core.PopupMemberMenuEventHandler PopupMemberMenu {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.PopupMemberMenu += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.PopupMemberMenu -= value;
      }
    }
    #endregion // PopupMemberMenu

    #region Linked Identifiers
    /// <summary>
    /// The three linked identifier events carry no Category or Description, so the property grid
    /// lists them under its default Misc category without a description. They share
    /// LinkedIdentifierEventHandler.
    /// </summary>
    public event DevExpress.SolriNex.Core.LinkedIdentifierEventHandler LinkedIdentifierActivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.LinkedIdentifierActivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.LinkedIdentifierActivated -= value;
      }
    }
    /// <summary>
    /// Second LinkedIdentifierEventHandler event; one method on both the activated and deactivated
    /// events counts 2.
    /// </summary>
    public event DevExpress.SolriNex.Core.LinkedIdentifierEventHandler LinkedIdentifierDeactivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.LinkedIdentifierDeactivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.LinkedIdentifierDeactivated -= value;
      }
    }
    /// <summary>
    /// Third of the linked identifier group; one method on all three events counts 3.
    /// </summary>
    public event DevExpress.SolriNex.Core.LinkedIdentifierEventHandler LinkedIdentifierChanged {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.LinkedIdentifierChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.LinkedIdentifierChanged -= value;
      }
    }
    #endregion // Linked Identifiers

    #region KeyPressed
    /// <summary>
    /// KeyPressedEventHandler is unique to this event, which sits in the IDE category with two
    /// activation events that use DefaultHandler.
    /// </summary>
    [Category("IDE"), Description("Occurs when a key is pressed in the IDE.")]
    public event DevExpress.SolriNex.Core.KeyPressedEventHandler KeyPressed {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.KeyPressed += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.KeyPressed -= value;
      }
    }
    #endregion // KeyPressed

    #region VisualStudioActivated
    /// <summary>
    /// A DefaultHandler event again; a method shared with VisualStudioDeactivated counts 2.
    /// </summary>
    [Category("IDE"), Description("Occurs immediately after Visual Studio .NET becomes active.")]
    public event DevExpress.SolriNex.Core.DefaultHandler VisualStudioActivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.VisualStudioActivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.VisualStudioActivated -= value;
      }
    }
    #endregion // VisualStudioActivated

    #region VisualStudioDeactivated
    /// <summary>
    /// Last of the thirteen DefaultHandler events in declaration order.
    /// </summary>
    [Category("IDE"), Description("Occurs immediately after Visual Studio .NET becomes inactive.")]
    public event DevExpress.SolriNex.Core.DefaultHandler VisualStudioDeactivated {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.VisualStudioDeactivated += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.VisualStudioDeactivated -= value;
      }
    }
    #endregion // VisualStudioDeactivated

    #region ClipboardChanged
    /// <summary>
    /// The only event in the System category, with a unique delegate type.
    /// </summary>
    [Category("System"), Description("Occurs when data is cut or copied to the clipboard.")]
    public event DevExpress.SolriNex.Core.ClipboardChangedEventHandler ClipboardChanged {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ClipboardChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.ClipboardChanged -= value;
      }
    }
    #endregion // ClipboardChanged

    #region UndoExecuting
    /// <summary>
    /// Each of the four undo and redo events has its own delegate type, so executing and executed
    /// handlers never share keys.
    /// </summary>
    [Category("Undo & Redo"), Description("Occurs immediately before undo is about to execute.")]
    public event DevExpress.SolriNex.Core.UndoExecutingEventHandler UndoExecuting {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.UndoExecuting += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.UndoExecuting -= value;
      }
    }
    #endregion // UndoExecuting

    #region UndoExecuted
    /// <summary>
    /// Counted apart from UndoExecuting even when one object handles both.
    /// </summary>
    [Category("Undo & Redo"), Description("Occurs immediately after undo is executed.")]
    public event DevExpress.SolriNex.Core.UndoExecutedEventHandler UndoExecuted {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.UndoExecuted += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.UndoExecuted -= value;
      }
    }
    #endregion // UndoExecuted

    #region RedoExecuting
    /// <summary>
    /// RedoExecutingEventHandler differs from the undo types, so undo and redo handlers are
    /// separate keys.
    /// </summary>
    [Category("Undo & Redo"), Description("Occurs immediately before redo is about to execute.")]
    public event DevExpress.SolriNex.Core.RedoExecutingEventHandler RedoExecuting {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.RedoExecuting += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.RedoExecuting -= value;
      }
    }
    #endregion // RedoExecuting

    #region RedoExecuted
    /// <summary>
    /// The last of the four undo and redo events; a single add here yields its own count of 1.
    /// </summary>
    [Category("Undo & Redo"), Description("Occurs immediately after redo is executed.")]
    public event DevExpress.SolriNex.Core.RedoExecutedEventHandler RedoExecuted {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.RedoExecuted += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.RedoExecuted -= value;
      }
    }
    #endregion // RedoExecuted

    #region LanguageOptionsChanged
    /// <summary>
    /// Separate from OptionsChanged in both category and delegate type.
    /// </summary>
    [Category("Options"), Description("Occurs immediately after the Visual Studio options for a language have changed.")]
    public event DevExpress.SolriNex.Core.LanguageOptionsChangedEventHandler LanguageOptionsChanged {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.LanguageOptionsChanged += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.LanguageOptionsChanged -= value;
      }
    }
    #endregion // LanguageOptionsChanged

    #region BeforeExecuteCommand
    /// <summary>
    /// Browsable(false) hides this event from the property grid, EditorBrowsable(Never) hides it
    /// from code completion, and Obsolete makes every use compile with a warning. It forwards to
    /// BeforeCommandExecute, a nexus event named differently from this one.
    /// </summary>
    [Category("Command"), Browsable(false), Obsolete("Use CommandExecuting"), EditorBrowsable(EditorBrowsableState.Never), Description("Occurs before an IDE command is executed.")]
    public event DevExpress.SolriNex.Core.BeforeExecuteEventHandler BeforeExecuteCommand {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.BeforeCommandExecute += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.BeforeCommandExecute -= value;
      }
    }
    #endregion // BeforeExecuteCommand

    #region AfterExecuteCommand
    /// <summary>
    /// Hidden and obsolete in the same way as BeforeExecuteCommand, and its nexus target is
    /// AfterCommandExecute. Handlers still added here are counted and passed on at Dispose like any
    /// others.
    /// </summary>
    [Category("Command"), Browsable(false), Obsolete("Use CommandExecuted"), EditorBrowsable(EditorBrowsableState.Never), Description("Occurs after an IDE command is executed.")]
    public event DevExpress.SolriNex.Core.AfterExecuteEventHandler AfterExecuteCommand {
      add {
        AddHandler(value);
        DevExpress.SolriNex.Core.EventNexus.AfterCommandExecute += value;
      }
      remove {
        RemoveHandler(value);
        DevExpress.SolriNex.Core.EventNexus.AfterCommandExecute -= value;
      }
    }
    #endregion // AfterExecuteCommand


  }
}
