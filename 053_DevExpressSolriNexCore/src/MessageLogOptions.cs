using System;
using System.IO;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The message log's settings (Diagnostics, Message Log): how many entries it keeps, whether it
	/// logs the host's commands and the tool windows' info, and whether it also writes each entry
	/// to MessageLog.log in the log folder. SetAll reads them and puts them in force.
	/// </summary>
	public class MessageLogOptions
	{
		const string STR_Category = "Diagnostics";
		const string STR_PageName = "Message Log";
		const string STR_Section = "MessageLog";
		const string STR_LogFileName = "MessageLog.log";
		const int INT_DefaultMaxItemCount = 10000;

		int _MaxItemCount;
		bool _LogVsCommands;
		bool _LogToolWindowInfo;
		bool _LogToDisk;

		public MessageLogOptions()
		{
			ResetToDefaults();
		}

		public void ResetToDefaults()
		{
			_MaxItemCount = INT_DefaultMaxItemCount;
			_LogVsCommands = false;
			_LogToolWindowInfo = false;
			_LogToDisk = false;
		}

		public static MessageLogOptions Load(DecoupledStorage storage)
		{
			MessageLogOptions options = new MessageLogOptions();
			options._MaxItemCount = storage.ReadInt32(STR_Section, "MaxItemCount", INT_DefaultMaxItemCount);
			options._LogVsCommands = storage.ReadBoolean(STR_Section, "LogVsCommands", false);
			options._LogToolWindowInfo = storage.ReadBoolean(STR_Section, "LogToolWindowInfo", false);
			options._LogToDisk = storage.ReadBoolean(STR_Section, "LogToDisk", false);
			return options;
		}

		public void SaveTo(DecoupledStorage storage)
		{
			storage.WriteInt32(STR_Section, "MaxItemCount", _MaxItemCount);
			storage.WriteBoolean(STR_Section, "LogVsCommands", _LogVsCommands);
			storage.WriteBoolean(STR_Section, "LogToolWindowInfo", _LogToolWindowInfo);
			storage.WriteBoolean(STR_Section, "LogToDisk", _LogToDisk);
		}

		/// <summary>
		/// Reads the stored settings and puts them in force on the message log.
		/// </summary>
		public static void SetAll()
		{
			MessageLogOptions options;
			using (DecoupledStorage storage = new DecoupledStorage(STR_Category, STR_PageName))
				options = Load(storage);
			MasterLog.MaxItemCount = options._MaxItemCount;
			MasterLog.LogFileName = Path.Combine(ZenmeRixPaths.GetInstance().LogPath, STR_LogFileName);
			MasterLog.LogToDisk = options._LogToDisk;
			ToolWindowsServices.LogToolWindowInfo = options._LogToolWindowInfo;
		}

		public int MaxItemCount
		{
			get { return _MaxItemCount; }
			set { _MaxItemCount = value; }
		}

		public bool LogVsCommands
		{
			get { return _LogVsCommands; }
			set { _LogVsCommands = value; }
		}

		public bool LogToolWindowInfo
		{
			get { return _LogToolWindowInfo; }
			set { _LogToolWindowInfo = value; }
		}

		public bool LogToDisk
		{
			get { return _LogToDisk; }
			set { _LogToDisk = value; }
		}
	}
}
