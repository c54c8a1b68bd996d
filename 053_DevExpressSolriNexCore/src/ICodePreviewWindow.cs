/*
 * Extends the preview window base interface with a settable TextView, and hides itself from
 * IntelliSense browsing.
 */
using DevExpress.SolriNex.StructuralParser;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	[EditorBrowsable ( EditorBrowsableState.Never )]
	public interface ICodePreviewWindow : ICodePreviewWindowBase
	{
		TextView					TextView{get;set;}
	}
}
