using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An element that stands for a file on disk: a solution, a project, a document or an
	/// assembly reference.
	/// </summary>
	[Serializable]
	public abstract class PathElement : LanguageElement
	{
		string _FilePath = String.Empty;

		protected PathElement()
		{
		}
		protected PathElement(string filePath)
		{
			SetFilePath(filePath);
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			PathElement element = source as PathElement;
			if (element != null)
				_FilePath = element._FilePath;
		}
		public void SetFilePath(string filePath)
		{
			_FilePath = filePath == null ? String.Empty : filePath;
		}
		/// <summary>
		/// The full path of the file.
		/// </summary>
		public string FilePath
		{
			get { return _FilePath; }
		}
	}
}
