/*
 * Holds a property's getter and setter as MethodDef row numbers and returns them as metadata
 * tokens.
 */
using DevExpress.ZenmeRix.MetaData.Internal;
using DevExpress.ZenmeRix.MetaData.Interop;


namespace DevExpress.ZenmeRix.AssemblyParser {
	internal class PropertyContainer {
		uint _Setter;
		uint _Getter;


		internal void GetAccessors(out uint setter, out uint getter) {
			setter= MetaDataToken.TokenFromRid(this.Setter, (uint)CorTokenType.MethodDef);
			getter= MetaDataToken.TokenFromRid(this.Getter, (uint)CorTokenType.MethodDef);
		}
		/// <summary>
		/// Sets each accessor the scope reports as invisible to zero, writing the zero back to the
		/// field so the removal persists. It then returns both tokens, and returns false only when
		/// neither accessor remains.
		/// </summary>
		internal bool GetAccessorsIfVisible(out uint setter, out uint getter, MetaDataScope scope) {
			if(scope.IsInvisibleMember(_Setter))
				_Setter= 0;
			if(scope.IsInvisibleMember(_Getter))
				_Getter= 0;
			setter= MetaDataToken.TokenFromRid(_Setter, (uint)CorTokenType.MethodDef);
			getter= MetaDataToken.TokenFromRid(_Getter, (uint)CorTokenType.MethodDef);
			if(_Setter == 0 && _Getter == 0)
				return false;
			else
				return true;
		}

		internal uint Setter { get { return _Setter; } set { _Setter = value; } }
		internal uint Getter { get { return _Getter; } set { _Getter = value; } }
	}
}
