/*
 * Declares three option enums for filtering, tool-window layout and position.
 */
namespace BriteLio
{		
	public enum FilterOption { All, Active, Selected }
	public enum ToolWindowLayout { Portrait, Landscape }
	public enum Position { Normal, Top, Left, Bottom, Right }
}
