/*
 * Turns each recorded method call in a collection into a document change that rewrites the call as
 * a property access. Initialize checks the collection, then InitializeChages clears earlier change
 * elements, brings the parse up to date and builds one DocChangeElement per call range,
 * registering each with the base CodeReplacer. The collection is released afterwards whether
 * building succeeded or threw, so one replacer serves a single run.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

using DevExpress.SolriNex.Core.Replacement;

namespace DevExpress.Refactor.MethodCallReplacement
{
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;
	public class MethodCallToPropertyReplacer : CodeReplacer
	{
		/// <summary>
		/// Set by the constructor and nulled by CleanUp once changes have been built.
		/// </summary>
		private MethodCallCollection _MethodCallCollection;

		public MethodCallToPropertyReplacer(MethodCallCollection methodCallCollection)
		{
			_MethodCallCollection = methodCallCollection;
		}

		/// <summary>
		/// Reads the range's buffer after DefineToPropertyTransformation has rewritten it, so it
		/// must run after that step; a null range gives an empty string.
		/// </summary>
		private string GetPropertyExpansion(MethodCallRange methodCallRange)
		{
			if (methodCallRange == null)
			{
				return string.Empty;
			}

			return methodCallRange.TextBuffer.Text;
		}

		private Change GetToPropertyChange(DocChangeElement parent, MethodCallRange methodCallRange, string newReferencesName)
		{
			bool needsBlockTags;
			// This rewrites the range's text and reports whether block delimiters are needed, so
			// it must precede GetPropertyExpansion.
			methodCallRange.DefineToPropertyTransformation(newReferencesName, out needsBlockTags);

			string propertyExpansion = GetPropertyExpansion(methodCallRange);

			SourceRange changeRange = methodCallRange.PasteRange;

			SetTextChange setTextChange = null;

			if (!needsBlockTags)
			{
				setTextChange = new SetTextChange(parent, changeRange, propertyExpansion);
			}
			else
			{
				// The smart change wraps a single-line body in a block, always inserts a line
				// terminator at the start and detects whether one is needed at the end.
				SmartSetTextChange smartSetTextChange = new SmartSetTextChange(parent, changeRange, propertyExpansion);
				smartSetTextChange.AddBlockIfSingleLine = true;
				smartSetTextChange.StartTerminatorOptions = LineTerminatorOptions.AlwaysInsert;
				smartSetTextChange.EndTerminatorOptions = LineTerminatorOptions.Detect;

				setTextChange = smartSetTextChange;
			}

			return setTextChange;
		}

		private DocChangeElement GetChangeElementFromMethodCallRange(MethodCallRange methodCallRange, string newReferenceName)
		{
			if (methodCallRange == null)
			{
				return null;
			}

			DocChangeElement docChangeElement = null;

			// A range with no open document is changed through its source file instead.
			if (methodCallRange.Document == null)
			{
				docChangeElement = new DocChangeElement(methodCallRange.SourceFile);
			}
			else
			{
				docChangeElement = new DocChangeElement(methodCallRange.Document);
			}

			Change change = GetToPropertyChange(docChangeElement, methodCallRange, newReferenceName);

			docChangeElement.AddChange(change);

			return docChangeElement;
		}

		private void InitializeDocChangeElements(string newReferenceName)
		{
			for (int i = 0; i < _MethodCallCollection.Count; i++)
			{
				DocChangeElement docChangeElement = GetChangeElementFromMethodCallRange(_MethodCallCollection[i], newReferenceName);
				// Only null entries in the collection produce null here, and they are skipped.
				if (docChangeElement != null)
				{
					AddChangeElement(docChangeElement);
				}
			}
		}

		private bool InitializeChages(string newReferencesName)
		{
			bool result = false;

			// Clearing first keeps a repeated build from stacking changes on earlier ones.
			ClearChangeElements();

			try
			{
				SolriNex.Source.ParseIfTextChanged();

				InitializeDocChangeElements(newReferencesName);

				result = true;
			}
			finally
			{
				// Runs even if building throws, so the exception propagates with the collection
				// already released.
				CleanUp();
			}

			return result;
		}

		private void CleanUp()
		{
			_MethodCallCollection = null;
		}

		public bool Initialize()
		{
			// The empty name is passed to DefineToPropertyTransformation for every range.
			return Initialize(string.Empty);
		}

		public bool Initialize(string newReferencesName)
		{
			// Because CleanUp nulls the collection, any call after the first build returns false
			// here.
			if (_MethodCallCollection == null || _MethodCallCollection.Count == 0)
			{
				return false;
			}

			return InitializeChages(newReferencesName);
		}
	}
}
