/*
 * Holds one preference, SupressIntellisenseDot, which defaults to true and is stored under the
 * Preferences section of a DecoupledStorage. The constructor sets the default first, so an object
 * from Load starts at true before anything is read. LoadFrom and SaveTo both return without doing
 * anything when given a null storage, which leaves the current value as it was.
 */
namespace CR_Templates
{
    using DevExpress.SolriNex.Core;

	#region CompatibilityOptions Class
	public class CompatibilityOptions
	{
    #region Defaults
    private const string STR_Preferences                        = @"Preferences";
    private const string STR_SupressIntellisenseDot             = @"SupressIntellisenseDot";

    private const bool   BOOL_SupressIntellisenseDotDefault     = true;

    private bool _SupressIntellisenseDot;
    #endregion
		
    #region Constructors
    public CompatibilityOptions()
    {
      ResetToDefaults();
    }
    #endregion
    #region Factory Methods
    public static CompatibilityOptions Load(DecoupledStorage storage)
    {
      CompatibilityOptions Result = new CompatibilityOptions();
      Result.LoadFrom(storage);
      return Result;
    }
    #endregion
			
    public void ResetToDefaults()
    {
      _SupressIntellisenseDot                       = BOOL_SupressIntellisenseDotDefault;
    }

    public void LoadFrom(DecoupledStorage storage)
    {
      if (storage == null)
        return;
      // The default is passed to ReadBoolean as its fallback argument, so storage that has never
      // held this key gives true rather than false.
      _SupressIntellisenseDot                         = storage.ReadBoolean(STR_Preferences, STR_SupressIntellisenseDot, BOOL_SupressIntellisenseDotDefault);
    }

    public void SaveTo(DecoupledStorage storage)
    {
      if (storage == null)
        return;
      storage.WriteBoolean(STR_Preferences, STR_SupressIntellisenseDot, _SupressIntellisenseDot);
    }

    #region Accessors
    public bool SupressIntellisenseDot
    {
      get { return _SupressIntellisenseDot; }
      set
      {
        if(_SupressIntellisenseDot == value)
          return;
        _SupressIntellisenseDot = value;
      }
    }
    #endregion
  }
  #endregion
}
