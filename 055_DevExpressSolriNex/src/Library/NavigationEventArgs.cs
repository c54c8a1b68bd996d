/*
 * Event arguments given to navigation handlers. They carry the selected submenu item through the
 * base class and let a handler move the editor to a code element by forwarding to the core
 * navigation service. They can also write an element's generated source to a temporary file and
 * open it.
 */
using System;
using System.IO;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Library
{
	public class NavigationEventArgs: ApplyContentEventArgs
	{
		#region Constructors
		internal NavigationEventArgs(SubMenuItem selectedSubMenuItem)
			:base(selectedSubMenuItem)
		{
		}	
		#endregion
		#region Private Methods
		private void ShowGeneratedCode(IElement element)
		{
			// Falls back to ElementConverter when the element has no direct language-element form.
			LanguageElement languageElement = element.ToLanguageElement(); 
			if (languageElement == null)
				languageElement = ElementConverter.Build(element);
			string source = DevExpress.SolriNex.Core.SolriNex.Language.GenerateElement(languageElement);
			string tempPath = Path.GetTempPath();
			// Only the first entry of the semicolon-separated list is used; for a list ".a;.b" the
			// file gets ".a".
			string extension = DevExpress.SolriNex.Core.SolriNex.Language.SupportedFileExtensions.Split(';')[0]; 
			string tempFile = element.FullName + extension; 
			string fileToCreate = Path.Combine(tempPath, tempFile);
			// StreamWriter creates or overwrites the file, and the using block closes it before
			// Activate opens it.
			using (StreamWriter stream = new StreamWriter(fileToCreate))
				stream.Write(source);
			DevExpress.SolriNex.Core.SolriNex.File.Activate(fileToCreate);
		}
		#endregion
		#region Public Methods
		public void Navigate(IElement element)
		{ 
			DevExpress.SolriNex.Core.SolriNex.Navigation.Navigate(element);
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void Navigate(IElement element, bool selectName)
		{ 
			DevExpress.SolriNex.Core.SolriNex.Navigation.Navigate(element, selectName);
		}
		#endregion
	}
}
