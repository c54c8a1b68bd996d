/*
 * Declares two enumerations with no behavior of their own: one listing kinds of code element, one
 * listing placement choices for a new member.
 */
using System;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.Localization;

namespace Code_Declare
{
	/// <summary>
	/// Values are implicit and numbered from zero in order, so inserting or reordering entries
	/// renumbers every later one.
	/// </summary>
	public enum DeclareObject
	{
		Any,
		Local,
		LocalImplicit,
		Field,
		Method,
		MethodConstructor,
		MethodDelegate,
		Delegate,
		Properties,
		Property,
		PropertyAutoImplemented,
		PropertyWithBackingStore,
		Setter,
		Getter,
		Class,
		ClassWithProperties,
		Struct,
		StructWithProperties,
		Interface,
		Enum,
		EnumElement,
		Descendant,
		DescendantVirtual,
		Implementor,
		ImplementorExplicit,
		BaseClass,
		Type,
	}
	public enum MemberPosition
	{
		/// <summary>
		/// TopOfType is 0, so it is the default value of an unassigned MemberPosition.
		/// </summary>
		TopOfType,
		BelowSource,
		UsePicker
	}
}
