using System;
using System.Drawing;
using DevExpress.SolriNex.Core;

namespace CR_ShowMetrics
{
	/// <summary>
	/// The Show Metrics options as the plug-in paints with them: read from the options page's
	/// storage (the same section and keys that OptShowMetrics writes) by Load, with the defaults
	/// the page restores.
	/// </summary>
	public static class Settings
	{
		const string STR_Preferences = "Preferences";
		const string STR_Enabled = "Enabled";
		const string STR_Opacity = "Opacity";
		const string STR_Color = "Color";
		const string STR_Metric = "Metric";
		const string STR_ClickableMetrics = "ClickableMetrics";
		const string STR_OnRight = "OnRight";

		public const bool DefaultEnable = true;
		public const bool DefaultClickableMetrics = true;
		public const bool DefaultOnRight = false;
		public const int DefaultOpacity = 255;
		public const string DefaultMetric = "";
		public static readonly Color DefaultColor = Color.FromArgb(124, 160, 218);

		static bool _Enabled = DefaultEnable;
		static bool _ClickableMetrics = DefaultClickableMetrics;
		static bool _MetricOnRight = DefaultOnRight;
		static string _MetricToShow = DefaultMetric;
		static int _Opacity = DefaultOpacity;
		static Color _Color = DefaultColor;

		/// <summary>
		/// Reads the options, and the color and opacity of the metric shown.
		/// </summary>
		public static void Load()
		{
			using (DecoupledStorage storage = OptShowMetrics.Storage)
			{
				_Enabled = storage.ReadBoolean(STR_Preferences, STR_Enabled, DefaultEnable);
				_ClickableMetrics = storage.ReadBoolean(STR_Preferences, STR_ClickableMetrics, DefaultClickableMetrics);
				_MetricOnRight = storage.ReadBoolean(STR_Preferences, STR_OnRight, DefaultOnRight);
				_MetricToShow = storage.ReadString(STR_Preferences, STR_Metric, DefaultMetric);
				LoadColor(storage);
			}
		}

		static void LoadColor(DecoupledStorage storage)
		{
			_Opacity = storage.ReadInt32(STR_Preferences, STR_Opacity + "." + _MetricToShow, DefaultOpacity);
			_Color = storage.ReadColor(STR_Preferences, STR_Color + "." + _MetricToShow, DefaultColor);
		}

		/// <summary>
		/// Whether the metrics are painted; set by the Visualize tool bar's button, and kept.
		/// </summary>
		public static bool Enabled
		{
			get { return _Enabled; }
			set
			{
				_Enabled = value;
				using (DecoupledStorage storage = OptShowMetrics.Storage)
					storage.WriteBoolean(STR_Preferences, STR_Enabled, value);
			}
		}

		/// <summary>
		/// The name of the metric provider shown; set from the metric's menu, and kept.
		/// </summary>
		public static string MetricToShow
		{
			get { return _MetricToShow; }
			set
			{
				_MetricToShow = value;
				using (DecoupledStorage storage = OptShowMetrics.Storage)
				{
					storage.WriteString(STR_Preferences, STR_Metric, value);
					LoadColor(storage);
				}
				SolriNex.TextViews.Refresh();
			}
		}

		public static bool ClickableMetrics
		{
			get { return _ClickableMetrics; }
		}

		/// <summary>
		/// Show the metric at the end of the member's first line rather than before its code.
		/// </summary>
		public static bool MetricOnRight
		{
			get { return _MetricOnRight; }
		}

		public static Font Font
		{
			get { return SolriNex.VSSettings.Font; }
		}

		/// <summary>
		/// The shown metric's color at its opacity.
		/// </summary>
		public static Color TextColor
		{
			get { return Color.FromArgb(_Opacity, _Color); }
		}

		/// <summary>
		/// The shown metric's color, opaque.
		/// </summary>
		public static Color TextColorNoOpacitySet
		{
			get { return Color.FromArgb(255, _Color); }
		}
	}
}
