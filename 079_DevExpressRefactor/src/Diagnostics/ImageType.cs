/*
 * Image kinds for diagnostics, with explicit values from 0 to 24. They run from severities through
 * plain colors to code-element icons.
 */
using DevExpress.Refactor.Core;
using System.Drawing;

namespace DevExpress.Refactor.Diagnostics
{
	public enum ImageType
	{
		Info = 0,
		Note = 1,
		Warning = 2,
		Error = 3,
		Image = 4,
		PlugIn = 5,
		Options = 6,
		Window = 7,
		Assembly = 8,
		Class = 9,
		Enumeration = 10,
		Blue = 11,
		Cyan = 12,
		Green = 13,
		Lime = 14,
		Magenta = 15,
		Red = 16,
		Violet = 17,
		Yellow = 18,
		Clock = 19,
		CallStack = 20,
		Method = 21,
		Success = 22,
		Failure = 23,
		Font = 24,
	}
}
