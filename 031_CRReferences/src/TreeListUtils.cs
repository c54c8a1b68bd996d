/*
 * Builds one branch of a tree list for a single reference: optional project, file, namespace, type
 * and member nodes, then a leaf for the reference itself. Ancestor nodes are reused when NodeCache
 * already holds one for the same parent node and key, so references in the same context share a
 * branch. Reference leaves are not cached, so each call appends a new leaf. Every created node
 * stores its NodeInfo in Tag and starts expanded.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
namespace CR_References {
	public sealed class TreeListUtils {
		private TreeListUtils() { }
		/// <summary>
		/// Namespaces are keyed by Name, so distinct namespace elements with one name share a node;
		/// other levels key by the element itself.
		/// </summary>
		private static TreeListNode AddParentNodeToList(TreeList list, TreeListNode parentNode, IElement element, object elementIndex, int index) {
			TreeListNode result = null;
			if (list == null || element == null)
				return result;
			result = NodeCache.GetNode(parentNode, elementIndex);
			if(result != null)
				return result;
			NodeInfo info = NodeInfo.Create(element, index);
			if (info == null)
				return null;
			TreeListNode node = AddNode(list, parentNode, info);
			NodeCache.AddNode(parentNode, elementIndex, node);
			return node;
		}
		private static TreeListNode AddReference(TreeList list, TreeListNode parentNode, LineReaderBase lineReader, IElement reference, int index) {
			if (list == null || lineReader == null || reference == null)
				return null;          
			NodeInfo info = NodeInfo.Create(lineReader, reference, index);
			return AddNode(list, parentNode, info);
		}
		private static TreeListNode AddNode(TreeList list, TreeListNode parentNode, NodeInfo info) {
			TreeListNode result = null;
			if (list == null || info == null)
				return result;
			// The row's single column shows QuickText; a null parent makes a top-level node.
			result = list.AppendNode(new object[] {info.QuickText}, parentNode);
			result.Tag = info;
			result.StateImageIndex = info.ImageIndex;
			result.Expanded = true;
			return result;
		}
		public static void AddReferenceToList(TreeList list, LineReaderBase lineReader, IElement reference, bool showProjects, bool showNamespaces, bool showFiles, bool showClasses, bool showMembers, GroupingOption sortOption, int index) {
			if (list == null || lineReader == null || reference == null)
				return;
			SourceFile file = reference.Files[0] as SourceFile;
			TreeListNode lastNode = null;//Contains the node for the child most element 
			if (file != null) {
				ProjectElement project = file.Project;
				if (showProjects && project != null) {
					// Each level chains off lastNode, so disabled levels are skipped: with only
					// projects and members shown, the result is project, member, reference. If a
					// level returns null, lastNode resets and the next level starts at the top.
					lastNode = AddParentNodeToList(list, lastNode, project, project, index);
				}
				if (showFiles) {
					lastNode = AddParentNodeToList(list, lastNode, file, file, index);
				}
			}
			if (showNamespaces) {
				INamespaceElement namespaceElement = reference.ParentNamespace;
				if (namespaceElement != null) {
					lastNode = AddParentNodeToList(list, lastNode, namespaceElement, namespaceElement.Name, index);
				}
			}
			if (showClasses) {
				ITypeElement classElement = reference.ParentType;
				if (classElement != null) {
					lastNode = AddParentNodeToList(list, lastNode, classElement, classElement, index);
				}
			}
			IMemberElement memberElement = reference.ParentMember;
			if (showMembers && memberElement != null) {
				lastNode = AddParentNodeToList(list, lastNode, memberElement, memberElement, index);
			}
			lastNode = AddReference(list, lastNode, lineReader, reference, index);
		}
	}
}
