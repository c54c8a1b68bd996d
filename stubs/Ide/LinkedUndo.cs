// IDE stand-in (stubs/Ide): the linked undo transaction manager (SVsLinkedUndoTransactionManager), which groups the
// edits of several buffers into one undo step. The stand-in's buffers keep their own undo units, so it counts the
// transactions that are open and refuses to close or abort one that is not.
namespace IdeStandIn {
	using Microsoft.VisualStudio.TextManager.Interop;

	public class LinkedUndoTransactionManagerObject : IVsLinkedUndoTransactionManager {
		int _Open;
		bool _Strict;
		bool _Aborted;

		public int OpenLinkedUndo(uint grfFlags, string pszUndoLabel) {
			if (_Open == 0) {
				_Strict = (grfFlags & 1) != 0; // mdtStrict
				_Aborted = false;
			}
			_Open++;
			return HResult.S_OK;
		}
		public int CloseLinkedUndo() {
			if (_Open == 0)
				return HResult.E_FAIL;
			_Open--;
			return HResult.S_OK;
		}
		public int AbortLinkedUndo() {
			_Aborted = true;
			return CloseLinkedUndo();
		}
		public int CountOpenTransactions(ref int pCount) {
			pCount = _Open;
			return HResult.S_OK;
		}
		public int IsStrict(ref int pfStrict) {
			pfStrict = _Strict ? 1 : 0;
			return HResult.S_OK;
		}
		public int IsAborted(ref int pfAborted) {
			pfAborted = _Aborted ? 1 : 0;
			return HResult.S_OK;
		}
	}
}
