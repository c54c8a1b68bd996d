namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceFile
	{
		/// <summary>
		/// Loads the file's part of the cache: the parse worker calls it for each queued file,
		/// and the file's symbols are built into its project's source model.
		/// </summary>
		internal virtual void LoadCache()
		{
			ProjectElement project = Project;
			if (project != null)
				project.BuildProjectSymbols(this);
		}

		/// <summary>
		/// The proxy that the project keeps for the file's path, or the file itself when its
		/// project keeps none.
		/// </summary>
		public SourceFile GetSourceFileProxy()
		{
			ProjectElement project = Project;
			SourceFile proxy = project == null ? null : project.FindDiskFile(Name);
			return proxy == null ? this : proxy;
		}
		/// <summary>
		/// Marks the file's symbols in its project's source model for a rebuild.
		/// </summary>
		public void InvalidateProjectSymbols()
		{
			ProjectElement project = Project;
			if (project != null)
				project.InvalidateProjectSymbols(this);
		}
	}
}
