using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The text of a smart text buffer changed.
	/// </summary>
	public class SmartTextBufferChangedEventArgs : EventArgs
	{
	}
}
