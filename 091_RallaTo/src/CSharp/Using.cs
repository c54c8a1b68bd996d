/*
 * Parses a C# using directive, in plain or alias form, and records it in the containing source
 * file. The name read is also parsed into an expression that is attached as a detail node. If the
 * next token is the type coded 42, that name becomes the alias and the expression after it
 * supplies the target name. An alias is added to the file's alias list and, at most once, to its
 * alias hash; a plain namespace is added to the using list only if absent.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace RallaTo.CSharp
{
	public class Using : NamespaceReference
	{
		public override void Parse(ParseData data)
		{
			// Drops the using keyword when present. The next token then anchors the position of
			// the name expression.
			if (data.TokenCount > 0)
				data.Dequeue();
			Token startToken = data.CurrentToken;

			SourceRange nameRange;
			ReadNameAndRange(data, out _Name, out nameRange);
			NameRange = nameRange;
			
			ElementReferenceExpression aliasReferenceExpression = null;
			if ((_Name != null) && (_Name.Length > 0))
			{
				// The string reader over the name starts at the token's line and column, so the
				// parsed expression gets real source positions.
				ISourceReader reader = new SourceStringReader(_Name, startToken.Line, startToken.Column);
				Expression expression = data.Parser.ExpressionParser.Parse(reader);
				if (expression != null)
					AddDetailNode(expression);
			}

			if (data.CurrentTokenMatches(42))
			{
				data.Dequeue();
				AliasName = _Name;
				AliasNameRange = this.NameRange;
				// For "using X = A.B;" the alias is X. When "A.B" parses as an element reference,
				// it becomes the name and its range becomes the name range.
				aliasReferenceExpression = data.Parser.ParseExpression(data.Queue) as ElementReferenceExpression;
				if (aliasReferenceExpression != null)
				{
					AddDetailNode(aliasReferenceExpression);
					_Name = aliasReferenceExpression.ToString();
					this.NameRange = aliasReferenceExpression.Range;
				}
				IsAlias = true;
			}
			base.Parse(data);
			SetEndPosition(data);
			SourceFile file = data.Parser.Context.GetParentDocument() as SourceFile;
			if (file != null)
			{
				if (AliasName != null)
				{
					file.AliasList.Add(AliasName, _Name);
					if (aliasReferenceExpression != null)
					{
						Expression expression = aliasReferenceExpression.Clone() as Expression;
						// The hash stores a clone of the expression and keeps the first entry for
						// a repeated alias.
						if (!file.AliasHash.ContainsKey(AliasName))
							file.AliasHash.Add(AliasName, expression);
					}
				}
				else
				{
					if (file.UsingList.IndexOfKey(_Name) < 0)
						file.UsingList.Add(_Name, _Name);
				}
			}
		}
		public override string ToString()
		{
			// The alias form renders as "Using X=A.B", while a plain using renders only the name.
			if (IsAlias)
				return "Using " + AliasName + "=" + _Name;
			else
				return _Name;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Using result = new Using();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
