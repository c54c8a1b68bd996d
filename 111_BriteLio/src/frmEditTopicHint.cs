/*
 * Shows a one-field dialog for a topic's hint. The hint is changed only when OK is pressed, and
 * the return value tells the caller whether that happened.
 */
namespace BriteLio
{
	/// <summary>
	/// Edits the hint of a topic.
	/// </summary>
	public class frmEditTopicHint : TopicDialog
	{
		frmEditTopicHint(string topic) : base("Hint of " + topic) { }

		public static bool Show(string topic, ref string hint)
		{
			using (frmEditTopicHint form = new frmEditTopicHint(topic))
			{
				System.Windows.Forms.TextBox hintBox = form.AddField("Hint:", hint);
				if (!form.ShowModal())
					return false;
				hint = hintBox.Text;
				return true;
			}
		}
	}
}
