using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// What the core contexts ask of the code at the caret: the element it is in, and what the
	/// active type and the types named in their parameters declare.
	/// </summary>
	public sealed partial class SourceModelServices
	{
		T ActiveOf<T>() where T : LanguageElement
		{
			for (LanguageElement element = Active; element != null; element = element.Parent)
				if (element is T)
					return (T)element;
			return null;
		}

		public bool InsideString
		{
			get { return ActiveString != null; }
		}
		public bool InsideXMLDocComment
		{
			get { return ActiveComment is XmlDocComment; }
		}
		public EventAccessor ActiveEventAccessor
		{
			get { return ActiveOf<EventAccessor>(); }
		}
		public bool InsideAttribute
		{
			get { return ActiveOf<AttributeSection>() != null; }
		}
		public bool InsideInterface
		{
			get { return ActiveType is Interface; }
		}
		public string ActiveMemberName
		{
			get { return ActiveMember == null ? string.Empty : ActiveMember.Name; }
		}
		public string ActiveTypeName
		{
			get { return ActiveType == null ? string.Empty : ActiveType.Name; }
		}
		/// <summary>
		/// The macro call of the active file that the caret is in, or null.
		/// </summary>
		public MacroInfo ActiveMacroInfo
		{
			get
			{
				SourceFile file = ActiveSourceFile;
				if (file == null)
					return null;
				SourcePoint caret = SolriNex.Caret.SourcePoint;
				foreach (MacroInfo info in file.MacroRanges.Values)
					if (info.MacroFullRange.Contains(caret))
						return info;
				return null;
			}
		}
		/// <summary>
		/// Parses the active document when its text changed since it was parsed.
		/// </summary>
		public void ParseIfNeeded()
		{
			ParseIfTextChanged();
		}

		ITypeElement ActiveTypeElement
		{
			get { return ActiveType as ITypeElement; }
		}
		/// <summary>
		/// True when the active type, its ancestors included, has a member of that name.
		/// </summary>
		public bool HasMember(string name)
		{
			ITypeElement type = ActiveTypeElement;
			return type != null && type.FindMember(name, true) != null;
		}
		public bool HasMethod(string name)
		{
			ITypeElement type = ActiveTypeElement;
			return type != null && type.FindMember(name, true) is IMethodElement;
		}
		/// <summary>
		/// True when the type of the identifier (as it is declared at the caret) has a property of
		/// that name.
		/// </summary>
		public bool HasProperty(string identifier, string propertyName)
		{
			IHasType declaration = GetDeclaration(Active, identifier) as IHasType;
			if (declaration == null || declaration.Type == null || !ParserServices.HasSourceTreeResolver)
				return false;
			ITypeElement type = ParserServices.SourceTreeResolver.ResolveType(declaration.Type) as ITypeElement;
			return type != null && type.FindMember(propertyName, true) is IPropertyElement;
		}
		public bool DescendsFrom(string typeName)
		{
			ITypeElement type = ActiveTypeElement;
			return type != null && type.DescendsFrom(typeName);
		}
		public bool Implements(ITypeElement type, string interfaceName)
		{
			return type != null && type.Is(interfaceName);
		}
		public bool Implements(string typeName, string interfaceName)
		{
			return Implements(FindType(typeName), interfaceName);
		}
		/// <summary>
		/// True when the type named has a static constructor.
		/// </summary>
		public bool HasStaticInitializer(string typeName)
		{
			ITypeElement type = FindType(typeName);
			if (type == null)
				return false;
			foreach (IMemberElement member in type.Members)
			{
				IMethodElement method = member as IMethodElement;
				if (method != null && method.IsConstructor && method.IsStatic)
					return true;
			}
			return false;
		}
		public IMemberElementCollection GetMemberElements(ITypeElement type)
		{
			return type == null ? null : type.Members;
		}
		/// <summary>
		/// True when the active method declares a local of the type named.
		/// </summary>
		public bool DeclaresLocalOfType(string fullName)
		{
			LanguageElement method = ActiveMethodOrPropertyAccessor;
			if (method == null)
				return false;
			foreach (LanguageElement element in new ElementEnumerable(method, typeof(BaseVariable), true))
			{
				BaseVariable variable = (BaseVariable)element;
				if (variable.IsLocal && variable.MemberTypeReference != null && ParserServices.HasSourceTreeResolver)
				{
					ITypeElement type = ParserServices.SourceTreeResolver.ResolveType(variable.MemberTypeReference) as ITypeElement;
					if (type != null && type.Is(fullName))
						return true;
				}
			}
			return false;
		}
	}
}
