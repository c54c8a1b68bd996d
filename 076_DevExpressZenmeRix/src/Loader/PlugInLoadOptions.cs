/*
 * Holds three load settings for one plug-in: load type, load ability and load ability after
 * restart. They are stored in the user data storage that LoaderEngine hands out, under a section
 * named after the plug-in's file name without extension. Each setting has a valid flag. A getter
 * whose flag is clear calls Load, which reads only the values present in storage. Setters mark a
 * value valid without saving it, and Save writes only valid values. Every storage access is
 * followed by ReleasePlugInUserDataStorage in a finally block.
 */
#region Using directives

using System;
using System.IO;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;

#endregion

namespace DevExpress.ZenmeRix.Loader {
	public class PlugInLoadOptions {
		/// <summary>
		/// Key names inside the plug-in's storage section; Load, Save and ReadLoadType must use the
		/// same strings.
		/// </summary>
		const string STR_LoadType = "LoadType";
		const string STR_LoadAbilityType = "LoadAbilityType";
		const string STR_LoadAbilityAfterRestart = "LoadAbilityAfterRestart";
		PlugInLoadType _LoadType = PlugInLoadType.Permanent;
		LoadAbilityType _LoadAbility = LoadAbilityType.EnablePromptingPerSession;
		LoadAbilityType _LoadAbilityAfterRestart = LoadAbilityType.EnablePromptingPerSession;
		/// <summary>
		/// A valid flag means the value came from storage or from a setter; otherwise the field
		/// holds its default, and Save leaves the stored key alone.
		/// </summary>
		bool _LoadTypeValid;
		bool _LoadAbilityValid;
		bool _LoadAbilityAfterRestartValid;
		string _FileName;
		PlugInAssembly _OwnerAssembly;
		/// <summary>
		/// Set on the first Load call even when that call returns early, so an instance reads
		/// storage at most once.
		/// </summary>
		bool _OnceLoaded;
		readonly PlugInLoadType _DefaultLoadType = PlugInLoadType.Permanent;
		readonly LoadAbilityType _DefaultLoadAbility = LoadAbilityType.EnablePromptingPerSession;
		readonly LoadAbilityType _DefaultLoadAbilityAfterRestart = LoadAbilityType.EnablePromptingPerSession;

		/// <summary>
		/// Needs an owner with a non-empty FileName; both checks throw NullReferenceException
		/// rather than an argument exception.
		/// </summary>
		internal PlugInLoadOptions(PlugInAssembly ownerAssembly) {
			if(ownerAssembly == null) {
				throw new System.NullReferenceException("Owner PlugInAssembly");
			}
			_OwnerAssembly = ownerAssembly;
			string fileName = _OwnerAssembly.FileName;
			if(string.IsNullOrEmpty(fileName)) {
				throw new NullReferenceException("fileName");
			}
			_FileName = fileName;
		}

		public PlugInLoadOptions(string fileName) {
			if(string.IsNullOrEmpty(fileName)) {
				throw new NullReferenceException("fileName");
			}
			_FileName = fileName;
		}

		/// <summary>
		/// Reads the load type straight from storage and leaves the cached fields and _OnceLoaded
		/// untouched. It returns OnDemand when there is no file name or no storage; otherwise it
		/// returns what ReadEnum gives for the key, with Permanent passed as the default.
		/// </summary>
		internal PlugInLoadType ReadLoadType() {
			PlugInLoadType loadType = PlugInLoadType.OnDemand;
			if(string.IsNullOrEmpty(_FileName)) {
				return loadType;
			}
			string shortFileName = Path.GetFileNameWithoutExtension(_FileName);
			if(string.IsNullOrEmpty(_FileName)) {
				return loadType;
			}
			DecoupledStorage storage = LoaderEngine.GetPlugInUserDataStorage();
			if(storage == null) {
				return loadType;
			}
			try {
				loadType = (PlugInLoadType)storage.ReadEnum(shortFileName, STR_LoadType, typeof(PlugInLoadType), _DefaultLoadType);
				return loadType;
			} finally {
				LoaderEngine.ReleasePlugInUserDataStorage();
			}
		}

		public void Load() {
			Load(_FileName);
		}

