/*
 * Holds the smart-tag options and reads and writes them under one "SmartTag" section of a
 * DecoupledStorage. The options are colours and opacities for normal and recommended tags, enable
 * flags, two timing values and a context-menu flag. The constructor calls ResetToDefaults, so a
 * new instance holds defaults until Load replaces them. Load(storage) reads each key and falls
 * back to a default when the key is missing, and the parameterless Load supplies
 * OptSmartTagEngine.Storage. Save writes the current fields back under the Circle key names only.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
namespace JalmeVo
{
	public class SmartTagOptions
	{
		#region Defaults
		/// <summary>
		/// These colour and opacity fallbacks for ordinary tags are used both by Load for missing
		/// keys and by ResetToDefaults.
		/// </summary>
		private static readonly Color DEFAULT_BorderColor = Color.FromArgb(212, 222, 238);
		private static readonly Color DEFAULT_CircleColor = Color.FromArgb(41, 87, 165);
		private static readonly Int32 DEFAULT_CircleOpacity = 150;

		/// <summary>
		/// These are the matching fallbacks for recommended tags, used in the same two places.
		/// </summary>
		private static readonly Color DEFAULT_RecommendedBorderColor = Color.FromArgb(213, 155, 156);
		private static readonly Color DEFAULT_RecommendedCircleColor = Color.FromArgb(195, 37, 37);
		private static readonly Int32 DEFAULT_RecommendedCircleOpacity = 150;
		/// <summary>
		/// These are the fallbacks for SmartTagWaitTime and NamespaceReferenceSmartTagDelay, shared
		/// by Load and ResetToDefaults.
		/// </summary>
		private const Int32 INT_DefaultSmartTagWaitTime = 250;
		private const Int32 INT_DefaultNamespaceReferenceSmartTagDelay = 2000;
		private const Boolean DEFAULT_UseVs2005SmartTags = false;
		private const Boolean DEFAULT_AddToVsContextMenu = true;
		#endregion
		#region Strings
		/// <summary>
		/// Every key lives in this single section. Renaming a key string means values saved under
		/// the old name are no longer found, and the default is used instead.
		/// </summary>
		private const String SECTION_SmartTag = "SmartTag";
		/// <summary>
		/// The Picture keys, including the recommended ones, are only read and never written by
		/// Save. When one is present, it takes priority over its Circle counterpart.
		/// </summary>
		private const String KEY_PictureColor = "PictureColor";
		private const String KEY_CircleColor = "CircleColor";
		private const String KEY_BorderColor = "BorderColor";
		private const String KEY_PictureOpacity = "PictureOpacity";
		private const String KEY_CircleOpacity = "CircleOpacity";
		private const String KEY_RecommendedPictureColor = "PictureColorForRecommended";
		private const String KEY_RecommendedCircleColor = "CircleColorForRecommended";
		private const String KEY_RecommendedBorderColor = "BorderColorForRecommended";
		private const String KEY_RecommendedPictureOpacity = "PictureOpacityForRecommended";
		private const String KEY_RecommendedCircleOpacity = "CircleOpacityForRecommended";
		private const String KEY_UseVs2005SmartTags = "UseVs2005SmartTags";
		private const String KEY_EnableSmartTags = "EnableSmartTags";
		private const String KEY_EnableSmartTagsWhileDebugging = "EnableSmartTagsWhileDebugging";
		private const String KEY_SmartTagWaitTime = "SmartTagWaitTime";
		private const String STR_ShowNotification = "ShowNotification";
		private const String STR_NamespaceReferenceSmartTagDelay = "NamespaceReferenceSmartTagDelay";
		private const String STR_ExecuteWhenSingleRefactoring = "ExecuteWhenSingleRefactoring";

		private const String STR_AddToVsContextMenu = "AddToVsContextMenu";
		#endregion

		/// <summary>
		/// This shared instance starts with defaults; it holds stored values only after something
		/// calls Load on it.
		/// </summary>
		public static readonly SmartTagOptions Default = new SmartTagOptions();
		public SmartTagOptions()
		{
			ResetToDefaults();
		}
		#region Load/Save
		/// <summary>
		/// Each read passes a default as the fallback for a missing key. The non-null requirement
		/// on storage is checked only in debug builds.
		/// </summary>
		public void Load(DecoupledStorage storage)
		{
			Debug.Assert(storage != null);
			_BorderColor = storage.ReadColor(SECTION_SmartTag, KEY_BorderColor, DEFAULT_BorderColor);
			// A Picture key wins over the Circle key whenever it exists. Example: storage holding
			// PictureColor = A and CircleColor = B loads A as the circle colour.
			if (storage.ValueExists(SECTION_SmartTag, KEY_PictureColor))
				_CircleColor = storage.ReadColor(SECTION_SmartTag, KEY_PictureColor, DEFAULT_CircleColor);
			else
				_CircleColor = storage.ReadColor(SECTION_SmartTag, KEY_CircleColor, DEFAULT_CircleColor);
			if (storage.ValueExists(SECTION_SmartTag, KEY_PictureOpacity))
				_CircleOpacity = storage.ReadInt32(SECTION_SmartTag, KEY_PictureOpacity, DEFAULT_CircleOpacity);
			else
				_CircleOpacity = storage.ReadInt32(SECTION_SmartTag, KEY_CircleOpacity, DEFAULT_CircleOpacity);
			_RecommendedBorderColor = storage.ReadColor(SECTION_SmartTag, KEY_RecommendedBorderColor, DEFAULT_RecommendedBorderColor);
			if (storage.ValueExists(SECTION_SmartTag, KEY_RecommendedPictureColor))
				_RecommendedCircleColor = storage.ReadColor(SECTION_SmartTag, KEY_RecommendedPictureColor, DEFAULT_RecommendedCircleColor);
			else
				_RecommendedCircleColor = storage.ReadColor(SECTION_SmartTag, KEY_RecommendedCircleColor, DEFAULT_RecommendedCircleColor);
			if (storage.ValueExists(SECTION_SmartTag, KEY_RecommendedPictureOpacity))
				_RecommendedCircleOpacity = storage.ReadInt32(SECTION_SmartTag, KEY_RecommendedPictureOpacity, DEFAULT_RecommendedCircleOpacity);
			else
				_RecommendedCircleOpacity = storage.ReadInt32(SECTION_SmartTag, KEY_RecommendedCircleOpacity, DEFAULT_RecommendedCircleOpacity);
			// The fallback here is ProductManager.RestrictedMode read at load time, not a fixed
			// constant, which matches ResetToDefaults.
			Boolean defaultUseVs2005 = ProductManager.RestrictedMode;
			_UseVs2005SmartTags = storage.ReadBoolean(SECTION_SmartTag, KEY_UseVs2005SmartTags, defaultUseVs2005);
			_EnableSmartTags = storage.ReadBoolean(SECTION_SmartTag, KEY_EnableSmartTags, true);
			_EnableSmartTagsWhileDebugging = storage.ReadBoolean(SECTION_SmartTag, KEY_EnableSmartTagsWhileDebugging, true);
			_SmartTagWaitTime = storage.ReadInt32(SECTION_SmartTag, KEY_SmartTagWaitTime, INT_DefaultSmartTagWaitTime);
			_ShowNotification = storage.ReadBoolean(SECTION_SmartTag, STR_ShowNotification, false);
			_NamespaceReferenceSmartTagDelay = storage.ReadInt32(SECTION_SmartTag, STR_NamespaceReferenceSmartTagDelay, INT_DefaultNamespaceReferenceSmartTagDelay);
			_ExecuteWhenSingleRefactoring = storage.ReadBoolean(SECTION_SmartTag, STR_ExecuteWhenSingleRefactoring, true);
			_AddToVsContextMenu = storage.ReadBoolean(SECTION_SmartTag, STR_AddToVsContextMenu, true);
		}
		/// <summary>
		/// The using block disposes the engine's storage object once loading finishes or throws.
		/// </summary>
		public void Load()
		{
			using (DecoupledStorage storage = OptSmartTagEngine.Storage)
				Load(storage);
		}
		/// <summary>
		/// Only the Circle key names are written. A later Load still prefers any Picture key
		/// already present in the same storage.
		/// </summary>
		public void Save(DecoupledStorage storage)
		{
			Debug.Assert(storage != null);
			storage.WriteColor(SECTION_SmartTag, KEY_BorderColor, _BorderColor);
			storage.WriteColor(SECTION_SmartTag, KEY_CircleColor, _CircleColor);
			storage.WriteInt32(SECTION_SmartTag, KEY_CircleOpacity, _CircleOpacity);
			storage.WriteColor(SECTION_SmartTag, KEY_RecommendedBorderColor, _RecommendedBorderColor);
			storage.WriteColor(SECTION_SmartTag, KEY_RecommendedCircleColor, _RecommendedCircleColor);
			storage.WriteInt32(SECTION_SmartTag, KEY_RecommendedCircleOpacity, _RecommendedCircleOpacity);
			storage.WriteBoolean(SECTION_SmartTag, KEY_UseVs2005SmartTags, _UseVs2005SmartTags);
			storage.WriteBoolean(SECTION_SmartTag, KEY_EnableSmartTags, _EnableSmartTags);
			storage.WriteBoolean(SECTION_SmartTag, KEY_EnableSmartTagsWhileDebugging, _EnableSmartTagsWhileDebugging);
			storage.WriteInt32(SECTION_SmartTag, KEY_SmartTagWaitTime, _SmartTagWaitTime);
			storage.WriteBoolean(SECTION_SmartTag, STR_ShowNotification, _ShowNotification);
			storage.WriteInt32(SECTION_SmartTag, STR_NamespaceReferenceSmartTagDelay, _NamespaceReferenceSmartTagDelay);
			storage.WriteBoolean(SECTION_SmartTag, STR_ExecuteWhenSingleRefactoring, _ExecuteWhenSingleRefactoring);
			storage.WriteBoolean(SECTION_SmartTag, STR_AddToVsContextMenu, _AddToVsContextMenu);
		}
		#endregion
		/// <summary>
		/// This restores every field in memory only; nothing reaches storage until Save is called.
		/// </summary>
		public void ResetToDefaults()
		{
			_BorderColor = DEFAULT_BorderColor;
			_CircleColor = DEFAULT_CircleColor;
			_CircleOpacity = DEFAULT_CircleOpacity;
			_RecommendedBorderColor = DEFAULT_RecommendedBorderColor;
			_RecommendedCircleColor = DEFAULT_RecommendedCircleColor;
			_RecommendedCircleOpacity = DEFAULT_RecommendedCircleOpacity;
			// RestrictedMode is read at each reset, so the result can differ between calls.
			_UseVs2005SmartTags = ProductManager.RestrictedMode;
			_EnableSmartTags = true;
			_EnableSmartTagsWhileDebugging = true;
			_SmartTagWaitTime = INT_DefaultSmartTagWaitTime;
			_ShowNotification = false;
			_NamespaceReferenceSmartTagDelay = INT_DefaultNamespaceReferenceSmartTagDelay;
			_ExecuteWhenSingleRefactoring = false;
			_AddToVsContextMenu = true;
		}
		#region Fields
		private Color _BorderColor;
		private Color _CircleColor;
		private Int32 _CircleOpacity;
		private Color _RecommendedBorderColor;
		private Color _RecommendedCircleColor;
		private Int32 _RecommendedCircleOpacity;
		private Boolean _UseVs2005SmartTags;
		private Boolean _EnableSmartTags;
		private Boolean _EnableSmartTagsWhileDebugging;
		private Int32 _SmartTagWaitTime;
		private Boolean _ShowNotification;
		private Boolean _ExecuteWhenSingleRefactoring;
		private Int32 _NamespaceReferenceSmartTagDelay;
		private Boolean _AddToVsContextMenu;
		#endregion
		#region Properties
		/// <summary>
		/// Like most setters below, this returns early when the value is unchanged. No event is
		/// raised either way, so the check only skips a redundant store.
		/// </summary>
		public Color BorderColor
		{
			get
			{
				return _BorderColor;
			}
			set
			{
				if (_BorderColor == value) return;
				_BorderColor = value;
			}
		}
		public Color CircleColor
		{
			get
			{
				return _CircleColor;
			}
			set
			{
				if (_CircleColor == value) return;
				_CircleColor = value;
			}
		}
		/// <summary>
		/// No range check is made; any Int32 is stored as given.
		/// </summary>
		public Int32 CircleOpacity
		{
			get
			{
				return _CircleOpacity;
			}
			set
			{
				if (_CircleOpacity == value) return;
				_CircleOpacity = value;
			}
		}
		public Color RecommendedBorderColor
		{
			get
			{
				return _RecommendedBorderColor;
			}
			set
			{
				if (_RecommendedBorderColor == value) return;
				_RecommendedBorderColor = value;
			}
		}
		public Color RecommendedCircleColor
		{
			get
			{
				return _RecommendedCircleColor;
			}
			set
			{
				if (_RecommendedCircleColor == value) return;
				_RecommendedCircleColor = value;
			}
		}
		public Int32 RecommendedCircleOpacity
		{
			get
			{
				return _RecommendedCircleOpacity;
			}
			set
			{
				if (_RecommendedCircleOpacity == value) return;
				_RecommendedCircleOpacity = value;
			}
		}
		/// <summary>
		/// This setter, ExecuteWhenSingleRefactoring and AddToVsContextMenu assign without the
		/// equality check; the stored result is the same.
		/// </summary>
		public bool UseVs2005SmartTags
		{
			get
			{
				return _UseVs2005SmartTags;
			}
			set
			{
				_UseVs2005SmartTags = value;
			}
		}
		public bool EnableSmartTags
		{
			get
			{
				return _EnableSmartTags;
			}
			set
			{
				if (_EnableSmartTags == value) return;
				_EnableSmartTags = value;
			}
		}
		public bool EnableSmartTagsWhileDebugging
		{
			get
			{
				return _EnableSmartTagsWhileDebugging;
			}
			set
			{
				if (_EnableSmartTagsWhileDebugging == value) return;
				_EnableSmartTagsWhileDebugging = value;
			}
		}
		/// <summary>
		/// No validation is done, so zero or negative values are stored unchanged.
		/// </summary>
		public Int32 SmartTagWaitTime
		{
			get
			{
				return _SmartTagWaitTime;
			}
			set
			{
				if (_SmartTagWaitTime == value) return;
				_SmartTagWaitTime = value;
			}
		}
		public Boolean ShowNotification
		{
			get
			{
				return _ShowNotification;
			}
			set
			{
				if (_ShowNotification == value) return;
				_ShowNotification = value;
			}
		}
		/// <summary>
		/// Like SmartTagWaitTime, this is stored and persisted as given, with no range check.
		/// </summary>
		public Int32 NamespaceReferenceSmartTagDelay
		{
			get
			{
				return _NamespaceReferenceSmartTagDelay;
			}
			set
			{
				if (_NamespaceReferenceSmartTagDelay == value) return;
				_NamespaceReferenceSmartTagDelay = value;
			}
		}
		public Boolean ExecuteWhenSingleRefactoring
		{
			get
			{
				return _ExecuteWhenSingleRefactoring;
			}
			set
			{
				_ExecuteWhenSingleRefactoring = value;
			}
		}
		public Boolean AddToVsContextMenu
		{
			get
			{
				return _AddToVsContextMenu;
			}
			set
			{
				_AddToVsContextMenu = value;
			}
		}
		#endregion
	}
}
