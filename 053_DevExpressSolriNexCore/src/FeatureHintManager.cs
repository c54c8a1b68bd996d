using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The hints of one kind (action hints, big hints), grouped by the feature they tell about
	/// (SolriNex.ActionHint.HintManager, SolriNex.BigHint.HintManager). A hint takes its place
	/// the first time it is asked for (GetHintStats); what the user set for it and how often it ran
	/// and was shown are kept in the settings of the hints' page, a section a feature.
	/// </summary>
	public class FeatureHintManager : IEnumerable
	{
		const string STR_Category = "Hinting";
		readonly string _PageName;
		readonly List<FeatureGroup> _Groups = new List<FeatureGroup>();

		public FeatureHintManager(string pageName)
		{
			_PageName = pageName;
		}

		internal DecoupledStorage GetStorage()
		{
			return new DecoupledStorage(STR_Category, _PageName);
		}

		FeatureGroup GetGroup(string feature)
		{
			foreach (FeatureGroup group in _Groups)
				if (group.Name == feature)
					return group;
			FeatureGroup result = new FeatureGroup(this, feature);
			using (DecoupledStorage storage = GetStorage())
				result.Load(storage);
			_Groups.Add(result);
			return result;
		}

		/// <summary>
		/// The hint of that feature and name (its text or title), read from the settings the first
		/// time; displayLimit is the number of times the hint is shown at most until the user sets
		/// another one (0: always).
		/// </summary>
		public HintStats GetHintStats(string feature, string name, int displayLimit)
		{
			FeatureGroup group = GetGroup(feature == null ? String.Empty : feature);
			HintStats result = group.Find(name);
			if (result != null)
				return result;
			result = new HintStats(group, name == null ? String.Empty : name, displayLimit);
			using (DecoupledStorage storage = GetStorage())
				result.Load(storage);
			group.Add(result);
			return result;
		}

		/// <summary>
		/// Reads every feature and hint again from the settings, dropping what was changed since
		/// they were saved.
		/// </summary>
		public void Load()
		{
			using (DecoupledStorage storage = GetStorage())
				foreach (FeatureGroup group in _Groups)
				{
					group.Load(storage);
					foreach (HintStats hint in group)
						hint.Load(storage);
				}
		}

		/// <summary>
		/// Writes every feature and hint to the settings.
		/// </summary>
		public void Save()
		{
			using (DecoupledStorage storage = GetStorage())
				foreach (FeatureGroup group in _Groups)
				{
					group.Save(storage);
					foreach (HintStats hint in group)
						hint.Save(storage);
				}
		}

		public IEnumerator GetEnumerator()
		{
			return _Groups.GetEnumerator();
		}
	}

	/// <summary>
	/// The hints of one feature, shown or not as a whole.
	/// </summary>
	public class FeatureGroup : IEnumerable
	{
		const string STR_Enabled = ".Enabled";
		readonly FeatureHintManager _Manager;
		readonly string _Name;
		readonly List<HintStats> _Hints = new List<HintStats>();
		bool _Enabled = true;

		internal FeatureGroup(FeatureHintManager manager, string name)
		{
			_Manager = manager;
			_Name = name;
		}

		internal HintStats Find(string name)
		{
			foreach (HintStats hint in _Hints)
				if (hint.Name == name)
					return hint;
			return null;
		}
		internal void Add(HintStats hint)
		{
			_Hints.Add(hint);
		}
		internal void Load(DecoupledStorage storage)
		{
			_Enabled = storage.ReadBoolean(_Name, STR_Enabled, true);
		}
		internal void Save(DecoupledStorage storage)
		{
			storage.WriteBoolean(_Name, STR_Enabled, _Enabled);
		}

		public IEnumerator GetEnumerator()
		{
			return _Hints.GetEnumerator();
		}

		internal FeatureHintManager Manager
		{
			get { return _Manager; }
		}
		public string Name
		{
			get { return _Name; }
		}
		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}
		public int Count
		{
			get { return _Hints.Count; }
		}
	}

	/// <summary>
	/// One hint: whether it is shown at all, how many times at most (DisplayLimit, 0: always;
	/// counted anew each session when PerSessionDisplayLimits is set), and how often the action it
	/// tells about ran, in all and in this session.
	/// </summary>
	public class HintStats
	{
		readonly FeatureGroup _Group;
		readonly string _Name;
		readonly int _DefaultDisplayLimit;
		bool _Enabled = true;
		int _DisplayLimit;
		bool _PerSessionDisplayLimits;
		int _ExecutionCount;
		int _ExecutionCountThisSession;
		int _DisplayCount;
		int _DisplayCountThisSession;

		internal HintStats(FeatureGroup group, string name, int displayLimit)
		{
			_Group = group;
			_Name = name;
			_DefaultDisplayLimit = displayLimit;
			_DisplayLimit = displayLimit;
		}

		internal void Load(DecoupledStorage storage)
		{
			string section = _Group.Name;
			_DisplayCount = storage.ReadInt32(section, _Name, 0);
			_ExecutionCount = storage.ReadInt32(section, _Name + ".Executed", 0);
			_Enabled = storage.ReadBoolean(section, _Name + ".Enabled", true);
			_DisplayLimit = storage.ReadInt32(section, _Name + ".Limit", _DefaultDisplayLimit);
			_PerSessionDisplayLimits = storage.ReadBoolean(section, _Name + ".PerSession", false);
		}
		internal void Save(DecoupledStorage storage)
		{
			string section = _Group.Name;
			storage.WriteInt32(section, _Name, _DisplayCount);
			storage.WriteInt32(section, _Name + ".Executed", _ExecutionCount);
			storage.WriteBoolean(section, _Name + ".Enabled", _Enabled);
			storage.WriteInt32(section, _Name + ".Limit", _DisplayLimit);
			storage.WriteBoolean(section, _Name + ".PerSession", _PerSessionDisplayLimits);
		}
		void Save()
		{
			using (DecoupledStorage storage = _Group.Manager.GetStorage())
				Save(storage);
		}

		/// <summary>
		/// True while the hint may be shown once more under its display limit.
		/// </summary>
		public bool DisplayWithinLimits()
		{
			if (_DisplayLimit <= 0)
				return true;
			return (_PerSessionDisplayLimits ? _DisplayCountThisSession : _DisplayCount) < _DisplayLimit;
		}
		/// <summary>
		/// True when the hint is to be shown now: it and its feature are on and it is within its
		/// display limit.
		/// </summary>
		public bool CanDisplay()
		{
			return _Enabled && _Group.Enabled && DisplayWithinLimits();
		}
		/// <summary>
		/// Counts a run of the hint's action.
		/// </summary>
		public void CountExecution()
		{
			_ExecutionCount++;
			_ExecutionCountThisSession++;
			Save();
		}
		/// <summary>
		/// Counts a showing of the hint.
		/// </summary>
		public void CountDisplay()
		{
			_DisplayCount++;
			_DisplayCountThisSession++;
			Save();
		}
		/// <summary>
		/// Starts the display count again.
		/// </summary>
		public void ResetDisplayCount()
		{
			_DisplayCount = 0;
			_DisplayCountThisSession = 0;
			Save();
		}

		/// <summary>
		/// The hint's text (an action hint's) or title (a big hint's).
		/// </summary>
		public string Name
		{
			get { return _Name; }
		}
		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}
		public int DisplayLimit
		{
			get { return _DisplayLimit; }
			set { _DisplayLimit = value; }
		}
		public bool PerSessionDisplayLimits
		{
			get { return _PerSessionDisplayLimits; }
			set { _PerSessionDisplayLimits = value; }
		}
		public int ExecutionCount
		{
			get { return _ExecutionCount; }
		}
		public int ExecutionCountThisSession
		{
			get { return _ExecutionCountThisSession; }
		}
	}
}
