/*
 * Exposes the automation debugger as a service named Debugger. Every other member calls or reads
 * SolriNex.ApplicationObject.Debugger directly, with no caching, so each read reflects the
 * debugger's state at that moment. The three mode tests each compare the current mode against one
 * dbgDebugMode value.
 */
namespace DevExpress.SolriNex.Core
{
    using EnvDTE;

    #region DebuggerServices class
    public sealed class DebuggerServices : DevExpress.SolriNex.Core.Service
    {
        internal DebuggerServices() { }

        protected internal override string Name { get { return "Debugger"; } }

        #region Methods
        /// <summary>
        /// Passes true, so this overload waits for the debugger to reach break mode before
        /// returning.
        /// </summary>
        public void Break()
        {
            SolriNex.ApplicationObject.Debugger.Break(true);
        }

        public void Break(bool waitForBreakMode)
        {
            SolriNex.ApplicationObject.Debugger.Break(waitForBreakMode);
        }

        public void DetachAll()
        {
            SolriNex.ApplicationObject.Debugger.DetachAll();
        }
        #endregion

        #region Properties
        public dbgDebugMode ActiveMode
        {
            get { return SolriNex.ApplicationObject.Debugger.CurrentMode; }
        }

        public EnvDTE.Process ActiveProcess
        {
            get { return SolriNex.ApplicationObject.Debugger.CurrentProcess; }
        }

        public Program ActiveProgram
        {
            get { return SolriNex.ApplicationObject.Debugger.CurrentProgram; }
        }

        public StackFrame ActiveStackFrame
        {
            get { return SolriNex.ApplicationObject.Debugger.CurrentStackFrame; }
        }

        public EnvDTE.Thread ActiveThread
        {
            get { return SolriNex.ApplicationObject.Debugger.CurrentThread; }
        }

        /// <summary>
        /// Reads ActiveMode anew on each call. Since each mode property compares against a
        /// different value, at most one of the three is true for a given reading.
        /// </summary>
        public bool InBreakMode
        {
            get { return ActiveMode == dbgDebugMode.dbgBreakMode; }
        }

        public bool InDesignMode
        {
            get { return ActiveMode == dbgDebugMode.dbgDesignMode; }
        }

        public bool InRunMode
        {
            get { return ActiveMode == dbgDebugMode.dbgRunMode; }
        }
        #endregion
    }
    #endregion
}
