using System;
using System.ComponentModel;
using System.Drawing;

namespace DX_CoreActions
{
	public class CoreActionsPlugIn : DevExpress.SolriNex.PlugInCore.StandardPlugIn
	{
		private DevExpress.SolriNex.Core.Action actTextReplacerAcceptAll;
		private DevExpress.SolriNex.Core.Action actTextReplacerAccept;
		private DevExpress.SolriNex.Core.Action actTextReplacerShowNext;
		private DevExpress.SolriNex.Core.Action actTextReplacerStop;
		private DevExpress.SolriNex.Core.Action actTextReplacerShowPrevious;
		private DevExpress.SolriNex.Extensions.ContextProvider ctxReplacerIsActive;
		private DevExpress.SolriNex.Core.Action actTextReplacerSuspend;
		private DevExpress.SolriNex.Core.Action actClearProjectCache;
		private DevExpress.SolriNex.Extensions.DynamicListProvider dlpCoreLists;
		#region initialize & finalize
		public CoreActionsPlugIn()
		{
			InitializeComponent();
		}
		public override void InitializePlugIn ()
		{
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion initialize & finalize
		#region component designer generated code
		/// <summary>
		/// Required by the IDE to store designer information.
		/// </summary>
		private IContainer components = null;
		/// <summary>
		/// Required method for collecting designer information. (Do not edit.)
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CoreActionsPlugIn));
			actTextReplacerAcceptAll = new DevExpress.SolriNex.Core.Action(components);
			actTextReplacerAccept = new DevExpress.SolriNex.Core.Action(components);
			actTextReplacerShowNext = new DevExpress.SolriNex.Core.Action(components);
			actTextReplacerStop = new DevExpress.SolriNex.Core.Action(components);
			DevExpress.SolriNex.Core.Parameter prmTextReplacerStopResult = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.IntegerParameterType());
			actTextReplacerShowPrevious = new DevExpress.SolriNex.Core.Action(components);
			ctxReplacerIsActive = new DevExpress.SolriNex.Extensions.ContextProvider(components);
			actTextReplacerSuspend = new DevExpress.SolriNex.Core.Action(components);
			actClearProjectCache = new DevExpress.SolriNex.Core.Action(components);
			dlpCoreLists = new DevExpress.SolriNex.Extensions.DynamicListProvider(components);
			((System.ComponentModel.ISupportInitialize)(actTextReplacerAcceptAll)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(actTextReplacerAccept)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(actTextReplacerShowNext)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(actTextReplacerStop)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(actTextReplacerShowPrevious)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(ctxReplacerIsActive)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(actTextReplacerSuspend)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(actClearProjectCache)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(dlpCoreLists)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actTextReplacerAcceptAll
			// 
			this.actTextReplacerAcceptAll.ActionName = "Text Replacer Accept All";
			this.actTextReplacerAcceptAll.ButtonText = "Text Replacer Accept All";
			this.actTextReplacerAcceptAll.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actTextReplacerAcceptAll.Description = "Accepts all replacer targets";
			this.actTextReplacerAcceptAll.Image = ((System.Drawing.Bitmap)(resources.GetObject("actTextReplacerAcceptAll.Image")));
			this.actTextReplacerAcceptAll.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.actTextReplacerAcceptAll.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actTextReplacerAcceptAll_Execute);
			this.actTextReplacerAcceptAll.UseFeatureUI = false;
			// 
			// actTextReplacerAccept
			// 
			this.actTextReplacerAccept.ActionName = "Text Replacer Accept";
			this.actTextReplacerAccept.ButtonText = "Text Replacer Accept";
			this.actTextReplacerAccept.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actTextReplacerAccept.Description = "Accept current target";
			this.actTextReplacerAccept.Image = ((System.Drawing.Bitmap)(resources.GetObject("actTextReplacerAccept.Image")));
			this.actTextReplacerAccept.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actTextReplacerAccept.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actTextReplacerAccept_Execute);
			this.actTextReplacerAccept.UseFeatureUI = false;
			// 
			// actTextReplacerShowNext
			// 
			this.actTextReplacerShowNext.ActionName = "Text Replacer Show Next";
			this.actTextReplacerShowNext.ButtonText = "Text Replacer Show Next";
			this.actTextReplacerShowNext.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actTextReplacerShowNext.Description = "Shows next selector replacer";
			this.actTextReplacerShowNext.Image = ((System.Drawing.Bitmap)(resources.GetObject("actTextReplacerShowNext.Image")));
			this.actTextReplacerShowNext.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actTextReplacerShowNext.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actTextReplacerShowNext_Execute);
			this.actTextReplacerShowNext.UseFeatureUI = false;
			// 
			// actTextReplacerStop
			// 
			this.actTextReplacerStop.ActionName = "Text Replacer Stop";
			this.actTextReplacerStop.ButtonText = "Text Replacer Stop";
			this.actTextReplacerStop.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actTextReplacerStop.Description = "Stops text replacer";
			this.actTextReplacerStop.Image = ((System.Drawing.Bitmap)(resources.GetObject("actTextReplacerStop.Image")));
			this.actTextReplacerStop.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			prmTextReplacerStopResult.DefaultValue = 0;
			prmTextReplacerStopResult.Description = null;
			prmTextReplacerStopResult.Name = null;
			prmTextReplacerStopResult.Optional = false;
			this.actTextReplacerStop.Parameters.Add(prmTextReplacerStopResult);
			this.actTextReplacerStop.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actTextReplacerStop_Execute);
			this.actTextReplacerStop.UseFeatureUI = false;
			// 
			// actTextReplacerShowPrevious
			// 
			this.actTextReplacerShowPrevious.ActionName = "Text Replacer Show Previous";
			this.actTextReplacerShowPrevious.ButtonText = "Text Replacer Show Previous";
			this.actTextReplacerShowPrevious.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actTextReplacerShowPrevious.Description = "Shows previous replacer target";
			this.actTextReplacerShowPrevious.Image = ((System.Drawing.Bitmap)(resources.GetObject("actTextReplacerShowPrevious.Image")));
			this.actTextReplacerShowPrevious.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actTextReplacerShowPrevious.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actTextReplacerShowPrevious_Execute);
			this.actTextReplacerShowPrevious.UseFeatureUI = false;
			// 
			// ctxReplacerIsActive
			// 
			this.ctxReplacerIsActive.Description = "Satisfied when text replacer is active.";
			this.ctxReplacerIsActive.ProviderName = "System\\Text Replacer Is Active";
			this.ctxReplacerIsActive.Register = true;
			this.ctxReplacerIsActive.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxReplacerIsActive_ContextSatisfied);
			// 
			// actTextReplacerSuspend
			// 
			this.actTextReplacerSuspend.ActionName = "Text Replacer Suspend";
			this.actTextReplacerSuspend.ButtonText = "Text Replacer Suspend";
			this.actTextReplacerSuspend.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actTextReplacerSuspend.Description = "Suspends text replacer";
			this.actTextReplacerSuspend.Image = ((System.Drawing.Bitmap)(resources.GetObject("actTextReplacerSuspend.Image")));
			this.actTextReplacerSuspend.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actTextReplacerSuspend.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actTextReplacerSuspend_Execute);
			this.actTextReplacerSuspend.UseFeatureUI = false;
			// 
			// actClearProjectCache
			// 
			this.actClearProjectCache.ActionName = "Clear Project Cache";
			this.actClearProjectCache.ButtonText = "Clear Project Cache";
			this.actClearProjectCache.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actClearProjectCache.Description = "Clears project cache";
			this.actClearProjectCache.Image = ((System.Drawing.Bitmap)(resources.GetObject("actClearProjectCache.Image")));
			this.actClearProjectCache.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actClearProjectCache.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actClearProjectCache_Execute);
			// 
			// dlpCoreLists
			// 
			this.dlpCoreLists.Description = "The dynamic lists of the Core\\Dynamic Lists options page.";
			this.dlpCoreLists.ProviderName = "Core Lists";
			this.dlpCoreLists.GetNamedLists += new DevExpress.SolriNex.Core.GetNamedListsEventHandler(this.dlpCoreLists_GetNamedLists);
			((System.ComponentModel.ISupportInitialize)(actTextReplacerAcceptAll)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actTextReplacerAccept)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actTextReplacerShowNext)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actTextReplacerStop)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actTextReplacerShowPrevious)).EndInit();
			((System.ComponentModel.ISupportInitialize)(ctxReplacerIsActive)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actTextReplacerSuspend)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actClearProjectCache)).EndInit();
			((System.ComponentModel.ISupportInitialize)(dlpCoreLists)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion Component Designer generated code
		/// <summary>
		/// The lists whose template variable is the name: the language's own, then those of every language.
		/// </summary>
		private void dlpCoreLists_GetNamedLists(DevExpress.SolriNex.Core.GetNamedDynamicListsEventArgs ea)
		{
			AddNamedLists(ea, ea.LanguageID);
			if (!String.IsNullOrEmpty(ea.LanguageID))
				AddNamedLists(ea, String.Empty);
		}
		private static void AddNamedLists(DevExpress.SolriNex.Core.GetNamedDynamicListsEventArgs ea, string languageID)
		{
			DevExpress.SolriNex.Core.DynamicListCollection lists = new DevExpress.SolriNex.Core.DynamicListCollection();
			using (DevExpress.SolriNex.Core.DecoupledStorage storage = new DevExpress.SolriNex.Core.DecoupledStorage("Core", "Dynamic Lists"))
			{
				storage.LanguageID = languageID;
				lists.Load(storage);
			}
			foreach (DevExpress.SolriNex.Core.DynamicList list in lists)
				if (list.TemplateVariable == ea.Name)
					ea.Lists.Add(list);
		}
		private void ctxReplacerIsActive_ContextSatisfied(DevExpress.SolriNex.Core.ContextSatisfiedEventArgs ea)
		{
			ea.Satisfied = TextSelectorIsActive;
		}
		private bool TextSelectorIsActive
		{
			get
			{
				return DevExpress.SolriNex.Core.SolriNex.CodeEditor != null
					&& DevExpress.SolriNex.Core.SolriNex.CodeEditor.ActiveSelector != null
					&& DevExpress.SolriNex.Core.SolriNex.CodeEditor.ActiveSelector.InSuspendState == false;
			}
		}
		private void actTextReplacerShowNext_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
		{
			if (TextSelectorIsActive)
				DevExpress.SolriNex.Core.SolriNex.CodeEditor.ActiveSelector.FocusNext();
		}
		private void actTextReplacerShowPrevious_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
		{
			if (TextSelectorIsActive)
				DevExpress.SolriNex.Core.SolriNex.CodeEditor.ActiveSelector.FocusPrevious();
		}
		private void actTextReplacerAccept_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
		{
			if (TextSelectorIsActive)
				DevExpress.SolriNex.Core.SolriNex.CodeEditor.ActiveSelector.Accept();
		}
		private void actTextReplacerAcceptAll_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
		{
			if (TextSelectorIsActive)
				DevExpress.SolriNex.Core.SolriNex.CodeEditor.ActiveSelector.AcceptAll();
		}
		private void actTextReplacerStop_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
		{
			if (TextSelectorIsActive)
				DevExpress.SolriNex.Core.SolriNex.CodeEditor.ActiveSelector.Cancel();
		}
		private void actTextReplacerSuspend_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
		{
			if (TextSelectorIsActive)
				DevExpress.SolriNex.Core.SolriNex.CodeEditor.ActiveSelector.Suspend();
		}
		private void actClearProjectCache_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea)
		{
			DevExpress.SolriNex.StructuralParser.SolutionElement solution = DevExpress.SolriNex.Core.SolriNex.Source.ActiveSolution;
			if (solution == null)
				return;
			solution.InvalidateResolvingCache();
		}
	}
}
