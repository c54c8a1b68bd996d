/*
 * Models an extension-method parameter that adds no data of its own. It serializes exactly as the
 * base parameter and differs only in the element type it reports.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser{
	[Serializable]
    class LiteExtensionMethodParam : LiteParameterElement, IExtensionMethodParam{
		#region Constructors
		public LiteExtensionMethodParam(){}
		public LiteExtensionMethodParam(string name, LiteTypeReferenceExpression type)
			:base(name, type){}
		#endregion
		#region Cloning
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Cloning starts from an empty instance of this class, so the copy still reports the
			// extension-parameter element type, and is then filled from this one.
			LiteExtensionMethodParam result = new LiteExtensionMethodParam();
			result.CloneDataFrom(this,options);
			return result;
		}
		#endregion //Cloning
		#region Serialization
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		#endregion //Serialization
		#region Overrides LanguageElement
		public override LanguageElementType ElementType {
			get { return LanguageElementType.ExtensionMethodParam;}
		}
		#endregion //Overrides LanguageElement
	}
}
