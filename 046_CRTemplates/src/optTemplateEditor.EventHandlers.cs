/*
 * Event handlers for a template options page whose tree list `tlTemplates` shows categories,
 * templates and alternate expansions, with a TemplateWrapper in each node's Tag. Most handlers
 * change the tree nodes and the matching category/template collections together, then refocus the
 * tree or call ResortTemplates. `_Current` holds the wrapper being edited, and `_AllTemplates`
 * holds the per-language collections. PreparePage builds `_AllTemplates` and fills the tree.
 * LanguageChange and CommitChanges copy the tree back into the collections with
 * TransferTreeListToCollection; CancelChanges restores the file backup and RestoreDefaults
 * recreates it.
 */
using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using System.IO;
using System.Xml.Serialization;
using System.Drawing;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Common;

namespace CR_Templates
{
	public partial class optTemplateEditor : OptionsPage
	{
		#region Event Handlers

		/// <summary>
		/// Fired by bound editors; pushes the edited control values into the current wrapper.
		/// </summary>
		private void BindingChanged(object sender, System.EventArgs e)
		{
			TransferControlsToCurrent();
		}

		/// <summary>
		/// Removes the focused alternate expansion from the tree and from its template. A template
		/// is never left without its last item.
		/// </summary>
		private void btnDeleteExpansion_Click(object sender, System.EventArgs e)
		{
			TemplateWrapper wrapper = this.FocusedNodeWrapper();
			if (wrapper == null || wrapper.Template == null)
				return;

			// When the focused node is an expansion's data node, step up to the template node that
			// owns the Items list.
			TreeListNode node = tlTemplates.FocusedNode;
			TemplateWrapper tempWrapper = TemplateWrapper.FromNode(node);
			if (tempWrapper.IsData)
				node = node.ParentNode;

			tempWrapper = TemplateWrapper.FromNode(node);
			// The expansion cannot be deleted when the template has only one item.
			if (tempWrapper.Template.Items.Count == 1)
				return;

			this.tlTemplates.DeleteNode(tlTemplates.FocusedNode);
			tempWrapper.RemoveData(node, wrapper.Data);
			// When one child is left, its node is dropped as well, so a single-item template shows
			// no expansion children.
			if (node.Nodes.Count == 1)
			{
				tlTemplates.DeleteNode(node.Nodes[0]);
				return;
			}
		}

		/// <summary>
		/// Asks for confirmation with wording chosen by node kind, then removes the node's
		/// category, template or expansion from the collections and the tree.
		/// </summary>
		private void btnDeleteNode_Click(object sender, System.EventArgs e)
		{
			TreeListNode node = tlTemplates.FocusedNode;
			if (node == null)
				return;
			TemplateWrapper wrapper = TemplateWrapper.FromNode(node);
			if (wrapper == null)
				return;
			string message, title;
			if (wrapper.IsCategory)
			{
				message = "Delete the selected category and everything below it?";
				title = "Delete Category";
			}
			else if (wrapper.IsParentOfAlternateExpansions)
			{
				message = "Delete the selected template and its alternate expansions?";
				title = "Delete Template";
			}
			else
			{
				message = "Delete the selected template?";
				title = "Delete Template";
			}
			DialogResult result = MessageBox.Show(this.Parent, message, title, MessageBoxButtons.YesNo);
			if (result == DialogResult.Yes)
			{
				if (this.lastHighlightedCategoryNode == node)  // If user selected the last highlighted category, 
					this.lastHighlightedCategoryNode = null;     // remove the reference to the selected node.
				// A wrapper without a parent category is a top-level category, held directly in
				// the current language's collection.
				if (wrapper.ParentCategory == null)
				{
					this._AllTemplates[this.LanguageID].Remove(wrapper.Category);
				}
				else if (wrapper.IsCategory)
				{
					wrapper.ParentCategory.Categories.Remove(wrapper.Category);
				}

				else
				{

					// A data node removes only its own expansion. The template and its node stay,
					// so the method returns early.
					if (wrapper.IsData)
					{
						wrapper.RemoveData(node, wrapper.Data);


						int itemCount = wrapper.Template.Items.Count;
						// With a single item left, every child data node under the template is
						// deleted. The loop runs backwards because each deletion shifts later
						// indices.
						if (itemCount == 1)
						{
							TreeListNode expansionsNode = node.ParentNode;
							for (int i = expansionsNode.Nodes.Count - 1; i >= 0; i--)
								tlTemplates.DeleteNode(expansionsNode.Nodes[i]);
						}
						else if (itemCount > 1)
						{
							// With several items left, only the child whose Tag is this wrapper is
							// removed.
							TreeListNode expansionsNode = node.ParentNode;
							for (int i = expansionsNode.Nodes.Count - 1; i >= 0; i--)
								if (expansionsNode.Nodes[i].Tag == wrapper)
								{
									tlTemplates.DeleteNode(expansionsNode.Nodes[i]);
									break;
								}
						}
						tlTemplates.Focus();
						return;
					}

					// A plain template is taken out of its parent category's Templates list.
					wrapper.ParentCategory.Templates.Remove(wrapper.Template);
				}
				// The Selected check is cleared through SetFamilyCheck inside
				// BeginUpdate/EndUpdate, so the tree redraws once before the node goes.
				tlTemplates.BeginUpdate();
				try
				{
					this.SetFamilyCheck(node, CheckOption.Selected, false);
				}
				finally
				{
					tlTemplates.EndUpdate();
				}

				tlTemplates.DeleteNode(node);
				tlTemplates.Focus();
			}
		}

