/*
 * Holds two boolean settings, both true by default, and stores them in a DecoupledStorage under
 * the "Options" section. LoadFrom starts from a default instance and reads each key, using the
 * default when a key is absent. Load and Save do nothing when storage is null, while the private
 * Read and Write throw ArgumentNullException on null.
 */
using System;
using DevExpress.SolriNex.Core;

namespace CR_NextReference
{
	public class NextReferenceOptions
	{
		#region Fields

		bool _CheckStartOfFieldDeclarations;
		bool _VisualizeReferenceSearch;

		#endregion

		#region Constants

		const string SECTION_Options = "Options";
		const string KEY_CheckStartOfFieldDeclarations = "CheckStartOfFieldDeclarations";
		const string KEY_VisualizeReferenceSearch = "VisualizeReferenceSearch";

		const bool DEFAULT_CheckStartOfFieldDeclarations = true;
		const bool DEFAULT_VisualizeReferenceSearch = true;
		#endregion

		#region Ctor

		public NextReferenceOptions()
		{
			_CheckStartOfFieldDeclarations = DEFAULT_CheckStartOfFieldDeclarations;
			_VisualizeReferenceSearch = DEFAULT_VisualizeReferenceSearch;
		}
		#endregion

		#region Private

		void ValidateStorage(DecoupledStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException("storage");
		}

		void Read(DecoupledStorage storage)
		{
			ValidateStorage(storage);

			// Keys missing from storage keep their default values rather than failing.
			_CheckStartOfFieldDeclarations = storage.ReadBoolean(SECTION_Options, KEY_CheckStartOfFieldDeclarations, DEFAULT_CheckStartOfFieldDeclarations);
			_VisualizeReferenceSearch = storage.ReadBoolean(SECTION_Options, KEY_VisualizeReferenceSearch, DEFAULT_VisualizeReferenceSearch);
		}
		void Write(DecoupledStorage storage)
		{
			ValidateStorage(storage);

			storage.WriteBoolean(SECTION_Options, KEY_CheckStartOfFieldDeclarations, _CheckStartOfFieldDeclarations);
			storage.WriteBoolean(SECTION_Options, KEY_VisualizeReferenceSearch, _VisualizeReferenceSearch);
		}
		#endregion

		#region Statics

		public static NextReferenceOptions GetDefaults()
		{
			return new NextReferenceOptions();
		}

		public static NextReferenceOptions LoadFrom(DecoupledStorage storage)
		{
			NextReferenceOptions result = new NextReferenceOptions();
			result.Load(storage);
			return result;
		}
		#endregion

		#region Public
		public void Load(DecoupledStorage storage)
		{
			if (storage == null)
				return;

			Read(storage);
		}
		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;

			// The storage is cleared before writing, so any keys other than these two are removed
			// on save.
			storage.Clear();
			Write(storage);
		}
		#endregion

		#region Properties
		public bool CheckStartOfFieldDeclarations
		{
			get { return _CheckStartOfFieldDeclarations; }
			set
			{
				// An unchanged value returns early; a changed value is stored and nothing else
				// happens.
				if (_CheckStartOfFieldDeclarations == value)
					return;

				_CheckStartOfFieldDeclarations = value;
			}
		}
		public bool VisualizeReferenceSearch
		{
			get { return _VisualizeReferenceSearch; }
			set
			{
				// Same early return as CheckStartOfFieldDeclarations; nothing is persisted until
				// Save is called.
				if (_VisualizeReferenceSearch == value)
					return;

				_VisualizeReferenceSearch = value;
			}
		}
		#endregion
	}
}
