using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Asks a language plug-in for a new element of the given type in its language; the handler
	/// sets Result.
	/// </summary>
	public class CreateLanguageElementEventArgs : EventArgs
	{
		LanguageElementType _ElementType;
		LanguageElement _Result;

		public CreateLanguageElementEventArgs(LanguageElementType elementType)
		{
			_ElementType = elementType;
		}

		public LanguageElementType ElementType
		{
			get { return _ElementType; }
		}
		public LanguageElement Result
		{
			get { return _Result; }
			set { _Result = value; }
		}
	}
}