		/// <summary>
		/// Swaps priority with the next expansion. If a template node is focused, its first child
		/// (index 0) is used as the position.
		/// </summary>
		private void btnLowerPriority_Click(object sender, System.EventArgs e)
		{
			TreeListNodes nodes;
			int index;
			if (_Current.IsData)
			{
				nodes = TreeListUtils.GetNodeContainer(tlTemplates.FocusedNode);
				index = nodes.IndexOf(tlTemplates.FocusedNode);
			}
			else
			{
				nodes = tlTemplates.FocusedNode.Nodes;
				index = 0;
			}

			// The check treats Priority as the position in the sibling list. With priorities 0,1,2
			// and the focused item at 1: 1 < 2, so it swaps with index 2. The focused item becomes
			// 2 and the other becomes 1, then ResortTemplates reorders the nodes.
			if ((_Current.Data.Priority) < (nodes.Count - 1))
			{
				TreeListNode otherNode = nodes[index + 1];
				TemplateWrapper otherNodeTemplate = TemplateWrapper.FromNode(otherNode);
				int temp = otherNodeTemplate.Data.Priority;
				otherNodeTemplate.Data.Priority = _Current.Data.Priority;
				_Current.Data.Priority = temp;
				ResortTemplates();
			}
		}

		/// <summary>
		/// Walks up past expansion nodes to find the parent for a new category. A focused misc
		/// category is turned into a root-level parent (null).
		/// </summary>
		private void btnNewCategory_Click(object sender, System.EventArgs e)
		{
			TreeListNode parent = tlTemplates.FocusedNode;
			while (parent != null && TemplateWrapper.FromNode(parent).IsExpansion)
				parent = parent.ParentNode;
			if (parent != null && TemplateWrapper.FromNode(parent).Category.Name == STR_MiscCategory)
				parent = null;
			CreateCategory(parent);
			tlTemplates.Focus();
		}

		private void btnNewExpansion_Click(object sender, System.EventArgs e)
		{
			CreateExpansion("");
		}

		/// <summary>
		/// Walks up past expansion nodes to find the container. With nothing focused, it uses the
		/// misc category node from EnsureMiscCategoryNode.
		/// </summary>
		private void btnNewTemplate_Click(object sender, System.EventArgs e)
		{
			TreeListNode parent = tlTemplates.FocusedNode;
			while (parent != null && TemplateWrapper.FromNode(parent).IsExpansion)
				parent = parent.ParentNode;
			if (parent == null)
				parent = EnsureMiscCategoryNode();
			string newName = "";
			bool duplicate = false;
			TreeListNodes nodes = parent.Nodes;
			// `duplicate` is true when the name is accepted. The prompt repeats while any sibling
			// template has the same name, and Cancel leaves without creating anything.
			while (!duplicate)
			{
				if (!NewItemForm.AskFor("Template", TemplateWrapper.FromNode(parent).Category.Name, "New template:", ref newName, false))
					return;
				duplicate = true;
				for (int i = 0; i < nodes.Count; ++i)
				{
					TemplateWrapper aTemplateWrapper = TemplateWrapper.FromNode(nodes[i]);
					if (aTemplateWrapper != null && aTemplateWrapper.Template != null && aTemplateWrapper.Template.Name == newName)
					{
						System.Windows.Forms.MessageBox.Show("A template with that name already exists. Please try again.", "Information");
						duplicate = false;
					}
				}
			}
			CreateTemplate(newName, parent);
			// The new template is registered with the feature and enabled immediately after it is
			// created.
			SolriNex.Feature.AddTemplate(newName);
			SolriNex.Feature.Enable(newName);
			tlTemplates.Focus();
		}

