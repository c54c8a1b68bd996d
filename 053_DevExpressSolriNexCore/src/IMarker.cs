namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// This interface is implemented by markers
	/// </summary>
	public interface IMarker
	{
		/// <summary>
		/// A marker at a line and column in a file. Temporal markers expire once their lifespan or
		/// their remaining seconds reach zero.
		/// </summary>
		void Invalidate();
		void Invalidate(TextDocument document);
		/// <summary>
		/// Moves the caret back to the marker and returns the view it lands in.
		/// </summary>
		TextView RestorePosition();
		int Column { get; }
		string FileName { get; }
		/// <summary>
		/// Determines whether a marker is hidden or not.
		/// </summary>
		bool Hidden { get; set; }
		int LifeRemaining { get; }
		int Line { get; }
		int Offset { get; }
		int SecondsRemaining { get; set ;}
		MarkerStyle Style { get; }
		bool Temporal { get; }
		TextDocument TextDocument { get; }
		/// <summary>
		/// Counts the spaces past the end of the line, where no real characters exist.
		/// </summary>
		int VirtualSpaces { get; }
	}
}
