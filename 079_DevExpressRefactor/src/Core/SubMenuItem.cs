/*
 * Acts as a childless smart-tag menu entry that carries a name, a caption and a hint, and hands
 * Execute and both ShowPreview calls to the ContentProvider given through SetProvider, after first
 * making itself that provider's selected sub-item. Until SetProvider is called, those calls,
 * SelectMenuItem and HidePreview all do nothing. The image and its background colour share one
 * TransparentBitmap.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.Core
{
  /// <summary>
  /// One of the outcomes a content provider offers under its menu entry. Executing or previewing
  /// it selects it on its provider first, so the provider's Apply and PreparePreview handlers see
  /// it as SelectedSubMenuItem.
  /// </summary>
  public class SubMenuItem : ISmartTagItem
  {
    private readonly string _Name;
    private readonly string _Caption;
    private readonly string _HintText;
    /// <summary>
    /// Null until SetProvider runs; every interface method that uses it checks for null first.
    /// </summary>
    private ContentProvider _Provider;
    /// <summary>
    /// Kept apart from _Provider: only stored and returned through ISmartTagItem.Provider, and
    /// never used by the forwarding methods.
    /// </summary>
    private SmartTagProviderBase _SmartTagProvider;
    private readonly TransparentBitmap _Image = new TransparentBitmap();

    public SubMenuItem(string name, string caption)
      : this(name, caption, string.Empty)
    {
    }

    public SubMenuItem(string name, string caption, string hintText)
    {
      _Name = name;
      _Caption = caption;
      _HintText = hintText;
    }

    public void SetProvider(ContentProvider provider)
    {
      _Provider = provider;
    }

    public override string ToString()
    {
      return _Caption;
    }

    public string Name
    {
      get { return _Name; }
    }
    public string Caption
    {
      get { return _Caption; }
    }
    public string HintText
    {
      get { return _HintText; }
    }
    public ContentProvider Provider
    {
      get { return _Provider; }
    }

    #region ISmartTagItem Members
    ISmartTagItem[] ISmartTagItem.GetSubMenuItems()
    {
      return new ISmartTagItem[0];
    }

    ISmartTagItem ISmartTagItem.GetSubMenuItem(string name)
    {
      return null;
    }

    /// <summary>
    /// The item argument is ignored; this item is always the one selected.
    /// </summary>
    void ISmartTagItem.SelectMenuItem(ISmartTagItem item)
    {
      if (_Provider != null)
        _Provider.SetSelectedSubMenuItem(this);
    }

    void ISmartTagItem.Execute()
    {
      if (_Provider == null)
        return;
      _Provider.SetSelectedSubMenuItem(this);
      _Provider.Execute();
    }

    void ISmartTagItem.ShowPreview(Rectangle rectangle)
    {
      if (_Provider == null)
        return;
      _Provider.SetSelectedSubMenuItem(this);
      _Provider.ShowContentPreview(rectangle);
    }

    void ISmartTagItem.ShowPreview(Rectangle rectangle, out Rectangle[] rectangles, out HintSurface legend)
    {
      // Out parameters must be assigned on every path, so with no provider the caller gets an
      // empty array and a null legend.
      rectangles = new Rectangle[0];
      legend = null;
      if (_Provider == null)
        return;
      _Provider.SetSelectedSubMenuItem(this);
      _Provider.ShowContentPreview(rectangle, out rectangles, out legend);
    }

    /// <summary>
    /// Unlike the other preview calls, this one does not change the provider's selection.
    /// </summary>
    void ISmartTagItem.HidePreview(Rectangle rectangle)
    {
      if (_Provider != null)
        _Provider.HideContentPreview(rectangle);
    }

    /// <summary>
    /// Returns Name, whereas ToString and HintCaption return Caption.
    /// </summary>
    string ISmartTagItem.GetContextString()
    {
      return _Name;
    }

    string ISmartTagItem.HintCaption
    {
      get { return _Caption; }
    }

    bool ISmartTagItem.HasSubMenuItems
    {
      get { return false; }
    }

    SmartTagItemType ISmartTagItem.ItemType
    {
      get { return SmartTagItemType.Default; }
    }

    Bitmap ISmartTagItem.Image
    {
      get { return _Image.Bitmap; }
      set { _Image.Bitmap = value; }
    }

    Color ISmartTagItem.ImageBackColor
    {
      get { return _Image.TransparentColor; }
      set { _Image.TransparentColor = value; }
    }

    TransparentBitmap ISmartTagItem.TransparentBitmap
    {
      get { return _Image; }
    }

    SmartTagProviderBase ISmartTagItem.Provider
    {
      get { return _SmartTagProvider; }
      set { _SmartTagProvider = value; }
    }
    #endregion
  }
}
