/*
 * A designer-toolbar button component and a typed collection that finds buttons by section and
 * site name. Each button stores its section and image and raises its own Click event. The
 * collection looks buttons up by the section/name pair, so a caller can route a click to a button,
 * or fetch its image, knowing only those two strings.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.PlugInCore
{
  public class CustomDesignerButton : Component
  {
    string _Section;
    [Category("Details"),
    Description("The section (in the Designer Toolbar) where this button resides.")]
    public string Section
    {
      get { return _Section; }
      set { _Section = value; }
    }
    /// <summary>
    /// The name comes from the component's site, so the button must be sited before it can be found
    /// by name.
    /// </summary>
    internal string ButtonName
    {
      get { return this.Site.Name; }
    }
    TransparentBitmap _Image;
    [Category("Appearance"),
    Description("The image for this custom button.")]
    public TransparentBitmap Image
    {
      get { return _Image; }
      set { _Image = value; }
    }
    public CustomDesignerButton()
    {
    }

    /// <summary>
    /// Registers the new button with the given container.
    /// </summary>
    public CustomDesignerButton(System.ComponentModel.IContainer aContainer)
    {
      aContainer.Add(this);
    }
    EventHandler _Click = null;
    [Description("Occurs when this button is clicked.")]
    public event EventHandler Click
    {
      add { _Click += value; }
      remove { _Click -= value; }
    }

    /// <summary>
    /// Raises Click only when at least one handler is attached.
    /// </summary>
    public virtual void OnClick(EventArgs ea)
    {
      if (_Click == null) return;

      _Click(this, ea);
    }
  }

  public class CustomDesignerButtonCollection : System.Collections.CollectionBase
  {
    public CustomDesignerButton this[int aIndex]
    {
      get { return (CustomDesignerButton)InnerList[aIndex]; }
    }
    public CustomDesignerButton this[string aSection, string aName]
    {
      get
      {
        return Find(aSection, aName);
      }
    }

    public void Add(CustomDesignerButton aCustomDesignerButton)
    {
      InnerList.Add(aCustomDesignerButton);
    }

    public void Remove(CustomDesignerButton aCustomDesignerButton)
    {
      InnerList.Remove(aCustomDesignerButton);
    }

    /// <summary>
    /// Linear scan that checks the section first and then the site name; returns the first match in
    /// insertion order, or null when none matches.
    /// </summary>
    public CustomDesignerButton Find(string aSection, string aName)
    {
      foreach (CustomDesignerButton lCustomDesignerButton in this)
      {
        if (lCustomDesignerButton.Section != aSection) continue;

        if (lCustomDesignerButton.ButtonName == aName)
          return lCustomDesignerButton;
      }

      return null;
    }

    public bool Contains(string aSection, string aName)
    {
      return Find(aSection, aName) != null;
    }

    /// <summary>
    /// An unknown section/name pair is ignored without error.
    /// </summary>
    public void OnClick(string aSection, string aName)
    {
      CustomDesignerButton lCustomDesignerButton = Find(aSection, aName);

      if (lCustomDesignerButton != null)
        lCustomDesignerButton.OnClick(EventArgs.Empty);
    }

    /// <summary>
    /// Returns null both when no button matches and when the matching button has no image.
    /// </summary>
    public TransparentBitmap GetImage(string aSection, string aName)
    {
      CustomDesignerButton lCustomDesignerButton = Find(aSection, aName);

      if (lCustomDesignerButton != null)
        return lCustomDesignerButton.Image;

      return null;
    }
  }
}
