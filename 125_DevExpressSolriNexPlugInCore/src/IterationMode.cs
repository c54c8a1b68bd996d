namespace DevExpress.SolriNex.PlugInCore {
    /// <summary>
    /// How a BlockTargetPicker moves between targets: Default moves as any target picker does,
    /// None keeps to the start, PointedElements and Custom ask IterateElement about each element.
    /// </summary>
    public enum IterationMode {
        Default,
        None,
        PointedElements,
        Custom
    }
}
