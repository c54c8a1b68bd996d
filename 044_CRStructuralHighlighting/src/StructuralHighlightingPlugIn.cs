/*
 * Draws guide lines in the code editor between the start and end delimiters of blocks, and between
 * an if and the else that follows it. Each line uses the pen of the matching
 * StructuralElementSetting. On start the plug-in loads per-element settings and global flags from
 * its options storage, then adds a toolbar button. Every paint of a language element goes through
 * the paint handler, which returns at once when highlighting is disabled. The enabled state can be
 * flipped by an action, by the toolbar button or by an options change, and each of these refreshes
 * the text views.
 */
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using System;
using System.Drawing;
using System.ComponentModel;
using DevExpress.SolriNex.Menus;
using System.Drawing.Drawing2D;
using D = DevExpress.SolriNex.StructuralParser;

namespace CR_StructuralHighlighting
{
  public class StructuralHighlightingPlugIn : StandardPlugIn
  {
    /// <summary>
    /// These flags are static and are only changed by LoadSettings and the toggle handlers, so they
    /// hold the last loaded or toggled state.
    /// </summary>
    private static bool _AllowDiagonalLines = false;
    private static bool _UseSingleVerticalLine = false;
    private static bool _Enabled = true;

    private System.ComponentModel.IContainer components;
    private StructuralElementSettingCollection _StructuralElementSettings;
    private DevExpress.SolriNex.Core.Action actToggleStructuralHighlighting;
    private IMenuButton _VisualizeButton;

    // DevExpress PlugIn Support
    #region DevExpress PlugIn Support

    public StructuralHighlightingPlugIn()
    {
      InitializeComponent();
    }

    public override void InitializePlugIn()
    {
      base.InitializePlugIn();

      // The collection has to exist before LoadSettings fills it, and the button is created after
      // loading so that its initial down state reflects the stored Enabled flag.
      _StructuralElementSettings = new StructuralElementSettingCollection();
      LoadSettings();
      CreateVisualizeButton();
    }

    public override void FinalizePlugIn()
    {
      _StructuralElementSettings.Clear();
      _StructuralElementSettings = null;

      base.FinalizePlugIn();
    }