		/// <summary>
		/// Works only on data nodes. It moves focus to the next sibling expansion and stops at the
		/// last one.
		/// </summary>
		private void btnNextExpansion_Click(object sender, System.EventArgs e)
		{
			if (!FocusedNodeWrapper().IsData)
				return;
			TreeListNodes nodes = TreeListUtils.GetNodeContainer(tlTemplates.FocusedNode);
			int index = nodes.IndexOf(tlTemplates.FocusedNode);
			if (index < nodes.Count - 1)
			{
				SetFocusedNode(nodes[index + 1]);
			}
		}

		/// <summary>
		/// Works only on data nodes. It moves focus to the previous sibling expansion and stops at
		/// the first one.
		/// </summary>
		private void btnPrevExpansion_Click(object sender, System.EventArgs e)
		{
			if (!FocusedNodeWrapper().IsData)
				return;
			TreeListNodes nodes = TreeListUtils.GetNodeContainer(tlTemplates.FocusedNode);
			int index = nodes.IndexOf(tlTemplates.FocusedNode);
			if (index > 0)
			{
				SetFocusedNode(nodes[index - 1]);
			}
		}

		/// <summary>
		/// Swaps priority with the previous sibling when the focused expansion is not already at
		/// priority 0. The reordering is left to ResortTemplates.
		/// </summary>
		private void btnRaisePriority_Click(object sender, System.EventArgs e)
		{
			if ((_Current.Data.Priority) > 0)
			{
				TreeListNodes nodes = TreeListUtils.GetNodeContainer(tlTemplates.FocusedNode);
				TreeListNode otherNode = nodes[nodes.IndexOf(tlTemplates.FocusedNode) - 1];
				TemplateWrapper otherNodeTemplate = TemplateWrapper.FromNode(otherNode);
				int temp = otherNodeTemplate.Data.Priority;
				otherNodeTemplate.Data.Priority = _Current.Data.Priority;
				_Current.Data.Priority = temp;
				ResortTemplates();
			}
		}


		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			DoSearch();
		}

		/// <summary>
		/// An empty hint text is replaced with "Test" so the preview always shows something next to
		/// the button.
		/// </summary>
		private void btnTestActionHint_Click(object sender, System.EventArgs e)
		{
			string hintText = edActionHint.Text;
			if (hintText == "") hintText = "Test";
			actHntTest.Color = cbActionHintColor.Color;
			actHntTest.Text = hintText;
			actHntTest.PointTo(btnTestActionHint);
		}

		private void btnUsing_Click(object sender, System.EventArgs e)
		{
			EditUsingForm.EditUsing(_Current.Data.UsingClause);
		}

		/// <summary>
		/// Menu items are enabled from the editor's undo state, its selection and the clipboard.
		/// The jump-to, command and string-provider menus are refilled on every popup.
		/// </summary>
		private void cmExpansion_Popup(object sender, System.EventArgs e)
		{
			miExpansionUndo.Enabled = edExpansion.CanUndo;
			bool hasSelected = edExpansion.Selection.IsValid;
			miExpansionCopy.Enabled = hasSelected;
			miExpansionCut.Enabled = hasSelected;
			miExpansionPaste.Enabled = SolriNex.Clipboard.HasText;
			miExpansionDelete.Enabled = hasSelected;
			FillJumpTo();
			FillCommandCombo();
			FillCommandMenu();
			FillStringProviderMenu();
		}

		/// <summary>
		/// Shows category items or template items depending on the focused wrapper. A wrapper that
		/// is neither keeps the previous visibility.
		/// </summary>
		private void cmTreeview_Popup(object sender, System.EventArgs e)
		{
			TemplateWrapper wrapper = this.FocusedNodeWrapper();
			if (wrapper == null) return;
			if (wrapper.IsCategory)
			{
				miNewCategory.Visible = true;
				miEnabled.Visible = true;
				miCreateAlias.Visible = false;
				miDuplicate.Visible = false;
				miEnabled.Checked = wrapper.Category.Enabled;
				miMoveTo.Visible = false;
				miCopyContext.Visible = false;
				miMoveToRoot.Visible = wrapper.ParentCategory != null;
				miExport.Visible = true;
				SetCollapseNodesItemVisibility();
			}
			if (wrapper.Template != null)
			{
				miNewCategory.Visible = false;
				miEnabled.Visible = false;
				miCreateAlias.Visible = true;
				miDuplicate.Visible = true;
				miMoveTo.Visible = true;
				miCopyContext.Visible = true;
				miMoveToRoot.Visible = false;
				miExport.Visible = false;
				miCNSeparator.Visible = false;
				miCollapseNodes.Visible = false;
			}
			// Paste is enabled only when the ContextPicker clipboard holds a context.
			miPasteContext.Enabled = ContextPicker.Clipboard != null;
		}

