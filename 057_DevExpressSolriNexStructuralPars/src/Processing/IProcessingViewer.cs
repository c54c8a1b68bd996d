using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Common.Processing
{
  /// <summary>
  /// What follows a search through elements: it is told when the search starts (with the number of
  /// elements, -1 when not known), each element done with the total and the number left, and the
  /// end; it stops the search by answering ProcessingAborted.
  /// </summary>
  public interface IProcessingViewer
  {
    void ProcessingStarted(int count);
    void ItemProcessed(IElement element, int total, int left);
    void ProcessingFinished();
    bool ProcessingAborted { get; }
  }

  /// <summary>
  /// A viewer that shows the user how far a search or a task got, under a description.
  /// </summary>
  public interface IProgressVisualizer : IProcessingViewer
  {
    string Description { set; }
  }

  /// <summary>
  /// The ways the progress service shows progress.
  /// </summary>
  public enum VisualizerType
  {
    Primary,
    Search,
    Progress,
    ProgressBar
  }
}
