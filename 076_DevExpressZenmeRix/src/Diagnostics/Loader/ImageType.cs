/*
 * Names the images that diagnostics code can pick from, covering message severities, code
 * elements, plain colors, status marks and window kinds.
 */
namespace DevExpress.ZenmeRix.Diagnostics.Loader {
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
		Success,
		Failure,
		Font,
		Gold,
		White,
		OptionsPage,
		ToolWindow,
		ViewPane,
		Loader
	}
}
