/*
 * Defines the install or uninstall state passed to InstallUtil runs, and the logging contract that
 * both the form and the silent runner implement.
 */
using System;

namespace DevExpress.ZenmeRix.VersionTool {
    public enum ZenmeRixVersionState {
        Installed, Uninstalled
    }

	public interface ILogger {
		void Log(string msg);
		void Log(string format, params object[] args);
		void LogLine(string msg);
		void LogLine(string format, params object[] args);
		void LogException(Exception ex);
		void Clear();
	}
}
