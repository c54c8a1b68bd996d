using System;

namespace DevExpress.Refactor.Core
{
  /// <summary>
  /// The public members wrap the protected overrides. Exceptions from those overrides are logged
  /// and turned into a negative result instead of reaching the host.
  /// </summary>
  public abstract class BaseRefactoring
  {
    /// <summary>
    /// This method is invoked in derived classes to actually apply the refactoring.
    /// </summary>
    /// <param name="context">Refactoring context. Contains current caret and 
    /// selection positions as well as a text document and text view.</param>
    protected abstract void Apply(RefactoringContext context);

    /// <summary>
    /// Returns true if refactoring can be applied on the given context, false otherwise.
    /// </summary>
    protected abstract bool IsAvailable(RefactoringContext context);
    /// <summary>
    /// Hint text.
    /// </summary>
    public abstract string Caption { get; }

    /// <summary>
    /// Full description of the refactoring.
    /// </summary>
    public abstract string Description { get; }

    /// <summary>
    /// Refactoring name.
    /// </summary>
    public abstract string Name { get; }

    #region Preview

    /// <summary>
    /// <para>Override to implement preview for the refactoring.</para>
    /// <para>Returns <i>true</i> if preview is available, or <i>false</i> otherwise.</para>
    /// </summary>
    protected virtual void PrepareForPreview(PrepareRefactoringPreviewEventArgs ea, out bool wantPaintPreview)
    {
      wantPaintPreview = false;
    }

    /// <summary>
    /// Override to remove preview for the refactoring.
    /// </summary>
    protected virtual void HidePreview(HideRefactoringPreviewEventArgs ea)
    {
    }

    /// <summary>
    /// <para>Override to paint the changes that refactoring is going to perform.</para>
    /// </summary>
    protected virtual void PaintPreview(DevExpress.SolriNex.Core.EditorPaintEventArgs ea)
    {
    }

    /// <summary>
    /// Returns true if the specified language is supported by the refactoring, false otherwise.
    /// </summary>
    public virtual bool LanguageSupported(string languageID)
    {
      // By default every language is supported.
      return true;
    }

    /// <summary>
    /// Paints preview of refactoring.
    /// </summary>
    public void DoPaintPreview(DevExpress.SolriNex.Core.EditorPaintEventArgs ea)
    {
      try
      {
        PaintPreview(ea);
      }
      catch (Exception ex)
      {
        Diagnostics.Log.SendException(string.Format("Exception occurred while painting preview for \"{0}\" refactoring.", Name), ex);
      }
    }

    /// <summary>
    /// Prepares preview.
    /// </summary>
    public void DoPrepareForPreview(PrepareRefactoringPreviewEventArgs ea, out bool wantsPaintPreview)
    {
      try
      {
        PrepareForPreview(ea, out wantsPaintPreview);
      }
      catch (Exception ex)
      {
        // Assigned here because the override may throw before setting it. A failed prepare means
        // no painting.
        wantsPaintPreview = false;
        Diagnostics.Log.SendException(string.Format("Exception occurred while showing preview for \"{0}\" refactoring.", Name), ex);
      }
    }

    /// <summary>
    /// Hides preview.
    /// </summary>
    public void DoHidePreview(HideRefactoringPreviewEventArgs ea)
    {
      try
      {
        HidePreview(ea);
      }
      catch (Exception ex)
      {
        Diagnostics.Log.SendException(string.Format("Exception occurred while hiding preview for \"{0}\" refactoring.", Name), ex);
      }
    }
    #endregion

    /// <summary>
    /// Checks if the refactoring is available in the specified context.
    /// </summary>
    /// <param name="context">Context in which to check whether the refactoring is available or not.</param>
    /// <returns>Refactoring availability</returns>
    public DevExpress.SolriNex.Core.RefactoringAvailability CheckAvailability(RefactoringContext context)
    {
      try
      {
        // An exception while checking is reported as Unavailable.
        if (IsAvailable(context))
          return DevExpress.SolriNex.Core.RefactoringAvailability.Available;
        else
          return DevExpress.SolriNex.Core.RefactoringAvailability.Unavailable;
      }
      catch (Exception ex)
      {
        Diagnostics.Log.SendException(string.Format("Exception occurred while checking availability for \"{0}\" refactoring.", Name), ex);
        return DevExpress.SolriNex.Core.RefactoringAvailability.Unavailable;
      }
    }

    /// <summary>
    /// Applies the refactoring.
    /// </summary>
    /// <param name="context">Context in which to apply the refactoring.</param>
    /// <returns>Execution status</returns>
    public bool Execute(RefactoringContext context)
    {
      return Execute(context, true);
    }

    /// <summary>
    /// Applies the refactoring.
    /// </summary>
    /// <param name="context">Context in which to apply the refactoring.</param>
    /// <returns>Execution status</returns>
    public bool Execute(RefactoringContext context, bool checkAvailability)
    {
      // Every path, including early returns and exceptions, reaches the matching Exit in finally.
      Diagnostics.Log.Enter("\"{0}\" refactoring", Name);
      try
      {
        // With checkAvailability false the caller is responsible for having checked. An
        // IsAvailable exception here is logged as an execution failure.
        if (checkAvailability && !IsAvailable(context))
        {
          Diagnostics.Log.SendError("\"{0}\" refactoring is not available", Name);
          return false;
        }
        Apply(context);
        // True only when Apply returned without throwing.
        return true;
      }
      catch (Exception ex)
      {
        Diagnostics.Log.SendException(string.Format("Exception occurred while executing \"{0}\" refactoring.", Name), ex);
        return false;
      }
      finally
      {
        Diagnostics.Log.Exit();
      }
    }
  }
}
