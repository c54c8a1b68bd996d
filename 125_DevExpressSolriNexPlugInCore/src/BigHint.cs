using System;
using System.ComponentModel;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.PlugInCore
{
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;

	/// <summary>
	/// A hint that tells the user about a feature while it is at work: a message hint with the
	/// title and text, bordered in Color. It is shown while big hints are on, DisplayLimit times at
	/// most (0: always) unless the user set it otherwise on the options page, and no more once the
	/// user has dismissed it by a click when DisableOnDismiss is set; its runs and showings are
	/// counted in SolriNex.BigHint.HintManager, per feature and title, and its display count starts
	/// again each time the add-in loads when ResetDisplayCountOnStartup is set. A singleton hint closes the one it showed before. A
	/// hint stuck to a text view moves with the text when the view scrolls.
	/// </summary>
	[ToolboxItem(true), Designer(typeof(BigHintDesigner))]
	public class BigHint : Component, ISupportInitialize
	{
		const string STR_Category = "Hinting";
		const string STR_Page = "BigHints";

		private string _Text = string.Empty;
		private string _Title = string.Empty;
		private string _Feature = string.Empty;
		private string _UserGuidePage = string.Empty;
		private string _OptionsPath;
		private Color _Color = Color.DarkGray;
		private int _DisplayLimit;
		private bool _IsSingleton = true;
		private bool _DisableOnDismiss = true;
		private bool _ResetDisplayCountOnStartup;
		private MessageHintBase _ActiveHint;
		private MessageHintBase _StuckHint;
		private TextView _StuckView;
		private SourcePoint _StuckAnchor;
		private Size _StuckOffset;

		public BigHint()
		{
		}

		public BigHint(IContainer container)
		{
			container.Add(this);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			if (_ResetDisplayCountOnStartup && _DisplayLimit > 0)
				Stats.ResetDisplayCount();
		}

		/// <summary>
		/// What the hint manager keeps of this hint.
		/// </summary>
		HintStats Stats
		{
			get { return SolriNex.BigHint.HintManager.GetHintStats(_Feature, _Title, _DisplayLimit); }
		}

		DecoupledStorage GetStorage()
		{
			return new DecoupledStorage(STR_Category, STR_Page);
		}

		string DismissedKey
		{
			get { return _Title + ".Dismissed"; }
		}

		internal bool CanDisplay()
		{
			if (string.IsNullOrEmpty(_Text))
				return false;
			using (DecoupledStorage storage = GetStorage())
			{
				if (storage.ReadBoolean(_Feature, DismissedKey, false))
					return false;
			}
			return SolriNex.BigHint.Enabled && Stats.CanDisplay();
		}

		/// <summary>
		/// A laid out hint with this hint's title and text, not shown yet.
		/// </summary>
		public MessageHintBase RequestHint()
		{
			MessageHint hint = new MessageHint();
			hint.Title = _Title;
			hint.Text = _Text;
			hint.UserGuidePage = _UserGuidePage;
			hint.BorderColor = _Color;
			hint.MouseClick += new System.Windows.Forms.MouseEventHandler(Hint_MouseClick);
			hint.BestLayout();
			return hint;
		}

		void Hint_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (_DisableOnDismiss)
				using (DecoupledStorage storage = GetStorage())
					storage.WriteBoolean(_Feature, DismissedKey, true);
			((MessageHintBase)sender).Close();
		}

		/// <summary>
		/// Shows the hint at a point of the screen; null when it may not be shown (any more).
		/// </summary>
		public MessageHintBase ShowAt(Point screenPoint)
		{
			if (!string.IsNullOrEmpty(_Text))
				Stats.CountExecution();
			if (!CanDisplay())
				return null;
			if (_IsSingleton && _ActiveHint != null && !_ActiveHint.IsDisposed)
				_ActiveHint.Close();
			MessageHintBase hint = RequestHint();
			hint.Closed += new EventHandler(Hint_Closed);
			hint.ShowAt(screenPoint);
			_ActiveHint = hint;
			Stats.CountDisplay();
			return hint;
		}

		/// <summary>
		/// Shows the hint at a place in the active view, given by line and offset.
		/// </summary>
		public MessageHintBase ShowAt(int line, int offset)
		{
			TextView view = SolriNex.TextViews.Active;
			if (view == null)
				return null;
			Point point;
			if (!view.GetPoint(line, offset, out point))
				return null;
			return ShowAt(view.ToScreenPoint(point));
		}

		void Hint_Closed(object sender, EventArgs e)
		{
			if (sender == _ActiveHint)
				_ActiveHint = null;
			if (sender == _StuckHint)
				UnstickFromTextView();
		}

		/// <summary>
		/// Keeps the hint at the text under the given point of the screen while the view scrolls;
		/// it hides while that text is out of sight.
		/// </summary>
		public void StickToTextView(MessageHintBase hint, TextView view, Point screenPoint)
		{
			UnstickFromTextView();
			if (hint == null || view == null)
				return;
			int line, column;
			view.GetLineAndColumn(view.ToClientPoint(screenPoint), out line, out column);
			_StuckAnchor = new SourcePoint(line, column);
			Point anchorPoint;
			if (!view.GetPoint(_StuckAnchor, out anchorPoint))
				return;
			anchorPoint = view.ToScreenPoint(anchorPoint);
			_StuckOffset = new Size(screenPoint.X - anchorPoint.X, screenPoint.Y - anchorPoint.Y);
			_StuckHint = hint;
			_StuckView = view;
			_StuckHint.Closed += new EventHandler(Hint_Closed);
			EventNexus.EditorScrolled += new EditorScrolledEventHandler(EventNexus_EditorScrolled);
		}

		/// <summary>
		/// Sticks the hint, where it stands now, to the active view; the range is the text it tells
		/// about.
		/// </summary>
		public void StickToTextView(MessageHintBase hint, SourceRange range)
		{
			if (hint != null)
				StickToTextView(hint, SolriNex.TextViews.Active, hint.Location);
		}

		public void UnstickFromTextView()
		{
			if (_StuckHint == null)
				return;
			EventNexus.EditorScrolled -= new EditorScrolledEventHandler(EventNexus_EditorScrolled);
			_StuckHint.Closed -= new EventHandler(Hint_Closed);
			_StuckHint = null;
			_StuckView = null;
		}

		void EventNexus_EditorScrolled(EditorScrolledEventArgs ea)
		{
			if (_StuckHint == null || _StuckHint.IsDisposed || ea.TextView != _StuckView)
				return;
			Point anchorPoint;
			if (!_StuckView.GetPoint(_StuckAnchor, out anchorPoint) || !_StuckView.Bounds.Contains(anchorPoint))
			{
				_StuckHint.Hide();
				return;
			}
			_StuckHint.Location = _StuckView.ToScreenPoint(anchorPoint) + _StuckOffset;
			if (!_StuckHint.Visible)
				_StuckHint.Show();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnstickFromTextView();
				if (_ActiveHint != null && !_ActiveHint.IsDisposed)
					_ActiveHint.Close();
			}
			base.Dispose(disposing);
		}

		[Browsable(false)]
		public MessageHintBase ActiveHint
		{
			get { return _ActiveHint; }
		}

		[Browsable(false)]
		public MessageHintBase StuckHint
		{
			get { return _StuckHint; }
		}

		[Browsable(false)]
		public bool IsHintStuck
		{
			get { return _StuckHint != null; }
		}

		[Category("SolriNex"), Description("The text of the hint.")]
		public string Text
		{
			get { return _Text; }
			set { _Text = value != null ? value : string.Empty; }
		}

		[Category("SolriNex"), Description("The title of the hint.")]
		public string Title
		{
			get { return _Title; }
			set { _Title = value != null ? value : string.Empty; }
		}

		[Category("SolriNex"), Description("The feature the hint tells about; its display count is kept under it.")]
		public string Feature
		{
			get { return _Feature; }
			set { _Feature = value != null ? value : string.Empty; }
		}

		[Category("SolriNex"), Description("The user guide page that tells more about the feature.")]
		public string UserGuidePage
		{
			get { return _UserGuidePage; }
			set { _UserGuidePage = value; }
		}

		[Category("SolriNex"), Description("The options page of the feature, as Category\\Page.")]
		public string OptionsPath
		{
			get { return _OptionsPath; }
			set { _OptionsPath = value; }
		}

		[Category("SolriNex"), Description("The color of the hint's border.")]
		public Color Color
		{
			get { return _Color; }
			set { _Color = value; }
		}

		[Category("SolriNex"), DefaultValue(0), Description("How many times the hint is shown at most; 0 shows it every time.")]
		public int DisplayLimit
		{
			get { return _DisplayLimit; }
			set { _DisplayLimit = value; }
		}

		[Category("SolriNex"), DefaultValue(true), Description("If true, showing the hint closes the one it showed before.")]
		public bool IsSingleton
		{
			get { return _IsSingleton; }
			set { _IsSingleton = value; }
		}

		[Category("SolriNex"), DefaultValue(true), Description("If true, a hint the user dismisses by a click is not shown again.")]
		public bool DisableOnDismiss
		{
			get { return _DisableOnDismiss; }
			set { _DisableOnDismiss = value; }
		}

		[Category("SolriNex"), DefaultValue(false), Description("If true, the display count starts again each time the add-in loads.")]
		public bool ResetDisplayCountOnStartup
		{
			get { return _ResetDisplayCountOnStartup; }
			set { _ResetDisplayCountOnStartup = value; }
		}
	}
}
