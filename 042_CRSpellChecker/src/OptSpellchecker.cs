/*
 * A settings page that edits one SpellcheckerOptions object through the controls built below. When
 * the host prepares the page, the options are loaded from the given storage and copied into the
 * controls. On commit the control state is copied back and saved. Restoring defaults resets the
 * object and refreshes the controls. The dictionary list works differently: Add and Delete change
 * Options.Dictionaries at once, so those edits reach storage on the next commit without going
 * through UpdateOptions.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker;

namespace CR_SpellChecker
{
    [UserLevel(DevExpress.SolriNex.Core.UserLevel.NewUser)]
    public class OptSpellchecker : OptionsPage
    {
        /// <summary>
        /// Backing field for Options; every handler reads and writes this one instance, so it is
        /// where the controls and the storage meet.
        /// </summary>
        private SpellcheckerOptions _Options;

        /// <summary>
        /// The culture list is filled once here, so that UpdateControls can select an existing
        /// entry by its display name.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            FillcbCulture();
        }

        /// <summary>
        /// Category, Storage and FullPath all build on this value and on GetPageName, so changing
        /// either one changes the storage key and the navigation path together.
        /// </summary>
        public static string GetCategory() { return "Editor"; }

        public static string GetPageName() { return "Spell Checker"; }

        /// <summary>
        /// Created on first access, so the handlers can use it without checking whether PreparePage
        /// has run.
        /// </summary>
        private SpellcheckerOptions Options
        {
            get
            {
                if (_Options == null)
                    _Options = new SpellcheckerOptions();
                return _Options;
            }
        }

        /// <summary>
        /// The combo holds plain display-name strings, not CultureInfo objects, so UpdateOptions
        /// has to search the cultures again to turn the chosen text back into a culture.
        /// </summary>
        private void FillcbCulture()
        {
            ArrayList arrAllCultureInfo = new ArrayList();
            foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.AllCultures))
                arrAllCultureInfo.Add(ci.DisplayName);
            arrAllCultureInfo.Sort();
            cbCulture.Properties.Items.AddRange(arrAllCultureInfo.ToArray());
        }

        /// <summary>
        /// Builds a flag set from the three context boxes; for example, Comments and XML comments
        /// checked with Strings unchecked gives Comments | XMLDocComments, and all three unchecked
        /// gives None.
        /// </summary>
        private SpellcheckContexts GetSpellcheckContext()
        {
            SpellcheckContexts result = SpellcheckContexts.None;
            if (chkComments.Checked)
                result |= SpellcheckContexts.Comments;
            if (chkStrings.Checked)
                result |= SpellcheckContexts.Strings;
            if (chkXMLComments.Checked)
                result |= SpellcheckContexts.XMLDocComments;
            return result;
        }

        /// <summary>
        /// Each box is checked when its own bit is set; any other bits in contexts are ignored.
        /// </summary>
        private void SetSpellcheckContext(SpellcheckContexts contexts)
        {
            chkComments.Checked = ((contexts & SpellcheckContexts.Comments) != SpellcheckContexts.None);
            chkStrings.Checked = ((contexts & SpellcheckContexts.Strings) != SpellcheckContexts.None);
            chkXMLComments.Checked = ((contexts & SpellcheckContexts.XMLDocComments) != SpellcheckContexts.None);
        }

        /// <summary>
        /// The group Enabled states are set directly from Options rather than left to
        /// chkEnable_CheckStateChanged, because that handler may not fire if the check state does
        /// not change.
        /// </summary>
        private void UpdateControls()
        {
            chkEnable.Checked = Options.Enabled;
            chkCheckOnlyVisible.Checked = Options.CheckOnlyVisibleText;
            // This reads the box just set above, so these two lines must stay in this order.
            sedtWaitTime.Enabled = chkCheckOnlyVisible.Checked;
            sedtWaitTime.Value = Options.WaitTime;
            grpSpellcheckContexts.Enabled = Options.Enabled;
            grpOptions.Enabled = Options.Enabled;
            grpDictionaries.Enabled = Options.Enabled;
            SetSpellcheckContext(Options.SpellcheckContext);
            UpdateControlFromOptionsSpelling(Options.SpellingOptions);
            UpdateDictionaryesControl();
            cbCulture.EditValue = Options.Culture.DisplayName;
        }

        /// <summary>
        /// The list items are SpellDictionary objects themselves, so a selected item can go
        /// straight to the property grid and can be compared during Delete.
        /// </summary>
        private void UpdateDictionaryesControl()
        {
            // The list is cleared first, so repeated refreshes do not duplicate entries.
            this.lDictionariesList.Items.Clear();
            foreach (SpellDictionary _dic in Options.Dictionaries)
            {
                lDictionariesList.Items.Add(_dic);
            }
        }

        /// <summary>
        /// The ignore boxes allow a grayed state, which stands for DefaultBoolean.Default.
        /// </summary>
        private void UpdateControlFromOptionsSpelling(OptionsSpelling options)
        {
            chkIgnoreEmails.CheckState = GetChekState(options.IgnoreEmails);
            chkIgnoreMixedCaseWords.CheckState = GetChekState(options.IgnoreMixedCaseWords);
            chkIgnoreRepeatedWords.CheckState = GetChekState(options.IgnoreRepeatedWords);
            chkIgnoreUpperCaseWords.CheckState = GetChekState(options.IgnoreUpperCaseWords);
            chkIgnoreUrls.CheckState = GetChekState(options.IgnoreUrls);
            chkIgnoreWordsWithNumbers.CheckState = GetChekState(options.IgnoreWordsWithNumbers);
        }

        /// <summary>
        /// Maps False to Unchecked, True to Checked, and both Default and any unknown value to
        /// Indeterminate.
        /// </summary>
        private CheckState GetChekState(DefaultBoolean state)
        {
            switch (state)
            {
                case DefaultBoolean.False:
                    return CheckState.Unchecked;
                case DefaultBoolean.Default:
                    return CheckState.Indeterminate;
                case DefaultBoolean.True:
                    return CheckState.Checked;
                default:
                    return CheckState.Indeterminate;
            }
        }

        /// <summary>
        /// Culture is the last step because the return inside the loop leaves the method. If no
        /// culture's DisplayName matches the combo text, for example when EditValue is not a
        /// string, Options.Culture stays unchanged.
        /// </summary>
        private void UpdateOptions()
        {
            Options.Enabled = chkEnable.Checked;
            Options.CheckOnlyVisibleText = chkCheckOnlyVisible.Checked;
            Options.SpellcheckContext = GetSpellcheckContext();
            UpdateOptionsSpellingFromControl(Options.SpellingOptions);
            // The decimal value is cast to int, so any fractional part is dropped; the spin edit
            // is also set not to use float values.
            Options.WaitTime = (int)sedtWaitTime.Value;
            foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.AllCultures))
                if (ci.DisplayName == cbCulture.EditValue as string)
                {
                    Options.Culture = ci;
                    return;
                }
        }

        /// <summary>
        /// Inverse of UpdateControlFromOptionsSpelling, so a state survives unchanged on a load and
        /// save round trip.
        /// </summary>
        private void UpdateOptionsSpellingFromControl(OptionsSpelling options)
        {
            options.IgnoreEmails = GetDefaultBoolean(chkIgnoreEmails.CheckState);
            options.IgnoreMixedCaseWords = GetDefaultBoolean(chkIgnoreMixedCaseWords.CheckState);
            options.IgnoreRepeatedWords = GetDefaultBoolean(chkIgnoreRepeatedWords.CheckState);
            options.IgnoreUpperCaseWords = GetDefaultBoolean(chkIgnoreUpperCaseWords.CheckState);
            options.IgnoreUrls = GetDefaultBoolean(chkIgnoreUrls.CheckState);
            options.IgnoreWordsWithNumbers = GetDefaultBoolean(chkIgnoreWordsWithNumbers.CheckState);
        }

        /// <summary>
        /// Maps Checked to True, Unchecked to False, and Indeterminate or any other state to
        /// Default.
        /// </summary>
        private DefaultBoolean GetDefaultBoolean(CheckState state)
        {
            switch (state)
            {
                case CheckState.Checked:
                    return DefaultBoolean.True;
                case CheckState.Indeterminate:
                    return DefaultBoolean.Default;
                case CheckState.Unchecked:
                    return DefaultBoolean.False;
                default:
                    return DefaultBoolean.Default;
            }
        }

        /// <summary>
        /// UpdateOptions must run before Save, otherwise the stored values would be the ones loaded
        /// at prepare time, not what the user edited.
        /// </summary>
        private void OptSpellchecker_CommitChanges(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
        {
            UpdateOptions();
            Options.Save(ea.Storage);
        }

        /// <summary>
        /// Load comes first, so the controls show the stored values rather than the defaults of a
        /// new object.
        /// </summary>
        private void OptSpellchecker_PreparePage(object sender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
        {
            Options.Load(ea.Storage);
            UpdateControls();
        }

        /// <summary>
        /// Only the object and the controls are reset here; nothing reaches storage until
        /// CommitChanges runs.
        /// </summary>
        private void OptSpellchecker_RestoreDefaults(object sender, DevExpress.SolriNex.Core.OptionsPageEventArgs ea)
        {
            Options.ResetToDefaults();
            UpdateControls();
        }

        /// <summary>
        /// Keeps the three groups in step with the Enabled box while the user edits, mirroring what
        /// UpdateControls does on load.
        /// </summary>
        private void chkEnable_CheckStateChanged(object sender, EventArgs e)
        {
            grpSpellcheckContexts.Enabled = chkEnable.Checked;
            grpOptions.Enabled = chkEnable.Checked;
            grpDictionaries.Enabled = chkEnable.Checked;

        }

        private void chkCheckOnlyVisible_CheckStateChanged(object sender, EventArgs e)
        {
            sedtWaitTime.Enabled = chkCheckOnlyVisible.Checked;
        }

        /// <summary>
        /// The property grid shows the selected SpellDictionary, or nothing when there is no
        /// selection.
        /// </summary>
        private void lDictionariesList_SelectedIndexChanged(object sender, EventArgs e)
        {
            propertyDictionary.SelectedObject = lDictionariesList.SelectedItem;
        }

        /// <summary>
        /// Does nothing when nothing is selected. Otherwise it removes the first dictionary equal
        /// to the selection and breaks at once, because enumeration must not continue over a
        /// collection that was just modified.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (lDictionariesList.SelectedItem == null)
                return;
            foreach (SpellDictionary _dict in Options.Dictionaries)
            {
                if (_dict.Equals(lDictionariesList.SelectedItem as SpellDictionary))
                {
                    Options.Dictionaries.Remove(_dict);
                    break;
                }
            }
            UpdateDictionaryesControl();

        }

        /// <summary>
        /// Indexes 0, 1 and 2 follow the designer item order Standard, Open Office and Custom. Any
        /// other index adds nothing, but the list is still refreshed. The name text is used as it
        /// stands, without checks for empty or duplicate names.
        /// </summary>
        private void btnAddDictionary_Click(object sender, EventArgs e)
        {
            switch (cbDictionaryType.SelectedIndex)
            {
                case 0:
                    {
                        Options.Dictionaries.Add(new SpellDictionary(this.edtNameDictionary.Text, SpellDictionaryType.Standard));
                        break;
                    }
                case 1:
                    {
                        Options.Dictionaries.Add(new SpellDictionary(this.edtNameDictionary.Text, SpellDictionaryType.OpenOffice));
                        break;
                    }
                case 2:
                    {
                        Options.Dictionaries.Add(new SpellDictionary(this.edtNameDictionary.Text, SpellDictionaryType.Custom));
                        break;
                    }
                default:
                    break;
            }
            UpdateDictionaryesControl();
        }

        /// <summary>
        /// Builds the controls and wires the event handlers that the methods above rely on.
        /// </summary>
        public OptSpellchecker()
        {
            InitializeComponent();
        }
        #region Designer code
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnable;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIgnoreEmails;
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl grpSpellcheckContexts;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIgnoreRepeatedWords;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkStrings;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkXMLComments;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIgnoreMixedCaseWords;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkComments;
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl grpOptions;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIgnoreWordsWithNumbers;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIgnoreUrls;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIgnoreUpperCaseWords;
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl grpDictionaries;
        private PropertyGrid propertyDictionary;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl lDictionariesList;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edtNameDictionary;
        private SimpleButton btnDeleteDictionary;
        private SimpleButton btnAddDictionary;
        private LabelControl labelControl1;
        private LabelControl labelControl2;
        private ComboBoxEdit cbCulture;
        private CheckEdit chkCheckOnlyVisible;
        private SpinEdit sedtWaitTime;
        private LabelControl labelControl3;
        private LabelControl labelControl4;
        private ComboBoxEdit cbDictionaryType;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer's component container is disposed here; the child controls are
            // released through the base class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.grpSpellcheckContexts = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.chkStrings = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkComments = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkXMLComments = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.grpOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.labelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.sedtWaitTime = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.chkCheckOnlyVisible = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.cbCulture = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.chkIgnoreWordsWithNumbers = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkIgnoreUrls = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkIgnoreUpperCaseWords = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkIgnoreRepeatedWords = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkIgnoreMixedCaseWords = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkIgnoreEmails = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.grpDictionaries = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.labelControl4 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.cbDictionaryType = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.edtNameDictionary = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.btnDeleteDictionary = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnAddDictionary = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.propertyDictionary = new System.Windows.Forms.PropertyGrid();
            this.lDictionariesList = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnable.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpSpellcheckContexts)).BeginInit();
            this.grpSpellcheckContexts.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkStrings.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkComments.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkXMLComments.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpOptions)).BeginInit();
            this.grpOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sedtWaitTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCheckOnlyVisible.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCulture.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreWordsWithNumbers.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreUrls.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreUpperCaseWords.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreRepeatedWords.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreMixedCaseWords.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreEmails.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpDictionaries)).BeginInit();
            this.grpDictionaries.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbDictionaryType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtNameDictionary.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lDictionariesList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnable
            // 
            this.chkEnable.Location = new System.Drawing.Point(12, 12);
            this.chkEnable.Name = "chkEnable";
            this.chkEnable.Properties.Caption = "Enabled";
            this.chkEnable.Size = new System.Drawing.Size(75, 18);
            this.chkEnable.TabIndex = 0;
            this.chkEnable.CheckStateChanged += new System.EventHandler(this.chkEnable_CheckStateChanged);
            // 
            // grpSpellcheckContexts
            // 
            this.grpSpellcheckContexts.Controls.Add(this.chkStrings);
            this.grpSpellcheckContexts.Controls.Add(this.chkComments);
            this.grpSpellcheckContexts.Controls.Add(this.chkXMLComments);
            this.grpSpellcheckContexts.Location = new System.Drawing.Point(12, 39);
            this.grpSpellcheckContexts.Name = "grpSpellcheckContexts";
            this.grpSpellcheckContexts.Size = new System.Drawing.Size(130, 145);
            this.grpSpellcheckContexts.TabIndex = 1;
            this.grpSpellcheckContexts.Text = "Context";
            // 
            // chkStrings
            // 
            this.chkStrings.Location = new System.Drawing.Point(5, 41);
            this.chkStrings.Name = "chkStrings";
            this.chkStrings.Properties.Caption = "Strings";
            this.chkStrings.Size = new System.Drawing.Size(120, 18);
            this.chkStrings.TabIndex = 2;
            // 
            // chkComments
            // 
            this.chkComments.Location = new System.Drawing.Point(5, 23);
            this.chkComments.Name = "chkComments";
            this.chkComments.Properties.Caption = "Comments";
            this.chkComments.Size = new System.Drawing.Size(120, 18);
            this.chkComments.TabIndex = 1;
            // 
            // chkXMLComments
            // 
            this.chkXMLComments.Location = new System.Drawing.Point(5, 59);
            this.chkXMLComments.Name = "chkXMLComments";
            this.chkXMLComments.Properties.Caption = "XML comments";
            this.chkXMLComments.Size = new System.Drawing.Size(120, 18);
            this.chkXMLComments.TabIndex = 2;
            // 
            // grpOptions
            // 
            this.grpOptions.Controls.Add(this.labelControl3);
            this.grpOptions.Controls.Add(this.sedtWaitTime);
            this.grpOptions.Controls.Add(this.chkCheckOnlyVisible);
            this.grpOptions.Controls.Add(this.labelControl2);
            this.grpOptions.Controls.Add(this.cbCulture);
            this.grpOptions.Controls.Add(this.chkIgnoreWordsWithNumbers);
            this.grpOptions.Controls.Add(this.chkIgnoreUrls);
            this.grpOptions.Controls.Add(this.chkIgnoreUpperCaseWords);
            this.grpOptions.Controls.Add(this.chkIgnoreRepeatedWords);
            this.grpOptions.Controls.Add(this.chkIgnoreMixedCaseWords);
            this.grpOptions.Controls.Add(this.chkIgnoreEmails);
            this.grpOptions.Location = new System.Drawing.Point(148, 39);
            this.grpOptions.Name = "grpOptions";
            this.grpOptions.Size = new System.Drawing.Size(423, 145);
            this.grpOptions.TabIndex = 2;
            this.grpOptions.Text = "Options";
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(13, 99);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(160, 13);
            this.labelControl3.TabIndex = 12;
            this.labelControl3.Text = "Wait time after text scrolling (ms)";
            // 
            // sedtWaitTime
            // 
            this.sedtWaitTime.EditValue = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.sedtWaitTime.Location = new System.Drawing.Point(12, 116);
            this.sedtWaitTime.Name = "sedtWaitTime";
            this.sedtWaitTime.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.sedtWaitTime.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.sedtWaitTime.Properties.EditFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.sedtWaitTime.Properties.IsFloatValue = false;
            this.sedtWaitTime.Properties.Mask.EditMask = "N00";
            this.sedtWaitTime.Properties.MaxValue = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.sedtWaitTime.Size = new System.Drawing.Size(100, 20);
            this.sedtWaitTime.TabIndex = 11;
            // 
            // chkCheckOnlyVisible
            // 
            this.chkCheckOnlyVisible.Location = new System.Drawing.Point(12, 71);
            this.chkCheckOnlyVisible.Name = "chkCheckOnlyVisible";
            this.chkCheckOnlyVisible.Properties.Caption = "Check only visible text";
            this.chkCheckOnlyVisible.Size = new System.Drawing.Size(150, 18);
            this.chkCheckOnlyVisible.TabIndex = 10;
            this.chkCheckOnlyVisible.CheckStateChanged += new System.EventHandler(this.chkCheckOnlyVisible_CheckStateChanged);
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(13, 26);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(35, 13);
            this.labelControl2.TabIndex = 9;
            this.labelControl2.Text = "Culture";
            // 
            // cbCulture
            // 
            this.cbCulture.EditValue = "";
            this.cbCulture.Location = new System.Drawing.Point(12, 43);
            this.cbCulture.Name = "cbCulture";
            this.cbCulture.Properties.AllowNullInput = DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.False;
            this.cbCulture.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbCulture.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbCulture.Size = new System.Drawing.Size(162, 20);
            this.cbCulture.TabIndex = 8;
            // 
            // chkIgnoreWordsWithNumbers
            // 
            this.chkIgnoreWordsWithNumbers.EditValue = null;
            this.chkIgnoreWordsWithNumbers.Location = new System.Drawing.Point(215, 115);
            this.chkIgnoreWordsWithNumbers.Name = "chkIgnoreWordsWithNumbers";
            this.chkIgnoreWordsWithNumbers.Properties.AllowGrayed = true;
            this.chkIgnoreWordsWithNumbers.Properties.Caption = "Ignore words with numbers";
            this.chkIgnoreWordsWithNumbers.Size = new System.Drawing.Size(190, 18);
            this.chkIgnoreWordsWithNumbers.TabIndex = 7;
            // 
            // chkIgnoreUrls
            // 
            this.chkIgnoreUrls.EditValue = null;
            this.chkIgnoreUrls.Location = new System.Drawing.Point(215, 97);
            this.chkIgnoreUrls.Name = "chkIgnoreUrls";
            this.chkIgnoreUrls.Properties.AllowGrayed = true;
            this.chkIgnoreUrls.Properties.Caption = "Ignore URLs";
            this.chkIgnoreUrls.Size = new System.Drawing.Size(190, 18);
            this.chkIgnoreUrls.TabIndex = 6;
            // 
            // chkIgnoreUpperCaseWords
            // 
            this.chkIgnoreUpperCaseWords.EditValue = null;
            this.chkIgnoreUpperCaseWords.Location = new System.Drawing.Point(215, 79);
            this.chkIgnoreUpperCaseWords.Name = "chkIgnoreUpperCaseWords";
            this.chkIgnoreUpperCaseWords.Properties.AllowGrayed = true;
            this.chkIgnoreUpperCaseWords.Properties.Caption = "Ignore upper case words";
            this.chkIgnoreUpperCaseWords.Size = new System.Drawing.Size(190, 18);
            this.chkIgnoreUpperCaseWords.TabIndex = 5;
            // 
            // chkIgnoreRepeatedWords
            // 
            this.chkIgnoreRepeatedWords.EditValue = null;
            this.chkIgnoreRepeatedWords.Location = new System.Drawing.Point(215, 61);
            this.chkIgnoreRepeatedWords.Name = "chkIgnoreRepeatedWords";
            this.chkIgnoreRepeatedWords.Properties.AllowGrayed = true;
            this.chkIgnoreRepeatedWords.Properties.Caption = "Ignore repeated words";
            this.chkIgnoreRepeatedWords.Size = new System.Drawing.Size(180, 18);
            this.chkIgnoreRepeatedWords.TabIndex = 4;
            // 
            // chkIgnoreMixedCaseWords
            // 
            this.chkIgnoreMixedCaseWords.EditValue = null;
            this.chkIgnoreMixedCaseWords.Location = new System.Drawing.Point(215, 42);
            this.chkIgnoreMixedCaseWords.Name = "chkIgnoreMixedCaseWords";
            this.chkIgnoreMixedCaseWords.Properties.AllowGrayed = true;
            this.chkIgnoreMixedCaseWords.Properties.Caption = "Ignore mixed case words";
            this.chkIgnoreMixedCaseWords.Size = new System.Drawing.Size(180, 18);
            this.chkIgnoreMixedCaseWords.TabIndex = 3;
            // 
            // chkIgnoreEmails
            // 
            this.chkIgnoreEmails.EditValue = null;
            this.chkIgnoreEmails.Location = new System.Drawing.Point(215, 24);
            this.chkIgnoreEmails.Name = "chkIgnoreEmails";
            this.chkIgnoreEmails.Properties.AllowGrayed = true;
            this.chkIgnoreEmails.Properties.Caption = "Ignore emails";
            this.chkIgnoreEmails.Size = new System.Drawing.Size(180, 18);
            this.chkIgnoreEmails.TabIndex = 2;
            // 
            // grpDictionaries
            // 
            this.grpDictionaries.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDictionaries.Controls.Add(this.labelControl4);
            this.grpDictionaries.Controls.Add(this.cbDictionaryType);
            this.grpDictionaries.Controls.Add(this.edtNameDictionary);
            this.grpDictionaries.Controls.Add(this.btnDeleteDictionary);
            this.grpDictionaries.Controls.Add(this.btnAddDictionary);
            this.grpDictionaries.Controls.Add(this.labelControl1);
            this.grpDictionaries.Controls.Add(this.propertyDictionary);
            this.grpDictionaries.Controls.Add(this.lDictionariesList);
            this.grpDictionaries.Location = new System.Drawing.Point(12, 190);
            this.grpDictionaries.Name = "grpDictionaries";
            this.grpDictionaries.Size = new System.Drawing.Size(636, 280);
            this.grpDictionaries.TabIndex = 3;
            this.grpDictionaries.Text = "Dictionaries";
            // 
            // labelControl4
            // 
            this.labelControl4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelControl4.Location = new System.Drawing.Point(211, 224);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(73, 13);
            this.labelControl4.TabIndex = 10;
            this.labelControl4.Text = "Dictionary type";
            // 
            // cbDictionaryType
            // 
            this.cbDictionaryType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cbDictionaryType.EditValue = "Standard";
            this.cbDictionaryType.Location = new System.Drawing.Point(304, 219);
            this.cbDictionaryType.Name = "cbDictionaryType";
            this.cbDictionaryType.Properties.AllowNullInput = DevExpress.ZenmeRix.Controls.Utils.DefaultBoolean.False;
            this.cbDictionaryType.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbDictionaryType.Properties.Items.AddRange(new object[] {
            "Standard",
            "Open Office",
            "Custom"});
            this.cbDictionaryType.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbDictionaryType.Size = new System.Drawing.Size(110, 24);
            this.cbDictionaryType.TabIndex = 9;
            // 
            // edtNameDictionary
            // 
            this.edtNameDictionary.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.edtNameDictionary.EditValue = "NoName";
            this.edtNameDictionary.Location = new System.Drawing.Point(107, 219);
            this.edtNameDictionary.Name = "edtNameDictionary";
            this.edtNameDictionary.Size = new System.Drawing.Size(88, 24);
            this.edtNameDictionary.TabIndex = 3;
            // 
            // btnDeleteDictionary
            // 
            this.btnDeleteDictionary.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDeleteDictionary.Location = new System.Drawing.Point(88, 248);
            this.btnDeleteDictionary.Name = "btnDeleteDictionary";
            this.btnDeleteDictionary.Size = new System.Drawing.Size(75, 23);
            this.btnDeleteDictionary.TabIndex = 6;
            this.btnDeleteDictionary.Text = "Delete";
            this.btnDeleteDictionary.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnAddDictionary
            // 
            this.btnAddDictionary.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAddDictionary.Location = new System.Drawing.Point(6, 248);
            this.btnAddDictionary.Name = "btnAddDictionary";
            this.btnAddDictionary.Size = new System.Drawing.Size(75, 23);
            this.btnAddDictionary.TabIndex = 5;
            this.btnAddDictionary.Text = "Add";
            this.btnAddDictionary.Click += new System.EventHandler(this.btnAddDictionary_Click);
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelControl1.Location = new System.Drawing.Point(7, 224);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(77, 13);
            this.labelControl1.TabIndex = 4;
            this.labelControl1.Text = "Dictionary name";
            // 
            // propertyDictionary
            // 
            this.propertyDictionary.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyDictionary.Location = new System.Drawing.Point(137, 24);
            this.propertyDictionary.Name = "propertyDictionary";
            this.propertyDictionary.Size = new System.Drawing.Size(493, 189);
            this.propertyDictionary.TabIndex = 1;
            this.propertyDictionary.ToolbarVisible = false;
            // 
            // lDictionariesList
            // 
            this.lDictionariesList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lDictionariesList.Location = new System.Drawing.Point(6, 24);
            this.lDictionariesList.Name = "lDictionariesList";
            this.lDictionariesList.Size = new System.Drawing.Size(125, 189);
            this.lDictionariesList.TabIndex = 0;
            this.lDictionariesList.SelectedIndexChanged += new System.EventHandler(this.lDictionariesList_SelectedIndexChanged);
            // 
            // OptSpellchecker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.grpDictionaries);
            this.Controls.Add(this.grpOptions);
            this.Controls.Add(this.grpSpellcheckContexts);
            this.Controls.Add(this.chkEnable);
            this.Name = "OptSpellchecker";
            this.Size = new System.Drawing.Size(656, 486);
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptSpellchecker_PreparePage);
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSpellchecker_RestoreDefaults);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptSpellchecker_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.chkEnable.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpSpellcheckContexts)).EndInit();
            this.grpSpellcheckContexts.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkStrings.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkComments.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkXMLComments.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpOptions)).EndInit();
            this.grpOptions.ResumeLayout(false);
            this.grpOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sedtWaitTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCheckOnlyVisible.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCulture.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreWordsWithNumbers.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreUrls.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreUpperCaseWords.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreRepeatedWords.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreMixedCaseWords.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIgnoreEmails.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpDictionaries)).EndInit();
            this.grpDictionaries.ResumeLayout(false);
            this.grpDictionaries.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbDictionaryType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edtNameDictionary.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lDictionariesList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

		#endregion
		#endregion

		#region Static Interface

		/// <summary>
		/// Returns the same storage the page uses, keyed by category and page name, so code without
		/// a page instance can read the saved spell checker settings.
		/// </summary>
		public static DecoupledStorage Storage
		{
			get { return SolriNex.Options.GetStorage(OptSpellchecker.GetCategory(), OptSpellchecker.GetPageName()); }
		}

		#endregion

		#region OptionsPage Overrides

		/// <summary>
		/// Delegates to the static name, keeping the host's view of the page consistent with
		/// Storage and FullPath.
		/// </summary>
		public override string Category
		{
			get { return OptSpellchecker.GetCategory(); }
		}

		public override string PageName
		{
			get { return OptSpellchecker.GetPageName(); }
		}

		#endregion

		#region Page Navigation

		/// <summary>
		/// Joins the category and the page name with a backslash, for example Editor\Spell Checker.
		/// </summary>
		public static string FullPath
		{
			get { return GetCategory() + "\\" + GetPageName(); }
		}

		/// <summary>
		/// Opens the host's Options command at FullPath, which navigates to this page.
		/// </summary>
		public static void Show()
		{
			SolriNex.Command.Execute("Options", FullPath);
		}

		#endregion
	}
}
