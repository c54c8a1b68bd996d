/*
 * Builds Predicate<CodeIssue> filters that match issues by CodeIssueType, either directly through
 * Get or from text. FromFilterString splits the text on " and " and resolves each piece through
 * FromName, which uses reflection over this class's public static properties. It then joins the
 * resolved predicates with Predicates.OrElse. The private constructor prevents instances, and
 * every member is static.
 */
using System;
using System.Reflection;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Utils;

namespace CR_CodeIssueUI {
    public sealed class CodeIssuePredicates {
        private const string StrAndOperator = " and ";

        private CodeIssuePredicates () { }

        /// <summary>
        /// Matches without regard to case and looks only at public static properties, so the Get
        /// methods are never found; only the six predicate properties below can be named.
        /// </summary>
        private static PropertyInfo FindProperty(string name) {
            if (string.IsNullOrEmpty(name))
                return null;

            Type currType = typeof(CodeIssuePredicates);
            PropertyInfo[] props = currType.GetProperties(BindingFlags.Static | BindingFlags.Public);
            foreach (PropertyInfo prop in props)
                if (string.Compare(name, prop.Name, true) == 0)
                    return prop;
            return null;
        }
        /// <summary>
        /// Used by AllIssues, which therefore accepts every non-null issue regardless of its type.
        /// </summary>
        private static Predicate<T> NotNull<T> () where T : class {
            return delegate (T obj) { return obj != null; };
        }       
        public static Predicate<CodeIssue> Get(CodeIssueType type) {
            return delegate(CodeIssue issue) {
                return issue != null && issue.Type == type;
            };
        }
        /// <summary>
        /// With an empty types array the returned predicate rejects every issue, and a null issue
        /// is always rejected.
        /// </summary>
        public static Predicate<CodeIssue> Get(params CodeIssueType[] types) {

            return delegate(CodeIssue issue) {
                if (issue == null)
                    return false;

                foreach (CodeIssueType currType in types)
                    if (currType == issue.Type)
                        return true;
                return false;
            };
        }
        /// <summary>
        /// Example: "Errors and Warnings" becomes "errors and warnings", splits into "errors" and
        /// "warnings", and yields OrElse(Errors, Warnings). Unknown names are skipped, and if none
        /// resolve, the result is null. Names joined by anything other than a spaced "and", such as
        /// a comma, stay one piece and do not resolve.
        /// </summary>
        public static Predicate<CodeIssue> FromFilterString(string filterString) {
            Predicate<CodeIssue> result = null;
            string str = filterString.ToLower();
            string[] subStrings = str.Split(new string[] { StrAndOperator }, StringSplitOptions.RemoveEmptyEntries);

            string subString;
            Predicate<CodeIssue> currPredicate;
            foreach (string s in subStrings) {
                subString = s.Trim();
                currPredicate = FromName(subString);
                if (currPredicate != null) {
                    if (result == null)
                        result = currPredicate;
                    else
                        result = Predicates.OrElse<CodeIssue>(result, currPredicate);
                }
            }
            return result;
        }
        public static Predicate<CodeIssue> FromName(string name) {
            if (string.IsNullOrEmpty(name))
                return null;

            PropertyInfo prop = FindProperty(name);
            if (prop == null)
                return null;
            // Invoking the getter builds a fresh delegate on each call, and a property of any
            // other type gives null here.
            return prop.GetValue(null, null) as Predicate<CodeIssue>;
        }

        /// <summary>
        /// Each property name is the text a filter string uses to select that predicate.
        /// </summary>
        public static Predicate<CodeIssue> AllIssues { get { return NotNull<CodeIssue>(); } }
        public static Predicate<CodeIssue> Errors { get { return Get(CodeIssueType.Error); } }
        public static Predicate<CodeIssue> Hints { get { return Get(CodeIssueType.Hint); } }
        public static Predicate<CodeIssue> Warnings { get { return Get(CodeIssueType.Warning); } }
        public static Predicate<CodeIssue> DeadCode { get { return Get(CodeIssueType.DeadCode); } }
        public static Predicate<CodeIssue> CodeSmells { get { return Get(CodeIssueType.CodeSmell); } }
    }
}
