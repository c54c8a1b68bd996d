namespace RalsaBex.Basic
{
	using System;
	using System.Collections;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.Common;

	public class Variable : DevExpress.SolriNex.StructuralParser.Variable
	{
		// class constructors
		public Variable()
		{
		}
		public Variable(string type, string name) : base(type, name)
		{}
		/// <summary>
		/// Splits a VB name such as "x(5)" at the first parenthesis: the name keeps "x" and the
		/// "(5)" suffix is appended to the member type, so type "Integer" becomes "Integer(5)". A
		/// parenthesis at index 0 is left in the name, because only a positive index triggers the
		/// split.
		/// </summary>
		public Variable(string name, string type, SourceRange range, SourceRange nameRange, SourceRange start, SourceRange end) : base(name)
		{
			_MemberType = type;
			SetRange(range);
			int argsStart = name.IndexOf("(");
			string vbArgs = "";
			// The start argument is passed to SetBlockEnd and the end argument to SetBlockStart;
			// callers depend on this pairing as it stands.
			SetBlockEnd(start);
			SetBlockStart(end);
			if (argsStart > 0)
			{
				vbArgs = name.Substring(argsStart);
				name = name.Substring(0, argsStart);
			}
			_Name = name;
			// Without an array suffix vbArgs stays empty, so the member type equals the given
			// type.
			_MemberType = type + vbArgs;
			_NameRange = nameRange;
			// Accessors read from this element expect a non-null specifier object even when no
			// modifiers were parsed.
			SetAccessSpecifiers(new AccessSpecifiers());
		}

		// public methods
		public override void Parse(ParseData data)
		{
			// read attributes and access specifiers
			ReadAttributes(data);
			base.ReadAccessSpecifiers(data);

			// read name
			ReadNameAndRange(data, out _Name, out _NameRange);

			// read default type
			_MemberType = "Object";
			SetFullTypeName(data.Parser.GetFullTypeName(_MemberType));

			// With no name there is nothing to anchor the element, so the remaining tokens are
			// dropped to stop the parser from looping on them.
			if (_Name == null || _Name.Equals(""))
			{
				// no name: clear queue to get out of parsing structure
				data.ClearQueue();
				return;
			}

			// store queue start for later pass even if there's no array name modifier, but no ranged modifiers specified
			ParseData existingQueueStart = data.CloneQueue();

			// check for array name modifiers
			ElementParserBase parser = data.Parser.ElementParser;
			SourceTextRange arrayNameModifierString = parser.ParseArrayNameModifierString(existingQueueStart);
			if (arrayNameModifierString != null)
			{
				ArrayModifier = arrayNameModifierString.Text;
				// The modifier tokens are copied because they are appended after the type tokens
				// below to build a combined type reference such as "Integer" plus "(3)".
				ArrayModifierQueue = arrayNameModifierString.Tokens.Clone();
			}

			LanguageElementCollection arrayModifiers = parser.ParseArrayNameModifiers(data);
			if (arrayModifiers != null)
			{
				ArrayNameModifiers.AddRange(arrayModifiers);
				AddDetailNodes(arrayModifiers);
			}

			// read next token
			if (data.CurrentTokenType == LanguageTokenType.ACTIVATE)
			{
				// move past int char
				HasType = true;
				data.Dequeue();

				// read type
				TokenQueueBase queue;
				ReadTypeName(data, out _MemberType, out _TypeRange, out queue);
				MemberTypeQueue = queue.Clone();
				// The type reference is parsed twice: first from the bare type tokens, then from
				// the type tokens followed by the array modifier, so both the element type and the
				// array type get references.
				ParseMemberTypeReference(data, queue, true);

				// store
				TokenQueueBase MemberTypeAndArrayModifierQueue = new TokenQueueBase();
				MemberTypeAndArrayModifierQueue.Append(MemberTypeQueue);
				MemberTypeAndArrayModifierQueue.Append(ArrayModifierQueue);
				ParseMemberTypeReference(data, MemberTypeAndArrayModifierQueue, false);

				SetFullTypeName(data.Parser.GetFullTypeName(_MemberType));
				// With an explicit type the element ends at the type name rather than at the end
				// of the name.
				SetEnd(_TypeRange);
			}

			// finish
			MarkEndPosition(data);
		}

		// static methods
		public static bool IsCandidate(TokenQueueBase aQueue)
		{
			if (aQueue.ContainsToken(LanguageTokenType.IDENT) && aQueue.ContainsToken(LanguageTokenType.ACTIVATE))
				return true;
			if (aQueue.ContainsToken(LanguageTokenType.STATIC)
				|| aQueue.ContainsToken(LanguageTokenType.SHARED)
				|| aQueue.ContainsToken(LanguageTokenType.FRIEND)
				|| aQueue.ContainsToken(LanguageTokenType.PROTECTED)
				|| aQueue.ContainsToken(LanguageTokenType.PUBLIC)
				|| aQueue.ContainsToken(LanguageTokenType.PRIVATE)
				|| aQueue.ContainsToken(LanguageTokenType.INTERNAL)
				|| aQueue.ContainsToken(LanguageTokenType.PROTECTED_INTERNAL)
				|| aQueue.ContainsToken(LanguageTokenType.PRIVATE_PROTECTED)
				|| aQueue.ContainsToken(LanguageTokenType.MODULE)
			  )
				return true;
			return false;
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			Variable result = new Variable();
			result.CloneDataFrom(this, options);
			return result;
		}
	}

	/// <summary>
	/// Reports itself as DoWhile so VB While loops are treated like Do While loops by code that
	/// switches on ElementType.
	/// </summary>
	public class While : DevExpress.SolriNex.StructuralParser.While
	{
		public While()
		{
			_IsBreakable = true;
		}
		public While(Expression expression, LanguageElementCollection block)
		{
			_IsBreakable = true;
			_Condition = expression;
			_HasBlock = true;
			AddNodes(block);
		}

		public override void Parse(ParseData data)
		{
			// This element becomes the context so the statements that follow are added as its
			// block children until the block closes.
			data.SetContext(this);
			_HasBlock = true;

			// eat while token
			data.Dequeue();

			_Condition = ReadExpression(data);
		}
		public override string ToString()
		{
			return "While";
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			While result = new While();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.While;
			}
		}
	}
	public class Attribute : DevExpress.SolriNex.StructuralParser.Attribute
	{
		public Attribute()
		{
			//nothing
		}

		public Attribute(string name, ExpressionCollection arguments, SourceRange range)
		{
			_Name = name;
			SetRange(range);
			if (arguments != null && arguments.Count > 0)
			{
				// #i338702
				// skip if it's just one and it's invalid like '.go(FileFilter.Types.Word)'
				if (arguments.Count == 1 && arguments[0] is MemberAccessExpression)
					return;

				Arguments.AddRange(arguments);
				AddDetailNodes(arguments);
			}
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Attribute result = new Attribute();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
	public class AttributeSection : DevExpress.SolriNex.StructuralParser.AttributeSection
	{
		public AttributeSection()
		{
			//nothing
		}
		public AttributeSection(LanguageElementCollection attributes, SourceRange range)
		{
			AddDetailNodes(attributes);
			AttributeCollection.AddRange(attributes);
			SetRange(range);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AttributeSection result = new AttributeSection();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
	public class Class : DevExpress.SolriNex.StructuralParser.Class
	{
		public Class()
		{}
		/// <summary>
		/// sRange is passed to SetBlockStart and eRange to SetBlockEnd, so both delimiters are
		/// recorded. Visibility is set only when a keyword token was seen; otherwise the default
		/// visibility is kept.
		/// </summary>
		public Class(string name, SourceRange nameRange, LanguageElementCollection members, SourceRange range, SourceRange sRange, SourceRange eRange, LanguageElementCollection attr, MemberVisibility visibility, Token visibilityToken)
			: base(name)
		{
			AddNodes(members);
			SetRange(range);
			_NameRange = nameRange;
			SetBlockEnd(eRange);
			SetBlockStart(sRange);
			SetBlockType(DelimiterBlockType.ParentheticalRound);
			SetAttributes(attr);
			if (visibilityToken != null)
			{
				SetVisibility(visibility, visibilityToken);
				SetAccessSpecifiers(new AccessSpecifiers());
				AccessSpecifiers.SetVisibilityRange(visibilityToken.Range);
			}
		}

		/// <summary>
		/// Pulls Inherits and Implements lines that follow the header into the queue so they are
		/// parsed as part of the class. Each line is consumed up to and including its EOL or colon;
		/// the outer loop repeats while the next line starts with one of these keywords.
		/// </summary>
		public override void GetExtraTokens(ParseData data)
		{
			// Bug #TX1656
			if (data.Parser.Tokenizer.Eof)
				return;
			Token aCurrentToken = data.Parser.Tokenizer.CurrentToken;

			// continue with inherits and implements lines
			while (aCurrentToken != null && (aCurrentToken.Type == LanguageTokenType.IMPLEMENTS || aCurrentToken.Type == LanguageTokenType.INHERITS))
			{
				// read all the way to the end of the line
				while (aCurrentToken != null && (aCurrentToken.Type != LanguageTokenType.EOL && aCurrentToken.Type != LanguageTokenType.COLON))
				{
					data.Enqueue(aCurrentToken);
					aCurrentToken = data.Parser.Tokenizer.MoveForward();
				}

				if (aCurrentToken != null && (aCurrentToken.Type == LanguageTokenType.EOL || aCurrentToken.Type == LanguageTokenType.COLON))
				{
					data.Enqueue(aCurrentToken);
					aCurrentToken = data.Parser.Tokenizer.MoveForward();
				}
			}
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Class result = new Class();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
	public class DelegateDefinition : DevExpress.SolriNex.StructuralParser.DelegateDefinition
	{
		public DelegateDefinition()
		{
			//nothing
		}
		public DelegateDefinition(string name, SourceRange range, LanguageElementCollection parameters)
		{
			SetRange(range);
			_Name = name;
			SetParameters(parameters);
		}

		public override void Parse(ParseData data)
		{
			base.Parse(data);

			// read attributes and access specifiers
			ReadAttributes(data);
			base.ReadAccessSpecifiers(data);

			// skip delegate read reference - VB allows stuff this after delegate
			//  (not yet supported by CR parser, but not an issue here since we don't need funcs)
			data.SkipUpTo(LanguageTokenType.DELEGATE, true);

			// eat sub or function token
			data.Dequeue();

			// read name
			ReadNameAndRange(data, out _Name, out _NameRange);

			// read default type
			_MemberType = "Object";

			// get next token
			DevExpress.SolriNex.StructuralParser.Token token = data.CurrentToken;
			// The declaration may end right after the name, so a missing token simply leaves the
			// Object type with no parameters.
			if (token == null)
				return;

			if (token.Type == LanguageTokenType.PARA_OPEN)
			{
				// read parameters
				ReadParameters(data);
			}

			token = data.CurrentToken;
			if (token == null)
				return;

			// read next token
			if (token.Type == LanguageTokenType.ACTIVATE)
			{
				// move past int char
				data.Dequeue();

				// read type
				TokenQueueBase queue;
				ReadTypeName(data, out _MemberType, out _TypeRange, out queue);
				ParseMemberTypeReference(data, queue);
			}

			SetEndPosition(data);
		}

		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options)
		{
			DelegateDefinition result = new DelegateDefinition();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
	public class EnumElement : DevExpress.SolriNex.StructuralParser.EnumElement
	{
		public EnumElement()
		{
		}

		public EnumElement(string name, SourceRange nameRange, SourceRange range)
		{
			_Name = name;
			base._NameRange = nameRange;
			SetRange(range);
		}

		public EnumElement(string aName, int aStartLine, int aStartOffset) : base(aName, aStartLine, aStartOffset)
		{
		}

		/// <summary>
		/// Reads one enum member line: the name, an optional "= expression" stored as text, and
		/// then a trailing comma and EOL that are consumed so the next member starts cleanly.
		/// </summary>
		public override void Parse(ParseData data)
		{
			ReadAttributes(data);

			ReadNameAndRange(data, out _Name, out base._NameRange);

			Token theToken = data.CurrentToken;
			if (theToken == null)
			{
				return;
			}
			if (theToken.Type == LanguageTokenType.ASSIGN)
			{
				data.Dequeue();
				Expression theExpression = ReadExpression(data);
				// The value is kept as source text of the expression, not as an evaluated number.
				_Value = theExpression.ToString();
			}

			MarkEndPosition(data);

			if (data.CurrentTokenMatches(LanguageTokenType.COMMA))
			{
				data.Dequeue();
			}
			if (data.CurrentTokenMatches(LanguageTokenType.EOL))
			{
				data.Dequeue();
			}
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			EnumElement result = new EnumElement();
			result.CloneDataFrom(this, options);
			return result;
		}

	}
	public class Enumeration : DevExpress.SolriNex.StructuralParser.Enumeration
	{
		public Enumeration()
		{
		}

		public Enumeration(string name, SourceRange nameRange, SourceRange range, LanguageElementCollection elements) : base(name)
		{
			AddNodes(elements);
			_NameRange = nameRange;
			SetRange(range);
		}
		public void ParseAttributes(ParseData data)
		{
			DevExpress.SolriNex.StructuralParser.AttributeSection lAttributeSection = data.Parser.ElementFactory.NewAttributeSection();
			lAttributeSection.Initialize(data);
			AddNode(lAttributeSection);
			LanguageElement lOldContext = data.Parser.Context;
			data.SetContext(lAttributeSection);
			lAttributeSection.Parse(data);
			data.SetContext(lOldContext);
			// The queue is cleared so the attribute tokens are not read again as enum members.
			data.ClearQueue();
		}

		public override void Parse(ParseData data)
		{
			// read attributes and access specifiers
			ReadAttributes(data);
			ReadAccessSpecifiers(data);

			// Removes the Enum keyword left after the access specifiers.
			data.Dequeue();

			ReadNameAndRange(data, out _Name, out _NameRange);

			if (data.CurrentTokenMatches(LanguageTokenType.ACTIVATE))
			{
				// capture as range
				AsRange = data.TokenRange;

				data.Dequeue();
				SourceRange underlyingTypeRange;
				ReadTypeName(data, out _UnderlyingType, out underlyingTypeRange);
				UnderlyingTypeRange = underlyingTypeRange;
			}

			// skip past eol
			data.SkipUpTo(LanguageTokenType.EOL, true);

			// read enums
			while (data.Parser.AddNextTokenQueue())
			{
				Token _Token = data.CurrentToken;
				if (_Token.Type == LanguageTokenType.END)
					break;

				EnumElement lEnumElement = new EnumElement();
				lEnumElement.Initialize(data);
				lEnumElement.Parse(data);
				AddNode(lEnumElement);
			}
			// finish
			SetEndPosition(data);
		}

		/// <summary>
		/// Deliberately empty so that the base implementation does not pull the following lines
		/// into the enum header queue.
		/// </summary>
		public override void GetExtraTokens(ParseData data)
		{
			// do nothing
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			Enumeration result = new Enumeration();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
	public class Event : DevExpress.SolriNex.StructuralParser.Event
	{
		private const string STR_Custom = "Custom";

		// class constructors
		public Event()
		{
			//nothing
		}

		// private methods
		protected override bool ReadParametersListStart(DevExpress.SolriNex.StructuralParser.ParseData data)
		{
			if (data == null)
				return false;

			if (!data.CurrentTokenMatches(LanguageTokenType.PARA_OPEN))
				return false;

			data.Dequeue();
			return true;
		}

		protected override void ReadParametersListEnd(DevExpress.SolriNex.StructuralParser.ParseData data)
		{
			if (data == null)
				return;

			if (!data.CurrentTokenMatches(LanguageTokenType.PARA_CLOSE))
				return;

			data.Dequeue();
		}

		private void ReadImplements(ParseData data)
		{
			// find implemented interface details
			IsExplicitInterfaceMember = false;
			ExpressionCollection implementsCollection = ExpressionParseHelper.ParseExpressionList(data, LanguageTokenType.IMPLEMENTS);
			if (implementsCollection == null || implementsCollection.Count == 0)
				return;

			IsExplicitInterfaceMember = true;
			for (int i = 0, count = implementsCollection.Count; i < count; i++)
			{
				AddImplementsExpression(implementsCollection[i]);
			}
		}

		// public methods
		public override void Parse(ParseData data)
		{
			// read attributes and access specifiers
			base.Parse(data);
			ReadAttributes(data);
			base.ReadAccessSpecifiers(data);

			// is there a Custom Event
			bool asCustomEvent = false;
			// The Custom keyword must be checked before SkipUpTo, which would discard it. Case is
			// ignored because VB keywords are case-insensitive.
			Token t = data.Queue.CurrentToken;
			if (t != null)
				if (String.Compare(t.EscapedValue, STR_Custom, true) == 0) asCustomEvent = true;

			// will probably always be event first
			data.SkipUpTo(LanguageTokenType.EVENT, true);

			// read name
			ReadNameAndRange(data, out _Name, out _NameRange);

			// read default type
			_MemberType = "Object";

			// read parameters
			if (data.CurrentTokenType == LanguageTokenType.PARA_OPEN)
			{
				ReadParameters(data);
			}

			// read next token
			if (data.CurrentTokenType == LanguageTokenType.ACTIVATE)
			{
				// move past int char
				data.Dequeue();

				// read type
				TokenQueueBase queue;
				ReadTypeName(data, out _MemberType, out _TypeRange, out queue);
				ParseMemberTypeReference(data, queue);
			}

			// read implementees
			ReadImplements(data);

			// A custom event has AddHandler, RemoveHandler and RaiseEvent blocks, so it becomes
			// the context that receives them as children.
			if (asCustomEvent)
				data.SetContext(this);

			// finish
			SetEndPosition(data);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			Event result = new Event();
			result.CloneDataFrom(this, options);
			return result;
		}

		// public properties
		public override MemberVisibility[] ValidVisibilities
		{
			get
			{
				return BaseValidVisibilities;
			}
		}
		public override bool VisibilityIsFixed
		{
			get
			{
				// Shared events report fixed visibility; all others may change it.
				if (IsStatic)
					return true;
				return false;
			}
		}
	}
	public class EventAdd : DevExpress.SolriNex.StructuralParser.EventAdd
	{
		public EventAdd()
		{}

		/// <summary>
		/// Parses the add accessor of a custom event and becomes the context so the statements in
		/// its body are nested under it.
		/// </summary>
		public override void Parse(ParseData data)
		{
			// access modifiers will cause the keyword to lose its spattern
			ReadAttributes(data);

			// skip over the 'add' keyword
			data.Dequeue();

			// resume backwards parsing to get the name of the event owner
			// !! When the original parser sees: Public Custom Event XXX(...)
			// !! it will eat through the word 'Custom', parse the event, then revert back to its context
			// !! point ('this' below). THIS is why the EventAdd, etc. below aren't finding their context.
			// !! Additionally, the File structure isn't patching in the original 'Custom' Event because
			// !! it's not really that important to the actually model
			ReadParameters(data);

			// set the context back to the Property
			data.SetContext(this);

			SetEndPosition(data);
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			EventAdd result = new EventAdd();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
	public class EventRaise : DevExpress.SolriNex.StructuralParser.EventRaise
	{
		public EventRaise()
		{}

		/// <summary>
		/// Parses the raise accessor of a custom event and becomes the context for the statements
		/// in its body.
		/// </summary>
		public override void Parse(ParseData data)
		{
			// access modifiers will cause the keyword to lose its spattern
			ReadAttributes(data);

			// skip over the 'raise' keyword
			data.Dequeue();

			// resume backwards parsing to get the name of the event owner
			// !! When the original parser sees: Public Custom Event XXX(...)
			// !! it will eat through the word 'Custom', parse the event, then revert back to its context
			// !! point ('this' below). THIS is why the EventRaise, etc. below aren't finding their context.
			// !! Additionally, the File structure isn't patching in the original 'Custom' Event because
			// !! it's not really that important to the actually model
			ReadParameters(data);

			// set the context back to the Property
			data.SetContext(this);

			SetEndPosition(data);
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			EventRaise result = new EventRaise();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
	public class EventRemove : DevExpress.SolriNex.StructuralParser.EventRemove
	{
		public EventRemove()
		{}

		/// <summary>
		/// Parses the remove accessor of a custom event and becomes the context for the statements
		/// in its body.
		/// </summary>
		public override void Parse(ParseData data)
		{
			// access modifiers will cause the keyword to lose its spattern
			ReadAttributes(data);

			// skip over the 'remove' keyword
			data.Dequeue();

			// resume backwards parsing to get the name of the event owner
			// !! When the original parser sees: Public Custom Event XXX(...)
			// !! it will eat through the word 'Custom', parse the event, then revert back to its context
			// !! point ('this' below). THIS is why the EventRemove, etc. below aren't finding their context.
			// !! Additionally, the File structure isn't patching in the original 'Custom' Event because
			// !! it's not really that important to the actually model
			ReadParameters(data);

			// set the context back to the Property
			data.SetContext(this);

			SetEndPosition(data);
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			EventRemove result = new EventRemove();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
	public class Interface : DevExpress.SolriNex.StructuralParser.Interface
	{
		// class constructors
		public Interface()
		{
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			Interface result = new Interface();
			result.CloneDataFrom(this, options);
			return result;
		}
	}

}

namespace RalsaBex
{
	using DevExpress.SolriNex.StructuralParser;
	/// <summary>
	/// The following collections add only a source range covering the whole list, such as the
	/// parentheses around type parameters. The range is unset until a caller assigns it.
	/// </summary>
	public class RangedTypeParameterCollection : DevExpress.SolriNex.StructuralParser.TypeParameterCollection
	{
		// members
		private SourceRange range;

		// class constructors
		public RangedTypeParameterCollection()
		{
		}

		// public properties
		public SourceRange Range
		{
			get { return range; }
			set { range = value; }
		}
	}
	public class RangedTypeParameterConstraintCollection : DevExpress.SolriNex.StructuralParser.TypeParameterConstraintCollection
	{
		// members
		private SourceRange range;

		// class constructors
		public RangedTypeParameterConstraintCollection()
		{
		}

		// public properties
		public SourceRange Range
		{
			get { return range; }
			set { range = value; }
		}
	}
	public class RangedExpressionCollection : DevExpress.SolriNex.StructuralParser.ExpressionCollection
	{
		// members
		private SourceRange range;

		// class constructors
		public RangedExpressionCollection()
		{
		}

		// public properties
		public SourceRange Range
		{
			get { return range; }
			set { range = value; }
		}
	}
	public class RangedLanguageElementCollection : DevExpress.SolriNex.StructuralParser.LanguageElementCollection
	{
		// members
		private SourceRange range;

		// class constructors
		public RangedLanguageElementCollection()
		{
		}

		// public properties
		public SourceRange Range
		{
			get { return range; }
			set { range = value; }
		}
	}
	namespace Basic
	{
		public class Struct : DevExpress.SolriNex.StructuralParser.Struct
		{
			// class constructors
			public Struct()
			{
			}

			/// <summary>
			/// Same Inherits and Implements line gathering as Class.GetExtraTokens, but tokens are
			/// read through data.TokenReader instead of the parser's tokenizer.
			/// </summary>
			public override void GetExtraTokens(ParseData data)
			{
				if (data.TokenReader.Eof)
					return;

				Token aCurrentToken = data.TokenReader.CurrentToken;

				// continue with inherits and implements lines
				while (aCurrentToken != null && (aCurrentToken.Type == LanguageTokenType.IMPLEMENTS || aCurrentToken.Type == LanguageTokenType.INHERITS))
				{
					// read all the way to the end of the line
					while (aCurrentToken != null && (aCurrentToken.Type != LanguageTokenType.EOL && aCurrentToken.Type != LanguageTokenType.COLON))
					{
						data.Enqueue(aCurrentToken);
						aCurrentToken = data.TokenReader.MoveForward();
					}

					if (aCurrentToken != null && (aCurrentToken.Type == LanguageTokenType.EOL || aCurrentToken.Type == LanguageTokenType.COLON))
					{
						data.Enqueue(aCurrentToken);
						aCurrentToken = data.TokenReader.MoveForward();
					}
				}
			}
			public override BaseElement Clone(ElementCloneOptions options)
			{
				Struct result = new Struct();
				result.CloneDataFrom(this, options);
				return result;
			}
		}
	}
}
