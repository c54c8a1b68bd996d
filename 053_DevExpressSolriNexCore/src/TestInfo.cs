/*
 * Wraps one test method together with its provider, its run state and the attributes that control
 * it. The constructor reads the Test, Description, VersionSpecific and Ignore attributes once and
 * caches them, while Name is recomputed from the method on every read. Static helpers answer the
 * same attribute questions for any MethodInfo, and the instance methods repeat them using the
 * cached TestAttribute. Logs live in the provider's TestLogs keyed by Name: Initialize clears that
 * entry and Log reads it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace DevExpress.SolriNex.Core
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class TestInfo
	{
		private TestProviderBase _Provider;
		private TestState _State;
		private MethodInfo _Method;
		private TestAttribute _TestAttribute;
		private VersionSpecificAttribute _VersionSpecificAttribute;
		private IgnoreAttribute _IgnoreAttribute;
		private string _Description;
		private string _TestFilePath;

		/// <summary>
		/// Both arguments are required, and a new test always starts in the Pending state.
		/// </summary>
		public TestInfo(TestProviderBase provider, MethodInfo method)
		{
			if (provider == null)
				throw new ArgumentNullException("provider");
			if (method == null)
				throw new ArgumentNullException("method");

			_Provider = provider;
			_State = TestState.Pending;
			_Method = method;

			_TestAttribute = GetTestAttribute(_Method);
			_Description = GetDescription(_Method);
			_VersionSpecificAttribute = GetVersionSpecificAttribute(_Method);
			_IgnoreAttribute = GetIgnoreAttribute(_Method);
		}

		/// <summary>
		/// Resets the test for a new run by setting its state back to Pending and clearing its log
		/// entry under the current Name.
		/// </summary>
		public void Initialize()
		{
			_State = TestState.Pending;
			_Provider.TestLogs.Clear(Name);
		}

		#region Obsolete Properties
		[Obsolete("Use Name instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string TestName
		{
			get
			{
				return Name;
			}
		}

		[Obsolete("Use Method instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public MethodInfo TestMethod
		{
			get
			{
				return Method;
			}
		}

		[Obsolete("Use Target instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object TestTarget
		{
			get
			{
				return Target;
			}
		}

		[Obsolete("Use Provider instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TestProviderBase TestProvider
		{
			get
			{
				return Provider;
			}
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Reads only a DescriptionAttribute declared on the method itself. If there is none, it
		/// returns an empty string, never null.
		/// </summary>
		private static string GetDescription(MethodInfo method)
		{
			if (method == null)
				return string.Empty;

			object[] descriptions = method.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
			if (descriptions.Length == 0)
				return string.Empty;

			return ((DescriptionAttribute)descriptions[0]).Description;
		}

		/// <summary>
		/// Inherited attributes count, and the result is kept only when exactly one is found;
		/// otherwise it is null.
		/// </summary>
		private static IgnoreAttribute GetIgnoreAttribute(MethodInfo method)
		{
			if (method == null)
				return null;

			object[] tmp = method.GetCustomAttributes(typeof(IgnoreAttribute), true);
			if (tmp.Length == 1)
				return (IgnoreAttribute)tmp[0];
			return null;

		}

		private static VersionSpecificAttribute GetVersionSpecificAttribute(MethodInfo method)
		{
			if (method == null)
				return null;
			object[] tmp = method.GetCustomAttributes(typeof(VersionSpecificAttribute), true);
			if (tmp.Length == 1)
				return (VersionSpecificAttribute)tmp[0];
			return null;
		}

		/// <summary>
		/// Returns one entry per ExpectedAttribute declared on the method, holding that attribute's
		/// exception type name. A null method or no attributes gives an empty array.
		/// </summary>
		public static string[] GetExpectedExceptions(MethodInfo method)
		{
			if (method == null)
				return new string[0];

			object[] attrs = method.GetCustomAttributes(typeof(ExpectedAttribute), false);
			string[] result = new string[attrs.Length];
			for (int i = 0; i < attrs.Length; i++)
			{
				result[i] = ((ExpectedAttribute)attrs[i]).ExceptionTypeName;
			}
			return result;
		}

		public static TestAttribute GetTestAttribute(MethodInfo method)
		{
			if (method == null)
				return null;

			object[] tmp = method.GetCustomAttributes(typeof(TestAttribute), true);
			if (tmp.Length == 1)
				return (TestAttribute)tmp[0];
			return null;
		}

		public static SetUpAttribute GetSetUpAttribute(MethodInfo method)
		{
			if (method == null)
				return null;

			object[] tmp = method.GetCustomAttributes(typeof(SetUpAttribute), true);
			if (tmp.Length == 1)
				return (SetUpAttribute)tmp[0];
			return null;
		}

		public static TearDownAttribute GetTearDownAttribute(MethodInfo method)
		{
			if (method == null)
				return null;

			object[] tmp = method.GetCustomAttributes(typeof(TearDownAttribute), true);
			if (tmp.Length == 1)
				return (TearDownAttribute)tmp[0];
			return null;
		}

		/// <summary>
		/// A non-empty Name on the TestAttribute takes priority; otherwise the method's own name is
		/// used. For example, a method Foo marked [Test("Bar")] is named "Bar", and one marked
		/// [Test] is named "Foo".
		/// </summary>
		public static string GetTestName(MethodInfo method)
		{
			if (method == null)
				return string.Empty;

			string result = string.Empty;
			// Test attribute override method name
			if (IsTestMethod(method))
			{
				TestAttribute attr = GetTestAttribute(method);
				result = attr.Name;
			}

			if (result == string.Empty)
				result = method.Name;

			return result;
		}

		public static string GetTestFileName(MethodInfo method)
		{
			if (method == null)
				return string.Empty;

			string result = string.Empty;

			if (IsTestMethod(method))
			{
				TestAttribute attr = GetTestAttribute(method);
				result = attr.TestFile;
			}
			return result;
		}

		/// <summary>
		/// Falls back to the system temp folder whenever the attribute gives no path or the method
		/// is not a test. For a non-null method the result is therefore never empty.
		/// </summary>
		public static string GetTempPath(MethodInfo method)
		{
			if (method == null)
				return string.Empty;

			string result = string.Empty;

			if (IsTestMethod(method))
			{
				TestAttribute attr = GetTestAttribute(method);
				result = attr.TempPath;
			}

            if (SolriNex.StrUtil.IsNullOrEmpty(result))
            {
                result = System.IO.Path.GetTempPath();
            }

			return result;
		}

		public static string GetManifestPath(MethodInfo method)
		{
			if (method == null)
				return string.Empty;

			string result = string.Empty;

			if (IsTestMethod(method))
			{
				TestAttribute attr = GetTestAttribute(method);
				result = attr.ManifestPath;
			}
			return result;
		}

		/// <summary>
		/// A method counts as a test exactly when GetTestAttribute finds one, including through
		/// inheritance.
		/// </summary>
		public static bool IsTestMethod(MethodInfo method)
		{
			if (method == null)
				return false;
			else
				return GetTestAttribute(method) != null;
		}

		public static bool IsSetUpMethod(MethodInfo method)
		{
			if (method == null)
				return false;
			else
				return GetSetUpAttribute(method) != null;
		}

		public static bool IsTearDownMethod(MethodInfo method)
		{
			if (method == null)
				return false;
			else
				return GetTearDownAttribute(method) != null;
		}
		#endregion

		#region Public Methods
		public string[] GetExpectedExceptions()
		{
			return GetExpectedExceptions(Method);
		}

		/// <summary>
		/// Instance counterpart that uses the attribute cached at construction; a test without one
		/// gives an empty string.
		/// </summary>
		public string GetTestFileName()
		{
			string result = "";
			if (_TestAttribute != null)
				result = _TestAttribute.TestFile;

			return result;
		}

		/// <summary>
		/// Applies the same fallback as the static GetTempPath: a null or empty path becomes the
		/// system temp folder.
		/// </summary>
		public string GetTempPath()
		{
			string result = "";
			if (_TestAttribute != null)
				result = _TestAttribute.TempPath;

			if (result == null || result == "")
				result = System.IO.Path.GetTempPath();

			return result;
		}

		public string GetManifestPath()
		{
			string result = "";
			if (_TestAttribute != null)
				result = _TestAttribute.ManifestPath;

			return result;
		}
		#endregion

		#region Properties
		/// <summary>
		/// A test can run unless it is ignored or carries a VersionSpecificAttribute whose IsValid
		/// returns false. Without that attribute, only Ignore matters.
		/// </summary>
		public bool CanBeRun
		{
			get
			{
				if (Ignored)
					return false;

				if ((_VersionSpecificAttribute != null) && (!_VersionSpecificAttribute.IsValid()))
					return false;

				return true;
			}
		}

		public string Description
		{
			get { return _Description; }
		}

		public MethodInfo Method
		{
			get { return _Method; }
		}

		/// <summary>
		/// Not cached: every read goes through GetTestName, and log lookups and searches by name
		/// depend on it.
		/// </summary>
		public string Name
		{
			get { return GetTestName(_Method); }
		}

		public TestProviderBase Provider
		{
			get { return _Provider; }
		}

		/// <summary>
		/// Taken from the provider, so all tests of one provider share the same target object.
		/// </summary>
		public object Target
		{
			get
			{
				return _Provider.Target;
			}
		}

		public bool Ignored
		{
			get { return _IgnoreAttribute != null; }
		}

		public string IgnoreReason
		{
			get
			{
				if (_IgnoreAttribute != null)
					return _IgnoreAttribute.Reason;
				else
					return string.Empty;
			}
		}

		public string TestFilePath
		{
			get
			{
				return _TestFilePath;
			}
			set
			{
				if (_TestFilePath == value)
					return;
				_TestFilePath = value;
			}
		}
		/// <summary>
		/// True when the Test attribute names a test file, as read through GetTestFileName.
		/// </summary>
		public bool UsesTestFile
		{
			get
			{
				string path = GetTestFileName();
				return !SolriNex.StrUtil.IsNullOrEmpty(path);
			}
		}

		/// <summary>
		/// Looks up the provider's logs by Name, the same key that Initialize clears.
		/// </summary>
		public string Log
		{
			get { return _Provider.TestLogs[Name]; }
		}

		public TestState State
		{
			get { return _State; }
			set { _State = value; }
		}
		#endregion
	}
}