		/// <summary>
		/// Turning the timer off and on restarts its interval. DoSearch therefore runs only after
		/// typing pauses, from SearchTimer_Tick.
		/// </summary>
		private void edSearch_TextChanged(object sender, System.EventArgs e)
		{
			SearchTimer.Enabled = false;
			SearchTimer.Enabled = true;
		}

		private void miCommand_Click(object sender, System.EventArgs e)
		{
			// `_CommandMenuLookup` maps the clicked menu item to its command spec, whose editor
			// text is inserted into `edExpansion`.
			object commandSpec = _CommandMenuLookup[sender];
			SolriNex.Templates.InsertSyntaxBoxText(edExpansion, SolriNex.Templates.GetCommandEditorText(commandSpec));
		}

		private void miContextCopyContext_Click(object sender, System.EventArgs e)
		{
			CopyContext();
		}

		private void miCopyContext_Click(object sender, System.EventArgs e)
		{
			CopyContext();
		}

		/// <summary>
		/// Creates an alias template in the same container, after checking siblings for name
		/// clashes as btnNewTemplate_Click does.
		/// </summary>
		private void miCreateAlias_Click(object sender, System.EventArgs e)
		{
			TreeListNode parent = tlTemplates.FocusedNode;
			TemplateWrapper wrapper = TemplateWrapper.FromNode(parent);
			while (TemplateWrapper.FromNode(parent).IsExpansion && parent != null)
				parent = parent.ParentNode;
			if (parent == null)
				return;

			string oldName = wrapper.Template.Name;
			string newName = "";
			bool duplicate = false;
			TreeListNodes nodes = parent.Nodes;
			int i;
			while (!duplicate)
			{
				if (!NewAliasForm.AskFor("Template", TemplateWrapper.FromNode(parent).Category.Name, oldName, ref newName, false))
					return;
				duplicate = true;
				for (i = 0; i < nodes.Count; ++i)
					if (TemplateWrapper.FromNode(nodes[i]).Template != null)
						if (TemplateWrapper.FromNode(nodes[i]).Template.Name == newName)
						{
							System.Windows.Forms.MessageBox.Show("A template with that name already exists. Please try again.");
							duplicate = false;
						}
			}

			// The alias's expansion is a command that references the original. For a template
			// named "fe", the text is TextCommandBegin + ":fe" + TextCommandEnd.
			Template newTemplate = CreateTemplate(newName,
					SolriNex.Constants.TextCommandBegin + ":" + oldName + SolriNex.Constants.TextCommandEnd,
					parent);

			// The alias copies the focused expansion's context into its only item.
			newTemplate.Items[0].SetContext(wrapper.Data.Context);
		}

