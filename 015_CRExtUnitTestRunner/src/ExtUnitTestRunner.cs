/*
 * Runs the debug test set that a UnitTestService hands out, one test domain per project, and
 * reports start, finish and errors back to that service. The constructor loads the provider
 * assemblies and builds the domain manager. Execute then walks the project-to-methods map,
 * recording each project's output folder in _Paths before running it.
 * CurrentDomain_AssemblyResolve searches those folders, after the two plug-in folders, for
 * assemblies the tests ask for. A background thread checks the service state once, under the
 * mutex, and aborts the run if the service is no longer Running.
 */
using System;
using System.Collections.Generic;
using CR_UnitTestRunner;
using System.IO;
using System.Reflection;
using DevExpress.SolriNex.Core.Testing;
using DevExpress.SolriNex.Common;
using System.Threading;

namespace CR_ExtUnitTestRunner
{
    public class ExtUnitTestRunner
    {
        private CR_UnitTestRunner.UnitTestService _Service;
        private UnitTestDomainManager _Manager;
        private List<string> _Paths;
        /// <summary>
        /// Obtained from MutexHelper for the channel name; WatchServiceState waits on it before
        /// reading the service state.
        /// </summary>
        private Mutex _Mutex;

        public ExtUnitTestRunner(CR_UnitTestRunner.UnitTestService service, string channelName)
        {
            // Registered before the provider assemblies load below, so their own dependencies can
            // already be found through the resolve handler.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            _Paths = new List<string>();
            _Service = service;
            foreach (string providerLocation in service.ProvidersLocations)
            {
                Assembly.LoadFrom(providerLocation);
            }

            _Manager = new DevExpress.SolriNex.Core.Testing.UnitTestDomainManager(false, service.GetProvidersTasks());
            _Mutex = MutexHelper.AcquireMutex(channelName);
            AssemblySearcher.SetCache(_Service.GetAssemblySearcherCache());
        }

        private Assembly FindInDirectory(string name, string path)
        {
            // A folder that does not exist yields null, so the resolver moves on to its next
            // folder.
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            if (!directoryInfo.Exists) return null;
            // Matches the DLL whose file name equals the simple name part of the requested
            // display name.
            foreach (FileInfo file in directoryInfo.GetFiles("*.dll", SearchOption.TopDirectoryOnly))
                if (name == Path.GetFileNameWithoutExtension(file.Name) || name.StartsWith(Path.GetFileNameWithoutExtension(file.Name) + ","))
                    return Assembly.LoadFile(file.FullName);
            // Null when no file matched; for example "Foo, Culture=neutral" matches Foo.dll
            // through the comma test, but not Fo.dll, because "Fo," is not its prefix.
            return null;
        }

        private void WatchServiceState()
        {
            // The finally block releases the mutex even if AbortTestRun throws.
            _Mutex.WaitOne();
            try
            {
                if (_Service != null)
                {
                    // Any state other than Running aborts the current run through the domain
                    // manager; the check runs once each time the thread starts.
                    if (_Service.ServiceState != TestServiceState.Running)
                        if (_Manager != null)
                            _Manager.AbortTestRun();
                }
            }
            finally
            {
                _Mutex.ReleaseMutex();
            }
        }

        private void StartWatcherThread()
        {
            Thread WatcherThread = new Thread(WatchServiceState);
            // As a background thread it does not keep the process alive once Execute and Main have
            // returned.
            WatcherThread.IsBackground = true;
            WatcherThread.Name = "Unit Test Service State Watcher Thread";
            WatcherThread.Start();
        }

        public void Execute()
        {
            try
            {
                Dictionary<string, TestMethodCollection> tests = _Service.GetTestsForDebug();
                if (tests == null) return;
                _Service.OnExecuteStarted();

                StartWatcherThread();

                foreach (KeyValuePair<string, TestMethodCollection> pair in tests)
                {
                    try
                    {
                        
                        string fileName = pair.Key;
                        TestMethodCollection methods = pair.Value;

                        // The key is a project name. The folder of the file found for it goes into
                        // _Paths before the domain is created, so the resolve handler can load
                        // that project's neighbouring assemblies; the same folder may be added
                        // more than once.
                        string path = AssemblySearcher.FindByProjectName(fileName);
                        path = Path.GetDirectoryName(path);
                        _Paths.Add(path);          

                        UnitTestDomain linkTestDomain = _Manager.GetDomain(fileName, _Service.ProvidersLocations);
                        // Without a domain this entry is skipped and the loop goes on with the
                        // next one.
                        if (linkTestDomain == null) continue;
                        // Tests run with the project's folder as the current directory, so their
                        // relative paths point there; the directory is not restored afterwards.
                        Directory.SetCurrentDirectory(path);
                        linkTestDomain.Execute(methods, false);

                        // Reached only when the domain's Execute returns normally; an exception
                        // goes to the catch below, and the loop continues with the next project.
                        _Manager.KillDomain(linkTestDomain);
                        
                    }
                    catch (Exception exception)
                    {
                        _Service.LogException("Remote test runner", exception);
                    }
                }
            }
            finally
            {
                if (_Service != null)
                    _Service.OnExecuteFinished();
            }
        }

        /// <summary>
        /// Searches the system plug-ins folder, then the plug-ins folder, then each recorded
        /// project folder in the order added. The first match wins; null lets the runtime fail the
        /// load.
        /// </summary>
        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            ZenmeRixPaths dxPaths = ZenmeRixPaths.GetInstance();
            Assembly result = FindInDirectory(args.Name, dxPaths.SystemPlugInsPath);
            if (result != null) return result;
            result = FindInDirectory(args.Name, dxPaths.PlugInsPath);
            if (result != null) return result;

            foreach(string path in _Paths) {
                result = FindInDirectory(args.Name, path);
                if (result != null) return result;
            }
            return null;
        }
    }
}
