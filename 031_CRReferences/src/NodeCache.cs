using System.Collections;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace CR_References {
	/// <summary>
	/// The group nodes of the usage tree, by their parent node (none for the top level) and the
	/// key of what they group.
	/// </summary>
	public sealed class NodeCache {
		static readonly object TopLevel = new object();
		static readonly Hashtable _Nodes = new Hashtable();
		private NodeCache() { }
		public static TreeListNode GetNode(TreeListNode parent, object key) {
			Hashtable children = (Hashtable)_Nodes[parent == null ? TopLevel : parent];
			return children == null || key == null ? null : (TreeListNode)children[key];
		}
		public static void AddNode(TreeListNode parent, object key, TreeListNode node) {
			if (key == null)
				return;
			object parentKey = parent == null ? TopLevel : parent;
			Hashtable children = (Hashtable)_Nodes[parentKey];
			if (children == null) {
				children = new Hashtable();
				_Nodes[parentKey] = children;
			}
			children[key] = node;
		}
		public static void Clear() {
			_Nodes.Clear();
		}
	}
}
