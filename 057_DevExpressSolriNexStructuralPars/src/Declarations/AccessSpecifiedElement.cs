/*
 * Holds a declaration's visibility, modifier flags, type parameter list and interface qualifier,
 * with the source range of each keyword. Flags and ranges live in one AccessSpecifiers object that
 * is made on first write. Reading a flag or range on an element without one therefore gives false
 * or SourceRange.Empty and makes nothing. The allowed visibilities follow the parent's element
 * type unless a list is set. The generic modifier and name qualifier are attached as detail nodes,
 * and each replacement detaches the one before it.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A declaration with a visibility and modifiers: a type, a member, a variable. It may be
	/// generic and may qualify its name with an interface (an explicit interface member).
	/// </summary>
	[Serializable]
	public abstract partial class AccessSpecifiedElement : DelimiterCapableBlock
	{
		/// <summary>
		/// Lists used by BaseValidVisibilities by place: class members and parentless elements may
		/// take all five, struct members lose the protected ones, and namespace-level declarations
		/// keep public and internal.
		/// </summary>
		static readonly MemberVisibility[] _TypeMemberVisibilities = new MemberVisibility[] {
			MemberVisibility.Public, MemberVisibility.ProtectedInternal, MemberVisibility.Protected,
			MemberVisibility.Internal, MemberVisibility.Private };
		static readonly MemberVisibility[] _StructMemberVisibilities = new MemberVisibility[] {
			MemberVisibility.Public, MemberVisibility.Internal, MemberVisibility.Private };
		static readonly MemberVisibility[] _NamespaceMemberVisibilities = new MemberVisibility[] {
			MemberVisibility.Public, MemberVisibility.Internal };
		static readonly MemberVisibility[] _InterfaceMemberVisibilities = new MemberVisibility[] {
			MemberVisibility.Public };
		static readonly MemberVisibility[] _LocalVisibilities = new MemberVisibility[] {
			MemberVisibility.Local };

		/// <summary>
		/// Starts as Private with the default flag set. Only the SetVisibility overload that takes
		/// a range clears that flag.
		/// </summary>
		MemberVisibility _Visibility = MemberVisibility.Private;
		bool _IsDefaultVisibility = true;
		AccessSpecifiers _AccessSpecifiers;
		GenericModifier _GenericModifier;
		Expression _NameQualifier;
		/// <summary>
		/// Null means the list follows the parent. A non-null array set through ValidVisibilities
		/// replaces that rule.
		/// </summary>
		MemberVisibility[] _ValidVisibilities;
		bool _IsExplicitInterfaceMember;

		protected AccessSpecifiedElement()
		{
		}

		/// <summary>
		/// Copies the declaration state after the base data. A source of another kind keeps only
		/// the base copy. The valid-visibility array is assigned, so both elements share one array.
		/// The generic modifier's clone goes through SetGenericModifier, so it becomes a detail
		/// node of the new element.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			AccessSpecifiedElement element = source as AccessSpecifiedElement;
			if (element == null)
				return;
			_Visibility = element._Visibility;
			_IsDefaultVisibility = element._IsDefaultVisibility;
			_ValidVisibilities = element._ValidVisibilities;
			_IsExplicitInterfaceMember = element._IsExplicitInterfaceMember;
			if (element._AccessSpecifiers != null)
				_AccessSpecifiers = element._AccessSpecifiers.Clone();
			if (element._GenericModifier != null)
				SetGenericModifier((GenericModifier)element._GenericModifier.Clone(options));
			if (element._NameQualifier != null)
				_NameQualifier = element._NameQualifier.Clone(options) as Expression;
		}

		#region Parsing
		/// <summary>
		/// Reads the modifiers at the start of the tokens, as the language writes them.
		/// </summary>
		protected void ReadAccessSpecifiers(ParseData data)
		{
			// With no data, no parser or no element parser, nothing is read and the element keeps
			// the modifiers it has.
			ElementParserBase parser = data == null || data.Parser == null ? null : data.Parser.ElementParser;
			if (parser != null)
				parser.ReadAccessSpecifiers(data, this);
		}
		/// <summary>
		/// Reads the type parameter list at the start of the tokens, if one stands there.
		/// </summary>
		protected void ParseGenericModifier(ParseData data)
		{
			ElementParserBase parser = data == null || data.Parser == null ? null : data.Parser.ElementParser;
			// A null result leaves any generic modifier already set in place.
			GenericModifier modifier = parser == null ? null : parser.ParseGenericModifier(data);
			if (modifier != null)
				SetGenericModifier(modifier);
		}
		#endregion

		#region Visibility
		public MemberVisibility Visibility
		{
			get { return _Visibility; }
			set { _Visibility = value; }
		}
		/// <summary>
		/// Changes only the value: IsDefaultVisibility and the keyword range stay as they are. A
		/// visibility set this way still counts as default unless that flag is cleared.
		/// </summary>
		public void SetVisibility(MemberVisibility visibility)
		{
			_Visibility = visibility;
		}
		/// <summary>
		/// Sets a visibility written in the source, with the range of its keyword.
		/// </summary>
		public void SetVisibility(MemberVisibility visibility, SourceRange range)
		{
			_Visibility = visibility;
			_IsDefaultVisibility = false;
			// Goes through the AccessSpecifiers property, which makes the object if none exists
			// yet.
			AccessSpecifiers.SetVisibilityRange(range);
		}
		public void SetVisibility(MemberVisibility visibility, Token token)
		{
			// A null token falls back to the overload without a range, so the visibility stays
			// marked as default.
			if (token == null)
				SetVisibility(visibility);
			else
				SetVisibility(visibility, token.Range);
		}
		/// <summary>
		/// True when no visibility is written in the source: the language's default applies.
		/// </summary>
		public bool IsDefaultVisibility
		{
			get { return _IsDefaultVisibility; }
			set { _IsDefaultVisibility = value; }
		}
		public SourceRange VisibilityRange
		{
			get { return _AccessSpecifiers == null ? SourceRange.Empty : _AccessSpecifiers.VisibilityRange; }
		}
		/// <summary>
		/// The source model image of the visibility (public 109, protected internal 36, internal 28,
		/// protected 35, private 33).
		/// </summary>
		public int GetVisibilityImageIndex()
		{
			// Both spellings of the combined and assembly-level visibilities share one image.
			// Public, and any value not listed here such as Local, falls through to 109.
			switch (_Visibility)
			{
				case MemberVisibility.ProtectedInternal:
				case MemberVisibility.ProtectedFriend:
					return 36;
				case MemberVisibility.Internal:
				case MemberVisibility.Friend:
					return 28;
				case MemberVisibility.Protected:
					return 35;
				case MemberVisibility.Private:
					return 33;
			}
			return 109;
		}
		/// <summary>
		/// The visibilities that the place of the declaration allows: inside an interface only
		/// public, inside a struct no protected ones, at namespace level public and internal, for a
		/// local none but local.
		/// </summary>
		protected MemberVisibility[] BaseValidVisibilities
		{
			get
			{
				// Without a parent the element is treated as a class member, so all five
				// class-member visibilities are allowed.
				LanguageElement parent = Parent;
				if (parent == null)
					return _TypeMemberVisibilities;
				switch (parent.ElementType)
				{
					case LanguageElementType.Interface:
						return _InterfaceMemberVisibilities;
					case LanguageElementType.Struct:
						return _StructMemberVisibilities;
					case LanguageElementType.Namespace:
					case LanguageElementType.SourceFile:
						return _NamespaceMemberVisibilities;
				}
				// Interface and struct parents were handled above, so this catches the other type
				// declarations. Any other parent, such as a method or a block, makes the element a
				// local that allows only Local.
				if (parent is TypeDeclaration)
					return _TypeMemberVisibilities;
				return _LocalVisibilities;
			}
		}
		public virtual MemberVisibility[] ValidVisibilities
		{
			// Example: an element inside a struct with no list of its own gets public, internal
			// and private, so SupportsVisibility(Protected) is false.
			get { return _ValidVisibilities != null ? _ValidVisibilities : BaseValidVisibilities; }
			set { _ValidVisibilities = value; }
		}
		public MemberVisibility[] GetValidVisibilities()
		{
			return ValidVisibilities;
		}
		public bool SupportsVisibility(MemberVisibility visibility)
		{
			// Looks the value up in the list ValidVisibilities returns, so an explicit list set on
			// the element is honoured.
			return Array.IndexOf(ValidVisibilities, visibility) >= 0;
		}
		/// <summary>
		/// True when the visibility of the declaration can't be changed: an interface member, an
		/// explicit interface member, or a place that allows one visibility only.
		/// </summary>
		public virtual bool VisibilityIsFixed
		{
			// Example: a method in an interface sees the one-item Public list and a local sees the
			// one-item Local list, so both are fixed without any flag.
			get { return IsExplicitInterfaceMember || ValidVisibilities.Length <= 1; }
		}
		#endregion

		#region Modifiers
		public AccessSpecifiers AccessSpecifiers
		{
			get
			{
				// Made on first access, so callers can set flags and ranges without a null check.
				// The setter may put null back, which Has and GetRange treat as no modifiers.
				if (_AccessSpecifiers == null)
					_AccessSpecifiers = new AccessSpecifiers();
				return _AccessSpecifiers;
			}
			set { _AccessSpecifiers = value; }
		}
		public void SetAccessSpecifiers(AccessSpecifiers accessSpecifiers)
		{
			_AccessSpecifiers = accessSpecifiers;
		}
		public bool HasAccessSpecifiers
		{
			// False both with no object and with an object that holds no modifiers. Reading here
			// never makes the object.
			get { return _AccessSpecifiers != null && !_AccessSpecifiers.IsEmpty; }
		}
		bool Has(AccessSpecifiersFlags flag)
		{
			// Reads through the field, not the property, so a missing AccessSpecifiers stays null.
			return _AccessSpecifiers != null && _AccessSpecifiers.Has(flag);
		}
		void Set(AccessSpecifiersFlags flag, bool value)
		{
			// Writing through the property makes the AccessSpecifiers object even when the value
			// written is false.
			AccessSpecifiers.Set(flag, value);
		}
		/// <summary>
		/// Static, abstract, read-only, write-only and const are virtual, so a derived declaration
		/// may answer them another way. AbstractRange below reads the possibly overridden
		/// IsAbstract.
		/// </summary>
		public virtual bool IsStatic { get { return Has(AccessSpecifiersFlags.Static); } set { Set(AccessSpecifiersFlags.Static, value); } }
		public virtual bool IsAbstract { get { return Has(AccessSpecifiersFlags.Abstract); } set { Set(AccessSpecifiersFlags.Abstract, value); } }
		public bool IsVirtual { get { return Has(AccessSpecifiersFlags.Virtual); } set { Set(AccessSpecifiersFlags.Virtual, value); } }
		public bool IsOverride { get { return Has(AccessSpecifiersFlags.Override); } set { Set(AccessSpecifiersFlags.Override, value); } }
		public bool IsSealed { get { return Has(AccessSpecifiersFlags.Sealed); } set { Set(AccessSpecifiersFlags.Sealed, value); } }
		public bool IsNew { get { return Has(AccessSpecifiersFlags.New); } set { Set(AccessSpecifiersFlags.New, value); } }
		public bool IsExtern { get { return Has(AccessSpecifiersFlags.Extern); } set { Set(AccessSpecifiersFlags.Extern, value); } }
		public virtual bool IsReadOnly { get { return Has(AccessSpecifiersFlags.ReadOnly); } set { Set(AccessSpecifiersFlags.ReadOnly, value); } }
		public virtual bool IsWriteOnly { get { return Has(AccessSpecifiersFlags.WriteOnly); } set { Set(AccessSpecifiersFlags.WriteOnly, value); } }
		public bool IsUnsafe { get { return Has(AccessSpecifiersFlags.Unsafe); } set { Set(AccessSpecifiersFlags.Unsafe, value); } }
		public bool IsPartial { get { return Has(AccessSpecifiersFlags.Partial); } set { Set(AccessSpecifiersFlags.Partial, value); } }
		public bool IsVolatile { get { return Has(AccessSpecifiersFlags.Volatile); } set { Set(AccessSpecifiersFlags.Volatile, value); } }
		public virtual bool IsConst { get { return Has(AccessSpecifiersFlags.Const); } set { Set(AccessSpecifiersFlags.Const, value); } }
		public bool IsConstVolatile { get { return Has(AccessSpecifiersFlags.ConstVolatile); } set { Set(AccessSpecifiersFlags.ConstVolatile, value); } }
		public bool IsOverloads { get { return Has(AccessSpecifiersFlags.Overloads); } set { Set(AccessSpecifiersFlags.Overloads, value); } }
		public bool IsWithEvents { get { return Has(AccessSpecifiersFlags.WithEvents); } set { Set(AccessSpecifiersFlags.WithEvents, value); } }
		public bool IsDefault { get { return Has(AccessSpecifiersFlags.Default); } set { Set(AccessSpecifiersFlags.Default, value); } }
		public bool IsAuto { get { return Has(AccessSpecifiersFlags.Auto); } set { Set(AccessSpecifiersFlags.Auto, value); } }
		public bool IsRegister { get { return Has(AccessSpecifiersFlags.Register); } set { Set(AccessSpecifiersFlags.Register, value); } }
		public bool IsInline { get { return Has(AccessSpecifiersFlags.Inline); } set { Set(AccessSpecifiersFlags.Inline, value); } }
		public bool IsExplicit { get { return Has(AccessSpecifiersFlags.Explicit); } set { Set(AccessSpecifiersFlags.Explicit, value); } }
		public bool IsFriend { get { return Has(AccessSpecifiersFlags.Friend); } set { Set(AccessSpecifiersFlags.Friend, value); } }
		public bool IsTypeDef { get { return Has(AccessSpecifiersFlags.TypeDef); } set { Set(AccessSpecifiersFlags.TypeDef, value); } }
		public bool IsMutable { get { return Has(AccessSpecifiersFlags.Mutable); } set { Set(AccessSpecifiersFlags.Mutable, value); } }
		#endregion

		#region Modifier ranges
		/// <summary>
		/// Gives SourceRange.Empty when there are no modifiers, without making the object.
		/// </summary>
		SourceRange GetRange(AccessSpecifiersFlags flag)
		{
			return _AccessSpecifiers == null ? SourceRange.Empty : _AccessSpecifiers.GetRange(flag);
		}
		public void SetStaticRange(SourceRange range) { AccessSpecifiers.SetRange(AccessSpecifiersFlags.Static, range); }
		public void SetSealedRange(SourceRange range) { AccessSpecifiers.SetRange(AccessSpecifiersFlags.Sealed, range); }
		/// <summary>
		/// One range holds the keyword that makes the declaration virtual, override or abstract.
		/// </summary>
		public void SetVirtualOverrideAbstractRange(SourceRange range) { AccessSpecifiers.SetRange(AccessSpecifiersFlags.Virtual, range); }
		public void SetNewRange(SourceRange range) { AccessSpecifiers.SetRange(AccessSpecifiersFlags.New, range); }
		public void SetReadOnlyRange(SourceRange range) { AccessSpecifiers.SetRange(AccessSpecifiersFlags.ReadOnly, range); }
		public void SetWriteOnlyRange(SourceRange range) { AccessSpecifiers.SetRange(AccessSpecifiersFlags.WriteOnly, range); }
		public void SetWithEventsRange(SourceRange range) { AccessSpecifiers.SetRange(AccessSpecifiersFlags.WithEvents, range); }
		public void SetOverloadsRange(SourceRange range) { AccessSpecifiers.SetRange(AccessSpecifiersFlags.Overloads, range); }
		public void SetDefaultRange(SourceRange range) { AccessSpecifiers.SetRange(AccessSpecifiersFlags.Default, range); }
		public void SetUnsafeRange(SourceRange range) { AccessSpecifiers.SetRange(AccessSpecifiersFlags.Unsafe, range); }
		public void SetExternRange(SourceRange range) { AccessSpecifiers.SetRange(AccessSpecifiersFlags.Extern, range); }
		public void SetConstRange(SourceRange range) { AccessSpecifiers.SetRange(AccessSpecifiersFlags.Const, range); }
		/// <summary>
		/// The token overloads pass SourceRange.Empty for a null token instead of reading its
		/// Range.
		/// </summary>
		public void SetStaticRange(Token token) { SetStaticRange(RangeOf(token)); }
		public void SetSealedRange(Token token) { SetSealedRange(RangeOf(token)); }
		public void SetVirtualOverrideAbstractRange(Token token) { SetVirtualOverrideAbstractRange(RangeOf(token)); }
		public void SetNewRange(Token token) { SetNewRange(RangeOf(token)); }
		public void SetReadOnlyRange(Token token) { SetReadOnlyRange(RangeOf(token)); }
		public void SetWriteOnlyRange(Token token) { SetWriteOnlyRange(RangeOf(token)); }
		public void SetWithEventsRange(Token token) { SetWithEventsRange(RangeOf(token)); }
		public void SetOverloadsRange(Token token) { SetOverloadsRange(RangeOf(token)); }
		public void SetDefaultRange(Token token) { SetDefaultRange(RangeOf(token)); }
		static SourceRange RangeOf(Token token)
		{
			return token == null ? SourceRange.Empty : token.Range;
		}
		public SourceRange StaticRange { get { return GetRange(AccessSpecifiersFlags.Static); } }
		public SourceRange SealedRange { get { return GetRange(AccessSpecifiersFlags.Sealed); } }
		/// <summary>
		/// The one shared range is kept under the Virtual flag, whichever of the three keywords it
		/// holds.
		/// </summary>
		public SourceRange VirtualOverrideAbstractRange { get { return GetRange(AccessSpecifiersFlags.Virtual); } }
		/// <summary>
		/// Each of these three gives the shared range only when its own flag is set. Example: after
		/// IsOverride = true and SetVirtualOverrideAbstractRange(r), OverrideRange is r while
		/// VirtualRange and AbstractRange are SourceRange.Empty.
		/// </summary>
		public SourceRange VirtualRange { get { return IsVirtual ? VirtualOverrideAbstractRange : SourceRange.Empty; } }
		public SourceRange OverrideRange { get { return IsOverride ? VirtualOverrideAbstractRange : SourceRange.Empty; } }
		public SourceRange AbstractRange { get { return IsAbstract ? VirtualOverrideAbstractRange : SourceRange.Empty; } }
		public SourceRange NewRange { get { return GetRange(AccessSpecifiersFlags.New); } }
		public SourceRange ReadOnlyRange { get { return GetRange(AccessSpecifiersFlags.ReadOnly); } }
		public SourceRange WriteOnlyRange { get { return GetRange(AccessSpecifiersFlags.WriteOnly); } }
		public SourceRange WithEventsRange { get { return GetRange(AccessSpecifiersFlags.WithEvents); } }
		public SourceRange OverloadsRange { get { return GetRange(AccessSpecifiersFlags.Overloads); } }
		public SourceRange DefaultRange { get { return GetRange(AccessSpecifiersFlags.Default); } }
		public SourceRange UnsafeRange { get { return GetRange(AccessSpecifiersFlags.Unsafe); } }
		public SourceRange ExternRange { get { return GetRange(AccessSpecifiersFlags.Extern); } }
		public SourceRange ConstRange { get { return GetRange(AccessSpecifiersFlags.Const); } }
		#endregion

		#region Generics
		public GenericModifier GenericModifier
		{
			get { return _GenericModifier; }
		}
		public void SetGenericModifier(GenericModifier genericModifier)
		{
			// Detaches the old modifier before storing the new one, so the element never holds two
			// as detail nodes. Passing null just removes the current one.
			if (_GenericModifier != null)
				RemoveDetailNode(_GenericModifier);
			_GenericModifier = genericModifier;
			if (genericModifier != null)
				AddDetailNode(genericModifier);
		}
		public bool IsGeneric
		{
			// A modifier with an empty type parameter list counts as not generic.
			get { return _GenericModifier != null && _GenericModifier.TypeParameters.Count > 0; }
		}
		public TypeParameterCollection TypeParameters
		{
			// Without a modifier, each call returns a new empty collection that isn't stored, so
			// items added to it are not kept on the element.
			get { return _GenericModifier == null ? new TypeParameterCollection() : _GenericModifier.TypeParameters; }
		}
		#endregion

		#region Name qualifier
		/// <summary>
		/// The interface that qualifies the name of an explicit interface member, or null.
		/// </summary>
		public Expression NameQualifier
		{
			get { return _NameQualifier; }
			set
			{
				// Same detach-then-attach order as SetGenericModifier. Setting null removes the
				// qualifier.
				if (_NameQualifier != null)
					RemoveDetailNode(_NameQualifier);
				_NameQualifier = value;
				if (value != null)
					AddDetailNode(value);
			}
		}
		/// <summary>
		/// True for a member that implements an interface member explicitly: its name is qualified
		/// by the interface (C#) or it has an Implements clause (VB).
		/// </summary>
		public bool IsExplicitInterfaceMember
		{
			// Either the flag or a qualifier makes this true, so setting false changes nothing
			// while a NameQualifier is present.
			get { return _IsExplicitInterfaceMember || _NameQualifier != null; }
			set { _IsExplicitInterfaceMember = value; }
		}
		#endregion

		#region Scope
		/// <summary>
		/// The namespace that holds the declaration, or null.
		/// </summary>
		public Namespace GetNamespace()
		{
			// Null when GetParent finds no Namespace element or what it returns is not a
			// Namespace.
			return GetParent(LanguageElementType.Namespace) as Namespace;
		}
		public Namespace GetParentNamespace()
		{
			// Same result as GetNamespace.
			return GetNamespace();
		}
		public bool InsideInterface
		{
			// Asks GetParent for an Interface element, while BaseValidVisibilities checks only the
			// immediate Parent.
			get { return GetParent(LanguageElementType.Interface) != null; }
		}
		/// <summary>
		/// The variables (fields and locals) declared in the declaration's subtree.
		/// </summary>
		public IEnumerable<BaseVariable> AllVariables
		{
			get
			{
				// The result is lazy: the subtree is walked again each time it is enumerated, so
				// later edits to the tree show up.
				foreach (LanguageElement element in this)
				{
					BaseVariable variable = element as BaseVariable;
					// Parameters are left to AllParameters. When the declaration is itself a
					// variable it is skipped, so only variables inside it are returned.
					if (variable != null && !variable.IsParameter && !ReferenceEquals(variable, this))
						yield return variable;
				}
			}
		}
		/// <summary>
		/// The parameters declared in the declaration's subtree: its own, and those of the
		/// accessors, anonymous methods and lambdas it holds.
		/// </summary>
		public IEnumerable<Param> AllParameters
		{
			get
			{
				foreach (LanguageElement element in this)
				{
					Param parameter = element as Param;
					// No self check here, unlike AllVariables, so every Param met in the walk is
					// returned.
					if (parameter != null)
						yield return parameter;
				}
			}
		}
		#endregion
	}
}
