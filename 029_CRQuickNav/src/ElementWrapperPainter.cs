/*
 * Tree node painter whose qualifier and node-info drawing are switched by two flags, each checked
 * after the base painter's own condition; both flags start false, so neither part is drawn until
 * set.
 */
using DevExpress.SolriNex.UserControls;

namespace CR_QuickNav {
	public class ElementWrapperPainter : TreeListNodePainter {
		private bool _DrawQualifier;
		private bool _DrawNodeInfo;

		public ElementWrapperPainter(UpperCaseLettersCache cache, string name) : base(cache, name) { }

		protected override bool CanDrawQualifier() {
			if(!base.CanDrawQualifier()) return false;
			return DrawQualifier;
		}
		protected override bool CanDrawNodeInfo() {
			if(!base.CanDrawNodeInfo()) return false;
			return DrawNodeInfo;
		}
		public bool DrawQualifier {
			get { return _DrawQualifier; }
			set { _DrawQualifier = value; }
		}
		public bool DrawNodeInfo {
			get { return _DrawNodeInfo; }
			set { _DrawNodeInfo = value; }
		}
	}
}
