/*
 * Draws a small icon to the left of each code member that GetMember accepts and turns each icon
 * into a clickable tile that opens a context menu for that member. The paint handler works out the
 * icon rectangle, registers a tile carrying a MemberIconRect, and draws the icon. A left click on
 * the tile, or the ShowMemberPopup action, stores that rectangle in _MouseDownVisibilityRect,
 * rebuilds the menu for the element and shows it. The menu holds visibility choices,
 * Select/Comment/Copy/Cut actions and member items supplied by SolriNex, and its click handlers
 * act on the stored element. Settings are read at start-up and whenever the options page changes,
 * and a toolbar button toggles the icons.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Win32;


namespace CR_MemberIcons
{
  public class MemberIconsPlugIn : StandardPlugIn
  {
		/// <summary>
		/// Icon width in pixels, used both when placing the tile in GetImageRect and when sizing
		/// owner-drawn menu items.
		/// </summary>
		static int    INT_ImageWidth = 16;
		/// <summary>
		/// The menu border and spacer values below are read only by itmPublic_MeasureItem and
		/// itmPublic_DrawItem.
		/// </summary>
		static int    INT_MenuTopBorder = 1;
		static int    INT_MenuLeftBorder = 1;
		static int    INT_MenuRightBorder = 0;
		static int    INT_MenuBottomBorder = 0;
		static int    INT_MenuImageTextSpacer = 2;
		static int    INT_ImageTextBorder = 0;
		/// <summary>
		/// The icon whose menu is being shown. The mouse-down handler or the action sets it before
		/// the menu opens. The Popup handler and every item click handler read it, and the paint
		/// handler draws it as selected when no tile is active.
		/// </summary>
		MemberIconRect    _MouseDownVisibilityRect;

		ContextMenu       ctxVisibilityPopup;
		MenuItem          itmVisibilityHeader;
		MenuItem          itmVisibilitySeparator;
		MenuItem          itmMemberHeader;
		MenuItem          itmMemberSeparator;
		VisibilityMenuItem itmPublic;
		VisibilityMenuItem itmProtectedInternal;
		VisibilityMenuItem itmInternal;
		VisibilityMenuItem itmProtected;
		VisibilityMenuItem itmPrivate;
		MenuItem          itmActionsHeader;
		MenuItem          itmActionsSeparator;
		MenuItem          itmCutMember;
		MenuItem          itmCopyMember;
		MenuItem          itmSelectMember;
		MenuItem          itmCommentMember;
		DevExpress.SolriNex.Core.Action        atcShowMemberPopup;
    private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set by the menu's Popup handler and cleared by its Collapse handler, so the KeyPressed
		/// handler reacts to Escape only while the menu is open.
		/// </summary>
		bool              _IsMenuActive;
    /// <summary>
    /// Must be set before BuildMemberMenu runs, because InitializeVisibilitySection and
    /// InitializeContextMenu both read it to decide whether the visibility block exists.
    /// </summary>
    bool              _ShowVisibilitySection;
    IMenuButton       _VisualizeButton;
    /// <summary>
    /// Taken from the paint arguments on every paint and used by GetImageRect to centre the icon
    /// vertically. The action path reuses whatever value the last paint left.
    /// </summary>
    int               _LineHeight;
      
    public MemberIconsPlugIn()
    {
      // Must run first because it creates ctxVisibilityPopup, which BuildMemberMenu fills.
      InitializeComponent();
      _ShowVisibilitySection = true;
      // Builds a default menu with the visibility block. ShowPopupMenu rebuilds it for each
      // element before showing it.
      BuildMemberMenu();
    }

		public override void InitializePlugIn()
	  {
	    base.InitializePlugIn();
      // Settings are loaded before the button is created because the button's initial pressed
      // state comes from Settings.Enabled.
      LoadSettings();
      CreateVisualizeButton();
	  }

    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }

    void BuildMemberMenu()
    {
      // The order matters: items are created, then given text, indexes and handlers, then added to
      // the menu.
      CreateMemberMenuItems();
      InitializeMemberIconMenu();
      InitializeContextMenu();
    }

    void CreateMemberMenuItems()
    {
      // Removes the handlers from the previous item instances before the fields point at new ones,
      // so each rebuild leaves exactly one subscription, on the new items only.
      UnHookItemEvents();

      itmVisibilityHeader = new MenuItem();
      itmVisibilitySeparator = new MenuItem();

      itmMemberHeader = new MenuItem();
      itmMemberSeparator = new MenuItem();

      itmPublic = new VisibilityMenuItem();
      itmProtectedInternal = new VisibilityMenuItem();
      itmInternal = new VisibilityMenuItem();
      itmProtected = new VisibilityMenuItem();
      itmPrivate = new VisibilityMenuItem();

      itmActionsHeader = new MenuItem();
      itmSelectMember = new MenuItem();
      itmCommentMember  = new MenuItem();
      itmCopyMember = new MenuItem();
      itmCutMember = new MenuItem();
      itmActionsSeparator = new MenuItem();
    }

    /// <summary>
    /// On the first build every field is still null, so nothing is removed.
    /// </summary>
    void UnHookItemEvents()
    {
      if( itmPublic != null )
        itmPublic.Click -= new System.EventHandler(this.itmPublic_Click);
      if( itmProtectedInternal != null )
        itmProtectedInternal.Click -= new System.EventHandler(this.itmProtectedInternal_Click);
      if( itmInternal != null )
        itmInternal.Click -= new System.EventHandler(this.itmInternal_Click);
      if( itmProtected != null )
        itmProtected.Click -= new System.EventHandler(this.itmProtected_Click);
      if( itmPrivate != null )
        itmPrivate.Click -= new System.EventHandler(this.itmPrivate_Click);

      if( itmSelectMember != null )
        itmSelectMember.Click -= new System.EventHandler(this.itmSelectMember_Click);
      if( itmCommentMember != null )
        itmCommentMember.Click -= new System.EventHandler(this.itmCommentMember_Click);
      if( itmCopyMember != null )
        itmCopyMember.Click -= new System.EventHandler(this.itmCopyMember_Click);
      if( itmCutMember != null )
        itmCutMember.Click -= new System.EventHandler(this.itmCutMember_Click);
    }

    void InitializeMemberIconMenu()
    {
      InitializeVisibilitySection();
      InitializeActionsSection();
      InitializeMemberSection();
    }

    void InitializeVisibilitySection()
    {
      // With no visibility block, Actions is the first item and must not start a new column.
      if( !_ShowVisibilitySection )
      {
        itmActionsHeader.BarBreak = false;
        return;
      }

      // Puts the Actions block in its own column to the right of the visibility list.
      itmActionsHeader.BarBreak = true;
      // itmVisibilityHeader
      itmVisibilityHeader.Enabled = false;
      // The Index values follow the order in which InitializeContextMenu adds the items, counting
      // from 0 through 14.
      itmVisibilityHeader.Index = 0;
      itmVisibilityHeader.Text = "Visibility";
      itmVisibilityHeader.Visible = true;
		  // itmVisibilitySeparator
			itmVisibilitySeparator.Index = 1;
			itmVisibilitySeparator.Text = "-";
			itmVisibilitySeparator.Visible = true;
			itmVisibilitySeparator.Visible = true;
			// itmPublic
			itmPublic.Index = 2;
      // ImageIndex is what itmPublic_DrawItem passes to DrawSourceModelImage to draw the icon
      // beside the text.
      itmPublic.ImageIndex = 109;
			itmPublic.Text = "public";
			// These default texts may be replaced by language-specific keywords in
			// SetVisibilityMenuNames each time the menu pops up.
			itmPublic.Click += new EventHandler(itmPublic_Click);
			// itmProtectedInternal
			itmProtectedInternal.Index = 3;
      itmProtectedInternal.ImageIndex = 36;
			itmProtectedInternal.Text = "protected internal";
			itmProtectedInternal.Click += new EventHandler(itmProtectedInternal_Click);
			// itmInternal
			itmInternal.Index = 4;
      itmInternal.ImageIndex = 28;
			itmInternal.Text = "internal";
			itmInternal.Click += new EventHandler(itmInternal_Click);
			// itmProtected
			itmProtected.Index = 5;
		  itmProtected.ImageIndex = 35;
			itmProtected.Text = "protected";
			itmProtected.Click += new EventHandler(itmProtected_Click);
			// itmPrivate
			itmPrivate.Index = 6;
      itmPrivate.ImageIndex = 33;
			itmPrivate.Text = "private";
			itmPrivate.Click += new EventHandler(itmPrivate_Click);
    }

    void InitializeActionsSection()
    {
			// itmActionsHeader
			itmActionsHeader.Index = 7;
			itmActionsHeader.Text = "Actions";
			itmActionsHeader.Enabled = false;
			// itmActionsSeparator
			itmActionsSeparator.Index = 8;
			itmActionsSeparator.Text = "-";
			// itmSelectMember
			itmSelectMember.Index = 9;
			itmSelectMember.Text = "Select";
			itmSelectMember.Click += new EventHandler(itmSelectMember_Click);
			// itmCommentMember
			itmCommentMember.Index = 10;
			itmCommentMember.Text = "Comment";
			itmCommentMember.Click += new EventHandler(itmCommentMember_Click);
			// itmCopyMember
			itmCopyMember.Index = 11;
			itmCopyMember.Text = "Copy";
			itmCopyMember.Click += new EventHandler(itmCopyMember_Click);
			// itmCutMember
			itmCutMember.Index = 12;
			itmCutMember.Text = "Cut";
			itmCutMember.Click += new EventHandler(itmCutMember_Click);
    }

    void InitializeMemberSection()
    {
			// itmMemberHeader
			itmMemberHeader.Enabled = false;
			// The Member header's visibility and column break are decided later by
			// AddMemberMenuItems, depending on whether SolriNex supplies any items.
			itmMemberHeader.Index = 13;
			itmMemberHeader.Text = "Member";
			// itmMemberSeparator
			itmMemberSeparator.Index = 14;
			itmMemberSeparator.Text = "-";
    }

    /// <summary>
    /// Rebuilds the item list in display order: optional visibility block, then actions, then the
    /// member header and separator. Member items supplied by SolriNex are appended after these by
    /// AddMemberMenuItems.
    /// </summary>
    void InitializeContextMenu()
    {
			// The clear is required because BuildMemberMenu runs before every popup; without it,
			// each show would append another full copy of the items.
			if (ctxVisibilityPopup.MenuItems != null)
				ctxVisibilityPopup.MenuItems.Clear();
			if (_ShowVisibilitySection)
			  ctxVisibilityPopup.MenuItems.AddRange(new MenuItem[] {itmVisibilityHeader,
				  itmVisibilitySeparator,
				  itmPublic,
				  itmProtectedInternal,
				  itmInternal,
          itmProtected,
				  itmPrivate});
			ctxVisibilityPopup.MenuItems.AddRange(new MenuItem[] {itmActionsHeader,
				itmActionsSeparator,
				itmSelectMember, 
				itmCommentMember,
				itmCopyMember,
				itmCutMember,
				itmMemberHeader,
				itmMemberSeparator});
    }

    /// <summary>
    /// Creates the context menu and the ShowMemberPopup action, then subscribes the editor, tile,
    /// option and key handlers that drive the whole plug-in. The BeginInit/EndInit calls bracket
    /// this setup.
    /// </summary>
    protected void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MemberIconsPlugIn));
      this.ctxVisibilityPopup = new System.Windows.Forms.ContextMenu();
      this.atcShowMemberPopup = new DevExpress.SolriNex.Core.Action(this.components);

      ((System.ComponentModel.ISupportInitialize)(this.atcShowMemberPopup)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

      this.ctxVisibilityPopup.Popup += new System.EventHandler(this.ctxVisibilityPopup_Popup);
      this.ctxVisibilityPopup.Collapse += new System.EventHandler(this.ctxVisibilityPopup_Collapse);

      this.atcShowMemberPopup.ActionName = "ShowMemberPopup";
      this.atcShowMemberPopup.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.atcShowMemberPopup.Description = "Shows the popup menu for the active member.";
      this.atcShowMemberPopup.Image = ((System.Drawing.Bitmap)(resources.GetObject("atcShowMemberPopup.Image")));
      this.atcShowMemberPopup.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
      this.atcShowMemberPopup.UseFeatureUI = false;
      this.atcShowMemberPopup.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.atcShowMemberPopup_Execute);

      this.TileMouseEnter += new DevExpress.SolriNex.Core.TileEventHandler(this.VisibilityManagerPlugIn_TileMouseEnter);
      this.TileMouseDown += new DevExpress.SolriNex.Core.TileMouseEventHandler(this.VisibilityManagerPlugIn_TileMouseDown);
      this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.MemberIconsPlugIn_OptionsChanged);
      this.TileSetCursor += new DevExpress.SolriNex.Core.TileSetCursorEventHandler(this.VisibilityManagerPlugIn_TileSetCursor);
      this.KeyPressed += new DevExpress.SolriNex.Core.KeyPressedEventHandler(this.MemberIconsPlugIn_KeyPressed);
      this.EditorPaintLanguageElement += new DevExpress.SolriNex.Core.EditorPaintLanguageElementEventHandler(this.VisibilityManagerPlugIn_EditorPaintLanguageElement);
      this.TileMouseLeave += new DevExpress.SolriNex.Core.TileEventHandler(this.VisibilityManagerPlugIn_TileMouseLeave);

      ((System.ComponentModel.ISupportInitialize)(this.atcShowMemberPopup)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }

    /// <summary>
    /// Disposing the container also disposes atcShowMemberPopup, which was constructed with
    /// this.components as its owner.
    /// </summary>
    protected override void Dispose(bool aDisposing)
    {
      if (aDisposing && (components != null))
        components.Dispose();
      base.Dispose(aDisposing);
    }

    /// <summary>
    /// Returns the element only when it should get an icon; returns null for anything that is not
    /// an AccessSpecifiedElement.
    /// </summary>
    AccessSpecifiedElement GetMember(LanguageElement aLanguageElement)
    {
      if (!(aLanguageElement is AccessSpecifiedElement))
        return null;
      AccessSpecifiedElement accessSpecifiedElement = (AccessSpecifiedElement)aLanguageElement;
			// Explicit interface members are accepted before the VisibilityIsFixed and
			// ValidVisibilities checks, so those checks never reject them.
			if ((accessSpecifiedElement is Member) && accessSpecifiedElement.IsExplicitInterfaceMember)
				return accessSpecifiedElement;
      if(accessSpecifiedElement.VisibilityIsFixed)
        return null;
			// A null array or a single valid visibility leaves nothing to choose from. For
			// example, Length 1 returns null.
			if (accessSpecifiedElement.ValidVisibilities == null || accessSpecifiedElement.ValidVisibilities.Length < 2)
				return null;
      if (accessSpecifiedElement is Variable)
      { // no tiles next to inherited variables
        Variable variable = (Variable)accessSpecifiedElement;
        if (variable.InheritsModifiers)
          return null;
      }
      return accessSpecifiedElement;
    }

    /// <summary>
    /// Finds the screen point where the icon is anchored. If the first attribute section starts on
    /// the same line as the element, its start is used, so the icon sits left of the attribute
    /// rather than in the middle of the line. Attributes on earlier lines are ignored and the
    /// element start is used.
    /// </summary>
    bool GetPointBeforeAttributes(TextView view, LanguageElement element, out Point point)
    {
      if (element != null && element is CodeElement)
      {
        CodeElement ce = element as CodeElement;
        if (ce.AttributeSections != null && ce.AttributeSections.Count > 0)
        {
          AttributeSection as1 = ce.AttributeSections[0] as AttributeSection;
          if (as1 == null)
            return view.GetPoint(element.Range.Start, out point);

          if ( as1.StartLine == element.StartLine )
            return view.GetPoint(as1.Range.Start, out point);
        }
      }

      return view.GetPoint(element.Range.Start, out point);
    }

    /// <summary>
    /// Builds an 18-pixel square ending just left of the anchor point. For example, with a line
    /// height of 20 the anchor moves left by 0 + 16, Y moves down by (20 - 18) / 2 = 1, and the
    /// rectangle is (X - 17, Y + 1, 18, 18). Returns false with an empty rectangle when the anchor
    /// is off screen.
    /// </summary>
    bool GetImageRect(TextView view, LanguageElement aLanguageElement, out  System.Drawing.Rectangle rect)
    {
      Point point;
      if (!GetPointBeforeAttributes(view, aLanguageElement, out point))
      {
        rect = System.Drawing.Rectangle.Empty;
        return false;
      }
      // A negative height is clamped to 0. Even then, (0 - 18) / 2 = -9 still shifts the icon up
      // half its size.
      if (_LineHeight < 0)
        _LineHeight = 0;

      point.X = point.X - INT_ImageTextBorder - INT_ImageWidth;
      int assumedWidth = INT_ImageWidth + 2;
      point.Y = point.Y + ((_LineHeight - assumedWidth) / 2);
      rect = new Rectangle(point.X - 1, point.Y, assumedWidth, assumedWidth);
      return true; 
    }

    /// <summary>
    /// Returns false with a null rect whenever no screen position can be found, so callers must
    /// check the result before using rect.
    /// </summary>
    bool NewMemberIconRect(TextView view, AccessSpecifiedElement accessSpecifiedElement, out MemberIconRect rect)
    {
      System.Drawing.Rectangle imageRect;
	    if (!GetImageRect(view, accessSpecifiedElement, out imageRect))
      {
			  rect = null;
        return false;
      }
      rect = new MemberIconRect(accessSpecifiedElement, imageRect);
      return true;
    }

    /// <summary>
    /// Yields a rectangle only for tiles this plug-in created that carry a MemberIconRect. Tiles
    /// from other sources give null and are ignored by the callers.
    /// </summary>
    MemberIconRect GetMemberIconRect(Tile tile)
    {
      if ((tile != null) && TileIsOurs(tile) && (tile.Object is MemberIconRect))
        return (MemberIconRect)tile.Object;
      return null;
    }
		
    /// <summary>
    /// Asks the element's language extension for each visibility keyword. An item keeps its current
    /// text when GetVisibility returns false, which after a rebuild is the default text set in
    /// InitializeVisibilitySection.
    /// </summary>
    public void SetVisibilityMenuNames(LanguageElement element)
    {
      if (element == null)
        return;

	    if (element != null)
	    {
	      LanguageExtensionBase languageExtension = SolriNex.Language.GetLanguageExtension(SolriNex.Language.GetLanguageID(element));
		    string visibilityName = "";
		    if (SolriNex.Language.GetVisibility(MemberVisibility.Public, languageExtension, out visibilityName))
			    itmPublic.Text = visibilityName;
		    if (SolriNex.Language.GetVisibility(MemberVisibility.Internal, languageExtension, out visibilityName))
			    itmInternal.Text = visibilityName;
		    if (SolriNex.Language.GetVisibility(MemberVisibility.ProtectedInternal, languageExtension, out visibilityName))
			    itmProtectedInternal.Text = visibilityName;
        if (SolriNex.Language.GetVisibility(MemberVisibility.Protected, languageExtension, out visibilityName))
          itmProtected.Text = visibilityName;
		    if (SolriNex.Language.GetVisibility(MemberVisibility.Private, languageExtension, out visibilityName))
			    itmPrivate.Text = visibilityName;
	    }
    }

    /// <summary>
    /// Recomputes whether the visibility block applies. It then clears every checkmark, hides the
    /// levels the element does not support, and checks the element's current level.
    /// </summary>
    void CheckVisibilityMenu(MemberIconRect iconRect)
    {
	    // Show/Hide menu of this custom menu collection
	    _ShowVisibilitySection = VisibilitySectionNeeded(iconRect.Element);
	    if (!_ShowVisibilitySection)
			  return;
      
			itmPublic.Checked = false;
	    itmInternal.Checked = false;
			itmProtectedInternal.Checked = false;
	    itmProtected.Checked = false;
			itmPrivate.Checked = false;

			itmPublic.Visible = iconRect.Element.SupportsVisibility(MemberVisibility.Public);		  
			itmInternal.Visible = iconRect.Element.SupportsVisibility(MemberVisibility.Internal);
			itmProtectedInternal.Visible = iconRect.Element.SupportsVisibility(MemberVisibility.ProtectedInternal);
			itmProtected.Visible = iconRect.Element.SupportsVisibility(MemberVisibility.Protected);
			itmPrivate.Visible = iconRect.Element.SupportsVisibility(MemberVisibility.Private);
            
      if (iconRect == null)
	      return;

	    // Any visibility not listed falls to the default branch, so the public item is checked.
	    switch(iconRect.Element.Visibility)
	    {
		    case MemberVisibility.Private:
			    itmPrivate.Checked = true;
			    break;
		    case MemberVisibility.Protected:
			    itmProtected.Checked = true;
			    break;
		    case MemberVisibility.ProtectedInternal:
			    itmProtectedInternal.Checked = true;
			    break;
		    case MemberVisibility.Internal:
			    itmInternal.Checked = true;
			    break;
		    case MemberVisibility.Public:
		    default:
			    itmPublic.Checked = true;
			    break;
	    }
    }

    /// <summary>
    /// SetPopupMember tells SolriNex which element the member items are for. The finally block
    /// resets it to null even if building or showing the menu throws.
    /// </summary>
    void ShowPopupMenu(Tile tile, TextView textView, LanguageElement element)
    {
	    SolriNex.Menus.SetPopupMember(element);
	    try
	    {
        // Must come before BuildMemberMenu, which reads the flag.
        _ShowVisibilitySection = VisibilitySectionNeeded(element);
        BuildMemberMenu();
		    // These items go after the fixed items, under the Member header.
		    MenuItemCollection menuItemCollection = SolriNex.Menus.GetMemberPopupMenuItems(element);
		    AddMemberMenuItems(menuItemCollection);

        if (textView != null)
		      textView.ShowMenu(ctxVisibilityPopup, tile);
	    }
	    finally
	    {
		    SolriNex.Menus.SetPopupMember(null);
	    }
    }

    /// <summary>
    /// Returns false for members with fewer than two valid visibilities and for elements in
    /// JavaScript. It returns true for a null element and for non-member elements in other
    /// languages.
    /// </summary>
    bool VisibilitySectionNeeded(LanguageElement element)
    {
			if (element is Member) 
			{
				Member member = (Member) element;
				if (member.ValidVisibilities == null || member.ValidVisibilities.Length < 2)
					return false;
			}
			return element == null || !SolriNex.Language.IsJavaScriptLanguage(SolriNex.Language.GetLanguageID(element));
    }

    /// <summary>
    /// Anchors the menu at the left edge and bottom of the icon's rectangle, so it opens just below
    /// the icon.
    /// </summary>
    void ShowVisibilityMenu(TextView textView, MemberIconRect iconRect)
    {
	    textView.ShowMenu(ctxVisibilityPopup, iconRect.EditRect.Left, iconRect.EditRect.Bottom);
    }

    /// <summary>
    /// When SolriNex supplies no member items, the Member header and separator are hidden so the
    /// menu does not end in an empty section. Otherwise they start a new column.
    /// </summary>
    void AddMemberMenuItems(MenuItemCollection menuItemCollection)
    {
      // Attach members' menu items after visibility items
	    if (menuItemCollection.Count == 0)
	    {
		    itmMemberHeader.Visible = false;
		    itmMemberHeader.BarBreak = false;
		    itmMemberSeparator.Visible = false;
		    return;
	    }
	    itmMemberHeader.Visible = true;
	    itmMemberSeparator.Visible = true;
	    // The member items start a new column, after the Actions column.
	    itmMemberHeader.BarBreak = true;
	    // Inserting at the current count appends each item in turn, keeping the collection's order
	    // after the Member separator.
	    int nMemberMenuIndex = ctxVisibilityPopup.MenuItems.Count;
      foreach (MenuItem miTemp in menuItemCollection)
      {
        ctxVisibilityPopup.MenuItems.Add(nMemberMenuIndex, miTemp);
        nMemberMenuIndex++;
      }
    }

    void UpdateVisualizeButtonState()
    {
      if (_VisualizeButton == null)
        return;
      // The button appears pressed while the icons are enabled.
      _VisualizeButton.IsDown = Settings.Enabled;
    }
		
    void RePaint()
    {
      TextView textView = SolriNex.Documents.ActiveTextView;
      if (textView != null)
        textView.Repaint();
    }

    void CreateVisualizeButton()
    {
      // Without a Visualize toolbar no button is created. UpdateVisualizeButtonState and
      // VisualizeButton_Click then have no button to work on.
      if (SolriNex.Menus == null || SolriNex.Menus.VisualizeToolBar == null)
        return;
      _VisualizeButton = SolriNex.Menus.VisualizeToolBar.AddButton(VisualizeButtons.MemberIcons, Settings.Enabled);
      if (_VisualizeButton == null)
        return;

      _VisualizeButton.Click += new MenuButtonClickEventHandler(VisualizeButton_Click);
    }

    /// <summary>
    /// In languages with visibility sections, the element is moved into the chosen section.
    /// Otherwise its modifier is changed in the source. Nothing happens when no icon is stored.
    /// </summary>
    private void itmPublic_Click(object sender, System.EventArgs e)
    {
	    if (this._MouseDownVisibilityRect != null && !SolriNex.Language.SupportsVisibilitySections)
		    SolriNex.Source.ChangeVisibility(this._MouseDownVisibilityRect.Element, MemberVisibility.Public);
	    else if (this._MouseDownVisibilityRect != null && SolriNex.Language.SupportsVisibilitySections)
		    SolriNex.Language.ChangeElementSectionVisibility(this._MouseDownVisibilityRect.Element, MemberVisibility.Public);
    }

    private void itmPrivate_Click(object sender, System.EventArgs e)
    {
	    if (this._MouseDownVisibilityRect != null && !SolriNex.Language.SupportsVisibilitySections)
		    SolriNex.Source.ChangeVisibility(this._MouseDownVisibilityRect.Element, MemberVisibility.Private);
	    else if(this._MouseDownVisibilityRect != null && SolriNex.Language.SupportsVisibilitySections)
		    SolriNex.Language.ChangeElementSectionVisibility(this._MouseDownVisibilityRect.Element, MemberVisibility.Private);
    }

    private void itmProtected_Click(object sender, System.EventArgs e)
    {
	    if (this._MouseDownVisibilityRect != null && !SolriNex.Language.SupportsVisibilitySections)
		    SolriNex.Source.ChangeVisibility(this._MouseDownVisibilityRect.Element, MemberVisibility.Protected);
	    else if (this._MouseDownVisibilityRect != null && SolriNex.Language.SupportsVisibilitySections)
		    SolriNex.Language.ChangeElementSectionVisibility(this._MouseDownVisibilityRect.Element, MemberVisibility.Protected);
    }
		
    private void itmInternal_Click(object sender, System.EventArgs e)
    {
	    if (this._MouseDownVisibilityRect != null && !SolriNex.Language.SupportsVisibilitySections)
		    SolriNex.Source.ChangeVisibility(this._MouseDownVisibilityRect.Element, MemberVisibility.Internal);
	    else if (this._MouseDownVisibilityRect != null && SolriNex.Language.SupportsVisibilitySections)
		    SolriNex.Language.ChangeElementSectionVisibility(this._MouseDownVisibilityRect.Element, MemberVisibility.Internal);
    }

    private void itmProtectedInternal_Click(object sender, System.EventArgs e)
    {
	    if (this._MouseDownVisibilityRect != null)
		    SolriNex.Source.ChangeVisibility(this._MouseDownVisibilityRect.Element, MemberVisibility.ProtectedInternal);
    }

    /// <summary>
    /// Runs each time the menu opens and relies on _MouseDownVisibilityRect having been set before
    /// ShowMenu was called.
    /// </summary>
    private void ctxVisibilityPopup_Popup(object sender, System.EventArgs e)
    {
      _IsMenuActive = true;
      SetVisibilityMenuNames(_MouseDownVisibilityRect.Element);
      CheckVisibilityMenu(_MouseDownVisibilityRect);
    }
    
    private void ctxVisibilityPopup_Collapse(object sender, System.EventArgs e)
    {
      _IsMenuActive = false;
    }

    /// <summary>
    /// Called for each language element as the editor paints. When the icons are disabled, no tiles
    /// are added, so there is nothing to click either.
    /// </summary>
    private void VisibilityManagerPlugIn_EditorPaintLanguageElement(EditorPaintLanguageElementEventArgs ea)
    {
      if (!Settings.Enabled)
        return;
      // Stored for GetImageRect, which also serves the action path outside painting.
      _LineHeight = ea.PaintArgs.LineHeight;

      TextDocument lActiveDocument = ea.PaintArgs.TextDocument;
      // While the document is only partly parsed, the element on the caret line gets no icon.
      if (lActiveDocument.ParseState == DocumentParseState.Partial &&
          ea.LanguageElement.StartLine == ea.PaintArgs.CaretLine)
        return;

      AccessSpecifiedElement accessSpecifiedElement = GetMember(ea.LanguageElement);
      if (accessSpecifiedElement == null)
        return;

      SourceRange range = accessSpecifiedElement.Range;
      SourcePoint point = range.Start;
      int nLine = point.Line;
      bool lineInView = ea.PaintArgs.LineInView(nLine);
      if (!lineInView)
        return;

      // Inside a collapsed region, only the region's first line gets an icon.
      if (ea.PaintArgs.LineInCollapsedRegion(nLine) && !ea.PaintArgs.LineIsStartOfRegion(nLine))
        return;

      // Elements starting before tab column 3 get no icon. Tabs are expanded here, so a single
      // leading tab may already reach that column.
      int em = lActiveDocument.OffsetToTabColumn(point.Line, point.Offset);
      if (em < 3)
        return;

			MemberIconRect memberIconRect;
			if (NewMemberIconRect(ea.PaintArgs.TextView, accessSpecifiedElement, out memberIconRect))
			{
				// A new tile is registered on every paint. The mouse handlers and the action find
				// the icon through it, via tile.Object or GetTileAt.
				ea.PaintArgs.TextView.AddTile(this.NewTile(memberIconRect.EditRect, memberIconRect));
        // The icon under the mouse is drawn selected. When no tile is active, the icon whose menu
        // is open is drawn selected instead.
        MemberIconRect activeMemberIconRect = GetMemberIconRect(ea.PaintArgs.TextView.ActiveTile);
        if (activeMemberIconRect == null)
          activeMemberIconRect = this._MouseDownVisibilityRect;
				if (memberIconRect == activeMemberIconRect)
					memberIconRect.DrawSelected(ea.PaintArgs.Graphics);
				else
				{
          // The selection test uses the character just before the member's start. For example,
          // offset 5 tests 4, while offset 1 stays 1.
          int nOffset = point.Offset;
          if (nOffset > 1)
            nOffset--;
          if (ea.PaintArgs.InSelection(nLine, nOffset))
				    memberIconRect.HighlightDraw(ea.PaintArgs.Graphics, ea.PaintArgs.SelectedTextBackgroundColor);
				  else
				    memberIconRect.Draw(ea.PaintArgs.Graphics, ea.PaintArgs.BackgroundColor);
				}
			}
    }
		
    /// <summary>
    /// Handles left clicks only, and only on this plug-in's tiles. The event is marked cancelled
    /// before the menu is shown.
    /// </summary>
    private void VisibilityManagerPlugIn_TileMouseDown(object sender, TileMouseEventArgs ea)
    {
      EditorMouseEventArgs eMouse = ea.MouseArgs;
      if (eMouse == null)
	      return;
      if (eMouse.Button != MouseButtons.Left)
        return;

      this._MouseDownVisibilityRect = GetMemberIconRect(ea.Tile);
      if (this._MouseDownVisibilityRect == null)
        return;
      eMouse.Cancel = true;

      this.ShowPopupMenu(ea.Tile, eMouse.TextView, _MouseDownVisibilityRect.Element);
      if (eMouse.TextView != null)
	      eMouse.TextView.Invalidate(ea.Tile);
					
	    this._MouseDownVisibilityRect = null;
    }
		
    private void VisibilityManagerPlugIn_TileSetCursor(object sender, TileSetCursorEventArgs ea)
    {
      // Shows an arrow over the icons instead of the editor's cursor. The event is marked
      // cancelled so that cursor is not applied.
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
      ea.SetCursorArgs.Cancel = true;
    }

    private void VisibilityManagerPlugIn_TileMouseEnter(object sender, DevExpress.SolriNex.Core.TileEventArgs ea)
    {
      // Repainting on enter and leave lets the selected look follow the mouse, because the paint
      // handler compares against ActiveTile.
      ea.Tile.Invalidate();
    }

    private void VisibilityManagerPlugIn_TileMouseLeave(object sender, DevExpress.SolriNex.Core.TileEventArgs ea)
    {
      ea.Tile.Invalidate();
    }

    void LoadSettings()
    {
      using (DecoupledStorage store = OptMemberIcons.Storage)
      {
        // The defaults 90, true and Member apply when a key is missing. SaveSettings writes the
        // same section and keys.
        Settings.IconOpacity = store.ReadInt32("Preferences", "MemberIconOpacity", 90);
        Settings.Enabled = store.ReadBoolean("Preferences", "Enabled", true);
        Settings.IconStyle = (MemberIconStyle) store.ReadEnum("Preferences", "MemberIconStyle", typeof(MemberIconStyle), MemberIconStyle.Member);
      }
    }

    void SaveSettings()
    {
      using(DecoupledStorage store = OptMemberIcons.Storage)
      {
        store.WriteInt32("Preferences", "MemberIconOpacity", Settings.IconOpacity);
        store.WriteBoolean("Preferences", "Enabled", Settings.Enabled);
        store.WriteEnum("Preferences", "MemberIconStyle", Settings.IconStyle);
      }
    }

    void MemberIconsPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
    {
      // Settings are reloaded only when the changed pages include OptMemberIcons. The button state
      // and editor are then brought in line with them.
      if (ea.OptionsPages.Contains(typeof(OptMemberIcons)))
      {
        LoadSettings();
        UpdateVisualizeButtonState();
        RePaint();
      }
    }

    bool SelectTargetElement()
    {
      if (_MouseDownVisibilityRect == null || _MouseDownVisibilityRect.Element == null)
        return false;
      LanguageElement targetElement = _MouseDownVisibilityRect.Element;
      SourceRange targetRange = targetElement.GetFullBlockRange(BlockElements.All);
      if (targetRange.LineCount > 1)
        targetRange.Start.Offset = 1;
      SolriNex.Selection.SelectRange(targetRange.Start.Line, targetRange.Start.Offset, 
        targetRange.End.Line, targetRange.End.Offset);
      return true;
    }

    private void itmCommentMember_Click(object sender, System.EventArgs e)
    {
      if (!SelectTargetElement())
        return;
      // The element's text is selected first, then the editor command runs on that selection.
      SolriNex.Command.Execute("SelectionComment");
    }

    private void itmSelectMember_Click(object sender, System.EventArgs e)
    {
      SelectTargetElement();
    }

    private void itmCopyMember_Click(object sender, System.EventArgs e)
    {
      if (!SelectTargetElement())
        return;
      SolriNex.Command.Execute("Edit.Copy");
    }

    private void itmCutMember_Click(object sender, System.EventArgs e)
    {
      if (!SelectTargetElement())
        return;
      SolriNex.Command.Execute("Edit.Cut");
    }
    /// <summary>
    /// Sizes a menu item as its text plus borders and icon space. For example, text measuring 40 by
    /// 15 gives a height of 15 + 1 + 0 = 16 and a width of 40 + 1 + 16 + 2 + 0 = 59. The 9999 limit
    /// keeps the text on one line.
    /// </summary>
    private void itmPublic_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
    {
      MenuItem menuItem = (MenuItem)sender;
      SizeF size = e.Graphics.MeasureString(menuItem.Text, System.Windows.Forms.SystemInformation.MenuFont, 9999);
      e.ItemHeight = (int)size.Height + INT_MenuTopBorder + INT_MenuBottomBorder;
      e.ItemWidth = (int)size.Width + INT_MenuLeftBorder + INT_ImageWidth + INT_MenuImageTextSpacer + INT_MenuRightBorder;
    }

    private void itmPublic_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
    {
      Rectangle boundsRect = e.Bounds;
      // Insets the bounds by one pixel on the left and top. For example, bounds (0, 0, 100, 20)
      // give (1, 1, 95, 19) before the borders are added.
      Rectangle remainingRect = new Rectangle(boundsRect.X + 1, e.Bounds.Y + 1, e.Bounds.Width - 5, e.Bounds.Height - 1);
      e.DrawBackground();
      VisibilityMenuItem menuItem = (VisibilityMenuItem)sender;
      string text = menuItem.Text;
      remainingRect.X += INT_MenuLeftBorder;
      remainingRect.Y += INT_MenuTopBorder;
      SolriNex.Resources.DrawSourceModelImage(e.Graphics, remainingRect.X, remainingRect.Y, menuItem.ImageIndex);
      // Text starts 18 pixels after the image position, leaving room for the 16-pixel icon plus
      // the spacer.
      remainingRect.X += INT_ImageWidth + INT_MenuImageTextSpacer;
      Brush brush = new SolidBrush(e.ForeColor);
				
      e.Graphics.DrawString(text, e.Font, brush, remainingRect, StringFormat.GenericDefault);
      brush.Dispose();
      e.DrawFocusRectangle();
    }

    /// <summary>
    /// Keyboard route to the same menu as a click. It recomputes the icon rectangle for the active
    /// member and looks up the tile registered at that spot during the last paint. If the icon was
    /// not painted there (icons disabled, line scrolled away or skipped), no tile is found and
    /// nothing opens.
    /// </summary>
    private void atcShowMemberPopup_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
    {
      AccessSpecifiedElement accessSpecifiedElement = GetMember(SolriNex.Source.ActiveMember);
      if (accessSpecifiedElement == null)
        return;

      TextView textView = SolriNex.TextViews.Active;
      if (textView == null)
        return;

      MemberIconRect memberIconRect;
      if (!NewMemberIconRect(textView, accessSpecifiedElement, out memberIconRect))
        return;
      Rectangle editRect = memberIconRect.EditRect;
      Tile tile = textView.GetTileAt(editRect.X, editRect.Y);
      if (tile == null)
        return;
      _MouseDownVisibilityRect = GetMemberIconRect(tile);
      if (_MouseDownVisibilityRect == null)
        return;

      LanguageElement element = accessSpecifiedElement;
      ShowPopupMenu(tile, textView, element);
      return ;
    }

    private void MemberIconsPlugIn_KeyPressed(KeyPressedEventArgs ea)
    {
      if (!_IsMenuActive)
        return;
      TextView textView = SolriNex.TextViews.Active;
      if (textView == null)
        return;
      IntPtr handle = textView.Handle;
      // WM_CANCELMODE sent to the text view's window on Escape cancels modal states such as the
      // open menu.
      if (ea.IsEscape)
        NativeMethods.SendMessage((HWND)handle, WindowMessage.WM_CANCELMODE, IntPtr.Zero, IntPtr.Zero);
    }
    
    private void VisualizeButton_Click(object sender, DevExpress.SolriNex.Menus.MenuButtonClickEventArgs e)
    {
      if (_VisualizeButton == null)
        return;
      // The new state is saved straight away, the button is updated, and the editor is repainted
      // so the icons appear or disappear.
      Settings.Enabled = !Settings.Enabled;
			SaveSettings();
			UpdateVisualizeButtonState();
      RePaint();
    }

  }
}