		/// <summary>
		/// Duplicates the focused template or expansion under a name the user enters. The outcome
		/// depends on which sibling, if any, already has that name.
		/// </summary>
		private void miDuplicate_Click(object sender, System.EventArgs e)
		{
			TreeListNode node = tlTemplates.FocusedNode,
									oldNode = node;
			string oldTemplateName;
			oldTemplateName = TemplateWrapper.FromNode(node).Template.Name;
			while (TemplateWrapper.FromNode(node).IsExpansion && node != null)
				node = node.ParentNode;
			if (node == null)
				return;
			string newTemplateName = oldTemplateName;

			TreeListNodes nodes = node.Nodes;
			if (!NewItemForm.AskFor("Template", TemplateWrapper.FromNode(node).Category.Name, "New template:", ref newTemplateName, false))
				return;

			bool duplicateName = false;
			DevExpress.SolriNex.Core.Template newTemplate = null;
			TemplateWrapper currentWrapper = TemplateWrapper.FromNode(oldNode);
			TreeListNode newNode = null;
			for (int i = 0; i < nodes.Count; ++i)
			{
				TemplateWrapper test = TemplateWrapper.FromNode(nodes[i]);
				if (test.Template != null)
				{
					if (currentWrapper.Template.Name == newTemplateName)
					{
						duplicateName = true;
						break;
					}
					// A different sibling with the chosen name becomes the merge target in the
					// else branch below.
					if (test.Template.Name == newTemplateName)
					{
						newNode = nodes[i];
						newTemplate = test.Template;
						break;
					}
				}
			}
			if (duplicateName)
			{
				string expansion = TemplateWrapper.FromNode(oldNode).Data.Expansion;
				CreateExpansion(expansion);
				return;
			}
			if (newTemplate == null)
			{
				// A template with alternates is cloned whole; otherwise only the focused item at
				// DataIndex is cloned.
				if (currentWrapper.IsParentOfAlternateExpansions)
					newTemplate = currentWrapper.Template.Clone();
				else
					newTemplate = currentWrapper.Template.Clone(currentWrapper.DataIndex);
				TemplateWrapper newWrapper = new TemplateWrapper();
				newWrapper.Template = newTemplate;
				newWrapper.Template.Name = newTemplateName;
				newWrapper.Template.Category = TemplateWrapper.FromNode(node).Category;
				newWrapper.Data = newTemplate.Items[0];
				newWrapper.ParentCategory = TemplateWrapper.FromNode(node).Category;
				newWrapper.ParentCategory.Templates.Add(newWrapper.Template);
				newNode = tlTemplates.AppendNode(new object[] { newWrapper.Template.Name }, node);
				// Image indices 3/2 mark a single-expansion template and 7/6 mark one with
				// alternates. Each item then gets its own child data node.
				newNode.ImageIndex = 3;
				newNode.SelectImageIndex = 2;
				newNode.StateImageIndex = 3;
				newNode.Tag = newWrapper;
				int itemCount = newTemplate.Items.Count;
				if (itemCount > 1)
				{
					newNode.ImageIndex = 7;
					newNode.SelectImageIndex = 6;
					for (int i = 0; i < itemCount; ++i)
					{
						TemplateWrapper tempWrapper = new TemplateWrapper();
						tempWrapper.IsData = true;
						tempWrapper.DataIndex = i;
						tempWrapper.Template = newTemplate;
						tempWrapper.Data = newTemplate.Items[i];
						tempWrapper.ParentCategory = newTemplate.Category;
						TreeListNode tempNode = tlTemplates.AppendNode(new object[] { newTemplate.Items[i].ReadableContext }, newNode);
						tempNode.ImageIndex = 3;
						tempNode.SelectImageIndex = 2;
						tempNode.StateImageIndex = 3;
						tempNode.Tag = tempWrapper;
					}
					newNode.Expanded = true;
				}
			}
			else
			{
				int oldCount = newTemplate.Items.Count;
				// Merges the source template's expansions into the existing sibling, then adds
				// child nodes for the items that are new.
				newTemplate.CopyExpansionsFrom(currentWrapper.Template);
				int newCount = newTemplate.Items.Count;
				if (newCount > 1)
				{
					newNode.ImageIndex = 7;
					newNode.SelectImageIndex = 6;

					// A target that had one item had no child nodes, so nodes are built from index
					// 0. For example, 1 existing item plus 2 copied gives nodes for items 0..2.
					// With 2 existing items, only items 2 and up are added.
					if (oldCount == 1)
						oldCount = 0;

					for (int i = oldCount; i < newCount; ++i)
					{
						TemplateWrapper tempWrapper = new TemplateWrapper();
						tempWrapper.IsData = true;
						tempWrapper.DataIndex = i;
						tempWrapper.Template = newTemplate;
						tempWrapper.Data = newTemplate.Items[i];
						tempWrapper.ParentCategory = newTemplate.Category;
						TreeListNode tempNode = tlTemplates.AppendNode(new object[] { newTemplate.Items[i].ReadableContext }, newNode);
						tempNode.ImageIndex = 3;
						tempNode.SelectImageIndex = 2;
						tempNode.StateImageIndex = 3;
						tempNode.Tag = tempWrapper;
					}
					newNode.Expanded = true;
				}
			}
			ResortTemplates();
			SetFocusedNode(newNode);
		}

		/// <summary>
		/// Toggles a category's Enabled flag and mirrors it in the menu check. Non-category
		/// wrappers are ignored.
		/// </summary>
		private void miEnabled_Click(object sender, System.EventArgs e)
		{
			TemplateWrapper wrapper = this.FocusedNodeWrapper();
			if (wrapper == null) return;
			if (wrapper.IsCategory)
			{
				wrapper.Category.Enabled = !wrapper.Category.Enabled;
				miEnabled.Checked = wrapper.Category.Enabled;
			}
		}

