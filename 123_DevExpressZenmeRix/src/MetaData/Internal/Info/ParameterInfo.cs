/*
 * Presents one method or property parameter, combining its type from a parsed ParamSig with its
 * name, flags and custom attributes from an optional Param row. When there is no row, the name is
 * empty, the flags are zero so IsIn, IsOut and IsOptional are false, and attribute queries report
 * nothing. The display text is the signature's text followed by the name when there is one.
 */
using System.Text;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// A parameter of a method or property: its type from the signature, its name and flags from
	/// its Param row. A parameter without a row (the compiler need not write one) has no name.
	/// </summary>
	internal class ParameterInfo : ModuleItem, IParameterInfo {
		const string STR_ParamArrayAttribute = "System.ParamArrayAttribute";
		MetaDataParamRow m_Row;
		IMemberInfo m_ParentMember;
		ParamSig m_Signature;

		public ParameterInfo(MetaDataScope scope, MetaDataParamRow row, MemberInfo parentMember, ParamSig signature)
			: base(scope, row == null ? (uint)CorTokenType.mdtParamDef : row.Token, parentMember.Module) {
			m_Row = row;
			m_ParentMember = parentMember;
			m_Signature = signature;
		}

		public override string Name {
			get { return m_Row == null ? string.Empty : m_Row.Name; }
		}
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			((IDisplayableItem)m_Signature).BuildDisplayText(builder, options);
			// An unnamed parameter gets no trailing space, so its text is the type alone.
			if(Name.Length > 0)
				builder.Append(' ').Append(Name);
		}
		public ITypeInfo Type {
			get { return m_Signature.Type; }
		}
		public IMemberInfo ParentMember {
			get { return m_ParentMember; }
		}
		uint Flags {
			get { return m_Row == null ? 0 : m_Row.Flags; }
		}
		public bool IsIn {
			get { return CorParamAttr.IsPdIn(Flags); }
		}
		public bool IsOut {
			get { return CorParamAttr.IsPdOut(Flags); }
		}
		public bool IsOptional {
			get { return CorParamAttr.IsPdOptional(Flags); }
		}
		public bool IsParamArray {
			// ParamArray is a custom attribute rather than a Param flag, so a parameter without a
			// row is never a param array.
			get { return IsDefined(STR_ParamArrayAttribute, false); }
		}
		public IParameterSignature Signature {
			get { return m_Signature; }
		}
		public ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
			return m_Row == null ? MemoryHelper.EmptyCustomAttributeArray : Scope.GetCustomAttributes(Token);
		}
		public bool IsDefined(string attribute, bool inherited) {
			// The inherited argument is ignored; only attributes attached to this parameter's own
			// row are checked.
			return m_Row != null && Scope.IsDefined(Token, attribute);
		}
	}
}
