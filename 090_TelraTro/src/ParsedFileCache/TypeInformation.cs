using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace TelraTro.ParsedFileCache
{
	/// <summary>
	/// A type that a file declares (a class, struct, union, enum or typedef), so the parser
	/// reads a later use of the name as a type: its name, the scope it is declared in and whether
	/// it is declared inside a method, where it is seen there only.
	/// </summary>
	public class TypeInformation
	{
		string _FullName;
		string _Qualifier;
		LanguageElement _Context;
		bool _DeclaredInsideMethod;

		public TypeInformation()
		{
		}
		public TypeInformation(string fullName, string qualifier, LanguageElement context, bool declaredInsideMethod)
		{
			_FullName = fullName;
			_Qualifier = qualifier;
			_Context = context;
			_DeclaredInsideMethod = declaredInsideMethod;
		}
		public string FullName
		{
			get { return _FullName; }
			set { _FullName = value; }
		}
		public string Qualifier
		{
			get { return _Qualifier; }
			set { _Qualifier = value; }
		}
		public LanguageElement Context
		{
			get { return _Context; }
			set { _Context = value; }
		}
		public bool DeclaredInsideMethod
		{
			get { return _DeclaredInsideMethod; }
			set { _DeclaredInsideMethod = value; }
		}
	}

	/// <summary>
	/// The type names a file or compile unit declares: those at namespace or class scope
	/// (GlobalTypes) and those declared inside methods (LocalTypes), each by its name.
	/// </summary>
	public class TypeInformationStorage
	{
		readonly Hashtable _GlobalTypes = new Hashtable();
		readonly Hashtable _LocalTypes = new Hashtable();

		public void AddType(TypeInformation info)
		{
			if (info == null || info.FullName == null || info.FullName.Length == 0)
				return;
			if (info.DeclaredInsideMethod)
				_LocalTypes[info.FullName] = info;
			else
				_GlobalTypes[info.FullName] = info;
		}
		/// <summary>
		/// The type declared under name that is seen from currentContext: a local type only inside
		/// the method it is declared in.
		/// </summary>
		public TypeInformation GetType(string name, LanguageElement currentContext, string qualifier)
		{
			if (name == null)
				return null;
			TypeInformation local = _LocalTypes[name] as TypeInformation;
			if (local != null && (local.Context == null || IsInside(currentContext, local.Context)))
				return local;
			return _GlobalTypes[name] as TypeInformation;
		}
		static bool IsInside(LanguageElement element, LanguageElement scope)
		{
			for (LanguageElement e = element; e != null; e = e.Parent)
				if (e == scope)
					return true;
			return false;
		}
		public void Clear()
		{
			_GlobalTypes.Clear();
			_LocalTypes.Clear();
		}
		public Hashtable GlobalTypes
		{
			get { return _GlobalTypes; }
		}
		public Hashtable LocalTypes
		{
			get { return _LocalTypes; }
		}
	}
}
