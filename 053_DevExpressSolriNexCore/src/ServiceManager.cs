using System;
using System.ComponentModel;
using System.Collections;
using DevExpress.SolriNex.Diagnostics.Core;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Keeps the core's services in the order they were added: starts them in that order, tells
	/// them of the loader engine, and stops them in the reverse order. A service that throws is
	/// logged and skipped, so one failure never stops the rest.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ServiceManager
	{
		readonly ArrayList _Services = new ArrayList();

		public void Add(IService value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			_Services.Add(value);
		}

		delegate void ServiceCall(IService service);

		void CallAll(string title, string verb, bool reverse, ServiceCall call)
		{
			int count = _Services.Count;
			if (count == 0)
				return;

			Log.Enter(title);
			try
			{
				for (int i = 0; i < count; i++)
				{
					IService value = (IService)_Services[reverse ? count - 1 - i : i];
					string name = value.Name;
					Log.Enter("{0} '{1}'...", verb, name);
					try
					{
						call(value);
						Log.Exit(ImageType.Finish, "'{0}' done.", name);
					}
					catch (Exception e)
					{
						Log.SendException(string.Format("An exception occurred while {0} the '{1}' service.", verb.ToLower(), name), e);
						Log.Exit(ImageType.Exception, "'{0}' *NOT* done properly.", name);
					}
				}
			}
			finally
			{
				Log.Exit();
			}
		}

		public void InitializeAll(InitializeCause cause)
		{
			CallAll("Initializing services...", "Initializing", false, delegate(IService service) { service.InitializeService(cause); });
		}

		public void LoaderEngineRegistered()
		{
			CallAll("Telling services of the loader engine...", "Registering the loader engine with", false, delegate(IService service) { service.LoaderEngineRegistered(); });
		}

		/// <summary>
		/// Stops the services in the reverse of the order they started in, so a service added later
		/// can still use earlier ones while it shuts down.
		/// </summary>
		public void FinalizeAll(FinalizeCause cause)
		{
			CallAll("Finalizing services...", "Finalizing", true, delegate(IService service) { service.FinalizeService(cause); });
		}
	}
}
