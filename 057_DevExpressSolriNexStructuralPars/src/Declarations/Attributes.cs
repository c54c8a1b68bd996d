using System;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	public interface IAttributeSectionElement : IElement, IHasAttributes
	{
		bool HasTargetNode { get; }
	}

	/// <summary>
	/// An attribute: its name, its qualifier and its arguments (the detail nodes). Its target is
	/// the declaration it is written on.
	/// </summary>
	[Serializable]
	public class Attribute : SupportElement, IAttributeElement
	{
		Expression _Qualifier;

		public Attribute()
		{
		}
		public Attribute(string name)
		{
			_Name = name;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Attribute attribute = source as Attribute;
			if (attribute == null || attribute._Qualifier == null)
				return;
			int index = attribute.DetailNodes.IndexOf(attribute._Qualifier);
			_Qualifier = index >= 0 && index < DetailNodeCount ? DetailNodes[index] as Expression : attribute._Qualifier.Clone(options) as Expression;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Attribute result = new Attribute();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Attribute; }
		}
		public override int GetImageIndex()
		{
			return 71;
		}
		/// <summary>
		/// The arguments: the detail nodes that are expressions, the qualifier left out; one added to
		/// the collection becomes a detail node.
		/// </summary>
		public ExpressionCollection Arguments
		{
			get
			{
				ExpressionCollection result = new ExpressionCollection(this);
				for (int i = 0; i < DetailNodeCount; i++)
				{
					Expression argument = DetailNodes[i] as Expression;
					if (argument != null && argument != _Qualifier)
						result.Add(argument);
				}
				return result;
			}
		}
		public int ArgumentCount
		{
			get { return Arguments.Count; }
		}
		public void AddArgument(Expression argument)
		{
			AddDetailNode(argument);
		}
		public Expression Qualifier
		{
			get { return _Qualifier; }
			set
			{
				if (_Qualifier != null)
					RemoveDetailNode(_Qualifier);
				_Qualifier = value;
				if (value != null)
					InsertDetailNode(0, value);
			}
		}
		public bool HasTargetNode
		{
			get { return TargetNode != null; }
		}
		/// <summary>
		/// The declaration of the attribute's class (Name or NameAttribute), as the registered
		/// resolver finds it from the attribute's place; null while no resolver is registered.
		/// </summary>
		public override IElement GetDeclaration()
		{
			if (!ParserServices.HasSourceTreeResolver || String.IsNullOrEmpty(Name))
				return null;
			IElement result = ResolveType(Name.EndsWith("Attribute") ? Name : Name + "Attribute");
			return result != null ? result : ResolveType(Name);
		}
		public override IElement GetDeclaration(bool restore)
		{
			return GetDeclaration();
		}
		IElement ResolveType(string name)
		{
			TypeReferenceExpression type = new TypeReferenceExpression(name, NameRange);
			type.SetParent(this);
			return ParserServices.SourceTreeResolver.Resolve(type);
		}
		public override string ToString()
		{
			StringBuilder result = new StringBuilder(Name);
			ExpressionCollection arguments = Arguments;
			if (arguments.Count == 0)
				return result.ToString();
			result.Append('(');
			for (int i = 0; i < arguments.Count; i++)
			{
				if (i > 0)
					result.Append(", ");
				result.Append(arguments[i].ToString());
			}
			result.Append(')');
			return result.ToString();
		}
		IExpressionCollection IAttributeElement.Arguments
		{
			get { return Arguments; }
		}
		IExpression IAttributeElement.Qualifier
		{
			get { return _Qualifier; }
		}
	}

	/// <summary>
	/// An attribute section: [A, B] or &lt;A, B&gt;. Its attributes are its nodes.
	/// </summary>
	[Serializable]
	public class AttributeSection : SupportElement, IAttributeSectionElement
	{
		public AttributeSection()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AttributeSection result = new AttributeSection();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AttributeSection; }
		}
		public override int GetImageIndex()
		{
			return 71;
		}
		/// <summary>
		/// The attributes of the section.
		/// </summary>
		public NodeList AttributeCollection
		{
			get
			{
				PrepareNodeList();
				return Nodes;
			}
		}
		public bool HasTargetNode
		{
			get { return TargetNode != null; }
		}
		IAttributeElementCollection IHasAttributes.Attributes
		{
			get
			{
				LiteAttributeElementCollection result = new LiteAttributeElementCollection();
				result.AddRange(Nodes);
				return result;
			}
		}
	}
}
