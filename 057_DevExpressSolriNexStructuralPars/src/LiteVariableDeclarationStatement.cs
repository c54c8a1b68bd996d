/*
 * Models syntax-tree nodes for variable-like elements (local declarations, initialized and
 * implicit variables, query identifiers, implicitly typed lambda parameters) and for handler
 * statements, each owning its child expressions. Every child setter links the child back through
 * SetParent, and constructors, cloning, child replacement and deserialization all assign children
 * through those setters. Clone creates an empty instance of the exact class and then runs the
 * CloneDataFrom chain, so base data is copied before each subclass adds its own. WriteData and
 * ReadData stream fields in one fixed order, with each subclass appending its fields after its
 * base's, so both sides must change together.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteVariableDeclarationStatement: LiteStatement, IVariableDeclarationStatement, IHasArrayNameModifier
	{
		private string _Name = null;
		/// <summary>
		/// Bit set behind IsImplicit and IsReturnedValue; it is written and read back as a single
		/// byte, so every flag in use must fit in eight bits.
		/// </summary>
		protected LocalDeclarationFlags _Flags = LocalDeclarationFlags.None;
		protected LiteTypeReferenceExpression _Type;
		/// <summary>
		/// Stays null until a modifier is added or the Modifiers property is read, so both null and
		/// an empty collection mean no modifiers.
		/// </summary>
		private IElementCollection _Modifiers = null;
		private LiteExpression _NameQualifier = null;
		private LiteExpression _IterationExpression = null;
		private bool _IsTypeDef;
		/// <summary>
		/// When true, the type is left out of visiting and child enumeration, although it is still
		/// stored, cloned and serialized.
		/// </summary>
		private bool _IsObjectCreationInit;
		private bool _IsFixedSizeBuffer;
		public LiteVariableDeclarationStatement() {}
		/// <summary>
		/// The type goes through SetType so its parent becomes this declaration; a null type is
		/// allowed and leaves the declaration untyped.
		/// </summary>
		public LiteVariableDeclarationStatement(string name, LiteTypeReferenceExpression type): base() { 
			_Name = name;
			SetType(type);
		}
		/// <summary>
		/// Visits the type, then the qualifier, then each modifier, which is the same order in
		/// which GetAllChildren yields them.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if(_Type != null && !IsObjectCreationInit)
				visitor.Visit(_Type);
			if(_NameQualifier != null)
				visitor.Visit(_NameQualifier);
			if(_Modifiers != null)
				LiteModelUtils.VisitNodeList(_Modifiers, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_Type != null && !IsObjectCreationInit)
				yield return _Type;
			if(_NameQualifier != null)
				yield return _NameQualifier;
			if(_Modifiers != null) {
				foreach(IElement child in _Modifiers)
					yield return child;
			}
		}
		/// <summary>
		/// Null clears the type; a non-null type is re-parented to this node.
		/// </summary>
		protected void SetType(LiteTypeReferenceExpression type) { 
			_Type = type;
			if (_Type != null)
				_Type.SetParent(this);
		}
		/// <summary>
		/// Ignores null and creates the collection on first use, so a declaration with no modifiers
		/// never allocates one here.
		/// </summary>
		protected void AddModifier(LiteElement modifier) {
			if(modifier == null)
				return;
			if(_Modifiers == null)
				_Modifiers = new LiteElementCollection();
			LiteElementHelper.AddElement(this, _Modifiers, modifier);
		}
		/// <summary>
		/// Appends to any modifiers already present; the argument is cast to NodeList, so any other
		/// IElementCollection implementation throws InvalidCastException.
		/// </summary>
		public void SetModifiers(IElementCollection modifiers) { 
			if(modifiers == null)
				return;
			LiteElementHelper.AddElements(this, Modifiers, (NodeList)modifiers);
		}
		protected void SetIterationExpression(LiteExpression iteration) {
			_IterationExpression = iteration;
			if (_IterationExpression != null) _IterationExpression.SetParent(this);
		}
		/// <summary>
		/// Children are deep-cloned and re-parented to the clone rather than shared.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source of another class contributes only the base statement data, leaving this
			// declaration's own fields as they were.
			if(!(source is LiteVariableDeclarationStatement))
				return;
			LiteVariableDeclarationStatement decl = (LiteVariableDeclarationStatement)source;
			_Name = decl._Name;
			_Flags = decl._Flags;
			if(decl._Type != null)
				SetType(decl._Type.Clone(options) as LiteTypeReferenceExpression);
			if(decl._NameQualifier != null)
				SetNameQualifier(decl._NameQualifier.Clone(options) as LiteExpression);
			if(decl._IterationExpression != null)
				SetIterationExpression(decl._IterationExpression.Clone(options) as LiteExpression);
			// Only a non-empty collection is copied, so cloning a declaration whose collection is
			// empty leaves the clone's field null.
			if(decl._Modifiers != null && decl._Modifiers.Count > 0)
				SetModifiers(decl._Modifiers.DeepClone());
			_IsTypeDef = decl._IsTypeDef;
			_IsObjectCreationInit = decl._IsObjectCreationInit;
			_IsFixedSizeBuffer = decl._IsFixedSizeBuffer;
		}
		protected void SetNameQualifier(LiteExpression expression) {
			_NameQualifier = expression;
			if(_NameQualifier == null)
				return;
			_NameQualifier.SetParent(this);
		}
		/// <summary>
		/// The type is compared first and the qualifier second, but the modifier check runs on its
		/// own, so an element found in both places is replaced in both. A replacement of the wrong
		/// class becomes null through the as cast.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(_Type == oldElement)
				SetType(newElement as LiteTypeReferenceExpression);
			else if(_NameQualifier == oldElement)
				SetNameQualifier(newElement as LiteExpression);
			if(_Modifiers != null && LiteElementHelper.Contains((NodeList)_Modifiers, oldElement))
				LiteElementHelper.Replace((NodeList)_Modifiers, oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Starts from an empty instance so that CloneDataFrom fills every field, including the
			// base data.
			LiteVariableDeclarationStatement clone = new LiteVariableDeclarationStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Reads in exactly the order WriteData writes: flag byte, type, modifiers, qualifier,
			// iteration expression, then the three booleans.
			_Flags = (LocalDeclarationFlags)reader.ReadByte();
			SetType((LiteTypeReferenceExpression)LiteElement.Read(reader));
			this.ReadElements<IElementCollection>(ref _Modifiers, reader);
			SetNameQualifier((LiteExpression)LiteElement.Read(reader));
			SetIterationExpression((LiteExpression)LiteElement.Read(reader));
			_IsTypeDef = reader.ReadBoolean();
			_IsObjectCreationInit = reader.ReadBoolean();
			_IsFixedSizeBuffer = reader.ReadBoolean();
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// Any change in this order or in the field set breaks reading of streams written
			// before it.
			writer.Write((byte)_Flags);
			LiteElement.Write(writer, _Type);
			LiteElement.Write(writer, _Modifiers);
			LiteElement.Write(writer, _NameQualifier);
			LiteElement.Write(writer, _IterationExpression);
			writer.Write(_IsTypeDef);
			writer.Write(_IsObjectCreationInit);
			writer.Write(_IsFixedSizeBuffer);
		}
		
		/// <summary>
		/// Each overload defers to the type reference and answers false when there is none, for
		/// example for an implicit variable built without a type.
		/// </summary>
		public bool Is(string fullTypeName) { return Type == null ? false : Type.Is(fullTypeName); }
		public bool Is(ITypeElement type) { return Type == null ? false : Type.Is(type); }
		public bool Is(Type type) { return Type == null ? false : Type.Is(type); }
		public bool Is(ISourceTreeResolver resolver, string fullTypeName) { return Type == null ? false : Type.Is(resolver, fullTypeName); }
		
		public override string Name { get { return _Name; } set { _Name = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Variable; } }
		public override int ImageIndex { get { return (int)WinControlImageIndex.Variable; } }
		public ITypeReferenceExpression Type { get { return _Type; } }
		/// <summary>
		/// Reading this property creates an empty collection, so it never returns null, but a
		/// declaration that was empty then writes a collection rather than null.
		/// </summary>
		public IElementCollection Modifiers {
			get {
				if(_Modifiers == null)
					_Modifiers = new LiteElementCollection();
				return _Modifiers;
			}
		}
		/// <summary>
		/// Returns the same collection object as the public Modifiers property, creating it the
		/// same way.
		/// </summary>
		ICollection IHasArrayNameModifier.Modifiers {
			get {
				if (_Modifiers == null)
					_Modifiers = new LiteElementCollection();
				return _Modifiers;
			}
		}
		/// <summary>
		/// Defaults for plain declarations; LiteInitializedVariableStatement overrides Expression
		/// to return its initializer.
		/// </summary>
		public virtual bool IsConst { get { return false; } }
		public virtual IExpression Expression { get { return null; } }
		
		public bool IsImplicit {
			get { return (_Flags & LocalDeclarationFlags.Implicit) == LocalDeclarationFlags.Implicit; }
			// Setting true ORs in the Implicit bit and setting false masks it out, so with both
			// Implicit and ReturnValue set, IsImplicit = false leaves only ReturnValue.
			set { if(value) _Flags |= LocalDeclarationFlags.Implicit; else _Flags &= ~LocalDeclarationFlags.Implicit; }
		}
		public bool IsReturnedValue {
			get { return (_Flags & LocalDeclarationFlags.ReturnValue) == LocalDeclarationFlags.ReturnValue; }
			set { if(value) _Flags |= LocalDeclarationFlags.ReturnValue; else _Flags &= ~LocalDeclarationFlags.ReturnValue; }
		}
		public bool IsLocal { get { return true; } }
		public bool IsField { get { return false; } }
		public bool IsParameter { get { return false; } }
		public bool IsTypeDef { get { return _IsTypeDef; } set {  _IsTypeDef = value; } }
		public bool IsObjectCreationInit { get { return _IsObjectCreationInit; } set {  _IsObjectCreationInit = value; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsAspxTag { get { return false; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsRunAtServer { get { return false; } }
		public bool IsFixedSizeBuffer { get { return _IsFixedSizeBuffer; } set { _IsFixedSizeBuffer = value; } }
		public virtual bool IsBitField { get { return false; } }
		public virtual IExpression BitFieldSize { get { return null; } }
		public virtual bool IsVolatile { get { return false; } }
		public IExpression NameQualifier { get { return null; } set { SetNameQualifier(value as LiteExpression); } }
		/// <summary>
		/// True once an iteration expression has been set by the setter, by cloning or by ReadData.
		/// </summary>
		public bool HasIterationExpression { get { return IterationExpression != null; } }
		public IExpression IterationExpression { get { return _IterationExpression; } set { SetIterationExpression(value as LiteExpression); } }
	}
	[Serializable]
	class LiteInitializedVariableStatement: LiteVariableDeclarationStatement {
		private LiteExpression _Expression = null;
		public LiteInitializedVariableStatement() {}
		public LiteInitializedVariableStatement(string name, LiteTypeReferenceExpression type, LiteExpression expression): base(name, type) { 
			SetExpression(expression);
		}
		protected void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if (_Expression == null) return;
			_Expression.SetParent(this);
		}
		/// <summary>
		/// The initializer is cloned only from another initialized variable; other sources give
		/// only the base declaration data.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteInitializedVariableStatement))
				return;
			LiteInitializedVariableStatement initVarStmt = (LiteInitializedVariableStatement)source;
			if (initVarStmt._Expression != null)
				SetExpression(initVarStmt._Expression.Clone(options) as LiteExpression);
		}
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		/// <summary>
		/// Wraps the base call in an ordinary method, so the iterator below reaches the base
		/// children without a base access inside its own body.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_Expression != null)
				yield return _Expression;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteInitializedVariableStatement clone = new LiteInitializedVariableStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		/// <summary>
		/// The initializer is matched first; any other element falls through to the base rules for
		/// type, qualifier and modifiers.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Expression == oldElement) {
				SetExpression(newElement as LiteExpression);
			}
			else
				base.ReplaceChild(oldElement, newElement);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// The initializer is read after all base fields, matching WriteData, which writes it
			// last.
			SetExpression((LiteExpression)LiteElement.Read(reader));
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
		}
		public override IExpression Expression { get { return _Expression; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.InitializedVariable; } }
	}
	[Serializable]
	class LiteImplicitVariableStatement: LiteInitializedVariableStatement, IImplicitVariable {
		public LiteImplicitVariableStatement() {}
		/// <summary>
		/// For example, new LiteImplicitVariableStatement("x") chains to base("x", null, null): the
		/// name is set, there is no type and no initializer, and every Is overload returns false.
		/// </summary>
		public LiteImplicitVariableStatement(string name) : this(name, null) {}
		public LiteImplicitVariableStatement(string name, LiteExpression expression) : base(name, null, expression) {}
		public LiteImplicitVariableStatement(string name, LiteTypeReferenceExpression type, LiteExpression expression) : base(name, type, expression) {}
		/// <summary>
		/// The name is copied again only when the source is an implicit variable.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			// The base chain has already copied the name, type, flags, modifiers and initializer
			// before the name is assigned through the Name property.
			base.CloneDataFrom(source, options);
			if(source is LiteImplicitVariableStatement)
				Name = source.Name;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteImplicitVariableStatement clone = new LiteImplicitVariableStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		/// <summary>
		/// These overrides add no fields, so the stream layout matches
		/// LiteInitializedVariableStatement's.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ImplicitVariable; } }
	}
	[Serializable]
	class LiteLambdaImplicitlyTypedParam: LiteParameterElement, ILambdaImplicitlyTypedParam {
		public LiteLambdaImplicitlyTypedParam() {}
		/// <summary>
		/// The base class is LiteParameterElement, so cloning and serialization rely entirely on
		/// that class's chain.
		/// </summary>
		public LiteLambdaImplicitlyTypedParam(string name) : base(name, null) {}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteLambdaImplicitlyTypedParam clone = new LiteLambdaImplicitlyTypedParam();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.LambdaImplicitlyTypedParam; } }
	}
	[Serializable]
	class LiteQueryIdent: LiteInitializedVariableStatement, IQueryIdent {
		public LiteQueryIdent() {}
		/// <summary>
		/// Takes the type before the name, the reverse of the base constructor's order, and swaps
		/// them when chaining.
		/// </summary>
		public LiteQueryIdent(LiteTypeReferenceExpression type, string name, LiteExpression expression) : base(name, type, expression) {}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteQueryIdent clone = new LiteQueryIdent();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.QueryIdent; } }
	}
	[Serializable]
	abstract class LiteHandlerStatement : LiteStatement, IHandlerStatement {
		private LiteExpression _Expression;
		private LiteExpression _AddressOfExpression;
		protected LiteHandlerStatement() {}
		public LiteHandlerStatement(LiteExpression expression, LiteExpression addressOfExpression) : base() { 
			SetExpression(expression);
			SetAddressOfExpression(addressOfExpression);
		}
		/// <summary>
		/// An element matching neither child is ignored; a replacement that is not a LiteExpression
		/// becomes null.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
			else if(_AddressOfExpression == oldElement)
				SetAddressOfExpression(newElement as LiteExpression);
		}
		protected override void Accept(IElementVisitor visitor) {
			if(_Expression != null)
				visitor.Visit(_Expression);
			if(_AddressOfExpression != null)
				visitor.Visit(_AddressOfExpression);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_Expression != null)
				yield return _Expression;
			if(_AddressOfExpression != null)
				yield return _AddressOfExpression;
		}
		protected void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if (_Expression != null) _Expression.SetParent(this);
		}
		protected void SetAddressOfExpression(LiteExpression expression) {
			_AddressOfExpression = expression;
			if (_AddressOfExpression != null) _AddressOfExpression.SetParent(this);
		}
		/// <summary>
		/// A missing child is left null in the clone. The base clone step copies the base data first.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			// A source that is not a handler statement contributes only the base statement data.
			base.CloneDataFrom(source, options);
			if(!(source is LiteHandlerStatement))
				return;
			LiteHandlerStatement handler = (LiteHandlerStatement)source;
			if(handler._Expression != null)
				SetExpression(handler._Expression.Clone(options) as LiteExpression);
			if(handler._AddressOfExpression != null)
				SetAddressOfExpression(handler._AddressOfExpression.Clone(options) as LiteExpression);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Reads the two expressions in the order WriteData writes them, after the base fields.
			SetExpression((LiteExpression)LiteElement.Read(reader));
			SetAddressOfExpression((LiteExpression)LiteElement.Read(reader));
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
			LiteElement.Write(writer, _AddressOfExpression);
		}
		public IExpression Expression { get { return _Expression; } }
		/// <summary>
		/// Virtual, so subclasses can report a different address expression than the one stored.
		/// </summary>
		public virtual IExpression AddressExpression { get { return _AddressOfExpression; } }
	}
	[Serializable]
	class LiteAddHandlerStatement: LiteHandlerStatement, IAddHandlerStatement {
		public LiteAddHandlerStatement() {}
		public LiteAddHandlerStatement(LiteExpression expression, LiteExpression addressOfExpression) : base(expression, addressOfExpression) { }
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteAddHandlerStatement clone = new LiteAddHandlerStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AddHandler; } }
		public override int ImageIndex { get { return (int)WinControlImageIndex.Event; } }
	}
}
