/*
 * Test support code that reads file and solution attributes from test methods by reflection, maps
 * embedded resource names to relative file paths, and extracts those resources into the temp
 * folder or deletes them again. A test's setup calls a Prepare or Extract method, and its cleanup
 * calls the matching Delete or CleanUp method, which must build the same path. The second
 * namespace keeps static attribute tables: one-entry memos for the last reflected type and method,
 * and per-source-file tables of resolved attribute declarations. The event argument classes use
 * those tables through a resolver to find attributes on parsed source elements and to read their
 * string arguments.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Every member is static, so the class acts only as a namespace for helpers.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class TestUtils
	{
		/// <summary>
		/// The private constructor keeps the class from being instantiated.
		/// </summary>
		private TestUtils() { }

		public static string GetFirstTestFilePath(MethodBase test)
		{
			return GetTestFilePath(test, 0);
		}
		
		/// <summary>
		/// Returns an empty string for a null method or an index past the last attribute; index
		/// must not be negative, or the ArrayList indexer throws.
		/// </summary>
		public static string GetTestFilePath(MethodBase test, int index)
		{
			if (test == null)
				return string.Empty;
			ArrayList attributes = GetTestFilesList(test);
			if (index >= attributes.Count)
				return string.Empty;
			return ((TestFile)attributes[index]).FilePath;
		}

		public static ArrayList GetTestFilesList(MethodBase method)
		{
			ArrayList filesList = new ArrayList();
			if (method == null)
				return filesList;
			// Inherited attributes are not read (inherit is false), so only attributes placed
			// directly on this method count, in the order reflection returns them.
			object[] customAttributes = method.GetCustomAttributes(typeof(TestFileAttribute), false);
			for (int i = 0; i < customAttributes.Length; i++)
			{
				if (customAttributes[i] is TestFileAttribute)
				{
					filesList.Add(TestFile.FromAttribute((TestFileAttribute)customAttributes[i]));
				}
			}
			return filesList;
		}

		public static TestFile[] GetTestFiles(Type type)
		{
			if (type == null)
				return new TestFile[0];
			ArrayList fileList = new ArrayList();
			// Only instance methods are scanned, public and non-public; static test methods
			// contribute no files.
			MethodInfo[] methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			for (int i = 0; i < methods.Length; i++)
				fileList.AddRange(GetTestFilesList(methods[i]));
			TestFile[] result = new TestFile[fileList.Count];
			fileList.CopyTo(result);
			return result;
		}

		/// <summary>
		/// Builds a manifest resource name from the assembly's simple name, e.g. "Asm",
		/// "Data.Files", "a.txt" gives "Asm.Data.Files.a.txt".
		/// </summary>
		public static string GetResourceFullName(Assembly assembly, string location, string name)
		{
			if (assembly == null)
				throw new ArgumentNullException("Assembly is null.");
			if (location == null || location.Length == 0)
				throw new ArgumentNullException("Location is empty.");
			if (name == null || name.Length == 0)
				throw new ArgumentNullException("Name is empty.");
			AssemblyName assemblyName = assembly.GetName();
			return string.Format("{0}.{1}.{2}", assemblyName.Name, location, name);
		}

		public static string GetResourceFullName(Assembly assembly, string location)
		{
			if (assembly == null)
				throw new ArgumentNullException("Assembly is null.");
			if (location == null || location.Length == 0)
				throw new ArgumentNullException("Location is empty.");
			AssemblyName assemblyName = assembly.GetName();
			return string.Format("{0}.{1}", assemblyName.Name, location);
		}
		
		/// <summary>
		/// Confirms the built name exists in the manifest, with an exact case-sensitive match, and
		/// returns it; returns an empty string when the assembly has no resources or none matches.
		/// </summary>
		public static string FindResourceName(Assembly assembly, string location, string name)
		{
			if (assembly == null)
				throw new ArgumentNullException("Assembly is null.");
			if (location == null || location.Length == 0)
				throw new ArgumentNullException("Location is empty.");
			if (name == null || name.Length == 0)
				throw new ArgumentNullException("Name is empty.");
			string[] resourceNames = assembly.GetManifestResourceNames();
			if (resourceNames.Length == 0)
				return string.Empty;
			string resourceName = GetResourceFullName(assembly, location, name);
			for (int i = 0; i < resourceNames.Length; i++)
			{
				if (resourceName == resourceNames[i])
					return resourceName;
			}
			return string.Empty;
		}

		public static string GetResourcePath(string name)
		{
			return GetResourcePath(name, new string[] { });
		}

		/// <summary>
		/// Extensions must be given with their leading dot: for {".cs"} and segment "cs", the test
		/// string becomes ".cs" and matches, case-sensitively.
		/// </summary>
		public static bool IsExtension(string[] extensions, string name)
		{
			if (extensions == null || extensions.Length == 0)
				return false;
			if (name == null || name.Length == 0)
				return false;
			name = "." + name;
			StringCollection extensionList = new StringCollection();
			extensionList.AddRange(extensions);
			return extensionList.Contains(name);
		}

		/// <summary>
		/// Turns a dotted resource name into a relative path: each dot before a listed extension
		/// stays a dot, every other dot becomes a backslash. With {".cs"}, "Proj.Sub.File.cs" gives
		/// "Proj\Sub\File.cs"; with no extensions "A.B" gives "A\B". A name without dots is
		/// returned unchanged.
		/// </summary>
		public static string GetResourcePath(string name, string[] extensions)
		{
			if (name == null || name.Length == 0)
				return string.Empty;
			if (name.IndexOf(".") < 0)
				return name;
			string[] ss = name.Split('.');
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < ss.Length; i++)
			{
				if (i > 0)
				{
					if (IsExtension(extensions, ss[i]))
						sb.Append(".");
					else
						sb.Append("\\");
				}
				sb.Append(ss[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Maps each full manifest name under the location prefix to its relative path; returns
		/// null when the assembly has no resources at all, but an empty table when none matches the
		/// prefix.
		/// </summary>
		public static Hashtable GetResourceNames(Assembly assembly, string location, string[] extensions)
		{
			if (assembly == null)
				throw new ArgumentNullException("Assembly is null.");
			if (location == null || location.Length == 0)
				throw new ArgumentNullException("Location is empty.");
			string[] resourceNames = assembly.GetManifestResourceNames();
			if (resourceNames.Length == 0)
				return null;
			Hashtable list = new Hashtable();
			string prefix = GetResourceFullName(assembly, location);
			// The extra one skips the dot after the prefix: prefix "Asm.Sols" and resource
			// "Asm.Sols.P.main.cs" give key "P.main.cs", which becomes "P\main.cs".
			int start = prefix.Length + 1;
			for (int i = 0; i < resourceNames.Length; i++)
			{
				// Appending the dot keeps a sibling such as "Asm.SolsOld.x" from matching prefix
				// "Asm.Sols".
				if (resourceNames[i].StartsWith(prefix + "."))
				{
					string key = resourceNames[i].Substring(start);
					list.Add(resourceNames[i], GetResourcePath(key, extensions));
				}
			}
			return list;
		}

		public static Hashtable GetResourceNames(string location)
		{
			// This reads resources from the assembly that contains this helper code, not from the
			// caller's assembly.
			Assembly assembly = Assembly.GetExecutingAssembly();
			return GetResourceNames(assembly, location, TestSolution.DefaultExtensions);
		}

		public static void PrepareTestSolution(Assembly assembly, string location)
		{
			PrepareTestSolution(assembly, location, TestSolution.DefaultExtensions);
		}

		public static void PrepareTestSolution(Assembly assembly, string location, string[] extensions)
		{
			PrepareTestSolution(assembly, location, extensions, Path.GetTempPath());
		}

		public static void PrepareTestSolution(Assembly assembly, string location, string[] extensions,
			string tempPath)
		{
			PrepareTestSolution(assembly, location, extensions, tempPath, null);
		}

		/// <summary>
		/// Extracts each resource under location to tempPath\location-as-path\relative-path, for
		/// example temp\Asm\Sols\P\main.cs style paths built from the dotted names.
		/// </summary>
		public static void PrepareTestSolution(Assembly assembly, string location, string[] extensions,
			string tempPath, string fileName)
		{
			Assembly execAssembly = assembly;
			Hashtable extensionsHash = GetResourceNames(execAssembly, location, extensions);
			foreach (DictionaryEntry keyValue in extensionsHash)
			{
				string temp = tempPath;
				// A null tempPath falls back to the system temp folder.
				if (temp == null)
					temp = Path.GetTempPath();
				// The one-argument overload passes no extensions, so every dot in the location
				// becomes a folder separator.
				string solDir = GetResourcePath(location);
				string tempDir = Path.Combine(temp, solDir);
				string solPath = Path.Combine(tempDir, (string)keyValue.Value);
				string resourceKey = (string)keyValue.Key;
				ExtractResourceStream(execAssembly, resourceKey, solPath);
				// When fileName is given, extraction stops after the first resource whose full
				// name contains it; Hashtable order is not defined, so how many other files were
				// already extracted before that point can vary.
				if (!string.IsNullOrEmpty(fileName))
				{
					if (resourceKey.Contains(fileName))
						break;
				}
			}
		}

		/// <summary>
		/// testMethod must not be null here; only the first attribute found (inherited ones
		/// included) is used. The cast works because GetCustomAttributes with a type argument
		/// returns an array of that attribute type.
		/// </summary>
		public static TestSolution GetTestSolution(MethodBase testMethod)
		{
			TestSolutionAttribute[] attributes =
				(TestSolutionAttribute[])testMethod.GetCustomAttributes(typeof(TestSolutionAttribute), true);
			if (attributes.Length == 0)
				return null;
			TestSolutionAttribute attribute = attributes[0];
			return TestSolution.FromAttribute(attribute);
		}

		public static string PrepareTestSolution(MethodBase testMethod)
		{
			if (testMethod == null)
				return string.Empty;
			TestSolution testSolution = GetTestSolution(testMethod);
			if (testSolution == null)
				return string.Empty;
			// Resources come from the assembly of the type the method was obtained through, and
			// the returned path is the solution's FilePath after SetUp.
			Assembly assembly = testMethod.ReflectedType.Assembly;
			testSolution.SetUp(assembly);
			return testSolution.FilePath;
		}

		public static void CleanUpTestSolution(MethodBase testMethod)
		{
			if (testMethod == null)
				return;
			TestSolution testSolution = GetTestSolution(testMethod);
			if (testSolution == null)
				return;
			testSolution.TearDown();
		}

		public static void DeleteTestSolution(string folderPath)
		{
			if (!Directory.Exists(folderPath))
				return;
			// Any failure during the recursive delete, such as a locked file, is ignored so
			// cleanup never throws.
			try { Directory.Delete(folderPath, true); }
			catch { }
		}
		
		/// <summary>
		/// Copies the resource stream to the file in 1024-byte chunks until Read returns zero,
		/// creating the target folder first; FileMode.Create overwrites an existing file.
		/// </summary>
		public static void ExtractResourceStream(Assembly assembly, string name, string path)
		{
			using (Stream resStream = assembly.GetManifestResourceStream(name))
			{
				string dirPath = Path.GetDirectoryName(path);
				if (!Directory.Exists(dirPath))
					Directory.CreateDirectory(dirPath);
				using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
				{
					int count = 0;
					byte[] buffer = new byte[1024];
					do
					{
						count = resStream.Read(buffer, 0, buffer.Length);
						if (count < 0)
							break;
						fileStream.Write(buffer, 0, count);
					} while (count > 0);
				}
			}
		}

		/// <summary>
		/// Unlike solution extraction, a single file goes straight into the temp folder under its
		/// bare name, ignoring the location path; DeleteTestFile relies on this same path.
		/// </summary>
		public static void PrepareTestFile(Assembly assembly, string location, string name)
		{
			if (assembly == null)
				throw new ArgumentNullException("Assembly is null.");
			if (location == null || location.Length == 0)
				throw new ArgumentNullException("Location is empty.");
			if (name == null || name.Length == 0)
				throw new ArgumentNullException("Name is empty.");
			Assembly assm = assembly;
			string fullName = FindResourceName(assm, location, name);
			// FindResourceName signals a missing resource with an empty string, which is turned
			// into an exception here.
			if (fullName == string.Empty || fullName.Length == 0)
				throw new Exception(string.Format("Resource {0} is not found in {1}.", name, assembly.FullName));
			string tempPath = Path.GetTempPath();
			string path = Path.Combine(tempPath, name);
			ExtractResourceStream(assm, fullName, path);
		}

		public static void PrepareTestFiles(Assembly assembly, object fixture)
		{
			if (fixture == null)
				return;
			// Uses the fixture's runtime type, so attributes on the fixture's own instance methods
			// decide which files are extracted.
			TestFile[] files = TestUtils.GetTestFiles(fixture.GetType());
			for (int i = 0; i < files.Length; i++)
				TestUtils.PrepareTestFile(assembly, files[i].Location, files[i].FileName);
		}

		public static void DeleteTestFile(string name)
		{
			if (name == null || name.Length == 0)
				throw new ArgumentNullException("Name is empty.");
			string tempPath = Path.GetTempPath();
			string path = Path.Combine(tempPath, name);
			if (File.Exists(path))
				File.Delete(path);
		}

		public static void DeleteTestFiles(object fixture)
		{
			if (fixture == null)
				return;
			TestFile[] files = TestUtils.GetTestFiles(fixture.GetType());
			for (int i = 0; i < files.Length; i++)
				TestUtils.DeleteTestFile(files[i].FileName);
		}

		/// <summary>
		/// An empty or null server name looks the ProgID up locally; otherwise the type is resolved
		/// on the named server.
		/// </summary>
		public static Type GetTypeFromProgID(string progID, string serverName)
		{
			Type type = null;
			if (serverName == null || serverName.Length == 0)
				type = Type.GetTypeFromProgID(progID);
			else
				type = Type.GetTypeFromProgID(progID, serverName);
			return type;
		}

		public static object CreateObject(string progID, string serverName)
		{
			Type type = TestUtils.GetTypeFromProgID(progID, serverName);
			return Activator.CreateInstance(type);
		}
		
		public static object GetActiveObject(string progID)
		{
			// Fetches an already running COM object registered under the ProgID instead of
			// creating one.
			return Marshal.GetActiveObject(progID);
		}

		/// <summary>
		/// Maps the three known versions to their version strings; any other value gives an empty
		/// string.
		/// </summary>
		public static string VSVersionToString(VisualStudioVersion version)
		{
			switch (version)
			{
				case VisualStudioVersion.VS2002:
					return "7.0";
				case VisualStudioVersion.VS2003:
					return "7.1";
				case VisualStudioVersion.VS2005:
					return "8.0";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Returns one TestFile per name, all sharing the same path; an empty path or name list
		/// gives an empty array.
		/// </summary>
		public static TestFile[] GetTestProjectFiles(string path, string[] names)
		{
			if (path == null || path.Length == 0)
				return new TestFile[] { };
			if (names == null || names.Length == 0)
				return new TestFile[] { };
			TestFile[] files = new TestFile[names.Length];
			for (int i = 0; i < names.Length; i++)
				files[i] = new TestFile(path, names[i]);
			return files;
		}

		public static void ExtractTestFiles(Assembly assembly, TestFile[] files)
		{
			if (assembly == null)
				return;
			if (files == null)
				return;
			for (int i = 0; i < files.Length; i++)
				files[i].SetUp(assembly);
		}

		public static void DeleteTestFiles(TestFile[] files)
		{
			if (files == null)
				return;
			for (int i = 0; i < files.Length; i++)
				files[i].TearDown();
		}     
	}
}

namespace DevExpress.SolriNex.Core.Testing
{
	using DevExpress.SolriNex.Diagnostics.Messages;
	using DevExpress.SolriNex.StructuralParser;

	/// <summary>
	/// Three static tables: _AttributeCache maps a source file name to a table of resolved
	/// attribute declarations, while the other two hold every attribute of only the last reflected
	/// type or method, keyed by attribute type full name.
	/// </summary>
	public class AttributeCache
	{
		static Hashtable _AttributeCache = new Hashtable();
		static Hashtable _TypeAttributeCache = new Hashtable();
		static Hashtable _MethodAttributeCache = new Hashtable();

		/// <summary>
		/// Clears the table and refills it with all attributes of the provider, inherited ones
		/// included; two attributes of the same type leave only the later one stored, and the last
		/// match is returned.
		/// </summary>
		static Attribute GetAttributeAndFillCache(ICustomAttributeProvider provider, string fullName,
			Hashtable cache)
		{
			if (provider == null || string.IsNullOrEmpty(fullName) || cache == null)
				return null;
			Attribute resultAttribute = null;
			cache.Clear();
			foreach (Attribute attribute in provider.GetCustomAttributes(true))
			{
				Type attributeType = attribute.GetType();
				cache[attributeType.FullName] = attribute;
				if (attributeType.FullName == fullName)
					resultAttribute = attribute;
			}
			return resultAttribute;
		}
		
		/// <summary>
		/// A one-entry memo: repeated calls for the same type read the table, but alternating
		/// between two types refills it on every call.
		/// </summary>
		internal static Attribute GetAttribute(Type type, string fullName)
		{
			if (type == null || string.IsNullOrEmpty(fullName))
				return null;
			if (type == _LastType)
				return _TypeAttributeCache[fullName] as Attribute;
			else
			{
				_LastType = type;
				return GetAttributeAndFillCache(type, fullName, _TypeAttributeCache);
			}
		}
		static Type _LastType;

		/// <summary>
		/// Works like the type overload, with its own table and last-method slot, so type and
		/// method lookups do not evict each other.
		/// </summary>
		internal static Attribute GetAttribute(MethodInfo method, string fullName)
		{
			if (method == null || string.IsNullOrEmpty(fullName))
				return null;
			if (method == _LastMethod)
				return _MethodAttributeCache[fullName] as Attribute;
			else
			{
				_LastMethod = method;
				return GetAttributeAndFillCache(method, fullName, _MethodAttributeCache);
			}
		}
			
		static MethodInfo _LastMethod;
		
		/// <summary>
		/// The last type and method are forgotten with their tables, so the next call for either
		/// fills its table again.
		/// </summary>
		public static void ClearAttributeCache()
		{
			// The per-file declaration tables are dropped too, so every source file resolves its
			// attribute declarations again.
			_AttributeCache.Clear();
			_TypeAttributeCache.Clear();
			_MethodAttributeCache.Clear();		
			_LastType = null;
			_LastMethod = null;
		}

        /// <summary>
        /// Removes only the one file's declaration table, leaving other files and the reflection
        /// memos intact.
        /// </summary>
        public static void ClearAttributeCache(string sourceFileName)
        {
            if (_AttributeCache.ContainsKey(sourceFileName))
                _AttributeCache.Remove(sourceFileName);
        }

        /// <summary>
        /// Moves a file's table to its new name so resolved declarations survive a rename; an entry
        /// whose value is not a Hashtable is dropped rather than moved.
        /// </summary>
        public static void RenameDocument(string oldName, string newName)
        {
            if (!_AttributeCache.ContainsKey(oldName))
                return;
            Hashtable attributeHash = _AttributeCache[oldName] as Hashtable;
            _AttributeCache.Remove(oldName);
            if (attributeHash != null)
                _AttributeCache.Add(newName, attributeHash);
        }

		public static ISourceFile GetSourceFile(IElement element)
		{
			if (element == null)
				return null;
			// use only the first file
			if (element.Files == null || element.Files.Count <= 0)
				return null;
			return element.Files[0];
		}

		/// <summary>
		/// Never returns null for a non-null file: a missing or non-table entry is replaced by a
		/// new empty table that is stored under the file's full name.
		/// </summary>
		public static Hashtable GetAttributeHash(ISourceFile sourceFile)
		{
			if (sourceFile == null)
				return null;
			Hashtable attributeHash;
			string fileName = sourceFile.FullName;
			if (_AttributeCache.ContainsKey(fileName))
				attributeHash = _AttributeCache[fileName] as Hashtable;
			else
				attributeHash = null;
			if (attributeHash == null)
			{
				attributeHash = new Hashtable();
				_AttributeCache[fileName] = attributeHash;
			}
			return attributeHash;
		}

		/// <summary>
		/// Null results are stored but treated as misses, so an unresolved name is sent to the
		/// resolver again on every call; resolver must not be null when the name is not cached.
		/// </summary>
		public static ITypeElement GetAttributeDeclaration(string name, Hashtable attributeHash,
			IAttributeElement attribute, SourceTreeResolver resolver)
		{
			ITypeElement declaration;
			if ((attributeHash != null) && attributeHash.ContainsKey(name))
				declaration = attributeHash[name] as ITypeElement;
			else
				declaration = null;
			if (declaration == null)
			{
				declaration = resolver.GetDeclaration(attribute) as ITypeElement;
				if (attributeHash != null)
					attributeHash[name] = declaration;
			}
			return declaration;
		}
	}

	/// <summary>
	/// Arguments for testing events.
	/// </summary>
	public class UnitTestEventArgs : EventArgs
	{
		public UnitTestEventArgs()
		{
			_Resolver = new SourceTreeResolver();
		}

		public UnitTestEventArgs(SourceTreeResolver resolver)
		{
			_Resolver = resolver;
		}

		/// <summary>
		/// Only string concatenation with '+' is understood; for a left side "Cat" and a const
		/// field initialized to "A", the result is "CatA". Any other operator gives an empty
		/// string.
		/// </summary>
		private string GetPrimitiveStringFromBinary(IBinaryOperatorExpression binaryOperator)
		{
			if (binaryOperator == null)
				return string.Empty;
			if (binaryOperator.BinaryOperator != BinaryOperatorType.Add)
				return string.Empty;
			string left = GetPrimitiveString(binaryOperator.LeftSide, true);
			string right = GetPrimitiveString(binaryOperator.RightSide, true);
			return left + right;
		}

		/// <summary>
		/// A string literal returns its value directly; a non-string literal or any unresolvable
		/// expression gives an empty string.
		/// </summary>
		private string GetPrimitiveString(IExpression expr, bool resolve)
		{
			if (expr == null)
				return string.Empty;
			IPrimitiveExpression primExpr = expr as IPrimitiveExpression;
			if (primExpr == null || (primExpr.PrimitiveType != PrimitiveType.String))
			{
				if (!resolve)
					return string.Empty;
				IBinaryOperatorExpression binaryExpr = expr as IBinaryOperatorExpression;
				if (binaryExpr != null && binaryExpr.BinaryOperator == BinaryOperatorType.Add)
					return GetPrimitiveStringFromBinary(binaryExpr);
                // Otherwise the expression is resolved to its declaration, and only a const field
                // is followed: its second child is taken as the initializer and read recursively,
                // so a chain of const fields ends at a literal.
                IElementCollection elementColl = new SourceTreeResolver().FindDeclarationForExpression(expr);
				if (elementColl == null || elementColl.Count == 0)
					return string.Empty;
				IFieldElement field = elementColl[0] as IFieldElement;
				if ((field == null || (!field.IsConst)) || (field.Children.Count < 2))
					return string.Empty;
                return GetPrimitiveString(field.Children[1] as IExpression, resolve);
			}
			else
				return primExpr.Value as string;
		}

		/// <summary>
		/// Accepts the attribute written with or without the "Attribute" suffix, then confirms the
		/// resolved declaration's full name; for namespace "A.B" and name "Test" it must be
		/// "A.B.TestAttribute".
		/// </summary>
		private IAttributeElement GetAttribute(string namespaceName, string attributeName, IHasAttributes element, ISourceFile sourceFile)
		{
			Hashtable attributeHash = AttributeCache.GetAttributeHash(sourceFile);
			foreach (IAttributeElement attribute in element.Attributes)
			{
				if ((attribute.Name != attributeName) && (attribute.Name != attributeName + "Attribute"))
					continue;
				// The cache key is the requested attributeName, so within one source file the
				// first declaration resolved for that name is reused for later attributes with the
				// same name.
				ITypeElement attributeDeclaration = AttributeCache.GetAttributeDeclaration(
					attributeName, attributeHash, attribute, Resolver);
				if (attributeDeclaration == null)
					continue;
				string fullName = namespaceName + "." + attributeName;
				if (!fullName.EndsWith("Attribute"))
					fullName += "Attribute";
				if (attributeDeclaration.FullName != fullName)
					continue;
				return attribute;
			}
			return null;
		}

		private bool HasAttribute(ITypeElement type, string namespaceName, string attributeName)
		{
			IAttributeElement attribute = GetAttribute(namespaceName, attributeName, type);
			return attribute != null;
		}

		/// <summary>
		/// With checkAncestors set, the base-type chain is walked until an attribute is found, the
		/// chain ends, or System.Object is reached.
		/// </summary>
		public bool TypeHasAttribute(ITypeElement type, string namespaceName, string attributeName, bool checkAncestors)
		{
			bool result = HasAttribute(type, namespaceName, attributeName);
			if (result || !checkAncestors)
				return result;
			Hashtable baseTypes = new Hashtable();
			while (!result && (type != null) && (type.FullName != "System.Object"))
			{
				type = type.GetBaseType(Resolver);
				if (type == null)
					break;
				// Seeing a type twice means the base-type chain loops back on itself; the walk
				// logs the type and reports no attribute instead of looping forever.
				if (baseTypes.Contains(type))
				{
					Log.SendStackTrace("Type name: {0}. Possible parsetree corruption.", type.Name);
					return false;
				}
				baseTypes.Add(type, type);
				result = HasAttribute(type, namespaceName, attributeName);
			}
			return result;
		}

		/// <summary>
		/// Returns null for empty names or a null element; only the element's first source file
		/// supplies the declaration cache.
		/// </summary>
		public IAttributeElement GetAttribute(string namespaceName, string attributeName, IElement element)
        {
            if (string.IsNullOrEmpty(namespaceName) || string.IsNullOrEmpty(attributeName) || (element == null))
                return null;
            ISourceFile sourceFile = AttributeCache.GetSourceFile(element);
            return GetAttribute(namespaceName, attributeName, element as IHasAttributes, sourceFile);
        }

		/// <summary>
		/// The attribute's first child is read as its first argument, with const fields and '+'
		/// concatenations resolved; a missing attribute or argument gives an empty string.
		/// </summary>
		public string GetAttributeText(string namespaceName, string attributeName, IMethodElement method)
		{
			IAttributeElement attribute = GetAttribute(namespaceName, attributeName, method);
			if (attribute != null && attribute.Children != null && attribute.Children.Count > 0)
                return GetPrimitiveString(attribute.Children[0] as IExpression, true);
			return string.Empty;
		}

		/// <summary>
		/// Created on first use when the constructor received no resolver.
		/// </summary>
		public SourceTreeResolver Resolver
		{
			get
			{
				if (_Resolver == null)
					_Resolver = new SourceTreeResolver();
				return _Resolver;
			}
		}
		SourceTreeResolver _Resolver;
	}

	/// <summary>
	/// Arguments for check test method.
	/// </summary>
	public class CheckTestMethodEventArgs : UnitTestEventArgs
	{
		/// <summary>
		/// Category, Description and IsTestMethod start empty or false and are writable results;
		/// the method under check is fixed at construction.
		/// </summary>
		public CheckTestMethodEventArgs(IMethodElement method, SourceTreeResolver resolver)
			: base(resolver)
		{			
			_Method = method;
		}

		public string Category
		{
			get { return _Category; }
			set { _Category = value; }
		}
		string _Category;

		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}
		string _Description;

		public bool IsTestMethod
		{
			get { return _IsTestMethod; }
			set { _IsTestMethod = value; }
		}
		bool _IsTestMethod;

		public IMethodElement Method
		{
			get { return _Method; }
		}
		IMethodElement _Method;
	}

	/// <summary>
	/// Arguments for checking project support.
	/// </summary>
	public class IsProjectSupportedEventArgs : UnitTestEventArgs
	{
		/// <summary>
		/// Assembly references are captured only when the project is a ProjectElement; for any
		/// other project implementation ReferencesAssembly always returns false.
		/// </summary>
		public IsProjectSupportedEventArgs(IProjectElement project)
		{
			_Project = project;
			ProjectElement projectElement = _Project as ProjectElement;
			if (projectElement != null)
			{
				_AssemblyReferences = projectElement.AssemblyReferences;
			}
		}

		public bool ReferencesAssembly(string assemblyName)
		{
			if (_AssemblyReferences == null)
				return false;
			foreach (object child in _AssemblyReferences)
			{
				AssemblyReference assembly = child as AssemblyReference;
				if (assembly != null)
				{
					// The name comparison ignores case, and only items that are AssemblyReference
					// objects are checked.
					if (string.Compare(assembly.Name, assemblyName, true) == 0)
						return true;
				}
			}
			return false;
		}

		public IProjectElement Project
		{
			get { return _Project; }
		}
		IProjectElement _Project;

		NodeList _AssemblyReferences;

		public bool Supported
		{
			get { return _Supported; }
			set { _Supported = value; }
		}
		bool _Supported;
	}

	/// <summary>
	/// Arguments for check test fixture.
	/// </summary>
	public class IsTestFixtureEventArgs : UnitTestEventArgs
	{
		/// <summary>
		/// The type under check is fixed; TypeIsTestFixture starts false, and the default base
		/// constructor supplies a new resolver.
		/// </summary>
		public IsTestFixtureEventArgs(ITypeElement type)
		{
			_Type = type;
		}

		public ITypeElement Type
		{
			get { return _Type; }
		}
		ITypeElement _Type;

		public bool TypeIsTestFixture
		{
			get { return _TypeIsTestFixture; }
			set { _TypeIsTestFixture = value; }
		}
		bool _TypeIsTestFixture;
	}
}
