namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Gives the full (parsed) elements for elements of the code model, as the searches return
	/// compact ones: a full element stands for itself; for a compact one (whose ToLanguageElement
	/// comes here) the project's parsed file of its file is searched, at the start of its name,
	/// for the innermost element of its kind that has its name (a call, not the reference to the
	/// method that it calls), else the innermost element that has its name.
	/// </summary>
	public static class LanguageElementRestorer
	{
		static SourceFile GetParsedFile(IElement element, ISourceFile file)
		{
			if (file == null)
				return null;
			SourceFile parsed = file as SourceFile;
			if (parsed != null)
				return parsed;
			IProjectElement project = element.Project;
			return project == null ? null : project.FindDiskFile(file.Name) as SourceFile;
		}
		static LanguageElement FindAt(SourceFile file, TextRange nameRange, IElement element)
		{
			if (file == null || nameRange.IsEmpty)
				return null;
			LanguageElement named = null;
			for (LanguageElement node = file.GetNodeAt(nameRange.Start.ToSourcePoint()); node != null && node != file; node = node.Parent)
				if (node.Name == element.Name)
				{
					if (node.ElementType == element.ElementType)
						return node;
					if (named == null)
						named = node;
				}
			return named;
		}
		public static LanguageElement ConvertToLanguageElement(IElement element)
		{
			if (element == null || element is LanguageElement)
				return element as LanguageElement;
			return FindAt(GetParsedFile(element, element.FirstFile), element.FirstNameRange, element);
		}
		/// <summary>
		/// The parse tree elements of each file and name range of element (a partial type has
		/// one in each file that declares a part of it).
		/// </summary>
		public static LanguageElementCollection ConvertToLanguageElements(IElement element)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (element == null)
				return result;
			ISourceFileCollection files = element.Files;
			ITextRangeCollection nameRanges = element.NameRanges;
			if (element is LanguageElement || files == null || nameRanges == null || files.Count != nameRanges.Count)
			{
				LanguageElement restored = ConvertToLanguageElement(element);
				if (restored != null)
					result.Add(restored);
				return result;
			}
			for (int i = 0; i < files.Count; i++)
			{
				LanguageElement restored = FindAt(GetParsedFile(element, files[i]), nameRanges[i], element);
				if (restored != null && !result.Contains(restored))
					result.Add(restored);
			}
			return result;
		}
		public static LanguageElementCollection ConvertToLanguageElements(IElementCollection elements)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (elements == null)
				return result;
			foreach (IElement element in elements)
			{
				LanguageElement restored = ConvertToLanguageElement(element);
				if (restored != null)
					result.Add(restored);
			}
			return result;
		}
	}
}
