/*
 * Edit points at a line and offset that report their disposal state and carry pushable and
 * anchorable flags, plus a factory that creates them, optionally with a name.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IDisposableEditPoint {
		int Line { get; }
		int Offset { get; }
		bool IsDisposed { get; }
		void Dispose();
		bool IsPushable { get; set; }
		bool IsAnchorable { get; set; }
	}
	public interface IDisposableEditPointFactory {
		IDisposableEditPoint CreateDisposableEditPoint(int lineNumber, int columnOffset);
		IDisposableEditPoint CreateDisposableEditPoint(int lineNumber, int columnOffset, string name);
	}
}
