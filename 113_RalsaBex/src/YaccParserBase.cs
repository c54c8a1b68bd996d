/*
 * Helpers that parser actions use to build a tree of language elements, join lists and give each
 * node its source range. Actions pass untyped values (elements, element collections or tokens),
 * and each helper checks the runtime type with as/is and quietly skips combinations it does not
 * handle. GetRange overloads work out a span from the first and last usable operands, and SetRange
 * writes it onto an element, a ranged collection or a token. Error messages collect in a stack
 * that is created on first use.
 */
using System.Collections;
using System;
	using DevExpress.SolriNex.StructuralParser;


namespace RalsaBex
{
	public class YaccParserBase
	{
		/// <summary>
		/// Stays null until ErrorsLog is first read.
		/// </summary>
		private Stack errorsLog;

		public YaccParserBase()
		{
		}

		public Stack ErrorsLog
		{
			get
			{
				return errorsLog ?? (errorsLog = new Stack());
			}
		}

		protected void yyerror(string str)
		{
			ErrorsLog.Push(str);
			// The check runs after the push, so the 1001st message is stored before the exception
			// is thrown.
			if (ErrorsLog.Count > 1000) throw new Exception("too many errors!!");
		}

		protected object CreateNodeWithAttribute(object node, object attribute)
		{
			// The attribute collection takes in the node and is returned in its place, with a
			// range from the attribute's start to the node's end.
			if (attribute is LanguageElementCollection && node is LanguageElement)
			{
				this.AddToList(attribute, node);
				SetRange(attribute, attribute, node);
				return attribute;
			}
			return node;
		}

		/// <summary>
		/// Skips leading and trailing nulls, so (null, a, b, null) becomes GetRange(a, b). At least
		/// one argument must be non-null, or the index runs past the array.
		/// </summary>
		protected SourceRange GetRange(params object[] objs)
		{
			int i = 0;
			object first;
			do
			{
				first = objs[i];
				i++;
			}
			while (first == null);
			i = objs.Length - 1;
			object last;
			do
			{
				last = objs[i];
				i--;
			}
			while (last == null);
			return GetRange(first, last);
		}

		/// <summary>
		/// Each matching type is handled in turn: collections, elements and tokens all get the
		/// range spanned by objs.
		/// </summary>
		protected void SetRange(object element, params object[] objs)
		{
			LanguageElementCollectionBase lst = element as LanguageElementCollectionBase;
			if (lst != null) SetRange(lst, objs);
			LanguageElement node = element as LanguageElement;
			if (node != null) node.SetRange(GetRange(objs));
			Token token = element as Token;
			if (token != null)
			{
				var range = GetRange(objs);
				SetRange(token, range);
			}
		}

		/// <summary>
		/// Converts a SourceRange into the token's line/column fields, with Offset used as the
		/// column.
		/// </summary>
		protected void SetRange(Token token, SourceRange range)
		{
			token.EndLine = range.End.Line;
			token.EndColumn = range.End.Offset;
			token.Line = range.Start.Line;
			token.Column = range.Start.Offset;
		}

		/// <summary>
		/// Only the two ranged collection types store a range; other lists are left unchanged.
		/// </summary>
		protected void SetRange(NodeList list, params object[] objs)
		{
			var range = this.GetRange(objs);
			var exprLst = list as RangedExpressionCollection;
			if (exprLst != null) exprLst.Range = range;

			var lst = list as RangedLanguageElementCollection;
			if (lst != null) lst.Range = range;
			if (lst != null) lst.Range = range;
		}

		protected void AddDetailNode(object a, object b)
		{
			var nodeA = a as LanguageElement;
			var nodeB = b as LanguageElement;
			if (nodeA == null || nodeB == null) return;
			nodeA.AddDetailNode(nodeB);
		}

		protected void SetName(object a, object b)
		{
			var node = a as LanguageElement;
			var token = b as Token;
			if (node == null || token == null) return;
			// The name comes from GetTokenValue, so an element passed as b gives its Name.
			node._Name = GetTokenValue(token);
		}

		/// <summary>
		/// Names each member of a collection, and a single element, from its own ToString.
		/// </summary>
		protected void SetName(object a)
		{
			var list = a as LanguageElementCollection;
			if (list != null)
			{
				foreach (LanguageElement node in list)
				{
					node._Name = node.ToString();
				}
			}
			
			var node2 = a as LanguageElement;
			if (node2 == null) return;
				node2._Name = node2.ToString();
		}

		/// <summary>
		/// When b is a collection, all of its members are added to a; any other pair that is not
		/// two elements does nothing.
		/// </summary>
		protected void AddNode(object a, object b)
		{
			var nodeA = a as LanguageElement;
			var nodeB = b as LanguageElement;
			if (nodeA == null || nodeB == null)
			{
				var nodeColl = b as LanguageElementCollectionBase;
				if (nodeA != null && nodeColl != null)
				{
					nodeA.AddNodes(nodeColl);
				}
				return;
			}
			nodeA.AddNode(nodeB);
		}

