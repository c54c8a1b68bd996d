namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceFile
	{
		/// <summary>
		/// Lets go of what the file holds apart from its nodes: its regions and directives, the
		/// names it declares and uses, its macro uses and strings. A file that held elements only
		/// for a while (the C++ preprocessor's stand-in for an included file) is emptied so.
		/// </summary>
		public void CleanUpOwnedReferences()
		{
			_RegionRootNode = null;
			_CompilerDirectiveRootNode = null;
			_AliasList.Clear();
			_AliasHash.Clear();
			_AssemblyList.Clear();
			_UsingList.Clear();
			_IncludeDirectiveList.Clear();
			_IncludedScriptFiles.Clear();
			_MacrosCalls.Clear();
			_MacroRanges.Clear();
			_TextStrings.Clear();
		}
	}
}
