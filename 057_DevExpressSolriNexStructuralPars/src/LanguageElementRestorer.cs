namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Gives the full (parsed) elements for elements of the code model, as the searches return
	/// compact ones: a full element stands for itself, a compact one is restored from its file.
	/// </summary>
	public static class LanguageElementRestorer
	{
		public static LanguageElement ConvertToLanguageElement(IElement element)
		{
			if (element == null)
				return null;
			return element.ToLanguageElement();
		}
		/// <summary>
		/// The elements that can be restored, in their order; the others are left out.
		/// </summary>
		public static LanguageElementCollection ConvertToLanguageElements(IElementCollection elements)
		{
			if (elements == null)
				return new LanguageElementCollection();
			return elements.ToLanguageElementCollection();
		}
	}
}
