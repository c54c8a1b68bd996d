namespace Refactor_IntroduceUsing {
    /// <summary>
    /// The texts Introduce Using shows: its name (also the action hint) and its description.
    /// </summary>
    public static class IntroduceUsing {
        public static string Description { get { return "Create a new using statement for IDisposable object."; } }
        public static string Name { get { return "Introduce Using"; } }
    }
}
