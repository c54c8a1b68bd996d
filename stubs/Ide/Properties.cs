// IDE stand-in (stubs/Ide): the properties of a project item, as the IDE's automation model gives them by name.
// A file of the project holds its build action (Compile for a code file, Content for any other), its path, its custom
// tool and the namespace that tool is given (none: the project's root namespace).
namespace IdeStandIn {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using EnvDTE;

	public class PropertiesObject : Properties {
		DteObject _Dte;
		object _Parent;
		List<PropertyObject> _Items = new List<PropertyObject>();
		public PropertiesObject(DteObject dte, object parent) {
			_Dte = dte;
			_Parent = parent;
		}
		internal void Add(string name, object value) { _Items.Add(new PropertyObject(this, name, value)); }
		/// <summary>Finds a property by its name or its index (from 1), as the IDE does; an unknown one throws.</summary>
		public Property Item(object index) {
			if (index is int)
				return _Items[(int)index - 1];
			foreach (PropertyObject property in _Items)
				if (String.Equals(property.Name, index as string, StringComparison.OrdinalIgnoreCase))
					return property;
			throw new ArgumentException("No property " + index);
		}
		public IEnumerator GetEnumerator() { return _Items.GetEnumerator(); }
		public object Application { get { return _Dte; } }
		public object Parent { get { return _Parent; } }
		public int Count { get { return _Items.Count; } }
		public DTE DTE { get { return _Dte; } }

		/// <summary>The properties of a project's file: its build action after its kind.</summary>
		internal static PropertiesObject ForFile(DteObject dte, object item, string path) {
			PropertiesObject result = new PropertiesObject(dte, item);
			string extension = Path.GetExtension(path).ToLowerInvariant();
			bool code = extension == ".cs" || extension == ".vb";
			result.Add("BuildAction", (int)(code ? VSLangProj.prjBuildAction.prjBuildActionCompile : VSLangProj.prjBuildAction.prjBuildActionContent));
			result.Add("FullPath", path);
			result.Add("CustomTool", item is ProjectItemObject ? ((ProjectItemObject)item).CustomTool : String.Empty);
			result.Add("CustomToolNamespace", String.Empty);
			return result;
		}
	}

	public class PropertyObject : Property {
		PropertiesObject _Collection;
		string _Name;
		object _Value;
		public PropertyObject(PropertiesObject collection, string name, object value) {
			_Collection = collection;
			_Name = name;
			_Value = value;
		}
		public object Value { get { return _Value; } set { _Value = value; } }
		public void let_Value(object lppvReturn) { _Value = lppvReturn; }
		public object get_IndexedValue(object Index1, object Index2 = null, object Index3 = null, object Index4 = null) { throw new NotSupportedException(); }
		public void set_IndexedValue(object Index1, object Index2, object Index3, object Index4, object Val) { throw new NotSupportedException(); }
		public short NumIndices { get { return 0; } }
		public object Application { get { return _Collection.Application; } }
		public Properties Parent { get { return _Collection; } }
		public string Name { get { return _Name; } }
		public Properties Collection { get { return _Collection; } }
		public object Object { get { return _Value; } set { _Value = value; } }
		public DTE DTE { get { return _Collection.DTE; } }
	}
}