		/// <summary>
		/// Copies the current tree into a temporary collection so unsaved edits appear in the
		/// picker. On OK it inserts an alias command naming the chosen template.
		/// </summary>
		private void miInsertAlias_Click(object sender, System.EventArgs e)
		{
			TemplateCategoryCollection tempCollection = new TemplateCategoryCollection();
			NodesToCategories(tlTemplates.Nodes, null, tempCollection);
			SelectTemplateForm form = new SelectTemplateForm();
			form.tlTemplates.BeginUnboundLoad();
			try
			{
				form.tlTemplates.ClearNodes();
				CategoriesToNodes(null, tempCollection, form.tlTemplates, null, false, false, false);
			}
			finally
			{
				form.tlTemplates.EndUnboundLoad();
			}
			if (form.ShowDialog(this) == DialogResult.OK)
			{
				string insertText = SolriNex.Constants.TextCommandBegin + ":" + form.Result + SolriNex.Constants.TextCommandEnd;
				InsertText(insertText);
			}
		}

		private void miJumpTo_Click(object sender, System.EventArgs e)
		{
			// The single jump-to item uses `_SingleJumpTo`; the other items carry the alias name
			// as their Text.
			if (sender == _miJumpTo)
				this.JumpToAlias(_SingleJumpTo);
			else
				this.JumpToAlias((sender as MenuItem).Text);
		}

		/// <summary>
		/// Moves the focused node under the target mapped from the menu item, then syncs the data
		/// with MoveNodeData.
		/// </summary>
		private void miMoveTo_Click(object sender, System.EventArgs e)
		{
			TreeListNode newParentNode,
									oldParentNode;
			newParentNode = MoveToItems[sender] as TreeListNode;
			oldParentNode = tlTemplates.FocusedNode;
			tlTemplates.MoveNode(oldParentNode, newParentNode);
			MoveNodeData(oldParentNode, oldParentNode.ParentNode);
			TreeListNode currentNode = newParentNode;
			// Builds a backslash path from the root to the target, for example "CSharp\Loops". The
			// path is the history key in `_LastMoveTo`.
			string fullString = (string)currentNode.GetValue(0);
			while (currentNode.ParentNode != null)
			{
				fullString = currentNode.ParentNode.GetValue(0) + @"\" + fullString;
				currentNode = currentNode.ParentNode;
			}
			_LastMoveTo.Add(fullString, newParentNode);
		}

		/// <summary>
		/// Rebuilt on each popup: history entries first, then a separator when there is any
		/// history, then the whole tree from WalkTreeToMenu.
		/// </summary>
		private void miMoveTo_Popup(object sender, System.EventArgs e)
		{
			miMoveTo.MenuItems.Clear();
			for (int i = 0; i < _LastMoveTo.Count; ++i)
			{
				DevExpress.SolriNex.Core.HistoryListItem historyItem = _LastMoveTo[i];
				MenuItem item = new MenuItem(historyItem.Name, new System.EventHandler(this.miMoveToHistory_Click));
				miMoveTo.MenuItems.Add(item);
			}
			if (_LastMoveTo.Count > 0)
				miMoveTo.MenuItems.Add(new MenuItem("-"));
			WalkTreeToMenu(tlTemplates.Nodes, miMoveTo.MenuItems);
		}

		private void miMoveToHistory_Click(object sender, System.EventArgs e)
		{
			// A history item's Text is its `_LastMoveTo` key. After moving, the entry is added
			// again under the same key.
			string key = ((MenuItem)sender).Text;
			TreeListNode newParentNode = _LastMoveTo[key].Value as TreeListNode;
			TreeListNode oldParentNode = tlTemplates.FocusedNode;
			tlTemplates.MoveNode(oldParentNode, newParentNode);
			MoveNodeData(oldParentNode, oldParentNode.ParentNode);
			_LastMoveTo.Add(key, newParentNode);
		}

		private void miMoveToRoot_Click(object sender, System.EventArgs e)
		{
			// Moves the focused node to the top level of the tree (null parent).
			tlTemplates.MoveNode(tlTemplates.FocusedNode, null);
		}

		private void miNewRootCategory_Click(object sender, System.EventArgs e)
		{
			CreateCategory(null);
		}

