namespace Refactor_SplitCallParameters
{
    /// <summary>
    /// The texts Line-up Parameters shows on a declaration (its designer's name and description).
    /// </summary>
    public static class LineUpParameters
    {
        public static string Description { get { return "Moves parameter declarations up so they all exist on the same line."; } }
        public static string Name { get { return "Line-up Parameters"; } }
    }
}
