/*
 * Image kinds for log entries; through Method, names and order match MasterLog.ImageNames, so
 * indexes agree.
 */
namespace DevExpress.SolriNex.Diagnostics.Core {
	public enum ImageType {
		Info,
		Note,
		Warning,
		Error,
		Image,
		PlugIn,
		Options,
		Window,
		Assembly,
		Class,
		Enumeration,
		Blue,
		Cyan,
		Green,
		Lime,
		Magenta,
		Red,
		Violet,
		Yellow,
		Clock,
		CallStack,
		Method,
		Exception,
		Finish,
		Misc
	}
}