    #endregion

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StructuralHighlightingPlugIn));
      this.actToggleStructuralHighlighting = new DevExpress.SolriNex.Core.Action(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.actToggleStructuralHighlighting)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // actToggleStructuralHighlighting
      // 
      this.actToggleStructuralHighlighting.ActionName = "ToggleStructuralHighlighting";
      this.actToggleStructuralHighlighting.ButtonText = "Toggle Structural Highlighting";
      this.actToggleStructuralHighlighting.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
      this.actToggleStructuralHighlighting.Description = "Toggles the Structural Highlighting on and off in the code.";
      this.actToggleStructuralHighlighting.Image = ((System.Drawing.Bitmap)(resources.GetObject("actToggleStructuralHighlighting.Image")));
      this.actToggleStructuralHighlighting.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
      this.actToggleStructuralHighlighting.BeforeQueryStatus += new DevExpress.SolriNex.Core.QueryStatusEventHandler(this.actToggleStructuralHighlighting_BeforeQueryStatus);
      this.actToggleStructuralHighlighting.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actToggleStructuralHighlighting_Execute);
      this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.StructuralHighlightingPlugIn_OptionsChanged);
      this.EditorPaintLanguageElement += new DevExpress.SolriNex.Core.EditorPaintLanguageElementEventHandler(this.StructuralHighlightingPlugIn_EditorPaintLanguageElement);
      ((System.ComponentModel.ISupportInitialize)(this.actToggleStructuralHighlighting)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    private void LoadSettings()
    {
      using (DecoupledStorage Storage = OptStructuralHighlighting.Storage)
      {
        _StructuralElementSettings.Load("StructuralHighlighting", Storage);
        // An empty store falls back to the built-in defaults, so painting always has settings to
        // look up.
        if (_StructuralElementSettings.Count == 0)
        {
          _StructuralElementSettings.InitializeWithDefaults();
        }
        _AllowDiagonalLines = Storage.ReadBoolean("Globals", "AllowDiagonalLines", false);
        _UseSingleVerticalLine = Storage.ReadBoolean("Globals", "UseSingleVerticalLine", false);
        _Enabled = Storage.ReadBoolean("Globals", "Enabled", true);
        // Overwrites the shared defaults, which changes the resolved color and opacity of every
        // setting that does not use custom values.
        StructuralElementSetting.DefaultColor = Storage.ReadColor("Globals", "DefaultColor", Color.DarkBlue);
        StructuralElementSetting.DefaultOpacity = Storage.ReadInt32("Globals", "DefaultOpacity", 75);
      }
    }
    private void SaveSettings()
    {
      using (DecoupledStorage Storage = OptStructuralHighlighting.Storage)
      {
        // Fills in defaults before writing so that an empty collection is never saved.
        if (_StructuralElementSettings.Count == 0)
        {
          _StructuralElementSettings.InitializeWithDefaults();
        }
        _StructuralElementSettings.Save("StructuralHighlighting", Storage);
        Storage.WriteBoolean("Globals", "AllowDiagonalLines", _AllowDiagonalLines);
        Storage.WriteBoolean("Globals", "UseSingleVerticalLine", _UseSingleVerticalLine);
        Storage.WriteBoolean("Globals", "Enabled", _Enabled);
        Storage.WriteColor("Globals", "DefaultColor", StructuralElementSetting.DefaultColor);
        Storage.WriteInt32("Globals", "DefaultOpacity", StructuralElementSetting.DefaultOpacity);
      }
    }

    /// <summary>
    /// When single vertical lines are on and the points lie on different lines, the point in the
    /// further-right tab column is moved to the other point's column. For example, with the start
    /// at column 8 and the stop at column 4, the start is moved to column 4 on its own line. Tab
    /// columns are compared so that tabs count by their display width, not by their character
    /// offset.
    /// </summary>
    private void DrawConnection(EditorPaintEventArgs ea, Pen linePen, ConnectionStyle connectionStyle, D.SourcePoint startPoint, D.SourcePoint stopPoint, int linePositionOffset)
    {
      if (_UseSingleVerticalLine && (startPoint.Line != stopPoint.Line))
      {
        int cStart = ea.TextView.TextDocument.OffsetToTabColumn(startPoint.Line, startPoint.Offset);
        int cStop = ea.TextView.TextDocument.OffsetToTabColumn(stopPoint.Line, stopPoint.Offset);
        if (cStart > cStop)
        {
          startPoint.Offset = ea.TextView.TextDocument.TabColumnToOffset(startPoint.Line, cStop);
        }
        else if (cStop > cStart)
        {
          stopPoint.Offset = ea.TextView.TextDocument.TabColumnToOffset(stopPoint.Line, cStart);
        }
      }

      ea.DrawConnection(linePen, startPoint, stopPoint, connectionStyle, _AllowDiagonalLines, linePositionOffset);
    }

    #region Event Handlers

    private void StructuralHighlightingPlugIn_EditorPaintLanguageElement(EditorPaintLanguageElementEventArgs ea)
    {
      if (!_Enabled)
        return;

      // The smoothing mode is put back in the finally block, so the antialiasing used here does
      // not leak into later painting, even if drawing throws.
      SmoothingMode initialSmoothingMode = ea.PaintArgs.Graphics.SmoothingMode;
      try
      {
        ea.PaintArgs.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        if (ea.LanguageElement is DevExpress.SolriNex.StructuralParser.DelimiterCapableBlock)
        {
          D.DelimiterCapableBlock tblockedElement = (D.DelimiterCapableBlock)ea.LanguageElement;
          if (tblockedElement.HasDelimitedBlock)
          {
            D.LanguageElementType tElementType = tblockedElement.ElementType;
            // ElseIf blocks share the Else setting, so one entry styles both.
            if (tElementType == D.LanguageElementType.ElseIf)
            {
              tElementType = D.LanguageElementType.Else;
            }
            StructuralElementSetting tThisSetting = _StructuralElementSettings.Find(tElementType);
            if (tThisSetting != null && tThisSetting.ShouldPaint)
            {
              using (Pen linePen = tThisSetting.CreatePen())
              {
                ConnectionStyle connectionStyle;
                // Curly-brace blocks get a three-segment vertical-horizontal-vertical line; all
                // other delimiter kinds get a straight line.
                if (tblockedElement.BlockType == (D.DelimiterBlockType.Curly))
                {
                  connectionStyle = (ConnectionStyle.VerticalHorizontalVertical);
                }
                else
                {
                  connectionStyle = (ConnectionStyle.Straight);
                }
                DrawConnection(ea.PaintArgs, linePen, connectionStyle, tblockedElement.BlockStart.Start, tblockedElement.BlockEnd.Start, 0);
              }
            }
          }
        }
        // Runs for every element, not only delimited blocks; it returns early itself unless the
        // element is an If or an Else.
        DrawIfElseConnection(ea);
      }
      finally
      {
        ea.PaintArgs.Graphics.SmoothingMode = initialSmoothingMode;
      }
    }

    private void DrawIfElseConnection(EditorPaintLanguageElementEventArgs ea)
    {
      if ((ea.LanguageElement.ElementType != D.LanguageElementType.If) && (ea.LanguageElement.ElementType != D.LanguageElementType.Else))
      {
        return;
      }
      D.If tIfElement;
      D.LanguageElement tElseElement;
      // Starting from an If, the pair is drawn only when its next code sibling is an Else.
      if (ea.LanguageElement.ElementType == D.LanguageElementType.If)
      {
        tIfElement = (D.If)ea.LanguageElement;
        tElseElement = tIfElement.NextCodeSibling;
        if ((tElseElement == null) || (tElseElement.ElementType != D.LanguageElementType.Else))
        {
          return;
        }
      }
      else
      {
        tElseElement = ea.LanguageElement;
        // Starting from an Else, drawing happens only when the Else completes a previous element
        // and starts on the painted view's top line. Its previous code sibling must also be an If.
        if (!tElseElement.CompletesPrevious || (tElseElement.StartLine != ea.PaintArgs.TopLine))
        {
          return;
        }
        D.LanguageElement tIfElement2 = tElseElement.PreviousCodeSibling;
        if ((tIfElement2 == null) || (tIfElement2.ElementType != D.LanguageElementType.If))
        {
          return;
        }
        tIfElement = (D.If)tIfElement2;
      }
      // Looks up the setting registered for If with Else as its connection type, not the plain If
      // block setting.
      StructuralElementSetting tThisSetting = _StructuralElementSettings.Find(D.LanguageElementType.If, D.LanguageElementType.Else);
      DrawKeywordConnection(ea, tThisSetting, tIfElement.Range.Start, tElseElement.Range.Start);
    }

    private void DrawKeywordConnection(EditorPaintLanguageElementEventArgs ea, StructuralElementSetting lThisSetting, D.SourcePoint lStart, D.SourcePoint lStop)
    {
      if (lThisSetting != null && lThisSetting.ShouldPaint)
      {
        using (Pen linePen = lThisSetting.CreatePen())
        {
          // The line position offset is -2 here, while block lines use 0.
          DrawConnection(ea.PaintArgs, linePen, (ConnectionStyle.VerticalHorizontalVertical), lStart, lStop, -2);
        }
      }
    }

    #endregion

    private void UpdateVisualizeButtonState()
    {
      // The button is null when the menus or the toolbar were unavailable at startup.
      if (_VisualizeButton == null)
      {
        return;
      }
      _VisualizeButton.IsDown = _Enabled;
    }

    private void CreateVisualizeButton()
    {
      if (DevExpress.SolriNex.Core.SolriNex.Menus == null)
      {
        return;
      }
      if (DevExpress.SolriNex.Core.SolriNex.Menus.VisualizeToolBar == null)
      {
        return;
      }
      // The button starts down or up according to the loaded Enabled flag.
      _VisualizeButton = DevExpress.SolriNex.Core.SolriNex.Menus.VisualizeToolBar.AddButton(VisualizeButtons.StructuralHighlighting, _Enabled);
      if (_VisualizeButton == null)
      {
        return;
      }
      _VisualizeButton.Click += VisualizeButton_Click;
    }
    #region Event Handlers
    private void StructuralHighlightingPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
    {
      // Only changes to this plug-in's own options page trigger a reload.
      if (!ea.OptionsPages.Contains(typeof(OptStructuralHighlighting)))
        return;
      LoadSettings();
      UpdateVisualizeButtonState();
      SolriNex.TextViews.Refresh();
    }

    private void actToggleStructuralHighlighting_BeforeQueryStatus(QueryStatusEventArgs ea)
    {
      // Latching shows the current on/off state of the action.
      actToggleStructuralHighlighting.Latched = _Enabled;
    }

    private void actToggleStructuralHighlighting_Execute(ExecuteEventArgs ea)
    {
      // Unlike the toolbar button, this writes only the Enabled key, and leaves the other settings
      // in storage as they were.
      _Enabled = !_Enabled;
      SolriNex.TextViews.Refresh();
      using (DecoupledStorage Storage = OptStructuralHighlighting.Storage)
      {
        Storage.WriteBoolean("Globals", "Enabled", _Enabled);
      }
    }
    private void VisualizeButton_Click(object sender, MenuButtonClickEventArgs e)
    {
      if (_VisualizeButton == null)
      {
        return;
      }
      _Enabled = !_Enabled;
      // Saves every setting, not just Enabled, then syncs the button's down state and repaints.
      SaveSettings();
      UpdateVisualizeButtonState();
      SolriNex.TextViews.Refresh();
    }
    #endregion
  }
}