		/// <summary>
		/// Only settings not yet valid are read, so a value set before the first Load survives it.
		/// A key missing from storage keeps its default and its flag clear.
		/// </summary>
		public void Load(string fileName) {
			if(_OnceLoaded) {
				return;
			}
			_OnceLoaded = true;
			if(string.IsNullOrEmpty(fileName)) {
				return;
			}
			string shortFileName = Path.GetFileNameWithoutExtension(fileName);
			if(string.IsNullOrEmpty(shortFileName)) {
				return;
			}
			DecoupledStorage storage = LoaderEngine.GetPlugInUserDataStorage();
			if(storage == null) {
				return;
			}
			try {
				if(!_LoadTypeValid) {
					if(storage.ValueExists(shortFileName, STR_LoadType)) {
						_LoadType = (PlugInLoadType)storage.ReadEnum(shortFileName, STR_LoadType, typeof(PlugInLoadType), _DefaultLoadType);
						_LoadTypeValid = true;
					}
				}
				if(!_LoadAbilityValid) {
					if(storage.ValueExists(shortFileName, STR_LoadAbilityType)) {
						_LoadAbility = (LoadAbilityType)storage.ReadEnum(shortFileName, STR_LoadAbilityType, typeof(LoadAbilityType), _DefaultLoadAbility);
						_LoadAbilityValid = true;
					}
				}
				if(!_LoadAbilityAfterRestartValid) {
					if(storage.ValueExists(shortFileName, STR_LoadAbilityAfterRestart)) {
						_LoadAbilityAfterRestart = (LoadAbilityType)storage.ReadEnum(shortFileName, STR_LoadAbilityAfterRestart, typeof(LoadAbilityType), _DefaultLoadAbilityAfterRestart);
						_LoadAbilityAfterRestartValid = true;
					}
				}
			} finally {
				LoaderEngine.ReleasePlugInUserDataStorage();
			}
		}

		public void Save() {
			Save(_FileName);
		}

		/// <summary>
		/// The given name picks the storage section, so settings can be written under another
		/// plug-in's name than the one they were read from.
		/// </summary>
		public void Save(string fileName) {
			if(string.IsNullOrEmpty(fileName)) {
				return;
			}
			string shortFileName = Path.GetFileNameWithoutExtension(fileName);
			if(string.IsNullOrEmpty(shortFileName)) {
				return;
			}
			DecoupledStorage storage = LoaderEngine.GetPlugInUserDataStorage();
			if(storage == null) {
				return;
			}
			try {
				if(_LoadTypeValid) {
					storage.WriteEnum(shortFileName, STR_LoadType, _LoadType);
				}
				if(_LoadAbilityValid) {
					storage.WriteEnum(shortFileName, STR_LoadAbilityType, _LoadAbility);
				}
				if(_LoadAbilityAfterRestartValid) {
					storage.WriteEnum(shortFileName, STR_LoadAbilityAfterRestart, _LoadAbilityAfterRestart);
				}
			} finally {
				LoaderEngine.ReleasePlugInUserDataStorage();
			}
		}

		internal bool LoadTypeValid {
			get { return _LoadTypeValid; }
		}

		internal bool LoadAbilityValid {
			get { return _LoadAbilityValid; }
		}

		/// <summary>
		/// When the flag is clear this calls Load, but after the single Load has run it just
		/// returns the field. Example: with no stored LoadType, every read gives Permanent until a
		/// setter stores a value.
		/// </summary>
		public PlugInLoadType LoadType {
			get {
				if(!_LoadTypeValid) {
					Load(_FileName);
				}
				return _LoadType;
			}
			set {
				_LoadType = value;
				_LoadTypeValid = true;
			}
		}

		public LoadAbilityType LoadAbility {
			get {
				if(!_LoadAbilityValid) {
					Load();
				}
				return _LoadAbility;
			}
			set {
				_LoadAbility = value;
				_LoadAbilityValid = true;
			}
		}

		public LoadAbilityType LoadAbilityAfterRestart {
			get {
				if(!_LoadAbilityAfterRestartValid) {
					Load();
				}
				return _LoadAbilityAfterRestart;
			}
			set {
				_LoadAbilityAfterRestart = value;
				_LoadAbilityAfterRestartValid = true;
			}
		}
	}
}
