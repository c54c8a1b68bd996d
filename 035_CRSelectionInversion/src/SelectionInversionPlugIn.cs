/*
 * Plugs regex-based line rewriting into the SolriNex editor through a SelectionInversion
 * extension, a menu action, a code provider and a context provider, using rules loaded per
 * language from OptSelectionInversion storage. To invert, each registered SelectionInversion
 * extension rewrites its own copy of the document's lines. The extension that handled the most
 * lines wins, and its lines replace the whole-line selection inside one undo unit. Rules are
 * reloaded at startup, when the document language changes, and when this plug-in's options page
 * changes. The plug-in also provides an InvertBoolean string provider and a Delphi-to-C#
 * translation command.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.Core;
using System.Text.RegularExpressions;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.StructuralParser;

namespace CR_SelectionInversion
{
	public class SelectionInversionPlugIn : StandardPlugIn
	{
		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		// NOTE: The following procedure is required by the SolriNex Component Designer
		// It can be modified using the SolriNex Component Designer.  
		// Do not modify it using the code editor.
		private DevExpress.SolriNex.Core.Action cmdSelectionInvert;
		private DevExpress.SolriNex.Core.Action cmdSelectionDelphiToCS;
		private DevExpress.SolriNex.PlugInCore.ActionHint actHntSelectionInversion;
		private DevExpress.SolriNex.Extensions.StringProvider strInvertBoolean;
		private DevExpress.SolriNex.Extensions.SelectionInversionExtension extSelectionInversion;

		// NOTE: The following procedure is required by the Component Designer
		// It can be modified using the Component Designer.  
		// Do not modify it using the code editor.
		private IContainer components = null;

		private DevExpress.SolriNex.Extensions.ContextProvider ctxSelectionInversionAvailable;

		// 1800673 [Selection Inversion] Add new refactoring to Invert Selection
		private DevExpress.SolriNex.Core.CodeProvider cpInvertSelection;

		/// <summary>
		/// Rules for the current document language. LoadInversions replaces them all, and
		/// extSelectionInversion_InvertSelection reads them.
		/// </summary>
		private SelectionInversionCollection _Inversions = new SelectionInversionCollection();

		/// <summary>
		/// Creates the components, sets their names and texts, and hooks each event to a handler
		/// below. All BeginInit calls run before the property setup and all EndInit calls after it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectionInversionPlugIn));
			DevExpress.SolriNex.Core.Parameter parameter1 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			this.extSelectionInversion = new DevExpress.SolriNex.Extensions.SelectionInversionExtension(this.components);
			this.cmdSelectionInvert = new DevExpress.SolriNex.Core.Action(this.components);
			this.cmdSelectionDelphiToCS = new DevExpress.SolriNex.Core.Action(this.components);
			this.actHntSelectionInversion = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			this.strInvertBoolean = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.ctxSelectionInversionAvailable = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
			this.cpInvertSelection = new DevExpress.SolriNex.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.extSelectionInversion)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdSelectionInvert)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdSelectionDelphiToCS)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntSelectionInversion)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strInvertBoolean)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxSelectionInversionAvailable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpInvertSelection)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// extSelectionInversion
			// 
			this.extSelectionInversion.Description = "";
			this.extSelectionInversion.ExtensionName = "RegEx Inversions";
			this.extSelectionInversion.Register = true;
			this.extSelectionInversion.InvertSelection += new DevExpress.SolriNex.Extensions.SelectionInversionEventHandler(this.extSelectionInversion_InvertSelection);
			// 
			// cmdSelectionInvert
			// 
			this.cmdSelectionInvert.ActionName = "SelectionInvert";
			this.cmdSelectionInvert.ButtonText = "Invert Selection";
			this.cmdSelectionInvert.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.cmdSelectionInvert.Description = resources.GetString("cmdSelectionInvert.Description");
			this.cmdSelectionInvert.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdSelectionInvert.Image")));
			this.cmdSelectionInvert.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.cmdSelectionInvert.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdSelectionInvert_Execute);
			this.cmdSelectionInvert.CheckAvailability += new DevExpress.SolriNex.Core.CheckActionAvailabilityEventHandler(this.cmdSelectionInvert_CheckAvailability);
			this.cmdSelectionInvert.UseFeatureUI = false;
			// 
			// cmdSelectionDelphiToCS
			// 
			this.cmdSelectionDelphiToCS.ActionName = "TranslateSelectionFromDelphiToCS";
			this.cmdSelectionDelphiToCS.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.cmdSelectionDelphiToCS.Description = "Translate the selection from Delphi to C# syntax";
			this.cmdSelectionDelphiToCS.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdSelectionDelphiToCS.Image")));
			this.cmdSelectionDelphiToCS.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.cmdSelectionDelphiToCS.RegisterInCR = false;
			this.cmdSelectionDelphiToCS.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdFlipDelphiSelectionCS_Execute);
			// 
			// actHntSelectionInversion
			// 
			this.actHntSelectionInversion.Color = System.Drawing.Color.Black;
			this.actHntSelectionInversion.Distance = 80;
			this.actHntSelectionInversion.Feature = "Refactoring";
			this.actHntSelectionInversion.OptionsPath = null;
			this.actHntSelectionInversion.ResetDisplayCountOnStartup = false;
			this.actHntSelectionInversion.Text = "Selection Inversion";
			// 
			// strInvertBoolean
			// 
			this.strInvertBoolean.Description = "Returns the logical opposite of the specified boolean constant (passed as a para" +
				"meter to this StringProvider). So \"true\" becomes \"false\", and \"False\" becomes " +
				"\"True\".";
			parameter1.DefaultValue = "";
			parameter1.Description = "The boolean value to invert. One of \"true\", \"True\", \"false\", or \"False\".";
			parameter1.Name = "BooleanText";
			parameter1.Optional = false;
			this.strInvertBoolean.Parameters.Add(parameter1);
			this.strInvertBoolean.ProviderName = "InvertBoolean";
			this.strInvertBoolean.Register = true;
			this.strInvertBoolean.GetString += new DevExpress.SolriNex.Core.GetStringEventHandler(this.strInvertBoolean_GetString);
			// 
			// ctxSelectionInversionAvailable
			// 
			this.ctxSelectionInversionAvailable.Description = "";
			this.ctxSelectionInversionAvailable.ProviderName = "System\\Selection Inversion Available";
			this.ctxSelectionInversionAvailable.Register = true;
			this.ctxSelectionInversionAvailable.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxSelectionInversionAvailable_ContextSatisfied);
			// 
			// cpInvertSelection
			// 
			this.cpInvertSelection.ActionHintText = "Invert Selection";
			this.cpInvertSelection.AutoActivate = true;
			this.cpInvertSelection.AutoUndo = false;
			this.cpInvertSelection.Description = resources.GetString("cpInvertSelection.Description");
			this.cpInvertSelection.ProviderName = "Invert Selection";
			this.cpInvertSelection.Register = true;
			this.cpInvertSelection.SupportsAsyncMode = false;
			this.cpInvertSelection.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpInvertSelection_Apply);
			this.cpInvertSelection.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpInvertSelection_CheckAvailability);
			// 
			// SelectionHandlingPlugIn events
			// 
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.SelectionHandlingPlugIn_OptionsChanged);
			this.DocumentLanguageChanged += new DevExpress.SolriNex.Core.DocumentLanguageChangedHandler(this.SelectionHandlingPlugIn_DocumentLanguageChanged);
			((System.ComponentModel.ISupportInitialize)(this.extSelectionInversion)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdSelectionInvert)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdSelectionDelphiToCS)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntSelectionInversion)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strInvertBoolean)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxSelectionInversionAvailable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpInvertSelection)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		
		public SelectionInversionPlugIn()
		{
			InitializeComponent();			
		}

		public override void InitializePlugIn()
		{			
			base.InitializePlugIn();

			// Loads rules for the active language so the first inversion request already has rules
			// to try.
			LoadInversions(SolriNex.Language.Active);
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		/// <summary>
		/// Returns the arguments of the extension that handled the most lines, or null if none handled any.
		/// </summary>
		/// <param name="document"></param>
		/// <returns></returns>
		private SelectionInversionEventArgs GetInversionArgs(TextDocument document)
		{
			if(document == null)
				return null;

			PlugInExtension[] lextensions = 
				SolriNex.PlugInExtensions["SelectionInversion"];

			if(lextensions == null || lextensions.Length <= 0)
				return null;

            SelectionInversionEventArgs bestArgs = null;
			int bestCount = 0;

			// Each extension gets fresh args built from the document. The test is strictly
			// greater-than, so a tie never displaces the earlier best. An extension handling no
			// lines is never chosen, which is why null means nothing is available.
			for(int i = 0; i < lextensions.Length; i ++)
			{
                SelectionInversionEventArgs args = new SelectionInversionEventArgs(document);
				((SelectionInversionExtension)lextensions[i]).OnInvertSelectionEvent(args);

				if(args.Result.HandledCount <= 0)
					continue;

				int Count = args.Result.HandledCount;
                if (Count > bestCount)
                {
                    bestCount = Count;
                    bestArgs = args;
                }		
			}

            return bestArgs;
		}

		private bool IsSelectionInversionAvailable()
		{
			// Runs every extension over the active document on each call; inversion is available
			// when some extension handled at least one line.
			return (GetInversionArgs(SolriNex.Documents.ActiveTextDocument) != null);			
		}

		private TextSelection InvertSelectionIfInverted(TextSelection selection)
		{
			if(selection == null)
				return null;

			// Only line numbers are compared: a selection made upward across lines is reselected
			// from its end to its start, while one reversed within a single line is left as is.
			// The editor's active selection is returned, not the object passed in.
			if(selection.Range.Start.Line > selection.Range.End.Line)
			{
				SolriNex.Selection.SelectRange(selection.Range.End.Line,
					selection.Range.End.Offset, selection.Range.Start.Line,
					selection.Range.Start.Offset);
			}
			
			return SolriNex.Selection.Active;
		}

		private void cmdFlipDelphiSelectionCS_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs e)
		{
			DelphiToCSHandler delphiToCSHandler = new DelphiToCSHandler();
			delphiToCSHandler.HandleDelphiToCS();
		}

		private void cmdSelectionInvert_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs e)
		{		
			ApplySelectionInvert(false);
		}

		private void extSelectionInversion_InvertSelection(object sender, SelectionInversionEventArgs e)
		{
			#region it's a bit sloppy way of doing this, ie, going through the collection each time but it works
			// Each rule runs on its own fresh copy and must handle more lines than the best so far
			// to win, so the first rule in Order wins a tie and e.Name names the winner. Example:
			// rules handling 2, 3 and 3 lines pick the second.
			SelectionInversionResultCollection bestResults = e.Result.Clone();

			for(int i = 0; i < _Inversions.Count; i ++)
			{
				// clone the results each time, because they are of type ref.
				SelectionInversionResultCollection currentResults = e.Result.Clone();

				GetInversionResult(_Inversions[i], currentResults);

				if(currentResults.HandledCount > bestResults.HandledCount)
				{
					bestResults = currentResults; 
					//find out which name this inversion is for if it is the best
					e.Name = _Inversions[i].Name;
				}
			}

			// If no rule handled a line, e.Result is left as it came.
			if(bestResults.HandledCount > 0)
				e.Result = bestResults;
			#endregion
		}

		private void SelectionHandlingPlugIn_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea)
		{
			LoadInversions(ea.NewLanguage);			
		}

		private void SelectionHandlingPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			// Reloads only when the changed pages include this plug-in's options page.
			if(ea.OptionsPages.Contains(typeof(OptSelectionInversion)))
			{
				LoadInversions(SolriNex.Language.Active);
			}
		}

		private void strInvertBoolean_GetString(DevExpress.SolriNex.Core.GetStringEventArgs e)
		{
            string lBool = e.Parameters["BooleanText"].ValueAsStr;
			
			// Matching is exact: only these four spellings flip, and anything else, such as "TRUE"
			// or "yes", is returned unchanged.
			switch (lBool)
			{
				case "true":
					e.Value = "false";
					break;
				
				case "false":
					e.Value = "true";
					break;
				
				case "True":
					e.Value = "False";
					break;
				
				case "False":
					e.Value = "True";
					break;

				default:
					e.Value = lBool;
					break;
			}
		}

		private void ApplySelectionInvert(bool applyFromCodeProvider)
		{			
			TextDocument lTextDoc;
			TextSelection lSelection;
			SelectionInversionEventArgs lArgs;
			// IsSelectionValid also fetches the winning extension's results into lArgs, which
			// supply the new text below.
			if (!IsSelectionValid(out lTextDoc, out lSelection, out lArgs))			
				return;

			//@ user can invert selection using code provider or menu bar command.
			//@ if code provider, we know that it is available, otherwise we need to check
			//@ for applicability.
            SelectionInversionFeature lSIF = null;

			// The code provider checks availability before it applies, so only the menu command
			// asks CanExecuteFeature.
			if(!applyFromCodeProvider)
			{
				// The options page string is the page's full name, a comma, then the winning
				// rule's name.
				lSIF = new SelectionInversionFeature(
					lArgs.Name, cmdSelectionInvert.Description,
					SolriNex.Options.GetFullName(typeof(OptSelectionInversion)) + "," + lArgs.Name);

				if(!SolriNex.Feature.CanExecuteFeature(lSIF))
					return;
			}
		
			// All edits below form one undo step, and the finally block commits it even if a step
			// throws.
			ParentUndoUnit lParent = SolriNex.UndoStack.OpenParentUnit("Selection inverted", true);
			try
			{
				StringBuilder lInvertedSelection = new StringBuilder();

				int i;
				// Lines are joined with CRLF and no trailing newline: results "a" and "b" give
				// "a\r\nb".
				for(i = 0; i < lArgs.Result.Count; i ++)
				{
					lInvertedSelection.Append(lArgs.Result[i].Line);						

					if(i < lArgs.Result.Count-1)
						lInvertedSelection.Append("\r\n");
				}				

				// The results are whole lines, so the selection is widened to whole lines before
				// deleting; otherwise partial text would remain beside the new lines.
				lSelection.ExtendToWholeLines();

				lSelection.Delete();
				
				SourceRange ldestRange = 
					SolriNex.TextExpansions.Insert(
						lInvertedSelection.ToString(),
						SolriNex.CodeStyle.FormatSelectionInversion);

				// Selects the inserted text so the rewritten lines stay highlighted.
				lTextDoc.SelectText(ldestRange);

				// 1793325 [REFACTOR] Selection Inversion Formatting Icon Repositions
				actHntSelectionInversion.PointToCaret();
			}
			finally
			{				
				if(lParent != null)
					SolriNex.UndoStack.CommitParentUnit(lParent, true);
			}			
		}

		/// <summary>
		/// Each step depends on the one before, and on failure false is returned with the outs
		/// holding whatever was set so far. Because it calls InvertSelectionIfInverted, even an
		/// availability check can reselect a reversed range.
		/// </summary>
		private bool IsSelectionValid(out TextDocument lTextDoc, out TextSelection lSelection,
            out SelectionInversionEventArgs lArgs)
		{
			lSelection = null;
			lArgs = null;

			lTextDoc = SolriNex.Documents.ActiveTextDocument;
			if (lTextDoc == null)
				return false;

			lSelection = lTextDoc.Selection;
			if (lSelection == null)
				return false;

			lSelection = InvertSelectionIfInverted(lSelection);
			if (lSelection == null)
				return false;

			lArgs = GetInversionArgs(lTextDoc);
			if (lArgs == null)
				return false;

			return true;
		}

		private void LoadInversions(string language)
		{
			// Setting LanguageID before Load picks that language's rule set; the storage is
			// disposed after reading.
			using (DecoupledStorage lstorage = OptSelectionInversion.Storage)
			{
				lstorage.LanguageID = language;
				_Inversions.Load(lstorage);
			}
		}

		/// <summary>
		/// Turns each single space into a numbered SolriNex alias. For example, "a b" splits into
		/// "a", " ", "b", and the space at index 1 becomes "%ws‡1%".
		/// </summary>
		private static string PreProcessRegEx(string regex)
		{
			// The capturing group makes Split keep each space as its own element, so the numbers
			// are split-array indexes: "a b c" gives spaces at 1 and 3, and "a  b" also gives 1
			// and 3 because an empty element separates the two spaces.
			string[] brokenBySpaces = Regex.Split(regex, "( )");
			
			StringBuilder lstr = new StringBuilder();
			for(int i = 0; i < brokenBySpaces.Length; i ++)
			{
                if (brokenBySpaces[i] == " ")
                {
                    lstr.Append(string.Format("%ws‡{0}%", i));
                }
				else
				{
					lstr.Append(brokenBySpaces[i]);
				}
			}

			return lstr.ToString();
		}

		private static string PreProcessMatch(string match)
		{
			return SolriNex.RegEx.ReplaceRegexAliases(PreProcessRegEx(match));						
		}

		private static string PreProcessReplace(string replace)
		{
			return SolriNex.RegEx.ReplaceRegexReplacement(PreProcessRegEx(replace));
		}

		internal static void GetInversionResult(SelectionInversion inversion, SelectionInversionResultCollection results)
		{
			// Anchoring with ^ and $ makes a rule apply only when it matches the entire line. The
			// Regex is built once per call and reused for every line.
			string lmatchReplaced = "^" + PreProcessMatch(inversion.MatchWith) + "$";
			string lreplaceReplaced = PreProcessReplace(inversion.ReplaceWith);

			Regex regex = new Regex(lmatchReplaced);

			//replace whitespaces replaced by internal matches with spaces
			for(int i = 0; i < results.Count; i ++)
			{
				// Lines already handled on this result set are skipped, so the first matching rule
				// for a line wins.
				if(results[i].Handled)
					continue;

				//store for effecienncy, could be like 50 as example, so pull out of loop
				string lline = results[i].Line;

				Match lmatch = regex.Match(lline);					

				if(!lmatch.Success)
					continue;

				// The replacement runs over the whole line; then every ${CRInternalwsN} token left
				// in the output becomes a single space.
				results[i].Line = regex.Replace(lline, lreplaceReplaced);

				results[i].Line = Regex.Replace(results[i].Line, @"\${CRInternalws(\d*)}", " ");
				results[i].Handled = true;
			}
		}

		private void ctxSelectionInversionAvailable_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			ea.Satisfied = IsSelectionInversionAvailable();
		}

		// 1800673 [Selection Inversion] Add new refactoring to Invert Selection
		private void cpInvertSelection_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{			
			// do a little early detection

			TextView lview = SolriNex.TextViews.Active;
			// Leaves ea.Available untouched when there is no view, no selection or an empty
			// selection, before any extension is run.
			if(lview == null || lview.Selection == null)
				return;

			// There's no selection
			if(lview.Selection.Range.IsPoint)
				return;

			if(IsSelectionInversionAvailable())
				ea.Available = true;
		}

		private void cpInvertSelection_Apply(object sender, ApplyContentEventArgs ea)
		{
			// Passes true, so the feature check is skipped.
			ApplySelectionInvert(true);
		}

		private void cmdSelectionInvert_CheckAvailability(CheckActionAvailabilityEventArgs ea)
		{		
			TextDocument lTextDoc;
			TextSelection lSelection;
			SelectionInversionEventArgs lArgs;

			// The out values are dropped; only the true or false result sets availability.
			ea.Available = IsSelectionValid(out lTextDoc, out lSelection, out lArgs);
		}
	}
}
