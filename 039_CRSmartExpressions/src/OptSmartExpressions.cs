/*
 * An options page for parenthesis and bracket auto-completion, with one checkbox per setting: a
 * master switch above each bordered panel and the sub-options inside it. On PreparePage the
 * settings are loaded from the event's storage and copied into the checkboxes. On CommitChanges
 * every checkbox is copied back into the settings object, which is then stored. RestoreDefaults
 * resets the settings and refreshes the checkboxes. All three handlers share one lazily created
 * settings object, and enable states cascade from each master switch and auto-complete checkbox.
 */
using DevExpress.SolriNex.Core;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using CR_SmartExpressions.Controls;
using DevExpress.SolriNex.Core.BubbleHints;

namespace CR_SmartExpressions {
  [UserLevel(UserLevel.Advanced)]
  public class OptSmartExpressions : OptionsPage {
    BorderedPanel pnlSmartParens;
    BorderedPanel pnlSmartBrackets;
    CheckEdit chkUseSmartParens;
    CheckEdit chkUseSmartBrackets;
    CheckEdit chkAutoParens;
    CheckEdit chkAutoBrackets;
    CheckEdit chkAllowTypecaseParens;
    CheckEdit chkEasyDeleteParens;
    CheckEdit chkEasyDeleteBrackets;
    CheckEdit chkIgnoreClosingParen;
    CheckEdit chkIgnoreClosingBracket;
    CheckEdit chkSmartParensSemiColon;
    CheckEdit chkSmartBracketsSemiColon;
    BubbleHintController bubbleHints;
    private IContainer components;

    CheckEdit chkPadParensWithSpaces;
    CheckEdit chkPadBracketsWithSpaces;
    CheckEdit chkParensUseTextFields;
    CheckEdit chkBracketsUseTextFields;

    /// <summary>
    /// Backing field for the Settings property; it stays null until that property is first read.
    /// </summary>
    SmartExpressionsSettings _Settings;

    public OptSmartExpressions() {
      InitializeComponent();
    }
    protected override void Initialize() {
      base.Initialize();
    }
    public static string GetCategory() {
      return @"Editor\Auto Complete";
    }
    public static string GetPageName() {
      return @"Parens & Brackets";
    }
    /// <summary>
    /// Looks up storage by the same category and page name strings that this page reports through
    /// Category and PageName.
    /// </summary>
    public static DecoupledStorage Storage {
      get {
        return SolriNex.Options.GetStorage(GetCategory(), GetPageName());
      }
    }
    public override string Category {
      get { return GetCategory(); }
    }
    public override string PageName {
      get { return GetPageName(); }
    }

