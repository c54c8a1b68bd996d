using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.ZenmeRix.TextBuffers
{
	/// <summary>
	/// A position in a text buffer that moves with the edits made before it.
	/// </summary>
	public interface ITextEditPoint : IDisposable
	{
		void Move(SourcePoint point);
		int Line { get; }
		int Offset { get; }
		SourcePoint SourcePoint { get; }
		bool IsPushable { get; set; }
		ITextBuffer TextBuffer { get; }
	}
}