		/// <summary>
		/// Gives a one-character range at the list's start or end. For a start of 3:10 the open
		/// paren is 3:10–3:11; for an end of 3:20 the close paren is 3:19–3:20.
		/// </summary>
		protected SourceRange GetParenOpenCloseRange(object parameters, bool shouldReturnParenOpen)
		{
			var prms = parameters as RangedLanguageElementCollection;
			if (prms != null)
			{
				var point = shouldReturnParenOpen ? prms.Range.Start : prms.Range.End;
				return shouldReturnParenOpen ? 
					new SourceRange(point.Line, point.Offset, point.Line, point.Offset + 1) :
					new SourceRange(point.Line, point.Offset - 1, point.Line, point.Offset);
			}
				return SourceRange.Empty;
		}

		protected SourceRange GetParenOpenRange(object parameters)
		{
			return GetParenOpenCloseRange(parameters, true);
		}

		protected SourceRange GetParenCloseRange(object parameters)
		{
			return GetParenOpenCloseRange(parameters, false);
		}

		protected SourceRange GetCollectionRange(object a)
		{
			RangedExpressionCollection exprList = a as RangedExpressionCollection;
			RangedLanguageElementCollection list = a as RangedLanguageElementCollection;

			if (exprList != null) return exprList.Range;
			if (list != null) return list.Range;
			return SourceRange.Empty;
		}

		/// <summary>
		/// Elements use InternalRange. Other values try the collection range and then the token
		/// range, and return Empty when neither applies.
		/// </summary>
		protected SourceRange GetRange(object a)
		{
			var element = a as LanguageElement;
			if (element == null)
			{
				var list = GetCollectionRange(a);
				if (list != SourceRange.Empty) return list;
				var elementa = a as LanguageElement;
				if (elementa != null)
					return elementa.Range;
				var tokena = a as Token;
				return tokena == null ? SourceRange.Empty : tokena.GetRange();
			}
			return element.InternalRange;
		}

		protected SourceRange GetRange(object a, object b)
		{
			return new SourceRange(GetRange(a).Start, GetRange(b).End);
		}

		/// <summary>
		/// A collection passed in is returned as is, and the new list is dropped.
		/// </summary>
		protected LanguageElementCollection CreateLanguageElementList(object element)
		{
			var lst = new RangedLanguageElementCollection();
			if (element == null) return lst;
			return (LanguageElementCollection) this.InitList(element, lst);
		}

		protected ExpressionCollection CreateExpressionList(object element)
		{
			var lst = new RangedExpressionCollection();
			return (ExpressionCollection)this.InitList(element, lst);
		}

		protected LanguageElementCollectionBase InitList(object element, LanguageElementCollectionBase list)
		{
			if (element is LanguageElementCollectionBase)
				return (LanguageElementCollectionBase)element;
			if (element != null)
				list.Add(element);
			return list;
		}

		/// <summary>
		/// list must be a collection, or the cast throws. A collection element is merged one level
		/// deep, and a null element is ignored.
		/// </summary>
		protected LanguageElementCollectionBase AddToList(object list, object element)
		{
			var lst = (LanguageElementCollectionBase)list;
			if (element == null) return lst;
			if (element is LanguageElementCollectionBase)
				lst.AddRange((LanguageElementCollectionBase)element);
			else
				lst.Add(element);
			return lst;
		}
		/// <summary>
		/// With procesSubLists set, each member of a collection element goes through AddToList, so
		/// nested collections are flattened too.
		/// </summary>
		protected LanguageElementCollectionBase AddToList(object list, object element, bool procesSubLists)
		{
			if (!procesSubLists) return AddToList(list, element);
			var lstElement = element as LanguageElementCollectionBase;
			var lst = list as LanguageElementCollectionBase;
			if (lstElement != null)
			{
				foreach (object el in lstElement)
				{
					this.AddToList(lst, el);
				}
			}
			else
				return AddToList(lst, element);
			return lst;
		}

		/// <summary>
		/// An element's Name takes precedence over a token's escaped text.
		/// </summary>
		protected string GetTokenValue(object token)
		{
			var tok = token as Token;
			var e = token as LanguageElement;
			if (e == null && tok == null)
				return string.Empty;
			if (e != null) return e.Name;
			
			return tok.EscapedValue;
		}

		/// <summary>
		/// The range of the token is appended to the message as text.
		/// </summary>
		protected void PushError(string str, object token)
		{
			ErrorsLog.Push(str + " at " + this.GetRange(token).ToString());
		}

		protected void PushError(string str, object token1, object token2)
		{
			ErrorsLog.Push(str + " from " + this.GetRange(token1).ToString() + " -> " + this.GetRange(token2));
		}
	}

}
