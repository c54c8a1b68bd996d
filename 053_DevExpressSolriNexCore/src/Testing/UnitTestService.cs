/*
 * Forwards unit-test requests to a single engine held in a static field. When no engine is set,
 * the Engine getter asks the loader to demand the UnitTestService, logs a failure, and returns
 * whatever _Engine holds. Every public member checks Engine for null and, without an engine, does
 * nothing, returns null, or returns Pending. The setter accepts a first engine or a null, and
 * refuses to replace one engine with another.
 */
using System;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.Core.Testing
{
    class UnitTestService : Service, IUnitTestServiceEngine
    {
        // Name
        protected internal override string Name
        {
            get { return "UnitTestService"; }
        }

        // Constructor
        internal UnitTestService()
        {
        }

        // Engine
        private static IUnitTestServiceEngine _Engine = null;
        /// <summary>
        /// Assigning a second non-null engine throws, while assigning null clears the field so a
        /// new engine can be set.
        /// </summary>
        internal static IUnitTestServiceEngine Engine
        {
            get
            {
                if (_Engine == null)
                {
                    // Runs on every read while _Engine is null, so the demand repeats until
                    // something sets the engine; the getter never assigns _Engine itself.
                    DemandResult dr = SolriNex.LoaderEngine.DemandService("UnitTestService");
                    // Treats DemandResult as flags: failure is detected when all Failure bits are
                    // set, even if other bits are set too.
                    if ((dr & DemandResult.Failure) == DemandResult.Failure)
                        DevExpress.SolriNex.Diagnostics.Messages.Log.SendErrorWithStackTrace("Attempt to demand UnitTestService has failed.");
                }
                return _Engine;
            }
            set
            {
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("UnitTestService.Engine is already set.");
                _Engine = value;
            }
        }

        // Execute
        public void Execute(TestMethod method)
        {
            // Reads Engine twice, and each read can trigger a demand while no engine exists.
            if (UnitTestService.Engine != null)
                UnitTestService.Engine.Execute(method);
        }
        public void Execute(TestMethodCollection methods)
        {
            if (UnitTestService.Engine != null)
                UnitTestService.Engine.Execute(methods);
        }

        // Debug
        public void Debug(TestMethod method)
        {
            if (UnitTestService.Engine != null)
                UnitTestService.Engine.Debug(method);
        }
        public void Debug(TestMethodCollection methods)
        {
            if (UnitTestService.Engine != null)
                UnitTestService.Engine.Debug(methods);
        }
        
        // AbortTestRun
        public void AbortTestRun()
        {
            if (UnitTestService.Engine != null)
                UnitTestService.Engine.AbortTestRun();
        }

        // Tests
        public TestMethodCollection Tests
        {
            get
            {
                if (UnitTestService.Engine != null)
                    return UnitTestService.Engine.Tests;
                // Returns null rather than an empty collection when no engine exists, so callers
                // must check.
                return null;
            }
        }

        // ServiceState
        public TestServiceState ServiceState
        {
            get 
            {
                if (UnitTestService.Engine != null)
                    return UnitTestService.Engine.ServiceState;
                // Pending is reported whenever no engine is present.
                return TestServiceState.Pending;
            }
        }
    }
}
