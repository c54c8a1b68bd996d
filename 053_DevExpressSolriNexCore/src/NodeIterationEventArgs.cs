using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Passed to the handler of a walk over language elements, once for each element; a handler
	/// sets StopIteration to end the walk.
	/// </summary>
	public class NodeIterationEventArgs : EventArgs
	{
		private LanguageElement _LanguageElement;
		private bool _StopIteration;

		public NodeIterationEventArgs()
		{
		}

		/// <summary>
		/// Called by the walk before the handler sees the next element.
		/// </summary>
		internal void SetLanguageElement(LanguageElement element)
		{
			_LanguageElement = element;
		}

		public LanguageElement LanguageElement
		{
			get { return _LanguageElement; }
		}

		public bool StopIteration
		{
			get { return _StopIteration; }
			set { _StopIteration = value; }
		}
	}
}
