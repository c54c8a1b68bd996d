/*
 * Data for one bubble hint: caption, text and a display time, with null texts stored as empty.
 * GetVisibleTime picks how long the form stays visible, falling back from the hint to its
 * controller to the manager.
 */
using System.ComponentModel;

using DevExpress.SolriNex.Core.BubbleHints.Design;

namespace DevExpress.SolriNex.Core.BubbleHints
{
	/// <summary>
	/// What a bubble hint shows: a caption over the text, for DisplayTime milliseconds (0: the
	/// controller's, or the manager's visible time).
	/// </summary>
	[TypeConverter(typeof(BubbleHintInfoConverter))]
	public class BubbleHintInfo
	{
		private BubbleHintController _Controller;
		private string _Caption = string.Empty;
		private string _Text = string.Empty;
		private int _DisplayTime;

		public BubbleHintInfo()
		{
		}

		public BubbleHintInfo(BubbleHintController controller)
		{
			_Controller = controller;
		}

		internal int GetVisibleTime()
		{
			// Example: DisplayTime 0 and a controller time of 3000 give 3000; zero or negative
			// values fall through at each level.
			if (_DisplayTime > 0)
				return _DisplayTime;
			if (_Controller != null && _Controller.DisplayTime > 0)
				return _Controller.DisplayTime;
			return BubbleHintManager.VisibleTime;
		}

		internal BubbleHintController Controller
		{
			get { return _Controller; }
			set { _Controller = value; }
		}

		public string Caption
		{
			get { return _Caption; }
			// Never null, so the form can read Caption.Length and measure Text without checks.
			set { _Caption = value != null ? value : string.Empty; }
		}

		public string Text
		{
			get { return _Text; }
			set { _Text = value != null ? value : string.Empty; }
		}

		[DefaultValue(0)]
		public int DisplayTime
		{
			get { return _DisplayTime; }
			set { _DisplayTime = value; }
		}
	}
}
