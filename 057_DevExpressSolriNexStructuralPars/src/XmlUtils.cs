/*
 * Holds the XML doc element kinds and a two-value reference kind.
 */
#region Usings

using System;
using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #XmlElementType
	public enum XmlElementType : byte
	{
		/// <summary>
		/// _NotSet is 0 and hidden from editor member lists, so an unset field is _NotSet, distinct
		/// from Unknown.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		_NotSet,
		Unknown,
		Summary,
		Param,
		SeeAlso,
		Returns,
		FormattedSingleLineCode,
		FormattedMultiLineCode,
		List,
		Item,
		Paragraph,
		ParamRef,
		Description,
		Include,
		Example,
		Exception,
		Permission,
		Value,
		Remarks,
		/// <summary>The tag names as they are written in a doc comment.</summary>
		param = Param,
		/// <summary>
		/// Aliases share their target's value, so Param, param, Parameter and CSharpParam all
		/// compare equal.
		/// </summary>
		paramref = ParamRef,
		Parameter = Param,
		CSharpParam = Param
	}
#endregion #XmlElementType

#region #XmlReferenceType
public enum XmlReferenceType
{
	Default,
	TripleDot
}
#endregion
}
#endregion
