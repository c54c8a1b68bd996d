using System;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;


namespace CR_Templates
{
	public partial class optTemplateEditor : OptionsPage
	{

		#region tlTemplates methods

		public bool ImportCategory(TemplateCategory category)
		{
			if(category == null) return false;

			string[] categoryNames = GetCategoryNames();
			string name = category.Name;

			// A new name is added whole. An existing name is merged, and a failed merge returns
			// before the list is refreshed.
			if(!CheckForExistence(categoryNames, name))
				AddCategoryToCollection(category);
			else
			{
				if(!DoImportTemplates(category, categoryNames, name))
					return false;
			}

			UpdateTemplatesList();
			return true;
		}

		public void GotoImportedCategory(TemplateCategory category)
		{
			if(category == null) return;

			string name = category.Name;

			// Only top-level nodes are searched, matched by their displayed name. The first equal
			// name wins, and nothing happens if none is found.
			for(int i = 0; i < tlTemplates.Nodes.Count; i++)
			{
				TreeListNode node = tlTemplates.Nodes[i];
				string nodeName = node.GetDisplayText(tlcName);

				if(name == nodeName)
				{
					SetFocusedNode(node);
					// The node set by SetFocusedNode is expected to be the focused node here, so
					// it can be expanded.
					tlTemplates.FocusedNode.Expanded = true;
					return;
				}
			}
		}

		#endregion

		#region miImport

		private void miImport_Click(object sender, EventArgs e)
		{
			if(dlgOpen.ShowDialog() != DialogResult.OK) return;

			string fileName = dlgOpen.FileName;

			if(!CheckFileName(fileName)) return;

			// The previous cursor is restored in finally, so it comes back even on an early return
			// or after an import error.
			Cursor prevCursor = Cursor.Current;

			try
			{
				Cursor.Current = Cursors.WaitCursor;

				TemplateCategory category = LoadCategory(fileName);
				// A rejected category ends the import before anything changes. The finally block
				// still restores the cursor.
				if(!CheckCategory(category)) return;
				
				// The page only navigates when the import really changed the list.
				if(ImportCategory(category))
					GotoImportedCategory(category);
			}
			catch
			{
				ShowImportErrorMsg();
			}

			finally
			{
				Cursor.Current = prevCursor;
			}
		}

		#endregion

		#region btnBrowseBack

		private void btnBrowseBack_Click(object sender, EventArgs e)
		{
			if(_BackHistory.Count <= 0) return;
			
			TreeListNode node = (TreeListNode)_BackHistory.Pop();

			// The popped node may have been removed from the tree since it was recorded. In that
			// case it is dropped without being pushed to the other stack.
			if((node != null) && (tlTemplates.FindNodeByID(node.Id) != null))
            {
				// The focused node is pushed before ShowNode moves the focus, so Forward can
				// return to it.
				_ForwardHistory.Push(tlTemplates.FocusedNode);
				ShowNode(node);
			}

			// This runs even when the popped node was stale, so the buttons reflect the shorter
			// stack.
			EnableBrowseButtons();
		}

		#endregion

		#region btnBrowseForward

		private void btnBrowseForward_Click(object sender, EventArgs e)
		{
			if(_ForwardHistory.Count <= 0) return;
			
			TreeListNode node = (TreeListNode)_ForwardHistory.Pop();

			if((node != null) && (tlTemplates.FindNodeByID(node.Id) != null))
            {
				// This mirrors Back: the current node goes onto the back stack before moving.
				_BackHistory.Push(tlTemplates.FocusedNode);
				ShowNode(node);
			}

			EnableBrowseButtons();
		}

		#endregion

		#region btnSearchDeep

		private void btnSearchDeep_Click(object sender, EventArgs e)
		{
			DoSearch(edSearch.Text, false, SearchType.Deep);
		}

		#endregion

		#region edExpansion

