/*
 * Mirrors the IDE's Fonts and Colors categories and their colourable items as lazily loaded
 * objects. FontAndColorCategories lists the categories from the registry once, at construction,
 * and indexes them by position, Guid and registry name. Each FontAndColorCategory fetches its
 * localized name, font and item list through the IDE's defaults provider and font-and-color
 * storage when first read. Each FontAndColorSetting fetches its own colours and font flags the
 * same way and decodes flagged colour values into System.Drawing colours. Invalidate marks objects
 * stale for the next read, Load reloads at once, and LoadFrom and StoreTo copy a category and its
 * items to and from a DecoupledStorage.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Common;
using Microsoft.Win32;
using DevExpress.SolriNex.Diagnostics.Core;
using System.Drawing;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.Interop;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Interop;
using System.ComponentModel;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.SolriNex.Core
{
    /// <summary>
    /// The collections are filled only during construction and nothing here adds or removes
    /// categories later, so a category registered afterwards is reachable only as the placeholder
    /// GetValue returns.
    /// </summary>
    public class FontAndColorCategories
    {
        private List<FontAndColorCategory> _FontCategoriesByIndex;
        private Dictionary<Guid, FontAndColorCategory> _FontCategoriesByID;
        private Dictionary<string, FontAndColorCategory> _FontCategoriesByName;

        internal FontAndColorCategories()
        {
            _FontCategoriesByIndex = new List<FontAndColorCategory>();
            _FontCategoriesByID = new Dictionary<Guid, FontAndColorCategory>();
            _FontCategoriesByName = new Dictionary<string, FontAndColorCategory>();
            BuildFontCategories();
        }

        /// <summary>
        /// Returns a new placeholder on every miss rather than a cached one, so two lookups of the
        /// same missing key give different objects; the placeholder is already marked loaded and
        /// has an empty name, empty IDs and an empty font name.
        /// </summary>
        private static FontAndColorCategory GetValue<TKey>(Dictionary<TKey, FontAndColorCategory> dictionary, TKey key)
        {
            FontAndColorCategory category;
            if (dictionary.TryGetValue(key, out category))
                return category;

            // can't throw here because a plug-in may have tried to access a FontAndColor category that
            // doesn't exist until a feature has been added to the IDE
            return new FontAndColorCategory();
        }

        /// <summary>
        /// Reads HKLM under the IDE's registry root plus "FontAndColors"; each subkey is a category
        /// named by the subkey, and its Category and Package values must be Guid strings.
        /// </summary>
        private void BuildFontCategories()
        {
            string root = ShellUtils.GetRegistryRoot();
            string path = Path.Combine(root, "FontAndColors");

            RegistryKey baseKey = Registry.LocalMachine.OpenSubKey(path);

            // A missing key leaves all three collections empty, so Count is 0 and every lookup by
            // Guid or name yields a placeholder.
            if (baseKey == null)
            {
                Log.SendWarning("Problem building font categories from registry.");
                return;
            }

            try
            {
                string[] subkeyNames = baseKey.GetSubKeyNames();
                for (int i = 0; i < subkeyNames.Length; i++)
                {
                    RegistryKey categoryKey = baseKey.OpenSubKey(subkeyNames[i]);
                    if (categoryKey == null)
                        continue;
                    try
                    {
                        Log.SendMsg("Loading category {0}", subkeyNames[i]);
                        object categoryID = categoryKey.GetValue("Category");
                        // A value of any type other than string, such as a DWORD or binary value,
                        // skips the subkey silently, without the log entry the catch writes.
                        if (categoryID == null || categoryID.GetType() != typeof(string))
                            continue;

                        object servicePackageID = categoryKey.GetValue("Package");
                        if (servicePackageID == null || servicePackageID.GetType() != typeof(string))
                            continue;

                        // A malformed Guid string throws FormatException here, which the catch
                        // below logs before moving to the next subkey.
                        Guid cID = new Guid((string)categoryID);
                        Guid pID = new Guid((string)servicePackageID);

                        FontAndColorCategory category = new FontAndColorCategory(subkeyNames[i], cID, pID);
                        _FontCategoriesByIndex.Add(category);
                        _FontCategoriesByID.Add(cID, category);
                        _FontCategoriesByName.Add(subkeyNames[i], category);
                    }
                    catch (Exception ex)
                    {
                        Log.SendException("Problem loading category \"" + subkeyNames[i] + "\"", ex);
                    }
                    finally
                    {
                        // Runs in finally, so the subkey handle is closed after a skip by continue
                        // as well as after an exception.
                        categoryKey.Close();
                    }
                }
            }
            finally
            {
                baseKey.Close();
            }
        }
        internal bool Contains(string name)
        {
            return _FontCategoriesByName.ContainsKey(name);
        }
        /// <summary>
        /// Marks every category stale; each one re-reads from the IDE on its next property access
        /// rather than now.
        /// </summary>
        internal void Invalidate()
        {
            foreach (FontAndColorCategory category in _FontCategoriesByIndex)
                category.Invalidate();
        }
        /// <summary>
        /// Reloads every category at once, together with the settings each one has already built.
        /// </summary>
        internal void LoadAll()
        {
            foreach (FontAndColorCategory category in _FontCategoriesByIndex)
                category.Load();
        }

        public int Count { get { return _FontCategoriesByIndex.Count; } }

        /// <summary>
        /// Looks up by registry subkey name, so it yields a placeholder when no subkey is named
        /// "Text Editor".
        /// </summary>
        public FontAndColorCategory TextEditor { get { return this["Text Editor"]; } }

        /// <summary>
        /// Unlike the Guid and name indexers, an out-of-range index throws
        /// ArgumentOutOfRangeException from the list.
        /// </summary>
        public FontAndColorCategory this[int index] { get { return _FontCategoriesByIndex[index]; } }
        public FontAndColorCategory this[Guid id] { get { return GetValue(_FontCategoriesByID, id); } }
        public FontAndColorCategory this[string name] { get { return GetValue(_FontCategoriesByName, name); } }
    }

    /// <summary>
    /// A category reads its font fields and item list from the IDE the first time they are needed;
    /// the STR_ constants are the value names LoadFrom and StoreTo use in the "Root" section.
    /// </summary>
    public class FontAndColorCategory
    {
        const string STR_Root = "Root";
        const string STR_ItemsCount = "Count";
        const string STR_LocalName = "LocalName";
        const string STR_FontName = "FontName";
        const string STR_FontSize = "FontSize";
        const string STR_FontCharSet = "FontCharSet";
        const string STR_BaseCategoryID = "BaseCategoryID";

        private bool _Invalid;
        private Guid _ID;
        private Guid _BaseCategoryID = Guid.Empty;
        private Guid _ServiceID;
        private string _Name;
        private string _LocalName;
        private string _FontName;
        private int _FontSize;
        private CharSet _FontCharSet;
        private List<FontAndColorSetting> _ItemsByIndex;
        private Dictionary<string, FontAndColorSetting> _ItemsByName;
        private FontAndColorSetting _PlainTextSetting;

        /// <summary>
        /// Builds the placeholder GetValue returns; _Invalid is false, so LocalName and the font
        /// properties return the empty values set here without calling into the IDE.
        /// </summary>
        internal FontAndColorCategory()
        {
            _Name = string.Empty;
            _ID = Guid.Empty;
            _ServiceID = Guid.Empty;
            _LocalName = string.Empty;
            _FontName = string.Empty;
            _FontCharSet = CharSet.Default;
            _Invalid = false;
        }
        /// <summary>
        /// Marks itself stale so that the first read of LocalName or a font property loads from the
        /// IDE.
        /// </summary>
        internal FontAndColorCategory(string name, Guid id, Guid serviceID)
        {
            if (name == null)
                throw new ArgumentNullException(name);

            _Name = name;
            _ID = id;
            _ServiceID = serviceID;
            _Invalid = true;
        }
        /// <summary>
        /// Loads in a fixed order and returns at the first failure: it finds the defaults provider
        /// by package Guid and the defaults object by category Guid, then reads the localized name,
        /// the base category and the font, and finally the items when none exist yet. After an
        /// early return, the fields of later steps keep their previous values.
        /// </summary>
        private void LoadData(IVsFontAndColorStorage storage)
        {
            // Cleared first so that an early return leaves LocalName null instead of a stale
            // value.
            _LocalName = null;
            _PlainTextSetting = null;

            // Items are built only on the first load; later reloads keep the existing setting
            // objects, which Load refreshes through the same storage.
            bool buildItems = (_ItemsByIndex == null) && (_ItemsByName == null);

            IVsFontAndColorDefaultsProvider provider = VisualStudioServices.Query<IVsFontAndColorDefaultsProvider>(_ServiceID);
            if (provider == null)
                return;

            object documentObject;
            int HR = provider.GetObject(ref _ID, out documentObject);
            if (HResult.Failed(HR))
                return;

            IVsFontAndColorDefaults defaults = documentObject as IVsFontAndColorDefaults;
            if (defaults == null)
                return;

            // get the localized name
            HR = defaults.GetCategoryName(out _LocalName);
            if (HResult.Failed(HR))
                return;

            HR = defaults.GetBaseCategory(out _BaseCategoryID);
            if (HResult.Failed(HR))
                return;

            FontInfo[] fontInfo = new FontInfo[1];

            // The first argument, the LOGFONTW array, is null, so only FontInfo is filled; unlike
            // the earlier steps, a failure here throws instead of returning.
            HR = storage.GetFont(null, fontInfo);

            if (HResult.Failed(HR))
                HRESULT.ThrowOnError(HR);

            _FontName = fontInfo[0].bstrFaceName;
            _FontSize = fontInfo[0].wPointSize;
            // iCharSet is cast straight to CharSet, so a value with no named member is kept as its
            // number.
            _FontCharSet = (CharSet)fontInfo[0].iCharSet;



            // get the ColorableItem info.
            if (buildItems)
            {
                int count;
                try
                {
                    HR = defaults.GetItemCount(out count);
                    if (HResult.Failed(HR))
                    {
                        Log.SendErrorWithStackTrace("IVsFontAndColorDefaults.GetItemCount() failed with a bad HRESULT: 0x{0:x8}", HR);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Log.SendException("Exception raised while calling IVsFontAndColorDefaults.GetItemsCount().", ex);
                    return;
                }

                // count sizes both collections up front; a count of 0 leaves them empty but
                // non-null, so later reads do not trigger another load.
                _ItemsByIndex = new List<FontAndColorSetting>(count);
                _ItemsByName = new Dictionary<string, FontAndColorSetting>(count);

                for (int i = 0; i < count; i++)
                {
                    AllColorableItemInfo[] info = new AllColorableItemInfo[1];

                    HR = defaults.GetItem(i, info);

                    // A failed item is skipped, so the list can hold fewer than count settings,
                    // and a setting's list index can then differ from its IDE index.
                    if (HResult.Failed(HR))
                        continue;

                    // New settings start stale; their colours and font flags are read from storage
                    // only when first used.
                    FontAndColorSetting setting = new FontAndColorSetting(this, info[0]);

                    // When the IDE reports a name twice, the first item is kept and the later one
                    // is dropped.
                    if (_ItemsByName.ContainsKey(setting.Name))
                        continue;

                    // Either name marks the setting that IsBold falls back to for items with the
                    // custom font option; if both names appear, the later one wins.
                    if ((setting.Name == "Plain Text") || (setting.Name == "Text"))
                        _PlainTextSetting = setting;

                    _ItemsByIndex.Add(setting);
                    _ItemsByName.Add(setting.Name, setting);
                }
            }
        }
        /// <summary>
        /// Opens storage for this category's Guid and closes it in finally, including when LoadData
        /// throws from GetFont.
        /// </summary>
        private void RefreshData()
        {
            IVsFontAndColorStorage storage = SolriNex.VSSettings.OpenStorage(_ID);
            if (storage == null)
            {
                Log.SendError("Could not load font-and-color category '{0}'", _Name);
                return;
            }
            try
            {
                LoadData(storage);
            }
            finally
            {
                SolriNex.VSSettings.CloseStorage();
            }
        }
        /// <summary>
        /// The flag is cleared even when RefreshData returned early, so a failed read is not
        /// retried until Invalidate is called again.
        /// </summary>
        private void RefreshDataIfNeeded()
        {
            if (!_Invalid)
                return;

            RefreshData();
            _Invalid = false;
        }

        /// <summary>
        /// Loads when the list is null, regardless of _Invalid and without clearing it, so a later
        /// font property read can load again.
        /// </summary>
        private List<FontAndColorSetting> ItemsByIndex
        {
            get
            {
                if (_ItemsByIndex == null)
                    RefreshData();
                return _ItemsByIndex;
            }
        }
        private Dictionary<string, FontAndColorSetting> ItemsByName
        {
            get
            {
                if (_ItemsByName == null)
                    RefreshData();
                return _ItemsByName;
            }
        }
        internal FontAndColorSetting PlainTextSetting { get { return _PlainTextSetting; } }

        /// <summary>
        /// Marks items already built invalid; items not yet built are read on first access.
        /// </summary>
        internal void Invalidate()
        {
            if (_ItemsByIndex != null)
                foreach (FontAndColorSetting setting in _ItemsByIndex)
                    setting.Invalidate();
            // _Invalid only governs LocalName and the font properties; the item list is kept, not
            // rebuilt.
            _Invalid = true; ;
        }
        /// <summary>
        /// Reloads at once in one storage session: first the category, then each existing setting,
        /// so settings not yet read also get current colours. If storage cannot be opened, _Invalid
        /// stays as it was.
        /// </summary>
        internal void Load()
        {
            IVsFontAndColorStorage storage = SolriNex.VSSettings.OpenStorage(_ID);
            if (storage == null)
            {
                Log.SendError("Could not load font-and-color category '{0}'", _Name);
                return;
            }

            try
            {
                LoadData(storage);
                if (_ItemsByIndex != null)
                    foreach (FontAndColorSetting setting in _ItemsByIndex)
                        setting.Load(storage);
            }
            finally
            {
                SolriNex.VSSettings.CloseStorage();
            }

            _Invalid = false;
        }

        /// <summary>
        /// Not refreshed first, so on a category that has not loaded it returns Guid.Empty or the
        /// value from the last load.
        /// </summary>
        public Guid BaseCategoryID { get { return _BaseCategoryID; } }
        public Guid ID { get { return _ID; } }
        /// <summary>
        /// The registry subkey name; unlike LocalName it needs no load.
        /// </summary>
        public string Name { get { return _Name; } }

        public string LocalName { get { RefreshDataIfNeeded(); return _LocalName; } }
        public string FontName { get { RefreshDataIfNeeded(); return _FontName; } }
        public int FontSize { get { RefreshDataIfNeeded(); return _FontSize; } }
        public CharSet FontCharSet { get { RefreshDataIfNeeded(); return _FontCharSet; } }

        public int Count { get { return ItemsByIndex.Count; } }
        public FontAndColorSetting this[int index] { get { return ItemsByIndex[index]; } }
        public FontAndColorSetting this[string name] 
        {
            get
            {
                FontAndColorSetting setting;
                // Names that are not among this category's items fall back to
                // DefaultFontAndColorSettings.ByName instead of returning null.
                if (ItemsByName.TryGetValue(name, out setting))
                    return setting;
                return DefaultFontAndColorSettings.ByName(name); 
            }
        }

        /// <summary>
        /// Reads the layout StoreTo writes: Count, LocalName, FontName, FontSize, FontCharSet and
        /// BaseCategoryID under "Root", then the names "Setting 0" to "Setting n-1", each with its
        /// own section. It returns false when the count, font name, base category or a setting name
        /// is missing, and any fields read before that stay overwritten. For Count 2, with Setting
        /// 0 "Plain Text" and Setting 1 "Keyword", two settings are built and the first becomes
        /// PlainTextSetting.
        /// </summary>
        public bool LoadFrom(DecoupledStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException("storage", "storage is null.");

            int subkeyCount = storage.ReadInt32(STR_Root, STR_ItemsCount, 0);
            if (subkeyCount <= 0)
                return false;
            _LocalName = storage.ReadString(STR_Root, STR_LocalName, "");
            _FontName = storage.ReadString(STR_Root, STR_FontName, "");
            if (string.IsNullOrEmpty(_FontName))
                return false;
            _FontSize = storage.ReadInt32(STR_Root, STR_FontSize, 10);
            _FontCharSet = storage.ReadEnum<CharSet>(STR_Root, STR_FontCharSet, CharSet.Default);
            string baseCategoryID = storage.ReadString(STR_Root, STR_BaseCategoryID, "");
            if (string.IsNullOrEmpty(baseCategoryID))
                return false;
            // A non-empty string that is not a Guid throws FormatException rather than returning
            // false.
            _BaseCategoryID = new Guid(baseCategoryID);

            // Replaces any items loaded from the IDE with fresh settings read from storage.
            _ItemsByIndex = new List<FontAndColorSetting>();
            _ItemsByName = new Dictionary<string, FontAndColorSetting>();

            for (int i = 0; i < subkeyCount; i++)
            {
                string settingName = storage.ReadString(STR_Root, "Setting " + i.ToString(), "");
                if (string.IsNullOrEmpty(settingName))
                    return false;

                FontAndColorSetting setting = new FontAndColorSetting(this, settingName, storage);
                // A repeated name is still read but is not added, so the first setting under that
                // name is kept.
                if (!_ItemsByName.ContainsKey(settingName))
                {
                    _ItemsByIndex.Add(setting);
                    _ItemsByName.Add(settingName, setting);
                }
                if ((settingName == "Plain Text") || (settingName == "Text"))
                    _PlainTextSetting = setting;
            }
            // Marked loaded so that the values just read are not overwritten from the IDE on the
            // next property access.
            _Invalid = false;
            return true;
        }
        /// <summary>
        /// Writes the category values through the public properties, so a stale category is first
        /// loaded from the IDE.
        /// </summary>
        public void StoreTo(DecoupledStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException("storage", "storage is null.");

            // Clears everything first so that entries such as "Setting 5", left by an earlier and
            // larger category, cannot be read back by LoadFrom.
            storage.ClearAll();
            // Reading Count builds the items if needed, which fills _ItemsByIndex before the loop
            // reads it directly.
            storage.WriteInt32(STR_Root, STR_ItemsCount, this.Count);
            storage.WriteString(STR_Root, STR_LocalName, LocalName);
            storage.WriteString(STR_Root, STR_FontName, FontName);
            storage.WriteInt32(STR_Root, STR_FontSize, this.FontSize);
            storage.WriteEnum(STR_Root, STR_FontCharSet, this.FontCharSet);
            storage.WriteString(STR_Root, STR_BaseCategoryID, this.BaseCategoryID.ToString());
            for (int i = 0; i < this.Count; i++)
            {
                storage.WriteString(STR_Root, "Setting " + i.ToString(), _ItemsByIndex[i].Name);
                _ItemsByIndex[i].StoreTo(storage);
            }
        }
    }
    /// <summary>
    /// One colourable item, holding raw DWORD colour values whose high bits tell InterpretColor how
    /// to decode them.
    /// </summary>
    public class FontAndColorSetting
    {
        /// <summary>
        /// Flag bits in the stored colour values: bit 24 marks a COLORINDEX, bit 28 a system colour
        /// index, and bits 26 and 27 a reference to another item's foreground or background.
        /// COLOR_MASK keeps the low 24 bits, which carry the index or the RGB value.
        /// </summary>
        private const int INDEXED_COLOR = 0x1000000;
        private const int SYSTEM_COLOR = 0x10000000;
        private const int TRACKS_FOREGROUND = 0x04000000;
        private const int TRACKS_BACKGROUND = 0x08000000;

        private const int COLOR_MASK = 0xffffff;

        /// <summary>
        /// Bits in _FontFlags; FONT_CUSTOM_OPTION is bit 31 and makes IsBold defer to the
        /// category's plain-text setting.
        /// </summary>
        private const uint FONT_BOLD = 0x1;
        private const uint FONT_STRIKETHROUGH = 0x2;
        private const uint FONT_CUSTOM_OPTION = 0x80000000;

        private const string STR_LocalName = "LocalName";
        private const string STR_Description = "Description";
        private const string STR_AutoBackground = "AutoBackground";
        private const string STR_AutoForeground = "AutoForeground";
        private const string STR_MarkerVisualStyle = "MarkerVisualStyle";
        private const string STR_LineStyle = "LineStyle";
        private const string STR_Flags = "Flags";
        private const string STR_Background = "Background";
        private const string STR_Foreground = "Foreground";
        private const string STR_FontFlags = "FontFlags";

        private bool _Invalid;

        private FontAndColorCategory _Category;

        private string _Name;
        private string _LocalName;
        private string _Description;
        private uint _AutoBackground;
        private uint _AutoForeground;
        private MARKERVISUAL _MarkerVisualStyle;
        private LINESTYLE _LineStyle;
        private __FCITEMFLAGS _Flags;
        private uint _Background;
        private uint _Foreground;
        private uint _FontFlags;

        /// <summary>
        /// Takes the descriptive fields from the IDE's item info and marks itself stale, leaving
        /// the colours to be read from storage on first use.
        /// </summary>
        internal FontAndColorSetting(FontAndColorCategory category, AllColorableItemInfo info)
        {
            if (category == null)
                throw new ArgumentNullException("category");

            _Category = category;

            _Name = info.bstrName;
            _LocalName = info.bstrLocalizedName;
            _Description = info.bstrDescription;
            _AutoBackground = info.crAutoBackground;
            _AutoForeground = info.crAutoForeground;
            _MarkerVisualStyle = (MARKERVISUAL)info.dwMarkerVisualStyle;
            _LineStyle = info.eLineStyle;
            _Flags = (__FCITEMFLAGS)info.fFlags;
            _Invalid = true;
        }
        internal FontAndColorSetting(string name, Color foreground, Color background) : this(name, foreground, background, false) { }
        /// <summary>
        /// Builds a fixed setting with no category; _Invalid is false, so its colours never reload.
        /// ToWin32 yields a plain COLORREF with no flag bits, so InterpretColor returns the same
        /// RGB: Color.Red becomes 0x0000FF and is read back as 255,0,0.
        /// </summary>
        internal FontAndColorSetting(string name, Color foreground, Color background, bool bold)
        {
            _Category = null;
            _Name = name;
            _LocalName = string.Empty;
            _Description = string.Empty;
            _AutoBackground = 0;
            _AutoForeground = 0;
            _MarkerVisualStyle = default(MARKERVISUAL);
            _LineStyle = default(LINESTYLE);
            _Flags = default(__FCITEMFLAGS);
            _Foreground = (uint)ColorTranslator.ToWin32(foreground);
            _Background = (uint)ColorTranslator.ToWin32(background);
            _FontFlags = bold ? FONT_BOLD : 0u;
            _Invalid = false;
        }
        /// <summary>
        /// Reads everything from the setting's own storage section; _Invalid keeps its default
        /// false, so the stored colours are used without going to the IDE.
        /// </summary>
        internal FontAndColorSetting(FontAndColorCategory category, string name, DecoupledStorage storage)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("name is null or empty.", "name");
            if (storage == null)
                throw new ArgumentNullException("storage", "storage is null.");
            if (category == null)
                throw new ArgumentException("category", "category is null.");
            _Category = category;
            _Name = name;
            LoadFrom(storage);
        }

        /// <summary>
        /// Indices not listed return Color.Empty; the two user-text entries follow the current
        /// plain-text setting in SolriNex.VSSettings rather than a fixed colour.
        /// </summary>
        private Color GetIndexedColor(COLORINDEX index)
        {
            switch (index)
            {
                case COLORINDEX.CI_USERTEXT_FG: return SolriNex.VSSettings.PlainText.ForegroundColor;
                case COLORINDEX.CI_USERTEXT_BK: return SolriNex.VSSettings.PlainText.BackgroundColor;
                case COLORINDEX.CI_BLACK: return Color.Black;
                case COLORINDEX.CI_WHITE: return Color.White;
                case COLORINDEX.CI_MAROON: return Color.Maroon;
                case COLORINDEX.CI_DARKGREEN: return Color.Green;
                case COLORINDEX.CI_BROWN: return Color.Olive;
                case COLORINDEX.CI_DARKBLUE: return Color.Navy;
                case COLORINDEX.CI_PURPLE: return Color.Purple;
                case COLORINDEX.CI_AQUAMARINE: return Color.DarkCyan;
                case COLORINDEX.CI_LIGHTGRAY: return Color.Silver;
                case COLORINDEX.CI_DARKGRAY: return Color.Gray;
                case COLORINDEX.CI_RED: return Color.Red;
                case COLORINDEX.CI_GREEN: return Color.Lime;
                case COLORINDEX.CI_YELLOW: return Color.Yellow;
                case COLORINDEX.CI_BLUE: return Color.Blue;
                case COLORINDEX.CI_MAGENTA: return Color.Magenta;
                case COLORINDEX.CI_CYAN: return Color.Cyan;
                case COLORINDEX.CI_SYSSEL_FG: return SystemColors.HighlightText;
                case COLORINDEX.CI_SYSSEL_BK: return SystemColors.Highlight;
                case COLORINDEX.CI_SYSINACTSEL_FG: return SystemColors.InactiveCaptionText;
                case COLORINDEX.CI_SYSINACTSEL_BK: return SystemColors.InactiveCaption;
                case COLORINDEX.CI_SYSWIDGETMGN_BK: return SystemColors.Control;
                case COLORINDEX.CI_SYSPLAINTEXT_FG: return SystemColors.WindowText;
                case COLORINDEX.CI_SYSPLAINTEXT_BK: return SystemColors.Window;
            }
            return Color.Empty;
        }
        /// <summary>
        /// Tests the flag bits in a fixed order, so a value carrying several flags is decoded by
        /// the first that matches: indexed, system, tracks foreground, tracks background, and
        /// otherwise a plain COLORREF. For example, 0x010000FF is looked up as COLORINDEX 0xFF, not
        /// as an RGB value.
        /// </summary>
        private Color InterpretColor(uint value)
        {
            Color baseColor;

            // Bit 24 takes the low 24 bits as a COLORINDEX; bit 28 passes them to GetSysColor as a
            // system colour index and converts the COLORREF that comes back.
            if ((value & INDEXED_COLOR) == INDEXED_COLOR)
                return GetIndexedColor((COLORINDEX)((int)value & COLOR_MASK));
            else if ((value & SYSTEM_COLOR) == SYSTEM_COLOR)
                return ColorTranslator.FromWin32((int)NativeMethods.GetSysColor((int)value & COLOR_MASK));
            else if ((value & TRACKS_FOREGROUND) == TRACKS_FOREGROUND)
            {
                // The low bits index this category's item list, and the referenced item's own
                // colour is decoded, which may in turn follow another reference.
                FontAndColorSetting setting = _Category[(int)value & COLOR_MASK];
                if (setting == null)
                    return Color.Empty;

                return setting.ForegroundColor;

            }
            else if ((value & TRACKS_BACKGROUND) == TRACKS_BACKGROUND)
            {
                FontAndColorSetting setting = _Category[(int)value & COLOR_MASK];
                if (setting == null)
                    return Color.Empty;
                return setting.BackgroundColor;
            }
            else
            {
                // With no flag bit set, the low 24 bits are an ordinary 0x00BBGGRR COLORREF, so
                // 0x00FF0000 gives blue.
                baseColor = ColorTranslator.FromWin32((int)value & COLOR_MASK);
            }

            return baseColor;
        }
        /// <summary>
        /// Reads only the colours and font flags, by item name; on failure the error is logged and
        /// the colours and _Invalid stay as they were, so the next colour read tries again.
        /// </summary>
        private void LoadData(IVsFontAndColorStorage storage)
        {
            ColorableItemInfo[] info = new ColorableItemInfo[1];
            int HR = storage.GetItem(_Name, info);
            if (!HRESULT.Succeeded(HR))
            {
                Log.SendError("IVsFontAndColorStorage.GetItem returned an error for '{0}': 0x{1}", _Name, HR.ToString("x8"));
                return;
            }

            _Background = info[0].crBackground;
            _Foreground = info[0].crForeground;
            _FontFlags = info[0].dwFontFlags;
            _Invalid = false;
        }
        private void RefreshData()
        {
            // Opens the category's storage for this one item and closes it in finally.
            IVsFontAndColorStorage storage = SolriNex.VSSettings.OpenStorage(_Category.ID);
            if (storage == null)
            {
                Log.SendError("Could not load font-and-color setting '{0}'", _Name);
                return;
            }

            try
            {
                LoadData(storage);
            }
            finally
            {
                SolriNex.VSSettings.CloseStorage();
            }
        }
        /// <summary>
        /// Does not clear _Invalid itself; LoadData clears it only on a successful read.
        /// </summary>
        private void RefreshDataIfNeeded()
        {
            if (!_Invalid)
                return;

            RefreshData();
        }

        /// <summary>
        /// Reads from the section named after the setting; the int values are cast to uint, so a
        /// value StoreTo wrote as negative, such as one with bit 31 set, comes back unchanged.
        /// </summary>
        public void LoadFrom(DecoupledStorage storage)
        {
            _LocalName = storage.ReadString(_Name, STR_LocalName, "");
            _Description = storage.ReadString(_Name, STR_Description, "");
            _AutoBackground = (uint)storage.ReadInt32(_Name, STR_AutoBackground, 0);
            _AutoForeground = (uint)storage.ReadInt32(_Name, STR_AutoForeground, 0);
            _MarkerVisualStyle = storage.ReadEnum<MARKERVISUAL>(_Name, STR_MarkerVisualStyle, default(MARKERVISUAL));
            _LineStyle = storage.ReadEnum<LINESTYLE>(_Name, STR_LineStyle, default(LINESTYLE));
            _Flags = storage.ReadEnum<__FCITEMFLAGS>(_Name, STR_Flags, default(__FCITEMFLAGS));

            _Background = (uint)storage.ReadInt32(_Name, STR_Background, 0);
            _Foreground = (uint)storage.ReadInt32(_Name, STR_Foreground, 0);
            _FontFlags = (uint)storage.ReadInt32(_Name, STR_FontFlags, 0);
            // When the constructor calls this, _Invalid is already false; for an item built from
            // the IDE, only an empty stored LocalName clears the flag.
            if (string.IsNullOrEmpty(_LocalName))
                _Invalid = false;
        }
        /// <summary>
        /// Refreshes first so that a stale setting writes the IDE's current colours instead of the
        /// values held before Invalidate.
        /// </summary>
        public void StoreTo(DecoupledStorage storage)
        {
            RefreshDataIfNeeded();
            storage.WriteString(_Name, STR_LocalName, LocalName);
            storage.WriteString(_Name, STR_Description, Description);
            storage.WriteInt32(_Name, STR_AutoBackground, (int)_AutoBackground);
            storage.WriteInt32(_Name, STR_AutoForeground, (int)_AutoForeground);
            storage.WriteEnum(_Name, STR_MarkerVisualStyle, _MarkerVisualStyle);
            storage.WriteEnum(_Name, STR_LineStyle, _LineStyle);
            storage.WriteEnum(_Name, STR_Flags, _Flags);

            storage.WriteInt32(_Name, STR_Background, (int)_Background);
            storage.WriteInt32(_Name, STR_Foreground, (int)_Foreground);
            storage.WriteInt32(_Name, STR_FontFlags, (int)_FontFlags);
        }

        internal void Invalidate()
        {
            _Invalid = true;
        }
        /// <summary>
        /// Used by FontAndColorCategory.Load with storage that is already open, so no storage is
        /// opened or closed here.
        /// </summary>
        internal void Load(IVsFontAndColorStorage storage)
        {
            LoadData(storage);
        }

        internal __FCITEMFLAGS Flags { get { return _Flags; } }

        public FontAndColorCategory Category { get { return _Category; } }
        public string Name { get { return _Name; } }
        public string LocalName { get { return _LocalName; } }
        public string Description { get { return _Description; } }

        public Color BackgroundColor
        {
            get
            {
                RefreshDataIfNeeded();
                // Returns the decoded colour, so indexed, system and tracking values come back as
                // concrete colours, or as Color.Empty when they cannot be resolved.
                return InterpretColor(_Background);
            }
        }
        public Color ForegroundColor
        {
            get
            {
                RefreshDataIfNeeded();
                return InterpretColor(_Foreground);
            }
        }
        /// <summary>
        /// Refreshed first, as the colours are, so the flags are read before they are tested.
        /// </summary>
        public bool IsBold
        {
            get
            {
                RefreshDataIfNeeded();
                // With the custom option bit set, the plain-text setting's boldness is used when
                // the category has one; otherwise this setting's own bold bit decides.
                if ((_FontFlags & FONT_CUSTOM_OPTION) == FONT_CUSTOM_OPTION)
                {
                    if (Category.PlainTextSetting != null)
                        return Category.PlainTextSetting.IsBold;
                }

                return (_FontFlags & FONT_BOLD) == FONT_BOLD;
            }
        }

        #region Obsolete Members
        [Obsolete("Do not use")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public uint Background
        {
            get
            {
                RefreshDataIfNeeded();
                // Returns the raw DWORD with any flag bits still set, unlike BackgroundColor.
                return _Background;
            }
        }
        [Obsolete("Do not use")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public uint Foreground
        {
            get
            {
                RefreshDataIfNeeded();
                return _Foreground;
            }
        }
        [Obsolete("Do not use")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public uint FontFlags
        {
            get
            {
                RefreshDataIfNeeded();
                return _FontFlags;
            }
        }
        [Obsolete("Do not use")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsStrikethrough
        {
            get
            {
                RefreshDataIfNeeded();
                return (_FontFlags & FONT_STRIKETHROUGH) == FONT_STRIKETHROUGH;
            }
        }
        #endregion
    }
}
