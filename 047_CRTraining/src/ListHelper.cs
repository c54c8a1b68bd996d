/*
 * Builds sorted lists of template candidates and list entries from the active language's "Core
 * Lists" dynamic lists, and looks up single expansions by mnemonic. CollectTypes and
 * CollectEntries each create a fresh result list and a table of visited lists. They pass both into
 * the Add helpers and sort the result before returning it.
 */
using System;
using System.Collections;
using System.IO;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_Training
{
	public class ListHelper
	{
		private const string STR_CoreLists = "Core Lists";

		/// <summary>
		/// Appends one TemplateCandidate per entry that passes the filter, tagging each with
		/// isGeneric; an empty filter accepts every entry. With StartsWith, filter "In" keeps "Int"
		/// and "Int64"; otherwise only a name equal to "In" passes.
		/// </summary>
		private static void AddDynamicTypes(DynamicListCollection lists, string mnemonicFilter, ArrayList result, Hashtable listsProcessedSoFar, bool isGeneric, MatchType matchType)
		{
			if (lists == null)
				return;

			foreach (DynamicList list in lists)
			{
				// The visited table is shared across calls, so a list already met under another
				// list name is skipped and keeps the isGeneric flag from its first pass.
				if (listsProcessedSoFar.Contains(list))
					continue;

				listsProcessedSoFar.Add(list, list);
				foreach (DynamicEntry entry in list.Entries.Values)
				{
					if (mnemonicFilter != string.Empty)
					{
						if (matchType == MatchType.StartsWith)
							{if (!entry.Name.StartsWith(mnemonicFilter)) continue;}
						else if (entry.Name != mnemonicFilter)
							continue;
					}
					result.Add(new TemplateCandidate(entry.Name, entry.ExpansionText, isGeneric));
				}
			}
		}
		/// <summary>
		/// Same walk as AddDynamicTypes, but it always matches by prefix and produces ListEntry
		/// items.
		/// </summary>
		private static void AddListEntries(DynamicListCollection lists, string mnemonicFilter, ArrayList result, Hashtable listsProcessedSoFar)
		{
			if (lists == null)
				return;

			foreach (DynamicList list in lists)
			{
				if (listsProcessedSoFar.Contains(list))
					continue;

				listsProcessedSoFar.Add(list, list);

				foreach (DynamicEntry entry in list.Entries.Values)
				{
					if (mnemonicFilter == string.Empty || entry.Name.StartsWith(mnemonicFilter))
					{
						result.Add(new ListEntry(entry.Name, entry.ExpansionText));
					}
				}
			}
		}
		private static DynamicListCollection GetLists(string listName)
		{
			return SolriNex.DynamicLists.Get(STR_CoreLists, listName, SolriNex.Language.Active);
		}
		private static void SortBySimpleTypeName(ArrayList allTypes)
		{
			TemplateCandidateSorter comparer = new TemplateCandidateSorter();
			allTypes.Sort(comparer);
		}
		private static void SortEntries(ArrayList entries)
		{
			ListEntrySorter comparer = new ListEntrySorter();
			entries.Sort(comparer);
		}
		public static ArrayList CollectEntries(string listName, string mnemonicFilter)
		{
			Hashtable listsProcessedSoFar = new Hashtable();
			ArrayList result = new ArrayList();
			AddListEntries(GetLists(listName), mnemonicFilter, result, listsProcessedSoFar);
			SortEntries(result);
			return result;
		}
		public static ArrayList CollectTypes(string mnemonicFilter, MnemonicModifier modifiers, bool collectStandardTypes, bool collectGenericTypes)
		{
			Hashtable listsProcessedSoFar = new Hashtable();
			ArrayList result = new ArrayList();
			MatchType MatchType;
			
			// Any modifier on the mnemonic requires an exact name match; a bare mnemonic matches
			// as a prefix.
			if(modifiers != MnemonicModifier.None)
				MatchType = MatchType.Exact;
			else
				MatchType = MatchType.StartsWith;


			if (collectStandardTypes)
				AddDynamicTypes(GetLists("Type"), mnemonicFilter, result, listsProcessedSoFar, false, MatchType);

			// Generic lists are read only when the Visual Studio version is VS2005 or later.
			if (collectGenericTypes && SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
			{
				AddDynamicTypes(GetLists("Generic1Type"), mnemonicFilter, result, listsProcessedSoFar, true, MatchType);
				AddDynamicTypes(GetLists("Generic2Type"), mnemonicFilter, result, listsProcessedSoFar, true, MatchType);
			}
			
			SortBySimpleTypeName(result);
			return result;
		}
		public static ITypeElement FindTypeElement(string typeFullName)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(typeFullName))
				return null;

			return SolriNex.Source.FindType(typeFullName);
		}
		/// <summary>
		/// Returns the expansion from the first list, in collection order, that holds the mnemonic,
		/// or null when none does.
		/// </summary>
		public static string GetExpansion(string listName, string mnemonic)
		{
			DynamicListCollection lists = GetLists(listName);
			foreach (DynamicList list in lists)
			{
				DynamicEntry entry = list.GetEntry(mnemonic);
				if (entry != null)
					return entry.ExpansionText;
			}
			return null;
		}
		public static string GetType(string mnemonic)
		{
			return GetExpansion("Type", mnemonic);
		}
	}
}
