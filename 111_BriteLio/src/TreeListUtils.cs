/*
 * Helpers for a DevExpress tree of user-guide topics, where each node's Tag may hold a
 * UserGuideWrapper. Nodes are located by documentation file, by a backslash-separated chain of
 * display texts, or by product. A node's product comes from its root node's wrapper. That product
 * picks the documentation folder that UserGuidePaths resolves under the install path. NodeToPath
 * builds the same backslash chain that FindNodeByTreePath walks, so a node can be stored as text
 * and found again.
 */
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using System;
using System.Collections;
using System.IO;

namespace BriteLio
{
	public class TreeListUtils
	{
		private TreeListUtils() {}

		/// <summary>
		/// Returns null for a null node and for any node whose Tag is empty or is not a
		/// UserGuideWrapper.
		/// </summary>
		public static UserGuideWrapper ToWrapper(TreeListNode node)
		{
			if (node == null)
				return null;
			if ((node.Tag != null) && (node.Tag is UserGuideWrapper))
				return (UserGuideWrapper)node.Tag;
			return null;
		}

		/// <summary>
		/// Depth-first search that checks each node before its children and returns the first whose
		/// resolved HtmlFile matches. The match ignores case and treats '\' and '/' the same, so
		/// "C:\Doc\a.htm" matches "c:/doc/A.HTM".
		/// </summary>
		public static TreeListNode FindNodeByPath(TreeListNodes nodes, string path)
		{
			path = path.ToLower();
			foreach (TreeListNode node in nodes)
			{
				UserGuideWrapper wrapper = ToWrapper(node);
				if (wrapper != null)
				{
					string file = UserGuidePaths.RootedPath(wrapper.HtmlFile);
					string lcfile = file.ToLower().Replace("\\", "/");
					string newPath = path.Replace("\\", "/");
					if (lcfile == newPath)
						return node;
				}
				// Nodes without a wrapper are still searched below.
				TreeListNode result = FindNodeByPath(node.Nodes, path);
				if (result != null)
					return result;
			}
			return null;
		}

		/// <summary>
		/// Walks one tree level for each segment, taking the first child whose column-0 text
		/// matches without regard to case. "A\B" finds child "b" of top-level "a". A missing
		/// segment at any level gives null, not the deepest partial match.
		/// </summary>
		public static TreeListNode FindNodeByTreePath(TreeListNodes nodes, string path)
		{
			if ((path == null) || (path == String.Empty ))
				return null;

			string treePath = path;
			string[] parts = treePath.Split(new char[] {'\\'});
			TreeListNodes currentNodes = nodes;
			TreeListNode result = null;
			for (int i = 0; i < parts.Length; i ++)
			{
				result = null;
				for (int j = 0; j < currentNodes.Count; j ++)
				{
					if (string.Compare(parts[i], currentNodes[j].GetDisplayText(0), true) == 0)
					{
						result = currentNodes[j];
						break;
					}
				}
				if (result == null)
					break;
				currentNodes = result.Nodes;
			}
			return result;
		}

		public static TreeListNode FindNodeByTreePath(TreeList treeList, string path)
		{
			if (treeList == null)
				return null;
			return FindNodeByTreePath(treeList.Nodes, path);
		}

		/// <summary>
		/// Only top-level nodes are checked, and product names must match exactly, including case.
		/// </summary>
		public static ArrayList GetRootNodesByProduct(TreeList treeList, string name)
		{
			ArrayList result = new ArrayList();
			if (treeList == null)
				return result;
			if (!treeList.HasChildren)
				return result;
			for (int i = 0; i < treeList.Nodes.Count; i ++)
			{
				TreeListNode node = treeList.Nodes[i];
				UserGuideWrapper wrapper = ToWrapper(node);
				if (wrapper != null)
				{
					if (wrapper.Entry.Product == name)
					result.Add(node);
				}
			}
			return result;
		}
 
		/// <summary>
		/// True when the node's own product is non-empty and differs from its root's product, so a
		/// root node is never a path topic.
		/// </summary>
		public static bool IsPathTopic(TreeListNode node)
		{
			if (node == null)
				return false;
			string currentProduct = GetProduct(node);
			UserGuideWrapper wrapper = ToWrapper(node);
			if (wrapper == null)
				return false;
			string s = wrapper.Entry.Product;
			if ((s != null) && (s.Length > 0) && (s != currentProduct))
				return true;
			return false;
		}

