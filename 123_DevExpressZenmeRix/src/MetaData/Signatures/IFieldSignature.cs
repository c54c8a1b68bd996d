/*
 * A field's raw signature: its custom modifiers and field type, plus display text.
 */
using System;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public interface IFieldSignature : IMetaDataSignature {
		ICustomModifier[] Modifiers { get; }
		ITypeInfo Type { get; }
	}
}
