/*
 * Holds three boolean settings for splitting an initialization from its declaration, and reads and
 * writes them to a storage object under the "General" section, keyed by property name. The
 * constructor and Load use the same defaults (BelowDeclaration true, the other two false), passing
 * them as the fallbacks to ReadBoolean.
 */
namespace Refactor_Declarations
{
  public class SplitInitializationFromDeclarationOptions
  {
    private bool _BelowDeclaration;
    private bool _NearReference;
    private bool _InsertLine;

    public SplitInitializationFromDeclarationOptions()
    {
      _BelowDeclaration = true;
      _NearReference = false;
      _InsertLine = false;
    }

    /// <summary>
    /// Builds a default instance before loading, so a null storage returns the defaults rather than
    /// null.
    /// </summary>
    public static SplitInitializationFromDeclarationOptions LoadFrom(DevExpress.SolriNex.Core.DecoupledStorage storage)
    {

      SplitInitializationFromDeclarationOptions options = new SplitInitializationFromDeclarationOptions();
      options.Load(storage);
      return options;

    }

    public void Load(DevExpress.SolriNex.Core.DecoupledStorage storage)
    {

      // A null storage keeps the current values instead of throwing.
      if (storage == null)
      {
        return;
      }

      BelowDeclaration = storage.ReadBoolean("General", "BelowDeclaration", true);
      NearReference = storage.ReadBoolean("General", "NearReference", false);
      InsertLine = storage.ReadBoolean("General", "InsertLine", false);
    }

    public void Save(DevExpress.SolriNex.Core.DecoupledStorage storage)
    {

      // A null storage makes Save do nothing.
      if (storage == null)
      {
        return;
      }

      storage.WriteBoolean("General", "BelowDeclaration", BelowDeclaration);
      storage.WriteBoolean("General", "NearReference", NearReference);
      storage.WriteBoolean("General", "InsertLine", InsertLine);
    }

    /// <summary>
    /// Each read returns a new instance, so changing one result doesn't affect later ones.
    /// </summary>
    public static SplitInitializationFromDeclarationOptions Default
    {
      get
      {
        return new SplitInitializationFromDeclarationOptions();
      }
    }

    public bool BelowDeclaration
    {
      get
      {
        return _BelowDeclaration;
      }
      set
      {
        _BelowDeclaration = value;
      }
    }

    public bool NearReference
    {
      get
      {
        return _NearReference;
      }
      set
      {
        _NearReference = value;
      }
    }

    public bool InsertLine
    {
      get
      {
        return _InsertLine;
      }
      set
      {
        _InsertLine = value;
      }
    }

  }

}
