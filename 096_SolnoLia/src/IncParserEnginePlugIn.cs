/*
 * Connects editor events to a choice, made per text document, between parsing incrementally
 * through one IncrementalParser, doing a full reparse, or doing nothing, driven by
 * ParserSettings.ParsingMode. An edit moves a document's ParseState to ApplyingTextChanges and
 * passes its deletions and insertions to the parser. A line commit promotes the state to Stale.
 * Editor idle time above the configured threshold then triggers the parse, and a successful
 * incremental parse marks the document Parsed. Settings load lazily and are reloaded when the
 * parser options page changes. Each mode maps onto the global ParsingSuspended flag, so background
 * parsing is suspended in Incremental and None modes.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;

namespace SolnoLia
{
	/// <summary>
	/// Registered with the host as the incremental parser engine, which may call ParseDocument on
	/// demand.
	/// </summary>
	public class IncParserEnginePlugIn : StandardPlugIn, IIncrementalParserEngine
	{
        #region Отладка
        private DevExpress.SolriNex.Core.Action actToggleTesting;
		#endregion

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The parser is created before InitializeComponent wires the event handlers, so it is
        /// never null when any event arrives.
        /// </summary>
        public IncParserEnginePlugIn()
        {
            _IncrementalParser = new IncrementalParser();
            InitializeComponent();
        }

		//ZenmeRix-generated code...
		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
            // The ParserResumed subscription and the engine registration have to be undone in
            // FinalizePlugIn.
            EventNexus.ParserResumed += new DefaultHandler(this.IncParserEnginePlugIn_ParserResumed);
            SolriNex.Interfaces.RegisterIncrementalParserEngine(this);
            // Reading Settings here is the first access, so it also runs LoadSettings and sets
            // ParsingSuspended for the configured mode.
            SetDisabledLanguages();
		}
        private void SetDisabledLanguages()
        {
            // Enabling everything first means that, after this method, only the languages
            // currently listed stay disabled.
            SolriNex.Language.EnableAllLanguages();

            // With no settings or no list, every language stays enabled.
            if (Settings == null || Settings.DisabledLanguages == null)
                return;

            foreach (string sLangName in Settings.DisabledLanguages)
                SolriNex.Language.DisableLanguage(sLangName);
        }
		#endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
		{
            SolriNex.Interfaces.UnregisterIncrementalParserEngine();
			base.FinalizePlugIn();
		}
		#endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IncParserEnginePlugIn));
            this.actToggleTesting = new DevExpress.SolriNex.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actToggleTesting)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actToggleTesting
            // 
            this.actToggleTesting.ActionName = "Toggle IncParser testing";
            this.actToggleTesting.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.Parse;
            this.actToggleTesting.Image = ((System.Drawing.Bitmap)(resources.GetObject("actToggleTesting.Image")));
            this.actToggleTesting.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.actToggleTesting.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actToggleTesting_Execute);
            // 
            // IncParserEnginePlugIn
            // 
            this.LineChangesCommitted += new DevExpress.SolriNex.Core.LineChangedHandler(this.IncParserEnginePlugIn_LineChangesCommitted);
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.IncParserEnginePlugIn_OptionsChanged);
            this.DocumentClosing += new DevExpress.SolriNex.Core.DocumentEventHandler(this.IncParserEnginePlugIn_DocumentClosing);
            this.EditorIdle += new DevExpress.SolriNex.Core.EditorIdleEventHandler(this.IncParserEnginePlugIn_EditorIdle);
            this.DocumentActivated += new DevExpress.SolriNex.Core.DocumentEventHandler(this.IncParserEnginePlugIn_DocumentActivated);
            this.AfterParse += new AfterParseEventHandler(this.IncParserEnginePlugIn_AfterParse);
            this.DocumentDeactivated += new DevExpress.SolriNex.Core.DocumentEventHandler(this.IncParserEnginePlugIn_DocumentDeactivated);
            this.DocumentSaved += new DevExpress.SolriNex.Core.DocumentEventHandler(this.IncParserEnginePlugIn_DocumentSaved);
            this.TextChanged += new DevExpress.SolriNex.Core.TextChangedEventHandler(this.IncParserEnginePlugIn_TextChanged);
            ((System.ComponentModel.ISupportInitialize)(this.actToggleTesting)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        private void IncParserEnginePlugIn_AfterParse(AfterParseEventArgs e)
        {
            //Удаляем документ, если он пустой и не открыт в редакторе
            _IncrementalParser.CleanUpInternalData(e);
        }

        private void IncParserEnginePlugIn_DocumentActivated(DocumentEventArgs e)
        {
            // Only text documents carry a ParseState and language data, so any other document kind
            // is ignored here and in the other document handlers.
            if (!(e.Document is TextDocument))
                return;

            TextDocument document = (TextDocument)e.Document;
            if (Settings.AutomaticParsingMode)
            {
                // In automatic mode the mode is chosen for the newly activated document and then
                // applied to the global suspension flag.
                Settings.AutoSelectParsingMode(document);
                UpdateParsingMode();
            }
        }

        private void IncParserEnginePlugIn_DocumentClosing(DocumentEventArgs e)
        {
            if (!(e.Document is TextDocument))
                return;

            _IncrementalParser.DocumentClosing(e.Document as DevExpress.SolriNex.StructuralParser.IDocument);
        }

        private void IncParserEnginePlugIn_DocumentDeactivated(DocumentEventArgs e)
        {
            if (!(e.Document is TextDocument))
                return;

            _IncrementalParser.RemoveDocumentIfEmpty(e.Document as DevExpress.SolriNex.StructuralParser.IDocument);
        }

        private void IncParserEnginePlugIn_DocumentSaved(DocumentEventArgs e)
        {
            Document document = e.Document;
            // Saves made as part of a compound action are skipped.
            if (!(document is TextDocument) || e.SavedByCompoundAction)
                return;

            ResetSoureUpdateCounterIfNeeded();

            TextDocument textDocument = (TextDocument)document;
            // In Incremental mode a save forces a full reparse only when FullParseOnSave is set
            // and the document is already tracked. For example, a Stale document is fully parsed,
            // while a NotParsed one just gets ParseIfNeeded.
            if (Settings.ParsingMode == ParsingMode.Incremental)
                FullParse(textDocument, Settings.FullParseOnSave && textDocument.ParseState != DocumentParseState.NotParsed);
        }

        private void IncParserEnginePlugIn_OptionsChanged(OptionsChangedEventArgs e)
        {
            if (e.OptionsPages.Contains(typeof(OptParserSetup)))
                LoadSettings();
        }

        private void IncParserEnginePlugIn_ParserResumed()
        {
            // An incremental parse is attempted only when the last source update actually changed
            // something.
            if (SolriNex.Source._ChangesMadeOnLastUpdate)
                IncrementalParseIfNeeded(SolriNex.Documents.ActiveTextDocument); 
        }

        private void IncParserEnginePlugIn_TextChanged(TextChangedEventArgs e)
        {
            TextDocument textDocument = e.TextDocument;
            if (textDocument == null)
                return;

            // Documents must be disposed after they're closed
            if (textDocument.ParseState == DocumentParseState.Disposed)
                return;

            // The state is set before the mode checks, so in every mode IsTimeToParse measures
            // this document against ChangeIdleTime.
            UpdateDocumentParseState(textDocument, DocumentParseState.ApplyingTextChanges);

            if (Settings.ParsingMode == ParsingMode.None)
                return;

            if (Settings.ParsingMode != ParsingMode.Incremental)
                return;

            if (!IsSupportIncrementalParsing(textDocument))
                return;

            // Records the time of this edit before the change ranges are passed on.
            _IncrementalParser.TextChanged(); //Фиксируем новый момент времени изменения
            HandleTextChange(e);
        }

        private void IncParserEnginePlugIn_LineChangesCommitted(EnvDTE.TextPoint startPoint, EnvDTE.TextPoint endPoint, LineChangedHints hint)
        {
            // The handler works on the active document and does not read the committed start and
            // end points.
            TextDocument textDocument = SolriNex.Documents.ActiveTextDocument;
            if (textDocument == null)
                return;

            if (textDocument.ParseState == DocumentParseState.Disposed)
                return;

            // Unsupported languages and header files are marked Stale and fully parsed at once,
            // whatever the parsing mode.
            if (!IsSupportIncrementalParsing(textDocument))
            {
                textDocument.ParseState = DocumentParseState.Stale;
                ForceFullParsing(textDocument);
                return;
            }

            // Promoting ApplyingTextChanges to Stale switches the idle threshold to
            // LineChangeCommitIdleTime.
            if (textDocument.ParseState == DocumentParseState.ApplyingTextChanges)
                UpdateActiveDocumentParseState(DocumentParseState.Stale);

            if ((Settings.ParsingMode == ParsingMode.Incremental)
                && (textDocument.ParseState == DocumentParseState.Stale))
            {
                IncrementalParseIfNeeded(textDocument);
            }
        }

        private void IncParserEnginePlugIn_EditorValidateClipRegion(EditorValidateClipRegionEventArgs ea)
        {
            // No full parse is started while the source is in the middle of an update.
            if (SolriNex.Source.IsUpdating)
                return;

            // In Full mode a stale document is fully parsed before its clip region is validated.
            if (Settings.ParsingMode == ParsingMode.Full
                && ea.TextDocument.ParseState == DocumentParseState.Stale)
            {
                ForceFullParsing(ea.TextDocument);
            }
        }

        private void IncParserEnginePlugIn_EditorIdle(EditorIdleEventArgs ea)
        {
            if (Settings.ParsingMode == ParsingMode.None)
                return;

            TextDocument textDocument = SolriNex.Documents.ActiveTextDocument;
            if (textDocument == null)
                return;

            // A document that is untracked or already parsed needs no idle-time work.
            if (textDocument.ParseState == DocumentParseState.NotParsed
                || textDocument.ParseState == DocumentParseState.Parsed)
                return;

            TriggerParseIfNeeded(ea.MillisecondsIdle);

            // Change parser from Full to Incremental if the user is typing a lot OR
            // Change parser from Incremetal to Full if the user has stopped typing
            if (Settings.AutomaticParsingMode)
            {
                // With no document argument the mode is chosen from the current state of the
                // settings, for example switching between Full and Incremental as typing activity
                // changes.
                Settings.AutoSelectParsingMode();
                UpdateParsingMode();
            }
        }

        /// <summary>
        /// Returns true only when the document exists, its language extension supports incremental
        /// parsing, and it has a source file node that is not a header file.
        /// </summary>
        private bool IsSupportIncrementalParsing(TextDocument document)
        {
            if (document == null)
                return false;

            // Don't use the incremental parser to process document that don't support it
            if (document.LanguageExtension == null || !document.LanguageExtension.SupportsIncrementalParsing)
                return false;

            // Don't use the incremental parser to update C++ header files
            DevExpress.SolriNex.StructuralParser.SourceFile sourceFile = document.FileNode;
			if (sourceFile == null || sourceFile.IsHeaderFile)
				return false;

            return true;
        }

        private void HandleTextChange(TextChangedEventArgs e)
        {
            HandleTextChange(_IncrementalParser, e);
        }

        /// <summary>
        /// A Replace is passed as its deletion followed by its insertion, in that order. Any other
        /// change type is ignored.
        /// </summary>
        private void HandleTextChange(IncrementalParser incParser, TextChangedEventArgs e)
        {
            // the incremental parser should recieve deletions seperately for now
            switch (e.ChangeType)
            {
                case TextChangeType.Deletion:
                    incParser.HandleDeletion(e.TextDocument, e.Deletion);
                    break;
                case TextChangeType.Insertion:
                    incParser.HandleInsertion(e.TextDocument, e.Insertion);
                    break;
                case TextChangeType.Replace:
                    incParser.HandleDeletion(e.TextDocument, e.Deletion);
                    incParser.HandleInsertion(e.TextDocument, e.Insertion);
                    break;
            }
        }

        private bool ShouldSuppressParseForTemplateExpansion()
        {
            return SolriNex.Templates.SuppressParsingForTemplateExpansion;
        }

        /// <summary>
        /// In Incremental mode a Disposed document is marked Stale and fully reparsed; any other
        /// state goes through the incremental guards. Full mode always reparses fully, and None
        /// does nothing.
        /// </summary>
        public void ParseDocument(TextDocument document)
        {
            if (document == null)
                return;

            if (Settings.ParsingMode == ParsingMode.Incremental)
            {
                if (document.ParseState == DocumentParseState.Disposed)
                {
                    UpdateDocumentParseState(document, DocumentParseState.Stale);
                    ForceFullParsing(document);
                }
                else
                    ForceIncrementalParsing(document);
            }
            else if (Settings.ParsingMode == ParsingMode.Full)
                ForceFullParsing(document);
        }

        private void TriggerParseIfNeeded(int idleTime)
        {
            // This check is repeated inside TriggerFullParse and TriggerIncrementalParse against
            // the state at that moment.
            if (!IsTimeToParse(idleTime))
                return;

            if (ShouldSuppressParseForTemplateExpansion())
                return;

            if (Settings.ParsingMode == ParsingMode.Incremental)
            {
                TextDocument document = SolriNex.Documents.ActiveTextDocument;
                if (document == null)
                    return;

                if (document.ParseState == DocumentParseState.Disposed)
                {
                    UpdateDocumentParseState(document, DocumentParseState.Stale);
                    TriggerFullParse(idleTime);
                }
                else
                    TriggerIncrementalParse(idleTime);
            }
            else if (Settings.ParsingMode == ParsingMode.Full)
                TriggerFullParse(idleTime);
        }

        /// <summary>
        /// Compares idle milliseconds with a threshold chosen by state, using a strict
        /// greater-than. For example, with LineChangeCommitIdleTime at 500, a Stale document
        /// qualifies at 600 ms but not at 500 ms. Every state other than Stale or
        /// ApplyingTextChanges returns false.
        /// </summary>
        private bool IsTimeToParse(int idleTime)
        {
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if (document == null)
                return false;

            bool isIdleTime = false;
            switch (document.ParseState)
            {
                case DocumentParseState.Stale:
                    if (idleTime > Settings.LineChangeCommitIdleTime) isIdleTime = true;
                    break;
                case DocumentParseState.ApplyingTextChanges:
                    if (idleTime > Settings.ChangeIdleTime) isIdleTime = true;
                    break;
            }
            return isIdleTime;
        }

        private void TriggerFullParse(int idleTime)
        {
            if (IsTimeToParse(idleTime))
                ForceFullParsing(SolriNex.Documents.ActiveTextDocument);
        }

        /// <summary>
        /// ParsingSuspended is cleared only while FullParse runs and is set back to true afterwards
        /// only if it was true before.
        /// </summary>
        private void ForceFullParsing(TextDocument document)
        {
            if (document == null)
                return;

            // Parsing can be triggered from the script tester which won't enable us to re-enable it
            bool wasParsingEnabled = SolriNex.Source.ParsingSuspended;

            try
            {
                SolriNex.Source.ParsingSuspended = false;

                // The incremental data for the document is dropped only after FullParse returns
                // without throwing.
                document.FullParse();

                // Clean up incremental parser since standard nodes have been replaced
                _IncrementalParser.RemoveDocument(document);
            }
            finally
            {
                // Resume parsing in the background (even if we get an exception)
                if (wasParsingEnabled)
                    SolriNex.Source.ParsingSuspended = true;
            }
        }

        private void ForceIncrementalParsing(TextDocument document)
        {
            IncrementalParseIfNeeded(document);
        }

        private void TriggerIncrementalParse(int idleTime)
        {
            if (IsTimeToParse(idleTime))
                ForceIncrementalParsing(SolriNex.Documents.ActiveTextDocument);
        }

        /// <summary>
        /// ParseState becomes Parsed only when IncrementalParser.Parse returns normally. The idle
        /// timer is resumed even if Parse throws.
        /// </summary>
        private void IncrementalParse(TextDocument document)
        {
            try
            {
                // shutting down the idle timer allows us to keep the 
                // current document CU while we are parsing
                SolriNex.DisableIdleTimer();

                _IncrementalParser.Parse(document);
                document.ParseState = DocumentParseState.Parsed;
            }
            finally
            {
                SolriNex.ResumeIdleTimer();
            }
        }

        private void IncrementalParseIfNeeded(TextDocument document)
        {
            // The guards run in this order: mode, active text expansion or linked-identifier
            // change, template suppression, disposed document, and then the NotParsed and Parsed
            // states.
            if (Settings.ParsingMode != ParsingMode.Incremental)
                return;

            // TextExpansions need their SimpleStatements cleared before
            // parsing can occur on the affected scope
            if (SolriNex.TextExpansions.IsExpanding || SolriNex.LinkedIdentifiers.Changing)
                return;

            if (ShouldSuppressParseForTemplateExpansion())
                return;

            // Do nothing if there is no document
            if (document == null || document.IsDisposed || document.IsDisposing)
                return;

            // Only parse documents that we are already tracking
            if (document.ParseState == DocumentParseState.NotParsed)
                return;

            // An already parsed document is left as it is, so repeated triggers do no extra work.
            if (document.ParseState == DocumentParseState.Parsed)
                return;

            // Reaching this point means the state is Stale, ApplyingTextChanges or another
            // non-final state.
            if (IsSupportIncrementalParsing(document))
                IncrementalParse(document);
            else
                // if we don't support incremental parsing, rever to full parsing
                ForceFullParsing(document);
        }

        private void FullParse(Document document)
        {
            bool forceIt = false;
            FullParse(document, forceIt);
        }

        /// <summary>
        /// forceIt chooses FullParse over ParseIfNeeded. Unlike ForceFullParsing, the earlier
        /// ParsingSuspended value is restored exactly, whether it was true or false. Documents that
        /// are not text documents are ignored.
        /// </summary>
        private void FullParse(Document document, bool forceIt)
        {
            if (document is TextDocument)
            {
                TextDocument textDocument = (TextDocument)document;

                // Parsing can be triggered from the script tester which won't enable us to re-enable it
                bool wasParsingDisabled = SolriNex.Source.ParsingSuspended;

                try
                {
                    SolriNex.Source.ParsingSuspended = false;
                    if (forceIt)
                        textDocument.FullParse();
                    else
                        textDocument.ParseIfNeeded();
                }
                finally
                {
                    // Resume parsing in the background (even if we get an exception)
                    SolriNex.Source.ParsingSuspended = wasParsingDisabled;
                }
            }
        }

        private void FullParseIfNeeded(Document document)
        {
            if (ShouldSuppressParseForTemplateExpansion())
                return;

            if (Settings.ParsingMode == ParsingMode.Incremental)
                FullParse(document);
        }

        /// <summary>
        /// Insertion returns the inserted range. Deletion and Replace both return the deleted
        /// range.
        /// </summary>
        private DevExpress.SolriNex.StructuralParser.SourceRange GetTextChangeRange(TextChangedEventArgs e)
        {
            if (e.ChangeType == TextChangeType.Insertion)
                return e.Insertion;
            else
                return e.Deletion;
        }

        private void ResetSoureUpdateCounterIfNeeded()
        {
            if (SolriNex.Source.IsUpdating)
                SolriNex.Source.ResetSourceUpdate();
        }

        private void LoadSettings()
        {
            // The storage object is disposed once the settings have been read.
            using (DevExpress.SolriNex.Core.DecoupledStorage storage = OptParserSetup.Storage)
              Settings.Load(storage);

            // After loading, automatic mode is applied first, then the suspension flag and
            // postponed block parsing are updated to match.
            if (Settings.AutomaticParsingMode)
                Settings.AutoSelectParsingMode();

            UpdateParsingMode();
            SolriNex.Source.UsePostponedParsing = Settings.ParseCodeBlocksOnDemand;
        }

        /// <summary>
        /// The pending source-update counter is reset first. For example, Incremental or None sets
        /// ParsingSuspended to true, while Full sets it to false.
        /// </summary>
        private void UpdateParsingMode()
        {
            ResetSoureUpdateCounterIfNeeded();

            if (Settings.ParsingMode == ParsingMode.Incremental ||
                Settings.ParsingMode == ParsingMode.None)
                SolriNex.Source.ParsingSuspended = true;
            else
                SolriNex.Source.ParsingSuspended = false;
        }

        private void UpdateActiveDocumentParseState(DocumentParseState state)
        {
            UpdateDocumentParseState(SolriNex.Documents.ActiveTextDocument, state);
        }

        /// <summary>
        /// Does nothing for a null document, which covers the case where there is no active
        /// document.
        /// </summary>
        private void UpdateDocumentParseState(TextDocument document, DocumentParseState state)
        {
            if (document == null)
                return;

            document.ParseState = state;
        }

        /// <summary>
        /// _Settings is assigned before LoadSettings runs, so when LoadSettings reads Settings
        /// again it finds the field set and does not recurse.
        /// </summary>
        private ParserSettings Settings
        {
            get
            {
                if (_Settings == null)
                {
                    _Settings = new ParserSettings();
                    LoadSettings();
                }
                return _Settings;
            }
        }

        private const string STR_InitializeComponent = "InitializeComponent";
        private const int INT_MaxLinesCountOnPaste = 250;

        private const long INT_MinTicksBetweenTextChanges = 250000;
        private const int INT_MaxFastChangesBeforeCache = 2;
        private const int INT_MaxFastChangesThreshold = 200;
        private const int INT_TextChangeEventSampleLength = 4;
        private const double DBL_TextChangeMeanTimeThreshold = 0.01;

        private IncrementalParser _IncrementalParser;
        private ParserSettings _Settings;

        /// <summary>
        /// Flips a flag on the IncrementalParser type, so it applies to every parser instance, not
        /// only this plug-in's one.
        /// </summary>
        private void actToggleTesting_Execute(ExecuteEventArgs ea)
        {
            IncrementalParser.Testing = !IncrementalParser.Testing;
        }
    }
}
