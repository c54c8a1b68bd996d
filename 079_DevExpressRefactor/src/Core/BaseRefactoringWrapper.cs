using DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.Core
{
  /// <summary>
  /// Wraps a <see cref="BaseRefactoring"/> class so it can be used by 
  /// ContentProvider class.
  /// </summary>
  public class BaseRefactoringWrapper
  {
    private ContentProvider _Provider;
    private BaseRefactoring _Refactoring;
    private bool _HandlingEditorPaint;
    private bool _AssignStrings;

    /// <summary>
    /// Initializes a new instance of the <see cref="BaseRefactoringWrapper"/> 
    /// class with specified content provider and <see cref="BaseRefactoring"/>
    /// refactoring object.
    /// </summary>
    /// <param name="provider">Content provider the will be wrapped.</param>
    /// <param name="refactoring">
    /// <see cref="BaseRefactoring"/>
    /// object to wrap.</param>
    public BaseRefactoringWrapper(ContentProvider provider, BaseRefactoring refactoring) : this (provider, refactoring, false)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BaseRefactoringWrapper"/> 
    /// class with specified content provider and <see cref="BaseRefactoring"/>
    /// refactoring object.
    /// </summary>
    /// <param name="provider">Content provider the will be wrapped.</param>
    /// <param name="refactoring">
    /// <see cref="BaseRefactoring"/>
    /// object to wrap.</param>
    /// <param name="assignStrings">If true then refactoring description will not be
    /// supplied by refactoring with specific availability, otherwise refactroing
    /// description will be supplied according to availability.</param>
    public BaseRefactoringWrapper(ContentProvider provider, BaseRefactoring refactoring, bool assignStrings)
    {
      _Provider = provider;
      _Refactoring = refactoring;
      _AssignStrings = assignStrings;
      InitializeProvider(assignStrings);
    }

    private void InitializeProvider(bool assignStrings)
    {
      _Provider.ActionHintText = "";
      _Provider.AutoActivate = true;
      _Provider.AutoUndo = true;
      // Only with assignStrings do the provider name and description come from the refactoring.
      // Otherwise the description stays blank and the hint strings are set on each availability
      // check.
      if (assignStrings)
        _Provider.ProviderName = _Refactoring.Name;
      _Provider.Description = assignStrings ? _Refactoring.Description : "";
      _Provider.Register = true;

      // The provider raises these events and the handlers forward them to the refactoring.
      _Provider.CheckAvailability += new CheckAvailabilityEventHandler(CheckAvailability);
      _Provider.LanguageSupported += new LanguageSupportedEventHandler(LanguageSupported);
      _Provider.Apply += new ApplyRefactoringEventHandler(Apply);
      _Provider.PreparePreview += new PrepareRefactoringPreviewEventHandler(PreparePreview);
      _Provider.HidePreview += new HideRefactoringPreviewEventHandler(HidePreview);
    }

    private void LanguageSupported(LanguageSupportedEventArgs ea)
    {
      ea.Handled = _Refactoring.LanguageSupported(ea.LanguageID);
    }

    private void CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
    {
      // Set first so that every early return reports Unavailable.
      ea.Availability = RefactoringAvailability.Unavailable;

      // Checked here because the event-based RefactoringContext constructor does not check them.
      if (ea.TextView == null ||
        ea.TextDocument == null ||
        ea.CodeActive == null)
        return;

      RefactoringContext context = new RefactoringContext(ea);

      ea.Availability = _Refactoring.CheckAvailability(context);

      // If the provider wants to assign strings itself,
      // it's not wise to do it based on the refactoring's availability.
      if (_AssignStrings)
        return;

      // Hint strings are filled only for these three availability values. Any other value leaves
      // them unset.
      if (ea.Availability == RefactoringAvailability.Available ||
        ea.Availability == RefactoringAvailability.Maybe ||
        ea.Availability == RefactoringAvailability.NotAvailableForSelection)
      {
        ea.HintText = _Refactoring.Description;
        ea.HintCaption = _Refactoring.Caption;
        ea.MenuCaption = _Refactoring.Name;
      }
    }

    private void Apply(object sender, ApplyRefactoringEventArgs ea)
    {
      RefactoringContext context = new RefactoringContext(ea);
      // Execute checks availability again, and its result is ignored.
      _Refactoring.Execute(context);
    }

    #region Preview
    private void PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
    {
      bool wantsPaintPreview;
      _Refactoring.DoPrepareForPreview(ea, out wantsPaintPreview);

      // The flag keeps the paint handler subscribed at most once across repeated prepares.
      if (wantsPaintPreview && !_HandlingEditorPaint)
      {
        DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground += new EditorPaintEventHandler(PaintForeground);
        _HandlingEditorPaint = true;
      }
    }

    private void HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
    {
      if (!_HandlingEditorPaint)
        return;

      // Removing a new delegate works because delegates compare by target and method.
      DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(PaintForeground);
      _HandlingEditorPaint = false;

      // Reached only when painting was set up, so a refactoring whose prepare declined painting
      // never gets HidePreview.
      _Refactoring.DoHidePreview(ea);
    }

    private void PaintForeground(DevExpress.SolriNex.Core.EditorPaintEventArgs ea)
    {
      // Guards against a paint event arriving after the preview was hidden.
      if (_HandlingEditorPaint)
        _Refactoring.DoPaintPreview(ea);
    }
    #endregion
  }
}
