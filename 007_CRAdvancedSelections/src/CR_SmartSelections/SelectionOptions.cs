/*
 * Holds the SmartSelections plugin's three on/off settings and moves them to and from a
 * DecoupledStorage under the "General" section. A new instance has Enabled and IncludeWhiteSpace
 * on and PasteReplacePrimitives off. Load builds such an instance and then overwrites its values
 * through LoadFrom. Both LoadFrom and SaveTo dispose the storage they are given.
 */
using System;
using DevExpress.SolriNex.Core;

namespace CR_SmartSelections
{
  #region SelectionOptions
  /// <summary>
  /// SelectionOptions represents user options of SmartSelections plugin
  /// </summary>
  public class SelectionOptions
  {
    #region Fields
    private bool _Enabled;
    private bool _IncludeWhiteSpace;
    private bool _PasteReplacePrimitives;

    /// <summary>
    /// This instance has public setters, so any change made through Default is seen by every other
    /// user of it.
    /// </summary>
    public static readonly SelectionOptions Default = new SelectionOptions();
    #endregion


    #region Constructor
    public SelectionOptions()
    {
      _Enabled = true;
      _IncludeWhiteSpace = true;
      _PasteReplacePrimitives = false;
    }
    #endregion

    
    #region Methods
    /// <summary>
    /// Create new instance of SelectionOption from given storage
    /// </summary>
    public static SelectionOptions Load(DecoupledStorage storage)
    {
      SelectionOptions Options = new SelectionOptions();
      Options.LoadFrom(storage);
      return Options;
    }

    /// <summary>
    /// Load SelectionOptions from given storage
    /// </summary>
    public void LoadFrom(DecoupledStorage storage)
    {
      if(storage == null)
        throw new ArgumentNullException("storage");

      // The using block disposes the caller's storage when reading ends, even if a read throws, so
      // pass a new storage on each call.
      using(storage)
      {
        // Each third argument matches the constructor's value for that key.
        _Enabled = storage.ReadBoolean("General", "Enabled", true);
        _IncludeWhiteSpace = storage.ReadBoolean("General", "IncludeWhiteSpace", true);
        _PasteReplacePrimitives = storage.ReadBoolean("General", "PasteReplacePrimitives", false);

      }
    }

    /// <summary>
    /// Save SelectionOption on to given storage
    /// </summary>
    public void SaveTo(DecoupledStorage storage)
    {
      if(storage == null)
        throw new ArgumentNullException("storage");

      // The storage is disposed here as well, so the caller should not use it after SaveTo
      // returns.
      using(storage)
      {
        storage.WriteBoolean("General", "Enabled", _Enabled);
        storage.WriteBoolean("General", "IncludeWhiteSpace", _IncludeWhiteSpace);
        storage.WriteBoolean("General", "PasteReplacePrimitives", _PasteReplacePrimitives);
      }
    }
    #endregion


    #region Properties
    public bool Enabled
    {
      get { return _Enabled; }
      set 
      {
        if(_Enabled == value)
          return;

        _Enabled = value;  
      }
    }

    public bool IncludeWhiteSpace
    {
      get { return _IncludeWhiteSpace; }
      set 
      { 
        if(_IncludeWhiteSpace == value)
          return;

        _IncludeWhiteSpace = value;
      }
    }

    public bool PasteReplacePrimitives
    {
      get { return _PasteReplacePrimitives; }
      set { _PasteReplacePrimitives = value; }
    }
    #endregion
  }
  #endregion // SelectionOptions
}
