/*
 * Offers a refactoring on a CSS style rule that moves the declarations it can map to control
 * attributes into a new server control entry in the project's .skin file, then points the matching
 * controls at that entry. CheckAvailability runs GetAvailability, which fills the shared fields:
 * _SkinFile (the .skin file), _LinkedControls and _ControlType (controls whose CssClass names the
 * rule), and _PropertiesToMove. Apply does not refill these fields, so it depends on the
 * availability check having run for the same rule. BuildSkinControl then picks a SkinID and builds
 * the element. ApplySkinControl, inside one compound action, deletes the moved CSS, appends the
 * skin entry, swaps CssClass for SkinID, and makes sure each page carries a Theme named after the
 * skin file's folder.
 */
namespace Refactor_ConvertToSkin
{
	#region Using Directives
	using System;
	using System.Collections;
	using System.ComponentModel;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.Core;
	using DevExpress.Refactor.Core;
	using DevExpress.Refactor.Core.ASP;
	using DevExpress.SolriNex.Core.Replacement;
	using DevExpress.ZenmeRix.TextBuffers;
	#endregion

	public class ConvertToSkinPlugIn : StandardPlugIn
	{
		// ZenmeRix-generated code...
		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion


		/// <summary>
		/// Server controls in any project file whose CssClass equals the rule's first selector and
		/// whose Name equals _ControlType; filled by FindLinkedControls, read by UpdateControls and
		/// the directive steps.
		/// </summary>
		private ArrayList _LinkedControls = new ArrayList();
		/// <summary>
		/// Declarations of the active rule that PropertyHelper can map; comparing their count with
		/// the rule's total decides whether the whole rule is deleted and whether the skin keeps a
		/// CssClass.
		/// </summary>
		private ArrayList _PropertiesToMove = new ArrayList();
		/// <summary>
		/// Name of the first linked control found; controls with another Name are skipped, so one
		/// skin entry serves one control type.
		/// </summary>
		private string _ControlType = String.Empty;
		/// <summary>
		/// Set by BuildSkinControl, then written into every linked control by UpdateControls.
		/// </summary>
		private string _SkinID = String.Empty;

		
		public ConvertToSkinPlugIn()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}

