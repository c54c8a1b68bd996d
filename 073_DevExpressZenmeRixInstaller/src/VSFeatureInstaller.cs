/*
 * Base installer that runs the same install, uninstall or rollback step once for each
 * configuration registered through AddConfiguration. The public Installer overrides call the
 * framework base first and then loop over the configurations. Before each per-configuration
 * virtual call they set currentCfg, so subclasses can read it. Logging goes through the installer
 * context with a timestamp and the concrete type name. LogEntry and LogExit mark method boundaries
 * by reading the caller's name from the stack.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Collections;
using System.Configuration.Install;

namespace DevExpress.ZenmeRix.Installer {		
	public class VSFeatureInstaller : Installer {
		#region static
		/// <summary>
		/// Static, so once GetLogWriter opens it, one writer and its header serve every instance in
		/// the process.
		/// </summary>
		static StreamWriter logWriter;
		#endregion
		bool isRollback = false;
		protected VSConfiguration currentCfg;

		ArrayList configurations = new ArrayList();

		public VSFeatureInstaller() {
		}
		#region Log Members and Methods
		string LogFilePath { 
			get { return Context.Parameters["LogFile"]; } 
		}
		protected virtual string LogFileName { 
			get { return "ZenmeRixInstaller.log"; } 
		}
		private string GetProcName() { 
			StackTrace st = new StackTrace(0); 
			// Frame 0 is this method and frame 1 is LogEntry or LogExit, so frame 2 is the method
			// being traced.
			StackFrame calee = st.GetFrame(2); 
			return calee.GetMethod().Name;
		} 
		StreamWriter GetLogWriter() { 
			if (logWriter == null) { 
				// Appends to the file named by the LogFile context parameter.
				logWriter = new StreamWriter(LogFilePath, true); 
				logWriter.WriteLine(string.Empty);
				logWriter.WriteLine(string.Empty);
				logWriter.WriteLine(new String('=', 80));
				logWriter.WriteLine(Assembly.GetExecutingAssembly().GetName().Version.ToString());
				logWriter.WriteLine(new String('=', 80));
				logWriter.Flush();
			} 
			return logWriter; 
		}
		#endregion
		protected ArrayList Configurations {
			get { return configurations; }
		}
		protected bool IsRollback {
			get { return isRollback; }
		}
		protected void AddConfiguration(VSConfiguration configuration) {
			LogEntry();
			try {
				LogMessage("Adding configuration: {0}", configuration.VersionString);
				// Configurations not reported as installed are never added, so no later loop
				// visits them.
				if (!configuration.IsInstalled) {
					LogMessage("Configuration is not installed skipping!");
					return;
				}
				LogMessage("Configuration is installed!");
				configurations.Add(configuration);
			} catch (Exception e) {
				LogException(e);
			}
			LogExit();
		}
		#region Virtual methods
		protected virtual void InternalRollback(IDictionary savedState) {
			LogEntry();
			try {
				foreach (VSConfiguration configuration in configurations) {
					currentCfg = configuration;
					LogMessage("currentConfiguration=" + currentCfg.VersionString);
					Rollback(configuration, savedState);
				}
			} catch	(Exception e) {
				LogException(e);
			}
			LogExit();
		}
		protected virtual void InternalUninstall(IDictionary savedState) {
			LogEntry();
			try {
				foreach (VSConfiguration configuration in configurations) {
					currentCfg = configuration;
					LogMessage("currentConfiguration=" + currentCfg.VersionString);
					Uninstall(configuration, savedState);
				}
			} catch	(Exception e) {
				LogException(e);
			}
			LogExit();
		}
		protected virtual void InternalInstall(IDictionary stateSaver) {
			LogEntry();
			try {
				foreach (VSConfiguration configuration in configurations) {
					currentCfg = configuration;
					LogMessage("currentConfiguration=" + currentCfg.VersionString);
					Install(configuration, stateSaver);
				}
			} catch	(Exception e) {
				LogException(e);
				// Rethrown so that a failing configuration fails the whole install; uninstall and
				// rollback only log, and their loop stops at that configuration.
				throw;
			}
			LogExit();
		}
		protected virtual void Install(VSConfiguration configuration, IDictionary stateSaver) { }
		protected virtual void Uninstall(VSConfiguration configuration, IDictionary stateSaver) { }
		protected virtual void Rollback(VSConfiguration configuration, IDictionary stateSaver) { }
		#endregion
		#region Logging
		protected void LogMessage(string message, params string[] args) {
			try {
				if (Context != null) {
					// A formatting error falls to the catch, which logs the exception, the raw
					// message and then each argument on its own line.
					message = string.Format(message, args);
					// The logged line is the timestamp, the concrete type name and the message,
					// separated by tabs.
					string msg = string.Format("{0}\t{1}\t{2}", DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss"), GetType().Name, message);
					Context.LogMessage(msg);
				}
			} catch (Exception exception) {
				LogException(exception);
				Context.LogMessage(message);
				if (args != null)
					foreach (string arg in args)
						Context.LogMessage(arg);
			}
		}
		protected void LogException(Exception e) {
			if (e == null)
				return;
			LogMessage("Exception:");
			LogMessage(e.ToString());
			LogMessage("Message:");
			LogMessage(e.Message);
			LogMessage("Source:");
			LogMessage(e.Source);
			LogMessage("StackTrace:");
			LogMessage(e.StackTrace);
			// Recurses through the inner-exception chain; a null inner exception ends the
			// recursion.
			LogException(e.InnerException);
		}
		protected void LogEntry() {
			LogMessage(">\t" + GetProcName());
		}
		protected void LogExit() {
			LogMessage("<\t" + GetProcName());
		}
		#endregion
		#region Overriden
		public override void Install(IDictionary stateSaver) {
			LogEntry();
			// The framework's own install work runs first, then the per-configuration installs.
			base.Install(stateSaver);
			InternalInstall(stateSaver);
			LogExit();
		}
		public override void Rollback(IDictionary savedState) {
			LogEntry();
			// Rollback sets IsRollback and then runs the per-configuration Uninstall path, not
			// Rollback.
			isRollback = true;
			base.Rollback(savedState);
			InternalUninstall(savedState);
			LogExit();
		}
		public override void Uninstall(IDictionary savedState) {
			LogEntry();
			base.Uninstall(savedState);
			InternalUninstall(savedState);
			LogExit();
		}
		#endregion
	}
}
