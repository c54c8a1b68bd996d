/*
 * Turns a filter string such as "Fo*.c*" and a date range into regular-expression masks and
 * bounds, then tests file paths against them. Init(string) replaces only the masks and
 * Init(DateTime, DateTime) only the range, so whichever part is not given keeps its earlier value;
 * the constructor sets both through Init(). IsFiltered requires the name, extension and date tests
 * to pass, in that order, and stops at the first failure. A name passes if either the
 * case-insensitive wildcard mask or the case-sensitive upper-case initials mask matches. The masks
 * are not anchored, so they match anywhere in the text.
 */
namespace CR_RecentFiles
{
    using System;
    using System.Text.RegularExpressions;
    using DevExpress.SolriNex.Core;

    /// <summary>
    /// 过滤器
    /// 文件名模式	/file/*.txt
    /// 文件日期	2004-1-1到2004-2-6
    /// </summary>
    public class FileItemFilter
    {
        private string _FilterStr;

        private string _NameMask;
        private string _NameUpperCaseMask;
        private string _ExtMask;

        private DateTime _StartDate;
        private DateTime _EndDate;

        private string _DefaultExt = "*";

        public FileItemFilter()
        {
            Init();
        }

        /// <summary>
        /// Escapes the listed regex metacharacters but leaves '*' alone so the mask builders can
        /// turn it into "(.*)", e.g. "a+b*" becomes "a\+b*" and then "a\+b(.*)".
        /// </summary>
        private string ReduceNoise(string text) //去掉杂波
        {
            using(SharedStringBuilder sb = SolriNex.StrUtil.GetSharedStringBuilder())
            {
                for (int i = 0; i < text.Length; i++)
                {
                    char ch = text[i];
                    if (ch == '\\' || ch == '/' || ch == '+' || ch == '#' || ch == '?' ||
                        ch == '|' || ch == '{' || ch == '}' || ch == '[' || ch == ']' ||
                        ch == '(' || ch == ')' || ch == '^' || ch == '$' || ch == '.')
                    {
                        sb.Append('\\');
                        sb.Append(ch);
                    }
                    else
                        sb.Append(ch);
                }
                return sb.ToString();
            }
        }

        private string GetExtMask(string extension)
        {
            // An empty extension falls back to DefaultExt; the default "*" becomes "(.*)".
            if (extension == null || extension == string.Empty)
                extension = _DefaultExt;
			
            return ReduceNoise(extension).Replace("*", "(.*)");
        }

        private string GetNameMask(string fileName)
        {
            string ary = ReduceNoise(fileName);
            return ary.Replace("*", "(.*)");
        }
		
		/// <summary>
		/// Returns a mask only when the text is all upper-case letters and digits: "FI" gives
		/// ".*F.*I", which matches "FileItem" case-sensitively, while "Fo*" gives an empty mask.
		/// </summary>
		private string GetNameUpperCaseMask(string fileName)
		{
		    string text = ReduceNoise(fileName);
		    if (!CanUseUpperCaseFilter(text))
		        return string.Empty;
		        
		    string Result = string.Empty;
            for (int i = 0; i < text.Length; i++)
            {
                Result += string.Format(".*{0}", text[i]);
            }
            return Result;
		}
		
        /// <summary>
        /// An empty mask fails with a null collection; the full match collection is built only
        /// after a first match succeeds.
        /// </summary>
        private bool GetMutchResult(string name, string mask, RegexOptions options, out MatchCollection matchColl)
        {
            matchColl = null;
            if (SolriNex.StrUtil.IsNullOrEmpty(mask))
                return false;
            Regex regex = new Regex(mask, options);
            Match matcher = regex.Match(name);
            if (matcher.Success)
            {
                matchColl = regex.Matches(name);
            }
            return matcher.Success;
        }
		
		private bool GetUpperCaseNameMatchResult(string name, out MatchCollection upperCaseNameMatchColl)
		{
            return GetMutchResult(name, _NameUpperCaseMask, RegexOptions.None, out upperCaseNameMatchColl);
		}
		
		private bool GetNameMatchResult(string name, out MatchCollection nameMatchColl)
		{
            return GetMutchResult(name, _NameMask, RegexOptions.IgnoreCase, out nameMatchColl);
		}

        /// <summary>
        /// Both masks are evaluated so that both out collections are set, even though either match
        /// alone is enough.
        /// </summary>
        private bool GetNameFilterResult(string fullName, out MatchCollection nameMatchColl, out MatchCollection upperCaseNameMatchColl)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(fullName);