		private bool SkinFilePresent()
		{
			// Reset so a failed search leaves no file from an earlier check; only the first name
			// ending in ".skin", ignoring case, in AllFiles order is used.
			_SkinFile = null;
			if (SolriNex.Source.ActiveProject == null) return false;
			NodeList coll = SolriNex.Source.ActiveProject.AllFiles;
			int iCount = coll.Count;
			for (int iIndex = 0; iIndex < iCount; iIndex++)
			{
				string fileName = ((SourceFile)coll[iIndex]).Name.ToLower();
				if (fileName.EndsWith(".skin"))
				{
					_SkinFile = coll[iIndex] as SourceFile;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns false for a rule with no mappable declarations, including an empty rule.
		/// </summary>
		private bool FindPropertiesToMove(CssStyleRule active)
		{
			_PropertiesToMove.Clear();
			foreach (CssPropertyDeclaration prop in active.Properties)
				if (PropertyHelper.IsStyleProperty(prop)) _PropertiesToMove.Add(prop);
			if (_PropertiesToMove.Count > 0) return true;
			else return false;
		}

		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			LanguageElement active = ea.CodeActive;
			// The caret may be on the selector; its parent is the rule that owns the declarations.
			if (active is CssSelector)
				active = active.Parent;
			// Each check fills a field the next steps need, and || stops at the first failure, so
			// fields after a failing check keep values from an earlier call.
			if (!(active is CssStyleRule) || SkinFilePresent() == false || FindLinkedControls(active as CssStyleRule) == false || !FindPropertiesToMove(active as CssStyleRule))
				return RefactoringAvailability.NotAvailable;
			return RefactoringAvailability.Available;
		}

		/// <summary>
		/// The attribute name is matched ignoring case, but its value must equal the first
		/// selector's Name exactly, case included.
		/// </summary>
		private bool ControlHasLink(ServerControlElement element, CssStyleRule active)
		{
			foreach (HtmlAttribute attr in element.Attributes)
				if (attr.Name.ToLower() == "cssclass" && attr.Value == active.Selectors[0].Name) return true;
			return false;
		}

		private bool FindLinkedControls(CssStyleRule active)
		{
			_ControlType = string.Empty;
			_LinkedControls.Clear();
			bool isFirstLinkedControl = true;
			if (SolriNex.Source.ActiveProject == null) return false;
			NodeList coll = SolriNex.Source.ActiveProject.AllFiles;
			int iCount = coll.Count;
			for (int iIndex = 0; iIndex < iCount; iIndex++)
			{
				foreach (LanguageElement element in (coll[iIndex] as SourceFile))
					if (element is ServerControlElement && ControlHasLink(element as ServerControlElement, active))
					{
						// The first matching control fixes _ControlType; if a Label is found
						// before a Button with the same class, only controls named like that Label
						// are collected.
						if (isFirstLinkedControl)
						{
							_ControlType = element.Name;
							isFirstLinkedControl = false;
						}
						if (element.Name == _ControlType)
							_LinkedControls.Add(element as ServerControlElement);
					}
			}
			if (_LinkedControls.Count == 0 || _ControlType == string.Empty) return false;
			else return true;
		}

		/// <summary>
		/// Removes every digit anywhere, not only a suffix: "Skin12" and "Sk1in" both give "Skin".
		/// </summary>
		private string GetNameWithoutNumbers(string name)
		{
			string numbers = "1234567890";
			string skinIDWithoutNumbers = "";
			foreach (char c in name)
				if (!numbers.Contains(c.ToString())) skinIDWithoutNumbers += c;
			return skinIDWithoutNumbers;
		}

		/// <summary>
		/// Returns the first SkinID attribute, name matched ignoring case, or empty when there is
		/// none.
		/// </summary>
		private string GetSkinIDAttribute(ServerControlElement element)
		{
			foreach (HtmlAttribute attr in element.Attributes)
				if (attr.Name.ToLower() == "skinid") return attr.Value;
			return string.Empty;
		}

		private string GetSkinID()
		{
			ArrayList arrSkinIDs = new ArrayList();
			string skinIDWithoutNumbers = GetNameWithoutNumbers(_SkinID);
			// Skin entries whose SkinID shares this base name are numbered after it. For example,
			// "Skin1" and "Skin3" give "Skin4". An entry whose SkinID is just the base with no
			// digits, or with digits inside it, has no numeric suffix and is not counted.
			foreach (LanguageElement element in _SkinFile)
			{
				int number;
				if (element is ServerControlElement && GetNameWithoutNumbers(GetSkinIDAttribute(element as ServerControlElement)) == skinIDWithoutNumbers
					&& int.TryParse(GetSkinIDAttribute(element as ServerControlElement).Substring(skinIDWithoutNumbers.Length), out number))
					arrSkinIDs.Add(number);
			}
			// With no numbered entries the requested ID is kept as is, e.g. "Skin1".
			if (arrSkinIDs.Count == 0) return _SkinID;
			else
			{
				// Sorting the boxed ints ascending puts the largest number last.
				arrSkinIDs.Sort();
				return skinIDWithoutNumbers + Convert.ToString((int)arrSkinIDs[arrSkinIDs.Count - 1] + 1);
			}
		}

		private ServerControlElement BuildSkinControl(CssStyleRule active)
		{
			if (active == null) return null;
			// The base ID is always "Skin1"; GetSkinID, which needs _SkinFile set, turns it into
			// the next free number.
			_SkinID = "Skin1";
			ServerControlElement skinControl = new ServerControlElement();
			skinControl.Name = _ControlType;
			_SkinID = GetSkinID();
			skinControl.AddAttribute("SkinID", _SkinID);
			skinControl.AddAttribute("runat", "server");
			// When some declarations stay in the CSS rule, the skin keeps the class so they still
			// apply; a rule with three declarations of which two move gets CssClass plus two
			// attributes.
			if (active.Properties.Count != _PropertiesToMove.Count)
				skinControl.AddAttribute("CssClass", active.Selectors[0].Name);
			foreach (CssPropertyDeclaration prop in _PropertiesToMove)
			{
				HtmlAttribute attribute = PropertyHelper.ExtractAttributeFromProperty(prop);
				skinControl.AddAttribute(attribute.Name, attribute.Value);
			}
			return skinControl;
		}

		/// <summary>
		/// Mirrors the CssClass choice in BuildSkinControl: the whole rule goes when every
		/// declaration moves, otherwise only the moved ones.
		/// </summary>
		private void DeleteCssStyle(CssStyleRule active, TextDocument document)
		{
			if (active == null || document == null) return;
			if (active.Properties.Count == _PropertiesToMove.Count) //all the properties can be moved to the skin
				document.DeleteText(active.Range);
			else //only some of them
			{
				foreach (CssPropertyDeclaration prop in active.Properties)
				{
					if (_PropertiesToMove.Contains(prop)) document.DeleteText(prop.Range);
				}
			}
		}

		private void AddSkin(ServerControlElement skinControl)
		{
			if (skinControl == null) return;
			// The generated element is inserted at a range built from the line after the skin
			// file's end line.
			SourceRange modifiedRange = new SourceRange(_SkinFile.EndLine + 1, _SkinFile.StartOffset);
			FileChangeCollection changes = new FileChangeCollection();
			string insertText = SolriNex.Language.GenerateElement(skinControl);
			FileChange aSingleChange = new FileChange(_SkinFile.Name, modifiedRange, insertText);
            changes.Add(aSingleChange);
			SolriNex.File.ApplyChanges(changes);
		}

		private void UpdateControls()
		{
			FileChangeCollection changes = new FileChangeCollection();
			// Each linked control's CssClass attribute range is replaced by this text, so the
			// class reference becomes a SkinID reference; all edits go out in one ApplyChanges
			// call.
			string insertText = "SkinID=\"" + _SkinID + "\"";
			foreach (ServerControlElement element in _LinkedControls)
			{
				foreach (HtmlAttribute attr in element.Attributes)
					if (attr.Name.ToLower() == "cssclass")
					{
						SourceRange modifiedRange = attr.Range;
						FileChange aSingleChange = new FileChange(element.FileNode.Name, modifiedRange, insertText);
						changes.Add(aSingleChange);
					}
			}
			SolriNex.File.ApplyChanges(changes);
		}

		private PageDirective GetNewPageDirective()
		{
			PageDirective newDir = new PageDirective();
			newDir.AddAttribute(GetThemeAttribute().Name, GetThemeAttribute().Value);
			return newDir;
		}

		private void InsertDirective()
		{
			foreach (ServerControlElement element in _LinkedControls)
			{
				// Pages that already have a Page directive are left for InsertThemeAttribute;
				// others get a new directive at the start of their html element, which already
				// carries the Theme attribute.
				PageDirective targetPageDirective = AspHelper.GetPageDirective(element.FileNode);
				if (targetPageDirective != null) continue;
				PageDirective dir = GetNewPageDirective();
				SourcePoint pt = AspHelper.GetHtmlElement(element.FileNode).Range.Start;
				string sCode = SolriNex.Language.GenerateElement(dir);
				TextDocument doc = (TextDocument)element.FileNode.Document;
				SourceRange modifiedRange = doc.InsertText(pt, sCode);
				// Formatting and reparsing lets InsertThemeAttribute find this directive and see
				// its Theme as equal, so it adds nothing more.
				doc.Format(modifiedRange);
				doc.ParseIfTextChanged();
			}
		}

		private HtmlAttribute GetThemeAttribute()
		{
			HtmlAttribute oAttr = new HtmlAttribute();
			oAttr.Name = "Theme";
			// The theme is the skin file's parent folder name: a path ending in
			// App_Themes\Blue\Default.skin gives "Blue".
			oAttr.Value = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(_SkinFile.Name));
			return oAttr;
		}

		private void InsertThemeAttribute(HtmlAttribute themeAttr)
		{
			// Generated once and reused for every page.
			string sCode = SolriNex.Language.GenerateElement(themeAttr);
			foreach (ServerControlElement element in _LinkedControls)
			{
				SourcePoint pt;
				PageDirective dir = AspHelper.GetPageDirective(element.FileNode);
				bool equal = false;
				if (dir != null)
				{
					// A Theme attribute that already has the same value is left alone, and one with
					// a different value is replaced in place. Otherwise the new attribute goes after
					// the directive's last attribute, or after its name if it has none.
					if (dir.Attributes.Count > 0)
					{
						HtmlAttribute oldTheme = null;
						foreach (HtmlAttribute attr in dir.Attributes)
							if (attr.Name.ToLower() == themeAttr.Name.ToLower())
							{
								if (attr.Value == themeAttr.Value) equal = true;
								else oldTheme = attr;
							}
						if (equal) continue;
						// Default insert point: just after the last attribute.
						pt = dir.Attributes[dir.Attributes.Count - 1].Range.End;
						if (oldTheme != null)
						{
							pt = oldTheme.Range.Start;
							((TextDocument)element.FileNode.Document).DeleteText(oldTheme.Range);
						}
					}
					else pt = dir.NameRange.End;
					// Reparsing after each edit keeps ranges current when several linked controls
					// share one file.
					TextDocument doc = (TextDocument)element.FileNode.Document;
					SourceRange modifiedRange = doc.InsertText(pt, sCode);
					doc.Format(modifiedRange);
					doc.ParseIfTextChanged();
				}
			}
		}

		private void AddPageDirective()
		{
			// Runs first so pages without a directive have one before Theme attributes are
			// checked.
			InsertDirective();
			HtmlAttribute themeAttr = GetThemeAttribute();
			InsertThemeAttribute(themeAttr);
		}

		private void ApplySkinControl(ServerControlElement skinControl, CssStyleRule active, TextDocument document)
		{
			if (skinControl == null || active == null) return;
			// All edits are grouped in one multi-file compound action named after the provider;
			// the finally block closes it even if a step throws.
			ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpConvertToSkin.DisplayName, true);
			try
			{
				DeleteCssStyle(active, document);
				AddSkin(skinControl);
				UpdateControls();
				AddPageDirective();
			}
			finally
			{
				compoundAction.Close();
			}
		}

