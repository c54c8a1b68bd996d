namespace CR_RecentFiles
{
    /// <summary>
    /// What a recently used file is: a project, a solution, or any other file.
    /// </summary>
    public enum FileType
    {
        ntFile,
        ntProject,
        ntSolution
    }
}
