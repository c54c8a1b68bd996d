using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace SolriNex.Tests.Start
{
    public class StartTests
    {
        // The start as the README gives it: the IDE stand-in opens a file, creates the add-in and
        // connects it as the IDE does; the core comes up, the loader loads the plug-ins from the
        // folders beside the core and logs them, and the document's text is printed.
        [Fact]
        public void StandInConnectsTheAddInAndTheLoaderLogsThePlugIns() {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (root != null && !File.Exists(Path.Combine(root, "SolriNex.sln")))
                root = Path.GetDirectoryName(root);
            string home = Path.Combine(Path.GetTempPath(), "ide-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            string file = Path.Combine(home, "Sample.cs");
            string text = "namespace Sample {\n\tclass Greeter {\n\t\tvoid Greet() { }\n\t}\n}\n";
            File.WriteAllText(file, text);
            ProcessStartInfo start = new ProcessStartInfo("mono", String.Format("\"{0}\" \"{1}\" --caret 3,3",
                Path.Combine(root, "stubs/Ide/bin/Debug/IdeStandIn.exe"), file));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            // The add-in keeps its settings and logs under the user's application data.
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
            using (Process process = Process.Start(start)) {
                process.ErrorDataReceived += delegate { };
                process.BeginErrorReadLine();
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(300000));
                Assert.Equal(0, process.ExitCode);
                Assert.Equal(text, output);
            }
            string log = File.ReadAllText(Path.Combine(home, "SolriNex/Log/Load.xml"));
            Assert.Contains("Adding plugin assembly for " + Path.Combine(root, "core/bin/Debug/PlugIns"), log);
            Assert.Contains("Plug-in registered: CoreActionsPlugIn", log);
            Assert.Contains("Plug-in registered: ReverseConditionalPlugIn", log);
            Assert.Contains("Added 1 view for '" + file + "'", log);
            Assert.Contains("Initialized, Ready", log);
        }
    }
}
