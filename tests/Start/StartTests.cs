using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace SolriNex.Tests.Start
{
    public class StartTests
    {
        static string Root {
            get {
                string root = AppDomain.CurrentDomain.BaseDirectory;
                while (root != null && !File.Exists(Path.Combine(root, "SolriNex.sln")))
                    root = Path.GetDirectoryName(root);
                return root;
            }
        }

        // What the first-run window's OK writes for a new user.
        const string FirstRunAnswer = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<!--This is a ZenmeRix settings file-->\n<Settings>\n <Category Name=\"Core\">\n  <Page Name=\"Features\">\n   <Language Name=\"*Neutral*\">\n    <Section Name=\"General\">\n"
            + "     <Option Name=\"ConflictShortcutMode\" Value=\"DXShortcuts\" />\n     <Option Name=\"TemplatesMode\" Value=\"AllowExecuting\" />\n     <Option Name=\"ShowWindow\" Value=\"True\" />\n     <Option Name=\"EnableStatistics\" Value=\"False\" />\n"
            + "    </Section>\n   </Language>\n  </Page>\n </Category>\n</Settings>\n";

        // Starts the IDE stand-in as the README does on a new file of that text, with its
        // arguments after the file (and the user's key bindings, where given); returns the printed document and the
        // add-in's home.
        static string RunStandIn(string text, string arguments, out string home, out string file, string shortcuts = null) {
            home = Path.Combine(Path.GetTempPath(), "ide-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            file = Path.Combine(home, "Sample.cs");
            File.WriteAllText(file, text);
            ProcessStartInfo start = new ProcessStartInfo("mono", String.Format("\"{0}\" \"{1}\" {2}",
                Path.Combine(Root, "stubs/Ide/bin/Debug/IdeStandIn.exe"), file, arguments));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            // The add-in keeps its settings and logs under the user's application data, and its
            // registry under the user's home: both its own, apart from other runs on the machine.
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
            start.EnvironmentVariables["HOME"] = home;
            // The user answered the add-in's first-run window (new user, OK) at an earlier start: the feature engine's
            // settings that its OK wrote stand in the home, so the window does not ask again.
            string features = Path.Combine(home, "SolriNex/Settings/Core/Features.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(features));
            File.WriteAllText(features, FirstRunAnswer);
            if (shortcuts != null) {
                Directory.CreateDirectory(Path.Combine(home, "SolriNex/Settings/IDE"));
                File.WriteAllText(Path.Combine(home, "SolriNex/Settings/IDE/Shortcuts.xml"), shortcuts);
            }
            using (Process process = Process.Start(start)) {
                process.ErrorDataReceived += delegate { };
                process.BeginErrorReadLine();
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(300000));
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        // The start as the README gives it: the IDE stand-in opens a file, creates the add-in and
        // connects it as the IDE does; the core comes up, the loader loads the plug-ins from the
        // folders beside the core and logs them, and the document's text is printed.
        [Fact]
        public void StandInConnectsTheAddInAndTheLoaderLogsThePlugIns() {
            string home, file;
            string text = "namespace Sample {\n\tclass Greeter {\n\t\tvoid Greet() { }\n\t}\n}\n";
            Assert.Equal(text, RunStandIn(text, "--caret 3,3", out home, out file));
            string log = File.ReadAllText(Path.Combine(home, "SolriNex/Log/Load.xml"));
            Assert.Contains("Adding plugin assembly for " + Path.Combine(Root, "core/bin/Debug/PlugIns"), log);
            Assert.Contains("Plug-in registered: CoreActionsPlugIn", log);
            Assert.Contains("Plug-in registered: ReverseConditionalPlugIn", log);
            Assert.Contains("Added 1 view for '" + file + "'", log);
            Assert.Contains("Initialized, Ready", log);
            // The plug-ins register whole: none throws at start.
            Assert.DoesNotContain("Exception raised while registering", log);
        }

        // The README's first example as written: the caret in an if, the smart tag engine's command runs the one
        // provider available there, Reverse Conditional, which inverts the condition and swaps the branches in the
        // document (branches that return would offer Flatten Conditional too, branches that change one variable
        // Compress to Ternary Expression).
        [Fact]
        public void SmartTagExecuteReversesTheConditionalAtTheCaret() {
            string home, file;
            string text = "class Sample {\nint Run(int count, int other) {\n   if (count > 0) count--; else other++;\n   return count + other;\n}\n}\n";
            string output = RunStandIn(text, "--caret 3,5 --command SolriNex.SmartTagExecute", out home, out file);
            string code = output.Replace("\r", "").Replace("\t", "").Replace("\n", " ");
            Assert.Contains("if (count <= 0) { other++; } else { count--; }", code);
            Assert.DoesNotContain("count > 0", code);
        }

        // The README's key example: Ctrl+Shift+K, bound to the smart tag engine's command on the Shortcuts page, typed
        // into the editor through the window system, reaches the add-in and reverses the conditional at the caret; a
        // key bound to nothing (a character) leaves the text as it was. Neither logs an exception but the parse
        // thread's abort as the session ends (and the IDE's answer to command bars that the add-in looks up first).
        [Fact]
        public void AKeyTypedInTheEditorRunsTheCommandBoundToIt() {
            string home, file;
            string text = "class Sample {\nint Run(int count, int other) {\n   if (count > 0) count--; else other++;\n   return count + other;\n}\n}\n";
            string shortcuts = "<Settings><Category Name=\"IDE\"><Page Name=\"Shortcuts\"><Language Name=\"*Neutral*\"><Section Name=\"Shortcuts\">"
                + "<Option Name=\"Bindings\" Value=\"1\" /><Option Name=\"Binding0.Command\" Value=\"SmartTagExecute\" /><Option Name=\"Binding0.Key1\" Value=\"Ctrl+Shift+K\" />"
                + "</Section></Language></Page></Category></Settings>";
            foreach (string keys in new[] { "^+k", "x" }) {
                string output = RunStandIn(text, "--caret 3,5 --keys " + keys, out home, out file, shortcuts);
                if (keys == "x")
                    Assert.Equal(text, output);
                else
                    Assert.Contains("if (count <= 0) { other++; } else { count--; }", output.Replace("\r", "").Replace("\t", "").Replace("\n", " "));
                Assert.Empty(File.ReadAllLines(Path.Combine(home, "SolriNex/Log/ShutDown.xml")).Where(line => line.Contains("<Message>")
                    && line.Contains("Exception:") && !line.Contains("ThreadAbortException") && !line.Contains("No command bar")));
            }
        }

        // Split Multi-variable Declaration (195), the one provider with the caret on a declaration's
        // type: each variable of the list gets a declaration of its own.
        [Fact]
        public void SmartTagExecuteSplitsAMultiVariableDeclaration() {
            string home, file;
            string text = "class Greeter {\n\tint Greet() {\n\t\tint first = 1, second = 2;\n\t\treturn first + second;\n\t}\n}\n";
            string output = RunStandIn(text, "--caret 3,4 --command SolriNex.SmartTagExecute", out home, out file);
            Assert.Contains("int first = 1;\nint second = 2;", output.Replace("\r", "").Replace("\t", ""));
        }

        // The README's second example as written: SolriNex.Refactor takes the refactoring the user names as its
        // argument, as the IDE's command window passes the text after the command's name, and runs Inline Temp among
        // the refactorings available there.
        [Fact]
        public void RefactorCommandRunsTheRefactoringItNames() {
            string home, file;
            string text = "class Sample {\nint Run(int p) {\n   int t = p + 1;\n   int u = t * 2;\n   return u;\n}\n}\n";
            string output = RunStandIn(text, "--caret 3,9 --command SolriNex.Refactor \"Inline Temp\"", out home, out file);
            Assert.Contains("int u = (p + 1) * 2;", output);
            Assert.DoesNotContain("int t", output);
        }

        // An action's menu button stands in the menu that it names: the user guide's action puts
        // "User Guide..." in the Help menu, and clicking it runs the action.
        [Fact]
        public void AnActionsMenuButtonRunsItFromItsMenu() {
            string home, file;
            string text = "class Greeter {\n}\n";
            Assert.Equal(text, RunStandIn(text, "--menu \"User Guide...\"", out home, out file));
        }
    }
}
