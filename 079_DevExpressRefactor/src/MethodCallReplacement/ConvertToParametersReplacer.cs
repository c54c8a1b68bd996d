using System;
using System.Collections.Specialized;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.MethodCallReplacement {
	/// <summary>
	/// Builds one document change per collected call, where a parameter was taken apart into
	/// parameters for its members.
	/// </summary>
	public class ConvertToParametersReplacer : CodeReplacer {
		private MethodCallCollection _MethodCallCollection;

		public ConvertToParametersReplacer(MethodCallCollection methodCallCollection) {
			_MethodCallCollection = methodCallCollection;
		}

		/// <summary>
		/// Rewrites the calls in their buffers and builds their changes, once: the collection is
		/// released afterwards.
		/// </summary>
		public bool Initialize(int paramNumber, LanguageElementCollection convertedParameters, StringCollection memberNames) {
			ClearChangeElements();
			if (_MethodCallCollection == null || _MethodCallCollection.Count == 0)
				return false;
			try {
				DevExpress.SolriNex.Core.SolriNex.Source.ParseIfTextChanged();
				for (int i = 0; i < _MethodCallCollection.Count; i++) {
					MethodCallRange call = _MethodCallCollection[i];
					call.ConvertToParameters(paramNumber, convertedParameters, memberNames);
					DocChangeElement element = call.Document == null ? new DocChangeElement(call.SourceFile) : new DocChangeElement(call.Document);
					element.AddChange(new SetTextChange(element, call.PasteRange, call.TextBuffer.Text));
					AddChangeElement(element);
				}
			}
			finally {
				_MethodCallCollection = null;
			}
			return true;
		}
	}
}
