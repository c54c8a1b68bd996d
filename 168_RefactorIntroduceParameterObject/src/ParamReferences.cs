/*
 * Captures the source range of each reference to a parameter, bound to the active text document,
 * along with the text that replaces them, and collects such records in a list; three enums list
 * related options.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser ;

namespace Refactor_IntroduceParameterObject
{
	public class ParamReferences 
	{
		private SourceRange[] _Ranges;
		private string _ReplaceText;
		private TextDocument _TextDocument;
		
		/// <summary>
		/// Fills an array of the same length and order as the references, binding each range before
		/// storing it; an empty collection gives an empty array.
		/// </summary>
		public ParamReferences(LanguageElementCollection references, string replaceText)
		{
			_ReplaceText = replaceText;

			int iCount = references.Count;
			_Ranges = new SourceRange[iCount];
			for (int i = 0; i < iCount; i++)
			{
				LanguageElement element = references[i];
				SourceRange range = element.Range;
				range.BindToCode(TextDocument);
				_Ranges[i] = range;
			}
		}

		/// <summary>
		/// Caches the first non-null active document, so later ranges bind to that same document.
		/// </summary>
		private TextDocument TextDocument
		{
			get
			{
				if (_TextDocument == null)
				{
					_TextDocument = SolriNex.Documents.ActiveTextDocument;
				}
				return _TextDocument;
			}
		}

		public SourceRange[] Ranges
		{
			get
			{
				return _Ranges;
			}
		}
		public string ReplaceText
		{
			get
			{
				return _ReplaceText;
			}
		}
	}
	public enum NestParameterObject
	{
		Always,
		AccordingVisibility
	}
	public enum ParameterObjectAccess
	{
		Private,
		Public
	}
	public enum ParameterObjectType
	{
		Class,
		Struct
	}
	/// <summary>
	/// The references of each parameter that the parameter object replaces.
	/// </summary>
	public class ParamReferencesCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Returns the index of the added entry.
		/// </summary>
		public int Add(ParamReferences references)
		{
			return List.Add(references);
		}
	}
}
