/*
 * Entry point of the external runner. It takes a remoting channel name as its only argument, gets
 * the UnitTestService through a RemoteUnitTestService at that channel, and hands it to
 * ExtUnitTestRunner to execute. Exit code 0 means the run completed. Code 1 covers a wrong
 * argument count, a missing service, or any exception, and the exception is also written to a log
 * file.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using CR_UnitTestRunner;
using System.Collections;
using System.Runtime.Remoting;
using DevExpress.SolriNex.Core.Testing;
using System.Security.Permissions;
using System.Runtime.Remoting.Lifetime;
using System.IO;
using DevExpress.SolriNex.Common;

namespace CR_ExtUnitTestRunner
{
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            // The add-in's own assemblies stand in its install folder, above the plug-ins' folder that holds this
            // program: they are found there before the runner's first use of them.
            AppDomain.CurrentDomain.AssemblyResolve += FindInInstallFolder;
            return Run(args);
        }

        static System.Reflection.Assembly FindInInstallFolder(object sender, ResolveEventArgs args)
        {
            // Trimming the trailing separator makes GetDirectoryName return the parent folder:
            // "C:\A\PlugIns\" becomes "C:\A\PlugIns", then "C:\A".
            string folder = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // AssemblyName keeps only the simple name, so "Foo, Culture=neutral" looks for
            // Foo.dll.
            string path = Path.Combine(folder, new System.Reflection.AssemblyName(args.Name).Name + ".dll");
            // A missing file yields null, so other resolve handlers, such as the runner's own, can
            // still try.
            return File.Exists(path) ? System.Reflection.Assembly.LoadFrom(path) : null;
        }

        /// <summary>
        /// Kept out of Main so that the types Run uses are resolved only when Run is compiled,
        /// which is after the handler is registered.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static int Run(string[] args)
        {
            if (args.Length != 1)
                return 1;
            try
            {
                RemotingHelper remotingHelper = new RemotingHelper();
                string channelName = args[0];
                //Establish reference from  the remote object fact.
                UnitTestService service = null;

                RemoteUnitTestService remoteService = remotingHelper.GetRemouteObject<RemoteUnitTestService>(channelName);
                if (remoteService != null)
                    service = remoteService.GetStaticInstance();

                if (service == null) return 1;

                ExtUnitTestRunner UnitTestRunner = new ExtUnitTestRunner(service, channelName);
                UnitTestRunner.Execute();
            }
            catch (Exception e)
            {
                try
                {
                    string path = DevExpress.SolriNex.Common.ZenmeRixPaths.GetInstance().LogPath;
                    // This StreamWriter constructor overwrites an existing file, so the log holds
                    // only the latest failure.
                    StreamWriter sw = new StreamWriter(Path.Combine(path, "CR_ExtUnitTestRunner.log"));
                    try
                    {
                        sw.WriteLine(DateTime.Now.ToString());
                        sw.WriteLine("Exception: " + e.GetType().FullName);
                        sw.WriteLine("Message: " + e.Message);
                        sw.WriteLine("Stack: \r\n" + e.StackTrace);
                    }
                    finally
                    {
                        if (sw != null) sw.Dispose();
                    }
                }
                catch
                {
                }
                // Errors while logging are swallowed above, so the process still exits with 1.
                return 1;
            }
            return 0;
        }
    }
}
