using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace BriteLio
{
	/// <summary>
	/// Edits the product of the topic of a node of the user guide's tree.
	/// </summary>
	public class frmEditProduct : TopicDialog
	{
		frmEditProduct() : base("Product of Topic") { }

		public static void Show(TreeListNode node)
		{
			UserGuideWrapper wrapper = UserGuideWindow.GetWrapper(node);
			if (wrapper == null || wrapper.Entry == null)
				return;
			using (frmEditProduct form = new frmEditProduct())
			{
				System.Windows.Forms.TextBox productBox = form.AddField("Product:", wrapper.Entry.Product);
				if (form.ShowModal())
					wrapper.Entry.Product = productBox.Text;
			}
		}
	}
}