			bool upperCaseResult = GetUpperCaseNameMatchResult(name, out upperCaseNameMatchColl);
			bool nameResult = GetNameMatchResult(name, out nameMatchColl);
			
			if (upperCaseResult)
				return true;
				
			return nameResult;
        }

        private bool GetExtFilterResult(string fileName, out MatchCollection extMatchCol)
        {
            string ext = System.IO.Path.GetExtension(fileName);
            // Dots are stripped the same way FileItem strips them, so a file with no extension is
            // tested as an empty string, which "(.*)" matches.
            ext = ext.Replace(".", "");

            return GetMutchResult(ext, _ExtMask, RegexOptions.IgnoreCase, out extMatchCol);
        }

        private bool GetDateFilterResult(DateTime accessTime)
        {
            bool result = false;
            try
            {
                // Both bounds are inclusive.
                result = (accessTime >= _StartDate) && (accessTime <= _EndDate);
            }
            catch
            {
            }
            return result;
        }

        #region Public Methods

        public void Init()
        {
            Init("*.*", DateTime.MinValue, DateTime.MaxValue);
        }

        public void Init(string filterStr)
        {
            _FilterStr = filterStr;
			
            // An empty filter becomes "*." plus DefaultExt.
            if(FilterStr.Length == 0)
                _FilterStr = "*." + DefaultExt;

            // Splits at the first dot: "Fo*.c*" gives the extension mask "c(.*)", the name mask
            // "Fo(.*)" and no upper-case mask. Without a dot, "FI" uses DefaultExt for the
            // extension and the whole text for both name masks.
            int pos = _FilterStr.IndexOf(".");
            if(pos > -1)
            {
                _ExtMask = _FilterStr.Substring(pos + 1, FilterStr.Length - pos - 1);
				_ExtMask = GetExtMask(_ExtMask);
				
                string name = FilterStr.Substring(0, pos);
                _NameMask = GetNameMask(name);
				_NameUpperCaseMask = GetNameUpperCaseMask(name);
            }
            else
            {
				_ExtMask = GetExtMask(DefaultExt);
				
                _NameMask = GetNameMask(FilterStr);
				_NameUpperCaseMask = GetNameUpperCaseMask(FilterStr);
            }
        }

        public void Init(DateTime startDate, DateTime endDate)
        {
            _StartDate = startDate;
            _EndDate = endDate;
            // The end moves forward a day so that a midnight end date covers that whole day; for
            // example, an end of 2004-02-06 accepts times up to 2004-02-07 00:00. The guard avoids
            // overflow, so the MaxValue passed by Init() is left unchanged.
            if (_EndDate < DateTime.MaxValue.AddDays(-1))
            {
                _EndDate = _EndDate.AddDays(1);
            }
        }

        public void Init(string filterStr, DateTime startDate, DateTime endDate)
        {
            Init(filterStr);
            Init(startDate, endDate);
        }

        public bool IsFiltered(string fileName, DateTime accessTime, out MatchCollection nameMatchColl, out MatchCollection upperNameMatchColl, out MatchCollection extMatchColl)
        {
			// Preset to null so that collections for tests skipped by short-circuiting stay null.
			upperNameMatchColl = null;
            nameMatchColl = null;
            extMatchColl = null;
			
            return GetNameFilterResult(fileName, out nameMatchColl, out upperNameMatchColl) && GetExtFilterResult(fileName, out extMatchColl) && GetDateFilterResult(accessTime);
        }
		
        #endregion
		
        /// <summary>
        /// Digits are allowed and any other character must be an upper-case letter: "A1B" passes,
        /// while "Ab" and "A*" fail.
        /// </summary>
        public static bool CanUseUpperCaseFilter(string text)
        {
            if (SolriNex.StrUtil.IsNullOrEmpty(text))
                return false;
                
            for (int i=0; i<text.Length; i++)
            {
                char ch = text[i];
                if (!char.IsDigit(ch))
                {
                    if (!char.IsLetter(ch) || !char.IsUpper(ch))
                        return false;
                }
            }
            return true;
        }
		
        #region Public Properties

        public string FilterStr
        {
            get{return _FilterStr;}
        }

        public string FilterNameStr
        {
            get{return _NameMask;}
        }

        public string FilterExtStr
        {
            get{return _ExtMask;}
        }

        /// <summary>
        /// A change takes effect only at the next Init call with an empty filter or with no
        /// extension.
        /// </summary>
        public string DefaultExt
        {
            get{return _DefaultExt;}
            set{_DefaultExt = value;}
        }

        #endregion
    }
}
