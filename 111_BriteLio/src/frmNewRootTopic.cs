namespace BriteLio
{
	/// <summary>
	/// Asks for a new root topic: its name, its file and the product whose documentation holds it.
	/// </summary>
	public class frmNewRootTopic : TopicDialog
	{
		frmNewRootTopic() : base("New Root Topic") { }

		public static bool Show(ref string topic, ref string path, ref string product)
		{
			using (frmNewRootTopic form = new frmNewRootTopic())
			{
				System.Windows.Forms.TextBox topicBox = form.AddField("Topic:", topic);
				System.Windows.Forms.TextBox pathBox = form.AddField("File:", path);
				System.Windows.Forms.TextBox productBox = form.AddField("Product:", product);
				if (!form.ShowModal())
					return false;
				topic = topicBox.Text;
				path = pathBox.Text;
				product = productBox.Text;
				return true;
			}
		}
	}
}
