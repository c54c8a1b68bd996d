/*
 * Adds an IDE action that regroups the members of the active type. The constructor builds the
 * filter tree: one region-wrapped visibility filter for each of five visibilities, each holding
 * comment-wrapped subfilters for methods, properties, interfaces and variables. On execution,
 * every member is routed into the tree, which queues deletion of each caught member. The tree's
 * generated text is then queued for insertion at the start of the type, all edits are applied as
 * one step, and the inserted lines are formatted.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Menus;
using System.Text;
using Action = DevExpress.SolriNex.Core.Action;

namespace CR_MemberOrg
{
	/// <summary>
	/// Provides members of a class with an order to declare themselves existence
	/// </summary>
	public class MemberOrgPlugIn : StandardPlugIn
	{
		#region fields

		private FilterCollection _Filters; // The filter tree
		#endregion
		#region construction

		public MemberOrgPlugIn()
		{
			// The InitializeComponent() call is needed to initialize the SolriNex onject infrastructure
			InitializeComponent();

			_Filters = new FilterCollection();
			AddMainVisibiltyGroup(MemberVisibility.Public);
			AddMainVisibiltyGroup(MemberVisibility.Protected);
			AddMainVisibiltyGroup(MemberVisibility.Internal);
			AddMainVisibiltyGroup(MemberVisibility.ProtectedInternal);
			AddMainVisibiltyGroup(MemberVisibility.Private);
		}
		#endregion

		void AddSubFilter(VisibilityFilter newFilter, 
			LanguageElementType elementType)
		{
			MemberTypeFilter mtFilter = new MemberTypeFilter(elementType);
			mtFilter.Wrapper = WrapperMode.Comment;
			newFilter.Add(mtFilter);
		}
		
		/// <summary>
		/// The order of these calls fixes the order of the regions in the output: public,
		/// protected, internal, protected internal, private.
		/// </summary>
		void AddMainVisibiltyGroup(MemberVisibility visibility)
		{
			VisibilityFilter vsFilter = new VisibilityFilter(visibility);
			vsFilter.Wrapper = WrapperMode.Region;
			
			AddSubFilter(vsFilter, LanguageElementType.Method);
			AddSubFilter(vsFilter, LanguageElementType.Property);
			AddSubFilter(vsFilter, LanguageElementType.Interface);
			AddSubFilter(vsFilter, LanguageElementType.Variable);

			_Filters.Add(vsFilter);
		}
		#region component designer generated code

		private Action actOrganizeMembers;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Builds IDE menus and toolbars
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = 
				new System.Resources.ResourceManager(typeof(MemberOrgPlugIn));
			this.actOrganizeMembers = new Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actOrganizeMembers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actOrganizeMembers
			//
			this.actOrganizeMembers.ActionName = "Organize Members";
			this.actOrganizeMembers.CommonMenu = VsCommonBar.None;
			this.actOrganizeMembers.Description = "Organizes and sorts the members of the active type.";
			this.actOrganizeMembers.Image = ((System.Drawing.Bitmap)(resources.GetObject("actOrganizeMembers.Image")));
			this.actOrganizeMembers.ImageBackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(254)), ((System.Byte)(0)));
			this.actOrganizeMembers.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actOrganizeMembers_Execute);
			((System.ComponentModel.ISupportInitialize)(this.actOrganizeMembers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		#region usercode
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		

		/// <summary>
		/// Returns true for members that must not be routed into the tree: null entries and the
		/// later variables of a declaration list.
		/// </summary>
		private bool ShouldSkipMember(Member member)
		{
			if(member == null)
				return true;
			
			if(member is Variable)
			{
				Variable vari = (Variable)member;
				
				// skip all defined variables except the first one in a declaration list
				if(vari.IsInDeclarationList && !vari.IsStart)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The first top-level filter that catches the member wins; a member that no filter accepts
		/// is left where it is.
		/// </summary>
		public void Filter(TextDocument textDocument, Member member)
		{
			if(ShouldSkipMember(member))
				return;
			
			foreach(Filter filter in _Filters)
				if(filter.Catches(textDocument, member))
					return;
		}

		private void CleanUpFilters()
		{
			foreach(Filter filter in _Filters)
				filter.CleanUp();
		}
		
		private void actOrganizeMembers_Execute(ExecuteEventArgs ea)
		{
			try
			{
				// Determine ActiveType
				TypeDeclaration activeType = SolriNex.Source.ActiveType as TypeDeclaration;
				// Without an active type or document, the action returns before any edit is made;
				// the finally block still clears the filters.
				if(activeType == null)
					return;
				
				TextDocument textDocument = SolriNex.Documents.ActiveTextDocument;
				if(textDocument == null)
					return;
				
				// Gather information
				foreach(Member member in activeType.AllMembers)
					Filter(textDocument, member);

				// Generate members declaration
				StringBuilder code = new StringBuilder();
				foreach(Filter filter in _Filters)
					filter.GenerateCode(textDocument, code);
				
				// Insert generated code into start of class
				SourcePoint start = activeType.BlockCodeRange.Start;
				start = textDocument.GetStartEmptyLinePoint( start );
				// This insertion and the deletions queued by the filters are applied together by
				// ApplyQueuedEdits.
				textDocument.QueueInsert(start, code.ToString());
				
				// Apply changes
				textDocument.ApplyQueuedEdits("Organize Members");
				// The region and group lines are written unindented: the inserted lines are formatted.
				textDocument.Format(new SourceRange(start.Line, 1, start.Line + SolriNex.StrUtil.CountLines(code.ToString()) - 1, 1));
			}
			finally
			{
				// The filters keep their member lists between runs, so the lists are emptied here
				// even after an exception or an early return.
				CleanUpFilters();
			}
			
		}
		#endregion

	}
}
