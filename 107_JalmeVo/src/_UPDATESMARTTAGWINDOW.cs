namespace JalmeVo {
	/// <summary>
	/// The IDE's modes for IVsTextViewEx.UpdateSmartTagWindow (its text manager SDK's enum, which
	/// no served interop package holds): how the view shows or dismisses a smart tag window.
	/// </summary>
	enum _UPDATESMARTTAGWINDOW {
		UMSTW_CREATIONMODE_DEFAULT = 0,
		UMSTW_CREATIONMODE_MOSTRECENT = 1,
		UMSTW_CREATIONMODE_DISMISS = 2
	}
}