		private void edExpansion_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Escape)
            {
                // Escape closes the hosting form only when there is one. Otherwise the key is left
                // unhandled.
                Form form = FindForm();
                if(form != null)
                {
                    form.Close();
                    e.Handled = true;
                }
            }
        }

		#endregion

		#region miCollapseNodes

		private void miCollapseNodes_Click(object sender, EventArgs e)
		{
			tlTemplates.CollapseAll();
		}

		#endregion

		#region Inner Types

		public enum CheckOption
        {
            Ignored,
            Mixed,
            Selected,
        }

        enum EnableState
        {
            None,
            Category,
            Template,
        }

		#endregion

		#region Properties

		public TemplateWrapper Current
		{
			get
			{
				return _Current;
			}
			set
			{
				// Setting this always refreshes the controls, even when the same wrapper is
				// assigned again.
				_Current = value;
				TransferCurrentToControls();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Template SelectTemplate
		{
			set{_SelectTemplate = value;}
		}

		#endregion
	}

	#region PartialMatchTemplates
	/// <summary>
	/// Allows quick access to templates that might be a partial match with a set of characters
	/// Example: the characters 'BS' might match a template called 'BeginStatement' but not 'Bool'
	/// 
	/// IMPORTANT!
	/// *Only templates that contain special characters are loaded*
	/// (e.g. 'BTest' isn't loaded, but 'B.Test' is)
	/// </summary>
	public class PartialMatchTemplates
	{
		#region TemplatePair 
		private class TemplatePair
		{
			public TemplatePair(Template key, Template value)
			{
				_Key = key;
				_Value = value;
			}
			private Template _Key;
			public Template Key 
			{
				get{ return _Key;}
				set{ _Key = value;}
			}
			private Template _Value;
			public Template Value
			{
				get{ return _Value;}
				set{ _Value = value;}
			}
		}
		#endregion

		/// <summary>
		/// Hash from special characters to pairs of templates as they appear in the template name before/after the character
		/// 
		/// Note: List contains keys only for templates that contain special characters
		///       Example: 'Bool' stays out of the list but 'Bo.ol' is added
		/// </summary>
		private Hashtable	_SpecialCharHash = null;                                                            

		public PartialMatchTemplates(TemplateList list)
		{
			LoadTemplates(list);
		}


        #region load

        void LoadTemplates(TemplateList list)
        {
			if(list == null) return;

			for(int i=0; i < list.Count; i++)
			{
				Template template = list[i];
				AddTemplate(template);
			}
        }

		void AddTemplate(Template template)
		{
			if (template == null) return;

			string name = template.Name;
			if(name == null || name.Length == 0) return;

			StringBuilder sb = new StringBuilder();

			int iLen = name.Length;

			for(int i=0; i < iLen ; i++)
			{
				char ch = name[i];

				if( IsSpecialChar(ch))
				{
					//--- add left part to Special Char List

					string left = sb.ToString();
					
					// A name that starts with a special character adds nothing for that character,
					// since the prefix is empty.
					if(left.Length > 0)
						AddSpecialCharHash(ch, left, template);
				}

				// The special character is appended after the check, so a later prefix includes
				// it: 'a.b.c' stores 'a' under '.' and then 'a.b' under '.'.
				sb.Append(ch);
			}
		}

		void AddSpecialCharHash(char ch, string item, Template target)
		{
			//--- ensure creation of list
			if(_SpecialCharHash == null)
				_SpecialCharHash = new Hashtable();
			
			ArrayList list = null;

			if(_SpecialCharHash.Contains(ch))
				list = _SpecialCharHash[ch] as ArrayList;
			else
			{
				list = new ArrayList();
				_SpecialCharHash.Add(ch, list);
			}

			// The prefix is wrapped as a Template only so that its NameMatches can be used on the
			// typed text later. The pair keeps the real template as its Value for the context
			// check.
			Template key = new Template(item);
			TemplatePair pair = new TemplatePair(key, target);
			list.Add(pair);
		}

        #endregion

		/// <summary>
		/// get list of TemplatePair pairs that MIGHT match a template name before the given character
		/// </summary>
		/// <param name="ch">last charcter typed (e.g. '.')</param>
		/// <param name="left">characters before ch (and most likely after the previous special character)</param>
		private ArrayList GetMatchingPairs(char ch, string left)
		{
			ArrayList plMatching = new ArrayList();                // list of pairs that might match

			//--- get pair list for the starter character
			ArrayList pairList = _SpecialCharHash[ch] as ArrayList;

			//--- none found
			if(pairList == null || pairList.Count == 0) return plMatching;
			
			int count = pairList.Count;

			for(int i=0; i < count; i++)
			{
				TemplatePair pair = pairList[i] as TemplatePair;

				Template template = pair.Key;
				
				if(template != null)
				{
					if(template.NameMatches(left))
						plMatching.Add(pair);
				}
			}

			return plMatching;
		}

		/// <summary>
		/// check if template is valid in current context
		/// </summary>
		bool CheckTemplateContext(Template template)
		{
			if(template == null) return false;

			TemplateDataCollection dataCollection = template.Items;
			int count = dataCollection.Count;

			// The previous flag is saved and restored in the finally block, so an early return or
			// an exception from ContextMatches still leaves the global setting as it was.
			bool checkingAvailability = SolriNex.Templates.CheckingAvailability;
			SolriNex.Templates.CheckingAvailability = true;

			try
			{
				// A template is usable when any one of its items fits the current context. A
				// template with no items always fails.
				for(int i=0; i < count; i++)
				{
					TemplateData data = dataCollection[i];

					if(data.ContextMatches())
						return true;
				}
			}
			finally
			{
				SolriNex.Templates.CheckingAvailability = checkingAvailability;
			}

			return false;
		}

		/// <summary>
		/// return true if param char is special <br></br>
		/// any character not special will be loaded into special chararter list<br></br>
		/// and is expected to be checked before the first special character is typed
		/// </summary>
		public static bool IsSpecialChar(char ch)
		{
			//--- often used in templates
			if(ch == '?' || ch == '/' || ch == '\\') return false;

			//--- will be loaded anyway
			if(Char.IsLetterOrDigit(ch)) return false;

			//--- consider anything else special
			return true;
		}

		/// <summary>
		/// true if pattern found in list <br></br>
		/// anything that might be continuation is also as match
		/// </summary>
		public bool HasMatch(char ch, string left)
		{
			// An empty prefix never matches, which lines up with loading, where empty prefixes are
			// never stored.
			if(left == null || left.Length == 0) return false;

			// The hash is created lazily, so it stays null when no loaded name has a special
			// character after its first letter.
			if(_SpecialCharHash == null) return false;

			ArrayList matchingPairs = GetMatchingPairs(ch, left);
			if(matchingPairs == null || matchingPairs.Count == 0) return false;

			//--- at least one hit must conform to its context
			int count = matchingPairs.Count;
			for(int i=0; i < count; i++)
			{
				TemplatePair pair = matchingPairs[i] as TemplatePair;

				if(pair != null)
				{
					Template template = pair.Value;
					
					if(template != null)
					{
						//--- found one that matches its context availability
						if(CheckTemplateContext(template))
							return true;
					}
				}
			}

			//--- no matches in context found
			return false;
		}
	}
	#endregion
}
