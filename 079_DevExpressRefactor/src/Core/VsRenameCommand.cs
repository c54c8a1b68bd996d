/*
 * Runs the IDE's built-in Rename command for the active language. All languages share one command
 * GUID, and GetCommandID maps "Basic" and "CSharp" to their own IDs. An ID of 0 means the language
 * is unsupported, and Execute and IsAvailable then return false.
 */
using System;
using System.ComponentModel;
using DevExpress.Refactor.Diagnostics;
using DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.Core {
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class VsRenameCommand {
		public const string RenameCommandGUID = "{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}";
		public static readonly Guid RenameGuid = new Guid(RenameCommandGUID);

		public const int VBRenameCommandID = 452; // 0x1C4
		public const int CSRenameCommandID = 1550; // 0x60E

		private VsRenameCommand() {
		}
		/// <summary>
		/// Logs an error and returns 0 for any language other than "Basic" or "CSharp".
		/// </summary>
		private static int GetCommandID() {
			int cmdId = 0;
			string language = SolriNex.Language.Active;
			switch (language) {
				case "Basic":
					cmdId = VBRenameCommandID;
					break;
				case "CSharp":
					cmdId = CSRenameCommandID;
					break;
				default:
					Log.SendError("Could not execute Rename command for language '{0}'", language);
					break;
			}
			return cmdId;
		}

		public static bool Execute() {
			// The smart tag is hidden before the IDE command takes over.
			if(SolriNex.Refactoring.IsSmartTagActive) {
				SolriNex.Refactoring.HideSmartTag();
			}
			int cmdId = GetCommandID();
			if(cmdId == 0) {
				return false;
			}
			try {
				bool result = SolriNex.Command.Execute(VsRenameCommand.RenameCommandGUID, cmdId);
				// This runs only after Execute returns without throwing, whatever its result.
				SolriNex.Refactoring.SuppressActionHints = true;
				return result;
			} catch(Exception e) {
				Log.SendException(string.Format("Execute RenameCommand failed. GUID: {0}, ID: {1}", VsRenameCommand.RenameCommandGUID, cmdId), e);
			}
			return false;
		}
		/// <summary>
		/// Returns true only for "Basic" and does not consult GetCommandID.
		/// </summary>
		public static bool IsLanguageSupported(string languageID) {
			return languageID == "Basic";
		}
		public static bool IsAvailable {
			get {
				// Before VS2010 the command is never reported available.
				if(!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010))
					return false;
				int cmdId = GetCommandID();
				if(cmdId == 0) {
					return false;
				}
				EnvDTE.Command command = SolriNex.ApplicationObject.Commands.Item(VsRenameCommand.RenameCommandGUID, cmdId);
				return command.IsAvailable;
			}
		}
	}
}