		public static bool IsPathTopic(TreeListNode node, string name)
		{
			if (node == null)
				return false;
			string currentProduct = GetProduct(node);
			UserGuideWrapper wrapper = ToWrapper(node);
			if (wrapper == null)
				return false;
			string s = wrapper.Entry.Product;
			if ((s != null) && (s.Length > 0) && (s != currentProduct) && (s == name))
				return true;
			return false;
		}

		/// <summary>
		/// A matching node is added without searching its subtree; only non-matching nodes are
		/// descended into.
		/// </summary>
		public static void CollectPathNodesByProduct(ArrayList result, TreeListNodes nodes, string name)
		{
			if ((result == null) || (nodes == null) || (name == null))
				return;
			for (int i = 0; i < nodes.Count; i ++)
			{
				TreeListNode node = nodes[i];
				if (IsPathTopic(node, name))
					result.Add(node);
				else
					CollectPathNodesByProduct(result, node.Nodes, name);
			}
		}

		/// <summary>
		/// Returns null for a null tree but an empty list for an empty tree.
		/// </summary>
		public static ArrayList GetPathNodesByProduct(TreeList treeList, string name)
		{
			ArrayList result = new ArrayList();
			if (treeList == null)
				return null;

			if (!treeList.HasChildren)
				return result;
			CollectPathNodesByProduct(result, treeList.Nodes, name);
			return result;
		}

		public static TreeListNode GetRootParentNode(TreeListNode node)
		{
			if (node == null)
				return null;
			return node.RootNode;
		}

		public static string GetDocumentationFolderPath(TreeListNode node)
		{
			string product = GetProduct(node);
			if (product.Length == 0)
				return String.Empty;
			string result = UserGuidePaths.GetProductDocumentationFolder(product);
			// Falls back to the ZenmeRix documentation folder when the product folder resolves to
			// empty.
			if (result.Length == 0)
				result = UserGuidePaths.ZenmeRixPath;
			return result;
		}

		public static string GetProduct(TreeListNode node)
		{
			TreeListNode rootNode = GetRootParentNode(node);
			if (rootNode == null)
				return String.Empty;
			UserGuideWrapper wrapper = ToWrapper(rootNode);
			if (wrapper == null)
				return String.Empty;
			return wrapper.Entry.Product;
		}

		/// <summary>
		/// With an empty folder, Path.Combine returns the file name unchanged; a rooted HtmlFile
		/// also replaces the folder.
		/// </summary>
		public static string GetDocumentationFilePath(TreeListNode node)
		{
			UserGuideWrapper wrapper = ToWrapper(node);
			if (wrapper == null)
				return String.Empty;
			string file = wrapper.HtmlFile;
			string folder = GetDocumentationFolderPath(node);
			return System.IO.Path.Combine(folder, file);
		}

		/// <summary>
		/// Top-level nodes have no parent, so their siblings are the tree's own node collection.
		/// </summary>
		public static TreeListNodes GetNodeContainer(TreeListNode node)
		{
			if (node.ParentNode != null)
				return node.ParentNode.Nodes;
			else
				return node.TreeList.Nodes;
		}

		public static int GetNodeIndex(TreeListNode node)
		{
			TreeListNodes nodes = GetNodeContainer(node);
			if (nodes == null)
				return -1;
			return nodes.IndexOf(node);
		}

		/// <summary>
		/// Prepends each ancestor's column-0 text: for leaf "C" under "B" under "A", the result is
		/// "A\B\C".
		/// </summary>
		public static string NodeToPath(TreeListNode node, string startWith)
		{
			string result = startWith;
			while (node != null)
			{
				result = node.GetDisplayText(0) + "\\" + result;
				node = node.ParentNode;
			}
			return result;
		}

		public static string NodeToPath(TreeListNode node)
		{
			if (node == null)
				return "";
			return NodeToPath(node.ParentNode, node.GetDisplayText(0));
		}
	}
}
