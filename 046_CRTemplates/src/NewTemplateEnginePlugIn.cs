using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.VSCore;

using Action = DevExpress.SolriNex.Core.Action;

namespace CR_Templates
{
    public class NewTemplateEnginePlugIn : StandardPlugIn
     {
        #region Contant String information
        private const string STR_Type = "Type";
        private const string STR_GenericOneType = "Generic1Type";
        private const string STR_GenericTwoType = "Generic2Type";
        private const string STR_CustomTypes = "Custom Types";
        private const string STR_CustomGenericOneTypes = "Custom Generic Types (one param)";
        private const string STR_CustomGenericTwoTypes = "Custom Generic Types (two params)";
        private const string STR_CustomGenericTwoTypesComment = "Custom Generics that accept two parameters.";
        private const string STR_CustomGenericOneTypesComment = "Custom Generics that accept one parameter.";
        private const string STR_CustomTypesComment = "Custom Types...";
        private const string STR_ListProviderName = "Core Lists";
        private const string STR_UseTypeInTemplates = "Use Type in &Templates...";
        private const char CHAR_ArgumentsSeparator = '|';
        private const string STR_Neutral = "";
        #endregion

        #region Private actions and variables
        private Action cmdConvertTemplates;
        private ActionHint actHntTemplateExpansion;
        private ActionHint actHintCustomTemplate;
        private StringProvider spOneTrailing;
        private IContainer components;
        private TutorialContentProvider cntLangTemplates;
        private TutorialContentProvider cntTemplateDoc;
        private TutorialContentProvider cntTemplateCategoryDoc;
        private NewTemplateEngine _TemplateEngine;
        private Action actExpandTemplateShift;
        private Action actExpandTemplate;
        private TextCommand txtCmdSuppressActionHint;
        private TemplateDoc _Doc;
        private IMenuButton _Button;
        private bool _RightMouseButtonPressed;
        private DynamicListCollection _Lists;
        private Action actUseTypeInTemplates;
        private DynamicListCollection _MatchingLists;
        private CompatibilityOptions _Compatibility;
        #endregion

        #region Constructor

        public NewTemplateEnginePlugIn()
        {
            InitializeComponent();
        }//end NewTemplateEnginePlugIn()

        #endregion


        #region Plugin Intialize/Finalize

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            _TemplateEngine = new NewTemplateEngine();
            // The hints are handed to the engine before it is registered, so they are already set
            // when SolriNex first uses the engine.
            _TemplateEngine.actHintCustomTemplate = actHintCustomTemplate;
            _TemplateEngine.actHntTemplateExpansion = actHntTemplateExpansion;

            SolriNex.Interfaces.RegisterTemplateEngine(_TemplateEngine);

            _Doc = new TemplateDoc(_TemplateEngine);

            EventNexus.ActiveLanguageChanged += new SimpleEventHandler(EventNexus_ActiveLanguageChanged);
            EventNexus.ZenmeRixUnloading += new ZenmeRixUnloadingEventHandler(EventNexus_ZenmeRixUnloading);
        }

        /// <summary>
        /// Unregister ourselves as the template engine, so that SolriNex can resume all of the actions
        /// </summary>
        public override void FinalizePlugIn()
        {
            // Unsubscribing with new delegate instances works because delegates compare equal by
            // target and method.
            EventNexus.ActiveLanguageChanged -= new SimpleEventHandler(EventNexus_ActiveLanguageChanged);
            EventNexus.ZenmeRixUnloading -= new ZenmeRixUnloadingEventHandler(EventNexus_ZenmeRixUnloading);

            // Unregistering happens before base finalization, while the plug-in is still fully set
            // up.
            SolriNex.Interfaces.UnregisterTemplateEngine();
            base.FinalizePlugIn();
        }
        #endregion

