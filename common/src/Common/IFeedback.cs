namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// Where a long task tells the user what it is doing and how far it got.
  /// </summary>
  public interface IFeedback
  {
    string Title { set; }
    string SubTitle { set; }
    string Message { set; }
    void UpdateProgress(int position, int count);
    void ClearProgress();
    void ClearMessage();
    void ClearSubTitle();
    void Clear();
  }
}
