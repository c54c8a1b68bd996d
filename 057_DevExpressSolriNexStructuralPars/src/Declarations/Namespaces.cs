using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A namespace declaration. Its types, nested namespaces and using directives are its nodes.
	/// </summary>
	[Serializable]
	public class Namespace : DelimiterCapableBlock, INamespaceElement
	{
		public Namespace()
		{
		}
		public Namespace(string name)
		{
			_Name = name;
		}
		/// <summary>
		/// A namespace of the given document, which it answers for when no file holds it.
		/// </summary>
		public Namespace(IDocument document)
		{
			_Document = document;
		}
		[NonSerialized]
		IDocument _Document;
		public override IDocument Document
		{
			get { return _Document != null ? _Document : base.Document; }
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Namespace result = new Namespace();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Namespace; }
		}
		public override int GetImageIndex()
		{
			return 32;
		}
		/// <summary>
		/// The name with the names of the enclosing namespaces: A.B.C.
		/// </summary>
		public string FullName
		{
			get
			{
				Namespace parent = GetParent(LanguageElementType.Namespace) as Namespace;
				if (parent == null || parent == this)
					return Name;
				return parent.FullName + "." + Name;
			}
		}
		/// <summary>
		/// The namespaces declared directly in this one.
		/// </summary>
		public INamespaceElementCollection Namespaces
		{
			get
			{
				LiteNamespaceElementCollection result = new LiteNamespaceElementCollection();
				for (int i = 0; i < NodeCount; i++)
					if (Nodes[i] is Namespace)
						result.Add(Nodes[i]);
				return result;
			}
		}
		/// <summary>
		/// The types declared directly in this namespace.
		/// </summary>
		public ITypeElementCollection Types
		{
			get
			{
				LiteTypeElementCollection result = new LiteTypeElementCollection();
				for (int i = 0; i < NodeCount; i++)
					if (Nodes[i] is ITypeElement)
						result.Add(Nodes[i]);
				return result;
			}
		}
		public override string ToString()
		{
			return FullName;
		}
		#region Parsing
		/// <summary>
		/// Reads the namespace's head: its name before the base starts it, its block start after.
		/// </summary>
		public override void Parse(ParseData data)
		{
			BeforeBaseParse(data);
			base.Parse(data);
			AfterBaseParse(data);
		}
		/// <summary>
		/// Takes the keyword and reads the qualified name.
		/// </summary>
		protected virtual void BeforeBaseParse(ParseData data)
		{
			if (data == null || data.TokenCount == 0)
				return;
			SetStart(data.Dequeue().Range.Start);
			_Name = data.ReadQualifiedIdentifier(this);
		}
		/// <summary>
		/// A brace opens the body, into which the types read next go.
		/// </summary>
		protected virtual void AfterBaseParse(ParseData data)
		{
			if (data == null || !data.Queue.HasUnparentedCurlyBraceOpen)
				return;
			while (data.TokenCount > 0 && data.CurrentToken.Value != "{")
				data.Dequeue();
			Token brace = data.Dequeue();
			SetBlockType(DelimiterBlockType.Curly);
			SetBlockStart(brace.Range);
			MarkEndPosition(data, brace);
			data.SetContext(this);
		}
		#endregion
	}

	/// <summary>
	/// A using (C#) or Imports (VB) directive: the namespace it imports, or an alias for a
	/// namespace or type. The expressions it refers to are detail nodes.
	/// </summary>
	[Serializable]
	public class NamespaceReference : CodeElement, INamespaceReference
	{
		string _AliasName;
		SourceRange _AliasNameRange;
		bool _IsAlias;

		public NamespaceReference()
		{
		}
		public NamespaceReference(string name)
		{
			_Name = name;
		}
		/// <summary>
		/// An alias: aliasName stands for name.
		/// </summary>
		public NamespaceReference(string aliasName, string name)
			: this(name)
		{
			_AliasName = aliasName;
			_IsAlias = !String.IsNullOrEmpty(aliasName);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			NamespaceReference reference = source as NamespaceReference;
			if (reference == null)
				return;
			_AliasName = reference._AliasName;
			_AliasNameRange = reference._AliasNameRange;
			_IsAlias = reference._IsAlias;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			NamespaceReference result = new NamespaceReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.NamespaceReference; }
		}
		/// <summary>
		/// The alias the directive declares, or null.
		/// </summary>
		public string AliasName
		{
			get { return _AliasName; }
			set { _AliasName = value; }
		}
		public SourceRange AliasNameRange
		{
			get { return _AliasNameRange; }
			set { _AliasNameRange = value; }
		}
		public bool IsAlias
		{
			get { return _IsAlias; }
			set { _IsAlias = value; }
		}
		/// <summary>
		/// The expression of the imported name: the first detail node.
		/// </summary>
		public Expression NameExpression
		{
			get { return DetailNodeCount == 0 ? null : DetailNodes[0] as Expression; }
		}
		/// <summary>
		/// The expression the directive refers to: for an alias, what it stands for (the last
		/// detail node).
		/// </summary>
		public Expression Expression
		{
			get { return DetailNodeCount == 0 ? null : DetailNodes[DetailNodeCount - 1] as Expression; }
		}
		IExpression INamespaceReference.NameExpression
		{
			get { return NameExpression; }
		}
		IExpression INamespaceReference.Expression
		{
			get { return Expression; }
		}
		/// <summary>
		/// The range to cut to delete the directive: the whole lines it takes.
		/// </summary>
		public SourceRange GetCutRange()
		{
			SourceRange range = Range;
			if (range.IsEmpty)
				return range;
			return new SourceRange(range.Start.Line, 1, range.End.Line + 1, 1);
		}
		public override string ToString()
		{
			return _IsAlias ? _AliasName + " = " + _Name : _Name;
		}
	}

	/// <summary>
	/// An extern alias directive: extern alias Name;
	/// </summary>
	[Serializable]
	public class ExternAlias : CodeElement, IExternAlias
	{
		public ExternAlias()
		{
		}
		public ExternAlias(string name)
		{
			_Name = name;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ExternAlias result = new ExternAlias();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ExternAlias; }
		}
		public override int GetImageIndex()
		{
			return 53;
		}
	}

	public interface IExternAlias : IElement
	{
	}

	/// <summary>
	/// An alias declaration: a name that stands for a namespace or a type.
	/// </summary>
	public interface IAliasDeclaration : IElement
	{
		string AliasName { get; }
		IExpression Expression { get; }
	}

	/// <summary>
	/// The namespace declarations of one name, from the files that declare it.
	/// </summary>
	[Serializable]
	public class NamespaceCollection : CollectionBase
	{
		string _Name;

		public NamespaceCollection()
		{
		}
		public NamespaceCollection(string name)
		{
			_Name = name;
		}
		public string Name
		{
			get { return _Name; }
		}
		public void Add(Namespace element)
		{
			List.Add(element);
		}
		public bool Contains(Namespace element)
		{
			return List.Contains(element);
		}
		public Namespace this[int index]
		{
			get { return (Namespace)List[index]; }
		}
	}
}
