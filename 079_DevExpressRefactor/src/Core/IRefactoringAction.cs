/*
 * Declares a delegate taking a sender and RefactoringEventArgs that is hidden from the editor and
 * marked obsolete.
 */
using System;
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.Refactor.Core {
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[Obsolete("Use DevExpress.Refactor.Core.ApplyRefactoringEventHandler")]
	public delegate void ExecuteRefactoringEventHandler(object sender, RefactoringEventArgs ea);
}
