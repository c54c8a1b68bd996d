/*
 * Starts an external program with standard output and standard error redirected, and can wait for
 * it and capture both streams in full. Set CreateWindow and WaitForExit before calling Execute,
 * which reads them when it starts the process.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace BriteLio {
	public class ProcessRunner {

		private string _FileName;
		private string _Arguments;
		private string _Output;
		private string _ErrOutput;
		private bool _AbortOnErr;
		private bool _WaitForExit;

		private Process _Process = new Process();
		private bool _CreateWindow = true;

		public ProcessRunner(string aFileName, string aArguments, bool aAbortOnErr) {
			_FileName = aFileName;
			_Arguments = aArguments;
			_AbortOnErr = aAbortOnErr;
		}

		public bool CreateWindow {
			get { return _CreateWindow; }
			set { _CreateWindow = value; }
		}

		/// <summary>
		/// Error text takes precedence, and standard output is returned only when the captured
		/// error text is empty.
		/// </summary>
		public string Output {
			get {
				if (_ErrOutput != "")
					return _ErrOutput;
				return _Output;
			}
		}

		public bool WaitForExit {
			get { return _WaitForExit; }
			set { _WaitForExit = value; }
		}

		private void ReadErrThreadProc() {
			_ErrOutput = _Process.StandardError.ReadToEnd();
		}

		private void ReadOutThreadProc() {
			_Output = _Process.StandardOutput.ReadToEnd();
		}

		public void Execute() {

			_Process.StartInfo.FileName = _FileName;
			_Process.StartInfo.Arguments = _Arguments;

			_Process.StartInfo.RedirectStandardOutput = true;
			_Process.StartInfo.RedirectStandardError = true;

			_Process.StartInfo.UseShellExecute = false;
			_Process.StartInfo.CreateNoWindow = !_CreateWindow;

			_Process.Start();

			if (_WaitForExit) {
				// Each stream is read on its own thread so that neither redirected pipe can fill
				// up and stall the child before it exits.
				Thread OutThread = new Thread(new ThreadStart(ReadOutThreadProc));
				OutThread.Start();
				Thread ErrThread = new Thread(new ThreadStart(ReadErrThreadProc));
				ErrThread.Start();

				_Process.WaitForExit();

				// Loops until both reader threads finish, so Output holds the complete text before
				// the exit code is checked.
				do {
				} while (OutThread.IsAlive || ErrThread.IsAlive);

				if (_Process.ExitCode != 0 && _AbortOnErr)
					throw new Exception(Output);
			} else {
				_Process.BeginOutputReadLine();
				_Process.BeginErrorReadLine();
			}
		}
	}
}
