/*
 * Drives a feature once per installed Visual Studio configuration as a
 * System.Configuration.Install.Installer. Derived constructors call AddConfiguration, which keeps
 * only configurations reported as installed. The public Install, Uninstall and Rollback run the
 * framework step, then call the per-configuration virtual method for each kept configuration,
 * recording it in currentCfg. Logging goes through the install context, with entry and exit lines
 * named after the calling method.
 */
#region Using
using System;
using System.IO;
using System.Diagnostics;
using System.Configuration.Install;
using System.Collections;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
#endregion

namespace DevExpress.ZenmeRix.Installer
{
	public class VSFeatureInstaller : Installer
	{
		const string STR_LogFile = "LogFile";
		/// <summary>
		/// Static, so one writer and one banner serve every installer instance in the process;
		/// GetLogWriter opens it in append mode at the LogFile context parameter.
		/// </summary>
		static StreamWriter logWriter = null;
		private string LogFilePath { get { return Context.Parameters[STR_LogFile]; } }
		protected virtual string LogFileName { get { return "ZenmeRixInstaller.log"; } }
		private ArrayList configurations = new ArrayList();
		protected ArrayList Configurations { get { return configurations; } }
		private bool isRollback;
		protected bool IsRollback { get { return isRollback; } }
		protected VSConfiguration currentCfg;

		public VSFeatureInstaller()
		{
		}

		string GetProcName()
		{
			// Frame 0 is this method and frame 1 is LogEntry or LogExit, so frame 2 is the method
			// that called them.
			StackFrame sf = new StackTrace(0).GetFrame(2);
			MethodBase mb = sf.GetMethod();
			return mb.Name;
		}
		StreamWriter GetLogWriter()
		{
			if (logWriter == null)
			{
				logWriter = new StreamWriter(LogFilePath, true);
				logWriter.WriteLine(String.Empty);
				logWriter.WriteLine(String.Empty);
				logWriter.WriteLine(new string('=', 80));
				logWriter.WriteLine(Assembly.GetExecutingAssembly().GetName().Version.ToString());
				logWriter.WriteLine(new string('=', 80));
				logWriter.Flush();
			}
			return logWriter;
		}
		/// <summary>
		/// Configurations whose IsInstalled is false are dropped, so with none installed the
		/// install loops do nothing.
		/// </summary>
		protected void AddConfiguration(VSConfiguration configuration)
		{
			LogEntry();
			try
			{
				LogMessage("Adding configuration: {0}", configuration.VersionString);
				if (!configuration.IsInstalled)
				{
					LogMessage("Configuration is not installed skipping!");
					return;
				}
				LogMessage("Configuration is installed!");
				Configurations.Add(configuration);
			}
			catch (Exception e)
			{
				LogException(e);
			}
			LogExit();
		}

		protected virtual void InternalRollback(IDictionary savedState)
		{
			LogEntry();
			try
			{
				foreach (VSConfiguration configuration in configurations)
				{
					currentCfg = configuration;
					LogMessage("currentConfiguration=" + currentCfg.VersionString);
					Rollback(configuration, savedState);
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
			LogExit();
		}
		protected virtual void InternalUninstall(IDictionary savedState)
		{
			LogEntry();
			try
			{
				foreach (VSConfiguration configuration in configurations)
				{
					currentCfg = configuration;
					LogMessage("currentConfiguration=" + currentCfg.VersionString);
					Uninstall(configuration, savedState);
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
			LogExit();
		}
		/// <summary>
		/// Unlike the uninstall and rollback loops, this rethrows after logging, so the framework
		/// sees the install fail. In all three loops a failure skips the remaining configurations.
		/// </summary>
		protected virtual void InternalInstall(IDictionary stateSaver)
		{
			LogEntry();
			try
			{
				foreach (VSConfiguration configuration in configurations)
				{
					currentCfg = configuration;
					LogMessage("currentConfiguration=" + currentCfg.VersionString);
					Install(configuration, stateSaver);
				}
			}
			catch (Exception e)
			{
				LogException(e);
				throw;
			}
			LogExit();
		}

		protected virtual void Install(VSConfiguration configuration, IDictionary stateSaver)
		{
		}
		protected virtual void Uninstall(VSConfiguration configuration, IDictionary stateSaver)
		{
		}
		protected virtual void Rollback(VSConfiguration configuration, IDictionary stateSaver)
		{
		}
		/// <summary>
		/// Nothing is logged while Context is null. Each line is the timestamp, the runtime type
		/// name and the formatted message, separated by tabs. If formatting fails, the raw message
		/// and each argument are logged separately.
		/// </summary>
		protected void LogMessage(string message, params string[] args)
		{
			try
			{
				if (Context != null)
				{
					message = string.Format(message, args);
					string temp = string.Format("{0}\t{1}\t{2}", DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss"), GetType().Name, message);
					Context.LogMessage(temp);
				}
			}
			catch (Exception e)
			{
				LogException(e);
				Context.LogMessage(message);
				if (args != null)
				{
					foreach (string arg in args)
						Context.LogMessage(arg);
				}
			}
		}
		/// <summary>
		/// Logs the exception text, message, source and stack trace, then recurses into
		/// InnerException until it is null.
		/// </summary>
		protected void LogException(Exception e)
		{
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
			LogException(e.InnerException);
		}
		protected void LogEntry()
		{
			LogMessage(">\t" + GetProcName());
		}
		protected void LogExit()
		{
			LogMessage("<\t" + GetProcName());
		}

		#region Overrides
		/// <summary>
		/// The framework's own Install runs before the per-configuration installs.
		/// </summary>
		public override void Install(IDictionary stateSaver)
		{
			LogEntry();

			base.Install(stateSaver);
			InternalInstall(stateSaver);

			LogExit();
		}
		/// <summary>
		/// Goes through InternalUninstall, so each configuration receives the per-configuration
		/// Uninstall; IsRollback stays true for the rest of this instance's life.
		/// </summary>
		public override void Rollback(IDictionary savedState)
		{
			LogEntry();
			isRollback = true;
			base.Rollback(savedState);
			InternalUninstall(savedState);
			LogExit();
		}
		public override void Uninstall(IDictionary savedState)
		{
			LogEntry();
			base.Uninstall(savedState);
			InternalUninstall(savedState);
			LogExit();
		}
		#endregion
	}
}