		/// <summary>
		/// For a category, the user confirms, and the context is pasted into every template below
		/// it. The category's child nodes are then rebuilt from the collection.
		/// </summary>
		private void miPasteContext_Click(object sender, System.EventArgs e)
		{
			TemplateWrapper wrapper = this.FocusedNodeWrapper();
			if (wrapper.IsCategory)
			{
				DialogResult result = MessageBox.Show("Paste context to all templates in this category and all subcategories?",
				"Paste context", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (result == DialogResult.No)
					return;
				// `_OverwriteAll` is reset before each category paste so an earlier overwrite
				// answer is not carried over.
				_OverwriteAll = DialogResult.None;
				PasteTemplateContexts(wrapper.Category);
				tlTemplates.FocusedNode.Nodes.Clear();
				CategoriesToNodes(wrapper.Category, wrapper.Category.Categories, tlTemplates, tlTemplates.FocusedNode, true, true, true);
				return;
			}
			wrapper.Data.SetContext(DevExpress.SolriNex.UserControls.ContextPicker.Clipboard);
			// Data nodes display their readable context as their name, so the label is refreshed.
			if (wrapper.IsData)
				tlTemplates.FocusedNode.SetValue("Name", wrapper.Data.ReadableContext);
			TransferCurrentToControls();
		}

		/// <summary>
		/// The tree is written into the current language's collection before Store. The focused
		/// node path and splitter position are saved under "Options", then the backup is removed.
		/// </summary>
		private void optTemplateEditor_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			TransferTreeListToCollection(this.LanguageID);
			_AllTemplates.Store();
			string focusedPath;
			focusedPath = this.NodePath(tlTemplates.FocusedNode);
			ea.Storage.LanguageID = this.LanguageID;
			ea.Storage.WriteString("Options", "SelectedNode", focusedPath);
			ea.Storage.WriteInt32("Options", "SplitterPosition", splitter2.SplitPosition);
			RemoveTemplatesBackUp();
		}

		/// <summary>
		/// The tree is first saved into the old language's collection. The selected path is written
		/// under the old language ID, then the storage is switched to the new ID to read that
		/// language's saved path before the tree is rebuilt.
		/// </summary>
		private void optTemplateEditor_LanguageChange(object sender, LanguageChangedEventArgs ea)
		{
			TransferTreeListToCollection(ea.OldLanguageID);
			using (DecoupledStorage tempStorage = Storage)
			{
				tempStorage.LanguageID = ea.OldLanguageID;
				string focusedPath;
				focusedPath = this.NodePath(tlTemplates.FocusedNode);
				tempStorage.WriteString("Options", "SelectedNode", focusedPath);
				tempStorage.LanguageID = LanguageID;
				_SelectNodePath = tempStorage.ReadString("Options", "SelectedNode", "");
			}
			RemoveTemplatesBackUp(ea.OldLanguageID);
			TransferCollectionToTreeList(this.LanguageID);
			FillCommandCombo();
			ClearHistory();
			EnableBrowseButtons();
		}

		/// <summary>
		/// `_ResizingOnOpen` makes the first SizeChanged skip its splitter adjustment.
		/// `_ChangingSplitterInternally` brackets applying the stored splitter position.
		/// </summary>
		private void optTemplateEditor_PreparePage(object sender, OptionsPageStorageEventArgs e)
		{
			_ResizingOnOpen = true;
			InitializeContextPicker();
			InitializeKeyLabels();
			this._AllTemplates = new TemplateLanguages(this);
			e.Storage.LanguageID = LanguageID;
			_SelectNodePath = e.Storage.ReadString("Options", "SelectedNode", "");
			TransferCollectionToTreeList(this.LanguageID);
			FillCommandCombo();
			InitExpansionDocument();
			_TemplatesBackupExists = false;
			int newSplitPos = e.Storage.ReadInt32("Options", "SplitterPosition", splitter2.SplitPosition);
			_ChangingSplitterInternally = true;
			splitter2.SplitPosition = newSplitPos;
			_ChangingSplitterInternally = false;
			ClearHistory();
			EnableBrowseButtons();
			_LastFocusedNode = tlTemplates.FocusedNode;
		}

