using System;

namespace DevExpress.SolriNex.Core
{
	public class LoadingEventArgs : EventArgs
	{
	}

	public class LoadedEventArgs : EventArgs
	{
	}

	public class UnloadingEventArgs : EventArgs
	{
	}

	public class UnloadedEventArgs : EventArgs
	{
	}

	public delegate void LoadingEventHandler(LoadingEventArgs ea);
	public delegate void LoadedEventHandler(LoadedEventArgs ea);
	public delegate void UnloadingEventHandler(UnloadingEventArgs ea);
	public delegate void UnloadedEventHandler(UnloadedEventArgs ea);

	/// <summary>
	/// The add-in's connection with the host as others may follow it: the shell raises Loading
	/// before it loads the core and the plug-ins and Loaded once it is done (also when loading
	/// failed), Unloading and Unloaded around unloading them.
	/// </summary>
	public static class Connect
	{
		public static event LoadingEventHandler Loading;
		public static event LoadedEventHandler Loaded;
		public static event UnloadingEventHandler Unloading;
		public static event UnloadedEventHandler Unloaded;

		public static void OnLoading()
		{
			LoadingEventHandler handler = Loading;
			if (handler != null)
				handler(new LoadingEventArgs());
		}

		public static void OnLoaded()
		{
			LoadedEventHandler handler = Loaded;
			if (handler != null)
				handler(new LoadedEventArgs());
		}

		public static void OnUnloading()
		{
			UnloadingEventHandler handler = Unloading;
			if (handler != null)
				handler(new UnloadingEventArgs());
		}

		public static void OnUnloaded()
		{
			UnloadedEventHandler handler = Unloaded;
			if (handler != null)
				handler(new UnloadedEventArgs());
		}
	}
}
