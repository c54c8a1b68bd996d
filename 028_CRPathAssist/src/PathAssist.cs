using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Extensions;
using System.IO;


namespace CR_PathAssist
{
    /// <summary>
    /// Offers directory and file name completions while the caret is inside a string, through one
    /// Intellassist extension set up by the designer code below.
    /// </summary>
    public class PathAssist : StandardPlugIn
    {
        IntellassistExtension pathIntellassist;
        private System.ComponentModel.IContainer components;

        #region Register

		public PathAssist()
		{
            // required for Windows.Forms ClassDesigner support
            InitializeComponent();
		}

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

		#endregion

		/// <summary>
		/// BeginInit/EndInit bracket the settings so setup completes only after every property and
		/// the event handler are assigned.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pathIntellassist = new DevExpress.SolriNex.Extensions.IntellassistExtension(this.components);
			((System.ComponentModel.ISupportInitialize)(this.pathIntellassist)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// pathIntellassist
			this.pathIntellassist.ActivationOverrides.InCode = DevExpress.SolriNex.Extensions.IntellassistActivation.Never;
			this.pathIntellassist.ActivationOverrides.InComments = DevExpress.SolriNex.Extensions.IntellassistActivation.Never;
			this.pathIntellassist.ActivationOverrides.InStrings = DevExpress.SolriNex.Extensions.IntellassistActivation.Always;
			this.pathIntellassist.Description = "Suggests directories and file names in strings.";
			this.pathIntellassist.DisplayName = "Path Assist";
			this.pathIntellassist.ExtensionName = "PathIntellassist";
			this.pathIntellassist.Register = true;
			this.pathIntellassist.Useable.InStrings = true;
			this.pathIntellassist.GetSuggestions += new DevExpress.SolriNex.Extensions.GetIntellassistSuggestionsEventHandler(this.pathIntellassist_GetSuggestions);
			((System.ComponentModel.ISupportInitialize)(this.pathIntellassist)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		/// <summary>
		/// Builds suggestions from the text left of the caret plus the partial word; a missing
		/// drive prefix or a file system error yields none.
		/// </summary>
		private void pathIntellassist_GetSuggestions(DevExpress.SolriNex.Extensions.GetIntellassistSuggestionsEventArgs e)
		{
			if (!e.InString)
				return;
			string sValueToMatch = e.ValueToMatch;
			string toLeft = e.TextToLeft;

			if (toLeft == null)
				return;
			if (toLeft.Length < 3)
				return;
			// For "C:\foo\ba", idx is 2 and szDrive is "C:\"; with no separator, szDrive is empty
			// and matches no drive.
			int idx = toLeft.IndexOf(Path.DirectorySeparatorChar);
			if (idx == -1)
				idx = toLeft.IndexOf(Path.AltDirectorySeparatorChar);
          
			string szDrive = toLeft.Substring(0, idx + 1);
            
			string[] drives = Directory.GetLogicalDrives();
			bool bFoundDrive = false;
			foreach (string drv in drives)
			{
				if (String.Compare(drv, szDrive, true) == 0)
				{
					bFoundDrive = true;
					break;
				}
			}
			if (!bFoundDrive)
				return;
			string szDir;
			try
			{
				szDir = Path.GetDirectoryName(toLeft);
			}
			catch (ArgumentException) { return; }
			catch (IOException) { return; }
			// A bare root such as "C:\" gives null, so the root itself is searched.
			if (szDir == null)
				szDir = toLeft;
			if (!Directory.Exists(szDir))
				return;


			// idx marks where names start in full paths: for "C:\foo" it is 7, past the separator.
			if (szDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ||
				szDir.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				idx = szDir.Length;
			else
				idx = szDir.Length + 1;

			// Typed text after the last separator joins the partial word, e.g. "ba" + "r" gives
			// the pattern "bar*".
			sValueToMatch = toLeft.Substring(idx) + sValueToMatch;
			string[]    dirs;
			try
			{
				dirs = Directory.GetDirectories(szDir, sValueToMatch+"*");
			}
			catch (UnauthorizedAccessException) { return; }
			catch (ArgumentException) { return; }
			catch (IOException) { return; }

			foreach (string dir in dirs)
			{
				e.StandardPriorityList.Add(new IntellassistSuggestion(dir.Substring(idx)));                    
			}

 			// With a period in the pattern, file suggestions keep only the text after it: pattern
 			// "a.t" turns "a.txt" into "txt".
 			int iPeriod = sValueToMatch.LastIndexOf('.');
			String[]    files;
			try
			{
				files = Directory.GetFiles(szDir, sValueToMatch+"*");
			}
			catch (UnauthorizedAccessException) { return; }
			catch (ArgumentException) { return; }
			catch (IOException) { return; }
			foreach (string file in files)
			{                                
                string botton = file.Substring(idx);
                if (iPeriod >= 0)
                    botton = botton.Substring(iPeriod + 1);
				e.StandardPriorityList.Add( new IntellassistSuggestion(botton));                                
			}                
		}
    }
}
