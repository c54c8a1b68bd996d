/*
 * Holds the runner's global options in memory and copies them to and from a caller-supplied
 * storage under the Global section; Default resets them to the built-in constants. HideFilterLabel
 * is the exception: it is not cached and is read from or written to the shared option storage
 * under the ToolWindow section on every access.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Testing;

namespace CR_UnitTestRunner
{
	class UnitTestServiceOptions
	{
		#region Consts
		private const bool BOOL_DefaultEnabled = true;
		private const bool BOOL_DefaultEnableTiles = true;
		private const bool BOOL_DefaultUseOutputWindow = true;
		private const bool BOOL_DefaultShowVSProgressBar = true;
		private const bool BOOL_DefaultClearAllBeforeRun = false;

		private const string STR_Global = @"Global";

		private const string STR_Enabled = @"Enabled";
		private const string STR_EnableTiles = @"EnableTiles";
		private const string STR_UseOutputWindow = @"UseOutputWindow";
		private const string STR_ShowVSProgressBar = @"ShowVSProgressBar";
		private const string STR_ClearAllBeforeRun = @"ClearAllBeforeRun";

		//ToolWindow
		private const string STR_ToolWindow = @"ToolWindow";
		private const string STR_HideFilterLabel = @"HideFilterLabel";
		#endregion

		//Global Settings
		private bool _Enabled;
		private bool _EnableTiles;
		private bool _UseOutputWindow;
		private bool _ShowVSProgressBar;
		private bool _ClearAllBeforeRun;

		#region Init

		/// <summary>
		/// Returns OptUnitTestService.Storage each time; HideFilterLabel wraps every use in using,
		/// disposing what this returns after a single read or write.
		/// </summary>
		static DecoupledStorage Storage
		{
			get
			{
				return OptUnitTestService.Storage;
			}
		}

		/// <summary>
		/// A null storage is ignored. Each option is written as a boolean under the same section
		/// and key that Load reads.
		/// </summary>
		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
			{
				return;
			}

			storage.WriteBoolean(STR_Global, STR_Enabled, _Enabled);
			storage.WriteBoolean(STR_Global, STR_EnableTiles, _EnableTiles);
			storage.WriteBoolean(STR_Global, STR_UseOutputWindow, _UseOutputWindow);
			storage.WriteBoolean(STR_Global, STR_ShowVSProgressBar, _ShowVSProgressBar);
			storage.WriteBoolean(STR_Global, STR_ClearAllBeforeRun, _ClearAllBeforeRun);
		}

		/// <summary>
		/// Keys missing from storage fall back to the BOOL_Default constants, so an empty storage
		/// yields the same values as Default(). A null storage leaves the current values untouched.
		/// </summary>
		public void Load(DecoupledStorage storage)
		{
			if (storage == null)
			{
				return;
			}

			_Enabled = storage.ReadBoolean(STR_Global, STR_Enabled, BOOL_DefaultEnabled);
			_EnableTiles = storage.ReadBoolean(STR_Global, STR_EnableTiles, BOOL_DefaultEnableTiles);
			_UseOutputWindow = storage.ReadBoolean(STR_Global, STR_UseOutputWindow, BOOL_DefaultUseOutputWindow);
			_ShowVSProgressBar = storage.ReadBoolean(STR_Global, STR_ShowVSProgressBar, BOOL_DefaultShowVSProgressBar);
			_ClearAllBeforeRun = storage.ReadBoolean(STR_Global, STR_ClearAllBeforeRun, BOOL_DefaultClearAllBeforeRun);
		}

		public void Default()
		{
			_Enabled = BOOL_DefaultEnabled;
			_EnableTiles = BOOL_DefaultEnableTiles;
			_UseOutputWindow = BOOL_DefaultUseOutputWindow;
			_ShowVSProgressBar = BOOL_DefaultShowVSProgressBar;
			_ClearAllBeforeRun = BOOL_DefaultClearAllBeforeRun;


		}
		#endregion

		#region Properties

		public bool Enabled
		{
			get
			{
				return _Enabled;
			}
			set
			{
				_Enabled = value;
			}
		}

		public bool EnableTiles
		{
			get
			{
				return _EnableTiles;
			}
			set
			{
				_EnableTiles = value;
			}
		}

		public bool UseOutputWindow
		{
			get
			{
				return _UseOutputWindow;
			}
			set
			{
				_UseOutputWindow = value;
			}
		}

		public bool ShowVSProgressBar
		{
			get
			{
				return _ShowVSProgressBar;
			}
			set
			{
				_ShowVSProgressBar = value;
			}
		}

		public bool ClearAllBeforeRun
		{
			get
			{
				return _ClearAllBeforeRun;
			}
			set
			{
				_ClearAllBeforeRun = value;
			}
		}

		/// <summary>
		/// This option is not part of Save, Load or Default, and it reads as false when the key is
		/// absent.
		/// </summary>
		public static bool HideFilterLabel
		{
			get
			{
				using (DecoupledStorage storage = Storage)
				{
					return storage.ReadBoolean(STR_ToolWindow, STR_HideFilterLabel, false);
				}
			}
			set
			{
				using (DecoupledStorage storage = Storage)
				{
					storage.WriteBoolean(STR_ToolWindow, STR_HideFilterLabel, value);
				}
			}
		}
		#endregion
	}
}
