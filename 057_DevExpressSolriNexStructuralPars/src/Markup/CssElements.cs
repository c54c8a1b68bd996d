using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What an element of a style sheet stands for.
	/// </summary>
	public enum CssLanguageElementType
	{
		StyleSheet,
		StyleRule,
		Selector,
		ClassSelector,
		IdSelector,
		PropertyDeclaration,
		IdentifierReference,
		ColorReference,
		FunctionReference,
		DecimalLiteral,
		PercentLiteral,
		LengthLiteral,
		CommentTag
	}

	/// <summary>
	/// Which of the HTML comment delimiters that a style block may hold a comment tag is.
	/// </summary>
	public enum CommentTagKind
	{
		Open,
		Close
	}

	/// <summary>
	/// What a selector matches: every element, elements by tag name or class, or one by its id.
	/// </summary>
	public enum CssSelectorType
	{
		None,
		Universal,
		Element,
		Id
	}

	/// <summary>
	/// The unit of a length.
	/// </summary>
	public enum CssMeasureUnit
	{
		None,
		px,
		pt,
		pc,
		mm,
		cm,
		@in,
		em
	}

	/// <summary>
	/// What stands between a term and the one in front of it.
	/// </summary>
	public enum ExpressionDelimiter
	{
		None,
		Comma
	}

	/// <summary>
	/// An element of a style sheet, in a .css file or a page's style block or style attribute.
	/// </summary>
	[Serializable]
	public abstract class BaseCssElement : LanguageElement
	{
		public abstract CssLanguageElementType CssElementType { get; }
		/// <summary>
		/// The code model has no element kinds of its own for style sheets.
		/// </summary>
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Unknown; }
		}
	}

	/// <summary>
	/// A style sheet; its nodes are its rules.
	/// </summary>
	[Serializable]
	public class CssStyleSheet : BaseCssElement
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CssStyleSheet result = new CssStyleSheet();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override CssLanguageElementType CssElementType
		{
			get { return CssLanguageElementType.StyleSheet; }
		}
	}

	/// <summary>
	/// A rule: its selectors are its detail nodes, its property declarations its nodes.
	/// </summary>
	[Serializable]
	public class CssStyleRule : BaseCssElement
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CssStyleRule result = new CssStyleRule();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override CssLanguageElementType CssElementType
		{
			get { return CssLanguageElementType.StyleRule; }
		}
		public CssSelectorCollection Selectors
		{
			get
			{
				CssSelectorCollection result = new CssSelectorCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is CssSelector)
						result.Add((CssSelector)DetailNodes[i]);
				return result;
			}
		}
		public CssPropertyDeclarationCollection Properties
		{
			get
			{
				CssPropertyDeclarationCollection result = new CssPropertyDeclarationCollection();
				for (int i = 0; i < NodeCount; i++)
					if (Nodes[i] is CssPropertyDeclaration)
						result.Add((CssPropertyDeclaration)Nodes[i]);
				return result;
			}
		}
		public int PropertiesCount
		{
			get { return Properties.Count; }
		}
	}

	/// <summary>
	/// A simple selector. Its name leaves out the '.' or '#' in front, which its range holds. A
	/// compound selector ("div.note") holds its next part as ChildSelector; the selector that it
	/// descends from ("div .note") is its Ancestor.
	/// </summary>
	[Serializable]
	public class CssSelector : BaseCssElement
	{
		CssLanguageElementType _CssElementType;
		CssSelectorType _SelectorType;
		CssSelector _ChildSelector;
		CssSelector _Ancestor;

		public CssSelector()
			: this(CssLanguageElementType.Selector)
		{
		}
		public CssSelector(CssLanguageElementType cssElementType)
		{
			_CssElementType = cssElementType;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CssSelector selector = source as CssSelector;
			if (selector == null)
				return;
			_CssElementType = selector._CssElementType;
			_SelectorType = selector._SelectorType;
			if (selector._ChildSelector != null)
				_ChildSelector = (CssSelector)selector._ChildSelector.Clone(options);
			_Ancestor = selector._Ancestor;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CssSelector result = new CssSelector();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override CssLanguageElementType CssElementType
		{
			get { return _CssElementType; }
		}
		public CssSelectorType SelectorType
		{
			get { return _SelectorType; }
			set { _SelectorType = value; }
		}
		public CssSelector ChildSelector
		{
			get { return _ChildSelector; }
			set { _ChildSelector = value; }
		}
		public CssSelector Ancestor
		{
			get { return _Ancestor; }
			set { _Ancestor = value; }
		}
	}

	[Serializable]
	public class CssSelectorCollection : NodeList
	{
		protected override NodeList CreateInstance()
		{
			return new CssSelectorCollection();
		}
		public int Add(CssSelector selector)
		{
			return base.Add(selector);
		}
		public new CssSelector this[int index]
		{
			get { return (CssSelector)base[index]; }
		}
	}

	/// <summary>
	/// A declaration "name: values"; its values are its detail nodes.
	/// </summary>
	[Serializable]
	public class CssPropertyDeclaration : BaseCssElement
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CssPropertyDeclaration result = new CssPropertyDeclaration();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override CssLanguageElementType CssElementType
		{
			get { return CssLanguageElementType.PropertyDeclaration; }
		}
		public CssTermCollection Values
		{
			get { return new CssTermCollection(this); }
		}
	}

	[Serializable]
	public class CssPropertyDeclarationCollection : NodeList
	{
		protected override NodeList CreateInstance()
		{
			return new CssPropertyDeclarationCollection();
		}
		public int Add(CssPropertyDeclaration declaration)
		{
			return base.Add(declaration);
		}
		public new CssPropertyDeclaration this[int index]
		{
			get { return (CssPropertyDeclaration)base[index]; }
		}
	}

	/// <summary>
	/// The terms of a declaration or the parameters of a function. The collection that an element
	/// hands out adds to the element itself.
	/// </summary>
	[Serializable]
	public class CssTermCollection : NodeList
	{
		LanguageElement _Owner;

		public CssTermCollection()
		{
		}
		internal CssTermCollection(LanguageElement owner)
		{
			for (int i = 0; i < owner.DetailNodeCount; i++)
				if (owner.DetailNodes[i] is CssTerm)
					base.Add(owner.DetailNodes[i]);
			_Owner = owner;
		}
		protected override NodeList CreateInstance()
		{
			return new CssTermCollection();
		}
		public override int Add(object value)
		{
			if (_Owner != null)
				_Owner.AddDetailNode((LanguageElement)value);
			return base.Add(value);
		}
		public new CssTerm this[int index]
		{
			get { return (CssTerm)base[index]; }
		}
	}

	/// <summary>
	/// A value in a declaration: its name is its text. The delimiter stands in front of it.
	/// </summary>
	[Serializable]
	public abstract class CssTerm : BaseCssElement
	{
		ExpressionDelimiter _Delimiter;
		PrecedingSign _Sign;

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CssTerm term = source as CssTerm;
			if (term == null)
				return;
			_Delimiter = term._Delimiter;
			_Sign = term._Sign;
		}
		public ExpressionDelimiter Delimiter
		{
			get { return _Delimiter; }
			set { _Delimiter = value; }
		}
		public PrecedingSign Sign
		{
			get { return _Sign; }
			set { _Sign = value; }
		}
	}

	[Serializable]
	public class CssIdentifierReference : CssTerm
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CssIdentifierReference result = new CssIdentifierReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override CssLanguageElementType CssElementType
		{
			get { return CssLanguageElementType.IdentifierReference; }
		}
	}

	/// <summary>
	/// A color written in hex ("#ff0000"); its name is the text.
	/// </summary>
	[Serializable]
	public class CssColorReference : CssTerm
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CssColorReference result = new CssColorReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override CssLanguageElementType CssElementType
		{
			get { return CssLanguageElementType.ColorReference; }
		}
	}

	/// <summary>
	/// A function call such as rgb(255, 0, 0); its parameters are its detail nodes.
	/// </summary>
	[Serializable]
	public class CssFunctionReference : CssTerm
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CssFunctionReference result = new CssFunctionReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override CssLanguageElementType CssElementType
		{
			get { return CssLanguageElementType.FunctionReference; }
		}
		public CssTermCollection Parameters
		{
			get { return new CssTermCollection(this); }
		}
	}

	/// <summary>
	/// A number literal; its value is the number.
	/// </summary>
	[Serializable]
	public class CssNumberLiteral : CssTerm
	{
		object _Value;

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CssNumberLiteral literal = source as CssNumberLiteral;
			if (literal != null)
				_Value = literal._Value;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CssNumberLiteral result = new CssNumberLiteral();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override CssLanguageElementType CssElementType
		{
			get { return CssLanguageElementType.DecimalLiteral; }
		}
		public object Value
		{
			get { return _Value; }
			set { _Value = value; }
		}
	}

	/// <summary>
	/// A percentage ("50%"); its value is the number in front of the sign.
	/// </summary>
	[Serializable]
	public class CssPercentLiteral : CssNumberLiteral
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CssPercentLiteral result = new CssPercentLiteral();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override CssLanguageElementType CssElementType
		{
			get { return CssLanguageElementType.PercentLiteral; }
		}
	}

	/// <summary>
	/// A length ("12px"): the number as its value, and its unit.
	/// </summary>
	[Serializable]
	public class CssLengthLiteral : CssNumberLiteral
	{
		CssMeasureUnit _Unit;

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			CssLengthLiteral literal = source as CssLengthLiteral;
			if (literal != null)
				_Unit = literal._Unit;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CssLengthLiteral result = new CssLengthLiteral();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override CssLanguageElementType CssElementType
		{
			get { return CssLanguageElementType.LengthLiteral; }
		}
		public CssMeasureUnit Unit
		{
			get { return _Unit; }
			set { _Unit = value; }
		}
	}
}
