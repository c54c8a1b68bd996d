using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Why the core starts its services and monitors: the add-in loaded while the host starts, or
	/// later (the user loading it, or bringing it back after closing it).
	/// </summary>
	public enum InitializeCause
	{
		Startup,
		AddInLoad,
		ExtenderLoadedAtStartup,
		ExtenderLoadedWhileRunning
	}

	/// <summary>
	/// Why the core stops its services and monitors: the host shutting down, or the add-in unloaded
	/// while the host runs on.
	/// </summary>
	public enum FinalizeCause
	{
		AddInUnload,
		ExtenderUnloadedAtShutdown,
		ExtenderUnloadedWhileLoaded
	}

	/// <summary>
	/// A part of the core that the service manager starts, tells of the loader engine, and stops.
	/// </summary>
	public interface IService
	{
		void InitializeService(InitializeCause cause);
		void FinalizeService(FinalizeCause cause);
		void LoaderEngineRegistered();
		string Name { get; }
	}

	/// <summary>
	/// The base of the core's services: each names itself; starting, stopping and the loader's
	/// registration do nothing unless the service overrides them.
	/// </summary>
	public abstract class Service : IService
	{
		protected internal virtual void InitializeService(InitializeCause cause)
		{
		}

		protected internal virtual void FinalizeService(FinalizeCause cause)
		{
		}

		protected internal virtual void LoaderEngineRegistered()
		{
		}

		protected internal abstract string Name { get; }

		void IService.InitializeService(InitializeCause cause)
		{
			InitializeService(cause);
		}

		void IService.FinalizeService(FinalizeCause cause)
		{
			FinalizeService(cause);
		}

		void IService.LoaderEngineRegistered()
		{
			LoaderEngineRegistered();
		}

		string IService.Name
		{
			get { return Name; }
		}
	}

	/// <summary>
	/// The base of the core's monitors, which watch the host for the core and are started and
	/// stopped by the monitor manager.
	/// </summary>
	public abstract class Monitor
	{
		protected internal virtual void InitializeMonitor(InitializeCause cause)
		{
		}

		protected internal virtual void FinalizeMonitor(FinalizeCause cause)
		{
		}

		protected internal abstract string Name { get; }
	}
}
