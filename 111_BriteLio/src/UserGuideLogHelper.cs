/*
 * Gates DevExpress log calls on the LogMessages option. The option comes from user-guide settings
 * read lazily through a single shared instance. Each log method checks the flag before forwarding
 * to Log. ReloadSettings clears the cached settings, so the next log call reads storage again.
 * Settings changed elsewhere are not seen until then.
 */
using System;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.Core;


namespace BriteLio
{
	public class UserGuideLogHelper
	{
		static UserGuideLogHelper _Instance;
		private UserGuideSettings _Settings;

		private UserGuideLogHelper() {}

		/// <summary>
		/// The storage object is disposed as soon as the settings have been read into the new
		/// instance.
		/// </summary>
		private UserGuideSettings LoadSettings()
		{
			UserGuideSettings result = new UserGuideSettings();
			using (DecoupledStorage storage = OptUserGuide.Storage)
				result.LoadFrom(storage);
			return result;
		}

		public static void LogIncreaseLevel(string msg)
		{
			if (UserGuideLogHelper.Instance.Settings.LogMessages)
				DevExpress.SolriNex.Diagnostics.General.Log.IncreaseLevel(msg);
		}

		public static void LogDecreaseLevel()
		{
			if (UserGuideLogHelper.Instance.Settings.LogMessages)
				DevExpress.SolriNex.Diagnostics.General.Log.DecreaseLevel();
		}

		public static void LogMessage(string msg)
		{
			if (UserGuideLogHelper.Instance.Settings.LogMessages)
				DevExpress.SolriNex.Diagnostics.General.Log.SendMsg(msg);
		}

		public static void LogMessage(string format, params object[] args)
		{
			if (UserGuideLogHelper.Instance.Settings.LogMessages)
				DevExpress.SolriNex.Diagnostics.General.Log.SendMsg(format, args);
		}

		public static void LogException(string msg, Exception exception)
		{
			if (UserGuideLogHelper.Instance.Settings.LogMessages)
				DevExpress.SolriNex.Diagnostics.General.Log.SendException(msg, exception);
		}

		public static void ReloadSettings()
		{
			UserGuideLogHelper.Instance._Settings = null;
		}

		/// <summary>
		/// Created on first use; there is no lock around the null check.
		/// </summary>
		public static UserGuideLogHelper Instance
		{
			get
			{
				if (_Instance == null)
					_Instance = new UserGuideLogHelper();
				return _Instance;
			}
		}

		public UserGuideSettings Settings
		{
			get
			{
				if (_Settings == null)
					_Settings = LoadSettings();
				return _Settings;
			}
		
		}
	}
}
