/*
 * A custom modifier with its kind and its type, held in the Modifiers arrays of signatures.
 */
using System;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public interface ICustomModifier {
		CustomModifierKind Kind { get; }
		ITypeInfo Type { get; }
	}
}
