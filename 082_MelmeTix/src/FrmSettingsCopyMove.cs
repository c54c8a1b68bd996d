using System;
using System.IO;
using System.Windows.Forms;

namespace MelmeTix
{
	/// <summary>
	/// Asks what becomes of the settings when their folder changes: copied to the new folder, moved
	/// there (the old files deleted), or left where they are; then does it. A file the new folder
	/// holds already is kept.
	/// </summary>
	public class FrmSettingsCopyMove : Form
	{
		RadioButton rbCopy;
		RadioButton rbMove;
		RadioButton rbLeave;

		public FrmSettingsCopyMove(string oldPath, string newPath)
		{
			Label lblPrompt = new Label();
			lblPrompt.SetBounds(8, 8, 384, 32);
			lblPrompt.Text = String.Format("The settings folder changes from \"{0}\" to \"{1}\". What becomes of the settings there?", oldPath, newPath);
			rbCopy = new RadioButton();
			rbCopy.SetBounds(16, 44, 360, 20);
			rbCopy.Text = "Copy them to the new folder";
			rbCopy.Checked = true;
			rbMove = new RadioButton();
			rbMove.SetBounds(16, 66, 360, 20);
			rbMove.Text = "Move them to the new folder";
			rbLeave = new RadioButton();
			rbLeave.SetBounds(16, 88, 360, 20);
			rbLeave.Text = "Leave them where they are";
			Button btnOK = new Button();
			btnOK.SetBounds(317, 116, 75, 23);
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			AcceptButton = btnOK;
			Controls.AddRange(new Control[] { lblPrompt, rbCopy, rbMove, rbLeave, btnOK });
			ClientSize = new System.Drawing.Size(400, 147);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Settings folder";
		}

		/// <summary>
		/// Asks, then copies or moves the settings from the old folder to the new one.
		/// </summary>
		public static void MigrateSettings(IWin32Window owner, string oldPath, string newPath)
		{
			if (String.IsNullOrEmpty(oldPath) || !Directory.Exists(oldPath))
				return;
			using (FrmSettingsCopyMove form = new FrmSettingsCopyMove(oldPath, newPath))
			{
				if (form.ShowDialog(owner) != DialogResult.OK || form.rbLeave.Checked)
					return;
				CopyFolder(oldPath, newPath, form.rbMove.Checked);
			}
		}

		static void CopyFolder(string source, string target, bool move)
		{
			Directory.CreateDirectory(target);
			foreach (string file in Directory.GetFiles(source))
			{
				string targetFile = Path.Combine(target, Path.GetFileName(file));
				if (!File.Exists(targetFile))
					File.Copy(file, targetFile);
				if (move)
					File.Delete(file);
			}
			foreach (string folder in Directory.GetDirectories(source))
				CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)), move);
			if (move && Directory.GetFileSystemEntries(source).Length == 0)
				Directory.Delete(source);
		}
	}
}
