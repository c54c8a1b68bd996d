/*
 * Adapts the System.Configuration.Install Installer to work per VSConfiguration and supplies the
 * logging used by the whole installer. Derived classes register configurations with
 * AddConfiguration, which keeps only installed ones. The public Install, Uninstall and Rollback
 * overrides call the base Installer, then loop over the list, setting currentCfg and calling the
 * matching per-configuration virtual hook. Logging goes through Context.LogMessage with a
 * timestamp and the runtime type name, and LogEntry and LogExit tag the calling method's name.
 */
using System;
using System.Configuration.Install;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.IO;

namespace DevExpress.ZenmeRix.Installer
{
    public class VSFeatureInstaller : System.Configuration.Install.Installer
    {
        ArrayList configurations = new ArrayList();
        /// <summary>
        /// This field is static, so once GetLogWriter has opened it, one writer is shared by every
        /// installer instance in the process.
        /// </summary>
        static private StreamWriter logWriter = null;
        private bool isRollback = false;
        public VSFeatureInstaller()
            : base()
        {
        }

        string LogFilePath { get { return Context.Parameters["LogFile"]; } }
        virtual protected string LogFileName { get { return "ZenmeRixInstaller.log"; } }

        protected ArrayList Configurations { get { return this.configurations; } }
        protected bool IsRollback { get { return this.isRollback; } }
        /// <summary>
        /// Set to each configuration just before its hook runs, so it holds the configuration being
        /// processed.
        /// </summary>
        protected VSConfiguration currentCfg;

        /// <summary>
        /// Frame 0 is this method and frame 1 is LogEntry or LogExit, so frame 2 is their caller.
        /// Calling this from anywhere else reports the wrong name.
        /// </summary>
        string GetProcName()
        {
            StackTrace stackTrace = new StackTrace(0);
            StackFrame calledFrame = stackTrace.GetFrame(2);
            return calledFrame.GetMethod().Name;
        }

        /// <summary>
        /// The first call opens the file named by the LogFile parameter in append mode and writes
        /// two blank lines and a banner with the assembly version. Later calls reuse that writer.
        /// </summary>
        StreamWriter GetLogWriter()
        {
            if (logWriter == null)
            {
                logWriter = new StreamWriter(LogFilePath, true);
                logWriter.WriteLine(string.Empty);
                logWriter.WriteLine(string.Empty);
                logWriter.WriteLine(new string('=', 80));
                logWriter.WriteLine(Assembly.GetExecutingAssembly().GetName().Version.ToString());
                logWriter.WriteLine(new string('=', 80));
                logWriter.Flush();
            }
            return logWriter;
        }
        /// <summary>
        /// Configurations whose IsInstalled is false are logged and left out, so no hook ever runs
        /// for them.
        /// </summary>
        protected void AddConfiguration(VSConfiguration configuration)
        {
            LogEntry();
            try
            {
                LogMessage("Adding configuration: {0}", new string[] { configuration.VersionString });
                if (!configuration.IsInstalled)
                {
                    LogMessage("Configuration is not installed skipping!");
                    return;
                }
                LogMessage("Configuration is installed!");
                configurations.Add(configuration);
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
                foreach (VSConfiguration cfg in configurations)
                {
                    this.currentCfg = cfg;
                    LogMessage("currentConfiguration=" + this.currentCfg.VersionString);
                    Rollback(cfg, savedState);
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
                foreach (VSConfiguration cfg in configurations)
                {
                    this.currentCfg = cfg;
                    LogMessage("currentConfiguration=" + this.currentCfg.VersionString);
                    Uninstall(cfg, savedState);
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
            LogExit();
        }
        /// <summary>
        /// In all three loops, an exception stops the remaining configurations. Only install
        /// rethrows after logging, so the failure reaches the caller of Install.
        /// </summary>
        protected virtual void InternalInstall(IDictionary stateSaver)
        {
            LogEntry();
            try
            {
                foreach (VSConfiguration cfg in configurations)
                {
                    this.currentCfg = cfg;
                    LogMessage("currentConfiguration=" + this.currentCfg.VersionString);
                    Install(cfg, stateSaver);
                }
            }
            catch (Exception e)
            {
                LogException(e);
                throw;
            }
            LogExit();
        }
        protected virtual void Install(VSConfiguration configuration, IDictionary stateSaver) { }
        protected virtual void Uninstall(VSConfiguration configuration, IDictionary stateSaver) { }
        protected virtual void Rollback(VSConfiguration configuration, IDictionary stateSaver) { }

        /// <summary>
        /// The args fill the message through string.Format, and nothing is logged without a
        /// context. If formatting fails, the exception is logged, then the raw message and each
        /// argument are written unformatted.
        /// </summary>
        protected void LogMessage(string message, params string[] args)
        {
            try
            {
                if (Context != null)
                {
                    message = string.Format(message, args);
                    string fullMessage = string.Format("{0}\t{1}\t{2}", DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss"), GetType().Name, message);
                    Context.LogMessage(fullMessage);
                }
            }
            catch (Exception e)
            {
                LogException(e);
                Context.LogMessage(message);
                if (args != null)
                    foreach (string arg in args)
                        Context.LogMessage(arg);
            }
        }

        /// <summary>
        /// Writes the exception text, message, source and stack trace, then recurses into
        /// InnerException. A null exception ends the chain.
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
        #region Installer Overridden

        public override void Install(IDictionary stateSaver)
        {
            LogEntry();
            base.Install(stateSaver);
            InternalInstall(stateSaver);
            LogExit();
        }


        /// <summary>
        /// Rollback runs the per-configuration Uninstall hooks through InternalUninstall, not
        /// InternalRollback, and IsRollback stays true from here on.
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

        #endregion Installer Overridden
    }
}
