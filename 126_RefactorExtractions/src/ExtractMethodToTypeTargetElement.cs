using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Extractions
{
	/// <summary>
	/// A type the selected code can move to, and the variable of that type the code reaches it
	/// through; a static method of the type where no instance can be had.
	/// </summary>
	public class ExtractMethodToTypeTargetElement
	{
		LanguageElement _Element;
		TypeDeclaration _TargetType;
		bool _NeedCreateStaticMethod;

		public ExtractMethodToTypeTargetElement(LanguageElement element, TypeDeclaration targetType, bool needCreateStaticMethod)
		{
			_Element = element;
			_TargetType = targetType;
			_NeedCreateStaticMethod = needCreateStaticMethod;
		}

		/// <summary>
		/// The declaration of the variable.
		/// </summary>
		public LanguageElement Element
		{
			get { return _Element; }
		}
		public string Name
		{
			get { return _Element.Name; }
		}
		public TypeDeclaration TargetType
		{
			get { return _TargetType; }
		}
		public string TargetTypeName
		{
			get { return _TargetType.Name; }
		}
		public string TargetTypeFullName
		{
			get { return _TargetType.FullName; }
		}
		public bool NeedCreateStaticMethod
		{
			get { return _NeedCreateStaticMethod; }
			set { _NeedCreateStaticMethod = value; }
		}
		/// <summary>
		/// The key of the target's submenu item: the type's full name and the variable's name.
		/// </summary>
		public string SubMenuIndex
		{
			get { return TargetTypeFullName + Name; }
		}
	}

	/// <summary>
	/// Orders targets by their type's name, or by their variable's name.
	/// </summary>
	public class ExtractMethodToTypeTargetElementSorter : IComparer
	{
		bool _ByType;

		public ExtractMethodToTypeTargetElementSorter(bool byType)
		{
			_ByType = byType;
		}
		public int Compare(object x, object y)
		{
			ExtractMethodToTypeTargetElement first = (ExtractMethodToTypeTargetElement)x;
			ExtractMethodToTypeTargetElement second = (ExtractMethodToTypeTargetElement)y;
			if (_ByType)
				return String.Compare(first.TargetTypeName, second.TargetTypeName, StringComparison.OrdinalIgnoreCase);
			return String.Compare(first.Name, second.Name, StringComparison.OrdinalIgnoreCase);
		}
	}
}