        #region GUID InitializeComponent

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NewTemplateEnginePlugIn));
            Parameter parameter3 = new Parameter(new StringParameterType());
            Parameter templateNameParam = new Parameter(new StringParameterType());
            cmdConvertTemplates = new Action(components);
            actHntTemplateExpansion = new ActionHint(components);
            actHintCustomTemplate = new ActionHint(components);
            spOneTrailing = new StringProvider(components);
            cntLangTemplates = new TutorialContentProvider();
            cntTemplateDoc = new TutorialContentProvider();
            cntTemplateCategoryDoc = new TutorialContentProvider();
            actExpandTemplateShift = new Action(components);
            actExpandTemplate = new Action(components);
            txtCmdSuppressActionHint = new TextCommand(components);
            actUseTypeInTemplates = new Action(components);
            ((ISupportInitialize)(cmdConvertTemplates)).BeginInit();
            ((ISupportInitialize)(actHntTemplateExpansion)).BeginInit();
            ((ISupportInitialize)(actHintCustomTemplate)).BeginInit();
            ((ISupportInitialize)(spOneTrailing)).BeginInit();
            ((ISupportInitialize)(cntLangTemplates)).BeginInit();
            ((ISupportInitialize)(cntTemplateDoc)).BeginInit();
            ((ISupportInitialize)(cntTemplateCategoryDoc)).BeginInit();
            ((ISupportInitialize)(actExpandTemplateShift)).BeginInit();
            ((ISupportInitialize)(actExpandTemplate)).BeginInit();
            ((ISupportInitialize)(txtCmdSuppressActionHint)).BeginInit();
            ((ISupportInitialize)(actUseTypeInTemplates)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // cmdConvertTemplates
            // 
            cmdConvertTemplates.ActionName = "ConvertTemplates";
            cmdConvertTemplates.ButtonText = "Convert Templates";
            cmdConvertTemplates.CommonMenu = VsCommonBar.None;
            cmdConvertTemplates.Image = (System.Drawing.Bitmap)(resources.GetObject("cmdConvertTemplates.Image"));
            cmdConvertTemplates.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            cmdConvertTemplates.RegisterInCR = false;
            cmdConvertTemplates.Execute += new CommandExecuteEventHandler(cmdConvertTemplates_Execute);
            // 
            // actHntTemplateExpansion
            // 
            actHntTemplateExpansion.Color = System.Drawing.Color.DarkRed;
            actHntTemplateExpansion.DisplayLimit = 2;
            actHntTemplateExpansion.Feature = "Code Templates";
            actHntTemplateExpansion.OptionsPath = "Editor\\Templates";
            actHntTemplateExpansion.ResetDisplayCountOnStartup = false;
            actHntTemplateExpansion.Text = "Template";
            // 
            // actHintCustomTemplate
            // 
            actHintCustomTemplate.Color = System.Drawing.Color.DarkRed;
            actHintCustomTemplate.DisplayLimit = 2;
            actHintCustomTemplate.Feature = null;
            actHintCustomTemplate.OptionsPath = "Editor\\Templates";
            actHintCustomTemplate.ResetDisplayCountOnStartup = false;
            actHintCustomTemplate.Text = "Template Expansion";
            // 
            // spOneTrailing
            // 
            spOneTrailing.Description = resources.GetString("spOneTrailing.Description");
            parameter3.DefaultValue = "";
            parameter3.Description = resources.GetString("parameter3.Description");
            parameter3.Name = "Char";
            parameter3.Optional = true;
            spOneTrailing.Parameters.Add(parameter3);
            spOneTrailing.ProviderName = "OneTrailing";
            spOneTrailing.Register = true;
            spOneTrailing.GetString += new GetStringEventHandler(spOneTrailing_GetString);
            // 
            // cntLangTemplates
            // 
            cntLangTemplates.ContentName = "LanguageTemplates";
            cntLangTemplates.Description = "";
            cntLangTemplates.Register = true;
            cntLangTemplates.GetContent += new TutorialContentEventHandler(cntLangTemplates_GetContent);
            // 
            // cntTemplateDoc
            // 
            cntTemplateDoc.ContentName = "TemplateDoc";
            cntTemplateDoc.Description = "";
            cntTemplateDoc.Register = true;
            cntTemplateDoc.GetContent += new TutorialContentEventHandler(cntTemplateDoc_GetContent);
            // 
            // cntTemplateCategoryDoc
            // 
            cntTemplateCategoryDoc.ContentName = "TemplateCategoryDoc";
            cntTemplateCategoryDoc.Description = "";
            cntTemplateCategoryDoc.Register = true;
            cntTemplateCategoryDoc.GetContent += new TutorialContentEventHandler(cntTemplateCategoryDoc_GetContent);
            // 
            // actExpandTemplateShift
            // 
            actExpandTemplateShift.ActionName = "TemplateExpandShift";
            actExpandTemplateShift.ButtonText = "Expand Template";
            actExpandTemplateShift.CommonMenu = VsCommonBar.None;
            actExpandTemplateShift.Description = "Expands the template at the cursor.";
            actExpandTemplateShift.Image = null;
            actExpandTemplateShift.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            actExpandTemplateShift.UseFeatureUI = false;
            actExpandTemplateShift.Execute += new CommandExecuteEventHandler(actExpandTemplateShift_Execute);
            // 
            // actExpandTemplate
            // 
            actExpandTemplate.ActionName = "TemplateExpand";
            actExpandTemplate.ButtonText = "Expand Template";
            actExpandTemplate.CommonMenu = VsCommonBar.None;
            actExpandTemplate.Description = "Expands the template at the cursor.";
            actExpandTemplate.Image = null;
            actExpandTemplate.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            templateNameParam.DefaultValue = "";
            templateNameParam.Description = "The name of the template to expand.";
            templateNameParam.Name = "TemplateName";
            templateNameParam.Optional = true;
            actExpandTemplate.Parameters.Add(templateNameParam);
            actExpandTemplate.UseFeatureUI = false;
            actExpandTemplate.Execute += new CommandExecuteEventHandler(actExpandTemplate_Execute);
            // 
            // txtCmdSuppressActionHint
            // 
            txtCmdSuppressActionHint.CommandName = "SuppressActionHint";
            txtCmdSuppressActionHint.Description = "Suppresses the action hint associated with a template expansion.";
            txtCmdSuppressActionHint.Execute += new DevExpress.SolriNex.Core.ExecuteEventHandler(txtCmdSuppressActionHint_Execute);
            // 
            // actUseTypeInTemplates
            // 
            actUseTypeInTemplates.ActionName = "Use Type in Templates";
            actUseTypeInTemplates.CommonMenu = VsCommonBar.None;
            actUseTypeInTemplates.Image = (System.Drawing.Bitmap)(resources.GetObject("actUseTypeInTemplates.Image"));
            actUseTypeInTemplates.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            actUseTypeInTemplates.Execute += new CommandExecuteEventHandler(actUseTypeInTemplates_Execute);
            // 
            // NewTemplateEnginePlugIn
            // 
            EditorCharacterTyping += new EditorCharacterTypingEventHandler(NewTemplateEnginePlugIn_EditorCharacterTyping);
            EditorMouseDown += new EditorMouseEventHandler(NewTemplateEnginePlugIn_EditorMouseDown);
            OptionsChanged += new OptionsChangedEventHandler(NewTemplateEnginePlugIn_OptionsChanged);
            DocumentLanguageChanged += new DocumentLanguageChangedHandler(NewTemplateEnginePlugIn_DocumentLanguageChanged);
            KeyPressed += new KeyPressedEventHandler(NewTemplateEnginePlugIn_KeyPressed);
            EditorMouseUp += new EditorMouseEventHandler(NewTemplateEnginePlugIn_EditorMouseUp);
            ((ISupportInitialize)(cmdConvertTemplates)).EndInit();
            ((ISupportInitialize)(actHntTemplateExpansion)).EndInit();
            ((ISupportInitialize)(actHintCustomTemplate)).EndInit();
            ((ISupportInitialize)(spOneTrailing)).EndInit();
            ((ISupportInitialize)(cntLangTemplates)).EndInit();
            ((ISupportInitialize)(cntTemplateDoc)).EndInit();
            ((ISupportInitialize)(cntTemplateCategoryDoc)).EndInit();
            ((ISupportInitialize)(actExpandTemplateShift)).EndInit();
            ((ISupportInitialize)(actExpandTemplate)).EndInit();
            ((ISupportInitialize)(txtCmdSuppressActionHint)).EndInit();
            ((ISupportInitialize)(actUseTypeInTemplates)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion


        /// <summary>
        /// Loaded on first access and cached. NewTemplateEnginePlugIn_OptionsChanged sets the field
        /// back to null, so the next read loads it again.
        /// </summary>
        public CompatibilityOptions Compatibility
        {
            get
            {
                if (_Compatibility == null)
                {
                    _Compatibility = CompatibilityOptions.Load(OptCompatibility.Storage);
                }
                return _Compatibility;
            }
        }

        /// <summary>
        /// refilter the language collection to display only the appropriate templates for the current language
        /// </summary>
        /// <param name="e"></param>
        private void EventNexus_ActiveLanguageChanged(System.EventArgs e)
        {
            SolriNex.Templates.FilterTemplates(SolriNex.Language.Active);
        }

        /// <summary>
        /// Handles the EventNexus.ZenmeRixUnloading event
        /// </summary>
        /// <param name="ea"></param>
        private void EventNexus_ZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea)
        {
            // The menu button belongs to the IDE's context menu, so it is deleted before the core
            // unloads.
            RemoveButtonFromMenu();
        }//end EventNexus_ZenmeRixUnloading()


        #region Insert Text Helper Method
        /// <summary>
        /// Replaces the selection, or inserts at the caret, with the given text. A null view, or
        /// null or empty text, does nothing.
        /// </summary>
        private void InsertText(TextView textView, string text, bool keepSelection)
        {
            if (textView == null)
            {
                return;
            }
            if (text == null || text.Length == 0)
            {
                return;
            }
            TextDocument textDocument = textView.TextDocument;
            TextViewSelection textSelection = textView.Selection;
            SourceRange originalSelectionRange = textSelection.LogicalRange;
            SourcePoint insertPoint = textView.Caret.SourcePoint;
            bool hasSelection = textSelection.Exists;
            // Adjust range to take into account over typing...
            SourcePoint adjustSelectionRangeStart = originalSelectionRange.Start;
            // In overtype mode the range is widened by one character so the typed text replaces
            // the character after it. The end is capped at the line length. For example, on a
            // 10-character line an end offset of 4 becomes 5, while an end offset of 10 stays 10.
            if (SolriNex.VSSettings.OverType)
            {
                SourcePoint end = originalSelectionRange.End;
                originalSelectionRange = new SourceRange(adjustSelectionRangeStart.Line,
                    adjustSelectionRangeStart.Offset, end.Line, Math.Min(end.Offset + 1, textView.LengthOfLine(end.Line)));
            }
            // The caret target is computed from the original start position, not from the widened
            // range, so overtyping does not shift where the caret lands.
            int insertOffset;
            if (hasSelection)
            {
                insertOffset = textSelection.StartPosition;
            }
            else
            {
                insertOffset = textView.Caret.Position;
            }
            SourceRange insertedRange = textDocument.SetText(originalSelectionRange, text);
            int insertedLength = text.Length;
            // The caret ends just after the inserted text. For example, inserting 3 characters at
            // position 20 puts it at 23.
            textView.Caret.MoveTo(insertOffset + insertedLength);
            // With keepSelection, new text only becomes selected when nothing was selected before.
            // Without it, an existing selection is collapsed after its anchor is moved to the
            // start.
            if (keepSelection)
            {
                if (!hasSelection)
                {
                    textSelection.Set(insertedRange);
                }
            }
            else
            {
                if (hasSelection)
                {
                    if (textSelection.AnchorIsAtEnd)
                    {
                        textSelection.SwapPoints();
                    }
                    textSelection.Clear();
                }
            }
        }//end InsertText()
        #endregion

        private bool AdvancedIntellisenseActive()
        {
            return SolriNex.Windows.IsIntellisenseActive
                    && NewTemplateEngine.ShouldExpandTemplateWhileIntellisenseIsUp();
        }

        private delegate void EditorCharacterTypingInvokeCallback(TextView textView, char ch);

        private void EditorCharacterTypingCallback(TextView textView, char ch)
        {
            InsertText(textView, ch.ToString(), false);
        }

        #region Action methods

        private void cmdConvertTemplates_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
        {
            // Only the CSharp language is copied from the editor's stored templates into the
            // engine, and then stored.
            TemplateLanguageCollection tlc = TemplateLanguageCollection.CreateFromStorage(optTemplateEditor.Storage);
            _TemplateEngine.Templates["CSharp"] = tlc["CSharp"];
            _TemplateEngine.Templates.Store();
        }

        private void actExpandTemplate_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
        {
            // Always act as though the hint should be shown.
            _TemplateEngine.ShouldSupressActionHint = false;

            string templateName = actExpandTemplate.Parameters.GetString("TemplateName");

            // An empty or missing TemplateName expands whatever template sits at the cursor. A
            // given name is expanded directly.
            if (templateName == "" || templateName == null)
            {
                ExpandTemplate(false);
            }
            else
            {
                SolriNex.Templates.ExpandTemplate(templateName);
            }
        }

        private void actExpandTemplateShift_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
        {
            ExpandTemplate(true);
        }
        #endregion

        private void NewTemplateEnginePlugIn_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea)
        {
            ReloadListCollection();

            SolriNex.Templates.FilterTemplates(ea.NewLanguage);
        }

        private void NewTemplateEnginePlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            ReloadListCollection();

            if (ea.OptionsPages.Contains(typeof(optTemplateEditor)))
            {
                try
                {
                    // The full reload must come before RefilterTemplates so that filtering works
                    // on the freshly loaded set. A failure is logged instead of being allowed to
                    // escape the options event.
                    SolriNex.Templates.Reload();	// Force a complete refresh (even local language categories)
                    _TemplateEngine.RefilterTemplates();
                }
                catch (Exception ex)
                {
                    DevExpress.SolriNex.Diagnostics.Templates.Log.SendException(ex);
                }
            }
            _Compatibility = null;
        }

        #region Provider methods
        /// <summary>
        /// Appends the character given in the Char parameter to the value,
        /// unless the text right of the template already supplies it.
        /// </summary>
        /// <param name="ea"></param>
        private void spOneTrailing_GetString(GetStringEventArgs ea)
        {
            // '\0' marks "no character given" for the check below.
            char ch = '\0';

            if (ea.Parameters.Contains("Char"))
            {
                string str = ea.Parameters["Char"].ValueAsStr;
                ch = SolriNex.StrUtil.FirstChar(str);
            }//end if we got a value for Char

            // When the parameter is missing or gives no first character, the value passes through
            // unchanged.
            if (ch == '\0')
            {
                return;
            }

            char nextCharacter = SolriNex.StrUtil.FirstChar(SolriNex.Templates.RightText);

            // A whitespace Char is appended when the next character is not whitespace. Otherwise
            // the exact-match test below decides.
            if (char.IsWhiteSpace(ch) && !char.IsWhiteSpace(nextCharacter))
            {
                ea.Value = ea.Value + ch;
            }
            else if (nextCharacter != ch)
            {
                ea.Value = ea.Value + ch;
            }
        }//end spOneTrailing_GetString()
        #endregion

        #region Tutorial Content Providers
        private void cntLangTemplates_GetContent(object aSender, TutorialContentEventArgs ea)
        {
            string result = "";
            _Doc.Language = ea.Params["language"];
            TemplateCategoryCollection tmCategColl = _Doc.ObtainCategoryCollection(_Doc.Language);
            result += _Doc.GetCategoriesListDoc(tmCategColl);
            ea.Result = result;
        }

        private void cntTemplateDoc_GetContent(object aSender, TutorialContentEventArgs ea)
        {
            string template = ea.Params["template"];
            string category = ea.Params["category"];
            ea.Result = _Doc.GetTemplateDoc(template, category);
        }

        private void cntTemplateCategoryDoc_GetContent(object aSender, TutorialContentEventArgs ea)
        {
            string result = "";

            string language = ea.Params["language"];
            string category = ea.Params["category"];
            string categoryPath = ea.Params["path"];

            TemplateCategoryCollection tmCategColl = _Doc.ObtainCategoryCollection(_Doc.Language);

            TemplateCategory currentCategory = _Doc.FindCategoryByPath(tmCategColl, categoryPath);

            result += _Doc.GetCategoryDoc(currentCategory);
            ea.Result = result;
        }
        #endregion


        #region Helper Methods
        private void ExpandTemplate(bool shiftKeyIsDown)
        {
            // When a template expands, the shortcut is consumed. When none matches, the key goes
            // on to the IDE so its normal meaning still applies.
            if (SolriNex.Templates.ExpandAtCursor(shiftKeyIsDown))
            {
                SolriNex.Key.SendShortcutToIDE = false;
            }
            else
            {
                SolriNex.Key.SendShortcutToIDE = true;
            }
        }

        /// <summary>
        /// When "[" or "(" is typed after text that, together with that character,
        /// matches a template, an open IntelliSense list is closed.
        /// </summary>
        private void CloseIntellisenseIfNeeded(KeyPressedEventArgs ea)
        {
            // Only applies to Visual Studio 2005 (Whidbey) or later.
            if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
                return;

            string symbol = ea.DisplayName;
            if (symbol != "[" && symbol != "(")
                return;

            TextDocument doc = SolriNex.Documents.ActiveTextDocument;

            string text = SolriNex.Caret.LeftText;
            text = text.Trim();

            if (SolriNex.StrUtil.IsNullOrEmpty(text))
                return;
            // The typed symbol is appended to the trimmed text left of the caret. For example,
            // "List" followed by "(" searches for templates named "List(".
            string expType = text + symbol;

            TemplateList matchingTemplates = SolriNex.Templates.Find(expType, false);

            if (matchingTemplates != null && matchingTemplates.Count > 0)
            {
                // IntelliSense is closed only when it is open and at least one template matches,
                // so the template can expand instead of a completion being accepted.
                if (SolriNex.Windows.IsIntellisenseActive)
                    doc.ActiveView.Intellisense.Close();
            }
        }//end CloseIntellisenseIfNeeded()
        #endregion

        #region Helper Methods for Menu and Dynamic List

        /// <summary>
        /// Adds (or replaces) a dynamic entry in the appropriate list
        /// An existing entry with the same mnemonic is removed first, from the active language
        /// list or, failing that, from the neutral list. The new entry is then added to the
        /// custom list and the neutral lists are saved.
        /// </summary>
        private void AddReplaceNewMnemonic(DynamicListCollection allMatchingLists, string typeName, string mnemonic, string dynamicListName)
        {
            // A null collection or an empty mnemonic leaves every list unchanged.
            if (allMatchingLists == null || SolriNex.StrUtil.IsNullOrEmpty(mnemonic))
                return;

            bool matchInNeutralList = false;

            // Where is it?
            DynamicList mnemonicList = FindListWithMnemonic(allMatchingLists, mnemonic);

            // Existing entry needs deleting...
            if (mnemonicList != null && !RemoveExistingMnemonicFromActiveList(mnemonicList, mnemonic))
            {
                matchInNeutralList = true;
            }

            // if mnemonicList was found in a active language list, but an existing 
            // entry was just deleted, save active language lists (changing CR memory)
            if (mnemonicList != null)
            {
                if (!matchInNeutralList)
                {
                    // The entry was removed from an active-language list, so that language is
                    // saved and the neutral lists are then loaded for the add below.
                    this.SaveDynamicListCollection();
                    this.ReloadListCollection(String.Empty);
                }
                else
                {
                    // delete it from neutral
                    RemoveExistingMnemonicFromNeutralList(mnemonic);
                }
            }//end if the mnemonicList was found in an active language list
            else
            {
                // No existing entry was found. The neutral lists are loaded so the new entry goes
                // there.
                this.ReloadListCollection(STR_Neutral);
            }
            // NOW add it again with current path from Option Page, and save/reload when dirty
            int listIndex;
            // A listIndex of -1 means the custom list was newly created. ReplaceCustomList then
            // appends it rather than replacing it.
            DynamicList customList = this.GetCustomListFromCollection(dynamicListName, out listIndex);
            if (customList == null)
            {
                return;
            }

            customList.Add(mnemonic, typeName);

            this.ReplaceCustomList(customList, listIndex);

            // The new entry is always saved to the neutral language, whichever language the old
            // entry was removed from.
            this.SaveDynamicListCollection(STR_Neutral);
        }


        /// <summary>
        /// Launches the FrmAddCustomTypeEntry and then calls AddReplaceNewMnemonic
        /// with whatever the user chose in the form as input.
        /// The form is given the dynamic lists matching the list name and active language.
        /// </summary>
        /// <param name="typeName"></param>
        private void AddTypeToTemplates(string typeName)
        {
            // Non-generic types go to the list bound to the "Type" template variable.
            AddTypeToTemplates(typeName, STR_Type);
        }

        private void AddTypeToTemplates(string typeName, string dynamicListName)
        {
            if (SolriNex.StrUtil.IsNullOrEmpty(typeName))
            {
                return;
            }
            if (_Lists == null)
            {
                ReloadListCollection();
            }

            string templateName = GetTemplateName(typeName);

            DynamicListCollection allMatchingLists = SolriNex.DynamicLists.Get(
                STR_ListProviderName, dynamicListName, SolriNex.Language.Active);

            FrmAddCustomTypeEntry frmEntry = GetAddCustomTypeEntryForm(allMatchingLists, templateName, typeName);

            // Both a form that could not be built and a cancelled dialog end without changing any
            // list.
            if (frmEntry == null || frmEntry.ShowDialog(SolriNex.IDE) == DialogResult.Cancel)
            {
                return;
            }

            string mnemonic = frmEntry.Shortcut;

            this.AddReplaceNewMnemonic(allMatchingLists, typeName, mnemonic, dynamicListName);
        }

        private void BuildContextMenuButton()
        {
            MenuBar menuBar = DevExpress.SolriNex.VSCore.Manager.Menus.Bars[VsCommonBar.EditorContext];
            // Any earlier button is removed first, so the context menu never holds more than one
            // such entry. When no type can be added, the menu is left without the button.
            RemoveButtonFromMenu();

            string dynamicListName;
            string typeName = GetTypeNameForTemplate(out dynamicListName);
            if (SolriNex.StrUtil.IsNullOrEmpty(typeName))
            {
                return;
            }

            this._Button = menuBar.AddButton();
            this._Button.Caption = STR_UseTypeInTemplates;
            // The tag carries both values in one string, as "typeName|listName", for example
            // "System.Text.StringBuilder|Type". The click handler splits it again on the same
            // separator.
            this._Button.Tag = string.Format("{0}{1}{2}", typeName, CHAR_ArgumentsSeparator, dynamicListName);

            this._Button.Click += new MenuButtonClickEventHandler(ehButton_Click);
        }

        /// <summary>
        /// Safe to call repeatedly. After the first call _Button is null and later calls return at
        /// once.
        /// </summary>
        private void RemoveButtonFromMenu()
        {
            if (_Button == null)
            {
                return;
            }

            _Button.Delete();
            _Button = null;
        }


        private string CharToLowerString(char c)
        {
            return char.ToLower(c).ToString();
        }

        /// <summary>
        /// Finds a list that contains the given mnemonic in allMatchingLists
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns>the first mnemonicList that holds the mnemonic, or null</returns>
        private DynamicList FindListWithMnemonic(DynamicListCollection allMatchingLists, string typeName)
        {
            if (allMatchingLists == null || SolriNex.StrUtil.IsNullOrEmpty(typeName))
            {
                return null;
            }
            DynamicList matchingList = null;
            // Only the first list whose entry name equals the given string is returned. Later
            // lists holding the same name are not considered.
            foreach (DynamicList list in ((CollectionBase)allMatchingLists))
            {
                bool match = false;
                foreach (DynamicEntry entry in list.Entries.Values)
                {
                    if (entry.Name == typeName)
                    {
                        match = true;
                        matchingList = list;
                        break;
                    }
                }
                if (match)
                {
                    return matchingList;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns a copy of the outermost type reference that encloses the active element,
        /// or null when the active element is not a type reference.
        /// </summary>
        /// <returns></returns>
        private TypeReferenceExpression GetActiveTypeReferenceExpression()
        {
            TypeReferenceExpression type = SolriNex.Source.Active as TypeReferenceExpression;

            if (type == null)
            {
                return null;
            }

            // Climbs to the outermost type reference, so with the caret on "int" inside
            // "List<int>" the whole "List<int>" is used.
            while (type.Parent is TypeReferenceExpression)
            {
                type = (TypeReferenceExpression)type.Parent;
            }

            // A clone is returned rather than the node from the source tree.
            return (TypeReferenceExpression)type.Clone();
        }

        /// <summary>
        /// Creates the FrmAddCustomTypeEntry form and moves it to the proper screen part.
        /// </summary>
        /// <param name="allMatchingLists">all dynamic lists that match the Core Lists and language - and contain template variabels we are interested in</param>
        /// <param name="templateName">The suggested mnemonic for the type</param>
        /// <param name="typeName">Complete signature of the type as determined from nodes surrounding the active text cursor in VS</param>
        /// <returns>FrmAddCustomTypeEntry</returns>
        private FrmAddCustomTypeEntry GetAddCustomTypeEntryForm(DynamicListCollection allMatchingLists, string templateName, string typeName)
        {
            TextView view = SolriNex.TextViews.Active;

            // Returns null when any input is missing or no text view is active. AddTypeToTemplates
            // treats that like a cancel.
            if (SolriNex.StrUtil.IsNullOrEmpty(typeName) || view == null || SolriNex.StrUtil.IsNullOrEmpty(templateName) || allMatchingLists == null)
            {
                return null;
            }

            FrmAddCustomTypeEntry frmEntry = new FrmAddCustomTypeEntry(allMatchingLists);
            frmEntry.TypeName = typeName;
            frmEntry.Shortcut = templateName;

            Point point = view.GetNearestVisiblePoint(SolriNex.Caret.Line, SolriNex.Caret.Offset);
            // The form is placed one line below the caret and shifted left by DistanceToEditPoint,
            // so its edit box lines up under the caret.
            point.Y += view.LineHeight;
            point.X -= frmEntry.DistanceToEditPoint;
            Point pointOnScreen = view.ToScreenPoint(point);
            frmEntry.Location = pointOnScreen;

            return frmEntry;
        }



        /// <summary>
        /// Searches the loaded dynamic lists for the custom list that belongs to variableName
        /// and returns it. If it can't be found, a new custom list is created (but not added);
        /// the caller needs to add and save it.
        /// </summary>
        /// <param name="variableName">Determines what type of DynamicList to look for</param>
        /// <param name="listIndex">return the index for this Custom list into the collection, or -1</param>
        /// <returns>the custom DynamicList, or null for an unknown variableName</returns>
        private DynamicList GetCustomListFromCollection(out int listIndex)
        {
            return GetCustomListFromCollection(STR_Type, out listIndex);
        }

        private DynamicList GetCustomListFromCollection(string variableName, out int listIndex)
        {
            listIndex = -1; // default value if nothing found
            if (_Lists == null)
            {
                return null;
            }
            string listDisplayName = String.Empty;
            string comment = String.Empty;
            switch (variableName)
            {
                case STR_Type:
                    listDisplayName = STR_CustomTypes;
                    comment = STR_CustomTypesComment;
                    break;
                case STR_GenericOneType:
                    listDisplayName = STR_CustomGenericOneTypes;
                    comment = STR_CustomGenericOneTypesComment;
                    break;
                case STR_GenericTwoType:
                    listDisplayName = STR_CustomGenericTwoTypes;
                    comment = STR_CustomGenericTwoTypesComment;
                    break;
                default:
                    // Unknown variable names get no list. The caller then stops without adding an
                    // entry.
                    return null;			// dont create anything yet.
            }

            foreach (DynamicList list in (CollectionBase)_Lists)
            {
                if (list.DisplayName == listDisplayName)
                {
                    // The index is returned so the caller can replace this list in place and keep
                    // the collection's order.
                    listIndex = _Lists.IndexOf(list);
                    return list;
                }
            }

            // The new list is not added to _Lists here. ReplaceCustomList appends it when
            // listIndex is -1.
            DynamicList customList = new DynamicList();
            customList.DisplayName = listDisplayName;
            customList.TemplateVariable = variableName;
            customList.Comment = comment;
            customList.HoldsTypes = true;

            return customList;
        }

        /// <summary>
        /// Returns the (first) existing template entry in customList that contains the entry value text
        /// Simple uses DynamicEntry.Name and templateName to compare
        /// </summary>
        /// <param name="customList">list being searched for a dynamic entry</param>
        /// <param name="templateName">the string value that is being searched for in the existing dynamic mnemonic lists</param>
        /// <returns>existing DynamicEntry that contains the string value of templateName</returns>
        private DynamicEntry GetExistingEntryFromList(DynamicList customList, string templateName)
        {
            if (customList == null || SolriNex.StrUtil.IsNullOrEmpty(templateName))
            {
                return null;
            }
            foreach (DynamicEntry entry in customList.Entries.Values)
            {
                if (entry.Name == templateName)
                {
                    // found it
                    return entry;
                }
            }
            return null;
        }

        private int GetMnemonicListIndex(DynamicList mnemonicList)
        {
            if (mnemonicList == null)
            {
                return -1;
            }
            for (int i = 0; i < _Lists.Count; i++)
            {
                DynamicList list = _Lists[i];
                // Lists are matched by template variable and display name together, not by
                // reference, because a list may come from a different collection than _Lists.
                if (list.TemplateVariable == mnemonicList.TemplateVariable
                    && list.DisplayName == mnemonicList.DisplayName)
                {
                    return i;
                }
            }

            return -1;
        }


        /// <summary>
        /// Returns the capital letters of the short type name, in lower case.
        /// </summary>
        /// <param name="typeName">complete name to test</param>
        /// <returns></returns>
        private string GetTemplateName(string typeName)
        {
            if (SolriNex.StrUtil.IsNullOrEmpty(typeName))
            {
                return String.Empty;
            }
            // Only the part after the last dot is used. For example, "System.Text.StringBuilder"
            // becomes "sb".
            int lastIndexOfDot = typeName.LastIndexOf(".");
            if (lastIndexOfDot != -1)
            {
                return GetTemplateNameFromTypeName(typeName.Substring(lastIndexOfDot + 1)); // dont include the "."
            }
            return GetTemplateNameFromTypeName(typeName);
        }

        private string GetTemplateNameFromTypeName(string typeName)
        {
            string result = String.Empty;
            if (SolriNex.StrUtil.IsNullOrEmpty(typeName))
            {
                return result;
            }

            foreach (char c in typeName)
            {
                if (char.IsUpper(c))
                {
                    result += CharToLowerString(c);
                }
            }
            // A name with no capital letters falls back to its first character in lower case. For
            // example, "foo" becomes "f".
            if (result.Length == 0)
            {
                result = CharToLowerString(typeName[0]);
            }

            return result;
        }
        /// <summary>
        /// complete name of the Type found at the current editor location
        /// For generic types the signature is built from the type name and its type arguments.
        /// </summary>
        /// <param name="typeArguments">optional parameter holds the generic type arguments</param>
        /// <returns></returns>
        private string GetTypeFullSignature(out ITypeReferenceExpressionCollection typeArguments)
        {
            typeArguments = null;

            TypeReferenceExpression active = GetActiveTypeReferenceExpression();
            if (active != null)
            {
                string fullNameString = active.FullSignature;
                if (!active.IsGeneric)
                    return fullNameString;

                ITypeReferenceExpressionCollection genereicArguments = active.TypeArguments; 

                if (genereicArguments != null && genereicArguments.Count > 0)
                {
                    typeArguments = genereicArguments;

                    // A new reference with just the name and the type arguments is generated, so
                    // the signature reads like "Dictionary<string, int>". The generator adds a
                    // trailing line terminator, which is stripped.
                    TypeReferenceExpression expr = new TypeReferenceExpression(active.Name);
                    expr.TypeArguments.AddRange((ICollection)genereicArguments);

                    string genericArgumentSignature = SolriNex.Language.GenerateElement(expr);
                    fullNameString = SolriNex.StrUtil.RemoveLastLineTerminator(genericArgumentSignature);
                }

                return fullNameString;
            }

            // With the caret on the name of a type declaration, that declaration's location is
            // used instead of a reference.
            TypeDeclaration activeClass = SolriNex.Source.Active as TypeDeclaration;
            if (activeClass != null)
            {
                SourceRange nameRange = activeClass.NameRange;
                SourcePoint currentCaret = SolriNex.Caret.SourcePoint;
                if (nameRange.Contains(currentCaret))
                {
                    return activeClass.RootNamespaceLocation;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// This method helps make the FullSignature, on the active text cursor, into the resulting Type that is used in the template
        /// First tries to find the declared type, and if found, than creates the name to use for the template: combines type name and type
        /// dynamicList for generic types.
        /// </summary>
        private string GetTypeNameForTemplate(out string dynamicListName)
        {
            dynamicListName = String.Empty;

            ITypeReferenceExpressionCollection typeArguments;

            string fullName = GetTypeFullSignature(out typeArguments);

            ITypeElement type;
            if (SolriNex.StrUtil.IsNullOrEmpty(fullName) || (type = SolriNex.Source.FindType(fullName)) == null)
            {
                // cant find a type here
                return String.Empty;
            }

            if (type.IsGeneric)
            {
                ITypeParameterCollection typeParms = type.TypeParameters;
                if (typeParms == null)
                {
                    return String.Empty;
                }
                int count = typeParms.Count;
                // Only generic types with one or two type parameters are supported. Each count
                // maps to its own custom list.
                if (count == 0 || count > 2)
                {
                    return String.Empty; // generic types must have at least one parameter, and currently can parse at most two parameters
                }
                fullName = type.Name;
                string fullsig = type.FullName;
                // The namespace prefix is kept, including the access operator, and joined to the
                // bare name. For example, with "." as the operator, "System.Collections.Generic"
                // and "List" give "System.Collections.Generic.List".
                int lastIndexDot = fullsig.LastIndexOf(SolriNex.Language.TypeAccessOperator);
                if (lastIndexDot != -1)
                {
                    // include the length of the type access operator
                    fullName = fullsig.Substring(0, lastIndexDot + 1) + fullName;
                }
                dynamicListName = (count == 1) ? STR_GenericOneType : STR_GenericTwoType;
            }
            else
            {
                fullName = type.FullName;
                dynamicListName = STR_Type;
            }

            GetTemplateName(fullName);


            // The matching lists are cached until a reload or save clears _MatchingLists.
            if (_MatchingLists == null)
            {
                _MatchingLists = SolriNex.DynamicLists.Get(STR_ListProviderName, dynamicListName, SolriNex.Language.Active);
            }
            if (_MatchingLists != null)
            {
                foreach (DynamicList list in (CollectionBase)_MatchingLists)
                {
                    foreach (DynamicEntry entry in list.Entries.Values)
                    {
                        // A type already present as an expansion in any matching list returns
                        // empty, so no menu button is offered for it.
                        if (entry.ExpansionText == fullName)
                        {
                            return String.Empty; // already exists in list
                        }
                    }
                }
            }

            return fullName;
        }

        /// <summary>
        /// Reloads the dynamic lists of the neutral language and then of the active language.
        /// </summary>
        private void ReloadListCollection()
        {
            // The neutral lists are loaded first, then the active language's lists. Each call
            // replaces _Lists.
            ReloadListCollection(String.Empty); // set all to neutral language
            ReloadListCollection(SolriNex.Language.Active);
        }

        private void ReloadListCollection(string language)
        {
            using (DecoupledStorage storage = new DecoupledStorage("Core", "Dynamic Lists"))
            {
                // An empty LanguageID addresses the language-neutral lists.
                storage.LanguageID = language;
                ReloadListCollection(storage);
            }
        }

        private void ReloadListCollection(DecoupledStorage storage)
        {
            // Every reload invalidates the cached matching lists along with replacing _Lists.
            _MatchingLists = null;
            _Lists = new DynamicListCollection();
            _Lists.Load(storage);
        }
        /// <summary>
        /// Deletes the mnemonicList entry from the list, and replaces that list in the DynamicListCollection.
        /// The actual save is done later at a higher level for this type replacement
        /// </summary>
        /// <param name="mnemonicList"></param>
        /// <param name="mnemonic"></param>
        private bool RemoveExistingMnemonicFromActiveList(DynamicList mnemonicList, string mnemonic)
        {
            if (mnemonicList == null || SolriNex.StrUtil.IsNullOrEmpty(mnemonic))
            {
                return false;
            }
            int listIndex = GetMnemonicListIndex(mnemonicList); // index into Collection holding this mnemonicList
            RemoveMnemonicEntryFromList(mnemonicList, mnemonic);
            if (ReplaceMnemonicList(mnemonicList, listIndex))
            {
                return true; // dont save, caller will handle it
            }

            return false;
        }

        /// <summary>
        /// Takes care of deleting the mnemonic from its dynamicmnemonic list in the Neutral language
        /// </summary>
        /// <param name="mnemonic">Shortcut or template that is being deleted</param>
        private void RemoveExistingMnemonicFromNeutralList(string mnemonic)
        {
            if (SolriNex.StrUtil.IsNullOrEmpty(mnemonic))
            {
                return;
            }
            // The neutral lists are loaded before searching, because _Lists may hold another
            // language's lists at this point.
            ReloadListCollection(String.Empty);
            DynamicList listToDelete = FindListWithMnemonic(_Lists, mnemonic);
            if (listToDelete == null)
            {
                return;
            }
            RemoveExistingMnemonicFromActiveList(listToDelete, mnemonic);
            // Saved and then reloaded, so _Lists matches what was just stored.
            SaveDynamicListCollection(String.Empty);
            ReloadListCollection(String.Empty); // load all lists in the Collection with the Neutral flag
        }

        /// <summary>
        /// Removes the DynamicEntry with name equal to the mnemonic from the DynamicList mnemonicList passed as a parameter
        /// The caller will need to call SaveDynamicListCollection after handling the return result
        /// </summary>
        private void RemoveMnemonicEntryFromList(DynamicList mnemonicList, string mnemonic)
        {
            if (mnemonicList == null || SolriNex.StrUtil.IsNullOrEmpty(mnemonic))
            {
                return;
            }
            foreach (DynamicEntry entry in mnemonicList.Entries.Values)
            {
                if (entry.Name == mnemonic)
                {
                    mnemonicList.Remove(entry);
                    // Only the first entry with that name is removed. Stopping right away also
                    // avoids changing Entries further while it is being enumerated.
                    break;
                }
            }
        }

        /// <summary>
        /// Responsible for adding customList to the list of DynamicLists
        /// unless listIndex is set and then its responsible for replacing the DynamicList at listIndex
        /// </summary>
        private void ReplaceCustomList(DynamicList customList, int listIndex)
        {
            if (customList == null)
            {
                return;
            }
            if (listIndex == -1)
            {
                // just insert it wherever it wants
                _Lists.Add(customList);
                return;
            }
            // else listIndex is set so its a mnemonic list 
            _Lists.RemoveAt(listIndex);
            _Lists.Insert(listIndex, customList);
        }


        /// <summary>
        /// listIndex must be set
        /// </summary>
        /// <returns>true if successfully removes mnemonicList from collection and replaces with user changes</returns>
        private bool ReplaceMnemonicList(DynamicList mnemonicList, int listIndex)
        {
            if (mnemonicList == null)
            {
                return false;
            }
            // A listIndex of -1 means the list is not in _Lists. Nothing is replaced and false is
            // returned.
            if (listIndex != -1)
            {
                // listIndex is set so its a mnemonic list 
                _Lists.RemoveAt(listIndex);
                _Lists.Insert(listIndex, mnemonicList);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Saves the DynamicListCollection _Lists to the currently active language optionspage.
        /// </summary>
        private void SaveDynamicListCollection()
        {
            SaveDynamicListCollection(SolriNex.Language.Active);
        }

        /// <summary>
        /// Saves the DynamicListCollection _Lists.
        /// </summary>
        /// <param name="language"></param>
        private void SaveDynamicListCollection(string language)
        {
            if (_Lists == null)
            {
                return;
            }
            using (DecoupledStorage storage = new DecoupledStorage("Core", "Dynamic Lists"))
            {
                storage.LanguageID = language;
                _Lists.Save(storage);
            }
            // Saving invalidates the cached matching lists, and all options are reloaded so
            // SolriNex picks up the changed lists.
            _MatchingLists = null; // the current language DynamicListCollection object needs to be refreshed.
            SolriNex.Options.ReloadAll();
        }
        #endregion

        private void txtCmdSuppressActionHint_Execute(DevExpress.SolriNex.Core.ExecuteTextCommandEventArgs ea)
        {
            // Set from template text through the SuppressActionHint command.
            // actExpandTemplate_Execute resets it before each expansion.
            _TemplateEngine.ShouldSupressActionHint = true;
        }

        private void NewTemplateEnginePlugIn_KeyPressed(KeyPressedEventArgs ea)
        {
            CloseIntellisenseIfNeeded(ea);
        }

        private void ehButton_Click(object sender, MenuButtonClickEventArgs e)
        {
            string tag = e.Button.Tag;
            if (string.IsNullOrEmpty(tag))
            {
                return;
            }
            // Exactly two parts are required. A tag whose type name itself contains the separator
            // is ignored.
            string[] sList = tag.Split(CHAR_ArgumentsSeparator);
            if (sList == null || sList.Length != 2)
            {
                return;
            }
            string typeName = sList[0];
            string dynamicListName = sList[1];
            if (string.IsNullOrEmpty(typeName) || string.IsNullOrEmpty(dynamicListName))
            {
                return;
            }
            this.AddTypeToTemplates(typeName, dynamicListName);
        }


        /// <summary>
        /// Only a right-button press is recorded, so the menu button is built only on the release
        /// that follows it.
        /// </summary>
        private void NewTemplateEnginePlugIn_EditorMouseDown(EditorMouseEventArgs ea)
        {
            if (ea.Button == MouseButtons.Right)
            {
                _RightMouseButtonPressed = true;
            }
        }
        private void NewTemplateEnginePlugIn_EditorMouseUp(EditorMouseEventArgs ea)
        {
            if (!_RightMouseButtonPressed)
            {
                return;
            }
            // The button is rebuilt on every right-click release so its tag matches the type under
            // the caret at that moment. The flag is cleared afterwards so that a later left-click
            // release does nothing.
            BuildContextMenuButton();
            _RightMouseButtonPressed = false;
        }

        private void actUseTypeInTemplates_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
        {
            string dynamicListName;
            string typeName = GetTypeNameForTemplate(out dynamicListName);
            AddTypeToTemplates(typeName, dynamicListName);
        }


        private void NewTemplateEnginePlugIn_EditorCharacterTyping(EditorCharacterTypingEventArgs ea)
        {
            // The Compatibility property loads lazily, so the first keystroke after an options
            // change reads fresh settings.
            bool supressDot = this.Compatibility.SupressIntellisenseDot;
            if (!supressDot)  // Don't throw away any dots if we don't have to
            {
                return;
            }
            char ch = ea.Character;
            if (AdvancedIntellisenseActive() && _TemplateEngine.ShouldHideCharFromIntellisense(ch))
            {
                // In XAML, XML and HTML the character is left to the editor untouched, even when a
                // template could match.
                if (SolriNex.Language.IsXAML || SolriNex.Language.IsXML || SolriNex.Language.IsHTML_XML || SolriNex.Language.IsHtml)
                {
                    return;
                }
                StandardFeature feature = new StandardFeature(
                    "Supress IntelliSense Dot",
                    "Suppress IntelliSense acceptance when potential templates (that include the inserted character) exist at the caret.",
                    SolriNex.Options.GetFullName(typeof(OptCompatibility)), FeatureProduct.SolriNex);

                // Even with the compatibility option on, the suppression only happens when the
                // feature framework allows this feature to run.
                if (!SolriNex.Feature.CanExecuteFeature(feature))
                {
                    return;
                }
                // SHIM: Don't let VS insert the character.
                ea.TextView.BeginInvoke(new EditorCharacterTypingInvokeCallback(EditorCharacterTypingCallback),
                    new object[] { ea.TextView, ch });

                // Cancel stops the editor from handling the character itself. Without it the
                // character would be inserted twice: once now and once by the queued callback.
                ea.Cancel = true;
            }
        }//end NewTemplateEnginePlugIn_EditorCharacterTyping()
    }//end class NewTemplateEnginePlugIn
}//end namepsace CR_Templates
