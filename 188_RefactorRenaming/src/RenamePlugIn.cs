/*
 * Hosts the rename refactorings in the editor through two providers: one for the plug-in's own
 * rename, and one that hands off to the Visual Studio rename command. Availability checks pick the
 * first applicable rename from a lazily built collection and store it in _BestRenameRefactoring.
 * The later apply, preview, paint and hide handlers all read that field, so a check must run
 * before them. A flag raised when the solution is parsed and cleared after it closes limits which
 * renames may be offered. Options are loaded once into a static and dropped whenever the plug-in's
 * options change.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using System;
using DevExpress.SolriNex.Common;
using DevExpress.Refactor.Core.Options;
using DevExpress.SolriNex.StructuralParser;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Refactor.Diagnostics;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_Renaming
{
	public partial class RenamePlugIn : StandardPlugIn
	{
		RefactoringProvider rpRename;
		ActionHint          actHntRename;
		BigHint             bigHntRename;
		private System.ComponentModel.IContainer components;
		RefactoringProvider rpVSRename;
		BaseRefactoringCollection _Refactorings;
		BaseRenameRefactoring _BestRenameRefactoring;
		/// <summary>
		/// True while the foreground paint handler is attached, which keeps ShowPreview from
		/// attaching it twice and HidePreview from detaching it when it is absent.
		/// </summary>
		bool _HandlingEditorPaint;
	    /// <summary>
	    /// Set when the solution is parsed and cleared after it closes; until then only active-file
	    /// renames can be offered.
	    /// </summary>
	    bool _CanStartRefactoring;
		private static RenameOptions _Options;
		public RenamePlugIn()
		{
			// REQUIRED for Designer support
			InitializeComponent();
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
		{
			rpRename.Description  = UI.Rename.Description;
			rpRename.DisplayName  = UI.Rename.Name;
			
			//Visual Studio 2005 rename
			rpVSRename.Image = SolriNex.Resources.VisualStudioIcon;
			rpVSRename.Description  = UI.Rename.Description + " " + UI.VisualStudioCSRefactoring.Description;
			
			actHntRename.Feature=SharedText.Refactoring;
			actHntRename.Text=UI.Rename.Name;
			bigHntRename.Feature=SharedText.Refactoring;
			bigHntRename.Text=rpRename.Description;
			bigHntRename.Title=UI.Rename.Name;
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();

			EventNexus.SolutionParsed += ehSolutionParsed;
		}

		public override void FinalizePlugIn()
		{
		    EventNexus.SolutionParsed -= ehSolutionParsed;
			base.FinalizePlugIn();
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenamePlugIn));
			rpRename = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			actHntRename = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			bigHntRename = new DevExpress.SolriNex.PlugInCore.BigHint(this.components);
			rpVSRename = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpRename)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntRename)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bigHntRename)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpVSRename)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpRename
			// 
			this.rpRename.ActionHintText = "";
			this.rpRename.AutoActivate = true;
			this.rpRename.AutoUndo = false;
			this.rpRename.Description = "$Renames the current element and updates references to it.";
			this.rpRename.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpRename.Image")));
			this.rpRename.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.rpRename.NeedsSelection = false;
			this.rpRename.ProviderName = "Rename";
			this.rpRename.Register = true;
			this.rpRename.SupportsAsyncMode = true;
			this.rpRename.LanguageSupported += rpRename_LanguageSupported;
			this.rpRename.Apply += rpRename_Apply;
			this.rpRename.HidePreview += rpRename_HidePreview;
			this.rpRename.CheckAvailability += rpRename_CheckAvailability;
			this.rpRename.PreparePreview += rpRename_ShowPreview;
			// 
			// actHntRename
			// 
			this.actHntRename.Color = System.Drawing.Color.Red;
			this.actHntRename.Feature = "$Refactoring";
			this.actHntRename.OptionsPath = null;
			this.actHntRename.ResetDisplayCountOnStartup = false;
			this.actHntRename.Text = "$Rename";
			// 
			// bigHntRename
			// 
			this.bigHntRename.Color = System.Drawing.Color.DarkGray;
			this.bigHntRename.Feature = "$Refactoring";
			this.bigHntRename.IsSingleton = true;
			this.bigHntRename.OptionsPath = null;
			this.bigHntRename.ResetDisplayCountOnStartup = false;
			this.bigHntRename.Text = "$Renames language elements and references to them.";
			this.bigHntRename.Title = "$Rename";
			this.bigHntRename.UserGuidePage = "";
			// 
			// rpVSRename
			// 
			this.rpVSRename.ActionHintText = "";
			this.rpVSRename.AutoActivate = true;
			this.rpVSRename.AutoUndo = false;
			this.rpVSRename.Description = "Renames the current element and updates references to it. This C# refactoring is" +
    " part of Visual Studio.";
			this.rpVSRename.DisplayName = "Rename";
			this.rpVSRename.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpVSRename.Image")));
			this.rpVSRename.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.rpVSRename.NeedsSelection = false;
			this.rpVSRename.ProviderName = "Rename (VS)";
			this.rpVSRename.Register = true;
			this.rpVSRename.SupportsAsyncMode = true;
			this.rpVSRename.LanguageSupported += rpVSRename_LanguageSupported;
			this.rpVSRename.Apply += rpVSRename_Apply;
			this.rpVSRename.HidePreview += rpRename_HidePreview;
			this.rpVSRename.CheckAvailability += rpVSRename_CheckAvailability;
			this.rpVSRename.PreparePreview += rpRename_ShowPreview;
			base.OptionsChanged += RenamePlugIn_OptionsChanged;
			base.AfterClosingSolution += RenamePlugIn_AfterClosingSolution;
			((System.ComponentModel.ISupportInitialize)(this.rpRename)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntRename)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bigHntRename)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpVSRename)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		/// <summary>
		/// Called only from the Refactorings getter under its lock, so the list is built once per
		/// plug-in instance.
		/// </summary>
		void InitializeRefactorings()
		{
			_Refactorings = new BaseRefactoringCollection();

			_Refactorings.Add(new RenameAtgRuleRefactoring());

			_Refactorings.Add(new RenameLocalRefactoring());
			_Refactorings.Add(new RenameMethodRefactoring());
			_Refactorings.Add(new RenameFieldRefactoring());
			_Refactorings.Add(new RenamePropertyRefactoring());
			_Refactorings.Add(new RenameTypeParameterRefactoring());
			_Refactorings.Add(new RenameTypeRefactoring());
			_Refactorings.Add(new RenameAliasDeclarationRefactoring());
			_Refactorings.Add(new RenameNamespaceRefactoring());
			_Refactorings.Add(new RenameEventRefactoring());
			_Refactorings.Add(new RenameEnumElementRefactoring());
			_Refactorings.Add(new RenameMacroRefactoring());
		}

		bool IsActiveFileOnly(BaseRenameRefactoring refactoring)
		{
			if (refactoring == null)
				return false;
			return refactoring is RenameLocalRefactoring;
		}

        /// <summary>
        /// Picks the best rename for the caret and fills the hint and menu text from it. For
        /// example, before the solution is parsed a method rename is found but reported
        /// NotAvailable, while a local rename is still Available because it needs only the active
        /// file. The stored pick is replaced on every check, including with null when nothing
        /// applies.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, bool isCSRename)
	    {
			bool refactoringStarted = _CanStartRefactoring;
			RefactoringAvailability result = RefactoringAvailability.NotAvailable;
			_BestRenameRefactoring = Refactorings.GetFirstAvailableRefactoring(new RefactoringContext(ea)) as BaseRenameRefactoring;

			if (_BestRenameRefactoring != null)
			{
				result = RefactoringAvailability.Available;
				if (!refactoringStarted)
					refactoringStarted = IsActiveFileOnly(_BestRenameRefactoring);

				string description = _BestRenameRefactoring.Description;
				// The Visual Studio provider appends its own text to the shared description.
				if (isCSRename)
				{
					description += UI.VisualStudioCSRefactoring.Description;
				}
				ea.HintText = description;
				ea.HintCaption = _BestRenameRefactoring.Caption;
				ea.MenuCaption = _BestRenameRefactoring.Caption;
			}

			if (refactoringStarted == false)
				return RefactoringAvailability.NotAvailable;
			else
				return result;
	    }

		/// <summary>
		/// Created and loaded from storage on first access; OptionsChanged clears it so the next
		/// access rereads storage.
		/// </summary>
		public static RenameOptions Options
		{
			get
			{
				if( _Options == null )
				{
					_Options = new RenameOptions();
					_Options.Load( OptRename.Storage );
				}
				return _Options;
			}
		}

		void rpRename_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			RefactoringContext context = new RefactoringContext(ea);

			// Uses the rename chosen by the last availability check rather than recomputing it
			// from this context.
			BaseRenameRefactoring refactoring = _BestRenameRefactoring;
			if (refactoring == null)
			{
				Log.SendError("Could not determine the best \"rename\" refactoring for the current location.");
				return;
			}

			if (!refactoring.Execute(context))
				return;

			// When the refactoring handed off to the Visual Studio rename, the hint is left as it
			// was.
			if (refactoring.VS05RenameInvoked)
				return;

			bigHntRename.Title = refactoring.Name;
			bigHntRename.Text = refactoring.Description;

			SourceRange rng = GetRangeToStick(context.CodeActive);
		}

		/// <summary>
		/// The name of the element that the rename starts from, where its hint belongs.
		/// </summary>
		SourceRange GetRangeToStick(LanguageElement element)
		{
			if (element == null)
				return SourceRange.Empty;
			return element.NameRange;
		}

		void rpRename_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Availability = GetAvailability(ea, false);
		}

		void rpRename_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = false;
			// The language must pass the product check for this provider and also be accepted by
			// at least one rename in the collection.
			if (!ProductManager.IsLanguageSupported(rpRename.ProviderName, ea.LanguageID))
				return;
			foreach(BaseRefactoring refactoring in Refactorings)
			{
				if (refactoring.LanguageSupported(ea.LanguageID))
				{
					ea.Handled = true;				
					return;
				}
			}
			ea.Handled = false;
		}

		BaseRefactoringCollection Refactorings
		{
			get
			{
				// The smart tag thread asks for them while the user's menu may: one fills the collection.
				lock (this)
					if (_Refactorings == null)
						InitializeRefactorings();
				return _Refactorings;
			}
		}

		void rpRename_ShowPreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			if (_BestRenameRefactoring == null)  return;

			bool needsUpdate;
			_BestRenameRefactoring.DoPrepareForPreview(ea, out needsUpdate);
			// The paint handler is attached only when the preview asks for repainting, and only
			// once until HidePreview detaches it.
			if (needsUpdate && !_HandlingEditorPaint) {
				EditorPaintForeground += RenamePlugIn_EditorPaintForeground;
				_HandlingEditorPaint = true;
			}
		}

		void rpRename_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			// Detaching happens before the null check, so the handler is removed even when no
			// rename was chosen.
			if (_HandlingEditorPaint) 
			{
				EditorPaintForeground -= RenamePlugIn_EditorPaintForeground;
				_HandlingEditorPaint = false;
			}
			if (_BestRenameRefactoring == null)  return;
			_BestRenameRefactoring.DoHidePreview(ea);
		}

		void RenamePlugIn_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if (_BestRenameRefactoring == null)  return;
			_BestRenameRefactoring.DoPaintPreview(ea);
		}

		void RenamePlugIn_AfterClosingSolution()
		{
			_CanStartRefactoring = false;
		}

        void ehSolutionParsed(object sender, EventArgs e)
        {
            _CanStartRefactoring = true;
        }

		private void RenamePlugIn_OptionsChanged(OptionsChangedEventArgs ea )
		{
            _Options = null;
        }

		void rpVSRename_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			VSRefactorRename command = new VSRefactorRename();
			// When the Visual Studio command is unavailable, this handler leaves Availability
			// unset.
			if (!command.IsAvailable())
				return;

			ea.Availability = GetAvailability(ea, true);
		}

		void rpVSRename_Apply(object sender, ApplyContentEventArgs ea)
		{
			VSRefactorRename command = new VSRefactorRename();
			command.Execute();
		}

		void rpVSRename_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// Depends only on the product check, not on which renames the collection supports.
			ea.Handled = ProductManager.IsLanguageSupported(rpVSRename.ProviderName, ea.LanguageID); 
		}
	}
	
}