		/// <summary>
		/// Backs up the current templates file, then copies the default file and its
		/// `STR_XmlExtension` companion over it. Setting attributes to Archive replaces any others,
		/// such as ReadOnly. Copy errors are ignored, and the collections are rebuilt from whatever
		/// is on disk.
		/// </summary>
		private void optTemplateEditor_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			string tempFile;
			string origFile;
			GetTemplatesPaths(out tempFile, out origFile);
			this.CreateTemplatesBackUp(tempFile);
			try
			{
				System.IO.File.Copy(origFile, tempFile, true);
				System.IO.File.SetAttributes(tempFile, System.IO.FileAttributes.Archive);
				origFile = System.IO.Path.ChangeExtension(origFile, STR_XmlExtension);
				tempFile = System.IO.Path.ChangeExtension(tempFile, STR_XmlExtension);
				System.IO.File.Copy(origFile, tempFile, true);
				System.IO.File.SetAttributes(tempFile, System.IO.FileAttributes.Archive);
			}
			catch
			{
			}
			_AllTemplates = new TemplateLanguages(this);
			TransferCollectionToTreeList(this.LanguageID);
			FillCommandCombo();
		}

		/// <summary>
		/// Drops navigation history and puts the backed-up templates file back.
		/// </summary>
		private void optTemplateEditor_CancelChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			this.ClearHistory();
			RestoreTemplatesBackUp();
		}

		private void optTemplateEditor_Resize(object sender, System.EventArgs e)
		{
			splitter1.SplitPosition = splitter1.SplitPosition;
		}

		/// <summary>
		/// When the lower panel is smaller than splitter2.MinExtra, the splitter is pushed up. With
		/// pnlTemplate.Height 400 and MinExtra 100, SplitPosition becomes 300 and panel4 becomes
		/// 100 plus the splitter height. The flag prevents these layout changes from re-entering
		/// this handler.
		/// </summary>
		private void optTemplateEditor_SizeChanged(object sender, System.EventArgs e)
		{
			if (!_ChangingSplitterInternally && !_ResizingOnOpen)
			{
				this._ChangingSplitterInternally = true;
				this.SuspendLayout();
				if (panel4.Height < splitter2.MinExtra)
				{
					splitter2.SplitPosition = pnlTemplate.Height - splitter2.MinExtra;
					panel1.Height = splitter2.SplitPosition;
					panel4.Height = splitter2.MinExtra + splitter2.Height;
					panel4.Visible = true;
				}
				this.ResumeLayout();
				this._ChangingSplitterInternally = false;
			}
			if (this._ResizingOnOpen)
			{
				this._ResizingOnOpen = false;
			}
		}

		/// <summary>
		/// The rectangle is shrunk by one because DrawRectangle covers width+1 by height+1 pixels,
		/// which keeps the right and bottom edges inside the client area.
		/// </summary>
		private void pnlExpansionBorder_Paint(object aSender, PaintEventArgs ea)
		{
			Rectangle DrawRect = pnlExpansionBorder.ClientRectangle;
			DrawRect.Height -= 1;
			DrawRect.Width -= 1;
			ea.Graphics.DrawRectangle(SystemPens.ControlDark, DrawRect);
		}

		private void SearchTimer_Tick(object sender, System.EventArgs e)
		{
			SearchTimer.Enabled = false;
			DoSearch();
		}

		/// <summary>
		/// Draws a dark, light, dark line centred vertically. With a height of 6, the lines are at
		/// y 2, 3 and 4.
		/// </summary>
		private void splitter2_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Pen lightLight = SystemPens.ControlLightLight,
					dark = SystemPens.ControlDark;
			int width = splitter2.Width,
					height = splitter2.Height / 2,
					heightMinus1 = height - 1,
					heightPlus1 = height + 1;
			e.Graphics.DrawLine(dark, new Point(0, heightMinus1), new Point(width, heightMinus1));
			e.Graphics.DrawLine(lightLight, new Point(0, height), new Point(width, height));
			e.Graphics.DrawLine(dark, new Point(0, heightPlus1), new Point(width, heightPlus1));
		}

		/// <summary>
		/// Every drop onto this list is rejected.
		/// </summary>
		private void tlCatTemplates_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			e.Effect = System.Windows.Forms.DragDropEffects.None;
		}

		/// <summary>
		/// Expands the focused node in `tlTemplates`, then focuses the child whose Template matches
		/// the item focused in `tlCatTemplates`.
		/// </summary>
		private void tlCatTemplates_DoubleClick(object sender, System.EventArgs e)
		{
			this.ExpandNode(tlTemplates.FocusedNode);
			foreach (TreeListNode childNode in tlTemplates.FocusedNode.Nodes)
			{
				TemplateWrapper currentWrapper = TemplateWrapper.FromNode(tlCatTemplates.FocusedNode);
				TemplateWrapper childWrapper = TemplateWrapper.FromNode(childNode);
				if (currentWrapper.Template == childWrapper.Template)
				{
					this.SetFocusedNode(childNode);
					break;
				}
			}
		}

		#endregion
	}
}
