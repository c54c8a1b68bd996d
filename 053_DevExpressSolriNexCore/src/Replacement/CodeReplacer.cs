using System;
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.SolriNex.Core.Replacement
{
	/// <summary>
	/// Gathers change elements, one or more a document, and makes all their changes as one undo
	/// step: the changes of open documents through their edit points, those of files that are
	/// not open as file changes.
	/// </summary>
	public class CodeReplacer
	{
		private const string STR_UndoDescription = "Code replacement";
		private DocChangeElementCollection _DocChangeElements = new DocChangeElementCollection();

		public void AddChangeElement(DocChangeElement element)
		{
			if (element != null)
				_DocChangeElements.Add(element);
		}
		public void ClearChangeElements()
		{
			_DocChangeElements.Clear();
		}
		public void ExecuteAllChanges()
		{
			DocChangeElementCollection elements = ValidDocChangeElements;
			if (elements.Count == 0)
				return;
			SolriNex.Source.ParseIfTextChanged();
			DocChangeContext context = new DocChangeContext();
			FileChangeCollection fileChanges = new FileChangeCollection();
			ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction(STR_UndoDescription);
			try
			{
				for (int i = 0; i < elements.Count; i++)
				{
					if (elements[i].IsDiscChange)
						fileChanges.AddRange(elements[i].FormFileChanges(context));
					else
						elements[i].ApplyChanges(context);
				}
				if (fileChanges.Count > 0)
					FileChangeExecutor.ApplyChanges(fileChanges, false);
			}
			finally
			{
				action.Close();
			}
		}

		/// <summary>
		/// The elements whose document is still open, and those for files that are not open.
		/// </summary>
		public DocChangeElementCollection ValidDocChangeElements
		{
			get
			{
				DocChangeElementCollection elements = new DocChangeElementCollection();
				foreach (DocChangeElement element in _DocChangeElements)
				{
					if (element.IsDiscChange || element.DocumentIsValid)
						elements.Add(element);
				}
				return elements;
			}
		}
	}
}
