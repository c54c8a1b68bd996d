/*
 * Represents a Catch block that also keeps the caught variable's name, its type name and an
 * optional trailing expression. BeforeParse first closes an open Try or a previous Catch and moves
 * to its parent. Parse then reads either a declaration, when the queue contains a token of type
 * 11, or a bare reference, and finally the expression after a token of type 1088. CloneDataFrom
 * and ReplaceOwnedReference keep the extra expression field consistent with the node tree when the
 * element is copied or a child is replaced.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic
{
	public class Catch : DevExpress.SolriNex.StructuralParser.Catch
	{
	  /// <summary>
	  /// Set by the constructor or Parse, copied in CloneDataFrom and exposed through the read-only
	  /// properties below.
	  /// </summary>
	  protected string _Identifier;
    protected string _IdentifierTypeName;
    protected Expression _Expression;


		public Catch() : base() { }
		public Catch(string id, string idType, Expression expression, LanguageElementCollection nodes, SourceRange range) : this()
		{
			_HasBlock = true;

			_Identifier = id;
			_IdentifierTypeName = idType;
			_Expression = expression;

			AddNodes(nodes);
			SetRange(range);
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if(source==null)
				return;
			base.CloneDataFrom(source, options);
			
			if(!(source is Catch))
				return;

			Catch catchSource = (Catch) source;

			_Identifier = catchSource._Identifier;
			_IdentifierTypeName = catchSource._IdentifierTypeName;
			// The clone already made among this copy's nodes is preferred, so the field points
			// into the copied tree. A separate clone is made only when none is found.
			if(catchSource._Expression!=null)
			{
		    _Expression = SourceModelUtils.GetCloneFromNodes(this, catchSource, catchSource._Expression) as Expression;
		    if (_Expression == null)
					_Expression = catchSource._Expression.Clone(options) as Expression;
			}
		}
		/// <summary>
		/// If the replaced child is the stored expression, only the field is swapped; any other
		/// reference is passed to the base class.
		/// </summary>
		protected override void ReplaceOwnedReference (LanguageElement oldElement, LanguageElement newElement)
		{
			if(_Expression==oldElement)
			{
				_Expression = newElement as Expression;
				return;
			}
			base.ReplaceOwnedReference (oldElement, newElement);
		}

		public override void BeforeParse(ParseData data)
		{
			if (data.Parser.Context is Try || data.Parser.Context is Catch)
			{
				(data.Parser.Context as DelimiterCapableBlock).ReadBlockEnd(data);
				data.Parser.GotoParent(data.CurrentToken);
			}
		}

		public override void Parse(ParseData data)
		{
			data.SetContext(this);
			_HasBlock = true;
			data.Dequeue(); //Catch
			// When a token of type 11 is present, the tokens up to type 1088 are handled as a
			// declaration. A resulting Variable supplies the name and type name, is extended to
			// the last consumed token and becomes a detail node.
			if (data.Queue.ContainsToken(11)) 
			{
				TokenQueueBase newDQ = data.QueueUpTo(1088, false, false);
				NodeList newDQResult = new NodeList();
				data.HandleQueue(newDQ, newDQResult);
				// If handling produced no elements, Parse returns before looking for the trailing
				// expression.
				if (newDQResult.Count == 0)
					return;
				if (newDQResult[0] is Variable)
				{
					Variable v = (Variable) newDQResult[0];
					Token lastDequeuedToken = data.LastDequeuedToken;
					v.SetEnd(lastDequeuedToken.Line, lastDequeuedToken.EndColumn);
					_Identifier = v.Name;
					_IdentifierTypeName = v.MemberType;
					AddDetailNode(v);
				}
			}
			else
			{
				// Without a token of type 11, an expression is read and only an
				// ElementReferenceExpression supplies the identifier; the type name stays unset.
				ElementReferenceExpression element = this.ReadExpression(data) as ElementReferenceExpression;
				if (element != null)
					_Identifier = element.Name;
			}

			// The token of type 1088 is consumed and what follows is read as the stored
			// expression.
			if (data.Queue.ContainsToken(1088))
			{
				data.Dequeue();
				_Expression = this.ReadExpression(data);
			}
		}

		public override string ToString()
		{
			return "Catch";
		}

		public string Identifier
		{
			get { return _Identifier; }
		}
		public string IdentifierTypeName
		{
			get { return _IdentifierTypeName; }
		}
		public Expression Expression
		{
			get { return _Expression; }
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			Catch result = new Catch();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
