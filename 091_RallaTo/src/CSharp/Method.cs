/*
 * Parses C# method-like members: methods, constructors, destructors, operator overloads, and
 * implicit or explicit conversions. Parse reads the return type first, then decides from the next
 * tokens which kind of member this is and rewrites name, type and ranges to match. Operator names
 * are normalized only after the parameters are read, because the lookup takes the parameter count.
 * A constructor initializer is added as a child node, and an open body block is left for on-demand
 * parsing.
 */
using DevExpress.SolriNex.StructuralParser;
using System.Collections;

namespace RallaTo.CSharp
{
	public class Method : DevExpress.SolriNex.StructuralParser.Method
	{
		const string STR_Tilde = "~";
		const string STR_Void = "void";
		public Method()
			: base()
		{
		}
		/// <summary>
		/// Counts as a constructor when the text read as a type equals the parent's name, is not
		/// the tilde, and the current token type value is 73.
		/// </summary>
		private bool IsConstructorInQueue(ParseData data)
		{
			return (_MemberType != STR_Tilde) &&
				(_MemberType == this.Parent._Name) &&
				(data.CurrentTokenType == 73);
		}
		private void ReadInitializer(ParseData data)
		{
			if (!data.CurrentTokenMatches(TokenType.Colon))
				return;
			// The initializer comes from the element factory. It is attached before it parses the
			// tokens from the colon onward.
			ConstructorInitializer initializer = (ConstructorInitializer)_ElementFactory.NewConstructorInitializer();
			initializer.Initialize(data);
			AddNode(initializer);
			initializer.Parse(data);
		}
		private void ReadImplements(ParseData data)
		{
			CSharpParseHelper.ParseImplementExpression(data, this);
		}
		public override void Parse(ParseData data)
		{
			ReadAttributes(data);
			ReadAccessSpecifiers(data);

			TokenQueueBase qBase = null;
			// Conversion operators have no return type before the keyword, so the implicit or
			// explicit keyword is consumed instead of reading a type.
			switch (data.CurrentTokenType)
			{
				case TokenType.Explicit:
					IsExplicitCast = true;
					data.Dequeue();
					break;
				case TokenType.Implicit:
					IsImplicitCast = true;
					data.Dequeue();
					break;
				default:
					ReadTypeName(data, out _MemberType, out _TypeRange, out qBase);
					break;
			}

			if (data.CurrentTokenType == TokenType.Operator)
			{
				IsClassOperator = true;
				data.Dequeue();
				// Every token before the opening parenthesis is added to the name and widens the
				// name range; "operator +" gives the name "+". For conversion operators, the
				// tokens also go into qBase when it is not null.
				while ((data.TokenCount > 0) && (data.CurrentTokenType != TokenType.OpenParen))
				{
					if (NameRange == SourceRange.Empty)
						_NameRange = data.TokenRange;
					else
						_NameRange = SourceRange.Union(NameRange, data.TokenRange);
					if (this.IsImplicitCast || this.IsExplicitCast)
					{
						if (qBase != null)
							qBase.Enqueue(data.CurrentToken);
					}
					this._Name += data.TokenEscapedValue; 
					data.Dequeue();
				}
				// For a conversion the collected name is the target type, so the name and its
				// range also become the member type and type range.
				if (this.IsImplicitCast || this.IsExplicitCast)
				{
					_MemberType = this.Name;
					_TypeRange = this.NameRange;
				}
			}
			else if (IsConstructorInQueue(data))
			{
				// For "Foo(" inside class Foo, Foo was read as the type. It is moved to the name,
				// and the type and its queue are cleared.
				this.MethodType = MethodTypeEnum.Constructor;
				_Name = _MemberType;
				_NameRange = _TypeRange;
				_MemberType = string.Empty;
				qBase = null;
				_TypeRange = SourceRange.Empty;
			}
			else if (_MemberType == STR_Tilde)
			{
				// For "~Foo()" the tilde was read as the type. The name read next is prefixed with
				// it, giving "~Foo", and the two ranges are joined.
				ReadNameAndRange(data, out _Name, out _NameRange);
				this.MethodType = MethodTypeEnum.Destructor;
				_Name = _MemberType + _Name;
				_NameRange = SourceRange.Union(NameRange, _TypeRange);
				_MemberType = string.Empty;
				qBase = null;
				_TypeRange = SourceRange.Empty;
			}
			else if (!data.CurrentTokenMatches(TokenType.OpenParen))
			{
				ReadNameAndRange(data, out _Name, out _NameRange);
			}

			// void marks a procedure, and any other non-empty type marks a function. Constructors
			// and destructors have an empty type, so they keep the kind set above.
			if (_MemberType == STR_Void) 
				this.MethodType = MethodTypeEnum.Procedure;
			else if (_MemberType != string.Empty) 
				this.MethodType = MethodTypeEnum.Function;

			ParseMemberTypeReference(data, qBase);
			ReadImplements(data);
			this.ParseGenericModifier(data);
			
			data.SkipUpTo(TokenType.OpenParen, false);
			this.ReadParameters(data);
			
			if (this.IsClassOperator)
			{
				if (this.IsImplicitCast)
					this.Name = "op_Implicit";
				else if (this.IsExplicitCast)
					this.Name = "op_Explicit";
				else
				{
					// Both lookups take the operator symbol and the parameter count. The name is
					// then replaced by the name for the operator kind found.
					this.OverloadsOperator = CSharpOperatorHelper.GetOperatorType(this.Name, this.ParameterCount);
					this.Name = CSharpOperatorHelper.GetOperatorName(this.OverloadsOperator, this.ParameterCount);
				}
			}

			ReadInitializer(data);

			bool delayed = false;
			// The base parser runs only when an unmatched opening curly brace is queued. The end
			// position is set before on-demand parsing is prepared from the last dequeued token.
			if (data.Queue.HasUnparentedCurlyBraceOpen)
			{
				delayed = true;
				base.Parse(data);
			}
			SetEndPosition(data);
			if (delayed)
				PrepareOnDemandParsing(data, data.LastDequeuedToken);
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			Method result = new Method();
			result.CloneDataFrom(this, options);
			return result;
		}


		public override bool UsePostponedParsing
		{
			get
			{
				return true;
			}
		}
	}
}
