using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The base of every expression of the element tree. The parts of an expression (operands,
	/// arguments, conditions) are its detail nodes; a qualifier is its node.
	/// </summary>
	[Serializable]
	public abstract class Expression : CodeElement, IExpression
	{
		bool _TestValue;
		bool _HasTestValue;
		bool _IsStatement;

		protected Expression()
		{
		}

		#region Cloning
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Expression expression = source as Expression;
			if (expression == null)
				return;
			_IsStatement = expression._IsStatement;
		}
		#endregion


		#region Resolving
		/// <summary>
		/// The declaration or type this expression stands for, as the resolver finds it.
		/// </summary>
		public virtual IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.ResolveExpression(this);
		}
		/// <summary>
		/// The full name of the expression's type as the resolver finds it, empty when it finds none.
		/// </summary>
		public virtual string ExpressionTypeName
		{
			get
			{
				IElement type = Resolve(ParserServices.SourceTreeResolver);
				return type == null ? string.Empty : type.FullName;
			}
		}
		public override IElement GetDeclaration()
		{
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			return resolver == null ? null : resolver.GetDeclaration(this);
		}
		public virtual bool Is(string fullTypeName)
		{
			return Is(ParserServices.SourceTreeResolver, fullTypeName);
		}
		public virtual bool Is(ITypeElement type)
		{
			if (type == null)
				return false;
			return Is(type.FullName);
		}
		public virtual bool Is(Type type)
		{
			if (type == null)
				return false;
			return Is(type.FullName);
		}
		/// <summary>
		/// True when the type the expression resolves to is, or derives from, fullTypeName.
		/// </summary>
		public virtual bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			if (resolver == null)
				return false;
			ITypeElement type = resolver.ResolveExpression(this) as ITypeElement;
			if (type == null)
				return false;
			return type.Is(resolver, fullTypeName);
		}
		#endregion

		/// <summary>
		/// The first link of the dotted chain that ends in this expression: a of a.b.c.
		/// </summary>
		public LanguageElement GetStartElement()
		{
			return QualifiedExpressionHelper.GetStartElement(this);
		}
		/// <summary>
		/// The whole dotted chain that this expression starts or qualifies: a.b.c for its a.
		/// </summary>
		public LanguageElement GetEndElement()
		{
			return QualifiedExpressionHelper.GetEndExpression(this);
		}

		#region Rules
		/// <summary>
		/// The expression with the opposite truth value, made by the inverter of the language
		/// that holds it; the expression itself is left as it is.
		/// </summary>
		public Expression Invert()
		{
			IExpressionInverter inverter = ExpressionInverterBase.GetInverter(this);
			return inverter.Invert(this);
		}
		/// <summary>
		/// The simplified form of a copy of this expression, as the registered simplifier makes it;
		/// without one, the copy.
		/// </summary>
		public Expression Simplify()
		{
			Expression copy = (Expression)Clone();
			IExpressionSimplifier simplifier = ParserServices.ExpressionSimplifier;
			if (simplifier == null)
				return copy;
			Expression result = simplifier.Simplify(copy);
			return result == null ? copy : result;
		}
		/// <summary>
		/// The value of a constant boolean expression: a true or false literal, an inversion, a
		/// logical operation or parentheses over them. Anything else is not known to be true,
		/// unless a test value stands for it.
		/// </summary>
		public virtual bool EvaluateAsBool()
		{
			return _HasTestValue && _TestValue;
		}
		/// <summary>
		/// Lets the expression stand for value while a truth table is evaluated.
		/// </summary>
		public void SetTestValue(bool value)
		{
			_TestValue = value;
			_HasTestValue = true;
		}
		public void ClearTestValue()
		{
			_HasTestValue = false;
		}
		/// <summary>
		/// True when expression has the same kind, name, operator and parts as this one.
		/// </summary>
		public virtual bool IsIdenticalTo(Expression expression)
		{
			if (expression == null || expression.GetType() != GetType() || expression.ElementType != ElementType)
				return false;
			if (!String.Equals(Name, expression.Name, StringComparison.Ordinal))
				return false;
			return PartsAreIdentical(DetailNodes, expression.DetailNodes) && PartsAreIdentical(Nodes, expression.Nodes);
		}
		static bool PartsAreIdentical(NodeList first, NodeList second)
		{
			if (first.Count != second.Count)
				return false;
			for (int i = 0; i < first.Count; i++)
			{
				Expression left = first[i] as Expression;
				Expression right = second[i] as Expression;
				if (left == null || right == null)
				{
					if (left != null || right != null)
						return false;
					continue;
				}
				if (!left.IsIdenticalTo(right))
					return false;
			}
			return true;
		}
		#endregion

		#region Qualifier chain
		/// <summary>
		/// The position of the expression in a chain of qualified references: 1 for the first
		/// name of the chain, one more for each qualifier in front.
		/// </summary>
		public virtual int Level
		{
			get { return 1; }
		}
		/// <summary>
		/// The expression of the qualifier chain that stands at level, this one included.
		/// </summary>
		public Expression GetByLevel(int level)
		{
			for (Expression expression = this; expression != null; expression = GetQualifierOf(expression))
				if (expression.Level == level)
					return expression;
			return null;
		}
		static Expression GetQualifierOf(Expression expression)
		{
			ReferenceExpressionBase reference = expression as ReferenceExpressionBase;
			return reference == null ? null : reference.Qualifier;
		}
		#endregion

		public bool IsStatement
		{
			get { return _IsStatement; }
			set { _IsStatement = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Expression; }
		}
	}

	/// <summary>
	/// A list of expressions: arguments, initializers, dimensions. The list that an element
	/// holds its parts in keeps them among the element's detail nodes.
	/// </summary>
	[Serializable]
	public class ExpressionCollection : LanguageElementList, IExpressionCollection
	{
		readonly LanguageElement _Owner;

		public ExpressionCollection()
		{
		}
		/// <summary>
		/// A collection whose expressions are detail nodes of owner: adding or removing one adds
		/// or removes the detail node.
		/// </summary>
		internal ExpressionCollection(LanguageElement owner)
		{
			_Owner = owner;
		}
		protected override NodeList CreateInstance()
		{
			return new ExpressionCollection();
		}

		void Attach(object item)
		{
			LanguageElement element = item as LanguageElement;
			if (_Owner != null && element != null && !_Owner.DetailNodes.Contains(element))
				_Owner.AddDetailNode(element);
		}
		void Detach(object item)
		{
			LanguageElement element = item as LanguageElement;
			if (_Owner != null && element != null)
				_Owner.RemoveDetailNode(element);
		}
		public void Add(Expression expression)
		{
			Add((object)expression);
		}
		public override int Add(object value)
		{
			int index = base.Add(value);
			Attach(value);
			return index;
		}
		public override void AddRange(ICollection expressions)
		{
			InsertRange(Count, expressions);
		}
		public void Insert(int index, Expression expression)
		{
			Insert(index, (object)expression);
		}
		public override void Insert(int index, object value)
		{
			base.Insert(index, value);
			Attach(value);
		}
		public override void InsertRange(int index, ICollection expressions)
		{
			if (expressions == null)
				return;
			foreach (object expression in expressions)
				Insert(index++, expression);
		}
		public override void RemoveAt(int index)
		{
			object item = base[index];
			base.RemoveAt(index);
			Detach(item);
		}
		public override void Remove(object value)
		{
			int index = IndexOf(value);
			if (index >= 0)
				RemoveAt(index);
		}
		public override void Clear()
		{
			foreach (object item in ToArray())
				Detach(item);
			base.Clear();
		}
		public new Expression this[int index]
		{
			get { return (Expression)base[index]; }
			set
			{
				LanguageElement old = base[index];
				base[index] = value;
				if (_Owner == null)
					return;
				if (old != null && value != null && _Owner.DetailNodes.Contains(old))
					_Owner.ReplaceDetailNode(old, value);
				else
					Attach(value);
			}
		}
		/// <summary>
		/// A collection holding clones of the expressions.
		/// </summary>
		public new ExpressionCollection DeepClone(ElementCloneOptions options)
		{
			return (ExpressionCollection)base.DeepClone(options);
		}
		public new ExpressionCollection DeepClone()
		{
			return DeepClone(ElementCloneOptions.Default);
		}
		/// <summary>
		/// For the clone of owner: the clones of the expressions of items, which the clone holds
		/// already among its detail nodes.
		/// </summary>
		internal static ExpressionCollection CloneParts(LanguageElement source, LanguageElement clone, ExpressionCollection items, ElementCloneOptions options)
		{
			if (items == null)
				return null;
			ExpressionCollection result = new ExpressionCollection(clone);
			foreach (object expression in items)
				result.AddPart(ElementParts.GetClone(source, clone, expression as LanguageElement, options));
			return result;
		}
		void AddPart(object item)
		{
			base.Add(item);
		}
		/// <summary>
		/// Makes the expressions of items the owner's, in place of those of current.
		/// </summary>
		internal static ExpressionCollection Replace(LanguageElement owner, ExpressionCollection current, ExpressionCollection items)
		{
			if (current != null)
				current.Clear();
			ExpressionCollection result = new ExpressionCollection(owner);
			if (items != null)
				foreach (object expression in items)
					result.Add(expression);
			return result;
		}
		/// <summary>
		/// The expressions' text, separated by commas.
		/// </summary>
		internal static string Join(ExpressionCollection items)
		{
			if (items == null)
				return String.Empty;
			string[] texts = new string[items.Count];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = items[i] == null ? String.Empty : items[i].ToString();
			return String.Join(", ", texts);
		}

		int IExpressionCollection.IndexOf(IExpression expression)
		{
			return IndexOf(expression);
		}
		IExpression IExpressionCollection.this[int index]
		{
			get { return base[index] as IExpression; }
		}
	}

	/// <summary>
	/// Keeps the fields of an element that hold its parts (operands, conditions, arguments) in
	/// step with its nodes and detail nodes.
	/// </summary>
	internal static class ElementParts
	{
		/// <summary>
		/// The clone of part, an element that source holds: the node or detail node of clone at
		/// the place part has in source (the base class has cloned those); a part that is not in
		/// source's tree is cloned alone.
		/// </summary>
		public static LanguageElement GetClone(LanguageElement source, LanguageElement clone, LanguageElement part, ElementCloneOptions options)
		{
			if (part == null)
				return null;
			int index = IndexOf(source.DetailNodes, part);
			if (index >= 0 && index < clone.DetailNodeCount)
				return clone.DetailNodes[index] as LanguageElement;
			index = IndexOf(source.Nodes, part);
			if (index >= 0 && index < clone.NodeCount)
				return clone.Nodes[index] as LanguageElement;
			return part.Clone(options) as LanguageElement;
		}
		/// <summary>
		/// Puts newPart in the place of oldPart among owner's detail nodes (adds it when oldPart
		/// is not one) and returns newPart, so that a field can hold it.
		/// </summary>
		public static T ReplaceDetail<T>(LanguageElement owner, T oldPart, T newPart) where T : LanguageElement
		{
			if (ReferenceEquals(oldPart, newPart))
				return newPart;
			if (newPart != null && IndexOf(owner.DetailNodes, newPart) >= 0)
			{
				if (oldPart != null && IndexOf(owner.DetailNodes, oldPart) >= 0)
					owner.RemoveDetailNode(oldPart);
				return newPart;
			}
			if (oldPart != null && IndexOf(owner.DetailNodes, oldPart) >= 0)
			{
				if (newPart == null)
					owner.RemoveDetailNode(oldPart);
				else
					owner.ReplaceDetailNode(oldPart, newPart);
			}
			else if (newPart != null)
				owner.AddDetailNode(newPart);
			return newPart;
		}
		/// <summary>
		/// Puts newPart in the place of oldPart among owner's nodes (adds it when oldPart is not
		/// one).
		/// </summary>
		public static T ReplaceNode<T>(LanguageElement owner, T oldPart, T newPart) where T : LanguageElement
		{
			if (ReferenceEquals(oldPart, newPart))
				return newPart;
			if (oldPart != null && IndexOf(owner.Nodes, oldPart) >= 0)
			{
				if (newPart == null)
					owner.RemoveNode(oldPart);
				else
					owner.ReplaceNode(oldPart, newPart);
			}
			else if (newPart != null)
				owner.AddNode(newPart);
			return newPart;
		}
		/// <summary>
		/// The field's new value when oldElement, which it may hold, has been replaced by
		/// newElement.
		/// </summary>
		public static T Swap<T>(T field, LanguageElement oldElement, LanguageElement newElement) where T : LanguageElement
		{
			return ReferenceEquals(field, oldElement) ? newElement as T : field;
		}
		/// <summary>
		/// Puts newElement in the place of oldElement in a list of parts.
		/// </summary>
		public static void Swap(IList parts, LanguageElement oldElement, LanguageElement newElement)
		{
			if (parts == null)
				return;
			for (int i = 0; i < parts.Count; i++)
				if (ReferenceEquals(parts[i], oldElement))
					parts[i] = newElement;
		}
		static int IndexOf(NodeList list, object item)
		{
			for (int i = 0; i < list.Count; i++)
				if (ReferenceEquals(list[i], item))
					return i;
			return -1;
		}
	}
}
