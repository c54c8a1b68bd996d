/*
 * Keeps the list of recently used files, each held as a FileItem with its path parts, kind, access
 * time, existence flag and the regex matches from the latest filter pass. FileItemCollection fills
 * itself from the IDE options storage when constructed (LoadOptions, then AddFromFile) and writes
 * back indexed "path<time>" strings in SaveToFile. The FilterExecute overloads run one lazily
 * created FileItemFilter over every item, setting Visible and the match collections. Because that
 * filter is shared, settings from its last Init carry over into later filter calls. MaxCount
 * limits only how many entries are saved.
 */
namespace CR_RecentFiles
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Text.RegularExpressions;
    using EnvDTE;
    using DevExpress.SolriNex.Core;

    /// <summary>
    /// A FileItem simply stores information about a recently used file.
    /// </summary>
    public class FileItem
    {
        private string _FullName;
        private string _Name;
        private string _Extension;
        private FileType _Type;

        /// <summary>
        /// Starts as the construction time and is replaced by a stored time in AddFromFile or a
        /// later file-system time in UpdateAccessDates.
        /// </summary>
        private DateTime _AccessTime = DateTime.Now;
        private bool _Visible;

        /// <summary>
        /// These three are written by FileItemCollection.FilterFileItem; each is null when its test
        /// failed or was never reached.
        /// </summary>
        private MatchCollection _NameMatchColl;
        private MatchCollection _NameUpperCaseMatchColl;
        private MatchCollection _ExtMatchColl;

        /// <summary>
        /// Stays false until CheckExistence is called.
        /// </summary>
        private bool _Exists;
        private string _UpperCaseLetters;

        public FileItem(string fileName)
        {
            _FullName = fileName;
            _Name = System.IO.Path.GetFileNameWithoutExtension(fileName);

            _Extension = System.IO.Path.GetExtension(fileName);
            // Every dot is removed, so "Foo.csproj" gives "csproj" and "Foo" gives an empty
            // extension.
            _Extension = _Extension.Replace(".", "");
            _UpperCaseLetters = GetUpperCaseLetters(_Name);

            // Both tests are case-sensitive: any extension containing "csproj", such as
            // "csproj.user", counts as a project, while "SLN" stays a plain file.
            if (_Extension.IndexOf("csproj") >= 0)
                _Type = FileType.ntProject;
            else if (_Extension == "sln")
                _Type = FileType.ntSolution;
            else _Type = FileType.ntFile;
        }

        /// <summary>
        /// Keeps only upper-case letters in order, e.g. "MyFileItem" gives "MFI"; null or empty
        /// text gives an empty string.
        /// </summary>
        private string GetUpperCaseLetters(string text)
        {
            string Result = string.Empty;
            if (SolriNex.StrUtil.IsNullOrEmpty(text))
                return string.Empty;

            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (char.IsLetter(ch) && char.IsUpper(ch))
                    Result += ch;
            }
            return Result;
        }

        /// <summary>
        /// A path counts as a network path only when it starts with two backslashes; null or empty
        /// gives false.
        /// </summary>
        public static bool IsNetworkPath(string path)
        {
            if (path == null || path.Length == 0)
                return false;
            return path.StartsWith(@"\\");
        }

        public void CheckExistence()
        {
            // Network paths are marked as existing without querying the file system.
            if (!IsNetworkFile)
                _Exists = System.IO.File.Exists(FullName);
            else
                _Exists = true;
            return;
        }

        public bool IsNetworkFile
        {
            get{return IsNetworkPath(FullName);}
        }

        public string FullName
        {
            get{return _FullName;}
        }

        public FileType Type
        {
            get{return _Type;}
        }

        public DateTime AccessTime
        {
            get{return _AccessTime;}
            set{
                if (_AccessTime == value)
                    return;
                _AccessTime = value;
            }
        }

        public string Name
        {
            get{return _Name;}
        }

        public string Extension
        {
            get{return _Extension;}
        }

        public bool Visible
        {
            get{return _Visible;}
            set{
                if (_Visible == value)
                    return;
                _Visible = value;
            }
        }

        public MatchCollection NameMatchColl
        {
            get{return _NameMatchColl;}
            set{
                if (_NameMatchColl == value)
                    return;
                _NameMatchColl = value;
            }
        }

        public MatchCollection NameUpperCaseMatchColl
        {
            get{return _NameUpperCaseMatchColl;}
            set{
                if (_NameUpperCaseMatchColl == value)
                    return;
                _NameUpperCaseMatchColl = value;
            }
        }

        public MatchCollection ExtMatchColl
        {
            get{return _ExtMatchColl;}
            set{
                if (_ExtMatchColl == value)
                    return;
                _ExtMatchColl = value;
            }
        }

        public bool Exists
        {
            get{return _Exists;}
        }

        public string UpperCaseLetters
        {
            get{return _UpperCaseLetters;}
        }
    }

    #region FileItemCollection

    /// <summary>
    /// Typed list of FileItem objects that also handles loading, saving and filtering them.
    /// </summary>
    public class FileItemCollection : CollectionBase
    {
        private FileItemFilter _Filter;
        /// <summary>
        /// Default of 500 is replaced by the stored "MaxCount" option in LoadOptions.
        /// </summary>
        private int _MaxCount = 500;
        public FileItemCollection()
        {
            LoadOptions();
            AddFromFile();
        }

        public int Add(FileItem value)
        {
            return List.Add(value);
        }

        public bool Contains(FileItem value)
        {
            return List.Contains(value);

        }

        public bool Contains(string name)
        {
            return IndexOf(name) >= 0;
        }

        public void CopyTo(FileItem[] array, int index)
        {
            List.CopyTo(array, index);
        }

        public int IndexOf(FileItem value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// Compares full paths case-insensitively and returns the first match; a null name is
        /// searched as an empty string.
        /// </summary>
        public int IndexOf(string name)
        {
            if (name == null)
                name = string.Empty;

            for (int i = 0; i < Count; i++)
            {
                if (String.Compare(this[i].FullName, name, true) == 0)
                    return i;
            }
            return -1;
        }

        public void Insert(int index, FileItem value)
        {
            List.Insert(index, value);
        }

        public void Remove(FileItem value)
        {
            List.Remove(value);
        }

        public void Remove(string name)
        {
            // Searches again from the start after each removal, so every case-insensitive
            // duplicate of the name is removed.
            for (int i = IndexOf(name); i >= 0; i = IndexOf(name))
            {
                List.RemoveAt(i);
            }
        }

        public FileItem this[int index]
        {
            get{return (FileItem)List[index];}
        }
		
		public FileItem AddFileItem(string fileName)
		{
            FileItem newFileItem = MakeFileItem(fileName);
            // Rejected names are not added and the caller gets null.
            if (newFileItem == null)
                return null;
            Add(newFileItem);
		    return newFileItem;
		}

        /// <summary>
        /// Options load first so the new MaxCount governs the save; saving trims to MaxCount and
        /// reloading then rebuilds the list as new items, all Visible with no match collections.
        /// </summary>
        public void RefreshDatas()
        {
            LoadOptions();
            SaveToFile();
            AddFromFile();
        }

        public FileItem MakeFileItem(string fileName)
        {
            if (fileName == "" || fileName == "<file not exists>")
                return null;
            FileItem item = new FileItem(fileName);
            item.Visible = true;
            return item;
        }

        public void LoadOptions()
        {
            using(DecoupledStorage ds = SolriNex.Options.GetStorage("IDE", "Recent Files Options"))
            {
                _MaxCount = ds.ReadInt32("Options", "MaxCount", 500);
				Filter.DefaultExt = ds.ReadString("Options", "DefFilterExt", "*");
            }
        }
        /// <summary>
        /// Skips network paths and missing files, and only ever moves an item's time forward.
        /// </summary>
        public void UpdateAccessDates()
        {
            int n = Count;
            for (int i = 0; i < n; i++)
            {
                FileItem item = this[i];
                string fullPath = item.FullName;
                if (FileItem.IsNetworkPath(fullPath) ||
                    !File.Exists(fullPath))
                    continue;

                DateTime accessTime = File.GetLastAccessTime(fullPath);
                if (accessTime > item.AccessTime)
                    item.AccessTime = accessTime;
            }
        }

        public void SaveToFile()
        {
            using(DecoupledStorage ds = SolriNex.Options.GetStorage("IDE", "Recent Files"))
            {
                // Clearing first removes keys left over from a longer earlier save. Example:
                // MaxCount 500 and 620 items give Count 500 and keys "0" to "499".
                ds.ClearAll();
                int n = Math.Min(MaxCount, Count);
                ds.WriteInt32("info", "Count", n);
                for (int i = 0; i < n; i++)
                {
                    FileItem item = this[i];
                    // The time is written in the current culture's default format and parsed back
                    // with the current culture in AddFromFile, so the round trip depends on the
                    // culture staying the same.
                    ds.WriteString("datas", i.ToString(), (item.FullName + "<" + item.AccessTime.ToString() + ">"));
                }
            }
        }

        public void AddFromFile()
        {
            using(DecoupledStorage ds = SolriNex.Options.GetStorage("IDE", "Recent Files"))
            {
                // InnerList is cleared directly, so CollectionBase's OnClear hooks are not called.
                InnerList.Clear();
                int total = ds.ReadInt32("info", "Count", 0);
                for (int i = 0; i < total; i++)
                {
                    string fileInfoStr = ds.ReadString("datas", i.ToString(), "<file not exists>");
                    int s = -1, f = -1;
                    if (fileInfoStr != "<file not exists>")
                    {
                        s = fileInfoStr.IndexOf("<");
                        f = fileInfoStr.IndexOf(">");
                        // Entries lacking either '<' or '>' are skipped.
                        if (s > -1 && f > -1)
                        {
                            // For "C:\a\Foo.cs<2/6/2004 10:00:00 AM>" the path is "C:\a\Foo.cs"
                            // and the text between the first '<' and the first '>' is the time.
                            FileItem item = AddFileItem(fileInfoStr.Substring(0, s));
                            string dateTimeInfo = fileInfoStr.Substring(s + 1, f - s - 1);
                            // Any exception while parsing or assigning the time is swallowed, and
                            // the item keeps its construction time.
                            try
                            {
                                System.Globalization.DateTimeFormatInfo formatInfo = System.Globalization.DateTimeFormatInfo.CurrentInfo;
                                item.AccessTime = DateTime.Parse(dateTimeInfo, formatInfo);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        public void RefreshFilter()
        {
            Filter.Init();
        }

        /// <summary>
        /// Only the name and extension masks change; the date range from the previous Init still
        /// applies.
        /// </summary>
        public void FilterExecute(string filterStr)
        {
            Filter.Init(filterStr);

            for (int i = 0; i < Count; i++)
            {
                FilterFileItem(this[i]);
            }
        }

        /// <summary>
        /// Only the date range changes; the name and extension masks from the previous Init still
        /// apply.
        /// </summary>
        public void FilterExecute(DateTime startDate, DateTime endDate)
        {
            Filter.Init(startDate, endDate);
            for (int i = 0; i < Count; i++)
            {
                FilterFileItem(this[i]);
            }
        }

        public void FilterExecute(string filterStr, DateTime startDate, DateTime endDate)
        {
            Filter.Init(filterStr, startDate, endDate);
			
            for (int i = 0; i < Count; i++)
            {
                FilterFileItem(this[i]);
            }
        }

        public void FilterFileItem(FileItem fileItem)
        {
            MatchCollection nameMatchColl, upperCaseMatchColl, extMatchColl;
            // A true result means the item passes the filter and is shown.
            bool visible = Filter.IsFiltered(fileItem.FullName, fileItem.AccessTime, out nameMatchColl, out upperCaseMatchColl, out extMatchColl);
            fileItem.Visible = visible;

            fileItem.NameMatchColl = nameMatchColl;
            fileItem.NameUpperCaseMatchColl = upperCaseMatchColl;
            fileItem.ExtMatchColl = extMatchColl;
        }

        public FileItemFilter Filter
        {
            // Created on first use, which happens in the constructor through LoadOptions.
            get{
                if (_Filter == null)
                    _Filter = new FileItemFilter();
                return _Filter;
            }
        }

        public int MaxCount
        {
            get{return _MaxCount;}
            set{_MaxCount = value;}
        }
    }

    #endregion
}
