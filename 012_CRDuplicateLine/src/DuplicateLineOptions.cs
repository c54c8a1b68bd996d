/*
 * Holds the two duplicate-line flags and moves them to and from the "General" section of a
 * storage. Load starts from a new default instance and passes each current value as the fallback,
 * so a null storage or a missing key gives the defaults (copy the line when no match is found,
 * don't duplicate the previous line). Save writes both flags and does nothing when the storage or
 * the options are null.
 */
using DevExpress.SolriNex.Core;

namespace CR_DuplicateLine
{
	/// <summary>
	/// The duplicate line settings that the setup page shows and the plug-in reads.
	/// </summary>
	public class DuplicateLineOptions
	{
		/// <summary>
		/// These key names are shared by Load and Save; changing one means values saved under the
		/// old name are no longer found.
		/// </summary>
		const string STR_Section = "General";
		const string STR_CopyLineIfNoMatchFound = "CopyLineIfNoMatchFound";
		const string STR_DuplicatePreviousLine = "DuplicatePreviousLine";

		bool _CopyLineIfNoMatchFound = true;
		bool _DuplicatePreviousLine;

		public static DuplicateLineOptions Load(DecoupledStorage storage)
		{
			// Default builds a new instance on every call, so the result can be changed without
			// touching any other caller's copy.
			DuplicateLineOptions result = Default;
			if (storage == null)
				return result;
			result.CopyLineIfNoMatchFound = storage.ReadBoolean(STR_Section, STR_CopyLineIfNoMatchFound, result.CopyLineIfNoMatchFound);
			result.DuplicatePreviousLine = storage.ReadBoolean(STR_Section, STR_DuplicatePreviousLine, result.DuplicatePreviousLine);
			return result;
		}

		public static void Save(DecoupledStorage storage, DuplicateLineOptions options)
		{
			if (storage == null || options == null)
				return;
			storage.WriteBoolean(STR_Section, STR_CopyLineIfNoMatchFound, options.CopyLineIfNoMatchFound);
			storage.WriteBoolean(STR_Section, STR_DuplicatePreviousLine, options.DuplicatePreviousLine);
		}

		public static DuplicateLineOptions Default
		{
			get { return new DuplicateLineOptions(); }
		}

		public bool CopyLineIfNoMatchFound
		{
			get { return _CopyLineIfNoMatchFound; }
			set { _CopyLineIfNoMatchFound = value; }
		}
		public bool DuplicatePreviousLine
		{
			get { return _DuplicatePreviousLine; }
			set { _DuplicatePreviousLine = value; }
		}
	}
}
