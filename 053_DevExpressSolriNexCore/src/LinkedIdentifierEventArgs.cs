using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A linked identifier that was activated, changed, deactivated or disposed.
	/// </summary>
	public class LinkedIdentifierEventArgs : EventArgs
	{
		ILinkedIdentifier _LinkedIdentifier;

		public LinkedIdentifierEventArgs(ILinkedIdentifier linkedIdentifier)
		{
			_LinkedIdentifier = linkedIdentifier;
		}

		public ILinkedIdentifier LinkedIdentifier
		{
			get { return _LinkedIdentifier; }
		}
	}
}
