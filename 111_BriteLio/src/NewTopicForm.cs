namespace BriteLio
{
	/// <summary>
	/// Asks for a new topic: its name and its file in the documentation folder.
	/// </summary>
	public class NewTopicForm : TopicDialog
	{
		NewTopicForm(string folder) : base("New Topic in " + folder) { }

		public static bool Show(ref string topic, ref string path, string folder)
		{
			using (NewTopicForm form = new NewTopicForm(folder))
			{
				System.Windows.Forms.TextBox topicBox = form.AddField("Topic:", topic);
				System.Windows.Forms.TextBox pathBox = form.AddField("File:", path);
				if (!form.ShowModal())
					return false;
				topic = topicBox.Text;
				path = pathBox.Text;
				return true;
			}
		}
	}
}
