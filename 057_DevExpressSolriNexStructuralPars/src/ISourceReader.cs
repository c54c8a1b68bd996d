/*
 * Disposable source reader giving a TextReader with a start line and column. It makes sub-streams
 * by position and length and reports disposing and disposed states.
 */
using System;
using System.IO;

using EnvDTE;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface ISourceReader : IDisposable
	{
		int StartLine { get; }
		int StartColumn { get; }
		TextReader GetStream();
		void OffsetSubStream(int line, int column);
		ISourceReader GetSubStream(int startPos, int length, int line, int column);
		bool IsDocumentReader { get; }
		bool IsDisposing { get; }
		bool IsDisposed { get; }
	}
}
