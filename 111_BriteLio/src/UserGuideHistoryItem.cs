/*
 * A history entry pairing a tree node with display text; the constructor leaves FileName null
 * until a caller assigns it.
 */
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;


namespace BriteLio
{
	public class UserGuideHistoryItem
	{
		private TreeListNode _Node;
		private string _Text;
		private string _FileName;

		public UserGuideHistoryItem(TreeListNode aNode, string aText)
		{
			_Node = aNode;
			_Text = aText;
		}
	
		public TreeListNode Node
		{
			get {return _Node;}
			set {_Node = value;}
		}

		public string Text
		{
			get {return _Text;}
			set {_Text = value;}
		}

		public string FileName
		{
			get {return _FileName;}
			set {_FileName = value;}
		}
	}
}