		private void DoApply(LanguageElement active, TextDocument document)
		{
			if (active == null) return;
			// BuildSkinControl returns null only when the cast gives no CssStyleRule.
			ServerControlElement skinControl = BuildSkinControl(active as CssStyleRule);
			if (skinControl == null) return;
			ApplySkinControl(skinControl, active as CssStyleRule, document);
		}


		#region rpConvertToSkin
		private void rpConvertToSkin_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
            LanguageElement active = ea.CodeActive;
			// Same selector-to-rule step as GetAvailability.
			if (active is CssSelector) active = active.Parent;
			if (!(active is CssStyleRule)) return;
			DoApply(active, ea.TextDocument);
		}
		private void rpConvertToSkin_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Availability = GetAvailability(ea);
		}
		private void rpConvertToSkin_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// Ordinal, case-sensitive comparisons, so language IDs must match exactly.
			ea.Handled = string.Equals(ea.LanguageID, "HTML")
				|| string.Equals(ea.LanguageID, "HTML/XML")
				|| string.Equals(ea.LanguageID, "CSS");
		}
		#endregion
		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}
		#endregion
		#region InitializeComponent
		/// <summary>
		/// The "$"-prefixed texts set here are overwritten from resources by LoadUserInterfaceText,
		/// which the constructor calls right after.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpConvertToSkin = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpConvertToSkin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.rpConvertToSkin.ActionHintText = "$ConvertToSkin";
			this.rpConvertToSkin.AutoActivate = true;
			this.rpConvertToSkin.AutoUndo = false;
			this.rpConvertToSkin.Description = "$Creates a skin based on the style, copying the styling and assigning a skinid t" +
				"o controls using the old class style.";
			this.rpConvertToSkin.ProviderName = "Convert CSS Class to Skin";
			this.rpConvertToSkin.Register = true;
			this.rpConvertToSkin.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpConvertToSkin_LanguageSupported);
			this.rpConvertToSkin.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToSkin_Apply);
			this.rpConvertToSkin.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToSkin_CheckAvailability);
			((System.ComponentModel.ISupportInitialize)(this.rpConvertToSkin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		#region User Interface generated code
        /// <summary>
        /// Method to populate strings, including those in the resource file
        /// </summary>
        public void LoadUserInterfaceText()
        {
            this.rpConvertToSkin.Description = DevExpress.Refactor.Core.UI.ConvertToSkin.Description;
            this.rpConvertToSkin.DisplayName = DevExpress.Refactor.Core.UI.ConvertToSkin.Name;
            this.rpConvertToSkin.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToSkin.ActionHintText;
        }
        #endregion

		private System.ComponentModel.IContainer components;
        private SourceFile _SkinFile;
		private RefactoringProvider rpConvertToSkin;
	}
}
