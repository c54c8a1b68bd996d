/*
 * Declares the IDE mode and state enumerations and a dialog interface for choosing one object from
 * a collection. IDEState is stored in a byte, and its second group of names are aliases: Startup
 * equals StartingUp (2), AfterStartup equals Up (1), Shutdown equals ShuttingDown (3).
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using EnvDTE;
using DX = DevExpress.SolriNex.Core;
using EnvDTE80;
using DevExpress.SolriNex.StructuralParser;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.SolriNex.Core
{
	public enum IDEMode
	{
		Design,
		Debug
	};

	public enum IDEState : byte
	{
		Unknown,
		/// <summary>
		/// Normal, operating
		/// </summary>
		Up,
		StartingUp,
		ShuttingDown,
		// The names the shell gives the same states when it connects and disconnects.
		Startup = StartingUp,
		AfterStartup = Up,
		Shutdown = ShuttingDown,
		/// <summary>
		/// AnyTime shares the value 0 with Unknown, so the two compare equal, and ToString on 0 may
		/// return either name.
		/// </summary>
		AnyTime = Unknown
	};

	public interface IDialogEngine
	{
		object SelectFromList(System.Collections.ICollection list, string prompt, string title, bool allowNotInList);
	}
}
