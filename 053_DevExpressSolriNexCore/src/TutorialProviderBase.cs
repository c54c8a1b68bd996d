/*
 * A plug-in extension that supplies a tutorial page: TutorialPath stores its location in the
 * tutorial tree through _Name, and GetTutorialText returns empty text unless overridden.
 */
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	public abstract class TutorialProviderBase : PlugInExtension
	{
		[DescriptionAttribute("Path to this tutorial page in the treelist."), Category("SolriNex")]
        public string TutorialPath
        {
		    get {return _Name;}
		    set {_Name = value;}
		}

		public virtual string GetTutorialText()
		{
			return "";
		}
    }
}
