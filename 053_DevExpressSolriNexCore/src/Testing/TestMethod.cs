/*
 * Models discovered unit tests and their outcomes for a test runner. A TestMethod is built from
 * parsed code elements: a method, its fixture type and a provider. It derives names, file and
 * project from them. Its Status comes from one TestResult or, once row results exist, from folding
 * those rows. TestMethodCollection keeps running passed, failed and ignored counters, and adopts
 * its tests only when it has a listener, so each status change moves a count between buckets.
 * Collections can also rebuild the tests of a file or fixture and carry earlier outcomes forward
 * as the 'with changes' statuses.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core.Testing {
    /// <summary>
    /// Equality uses Name, FixtureFullName, File and NameRange, whereas the collection's lookups
    /// and replacement logic match on FullName.
    /// </summary>
    [Serializable]
    public class TestMethod : MarshalByRefObject, ITestMethod {
        /// <summary>
        /// _FullName is the dotted path built by GetFullName, with '+' before nested type names;
        /// collection lookups and replacements key on it.
        /// </summary>
        string _FullName;
        string _Name;
        string _File;
        /// <summary>
        /// _MethodFile is the file holding the method, while _File is the fixture file chosen for
        /// the test and takes part in equality.
        /// </summary>
        string _MethodFile;
        string _Category;
        string _Description;
        string _ProjectName;
        string _FixtureFullName;
        string _NamespaceFullName;
        string _ConsoleOutput;
        string _ConsoleErrors;

        UnitTestProvider _Provider;
        TestResult _TestResult;
        /// <summary>
        /// Null until AddRowResult first runs; while it is non-null, it rather than _TestResult
        /// decides the status.
        /// </summary>
        List<TestResult> _RowResults;
        List<string> _ParamTypes;
        int _Timeout;

        /// <summary>
        /// Set only by TestMethodCollection.Add when that collection has a listener, and cleared by
        /// Remove and Clear; status changes are reported only while it is set.
        /// </summary>
        TestMethodCollection _ParentCollection;

        /// <summary>
        /// These ranges are not serialized, so a deserialized copy holds default SourceRange
        /// values, including the NameRange that Equals compares.
        /// </summary>
        [NonSerialized] SourceRange _TileRange;
        [NonSerialized] SourceRange _FixtureTileRange;
        [NonSerialized] SourceRange _NameRange;
        [NonSerialized] SourceRange _FixtureNameRange;

        /// <summary>
        /// Static, so one listener receives the completion callbacks of every TestMethod in the
        /// AppDomain; it is called only from the two Set...AndCallListener methods.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IUnitTestExecuteListener Listener;

        /// <summary>
        /// If method, provider or fixture is null the constructor returns at once and leaves every
        /// field at its default. Otherwise it derives the names with GetFullName and takes each
        /// range from the element's first name range.
        /// </summary>
        public TestMethod(IMethodElement method, UnitTestProvider provider, ITypeElement fixture, string category, string description) {
            if (method == null || provider == null || fixture == null)
                return;

            _FullName = GetFullName(method);
            _Name = method.Name;

            _FixtureNameRange = (SourceRange)fixture.FirstNameRange;
            _FixtureFullName = GetFullName(fixture);

            if (method.FirstFile != null)
                _MethodFile = method.FirstFile.Name;

            // _File prefers the method's own file when the fixture lists a file of that name, and
            // otherwise uses the fixture's first file. Example: with a fixture split over A.cs and
            // B.cs, a method in B.cs gives B.cs, and a method in C.cs gives A.cs. With no fixture
            // file, _File stays null.
            if (fixture.FirstFile != null) {
                if (!string.IsNullOrEmpty(_MethodFile)) {
                    int filesCount = fixture.Files.Count;
                    for (int i = 0; i < filesCount; i++) {
                        if (fixture.Files[i].Name == _MethodFile) {
                            _File = _MethodFile;
                            break;
                        }
                    }
                }

                if (string.IsNullOrEmpty(_File))
                    _File = fixture.FirstFile.Name;
            }

            SetNamespace(fixture);

            // The project name is taken from the fixture, then from the method, and ends as an
            // empty string rather than null when neither has a project.
            _ProjectName = string.Empty;
            if (fixture.Project != null)
                _ProjectName = fixture.Project.Name;
            else if (method.Project != null)
                _ProjectName = method.Project.Name;

            // Only the first name range is kept; with none, _NameRange keeps its default.
            if (method.NameRanges != null && method.NameRanges.Count > 0)
                _NameRange = (SourceRange)method.NameRanges[0];

            SetParametersTypes(method);

            _Provider = provider;
            _Category = category;
            _Description = description;
        }

        /// <summary>
        /// Leaves _NamespaceFullName null when the type has no enclosing namespace element, so such
        /// a test never matches GetTestsByNamespace or GetNamespaceStatus for a non-empty name.
        /// </summary>
        private void SetNamespace(ITypeElement type) {
            INamespaceElement parent = type.GetParent(LanguageElementType.Namespace) as INamespaceElement;
            if (parent == null)
                return;

            _NamespaceFullName = parent.FullName;
        }

        /// <summary>
        /// A lone TestResult decides the status only while there are no row results; once rows
        /// exist it is ignored. Among rows, the first Failure or FailedWithChanges wins. All rows
        /// Ignored gives Ignored, and if every other row passed, the last passing status seen is
        /// returned; anything else is Pending. Example: Passed, Ignored, PassedWithChanges gives
        /// PassedWithChanges; Passed, Pending gives Pending.
        /// </summary>
        private TestStatus GetStatus() {
            if (TestResult != null && RowResults == null)
                return TestResult.Status;

            if (RowResults == null)
                return TestStatus.Pending;

            bool IsIgnored = RowResults.Length > 0;
            bool IsPassed = RowResults.Length > 0;
            TestStatus passedStatus = TestStatus.Passed;

            foreach (TestResult result in RowResults) {
                if (result.Status == TestStatus.Failure || result.Status == TestStatus.FailedWithChanges)
                    return result.Status;

                if (result.Status != TestStatus.Ignored) {
                    IsIgnored = false;

                    if (result.Status == TestStatus.Passed || result.Status == TestStatus.PassedWithChanges)
                        passedStatus = result.Status;
                    else
                        IsPassed = false;
                }
            }

            if (IsIgnored)
                return TestStatus.Ignored;
            else if (IsPassed)
                return passedStatus;

            return TestStatus.Pending;
        }

        /// <summary>
        /// Walks up through type, member and namespace parents. Each name is prepended with '+' for
        /// a type nested in a type and '.' otherwise, and the leading separator is dropped at the
        /// end. Example: method M in Inner, nested in Outer inside namespace N, builds '.M',
        /// '+Inner.M', '.Outer+Inner.M', '.N.Outer+Inner.M' and returns 'N.Outer+Inner.M'. The walk
        /// stops at the first parent of another kind.
        /// </summary>
        private string GetFullName(IElement element) {
            string fullName = string.Empty;

            while (element != null && (element is ITypeElement || element is IMemberElement || element is INamespaceElement)) {
                string symbol = element is ITypeElement && element.Parent is ITypeElement ? "+" : ".";
                fullName = symbol + element.Name + fullName;
                element = element.Parent;
            }

            if (fullName.Length > 0)
                fullName = fullName.Remove(0, 1);

            return fullName;
        }

        /// <summary>
        /// Always replaces the list, even when there are no parameters. Parameters with no type or
        /// an unresolved declaration are skipped, so the list can be shorter than the parameter
        /// count and its positions need not line up with the parameters.
        /// </summary>
        private void SetParametersTypes(IMethodElement method) {
            _ParamTypes = new List<string>();

            if (method.Parameters == null || method.Parameters.Count == 0)
                return;

            IElement declaration;
            foreach (IParameterElement parameterElement in method.Parameters) {
                if (parameterElement.Type == null)
                    continue;

                declaration = parameterElement.Type.GetDeclaration();
                if (declaration != null)
                    _ParamTypes.Add(declaration.FullName);
            }
        }

        /// <summary>
        /// Returning null gives this remoting object an infinite lease, so it is not collected
        /// while remote callers still reference it.
        /// </summary>
        public override object InitializeLifetimeService() {
            return null;
        }

        /// <summary>
        /// Computes the status before and after appending so OnStatusChanged fires only on a real
        /// transition. Example: with nothing recorded the status is Pending; a first Passed row
        /// makes it Passed and fires once, and a second Passed row fires nothing. A null result is
        /// ignored.
        /// </summary>
        public void AddRowResult(TestResult result) {
            if (result == null)
                return;

            TestStatus oldStatus = GetStatus();

            if (_RowResults == null)
                _RowResults = new List<TestResult>();

            _RowResults.Add(result);

            TestStatus newStatus = GetStatus();

            if (oldStatus != newStatus)
                OnStatusChanged(oldStatus, newStatus);
        }

        /// <summary>
        /// Shows the description, plus the row count in parentheses when row results exist, e.g.
        /// 'Adds numbers (3)'.
        /// </summary>
        public override string ToString() {
            if (RowResults == null || RowResults.Length == 0)
                return Description;

            return string.Format("{0} ({1})", Description, RowResults.Length);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetTileRange(SourceRange range) {
            _TileRange = range;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetFixtureTileRange(SourceRange range) {
            _FixtureTileRange = range;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetProjectName(string name) {
            if (string.IsNullOrEmpty(name))
                return;

            _ProjectName = name;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void SetParentCollection(TestMethodCollection coll) {
            _ParentCollection = coll;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetResultAndCallListener(TestStatus status, string message, string exceptionMessage, string stackTrace, string source, string targetSiteName, string moduleName, string[] parameters, string consoleOutput, string consoleErrors) {
            TestResult = TestResult.FromValues(status, message, exceptionMessage,
                                stackTrace, source, targetSiteName, moduleName, parameters);
            ConsoleOutput = consoleOutput;
            ConsoleErrors = consoleErrors;

            if (Listener != null)
                Listener.TestExecuteFinished(this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetRowResultAndCallListener(TestStatus status, string message, string exceptionMessage, string stackTrace, string source, string targetSiteName, string moduleName, string[] parameters) {
            TestResult = TestResult.FromValues(status, message, exceptionMessage,
                                stackTrace, source, targetSiteName, moduleName, parameters);

            if (Listener != null)
                Listener.RowTestExecuteFinished(this, TestResult);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void GetTestData(out string name, out string[] paramTypes, out string providerName, out string testFixtureFullName, out string testProjectAssembly) {
            name = Name;
            paramTypes = ParamTypes;
            providerName = Provider.Name;
            testFixtureFullName = FixtureFullName;
            testProjectAssembly = ProjectAssembly;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetFile(string file) {
            _File = file;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetMethodFile(string file) {
            _MethodFile = file;
        }

        /// <summary>
        /// Casting to object avoids recursing into this operator. A null left side equals only
        /// null, while a null right side goes to Equals, which returns false.
        /// </summary>
        public static bool operator ==(TestMethod left, TestMethod right) {
            if ((object)left == null)
                return ((object)right == null);

            return left.Equals(right);
        }

        public static bool operator !=(TestMethod left, TestMethod right) {
            return left == right == false;
        }

        public override bool Equals(object obj) {
            TestMethod test = obj as TestMethod;
            if (test != null)
                return Equals(test);

            return base.Equals(obj);
        }

        /// <summary>
        /// Two tests match when their name, fixture, chosen file and method name range all agree;
        /// FullName, provider and results are not compared.
        /// </summary>
        public bool Equals(TestMethod obj) {
            if (obj == null)
                return false;

            if (Name != obj.Name)
                return false;

            if (FixtureFullName != obj.FixtureFullName)
                return false;

            if (File != obj.File)
                return false;

            if (NameRange != obj.NameRange)
                return false;

            return true;
        }

        public UnitTestProvider Provider {
            get {
                return _Provider;
            }
            set {
                _Provider = value;
            }
        }

        /// <summary>
        /// Falls back to Name when no description was given, so the 'Test' column shows the method
        /// name instead.
        /// </summary>
        [DisplayName("Test")]
        public string Description {
            get {
                if (string.IsNullOrEmpty(_Description))
                    return Name;
                return _Description;
            }
            set {
                _Description = value;
            }
        }

        public string Category {
            get {
                return _Category;
            }
            set {
                _Category = value;
            }
        }

        public TestStatus Status {
            get {
                return GetStatus();
            }
        }

        [DisplayName("Project")]
        public string ProjectName {
            get {
                return _ProjectName;
            }
        }

        [Browsable(false)]
        public string ProviderName {
            get {
                if (Provider == null)
                    return string.Empty;
                return Provider.DisplayName;
            }
        }

        [Browsable(false)]
        public string FullName {
            get {
                return _FullName;
            }
        }

        [Browsable(false)]
        public SourceRange NameRange {
            get {
                return _NameRange;
            }
        }

        [Browsable(false)]
        public SourceRange FixtureNameRange {
            get {
                return _FixtureNameRange;
            }
        }

        [Browsable(false)]
        public string File {
            get {
                return _File;
            }
        }

        [Browsable(false)]
        public string MethodFile {
            get {
                return _MethodFile;
            }
        }

        public string Name {
            get {
                return _Name;
            }
        }

        [Browsable(false)]
        public string FixtureFullName {
            get {
                return _FixtureFullName;
            }
        }

        [Browsable(false)]
        public TestResult TestResult {
            get {
                return _TestResult;
            }
            // Clearing the result with null also drops every row result and returns the test to
            // Pending. The change is reported only when the computed status differs.
            // OnStatusChanged forwards only the old status, and the collection re-reads Status
            // itself.
            set {
                TestStatus oldStatus = GetStatus();

                _TestResult = value;
                if (value == null)
                    _RowResults = null;

                TestStatus newStatus = GetStatus();

                if (newStatus == oldStatus)
                    return;

                OnStatusChanged(oldStatus, (value != null) ? value.Status : TestStatus.Pending);
            }
        }

        [Browsable(false)]
        public SourceRange TileRange {
            get {
                return _TileRange;
            }
        }

        [Browsable(false)]
        public SourceRange FixtureTileRange {
            get {
                return _FixtureTileRange;
            }
        }

        /// <summary>
        /// Builds a new array on each call, so callers cannot change the stored list; GetStatus
        /// creates several such copies per evaluation.
        /// </summary>
        [Browsable(false)]
        public TestResult[] RowResults {
            get {
                if (_RowResults == null)
                    return null;

                return _RowResults.ToArray();
            }
        }

        [Browsable(false)]
        public string ProjectAssembly {
            get {
                return AssemblySearcher.FindByProjectName(ProjectName);
            }
        }

        [Browsable(false)]
        public int Timeout {
            get {
                return _Timeout;
            }
            // Negative values are clamped, e.g. -5 is stored as 0.
            set {
                _Timeout = value;
                if (_Timeout < 0)
                    _Timeout = 0;
            }
        }

        [Browsable(false)]
        public string ConsoleOutput {
            get {
                return _ConsoleOutput ?? string.Empty;
            }
            set {
                _ConsoleOutput = value != null ? value.Clone() as string : string.Empty;
            }
        }

        [Browsable(false)]
        public string ConsoleErrors {
            get {
                return _ConsoleErrors ?? string.Empty;
            }
            set {
                _ConsoleErrors = value != null ? value.Clone() as string : string.Empty;
            }
        }

        [Browsable(false)]
        public string[] ParamTypes {
            get {
                return _ParamTypes.ToArray();
            }
        }

        public string NamespaceFullName {
            get {
                return _NamespaceFullName;
            }
        }

        /// <summary>
        /// Does nothing unless a collection with a listener adopted this test; that collection then
        /// moves one count from the old bucket to the bucket of the current Status.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void OnStatusChanged(TestStatus oldStatus, TestStatus newStatus) {
            if (_ParentCollection == null)
                return;

            _ParentCollection.OnTestStatusChanged(this, oldStatus);
        }
    }

    /// <summary>
    /// The passed, failed and ignored counters are updated incrementally by Add, Remove, Clear,
    /// ResetTests and status callbacks, and pending is whatever is left. Only a collection built
    /// with a listener adopts its tests, so the filtered collections from GetTestsByFixture and
    /// GetTestsByNamespace do not take status reports away from the owning collection.
    /// </summary>
    [Serializable]
    public class TestMethodCollection : MarshalByRefObject, IEnumerable<TestMethod> {
        class TestMethodSorter : IComparer<TestMethod> {
            #region IComparer<TestMethod> Members

            /// <summary>
            /// Puts nulls last, then orders by provider display name, project name, fixture full
            /// name and test name, each compared with string CompareTo.
            /// </summary>
            public int Compare(TestMethod x, TestMethod y) {
                TestMethod xCast = x as TestMethod;
                TestMethod yCast = y as TestMethod;

                if (xCast == null && yCast == null)
                    return 0;

                if (xCast == null)
                    return 1;

                if (yCast == null)
                    return -1;

                int compareResult;
                compareResult = xCast.ProviderName.CompareTo(yCast.ProviderName);
                if (compareResult != 0)
                    return compareResult;
                compareResult = xCast.ProjectName.CompareTo(yCast.ProjectName);
                if (compareResult != 0)
                    return compareResult;

                compareResult = xCast.FixtureFullName.CompareTo(yCast.FixtureFullName);
                if (compareResult != 0)
                    return compareResult;

                return xCast.Name.CompareTo(yCast.Name);
            }

            #endregion
        }

        List<TestMethod> _List;

        int _Ignored;
        int _Failed;
        int _Passed;

        ITestListListener _Listener;

        public TestMethodCollection() {
            _List = new List<TestMethod>();
        }

        public TestMethodCollection(ITestListListener listener)
            : this() {
            _Listener = listener;
        }

        private void IncrementCount(TestStatus status, ref int passed, ref int failed, ref int ignored, ref int pending, ref int total) {
            if (status == TestStatus.Passed || status == TestStatus.PassedWithChanges)
                passed++;
            else if (status == TestStatus.Failure || status == TestStatus.FailedWithChanges)
                failed++;
            else if (status == TestStatus.Ignored)
                ignored++;
            else
                pending++;
            total++;
        }

        /// <summary>
        /// Adds count (1 or -1) to the bucket for a status. Pending and any other status change
        /// nothing, which keeps PendingCount equal to the number of tests in no bucket.
        /// </summary>
        private void AddCount(TestStatus status, int count) {
            switch (status) {
                case TestStatus.Passed:
                case TestStatus.PassedWithChanges:
                    _Passed += count;
                    return;

                case TestStatus.Failure:
                case TestStatus.FailedWithChanges:
                    _Failed += count;
                    return;

                case TestStatus.Ignored:
                    _Ignored += count;
                    return;
            }
        }

        /// <summary>
        /// Each flag records that at least one matching test had that status. Any failure returns
        /// at once; otherwise Pending beats Ignored, which beats PassedWithChanges. Passed is the
        /// default, and is also returned when no test matches. Example: a fixture with Passed,
        /// Ignored and Pending tests is Pending; with Passed and Ignored it is Ignored.
        /// </summary>
        private TestStatus GetStatus(string fullName, bool isNamespace) {
            bool onlyIgnored = false;
            bool onlyPassedWithChanges = false;
            bool onlyPending = false;

            foreach (TestMethod test in this) {
                bool isTestMethodMatch;
                if (isNamespace)
                    isTestMethodMatch = test.NamespaceFullName == fullName;
                else
                    isTestMethodMatch = test.FixtureFullName == fullName;

                if (!isTestMethodMatch)
                    continue;

                if (test.Status == TestStatus.Failure || test.Status == TestStatus.FailedWithChanges)
                    return test.Status;

                if (!onlyIgnored && test.Status == TestStatus.Ignored)
                    onlyIgnored = true;

                if (!onlyPassedWithChanges && test.Status == TestStatus.PassedWithChanges)
                    onlyPassedWithChanges = true;

                if (!onlyPending && test.Status == TestStatus.Pending)
                    onlyPending = true;
            }

            if (onlyPending)
                return TestStatus.Pending;

            if (onlyIgnored)
                return TestStatus.Ignored;

            if (onlyPassedWithChanges)
                return TestStatus.PassedWithChanges;

            return TestStatus.Passed;
        }

        public override object InitializeLifetimeService() {
            return null;
        }

        /// <summary>
        /// A null or empty name gives an empty collection. The result has no listener, so adding
        /// tests to it leaves their parent links unchanged.
        /// </summary>
        public TestMethodCollection GetTestsByFixture(string fixtureName) {
            TestMethodCollection result = new TestMethodCollection();

            if (string.IsNullOrEmpty(fixtureName))
                return result;

            foreach (TestMethod test in this) {
                if (test.FixtureFullName == fixtureName)
                    result.Add(test);
            }

            return result;
        }

        public TestMethodCollection GetTestsByNamespace(string namespaceName) {
            TestMethodCollection result = new TestMethodCollection();

            if (string.IsNullOrEmpty(namespaceName))
                return result;

            foreach (TestMethod test in this) {
                if (test.NamespaceFullName == namespaceName)
                    result.Add(test);
            }

            return result;
        }

        public TestStatus GetFixtureStatus(string fixtureName) {
            if (string.IsNullOrEmpty(fixtureName))
                return TestStatus.Pending;

            return GetStatus(fixtureName, false);
        }

        public TestStatus GetNamespaceStatus(string namespaceName) {
            if (string.IsNullOrEmpty(namespaceName))
                return TestStatus.Pending;

            return GetStatus(namespaceName, true);
        }

        /// <summary>
        /// The test is adopted only when this collection has a listener. Its current status is
        /// counted right away, so a result set before Add is counted without a separate change
        /// callback.
        /// </summary>
        public void Add(TestMethod item) {
            if (_Listener != null)
                item.SetParentCollection(this);

            _List.Add(item);

            AddCount(item.Status, 1);

            if (_Listener != null)
                _Listener.Added(item);
        }

        public void AddRange(TestMethodCollection methods) {
            if (methods == null)
                return;

            foreach (TestMethod m in methods)
                Add(m);
        }

        /// <summary>
        /// Always clears the test's parent link, even if the link pointed to another collection. It
        /// also decrements the bucket for the test's current status whether or not the item was
        /// found in the list.
        /// </summary>
        public void Remove(TestMethod item) {
            item.SetParentCollection(null);
            _List.Remove(item);

            AddCount(item.Status, -1);

            if (_Listener != null)
                _Listener.Removed(item);
        }

        public void Sort() {
            _List.Sort(new TestMethodSorter());
        }

        /// <summary>
        /// Removes every test whose File (when isFile) or FixtureFullName equals fullName, and
        /// remembers failed and passed outcomes by FullName as FailedWithChanges or
        /// PassedWithChanges. Matching new tests with a remembered name get that status, and then
        /// all of newMethods are added. Example: an old failed 'N.Fixture.Test' returns as
        /// FailedWithChanges, counted under failed. Exceptions are caught and discarded, so
        /// removals already made stay.
        /// </summary>
        public void ReplaceMethodsInFileOrFixture(string fullName, bool isFile, TestMethodCollection newMethods) {
            if (newMethods == null || string.IsNullOrEmpty(fullName))
                return;

            lock (this) {
                try {
                    Dictionary<string, TestStatus> resultMap = new Dictionary<string, TestStatus>();
                    // Iterating backwards keeps the remaining indexes valid as Remove shifts later
                    // items down.
                    for (int i = Count - 1; i >= 0; i--) {
                        TestMethod method = this[i];

                        if (method == null)
                            continue;

                        string methodName = method.FullName;

                        if (string.IsNullOrEmpty(methodName))
                            continue;

                        string sourceName = isFile ? method.File : method.FixtureFullName;
                        if (sourceName != fullName)
                            continue;

                        if (method.Status == TestStatus.FailedWithChanges || method.Status == TestStatus.Failure)
                            resultMap[methodName] = TestStatus.FailedWithChanges;
                        else if (method.Status == TestStatus.PassedWithChanges || method.Status == TestStatus.Passed)
                            resultMap[methodName] = TestStatus.PassedWithChanges;

                        Remove(method);
                    }

                    foreach (TestMethod method in newMethods) {
                        if (method == null)
                            continue;
                        string methodName = method.FullName;
                        if (string.IsNullOrEmpty(methodName))
                            continue;

                        string sourceName = isFile ? method.File : method.FixtureFullName;
                        if (sourceName != fullName)
                            continue;

                        if (resultMap.ContainsKey(methodName))
                            method.TestResult = new TestResult(resultMap[methodName]);
                    }

                    AddRange(newMethods);
                } catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Takes the status of the first test with the same FullName and removes that test. The new
        /// method gets Failure mapped to FailedWithChanges and Passed to PassedWithChanges; other
        /// statuses carry over unchanged, and with no match it gets Pending. The result is set
        /// before Add, so Add counts it directly.
        /// </summary>
        public void ReplaceMethod(TestMethod method) {
            if (method == null)
                return;

            TestStatus status = TestStatus.Pending;

            int count = Count;
            for (int i = 0; i < count; i++) {
                if (this[i].FullName == method.FullName) {
                    status = this[i].Status;
                    Remove(this[i]);
                    break;
                }
            }

            TestResult result = new TestResult(status == TestStatus.Failure ? TestStatus.FailedWithChanges :
                                          (status == TestStatus.Passed ? TestStatus.PassedWithChanges : status));

            method.TestResult = result;
            Add(method);
        }

        /// <summary>
        /// Unlinks every test before emptying the list, so later status changes on those tests no
        /// longer reach this collection's counters.
        /// </summary>
        public void Clear() {
            foreach (TestMethod test in this)
                test.SetParentCollection(null);

            _List.Clear();

            _Ignored = 0;
            _Failed = 0;
            _Passed = 0;

            if (_Listener != null)
                _Listener.Cleared();
        }

        /// <summary>
        /// Clearing each result returns every test to Pending. Adopted tests fire change callbacks
        /// that adjust the counters, which are then zeroed anyway, so PendingCount ends equal to
        /// Count. Unlike Clear, this raises no Cleared notification.
        /// </summary>
        public void ResetTests() {
            foreach (TestMethod test in this)
                test.TestResult = null;

            _Ignored = 0;
            _Passed = 0;
            _Failed = 0;
        }

        #region IEnumerable<TestMethod> Members

        public IEnumerator<TestMethod> GetEnumerator() {
            return _List.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return _List.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Moves one count from the old status bucket to the test's current one; a change from or
        /// to Pending touches only one counter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnTestStatusChanged(TestMethod test, TestStatus oldStatus) {
            AddCount(oldStatus, -1);
            AddCount(test.Status, 1);

            if (_Listener != null)
                _Listener.Changed(test, oldStatus);
        }

        public bool Contains(TestMethod test) {
            return _List.Contains(test);
        }

        /// <summary>
        /// Out-of-range reads return null instead of throwing. The setter writes the slot directly
        /// and updates no counters, parent links or listener.
        /// </summary>
        public TestMethod this[int index] {
            get {
                if (index < 0 || index > Count - 1)
                    return null;
                return _List[index];
            }
            set {
                _List[index] = value;
            }
        }

        /// <summary>
        /// A linear search that returns the first test with that FullName, or null.
        /// </summary>
        public TestMethod this[string methodFullName] {
            get {
                foreach (TestMethod method in this) {
                    if (method.FullName == methodFullName)
                        return method;
                }

                return null;
            }
        }

        public string[] Projects {
            get {
                List<string> result = new List<string>();

                foreach (TestMethod method in this) {
                    if (!result.Contains(method.ProjectName))
                        result.Add(method.ProjectName);
                }

                return result.ToArray();
            }
        }

        public int Count {
            get {
                return _List.Count;
            }
        }

        public int FailedCount {
            get {
                return _Failed;
            }
        }

        public int PassedCount {
            get {
                return _Passed;
            }
        }

        public int IgnoredCount {
            get {
                return _Ignored;
            }
        }

        /// <summary>
        /// Derived rather than stored: every test not counted as failed, passed or ignored.
        /// </summary>
        public int PendingCount {
            get {
                return Count - FailedCount - PassedCount - IgnoredCount;
            }
        }
    }
}
