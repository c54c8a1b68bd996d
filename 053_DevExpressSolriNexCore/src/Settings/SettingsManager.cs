/*
 * Loads, converts, compares and merges settings kept as a tree of category, page, language,
 * section and named setting, stored as one XML file per page, and also reads older INI-style files
 * into that tree. All state is static and shared: SettingsPath is the write and load root,
 * OverrideReadPath redirects reads, LastNodeName is set before each page load, and an update
 * counter marks work in progress. Merge and GetDifference both go through Compare, which handles
 * ordinary values, context settings and IDE shortcut pages separately and then runs the fixed rule
 * list over the result. Path helpers map a category and page to a category folder holding the
 * page's .xml file, and GetXmlWriter opens that file under a named mutex.
 */
namespace DevExpress.SolriNex.Core.Settings
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Text;
	using DevExpress.ZenmeRix;
	using System.Threading;
	using DevExpress.SolriNex.Common;
	using System.Security.Permissions;
	using System.Collections.Generic;
	using DevExpress.SolriNex.Diagnostics.Core;

	public sealed class SettingsManager
	{
		/// <summary>
		/// Marker text: a file counts as converted when the first node an XmlReader returns is a
		/// comment with exactly this value, as checked in HasConvertedSettings and
		/// CopyNonXmlSettingFiles.
		/// </summary>
		internal const string STR_SettingsFile = "This is a ZenmeRix settings file";
		internal const string STR_SettingsRoot = "Settings";
		internal const string STR_NeutralLanguage = "*Neutral*";
		internal const string STR_RootCategory = "*Root*";

		internal const string STR_NodeCategory = "Category";
		internal const string STR_NodePage = "Page";
		internal const string STR_NodeLanguage = "Language";
		internal const string STR_NodeSection = "Section";
		internal const string STR_NodeOption = "Option";
		internal const string STR_NodeName = "Name";
		internal const string STR_NodeValue = "Value";

		internal const string STR_NodeUserXmlData = "UserXmlData";

		internal const string STR_IDE = "IDE";
		/// <summary>
		/// Page-name prefix that, together with the IDE category, singles out shortcut pages;
		/// Compare and ExtractContexts skip them and only MergeShortcuts handles them.
		/// </summary>
		internal const string STR_Shortcuts = "Shortcuts_";

		/// <summary>
		/// Used both as the prefix of shortcut section names and as the name of the setting inside
		/// a section that holds its command.
		/// </summary>
		internal const string STR_Command = "Command";
		/// <summary>
		/// Nesting depth of BeginUpdate/EndUpdate pairs; IsUpdating is true while it is above zero.
		/// </summary>
		private static int _IsUpdating;
		private static Settings _Settings;
		/// <summary>
		/// Set to the category name just before a page is loaded in Deserialize and LoadFromFile.
		/// </summary>
		public static string LastNodeName;

		/// <summary>
		/// Runs every rule from GetSettingsRules against the settings in list order, inside an
		/// update bracket. A null set is a no-op. If one rule throws, the rules after it are not
		/// run; the exception is logged rather than rethrown, and EndUpdate still runs.
		/// </summary>
		private static void ApplySettingsRules(Settings settings)
		{
			if (settings == null)
				return;
			BeginUpdate();
			try
			{
				List<BaseSettingsRule> settingsRules = SettingsManager.GetSettingsRules();
				foreach (BaseSettingsRule settingsRule in settingsRules)
					settingsRule.Apply(settings);
			}
			catch (Exception ex)
			{
				Log.SendException("Exception was thrown while applying settings rule", ex);
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Builds either a difference (merge false: starts from an empty set) or a merge (merge
		/// true: starts from a clone of mainSet). Example with mainSet A=1, B=2 and secondSet A=1,
		/// B=3, C=4: the difference holds B=2 from the first loop and C=4 from the second; the
		/// merge holds A=1, B=2, C=4. When either input is null or empty, the other input itself is
		/// returned, not a copy, and no rules are applied.
		/// </summary>
		static Settings Compare(Settings mainSet, Settings secondSet, bool merge)
		{
			Settings main = new Settings();
			if ((mainSet == null) && (secondSet == null))
				return main;
			if ((mainSet == null) || (mainSet.IsEmpty))
				return secondSet;
			if ((secondSet == null) || (secondSet.IsEmpty))
				return mainSet;
			if (merge)
				main = mainSet.Clone();
			// BeginUpdate sits inside the try so the finally always balances it;
			// ApplySettingsRules nests its own pair, so IsUpdating stays true throughout.
			try
			{
				BeginUpdate();
				Settings mainContexts = ExtractContexts(mainSet);
				Settings secondContexts = ExtractContexts(secondSet);
				Settings mainShortcuts = ExtractShortcuts(mainSet);
				Settings seconShortcuts = ExtractShortcuts(secondSet);
				// Values are compared as strings, so 1 and "1" count as equal. A left value equal
				// to the right is dropped, and context settings are left to MergeContexts.
				foreach (SettingFullNode node in mainSet)
				{
					if ((node.Category == STR_IDE) && (node.Page.StartsWith(STR_Shortcuts)))
						continue;
					object leftValue = node.Setting.Value;
					object rightValue = secondSet.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value;
					if (leftValue == null)
						continue;
					if ((rightValue != null) && (leftValue.ToString() == rightValue.ToString()))
						continue;
					string settingName = node.Setting.Name;
					if (ContextNode.IsContext(settingName))
						continue;
					main.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = leftValue;
				}
				// Adds settings that exist only in secondSet, meaning mainSet has a null value
				// there. Where both sides have a value, mainSet's value is the one kept.
				foreach (SettingFullNode node in secondSet)
				{
					if ((node.Category == STR_IDE) && (node.Page.StartsWith(STR_Shortcuts)))
						continue;
					object leftValue = mainSet.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value;
					object rightValue = node.Setting.Value;
					if (ContextNode.IsContext(node.Setting.Name) || (rightValue == null) || (leftValue != null))
						continue;
					main.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = rightValue;
				}
				// Context and shortcut results are written last, so they overwrite whatever the
				// two value loops put at the same paths.
				Settings mergedContexts = MergeContexts(mainContexts, secondContexts, merge);
				foreach (SettingFullNode node in mergedContexts)
				{
					main.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = node.Setting.Value;
				}
				Settings mergedShortcuts = MergeShortcuts(mainShortcuts, seconShortcuts);
				foreach (SettingFullNode node in mergedShortcuts)
				{
					main.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = node.Setting.Value;
				}
				ApplySettingsRules(main);
			}
			finally
			{
				EndUpdate();
			}
			return main;
		}

		static Page GetPage(ISettingNodeList<Page> pages, string pageName)
		{
			foreach (Page page in pages)
				if (page.Name == pageName)
					return page;
			return null;
		}

		/// <summary>
		/// True when every setting in first has a same-named setting in second with an equal value,
		/// where both values are null or their ToString results match. Settings present only in
		/// second are not checked, so the test is one-directional.
		/// </summary>
		static bool IsIdentical(Section first, Section second)
		{
			bool bFound;
			foreach (Setting firstSetting in first.Settings)
			{
				bFound = false;
				foreach (Setting secondSetting in second.Settings)
				{
					if (firstSetting.Name == secondSetting.Name)
					{
						object firstValue = firstSetting.Value;
						object secondValue = secondSetting.Value;
						if ((firstValue == null) && (secondValue == null))
						{
							bFound = true;
							break;
						}
						if ((firstValue != null) && (secondValue != null))
							if (firstValue.ToString() == secondValue.ToString())
							{
								bFound = true;
								break;
							}
					}
				}
				if (!bFound)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Finds the section in the language whose Command, Key1.KeyCode and Key2.KeyCode values
		/// all match those of the shortcut as strings. If any of these is missing on either side,
		/// that candidate is skipped, so a shortcut without Key2 never matches.
		/// </summary>
		static Section GetShortcut(Language language, Section shortcut)
		{
			foreach (Section section in language.Sections)
			{
				object sectionCommand = GetSettingValue(section, STR_Command);
				if (sectionCommand == null)
					continue;
				object shortcutCommand = GetSettingValue(shortcut, STR_Command);
				if (shortcutCommand == null)
					continue;
				if (sectionCommand.ToString() != shortcutCommand.ToString())
					continue;
				object key1 = GetSettingValue(section, "Key1.KeyCode");
				if (key1 == null)
					continue;
				object shortcutKey1 = GetSettingValue(shortcut, "Key1.KeyCode");
				if (shortcutKey1 == null)
					continue;
				if (key1.ToString() != shortcutKey1.ToString())
					continue;
				object key2 = GetSettingValue(section, "Key2.KeyCode");
				if (key2 == null)
					continue;
				object shortcutKey2 = GetSettingValue(shortcut, "Key2.KeyCode");
				if (shortcutKey2 == null)
					continue;
				if (key2.ToString() != shortcutKey2.ToString())
					continue;
				return section;
			}
			return null;
		}

		static object GetSettingValue(Section section, string name)
		{
			foreach (Setting setting in section.Settings)
				if (setting.Name == name)
					return setting.Value;
			return null;
		}

		/// <summary>
		/// Starts from a clone of the left shortcuts and folds the right pages into it. For each
		/// IDE page present on both sides, right command sections duplicating a left one are
		/// dropped, and the remaining ones are renamed and appended. Right pages with no left
		/// counterpart are appended whole. The right set is modified in place. If either input is
		/// null, the result is an empty set.
		/// </summary>
		static Settings MergeShortcuts(Settings leftShortcuts, Settings rightShortcuts)
		{
			Settings mergedShortcuts = new Settings();
			if ((leftShortcuts == null) || (rightShortcuts == null))
				return mergedShortcuts;
			mergedShortcuts = leftShortcuts.Clone();
			ISettingNodeList<Page> leftPages = mergedShortcuts.Categories[STR_IDE].Pages;
			ISettingNodeList<Page> rightPages = rightShortcuts.Categories[STR_IDE].Pages;
			foreach (Page leftPage in leftPages)
			{
				Page rightPage = GetPage(rightPages, leftPage.Name);
				if (rightPage == null)
					continue;
				foreach (Language leftLanguage in leftPage.Languages)
				{
					Language rightLanguage = rightPage.Languages[leftLanguage.Name];
					foreach (Section leftSection in leftLanguage.Sections)
					{
						if (!leftSection.Name.StartsWith(STR_Command))
							continue;
						Section rightSection = GetShortcut(rightLanguage, leftSection);
						if (rightSection != null)
						{
							// Removal works on the right language's list while the left one is
							// being iterated, so the loop does not touch its own collection.
							rightLanguage.Sections.Remove(rightSection);
						}
					}
					// Appended sections are numbered from the left language's section count minus
					// two. Example: with 5 sections on the left, the first surviving right command
					// becomes Command3, then Command4.
					int count = leftLanguage.Sections.Count - 2;
					foreach (Section rightSection in rightLanguage.Sections)
					{
						if (!rightSection.Name.StartsWith(STR_Command))
							continue;
						rightSection.Name = STR_Command + count++.ToString();
						leftLanguage.Sections.Add(rightSection);
					}
					// Header.Count is recomputed with the same minus-two rule once the new
					// sections have been added.
					leftLanguage.Sections["Header"].Settings["Count"].Value = leftLanguage.Sections.Count - 2;
				}
				// Matched pages are removed from the right list, so the AddRange below adds only
				// pages that exist on the right alone.
				rightPages.Remove(rightPage);
			}
			leftPages.AddRange(rightPages);
			return mergedShortcuts;
		}

		/// <summary>
		/// Copies only the values on IDE pages whose names start with the shortcut prefix into a
		/// new set; a null input gives an empty set.
		/// </summary>
		static Settings ExtractShortcuts(Settings settings)
		{
			Settings shortcuts = new Settings();
			if (settings == null)
				return shortcuts;
			foreach (SettingFullNode node in settings)
			{
				if ((node.Category == STR_IDE) && (node.Page.StartsWith(STR_Shortcuts)))
					shortcuts.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = node.Setting.Value;
			}
			return shortcuts;
		}

		static void CopyFile(FileInfo file, string settingsPath, string targetPath)
		{
			CopyFile(file, settingsPath, targetPath, true);
		}

		/// <summary>
		/// Copies the file to targetPath, then the category name, then the file's own name,
		/// creating the folder if it is missing. An empty targetPath does nothing. Any failure is
		/// logged and swallowed, so callers continue with the next file.
		/// </summary>
		static void CopyFile(FileInfo file, string settingsPath, string targetPath, bool overwrite)
		{
			try
			{
				if (!String.IsNullOrEmpty(targetPath))
				{
					string category = Settings.GetCategoryName(GetCategory(settingsPath, file.FullName));
					string tempTargetPath = Path.Combine(targetPath, category);
					tempTargetPath = Path.Combine(tempTargetPath, file.Name);
					DirectoryInfo info = new DirectoryInfo(Path.GetDirectoryName(tempTargetPath));
					if (!info.Exists)
						info.Create();
					file.CopyTo(tempTargetPath, overwrite);
				}
			}
			catch (Exception ex)
			{
			   Log.SendException("CopyFile: ", ex);
			}
		}

		/// <summary>
		/// Returns the file's folder relative to settingsPath; StartsWith here is case-sensitive.
		/// Example with settingsPath C:\S: C:\S\Editor\a.ini gives Editor, and C:\S\A\B\a.ini gives
		/// A\B. A file directly in C:\S, or outside it, gives the root category, because its folder
		/// does not start with C:\S\.
		/// </summary>
		static string GetCategory(string settingsPath, string fileName)
		{
			string directoryName = Path.GetDirectoryName(fileName);
			if (!settingsPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				settingsPath += Path.DirectorySeparatorChar;
			if (!directoryName.StartsWith(settingsPath))
				return STR_RootCategory;
			string category = directoryName.Substring(settingsPath.Length);
			if (!string.IsNullOrEmpty(category))
				return category;
			return STR_RootCategory;
		}

		/// <summary>
		/// The language is the file extension without its dot, for example x.abc gives abc. A plain
		/// .ini file, or a null file, gives an empty string.
		/// </summary>
		static string GetLanguage(DevExpress.ZenmeRix.IO.IniFile iniFile)
		{
			if (iniFile == null)
				return String.Empty;
			string language = Path.GetExtension(iniFile.FileName);
			if ((language == null) || (language == ".ini"))
				return String.Empty;
			return language.Substring(1);
		}

		static string GetPage(DevExpress.ZenmeRix.IO.IniFile iniFile)
		{
			if (iniFile == null)
				return String.Empty;
			return Path.GetFileNameWithoutExtension(iniFile.FileName);
		}

		/// <summary>
		/// A new list of rule instances is built on every call; ApplySettingsRules applies them in
		/// this order.
		/// </summary>
		static List<BaseSettingsRule> GetSettingsRules()
		{
			return new List<BaseSettingsRule>
			{
				new CoreAliasesSystemRule()
				,  new CoreAliasesUserRule()
				,  new CoreDynamicListsCppTypesRule ()
				,  new CoreDynamicListsCSTypesRule ()
				,  new CoreDynamicListsCustomTypesRule ()
				,  new CoreDynamicListsDependencyPropertiesRule ()
				,  new CoreDynamicListsGenericTypesOneParamRule ()
				,  new CoreDynamicListsGenericTypesTwoParamRule ()
				,  new CoreDynamicListsIteratorVariablesRule ()
				,  new CoreDynamicListsJSTypesRule ()
				,  new CoreDynamicListsNativeTypesRule ()
				,  new CoreDynamicListsScopeRule ()
				,  new CoreDynamicListsSharePointTypesRule ()
				,  new CoreDynamicListsSystemDrawingTypesRule ()
				,  new CoreDynamicListsSystemTypesRule ()
				,  new CoreDynamicListsWCFBindingsRule ()
				,  new CoreDynamicListsWCFTypesRule ()
				,  new CoreDynamicListsWPFTypesRule ()
				,  new CoreDynamicListsXPOGenericTypesOneParamRule ()
				,  new CoreDynamicListsXPORule ()
				,  new CoreEnumTypeOverridesRule ()
				,  new CoreFeaturesRule ()
				,  new CoreKnownLanguagesRule ()
				,  new CoreUnavailableContextsRule ()
				,  new EditorAutoCompleteDuplicateLineRule ()
				,  new EditorClipboardIntelligentPasteRule ()
				,  new EditorCodeAnalysisCatalogRule ()
				,  new EditorCodeModificationCatalogRule ()
				,  new EditorNavigationCatalogRule ()
				,  new EditorOrganizationMemberMoveRule ()
				,  new EditorPaintingStructuralHighlightingRule ()
				,  new EditorRefactoringCatalogRule ()
				,  new EditorRefactoringDuplicateLineRule ()
				,  new EditorSelectionsEmbeddingRule ()
				,  new EditorSelectionsInversionRule ()
				,  new EditorXPOSettingsRule ()
				,  new IDEShortcutsCodeClipboardRule ()
				,  new IDEShortcutsCodeExpansionRule ()
				,  new IDEShortcutsCodeIntellassistCSStyleRule ()
				,  new IDEShortcutsCodeIntellassistRule ()
				,  new IDEShortcutsCodeIntellassistVBStyleRule ()
				,  new IDEShortcutsCodeRule ()
				,  new IDEShortcutsDebuggingRule ()
				,  new IDEShortcutsDesignerRule ()
				,  new IDEShortcutsZenmeRixRule ()
				,  new IDEShortcutsZenmeRixSmartTagsRule ()
				,  new IDEShortcutsZenmeRixSupportRule ()
				,  new IDEShortcutsFieldsRule ()
				,  new IDEShortcutsLinkedIdentifiersNavFieldsRule ()
				,  new IDEShortcutsLinkedIdentifiersNavLinksRule ()
				,  new IDEShortcutsLinkedIdentifiersRule ()
				,  new IDEShortcutsNavigationCodeIssuesRule ()
				,  new IDEShortcutsNavigationLegacyNavigationRule ()
				,  new IDEShortcutsNavigationMarkersBookmarksRule ()
				,  new IDEShortcutsNavigationMarkersRule ()
				,  new IDEShortcutsNavigationReferencesNavFieldsRule ()
				,  new IDEShortcutsNavigationReferencesRule ()
				,  new IDEShortcutsNavigationRule ()
				,  new IDEShortcutsNavigationStructurePossibleConflictsRule ()
				,  new IDEShortcutsNavigationStructureRule ()
				,  new IDEShortcutsNavigationTableCellsRule ()
				,  new IDEShortcutsRefactorAlternateBindingsRule ()
				,  new IDEShortcutsRefactorRule ()
				,  new IDEShortcutsSelectionDefiningRule ()
				,  new IDEShortcutsSelectionEmbeddingHTMLRule ()
				,  new IDEShortcutsSelectionEmbeddingRule ()
				,  new IDEShortcutsSelectionModifyingRule ()
				,  new IDEShortcutsSelectionRule ()
				,  new IDEShortcutsTextReplacerRule ()
				,  new IDEShortcutsUserInfoFieldsRule ()
				,  new IDEShortcutsUserInfoKeysRule ()
				,  new IDEShortcutsVBandCSRule ()
				,  new RootOptionsServicesRule ()
				,  new SystemRegExAliasEntriesSettingsRule ()
				,  new UserRegExAliasEntriesSettingsRule ()
			};
		}

		static void LogLoadSettingsWarning(string fileName)
		{
			Log.SendWarning(string.Format("Loading settings failed for {0} file.", fileName));
		}

		/// <summary>
		/// Uses the same early returns as Compare. Context settings from the second set are added
		/// wherever the main set has no context at that category, page, language and section path.
		/// Then every main section whose context differs from the second set's has its own context
		/// settings written, so where both sides have a context the main one wins.
		/// </summary>
		static Settings MergeContexts(Settings mainSetContexts, Settings secondSetContexts, bool merge)
		{
			Settings main = new Settings();
			if ((mainSetContexts == null) && (secondSetContexts == null))
				return main;
			if ((mainSetContexts == null) || (mainSetContexts.IsEmpty))
				return secondSetContexts;
			if ((secondSetContexts == null) || (secondSetContexts.IsEmpty))
				return mainSetContexts;
			if (merge)
				main = mainSetContexts.Clone();
			foreach (SettingFullNode node in secondSetContexts)
			{
				if (!ContextNode.HasContext(mainSetContexts, node.Category, node.Page, node.Language, node.Section))
					main.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = node.Setting.Value;
			}
			foreach (Category category in mainSetContexts.Categories)
			{
				foreach (Page page in category.Pages)
				{
					foreach (Language language in page.Languages)
					{
						foreach (Section section in language.Sections)
						{
							ContextNode main_context = new ContextNode(mainSetContexts, category.Name, page.Name, language.Name, section.Name);
							ContextNode second_context = new ContextNode(secondSetContexts, category.Name, page.Name, language.Name, section.Name);
							if (!ContextNode.AreEqual(main_context, second_context))
								foreach (SettingFullNode node in main_context.Context)
								{
									main.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = node.Setting.Value;
								}
						}
					}
				}
			}
			return main;
		}

		/// <summary>
		/// True for null or empty names, names without an extension, and the listed binary, image,
		/// syntax and XML extensions, including any extension that starts with .bak, such as .bak2.
		/// The comparison is case-sensitive, so .XML is not skipped.
		/// </summary>
		static bool SkipSettingFile(String fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				return true;
			string extension = Path.GetExtension(fileName);
			if (string.IsNullOrEmpty(extension))
				return true;
			if ((extension == ".bin") || (extension == ".bmp") || (extension == ".syn") || (extension == ".xml") || (extension.StartsWith(".bak")))
				return true;
			return false;
		}

		/// <summary>
		/// Replaces every path and volume separator with '?', so a full file path can be used as a
		/// single named-mutex name; a backslash in a Windows kernel object name is taken as a
		/// namespace separator.
		/// </summary>
		static string ReplacePathCharacters(string fileName)
		{
			StringBuilder stringBuilder = new StringBuilder(fileName);
			stringBuilder.Replace(Path.AltDirectorySeparatorChar, '?');
			stringBuilder.Replace(Path.DirectorySeparatorChar, '?');
			stringBuilder.Replace(Path.PathSeparator, '?');
			stringBuilder.Replace(Path.VolumeSeparatorChar, '?');
			return stringBuilder.ToString();
		}

		static string GetMutexName(string fileName)
		{
			// After truncation, two paths that share their first characters up to the limit map to
			// the same mutex.
			string mutexName = "ZenmeRix-" + ReplacePathCharacters(fileName);
			// Truncate the name to the length allowed by Windows.
			if (mutexName.Length > 260)
				mutexName = mutexName.Substring(0, 260);
			return mutexName;
		}

		/// <summary>
		/// Example: page Foo gives Foo.xml inside the folder named by Settings.GetCategoryName.
		/// ChangeExtension replaces any text after the page's last dot, so a.b becomes a.xml.
		/// </summary>
		internal static string GetTargetFileName(string category, string page)
		{
			category = Settings.GetCategoryName(category);
			string targetFileName = Path.Combine(category, page);
			return Path.ChangeExtension(targetFileName, ".xml");
		}

		/// <summary>
		/// Asks for ownership when the named mutex is created. If another holder has it, this waits
		/// up to two seconds, and on timeout it logs and still returns the mutex without owning it.
		/// </summary>
		static Mutex AcquireMutex(string fileName)
		{
			bool bOwnsMutex;
			Mutex mutex = new Mutex(true, GetMutexName(fileName), out bOwnsMutex);
			if (!bOwnsMutex)
			{
				bOwnsMutex = mutex.WaitOne(2000, false);
				if (!bOwnsMutex)
					Log.SendErrorWithStackTrace("Timed out while waiting to acquire mutex for '{0}'", fileName);
			}
			return mutex;
		}

		/// <summary>
		/// Removes every forward slash and backslash so a page name cannot reach into a subfolder;
		/// for example a/b\c becomes abc. Null and empty names are left unchanged.
		/// </summary>
		static void ValidatePageName(ref string page)
		{
			if (String.IsNullOrEmpty(page))
				return;
			string result = string.Empty;
			foreach (char c in page)
			{
				if ((c != '\\') && (c != '/'))
					result += c;
			}
			page = result;
		}

		internal static XmlReader GetXmlReader(string category, string page)
		{
			string targetFileFullPath = GetSettingsTargetFileReadPath(category, page);
			return GetXmlReader(targetFileFullPath);
		}

		/// <summary>
		/// The whole file is read into memory first, so the returned reader holds no file handle.
		/// CheckCharacters is off, so characters that are invalid in XML do not stop the read.
		/// </summary>
		internal static XmlReader GetXmlReader(string fileName)
		{
			MemoryStream stream = new MemoryStream(DevExpress.ZenmeRix.IO.FileUtilities.ReadFile(fileName));
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.CheckCharacters = false;
			settings.IgnoreWhitespace = true;
			settings.ValidationType = ValidationType.None;
			return XmlReader.Create(stream, settings);
		}

		/// <summary>
		/// Writes always go under SettingsPath and never under OverrideReadPath. The mutex is held
		/// only while the file is being opened, and the caller owns the writer and must close it.
		/// </summary>
		internal static XmlTextWriter GetXmlWriter(string category, string page)
		{
			ValidatePageName(ref page);
			string targetFileFullPath = GetSettingsTargetFileWritePath(category, page);
			// A page's category folder is made when the page is first written.
			Directory.CreateDirectory(Path.GetDirectoryName(targetFileFullPath));
			// Code-access security demand for full access to the target path; it throws if the
			// demand fails, before any mutex is taken.
			new FileIOPermission(FileIOPermissionAccess.AllAccess, targetFileFullPath).Demand();
			Mutex mutex = AcquireMutex(targetFileFullPath);
			try
			{
				XmlTextWriter writer = new XmlTextWriter(targetFileFullPath, Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.Indentation = 1;
				return writer;
			}
			finally
			{
				try
				{
					mutex.ReleaseMutex();
				}
				catch (ApplicationException)
				{
					// The mutex was not acquired within the timeout, so there is nothing to release.
				}
			}
		}

		/// <summary>
		/// OverrideReadPath, when it is set, replaces the normal lookup; otherwise the path comes
		/// from the shared paths object.
		/// </summary>
		internal static string GetSettingsTargetFileReadPath(string category, string page)
		{
			ValidatePageName(ref page);
			string targetFileName = GetTargetFileName(category, page);
			if (!string.IsNullOrEmpty(OverrideReadPath))
				return Path.Combine(OverrideReadPath, targetFileName);
			return ZenmeRixPaths.GetInstance().GetSettingsReadPath(targetFileName);
		}

		internal static string GetSettingsInstallBaseReadPath(string category, string page)
		{
			ValidatePageName(ref page);
			string targetFileName = GetTargetFileName(category, page);
			return ZenmeRixPaths.GetInstance().GetInstalledFilePath(targetFileName);
		}

		/// <summary>
		/// Lazily turned from null into an empty string, so the getter never returns null;
		/// assigning null clears the override.
		/// </summary>
		static string _OverrideReadPath;
		[
		System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never),
		]
		public static string OverrideReadPath
		{
			get
			{
				if (_OverrideReadPath == null)
					_OverrideReadPath = String.Empty;
				return _OverrideReadPath;
			}
			set
			{
				_OverrideReadPath = value;
			}
		}
		/// <summary>
		/// Does not strip slashes from the page, unlike the read path; GetXmlWriter validates the
		/// page before calling this.
		/// </summary>
		internal static string GetSettingsTargetFileWritePath(string category, string page)
		{
			string targetFileName = GetTargetFileName(category, page);
			return Path.Combine(SettingsPath, targetFileName);
		}

		/// <summary>
		/// Every call must be matched by EndUpdate in a finally block; an unmatched call leaves
		/// IsUpdating true.
		/// </summary>
		internal static void BeginUpdate()
		{
			_IsUpdating++;
		}

		internal static void EndUpdate()
		{
			_IsUpdating--;
		}

		internal static bool IsUpdating
		{
			get { return _IsUpdating > 0; }
		}

		/// <summary>
		/// Defaults to the preferred settings path on first read. Deserialize,
		/// CopyNonXmlSettingFiles and ConvertOldSettings reassign it, which changes where
		/// GetXmlWriter writes and how LoadFromFile(string) works out the category.
		/// </summary>
		static string _SettingsPath;
		public static string SettingsPath
		{
			get
			{
				if (_SettingsPath == null)
					_SettingsPath = ZenmeRixPaths.GetInstance().SettingsPreferredPath;
				return _SettingsPath;
			}
			set { _SettingsPath = value; }
		}

		public static void Serialize(Settings settings)
		{
			Exception error;
			Serialize(settings, out error);
		}

		/// <summary>
		/// Calls Store(null) on the settings inside an update bracket. A null set is a no-op, and
		/// failures are logged and returned through error instead of being thrown.
		/// </summary>
		public static void Serialize(Settings settings, out Exception error)
		{
			error = null;
			BeginUpdate();
			try
			{
				if (settings != null)
					settings.Store(null);
			}
			catch (Exception ex)
			{
				error = ex;
				Log.SendException("Exception has been trown while trying to serialize settings", ex);
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// An empty path throws. A missing folder, or one with no .xml files, returns an empty set
		/// and leaves SettingsPath unchanged. Otherwise SettingsPath is switched to this folder
		/// before any page is loaded.
		/// </summary>
		public static Settings Deserialize(string settingsPath)
		{
			if (string.IsNullOrEmpty(settingsPath))
				throw new ArgumentException("settingsPath is null or empty.", "settingsPath");
			Settings settings = new Settings();
			DirectoryInfo dir = new DirectoryInfo(settingsPath);
			if (!dir.Exists)
				return settings;
			var fileExtension = "*.xml";
			FileInfo[] files = dir.GetFiles(fileExtension, SearchOption.AllDirectories);
			if ((files == null) || (files.Length == 0))
				return settings;
			SettingsPath = settingsPath;
			foreach (FileInfo file in files)
			{
				try
				{
					// Each .xml file becomes one page named after the file, in the category given
					// by its relative folder. A file that fails to load is logged and skipped.
					string category = GetCategory(settingsPath, file.FullName);
					LastNodeName = category;
					string page = Path.GetFileNameWithoutExtension(file.Name);
					Page iniPage = new Page().Get(null, page) as Page;
					settings.Categories[category].Pages.Add(iniPage);
				}
				catch
				{
					LogLoadSettingsWarning(file.FullName);
				}
			}
			return settings;
		}

		public static Settings GetDifference(Settings mainSet, Settings secondSet)
		{
			return Compare(mainSet, secondSet, false);
		}

		/// <summary>
		/// True as soon as any .xml file under the path starts with the marker comment. The marker
		/// must be the very first node read, so an XML declaration in front of it would hide it.
		/// Unreadable files are logged and skipped.
		/// </summary>
		public static bool HasConvertedSettings(string path)
		{
			DirectoryInfo dir = new DirectoryInfo(path);
			if (!dir.Exists)
				return false;
			var fileExtension = "*.xml";
			FileInfo[] files = dir.GetFiles(fileExtension, SearchOption.AllDirectories);
			if ((files == null) || (files.Length == 0))
				return false;
			foreach (FileInfo file in files)
			{
				try
				{
					using (XmlReader xmlReader = GetXmlReader(file.FullName))
					{
						xmlReader.Read();
						if ((xmlReader.NodeType == XmlNodeType.Comment) && (xmlReader.Value == STR_SettingsFile))
							return true;
					}
				}
				catch
				{
					LogLoadSettingsWarning(file.FullName);
				}
			}
			return false;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static Settings ExtractContexts(Settings secondSet)
		{
			Settings second = new Settings();
			if (secondSet == null)
				return second;
			foreach (SettingFullNode node in secondSet)
			{
				if ((node.Category == STR_IDE) && (node.Page.StartsWith(STR_Shortcuts)))
					continue;
				if (ContextNode.IsContext(node.Setting.Name))
					second.Categories[node.Category].Pages[node.Page].Languages[node.Language].Sections[node.Section].Settings[node.Setting.Name].Value = node.Setting.Value;
			}
			return second;
		}

		/// <summary>
		/// Copies every file under sourcePath except those marked as converted XML. A file that
		/// throws while being opened or parsed as XML is copied too, through the catch. Sets
		/// SettingsPath to sourcePath as a side effect.
		/// </summary>
		public static void CopyNonXmlSettingFiles(string sourcePath, string targetPath, bool overwrite)
		{
			if (string.IsNullOrEmpty(sourcePath))
			{
				Log.SendWarning("No source path is specified.");
				return;
			}
			if (string.IsNullOrEmpty(targetPath))
			{
				Log.SendWarning("No target path is specified.");
				return;
			}
			DirectoryInfo dir = new DirectoryInfo(sourcePath);
			if (!dir.Exists)
			{
				Log.SendWarning("The source path doesn't exist.");
				return;
			}
			var fileExtension = "*.*";
			FileInfo[] files = dir.GetFiles(fileExtension, SearchOption.AllDirectories);
			if ((files == null) || (files.Length == 0))
				return;
			SettingsPath = sourcePath;
			foreach (FileInfo file in files)
			{
				try
				{
					using (XmlReader xmlReader = GetXmlReader(file.FullName))
					{
						xmlReader.Read();
						if ((xmlReader.NodeType == XmlNodeType.Comment) && (xmlReader.Value == STR_SettingsFile))
							continue;
					}
					CopyFile(file, sourcePath, targetPath, overwrite);
				}
				catch
				{
					CopyFile(file, sourcePath, targetPath, overwrite);
				}
			}
		}

		public static Settings Merge(Settings mainSet, Settings secondSet)
		{
			return Compare(mainSet, secondSet, true);
		}

		/// <summary>
		/// Returns null if either path is empty. SettingsPath points at the source while the old
		/// files are read, then at the target before Save, and it is left at targetPath when the
		/// method returns.
		/// </summary>
		public static Settings ConvertOldSettings(string settingsPath, string targetPath, bool copyUnconvertable)
		{
			if (string.IsNullOrEmpty(settingsPath) || string.IsNullOrEmpty(targetPath))
				return null;
			if (!Directory.Exists(targetPath))
				Directory.CreateDirectory(targetPath);
			SettingsPath = settingsPath;
			Settings settings = LoadFromOldSettings(settingsPath, targetPath, copyUnconvertable);
			SettingsPath = targetPath;
			settings.Save();
			return settings;
		}

		public static Settings LoadFromOldSettings()
		{
			string settingsPath = ZenmeRixPaths.GetInstance().SettingsPreferredPath;
			return LoadFromOldSettings(settingsPath);
		}

		public static Settings LoadFromOldSettings(string settingsPath)
		{
			return LoadFromOldSettings(settingsPath, string.Empty, false);
		}

		/// <summary>
		/// Reads every file not rejected by SkipSettingFile as an INI file. Each value is written
		/// with its category from the folder, its page from the file name and its language from the
		/// extension. Example: root\Editor\Foo.ini gives category Editor, page Foo and an empty
		/// language.
		/// </summary>
		public static Settings LoadFromOldSettings(string settingsPath, string targetPath, bool copyUnconvertable)
		{
			if (string.IsNullOrEmpty(settingsPath))
				throw new ArgumentException("settingsPath is null or empty.", "settingsPath");
			Settings settings = new Settings();
			DirectoryInfo dir = new DirectoryInfo(settingsPath);
			if (!dir.Exists)
				return settings;
			var fileExtension = "*.*";
			FileInfo[] files = dir.GetFiles(fileExtension, SearchOption.AllDirectories);
			if ((files == null) || (files.Length == 0))
				return settings;
			foreach (FileInfo file in files)
			{
				if (SkipSettingFile(file.Name))
				{
					if (copyUnconvertable)
						CopyFile(file, settingsPath, targetPath);
					continue;
				}
				try
				{
					// The update bracket is opened and closed once per file. A file that fails
					// partway keeps any values already written, and it is copied when
					// copyUnconvertable is set.
					BeginUpdate();
					DevExpress.ZenmeRix.IO.IniFile iniFile = new DevExpress.ZenmeRix.IO.IniFile(file.FullName);
					foreach (string section in iniFile.GetSections())
					{
						foreach (string name in iniFile.GetValues(section))
						{
							string category = GetCategory(settingsPath, iniFile.FileName);
							string page = GetPage(iniFile);
							string language = GetLanguage(iniFile);
							string sectioName = section;
							string name_ = name;
							string value = iniFile.GetValue(sectioName, name_);
							settings.Write(category, page, language, sectioName, name_, value);
						}
					}
				}
				catch
				{
					if (copyUnconvertable)
						CopyFile(file, settingsPath, targetPath);
					LogLoadSettingsWarning(file.FullName);
				}
				finally
				{
					EndUpdate();
				}
			}
			return settings;
		}

		/// <summary>
		/// A null reader or an empty category gives an empty set; otherwise one page is read from
		/// the reader into that category.
		/// </summary>
		public static Settings LoadFromXmlTextReader(XmlTextReader reader, string category, string page)
		{
			Settings settings = new Settings();
			if ((reader == null) || (string.IsNullOrEmpty(category)))
				return settings;
			Page iniPage = new Page(page).Get(reader, page) as Page;
			settings.Categories[category].Pages.Add(iniPage);
			return settings;
		}

		public static Settings LoadFromFile(string fileName)
		{
			string category = GetCategory(SettingsPath, fileName);
			string page = Path.GetFileNameWithoutExtension(fileName);
			return LoadFromFile(category, page, fileName);
		}

		/// <summary>
		/// The page argument is always replaced by the file name without its extension. The file is
		/// read through GetXmlReader first, so a missing or unreadable file ends in the catch, is
		/// logged, and gives an empty set.
		/// </summary>
		public static Settings LoadFromFile(string category, string page, string fileName)
		{
			page = Path.GetFileNameWithoutExtension(fileName);
			Settings settings = new Settings();
			try
			{
				using (GetXmlReader(fileName))
				{
					LastNodeName = category;
					Page iniPage = new Page(page).Get(null, page) as Page;
					settings.Categories[category].Pages.Add(iniPage);
				}
			}
			catch
			{
				LogLoadSettingsWarning(fileName);
			}
			return settings;
		}

		/// <summary>
		/// Uses the same resolution as reads, so OverrideReadPath is included in the check.
		/// </summary>
		public static bool SettingsFileExistForReading(string category, string page)
		{
			string fileName = GetSettingsTargetFileReadPath(category, page);
			return File.Exists(fileName);
		}

		/// <summary>
		/// Shared instance, created empty on first read; assigning null makes the next read create
		/// a new empty one.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static Settings Settings
		{
			get
			{
				if (_Settings == null)
					_Settings = new Settings();
				return _Settings;
			}
			set { _Settings = value; }
		}
	}
}
