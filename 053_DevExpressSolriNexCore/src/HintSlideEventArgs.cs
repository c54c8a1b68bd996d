using System;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A sliding hint form finished one step of its slide.
	/// </summary>
	public class SlideStepDoneEventArgs : EventArgs
	{
		SlideType _SlideType;

		public SlideStepDoneEventArgs(SlideType slideType)
		{
			_SlideType = slideType;
		}

		public SlideType SlideType
		{
			get { return _SlideType; }
		}
	}

	/// <summary>
	/// A sliding hint form asks where to start; a handler that sets Handled gives it Location and
	/// InvertSlide in place of its own.
	/// </summary>
	public class GetLocationEventArgs : EventArgs
	{
		Point _Location;
		bool _InvertSlide;
		bool _Handled;

		public GetLocationEventArgs(Point location, bool invertSlide)
		{
			_Location = location;
			_InvertSlide = invertSlide;
		}

		public Point Location
		{
			get { return _Location; }
			set { _Location = value; }
		}
		public bool InvertSlide
		{
			get { return _InvertSlide; }
			set { _InvertSlide = value; }
		}
		public bool Handled
		{
			get { return _Handled; }
			set { _Handled = value; }
		}
	}
}