    /// <summary>
    /// Wires the three page events. The bubble hint controller is created with Enabled set to
    /// false.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo1 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo2 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo3 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo4 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo5 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo6 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo7 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo8 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo9 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo10 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo11 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo12 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo13 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo14 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo15 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo16 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo17 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo bubbleHintInfo18 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
      this.chkUseSmartParens = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkUseSmartBrackets = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.pnlSmartBrackets = new CR_SmartExpressions.Controls.BorderedPanel();
      this.chkBracketsUseTextFields = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkPadBracketsWithSpaces = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkSmartBracketsSemiColon = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkIgnoreClosingBracket = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkEasyDeleteBrackets = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkAutoBrackets = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.pnlSmartParens = new CR_SmartExpressions.Controls.BorderedPanel();
      this.chkParensUseTextFields = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkPadParensWithSpaces = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkSmartParensSemiColon = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkIgnoreClosingParen = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkEasyDeleteParens = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkAllowTypecaseParens = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkAutoParens = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.bubbleHints = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintController(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.chkUseSmartParens.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseSmartBrackets.Properties)).BeginInit();
      this.pnlSmartBrackets.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.chkBracketsUseTextFields.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkPadBracketsWithSpaces.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkSmartBracketsSemiColon.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreClosingBracket.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkEasyDeleteBrackets.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAutoBrackets.Properties)).BeginInit();
      this.pnlSmartParens.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.chkParensUseTextFields.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkPadParensWithSpaces.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkSmartParensSemiColon.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreClosingParen.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkEasyDeleteParens.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAllowTypecaseParens.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAutoParens.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.bubbleHints)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // chkUseSmartParens
      // 
      bubbleHintInfo1.Caption = "Smart Parentheses";
      bubbleHintInfo1.DisplayTime = 500;
      bubbleHintInfo1.Text = "Enables or disables all smart parentheses features.";
      this.bubbleHints.SetBubbleHint(this.chkUseSmartParens, bubbleHintInfo1);
      this.chkUseSmartParens.Location = new System.Drawing.Point(24, 6);
      this.chkUseSmartParens.Name = "chkUseSmartParens";
      this.chkUseSmartParens.Properties.Caption = "Use Smart &Parentheses";
      this.chkUseSmartParens.Size = new System.Drawing.Size(208, 19);
      this.chkUseSmartParens.TabIndex = 0;
      this.chkUseSmartParens.CheckedChanged += new System.EventHandler(this.chkUseSmartParens_CheckedChanged);
      // 
      // chkUseSmartBrackets
      // 
      bubbleHintInfo2.Caption = "Smart Brackets";
      bubbleHintInfo2.DisplayTime = 500;
      bubbleHintInfo2.Text = "Enables or disables all smart brackets features.";
      this.bubbleHints.SetBubbleHint(this.chkUseSmartBrackets, bubbleHintInfo2);
      this.chkUseSmartBrackets.Location = new System.Drawing.Point(24, 228);
      this.chkUseSmartBrackets.Name = "chkUseSmartBrackets";
      this.chkUseSmartBrackets.Properties.Caption = "Use Smart &Brackets";
      this.chkUseSmartBrackets.Size = new System.Drawing.Size(204, 19);
      this.chkUseSmartBrackets.TabIndex = 2;
      this.chkUseSmartBrackets.CheckedChanged += new System.EventHandler(this.chkUseSmartBrackets_CheckedChanged);
      // 
      // pnlSmartBrackets
      // 
      this.pnlSmartBrackets.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.pnlSmartBrackets.BorderColor = System.Drawing.SystemColors.ControlDark;
      this.pnlSmartBrackets.BorderTransparency = 50F;
      bubbleHintInfo3.DisplayTime = 500;
      this.bubbleHints.SetBubbleHint(this.pnlSmartBrackets, bubbleHintInfo3);
      this.pnlSmartBrackets.Controls.Add(this.chkBracketsUseTextFields);
      this.pnlSmartBrackets.Controls.Add(this.chkPadBracketsWithSpaces);
      this.pnlSmartBrackets.Controls.Add(this.chkSmartBracketsSemiColon);
      this.pnlSmartBrackets.Controls.Add(this.chkIgnoreClosingBracket);
      this.pnlSmartBrackets.Controls.Add(this.chkEasyDeleteBrackets);
      this.pnlSmartBrackets.Controls.Add(this.chkAutoBrackets);
      this.pnlSmartBrackets.Location = new System.Drawing.Point(16, 236);
      this.pnlSmartBrackets.Name = "pnlSmartBrackets";
      this.pnlSmartBrackets.Rounded = false;
      this.pnlSmartBrackets.RoundRadius = 10F;
      this.pnlSmartBrackets.Size = new System.Drawing.Size(496, 168);
      this.pnlSmartBrackets.TabIndex = 3;
      // 
      // chkBracketsUseTextFields
      // 
      this.chkBracketsUseTextFields.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo4.Caption = "Smart Semi-colon";
      bubbleHintInfo4.DisplayTime = 500;
      bubbleHintInfo4.Text = "When a semi-colon is typed in the editor next to a closing bracket, it is pushed to the right of the bracket.";
      this.bubbleHints.SetBubbleHint(this.chkBracketsUseTextFields, bubbleHintInfo4);
      this.chkBracketsUseTextFields.Location = new System.Drawing.Point(28, 64);
      this.chkBracketsUseTextFields.Name = "chkBracketsUseTextFields";
      this.chkBracketsUseTextFields.Properties.Caption = "Use text fields";
      this.chkBracketsUseTextFields.Size = new System.Drawing.Size(456, 19);
      this.chkBracketsUseTextFields.TabIndex = 5;
      // 
      // chkPadBracketsWithSpaces
      // 
      this.chkPadBracketsWithSpaces.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo5.DisplayTime = 500;
      bubbleHintInfo5.Text = "If disabled, parentheses auto-completion will not happen when the word to the right of the caret is an identifier.";
      this.bubbleHints.SetBubbleHint(this.chkPadBracketsWithSpaces, bubbleHintInfo5);
      this.chkPadBracketsWithSpaces.Location = new System.Drawing.Point(28, 40);
      this.chkPadBracketsWithSpaces.Name = "chkPadBracketsWithSpaces";
      this.chkPadBracketsWithSpaces.Properties.Caption = "Add spaces inside brackets [ | ]";
      this.chkPadBracketsWithSpaces.Size = new System.Drawing.Size(452, 19);
      this.chkPadBracketsWithSpaces.TabIndex = 1;
      // 
      // chkSmartBracketsSemiColon
      // 
      this.chkSmartBracketsSemiColon.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo6.Caption = "Smart Semi-colon";
      bubbleHintInfo6.DisplayTime = 500;
      bubbleHintInfo6.Text = "When a semi-colon is typed in the editor next to a closing bracket, it is pushed to the right of the bracket.";
      this.bubbleHints.SetBubbleHint(this.chkSmartBracketsSemiColon, bubbleHintInfo6);
      this.chkSmartBracketsSemiColon.Location = new System.Drawing.Point(16, 140);
      this.chkSmartBracketsSemiColon.Name = "chkSmartBracketsSemiColon";
      this.chkSmartBracketsSemiColon.Properties.Caption = "Smart semi-colon";
      this.chkSmartBracketsSemiColon.Size = new System.Drawing.Size(464, 19);
      this.chkSmartBracketsSemiColon.TabIndex = 4;
      // 
      // chkIgnoreClosingBracket
      // 
      this.chkIgnoreClosingBracket.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo7.Caption = "Ignore Closing Brackets";
      bubbleHintInfo7.DisplayTime = 500;
      bubbleHintInfo7.Text = "Checking this causes smart brackets to ignore any closing brackets that are typed inside of empty brackets. This helps avoid typing mistakes when smart brackets is enabled.";
      this.bubbleHints.SetBubbleHint(this.chkIgnoreClosingBracket, bubbleHintInfo7);
      this.chkIgnoreClosingBracket.Location = new System.Drawing.Point(16, 116);
      this.chkIgnoreClosingBracket.Name = "chkIgnoreClosingBracket";
      this.chkIgnoreClosingBracket.Properties.Caption = "Ignore closing bracket typed inside of empty brackets";
      this.chkIgnoreClosingBracket.Size = new System.Drawing.Size(464, 19);
      this.chkIgnoreClosingBracket.TabIndex = 3;
      // 
      // chkEasyDeleteBrackets
      // 
      this.chkEasyDeleteBrackets.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo8.Caption = "Easy-delete";
      bubbleHintInfo8.DisplayTime = 500;
      bubbleHintInfo8.Text = "When enabled, pressing delete or backspace inside of empty brackets will delete both brackets.";
      this.bubbleHints.SetBubbleHint(this.chkEasyDeleteBrackets, bubbleHintInfo8);
      this.chkEasyDeleteBrackets.Location = new System.Drawing.Point(16, 92);
      this.chkEasyDeleteBrackets.Name = "chkEasyDeleteBrackets";
      this.chkEasyDeleteBrackets.Properties.Caption = "Easy-delete empty brackets";
      this.chkEasyDeleteBrackets.Size = new System.Drawing.Size(464, 19);
      this.chkEasyDeleteBrackets.TabIndex = 2;
      // 
      // chkAutoBrackets
      // 
      this.chkAutoBrackets.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo9.Caption = "Auto-complete";
      bubbleHintInfo9.DisplayTime = 500;
      bubbleHintInfo9.Text = "Enabling this option automatically adds a closing bracket when an opening bracket is typed in the editor.";
      this.bubbleHints.SetBubbleHint(this.chkAutoBrackets, bubbleHintInfo9);
      this.chkAutoBrackets.Location = new System.Drawing.Point(16, 16);
      this.chkAutoBrackets.Name = "chkAutoBrackets";
      this.chkAutoBrackets.Properties.Caption = "Auto-complete brackets";
      this.chkAutoBrackets.Size = new System.Drawing.Size(464, 19);
      this.chkAutoBrackets.TabIndex = 0;
      this.chkAutoBrackets.CheckedChanged += new System.EventHandler(this.chkAutoBrackets_CheckedChanged);
      // 
      // pnlSmartParens
      // 
      this.pnlSmartParens.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.pnlSmartParens.BorderColor = System.Drawing.SystemColors.ControlDark;
      this.pnlSmartParens.BorderTransparency = 50F;
      bubbleHintInfo10.DisplayTime = 500;
      this.bubbleHints.SetBubbleHint(this.pnlSmartParens, bubbleHintInfo10);
      this.pnlSmartParens.Controls.Add(this.chkParensUseTextFields);
      this.pnlSmartParens.Controls.Add(this.chkPadParensWithSpaces);
      this.pnlSmartParens.Controls.Add(this.chkSmartParensSemiColon);
      this.pnlSmartParens.Controls.Add(this.chkIgnoreClosingParen);
      this.pnlSmartParens.Controls.Add(this.chkEasyDeleteParens);
      this.pnlSmartParens.Controls.Add(this.chkAllowTypecaseParens);
      this.pnlSmartParens.Controls.Add(this.chkAutoParens);
      this.pnlSmartParens.Location = new System.Drawing.Point(16, 16);
      this.pnlSmartParens.Name = "pnlSmartParens";
      this.pnlSmartParens.Rounded = false;
      this.pnlSmartParens.RoundRadius = 10F;
      this.pnlSmartParens.Size = new System.Drawing.Size(496, 192);
      this.pnlSmartParens.TabIndex = 1;
      // 
      // chkParensUseTextFields
      // 
      this.chkParensUseTextFields.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo11.Caption = "Smart Semi-colon";
      bubbleHintInfo11.DisplayTime = 500;
      bubbleHintInfo11.Text = "When a semi-colon is typed in the editor next to a closing parenthesis, it is pushed to the right of the parenthesis.";
      this.bubbleHints.SetBubbleHint(this.chkParensUseTextFields, bubbleHintInfo11);
      this.chkParensUseTextFields.Location = new System.Drawing.Point(28, 88);
      this.chkParensUseTextFields.Name = "chkParensUseTextFields";
      this.chkParensUseTextFields.Properties.Caption = "Use text fields";
      this.chkParensUseTextFields.Size = new System.Drawing.Size(464, 19);
      this.chkParensUseTextFields.TabIndex = 6;
      // 
      // chkPadParensWithSpaces
      // 
      this.chkPadParensWithSpaces.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo12.DisplayTime = 500;
      bubbleHintInfo12.Text = "If disabled, parentheses auto-completion will not happen when the word to the right of the caret is an identifier.";
      this.bubbleHints.SetBubbleHint(this.chkPadParensWithSpaces, bubbleHintInfo12);
      this.chkPadParensWithSpaces.Location = new System.Drawing.Point(28, 64);
      this.chkPadParensWithSpaces.Name = "chkPadParensWithSpaces";
      this.chkPadParensWithSpaces.Properties.Caption = "Add spaces inside parens ( | )";
      this.chkPadParensWithSpaces.Size = new System.Drawing.Size(452, 19);
      this.chkPadParensWithSpaces.TabIndex = 2;
      // 
      // chkSmartParensSemiColon
      // 
      this.chkSmartParensSemiColon.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo13.Caption = "Smart Semi-colon";
      bubbleHintInfo13.DisplayTime = 500;
      bubbleHintInfo13.Text = "When a semi-colon is typed in the editor next to a closing parenthesis, it is pushed to the right of the parenthesis.";
      this.bubbleHints.SetBubbleHint(this.chkSmartParensSemiColon, bubbleHintInfo13);
      this.chkSmartParensSemiColon.Location = new System.Drawing.Point(16, 164);
      this.chkSmartParensSemiColon.Name = "chkSmartParensSemiColon";
      this.chkSmartParensSemiColon.Properties.Caption = "Smart semi-colon";
      this.chkSmartParensSemiColon.Size = new System.Drawing.Size(464, 19);
      this.chkSmartParensSemiColon.TabIndex = 5;
      // 
      // chkIgnoreClosingParen
      // 
      this.chkIgnoreClosingParen.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo14.Caption = "Ignore Closing Parenthesis";
      bubbleHintInfo14.DisplayTime = 500;
      bubbleHintInfo14.Text = "Checking this causes smart parentheses to ignore any closing parentheses that are typed inside of empty parentheses. This helps avoid typing mistakes when smart parentheses is enabled.";
      this.bubbleHints.SetBubbleHint(this.chkIgnoreClosingParen, bubbleHintInfo14);
      this.chkIgnoreClosingParen.Location = new System.Drawing.Point(16, 140);
      this.chkIgnoreClosingParen.Name = "chkIgnoreClosingParen";
      this.chkIgnoreClosingParen.Properties.Caption = "Ignore closing parenthesis typed inside of empty parentheses";
      this.chkIgnoreClosingParen.Size = new System.Drawing.Size(464, 19);
      this.chkIgnoreClosingParen.TabIndex = 4;
      // 
      // chkEasyDeleteParens
      // 
      this.chkEasyDeleteParens.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo15.Caption = "Easy-delete";
      bubbleHintInfo15.DisplayTime = 500;
      bubbleHintInfo15.Text = "When enabled, pressing delete or backspace inside of empty parentheses will delete both parentheses.";
      this.bubbleHints.SetBubbleHint(this.chkEasyDeleteParens, bubbleHintInfo15);
      this.chkEasyDeleteParens.Location = new System.Drawing.Point(16, 116);
      this.chkEasyDeleteParens.Name = "chkEasyDeleteParens";
      this.chkEasyDeleteParens.Properties.Caption = "Easy-delete empty parentheses";
      this.chkEasyDeleteParens.Size = new System.Drawing.Size(464, 19);
      this.chkEasyDeleteParens.TabIndex = 3;
      // 
      // chkAllowTypecaseParens
      // 
      this.chkAllowTypecaseParens.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo16.DisplayTime = 500;
      bubbleHintInfo16.Text = "If disabled, parentheses auto-completion will not happen when the word to the right of the caret is an identifier.";
      this.bubbleHints.SetBubbleHint(this.chkAllowTypecaseParens, bubbleHintInfo16);
      this.chkAllowTypecaseParens.Location = new System.Drawing.Point(28, 40);
      this.chkAllowTypecaseParens.Name = "chkAllowTypecaseParens";
      this.chkAllowTypecaseParens.Properties.Caption = "Auto-complete parentheses in front of identifiers (typecasting)";
      this.chkAllowTypecaseParens.Size = new System.Drawing.Size(452, 19);
      this.chkAllowTypecaseParens.TabIndex = 1;
      // 
      // chkAutoParens
      // 
      this.chkAutoParens.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      bubbleHintInfo17.Caption = "Auto-complete";
      bubbleHintInfo17.DisplayTime = 500;
      bubbleHintInfo17.Text = "Enabling this option automatically adds a closing parenthesis when an opening parenthesis is typed in the editor. ";
      this.bubbleHints.SetBubbleHint(this.chkAutoParens, bubbleHintInfo17);
      this.chkAutoParens.Location = new System.Drawing.Point(16, 16);
      this.chkAutoParens.Name = "chkAutoParens";
      this.chkAutoParens.Properties.Caption = "Auto-complete parentheses";
      this.chkAutoParens.Size = new System.Drawing.Size(464, 19);
      this.chkAutoParens.TabIndex = 0;
      this.chkAutoParens.CheckedChanged += new System.EventHandler(this.chkAutoParens_CheckedChanged);
      // 
      // bubbleHints
      // 
      this.bubbleHints.DisplayTime = 500;
      this.bubbleHints.Enabled = false;
      bubbleHintInfo18.DisplayTime = 500;
      this.bubbleHints.SetBubbleHint(this, bubbleHintInfo18);
      // 
      // OptSmartExpressions
      // 
      this.Controls.Add(this.chkUseSmartBrackets);
      this.Controls.Add(this.pnlSmartBrackets);
      this.Controls.Add(this.chkUseSmartParens);
      this.Controls.Add(this.pnlSmartParens);
      this.Name = "OptSmartExpressions";
      this.Title = "Auto Complete - Parens & Brackets";
      this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSmartExpressions_RestoreDefaults);
      this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptSmartExpressions_PreparePage);
      this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptSmartExpressions_CommitChanges);
      ((System.ComponentModel.ISupportInitialize)(this.chkUseSmartParens.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseSmartBrackets.Properties)).EndInit();
      this.pnlSmartBrackets.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.chkBracketsUseTextFields.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkPadBracketsWithSpaces.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkSmartBracketsSemiColon.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreClosingBracket.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkEasyDeleteBrackets.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAutoBrackets.Properties)).EndInit();
      this.pnlSmartParens.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.chkParensUseTextFields.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkPadParensWithSpaces.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkSmartParensSemiColon.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreClosingParen.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkEasyDeleteParens.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAllowTypecaseParens.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAutoParens.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.bubbleHints)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);

    }
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    /// <summary>
    /// Each checkbox handler re-runs the matching enable logic, so toggling a master switch or an
    /// auto-complete box updates its dependent options at once.
    /// </summary>
    private void chkAutoBrackets_CheckedChanged(object sender, System.EventArgs e) {
      this.EnableBracketOptions();
    }

    private void chkAutoParens_CheckedChanged(object sender, System.EventArgs e) {
      this.EnableParenOptions();
    }

    private void chkUseSmartBrackets_CheckedChanged(object sender, System.EventArgs e) {
      this.EnableBracketOptions();
    }

    private void chkUseSmartParens_CheckedChanged(object sender, System.EventArgs e) {
      this.EnableParenOptions();
    }

    /// <summary>
    /// Copies all fifteen checkboxes into Settings before storing, so anything not copied here
    /// would not be saved.
    /// </summary>
    private void OptSmartExpressions_CommitChanges(object sender, OptionsPageStorageEventArgs e) {
      Settings.ParensEnabled = chkUseSmartParens.Checked;
      Settings.AutoParens = chkAutoParens.Checked;
      Settings.AllowTypecastParens = chkAllowTypecaseParens.Checked;
      Settings.ParensInsertExtraPadding = chkPadParensWithSpaces.Checked;
      Settings.ParensUseTextFields = chkParensUseTextFields.Checked;
      Settings.EasyDeleteParens = chkEasyDeleteParens.Checked;
      Settings.IgnoreClosingParen = chkIgnoreClosingParen.Checked;
      Settings.SmartParensSemiColon = chkSmartParensSemiColon.Checked;

      Settings.BracketsEnabled = chkUseSmartBrackets.Checked;
      Settings.AutoBrackets = chkAutoBrackets.Checked;
      Settings.BracketsInsertExtraPadding = chkPadBracketsWithSpaces.Checked;
      Settings.BracketsUseTextFields = chkBracketsUseTextFields.Checked;
      Settings.EasyDeleteBrackets = chkEasyDeleteBrackets.Checked;
      Settings.IgnoreClosingBracket = chkIgnoreClosingBracket.Checked;
      Settings.SmartBracketsSemiColon = chkSmartBracketsSemiColon.Checked;

      // The storage from the event args is disposed once Store returns.
      using (DecoupledStorage storage = e.Storage)
        Settings.Store(storage);
    }

    /// <summary>
    /// Settings must be loaded before UpdateControls runs, because it reads every value from
    /// Settings.
    /// </summary>
    private void OptSmartExpressions_PreparePage(object sender, OptionsPageStorageEventArgs e) {
      Settings.Load(e.Storage);
      this.UpdateControls();
    }

    private void OptSmartExpressions_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
      Settings.ResetToDefaults();
      this.UpdateControls();
    }

    /// <summary>
    /// Clearing the master switch disables every option. With the master on and auto-complete off,
    /// auto-complete, easy-delete, ignore-closing and semi-colon stay enabled. The typecast,
    /// padding and text-field options are disabled, since they only apply when auto-complete is
    /// checked.
    /// </summary>
    private void EnableParenOptions() {
      bool Enable = chkUseSmartParens.Checked;
      chkAutoParens.Enabled = Enable;
      chkAllowTypecaseParens.Enabled = Enable && chkAutoParens.Checked;
      chkPadParensWithSpaces.Enabled = Enable && chkAutoParens.Checked;
      chkParensUseTextFields.Enabled = Enable && chkAutoParens.Checked;
      chkEasyDeleteParens.Enabled = Enable;
      chkIgnoreClosingParen.Enabled = Enable;
      chkSmartParensSemiColon.Enabled = Enable;
    }

    /// <summary>
    /// Follows the same rules as EnableParenOptions, but brackets have no typecast option.
    /// </summary>
    private void EnableBracketOptions() {
      bool Enable = chkUseSmartBrackets.Checked;
      chkPadBracketsWithSpaces.Enabled = Enable && chkAutoBrackets.Checked;
      chkBracketsUseTextFields.Enabled = Enable && chkAutoBrackets.Checked;
      chkAutoBrackets.Enabled = Enable;
      chkEasyDeleteBrackets.Enabled = Enable;
      chkIgnoreClosingBracket.Enabled = Enable;
      chkSmartBracketsSemiColon.Enabled = Enable;
    }

    /// <summary>
    /// Setting Checked can raise CheckedChanged, which runs the enable logic while later boxes
    /// still hold old values. The explicit call after each group recomputes the enable state from
    /// the final values.
    /// </summary>
    private void UpdateControls() {
      chkUseSmartParens.Checked = Settings.ParensEnabled;
      chkAutoParens.Checked = Settings.AutoParens;
      chkAllowTypecaseParens.Checked = Settings.AllowTypecastParens;
      chkPadParensWithSpaces.Checked = Settings.ParensInsertExtraPadding;
      chkParensUseTextFields.Checked = Settings.ParensUseTextFields;
      chkEasyDeleteParens.Checked = Settings.EasyDeleteParens;
      chkIgnoreClosingParen.Checked = Settings.IgnoreClosingParen;
      chkSmartParensSemiColon.Checked = Settings.SmartParensSemiColon;

      this.EnableParenOptions();

      chkUseSmartBrackets.Checked = Settings.BracketsEnabled;
      chkAutoBrackets.Checked = Settings.AutoBrackets;
      chkPadBracketsWithSpaces.Checked = Settings.BracketsInsertExtraPadding;
      chkBracketsUseTextFields.Checked = Settings.BracketsUseTextFields;
      chkEasyDeleteBrackets.Checked = Settings.EasyDeleteBrackets;
      chkIgnoreClosingBracket.Checked = Settings.IgnoreClosingBracket;
      chkSmartBracketsSemiColon.Checked = Settings.SmartBracketsSemiColon;

      this.EnableBracketOptions();
    }

    /// <summary>
    /// Creates the settings on first access, so Load, ResetToDefaults and Store always get an
    /// instance.
    /// </summary>
    public SmartExpressionsSettings Settings {
      get {
        if (_Settings == null)
          _Settings = new SmartExpressionsSettings();
        return _Settings;
      }
    }
  }
}
