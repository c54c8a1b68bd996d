/*
 * Runs Visual Studio's rename command for the active language through the command service. It
 * picks the command ID from the active language, returning 0 and logging an error for any language
 * other than "Basic" or "CSharp". A result of 0 makes both Execute and IsAvailable return false.
 */
using System;
using System.ComponentModel;
using EnvDTE;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.General;

namespace JalmeVo
{
	/// <summary>
	/// Wrapper for the VS command 'Edit.Rename'.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class VsRenameCommand
	{
		public static readonly Guid RenameGuid = new Guid(RenameCommandGUID);
		public const string RenameCommandGUID = "{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}";
		public const int VBRenameCommandID = 452;
		public const int CSRenameCommandID = 1550;

		private VsRenameCommand()
		{}

		/// <summary>
		/// Example: for "CSharp" this returns 1550; for any other language besides "Basic" it logs
		/// an error and returns 0.
		/// </summary>
		private static int GetCommandID()
		{
			int renameCommandID = 0;
			string lang = SolriNex.Language.Active;

			switch(lang)
			{
				case "Basic" :
					renameCommandID = VBRenameCommandID;
					break;

				case "CSharp" :
					renameCommandID = CSRenameCommandID;
					break;

				default :
					Log.SendError("Could not execute Rename command for language '{0}'", lang);
					break;
			}

			return renameCommandID;
		}

		/// <summary>
		/// The smart tag is hidden first, even when the language turns out to be unsupported.
		/// Action hints are suppressed only when the command call returns without throwing,
		/// whatever success value it gives. An exception is logged, and the method then returns
		/// false.
		/// </summary>
		public static bool Execute()
		{
			if(SolriNex.Refactoring.IsSmartTagActive)
				SolriNex.Refactoring.HideSmartTag();

			int commandID = GetCommandID();
			if(commandID == 0)
				return false;

			try
			{
				bool success = SolriNex.Command.Execute(RenameCommandGUID, commandID);
				SolriNex.Refactoring.SuppressActionHints = true;
				return success;
			}
			catch(Exception ex)
			{
				Log.SendException(string.Format("Execute RenameCommand failed. GUID: {0}, ID: {1}", RenameCommandGUID, commandID), ex);
			}

			return false;
		}

		public static bool IsLanguageSupported(string languageID)
		{
			// Returns true only for "Basic", even though GetCommandID also maps "CSharp".
			return languageID == "Basic";	// VB only.
		}

		public static bool IsAvailable
		{
			get
			{
				// Visual Studio versions before VS2005 always report the command as unavailable.
				if(SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005) == false)
					return false;

				int commandID = GetCommandID();
				if(commandID == 0)
					return false;
				
				Command command = SolriNex.ApplicationObject.Commands.Item(RenameCommandGUID, commandID);
				return command.IsAvailable;
			}
		}
	}
}
