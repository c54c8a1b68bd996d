/*
 * Holds an event's add, remove and raise accessors as MethodDef row numbers and hands them out as
 * metadata tokens.
 */
using DevExpress.ZenmeRix.MetaData.Internal;
using DevExpress.ZenmeRix.MetaData.Interop;


namespace DevExpress.ZenmeRix.AssemblyParser {
	internal class EventContainer {
		uint _AddMethod;
		uint _RemoveMethod;
		uint _RaiseMethod;


		/// <summary>
		/// Converts the stored row numbers to MethodDef tokens without any visibility filtering.
		/// </summary>
		internal void GetAccessors(out uint addMethod, out uint removeMethod, out uint raiseMethod) {
			addMethod= MetaDataToken.TokenFromRid(this.AddMethod, (uint)CorTokenType.MethodDef);
			removeMethod= MetaDataToken.TokenFromRid(this.RemoveMethod, (uint)CorTokenType.MethodDef);
			raiseMethod= MetaDataToken.TokenFromRid(this.RaiseMethod, (uint)CorTokenType.MethodDef);
		}
		/// <summary>
		/// Sets each accessor the scope reports as invisible to zero, writing the zero back into
		/// the field so later calls also see it as missing. It then returns tokens for all three,
		/// and returns false when none remains.
		/// </summary>
		internal bool GetAccessorsIfVisible(out uint addMethod, out uint removeMethod, out uint raiseMethod, MetaDataScope scope) {
			if(scope.IsInvisibleMember(_AddMethod))
				_AddMethod= 0;
			if(scope.IsInvisibleMember(_RemoveMethod))
				_RemoveMethod= 0;
			if(scope.IsInvisibleMember(_RaiseMethod))
				_RaiseMethod= 0;
			addMethod= MetaDataToken.TokenFromRid(_AddMethod, (uint)CorTokenType.MethodDef);
			removeMethod= MetaDataToken.TokenFromRid(_RemoveMethod, (uint)CorTokenType.MethodDef);
			raiseMethod= MetaDataToken.TokenFromRid(_RaiseMethod, (uint)CorTokenType.MethodDef);
			if(_AddMethod == 0 && _RemoveMethod == 0 && _RaiseMethod == 0)
				return false;
			else
				return true;
		}

		internal uint AddMethod { get { return _AddMethod; } set { _AddMethod = value; } }
		internal uint RemoveMethod { get { return _RemoveMethod; } set { _RemoveMethod = value; } }
		internal uint RaiseMethod { get { return _RaiseMethod; } set { _RaiseMethod = value; } }
	}
}
