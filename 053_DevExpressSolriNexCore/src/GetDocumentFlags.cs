/*
 * Declares combinable document-selection flags; AllDocuments is 5 (1|4), leaving out
 * CurrentProjectFiles (2), and AllTextDocuments is 13.
 */
using System;

namespace DevExpress.SolriNex.Core
{
	[Flags]
	public enum GetDocumentFlags
	{
		SolutionFiles = 1,
		CurrentProjectFiles = 2,
		MiscellaneousFiles = 4,
		OnlyTextDocuments = 8,
		AllDocuments = SolutionFiles | MiscellaneousFiles,
		AllTextDocuments = AllDocuments | OnlyTextDocuments
	}
}
