using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A type declaration: class, struct, interface, module, enumeration. Its members are its
	/// nodes; its ancestors are the primary ancestor (the base class) and the secondary ones (the
	/// interfaces it implements).
	/// </summary>
	[Serializable]
	public partial class TypeDeclaration : AccessSpecifiedElement, ITypeElement
	{
		protected string _AncestorName = String.Empty;
		protected StringCollection _Implements;
		TypeReferenceExpression _PrimaryAncestorType;
		TypeReferenceExpressionCollection _SecondaryAncestorTypes;

		protected TypeDeclaration()
		{
		}
		public TypeDeclaration(string name)
		{
			_Name = name;
		}
		/// <summary>
		/// A type declaration of no particular kind (an anonymous type); the kinds override it.
		/// </summary>
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeDeclaration; }
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TypeDeclaration type = source as TypeDeclaration;
			if (type == null)
				return;
			_AncestorName = type._AncestorName;
			if (type._Implements != null)
			{
				_Implements = new StringCollection();
				foreach (string name in type._Implements)
					_Implements.Add(name);
			}
			_PrimaryAncestorType = CloneDetail(type, type._PrimaryAncestorType, options) as TypeReferenceExpression;
			_SecondaryAncestorTypes = null;
			if (type._SecondaryAncestorTypes != null)
				foreach (TypeReferenceExpression ancestor in type._SecondaryAncestorTypes)
					SecondaryAncestorTypes.Add((TypeReferenceExpression)CloneDetail(type, ancestor, options));
		}
		#region Parsing
		/// <summary>
		/// Reads the type's head from its statement's tokens: attributes, modifiers, the keyword,
		/// the name, type parameters and, after a colon, the ancestors; a brace opens its body,
		/// into which the members read next go.
		/// </summary>
		public override void Parse(ParseData data)
		{
			base.Parse(data);
			ReadAttributes(data);
			ReadAccessSpecifiers(data);
			data.Dequeue();
			ReadNameAndRange(data, out _Name, out _NameRange);
			ParseGenericModifier(data);
			if (data.CurrentToken != null && data.CurrentToken.Value == ":")
			{
				data.Dequeue();
				ReadImplements(data);
			}
			if (!data.Queue.HasUnparentedCurlyBraceOpen)
			{
				SetEndPosition(data);
				return;
			}
			while (data.TokenCount > 0 && data.CurrentToken.Value != "{")
				data.Dequeue();
			Token brace = data.Dequeue();
			SetBlockType(DelimiterBlockType.Curly);
			SetBlockStart(brace.Range);
			MarkEndPosition(data, brace);
			data.SetContext(this);
		}
		/// <summary>
		/// Reads the ancestors listed after the colon: the names the language's element parser
		/// reads all stand for implemented types.
		/// </summary>
		protected virtual void ReadImplements(ParseData data)
		{
			ElementParserBase parser = data.Parser == null ? null : data.Parser.ElementParser;
			if (parser != null)
				_Implements = parser.ReadImplements(data, this);
		}
		#endregion

		#region Ancestors
		/// <summary>
		/// The base class as written, or null.
		/// </summary>
		public TypeReferenceExpression PrimaryAncestorType
		{
			get { return _PrimaryAncestorType; }
			set
			{
				if (_PrimaryAncestorType != null)
					RemoveDetailNode(_PrimaryAncestorType);
				_PrimaryAncestorType = value;
				if (value != null)
				{
					AddDetailNode(value);
					_AncestorName = value.ToString();
				}
			}
		}
		/// <summary>
		/// The implemented interfaces as written.
		/// </summary>
		public TypeReferenceExpressionCollection SecondaryAncestorTypes
		{
			get
			{
				if (_SecondaryAncestorTypes == null)
					_SecondaryAncestorTypes = new TypeReferenceExpressionCollection();
				return _SecondaryAncestorTypes;
			}
			set
			{
				if (_SecondaryAncestorTypes != null)
					foreach (TypeReferenceExpression ancestor in _SecondaryAncestorTypes)
						RemoveDetailNode(ancestor);
				_SecondaryAncestorTypes = null;
				if (value != null)
					foreach (TypeReferenceExpression ancestor in value)
						AddSecondaryAncestorType(ancestor);
			}
		}
		public void AddSecondaryAncestorType(TypeReferenceExpression ancestor)
		{
			if (ancestor == null)
				return;
			SecondaryAncestorTypes.Add(ancestor);
			AddDetailNode(ancestor);
		}
		/// <summary>
		/// The name of the base type as written.
		/// </summary>
		public string AncestorName
		{
			get { return _AncestorName; }
			set { _AncestorName = value == null ? String.Empty : value; }
		}
		/// <summary>
		/// The names of the implemented interfaces as written.
		/// </summary>
		public StringCollection Implements
		{
			get
			{
				if (_Implements == null)
					_Implements = new StringCollection();
				return _Implements;
			}
		}
		#endregion

		#region Members
		IEnumerable<T> NodesOf<T>() where T : LanguageElement
		{
			for (int i = 0; i < NodeCount; i++)
			{
				T node = Nodes[i] as T;
				if (node != null)
					yield return node;
			}
		}
		/// <summary>
		/// The members the type declares: methods, properties, events, fields (its callers take each as a Member).
		/// </summary>
		public IEnumerable AllMembers
		{
			get { return NodesOf<Member>(); }
		}
		public IEnumerable AllMethods
		{
			get { return NodesOf<Method>(); }
		}
		public IEnumerable AllProperties
		{
			get { return NodesOf<Property>(); }
		}
		public IEnumerable AllEvents
		{
			get { return NodesOf<Event>(); }
		}
		/// <summary>
		/// The fields, constants left out.
		/// </summary>
		public IEnumerable AllFields
		{
			get
			{
				foreach (Variable variable in NodesOf<Variable>())
					if (!(variable is Const))
						yield return variable;
			}
		}
		public IEnumerable AllConstants
		{
			get { return NodesOf<Const>(); }
		}
		public LanguageElement FirstNode
		{
			get { return NodeCount == 0 ? null : Nodes[0] as LanguageElement; }
		}
		#endregion

		#region Names
		/// <summary>
		/// The namespace-qualified name, with the names of the enclosing types.
		/// </summary>
		public string FullName
		{
			get { return GetFullName(); }
		}
		public bool IsNestedType
		{
			get { return GetParentTypeDeclaration() != null; }
		}
		#endregion

		#region Ancestry
		/// <summary>
		/// True when one of the type's ancestors (followed through their declarations that can be
		/// found) has the full name.
		/// </summary>
		bool HasAncestor(string fullName, Hashtable visited)
		{
			if (visited.Contains(this))
				return false;
			visited[this] = this;
			foreach (string ancestorName in AncestorNames)
			{
				if (NamesMatch(ancestorName, fullName))
					return true;
				TypeDeclaration ancestor = FindTypeDeclaration(ancestorName);
				if (ancestor != null && ancestor.HasAncestor(fullName, visited))
					return true;
			}
			return false;
		}
		/// <summary>
		/// True when the names are the same, or one is the other qualified by namespaces.
		/// </summary>
		static bool NamesMatch(string name, string fullName)
		{
			if (String.IsNullOrEmpty(name) || String.IsNullOrEmpty(fullName))
				return false;
			if (name == fullName)
				return true;
			return fullName.EndsWith("." + name) || name.EndsWith("." + fullName);
		}
		IEnumerable<string> AncestorNames
		{
			get
			{
				if (_PrimaryAncestorType != null)
					yield return _PrimaryAncestorType.ToString();
				else if (!String.IsNullOrEmpty(_AncestorName))
					yield return _AncestorName;
				if (_SecondaryAncestorTypes != null && _SecondaryAncestorTypes.Count > 0)
				{
					foreach (TypeReferenceExpression ancestor in _SecondaryAncestorTypes)
						yield return ancestor.ToString();
				}
				else if (_Implements != null)
				{
					foreach (string name in _Implements)
						yield return name;
				}
			}
		}
		/// <summary>
		/// The project (or, outside a project, the file) whose types are searched for ancestors and
		/// descendants.
		/// </summary>
		LanguageElement SearchRoot
		{
			get
			{
				LanguageElement root = FileNode;
				for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
					if (parent.ElementType == LanguageElementType.ProjectElement)
						root = parent;
				return root;
			}
		}
		/// <summary>
		/// The declaration of the type of that name in the project (or file) that holds this type.
		/// </summary>
		TypeDeclaration FindTypeDeclaration(string name)
		{
			LanguageElement root = SearchRoot;
			if (root == null || String.IsNullOrEmpty(name))
				return null;
			string shortName = LastPart(name);
			foreach (LanguageElement element in root)
			{
				TypeDeclaration type = element as TypeDeclaration;
				if (type != null && type != this && type.Name == shortName && NamesMatch(type.FullName, name))
					return type;
			}
			return null;
		}
		static string LastPart(string name)
		{
			int index = name.LastIndexOf('.');
			return index < 0 ? name : name.Substring(index + 1);
		}
		static string TypeName(Type type)
		{
			return type == null ? null : type.FullName.Replace('+', '.');
		}
		#endregion

		#region Location
		/// <summary>
		/// The full name of the namespace that holds the type, with the project's root namespace.
		/// </summary>
		public string RootNamespaceLocation
		{
			get
			{
				Namespace parentNamespace = GetNamespace();
				string location = parentNamespace == null ? String.Empty : parentNamespace.FullName;
				IProjectElement project = ((IElement)this).Project;
				if (project == null || !project.HasRootNamespace)
					return location;
				return location.Length == 0 ? project.RootNamespace : project.RootNamespace + "." + location;
			}
		}
		#endregion
	}
}
