/*
 * Build actions with written values from 0 to 4; None is 0, so an unset field means no action.
 */
#region #SourceFileBuildAction
namespace DevExpress.SolriNex.StructuralParser
{
	public enum SourceFileBuildAction
	{	
		/// <summary>none</summary>
		None = 0,			
		/// <summary>compile</summary>
		Compile = 1,		
		/// <summary>content</summary>
		Content = 2,			
		/// <summary>embedded resource</summary>
		EmbeddedResource = 3,	
		/// <summary>shadow file</summary>
		Shadow = 4
	}
}
#endregion
