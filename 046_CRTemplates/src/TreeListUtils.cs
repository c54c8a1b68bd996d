/*
 * Helpers for a tree list of template categories, templates and their alternate expansions, where
 * each node's Tag holds a TemplateWrapper. SearchTreeFrom scans sibling nodes from a start index
 * and recurses into categories. It looks for a template whose name matches or, in a deep search,
 * whose expansion text or using names contain the search text. For a deep hit it returns the node
 * of the matching expansion. RemoveData deletes an expansion item from its owning template but
 * keeps at least one.
 */
using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.VSCore;
using Color = System.Drawing.Color;
using System.Collections.Specialized;
using DXNodes = DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace CR_Templates
{
	#region CategoryOverwriteResponse Enum

	public enum CategoryOverwriteResponse
	{
		Cancel,
		ReplaceTemplates,
		RenameRootImportCategory
   }

   #endregion

	#region TemplateCommandHandler

	#region SearchType Enumeration
	/// <summary>
	/// Name compares template names; Deep searches expansion text and using names.
	/// </summary>
	public enum SearchType
	{
		Name,
		Deep
	}
	#endregion	
	public delegate string TemplateCommandHandler(string contents);
   #endregion

	#region TreeListUtils Class
	public class TreeListUtils
	{
      /// <summary>
      /// True when the node's parent wraps a template itself rather than one of its expansion
      /// items, so the node is one of that template's alternate-expansion children.
      /// </summary>
      private static bool ParentIsAParentOfAlternateExpansions(DXNodes.TreeListNode node)
      {
         if(node == null)
            return false;
         DXNodes.TreeListNode parent = node.ParentNode;
         if(parent == null)
            return false;
         TemplateWrapper data = TemplateWrapper.FromNode(parent);
         return data.IsParentOfAlternateExpansions;
      }

      /// <summary>
      /// Top-level nodes have no parent, so their siblings live in the tree's root collection.
      /// </summary>
      public static DXNodes.TreeListNodes GetNodeContainer(DXNodes.TreeListNode node)
      {
         if(node == null) throw new ArgumentNullException("node");
         return node.ParentNode != null ? node.ParentNode.Nodes : node.TreeList.Nodes;
      }

      public static int GetNodeIndex(DXNodes.TreeListNode node)
      {
         if(node == null) throw new ArgumentNullException("node");
         return GetNodeContainer(node).IndexOf(node);
      }

      /// <summary>
      /// searchText is compared against upper-cased names and expansions, while originalSearchText
      /// keeps the caller's casing for NameMatches. When nothing matches, childIndex and selStart
      /// come back as -1. Recursion into a category restarts at index 0.
      /// </summary>
      public static DXNodes.TreeListNode SearchTreeFrom(DXNodes.TreeListNodes nodes, int startAt, string searchText, string originalSearchText, bool exactMatch, SearchType searchType, out int childIndex, out int selStart)
      {
         childIndex = -1;
         selStart = -1;
         if(nodes == null) throw new ArgumentNullException("nodes");
         DXNodes.TreeListNode Node = null;
			int index = 0;
			
			// Applies only to the first node examined in a deep search. If that node is an
			// alternate-expansion child, items before startAt are skipped when expansions are
			// scanned.
			bool deepAtParent = (searchType == SearchType.Deep);
			for(int nodeIndex = startAt; nodeIndex < nodes.Count; nodeIndex++)
			{
				DXNodes.TreeListNode node = nodes[nodeIndex];
            TemplateWrapper wrapper = TemplateWrapper.FromNode(node);

				if(deepAtParent)
				{
               if(ParentIsAParentOfAlternateExpansions(node))
                  index = startAt;
					deepAtParent = false;
				}
				
				if(wrapper.IsCategory)
				{
               Node = SearchTreeFrom(node.Nodes, 0, searchText, originalSearchText, exactMatch, searchType, out childIndex, out selStart);
					if(Node != null)
						break;
				}
				else
				{
					bool match = false;
					Template template = wrapper.Template;
					if(searchType == SearchType.Name)
					{
						if(exactMatch)
							match = (template.Name.ToUpper() == searchText);
						else
							match = template.Name.ToUpper().StartsWith(searchText);
						// A prefix search gets a second try through NameMatches for templates with
						// the Heuristic match type.
						if(!match && !exactMatch && template.MatchType == TemplateMatchType.Heuristic)
						{
							match = template.NameMatches(originalSearchText);
						}
					}
					else
					{
						match = false;
						childIndex = 0;
						// Search alternate expansions
						foreach(TemplateData templateData in template.Items)
						{
							// Skipped items are still counted, so childIndex stays equal to the
							// matching item's position.
							if(childIndex >= index)
							{
								selStart = templateData.Expansion.ToUpper().IndexOf(searchText);
								match = selStart >= 0;
								if(match)
									break;
								StringCollection usingNames = templateData.UsingClause;
								if(usingNames != null && usingNames.Count > 0)
								{
									foreach(string usingName in usingNames)
									{									
										selStart = usingName.ToUpper().IndexOf(searchText);
										match = selStart >= 0;
										if(match)
											break;
									}
								}
								if(match)
									break;
							}
							childIndex++;
						}
						if(!match)
						{
							childIndex = -1;
							selStart = -1;
						}
					}
					if(match)
					{
						Node = node;
						break;
					}
				}
			}
			
			// A deep hit returns the matching expansion's own node. That is the template node's
			// child at childIndex when it has that many children, or the sibling at childIndex
			// when the matched node is itself an expansion child.
			if(searchType == SearchType.Deep && childIndex >= 0)
			{
				if(Node.HasChildren && childIndex < Node.Nodes.Count)
               return Node.Nodes[childIndex];
				else
				{
               if(ParentIsAParentOfAlternateExpansions(Node))
						return Node.ParentNode.Nodes[childIndex];
            }
			}
			
			return Node;
		}
	   
      public static TemplateWrapper GetTemplateWrapper(DXNodes.TreeListNode node)
	   {
		   if(node == null || node.Tag == null)
			   return null;
         
		   return (TemplateWrapper)node.Tag;
	   }
	}
   #endregion

	#region TemplateWrapper Helper Type
	/// <summary>
	/// Category nodes set Category and ParentCategory, while template and expansion nodes set
	/// Template; the constructors shown here all leave IsData false, DataIndex -1 and Data null.
	/// </summary>
	public class TemplateWrapper
	{
		// Category Items
		public Template             Template;

		// Expansion Items
		public bool                 IsData;
		public int                  DataIndex;
		public TemplateData         Data;

		// Parent Categories (for expansions)
		public TemplateCategory     Category;
		public TemplateCategory     ParentCategory;

		public TemplateWrapper()
		{
			Template = null;
			
			IsData = false;
			DataIndex = -1;
			Data = null;

			Category = null;
			ParentCategory = null;
		}

		public TemplateWrapper(Template template)
		{
			Template = template;
			
			IsData = false;
			DataIndex = -1;
			Data = null;

			Category = null;
			ParentCategory = null;
		}

      public TemplateWrapper(TemplateCategory category, TemplateCategory parentCategory)
		{
			Template = null;

			IsData = false;
         DataIndex = -1;
         Data = null;

			Category = category;
			ParentCategory = parentCategory;
		}

		/// <summary>
		/// On an expansion node the call is forwarded to the parent template node's wrapper. On a
		/// template node the item is removed unless it is the last one. If the removed item was
		/// Data, Data moves to the item now at the same position, or to the new last item. For
		/// example, removing index 2 of 3 sets Data to Items[1].
		/// </summary>
		public void RemoveData(DXNodes.TreeListNode node, TemplateData data)
		{
			if(data == null || Template == null || Template.Items == null)
				return;
				
         if(IsData)
			{
				DXNodes.TreeListNode Parent = node.ParentNode;
				if(Parent == null)
					return;
				TemplateWrapper Wrapper = FromNode(Parent);
				if(Wrapper == null)
					return;
				if(!Wrapper.IsParentOfAlternateExpansions)
					return;
				Wrapper.RemoveData(Parent, data);
			}
			else
			{
				TemplateDataCollection Items = Template.Items;
				int Index = Items.IndexOf(data);
				if(Index < 0)
					return;
				if(Items.Count == 1)
				{
					// Cannot delete last remaining item on a main template
					// The plugin will keep the expansion.
					return;
				}
				Items.RemoveAt(Index);
				
				if(Data == data)
				{
					if(Index >= Items.Count)
						Data = Items[Items.Count - 1];
					else
						Data = Items[Index];
				}
			}
		}
	
		public bool IsCategory
		{
			get { return !(Category == null); }
		}

		/// <summary>
		/// This is the negation of IsCategory, so template nodes count as expansions too.
		/// </summary>
		public bool IsExpansion
		{
			get { return Category == null; }
		}
		
      public bool IsParentOfAlternateExpansions
      {
			get { return Template != null && !IsData; }
      }
      
      public static TemplateWrapper FromNode(DXNodes.TreeListNode node)
      {
         if(node == null || node.Tag == null)
            return null;
         return (TemplateWrapper)node.Tag;
      }
   }
   #endregion
}
