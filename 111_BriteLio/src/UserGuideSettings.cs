/*
 * Holds the user guide's options: two link prompts, a key-binding topic file name, a set of
 * boolean display flags, a text-clip name/value list and a logging flag. It moves them to and from
 * a DecoupledStorage. The constructor calls ResetToDefaults, so every field starts at its built-in
 * default. LoadFrom then overwrites each field from storage, falling back to the same defaults for
 * missing keys, and SaveTo writes them back under the same section and key names: strings in
 * Links, booleans in Config, and clips in their own TextClips section keyed by clip name.
 */
using System.Collections;
using System.Collections.Specialized;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Extensions;

using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
using DevExpress.SolriNex.PlugInCore;

namespace BriteLio {
	/// <summary>
	/// The setters compare and assign but raise no notification and do no validation, so a change
	/// takes effect only where a caller reads the value or passes the object to SaveTo.
	/// </summary>
	public class UserGuideSettings {
		#region Constants
		/// <summary>
		/// Default for CustomKeyBindingTopic; a bare file name with no folder.
		/// </summary>
		private const string STR_CustomKeyBindingsHTML = "custom_key_bindings.htm";
		/// <summary>
		/// Section and key names shared by LoadFrom and SaveTo; renaming one moves where a value is
		/// stored, and values saved under the old name then load as defaults.
		/// </summary>
		private const string STR_Config = "Config";
		private const string STR_Links = "Links";
		private const string STR_TextClips = "TextClips";
		private const string STR_ShowEditMenus = "ShowEditMenus";
		private const string STR_AdjustSplitter = "AdjustSplitter";
		private const string STR_NextTopic = "NextTopic";
		private const string STR_PrevTopic = "PrevTopic";
		private const string STR_CustomKeyBinding = "CustomKeyBinding";
		private const string STR_AutomaticLayout = "AutomaticLayout";
		private const string STR_PortraitLayout = "PortraitLayout";
		private const string STR_LandscapeLayout = "LandscapeLayout";
		private const string STR_RightLayout = "RightLayout";
		private const string STR_LeftLayout = "LeftLayout";
		private const string STR_ShowSectionLinks = "ShowSectionLinks";
		private const string STR_ShowMemberLinks = "ShowMemberLinks";
		private const string STR_ShowInheritedMembers = "ShowInheritedMembers";
		private const string STR_ShowHiddenMembers = "ShowHiddenMembers";
		private const string STR_LogMessages = "LogMessages";
		
		/// <summary>
		/// The %title% token is stored literally in the prompt; nothing in this class substitutes
		/// it.
		/// </summary>
		private const string STR_NextTopicDeafult = "Next - %title%";
		private const string STR_PrevTopicDefault = "Previous - %title%";
		private const bool BOOL_ShowEditMenusDefault = false;
		private const bool BOOL_AdjustSplitterDefault = false;
		private const bool BOOL_AutomaticLayoutDefault = false;
		/// <summary>
		/// Portrait/Landscape and Right/Left are independent flags with their own defaults; nothing
		/// here keeps exactly one of each pair set.
		/// </summary>
		private const bool BOOL_PortraitLayoutDefault = true;
		private const bool BOOL_LandscapeLayoutDefault = false;
		private const bool BOOL_RightLayoutDefault = true;
		private const bool BOOL_LeftLayoutDefault = false;
		private const bool BOOL_ShowSectionLinksDefault = false;
		private const bool BOOL_ShowMemberLinksDefault = false;
		private const bool BOOL_ShowInheritedMembersDefault = false;
		private const bool BOOL_ShowHiddenMembersDefault = false;
		private const bool BOOL_LogMessagesDefault = false;
		#endregion
		#region Fields
		private string _NextTopicPrompt;
		private string _PrevTopicPrompt;
		private string _CustomKeyBindingTopic;


