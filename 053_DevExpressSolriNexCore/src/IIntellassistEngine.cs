/*
 * Declares session control: cancel, suspend, resume, and active or suspended state.
 */
using DevExpress.SolriNex.Menus;

namespace DevExpress.SolriNex.Core
{
	public interface IIntellassistEngine
	{
		void Cancel();
		void Suspend();
		void Resume();
		bool Active {	get;	}
		bool Suspended {	get;	}
	}
}
