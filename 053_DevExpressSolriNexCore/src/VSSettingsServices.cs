using System;
using Property = EnvDTE.Property;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the host's settings (SolriNex.VSSettings): which version of the IDE
	/// hosts the add-in, and the Basic editor's properties (its pretty listing, which the core turns
	/// off while it changes Basic code and back on after).
	/// </summary>
	public sealed class VSSettingsServices : Service, IVSSettingsService
	{
		int _PrettyListingSuppressions;
		bool _SavedPrettyListing;

		internal VSSettingsServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "VSSettings"; }
		}

		/// <summary>
		/// The host's version number, as "9.0"; empty before the core starts.
		/// </summary>
		public string Version
		{
			get { return SolriNex.ApplicationObject == null ? String.Empty : SolriNex.ApplicationObject.Version; }
		}

		public VisualStudioVersion VisualStudioVersion
		{
			get
			{
				switch (Version)
				{
					case "7.0":
						return VisualStudioVersion.VS2002;
					case "7.1":
						return VisualStudioVersion.VS2003;
					case "8.0":
						return VisualStudioVersion.VS2005;
					case "9.0":
						return VisualStudioVersion.VS2008;
					case "10.0":
						return VisualStudioVersion.VS2010;
					default:
						return VisualStudioVersion.Unknown;
				}
			}
		}

		public VisualStudioVersion GetVersion()
		{
			return VisualStudioVersion;
		}

		public bool VersionAtLeast(VisualStudioVersion version)
		{
			return VisualStudioVersion >= version;
		}

		public bool VersionAtMost(VisualStudioVersion version)
		{
			return VisualStudioVersion <= version;
		}

		public bool VersionLessThan(VisualStudioVersion version)
		{
			return VisualStudioVersion < version;
		}

		public bool VersionGreaterThan(VisualStudioVersion version)
		{
			return VisualStudioVersion > version;
		}

		/// <summary>
		/// A property of the Basic text editor's options (as "PrettyListing"), null when the host
		/// has none of that name.
		/// </summary>
		public Property GetVBProperty(string name)
		{
			try
			{
				return SolriNex.ApplicationObject.get_Properties("TextEditor", "Basic").Item(name);
			}
			catch (ArgumentException)
			{
				return null;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return null;
			}
		}

		/// <summary>
		/// Turns the Basic editor's pretty listing off until the matching RestoreVBPrettyListing.
		/// </summary>
		public void SuppressVBPrettyListing()
		{
			_PrettyListingSuppressions++;
			if (_PrettyListingSuppressions > 1)
				return;
			Property prettyListing = GetVBProperty("PrettyListing");
			if (prettyListing == null)
				return;
			_SavedPrettyListing = (bool)prettyListing.Value;
			prettyListing.Value = false;
		}

		public void RestoreVBPrettyListing()
		{
			if (_PrettyListingSuppressions == 0)
				return;
			_PrettyListingSuppressions--;
			if (_PrettyListingSuppressions > 0)
				return;
			Property prettyListing = GetVBProperty("PrettyListing");
			if (prettyListing != null)
				prettyListing.Value = _SavedPrettyListing;
		}
	}
}