		private bool _ShowEditMenus;
		private bool _AdjustSplitter;
		private bool _AutomaticLayout;
		private bool _PortraitLayout;
		private bool _LandscapeLayout;
		private bool _RightLayout;
		private bool _LeftLayout;
		private bool _ShowSectionLinks;
		private bool _ShowMemberLinks;
		private bool _ShowInheritedMembers;
		private bool _ShowHiddenMembers;
		/// <summary>
		/// Created empty by ResetToDefaults and rebuilt by each LoadFrom, so it is non-null unless
		/// a caller assigns null through TextClips.
		/// </summary>
		private NameValueCollection _TextClips;
		private bool _LogMessages;
		#endregion
		public UserGuideSettings() {
			ResetToDefaults();
		}
		/// <summary>
		/// A null storage leaves every value unchanged. Otherwise all fields are replaced: stored
		/// values win, and missing keys get the defaults, not the previous in-memory values.
		/// </summary>
		public void LoadFrom(DecoupledStorage storage) {
			if(storage == null)
				return;

			this._NextTopicPrompt = storage.ReadString(STR_Links, STR_NextTopic, STR_NextTopicDeafult);
			this._PrevTopicPrompt = storage.ReadString(STR_Links, STR_PrevTopic, STR_PrevTopicDefault);
			this._CustomKeyBindingTopic = storage.ReadString(STR_Links, STR_CustomKeyBinding, STR_CustomKeyBindingsHTML);
			this._ShowEditMenus = storage.ReadBoolean(STR_Config, STR_ShowEditMenus, BOOL_ShowEditMenusDefault);
			this._AdjustSplitter = storage.ReadBoolean(STR_Config, STR_AdjustSplitter, BOOL_AdjustSplitterDefault);
			this._AutomaticLayout = storage.ReadBoolean(STR_Config, STR_AutomaticLayout, BOOL_AutomaticLayoutDefault);
			this._PortraitLayout = storage.ReadBoolean(STR_Config, STR_PortraitLayout, BOOL_PortraitLayoutDefault);
			this._LandscapeLayout = storage.ReadBoolean(STR_Config, STR_LandscapeLayout, BOOL_LandscapeLayoutDefault);
			this._RightLayout = storage.ReadBoolean(STR_Config, STR_RightLayout, BOOL_RightLayoutDefault);
			this._LeftLayout = storage.ReadBoolean(STR_Config, STR_LeftLayout, BOOL_LeftLayoutDefault);
			this._ShowSectionLinks = storage.ReadBoolean(STR_Config, STR_ShowSectionLinks, BOOL_ShowSectionLinksDefault);
			this._ShowMemberLinks = storage.ReadBoolean(STR_Config, STR_ShowMemberLinks, BOOL_ShowMemberLinksDefault);
			this._ShowInheritedMembers = storage.ReadBoolean(STR_Config, STR_ShowInheritedMembers, BOOL_ShowInheritedMembersDefault);
			this._ShowHiddenMembers = storage.ReadBoolean(STR_Config, STR_ShowHiddenMembers, BOOL_ShowHiddenMembersDefault);
			this._LogMessages = storage.ReadBoolean(STR_Config, STR_LogMessages, BOOL_LogMessagesDefault);

			// A new collection is built instead of clearing the old one, so a collection a caller
			// fetched earlier through TextClips keeps its old contents.
			this._TextClips = new NameValueCollection();
			// A null key list, as for an absent section, leaves the clip list empty; each clip's
			// value defaults to an empty string.
			string[] keys = storage.GetKeys(STR_TextClips);
			if(keys != null) {
				for(int i = 0; i < keys.Length; ++i) {
					this._TextClips.Add(keys[i], storage.ReadString(STR_TextClips, keys[i], string.Empty));
				}
			}
		}
		/// <summary>
		/// A null storage writes nothing. Otherwise every scalar is written on each call, even when
		/// it equals its default.
		/// </summary>
		public void SaveTo(DecoupledStorage storage) {
			if(storage == null)
				return;

			storage.WriteString(STR_Links, STR_NextTopic, this._NextTopicPrompt);
			storage.WriteString(STR_Links, STR_PrevTopic, this._PrevTopicPrompt);
			storage.WriteString(STR_Links, STR_CustomKeyBinding, this._CustomKeyBindingTopic);
			storage.WriteBoolean(STR_Config, STR_ShowEditMenus, this._ShowEditMenus);
			storage.WriteBoolean(STR_Config, STR_AdjustSplitter, this._AdjustSplitter);
			storage.WriteBoolean(STR_Config, STR_AutomaticLayout, this._AutomaticLayout);
			storage.WriteBoolean(STR_Config, STR_PortraitLayout, this._PortraitLayout);
			storage.WriteBoolean(STR_Config, STR_LandscapeLayout, this._LandscapeLayout);
			storage.WriteBoolean(STR_Config, STR_RightLayout, this._RightLayout);
			storage.WriteBoolean(STR_Config, STR_LeftLayout, this._LeftLayout);
			storage.WriteBoolean(STR_Config, STR_ShowSectionLinks, this._ShowSectionLinks);
			storage.WriteBoolean(STR_Config, STR_ShowMemberLinks, this._ShowMemberLinks);
			storage.WriteBoolean(STR_Config, STR_ShowInheritedMembers, this._ShowInheritedMembers);
			storage.WriteBoolean(STR_Config, STR_ShowHiddenMembers, this._ShowHiddenMembers);
			storage.WriteBoolean(STR_Config, STR_LogMessages, this._LogMessages);

			// Erasing first keeps clips removed from the collection from surviving in storage;
			// with a null collection the section ends up empty and the next LoadFrom yields no
			// clips.
			storage.EraseSection(STR_TextClips);
			if(this._TextClips != null) {
				ICollection keys = _TextClips.Keys;
				IEnumerator e = keys.GetEnumerator();
				while(e.MoveNext()) {
					string key = (string)e.Current;
					// The indexer joins all values of a key with commas, so a key added twice is
					// stored as one combined string and reloads as a single value.
					string name = this._TextClips[key];
					storage.WriteString(STR_TextClips, key, name);
				}
			}
		}
		/// <summary>
		/// Restores the in-memory values only; storage is untouched until SaveTo is called.
		/// </summary>
		public void ResetToDefaults() {
			this._NextTopicPrompt = STR_NextTopicDeafult;
			this._PrevTopicPrompt = STR_PrevTopicDefault;
			this._CustomKeyBindingTopic = STR_CustomKeyBindingsHTML;
			this._ShowEditMenus = BOOL_ShowEditMenusDefault;
			this._AdjustSplitter = BOOL_AdjustSplitterDefault;
			this._AutomaticLayout = BOOL_AutomaticLayoutDefault;
			this._PortraitLayout = BOOL_PortraitLayoutDefault;
			this._LandscapeLayout = BOOL_LandscapeLayoutDefault;
			this._RightLayout = BOOL_RightLayoutDefault;
			this._LeftLayout = BOOL_LeftLayoutDefault;
			this._ShowSectionLinks = BOOL_ShowSectionLinksDefault;
			this._ShowMemberLinks = BOOL_ShowMemberLinksDefault;
			this._ShowInheritedMembers = BOOL_ShowInheritedMembersDefault;
			this._ShowHiddenMembers = BOOL_ShowHiddenMembersDefault;
			// Replaced rather than cleared, for the same reason as in LoadFrom.
			this._TextClips = new NameValueCollection();
			this._LogMessages = BOOL_LogMessagesDefault;
		}
		#region Properties
		public string NextTopicPrompt {
			get { return this._NextTopicPrompt; }
			set {
				if(this._NextTopicPrompt == value)
					return;

				this._NextTopicPrompt = value;

			}
		}
		public string PrevTopicPrompt {
			get { return this._PrevTopicPrompt; }
			set {
				if(this._PrevTopicPrompt == value)
					return;

				this._PrevTopicPrompt = value;

			}
		}
		public string CustomKeyBindingTopic {
			get { return this._CustomKeyBindingTopic; }
			set {
				if(this._CustomKeyBindingTopic == value)
					return;

				this._CustomKeyBindingTopic = value;

			}
		}
		public bool ShowEditMenus {
			get { return this._ShowEditMenus; }
			set {
				if(this._ShowEditMenus == value)
					return;

				this._ShowEditMenus = value;

			}
		}
		public bool AdjustSplitter {
			get { return this._AdjustSplitter; }
			set {
				if(this._AdjustSplitter == value)
					return;

				this._AdjustSplitter = value;

			}
		}
		public bool AutomaticLayout {
			get { return this._AutomaticLayout; }
			set {
				if(this._AutomaticLayout == value)
					return;

				this._AutomaticLayout = value;

			}
		}
		public bool PortraitLayout {
			get { return this._PortraitLayout; }
			set {
				if(this._PortraitLayout == value)
					return;

				this._PortraitLayout = value;

			}
		}
		public bool LandscapeLayout {
			get { return this._LandscapeLayout; }
			set {
				if(this._LandscapeLayout == value)
					return;

				this._LandscapeLayout = value;

			}
		}
		public bool RightLayout {
			get { return this._RightLayout; }
			set {
				if(this._RightLayout == value)
					return;

				this._RightLayout = value;

			}
		}
		public bool LeftLayout {
			get { return this._LeftLayout; }
			set {
				if(this._LeftLayout == value)
					return;

				this._LeftLayout = value;

			}
		}
		public bool ShowSectionLinks {
			get { return this._ShowSectionLinks; }
			set {
				if(this._ShowSectionLinks == value)
					return;

				this._ShowSectionLinks = value;

			}
		}
		public bool ShowMemberLinks {
			get { return this._ShowMemberLinks; }
			set {
				if(this._ShowMemberLinks == value)
					return;

				this._ShowMemberLinks = value;

			}
		}
		public bool ShowInheritedMembers {
			get { return this._ShowInheritedMembers; }
			set {
				if(this._ShowInheritedMembers == value)
					return;

				this._ShowInheritedMembers = value;

			}
		}
		public bool ShowHiddenMembers {
			get { return this._ShowHiddenMembers; }
			set {
				if(this._ShowHiddenMembers == value)
					return;

				this._ShowHiddenMembers = value;

			}
		}
		/// <summary>
		/// Returns the live collection, so edits made through it are what SaveTo writes; the setter
		/// compares references, not contents.
		/// </summary>
		public NameValueCollection TextClips {
			get { return this._TextClips; }
			set {
				if(this._TextClips == value)
					return;

				this._TextClips = value;

			}
		}
		public bool LogMessages {
			get { return this._LogMessages; }
			set {
				if(this._LogMessages == value)
					return;

				this._LogMessages = value;

			}
		}
		#endregion
	}
}
