/*
 * Shared state and helpers for the metrics tool window. It collects members into _Members, looks
 * up metric values through one CodeMetricsCache, sorts the list by metric, name or line number,
 * and paints each value as a gradient bar. Member values use _Metric and type values use
 * _TypeMetric, both memoized in the same cache. ClearMembers empties the list and the cache
 * together, so values are recomputed on the next load. Type elements are mapped to tree nodes in
 * _TypesInTreeList for later lookup, and other helpers build filter and bound captions from dialog
 * controls.
 */
namespace Refactor_ComplexityMetrics
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Collections;
	using System.Windows.Forms;
	using System.Drawing.Drawing2D;

	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.Common;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;
    
	using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
	using DevExpress.ZenmeRix.Controls.XtraTreeList;

	public abstract class ComplexityMetricsWindowBase : ToolWindowPlugIn
	{
		#region Constants
		protected const string STR_InitializeComponent = "InitializeComponent";
		#endregion
		
		#region Members
		private CalculateOption _CalculateOption;

		//flags
		protected bool _Enabled;
		protected bool _IsLoadListBox = false;
		protected bool _IsLoadingMetrics = false;
		
		protected bool _OnLoad;

		//data for calculations
		protected LanguageElement _ActiveType= null;
		protected TreeListNode _LastSelectedTreeNode= null;
		protected LanguageElement _LastActiveMember= null;

		protected ICodeMetricProvider _Metric;
		protected ICodeMetricProvider _TypeMetric; // provider for types

		/// <summary>
		/// Keys are the type elements themselves, as AddToTypesList stores them, and values are
		/// their tree nodes.
		/// </summary>
		protected Hashtable _TypesInTreeList = new Hashtable(); // Hashtables <id_Type, Node>
		protected Hashtable _MembersInListBox = new Hashtable(); //Hashtables <id_Type, IndexOfMembersInViewGrid>

		protected ArrayList _FilterList = new ArrayList(); //assembly / namespace / type filters
		protected ArrayList _MemberFilterList = new ArrayList();

		protected SortOption _SortOption;

		/// <summary>
		/// Keyed by provider name string, as AddBound stores it.
		/// </summary>
		protected Hashtable _MetricBounds = new Hashtable(); //datas for metric bounds : <id_MetricProvider, Bound>
		protected int _LargestTextWidth;
		protected int _MaxComplexity;
		protected int _SizeTextWidth;

		protected static int INT_MinLinesToCheck = 1;	// we check elements from 1 line
		
		// COMPLEXITY BAR
		protected static int INT_ArrowWidth = 4;
		protected static int INT_ArrowBorder = 1;

		protected static int INT_LocatorRadius = 60;	// complexity locator (top) radius
		/// <summary>
		/// With a radius of 60 this is 120.
		/// </summary>
		protected static int INT_LocatorDiameter = INT_LocatorRadius * 2;

		protected static int INT_MinComplexityBarWidth = 20;

		protected ArrayList _TypeMetrics = new ArrayList();
		protected ArrayList _MemberMetrics = new ArrayList();

		/// <summary>
		/// Shared by member and type lookups; the provider object keeps their values apart inside
		/// the cache.
		/// </summary>
		protected CodeMetricsCache _MetricsCache = new CodeMetricsCache();
		protected LanguageElementCollection _Members = new LanguageElementCollection();

		protected static int INT_ImageWidth = 20;
		protected static int INT_TextRightBorder = 4;
		protected static int INT_SizeTextLeftBorder = 2;
		protected static int INT_SizeTextRightBorder = 2;
		#endregion

		#region Protected Functions
		/// <summary>
		/// A null element counts as small. With INT_MinLinesToCheck at 1, only elements whose range
		/// spans zero lines are small.
		/// </summary>
		protected bool ElementIsSmall(LanguageElement element)
		{
			if (element == null)
				return true;
			
			return element.Range.LineCount < INT_MinLinesToCheck;
		}

		/// <summary>
		/// Both lookups go through the shared cache, so _Metric and _TypeMetric must be set
		/// (non-null) before they are called, or the cache throws ArgumentNullException.
		/// </summary>
		protected int GetMemberMetricValue(LanguageElement element)
		{
			return _MetricsCache.GetValue(_Metric, element);
		}

		protected int GetTypeMetricValue(LanguageElement element)
		{
			return _MetricsCache.GetValue(_TypeMetric, element);
		}
		#endregion

		protected bool IsInitializeComponentMethod(LanguageElement element)
		{
			// Skips only when the setting is on, the element is a method, and its name matches
			// exactly and case-sensitively.
			return Settings.IgnoreInitializeComponentMethod && element.ElementType == LanguageElementType.Method && element.Name == STR_InitializeComponent; 
		}

		/// <summary>
		/// Null elements and ignored InitializeComponent methods never enter _Members, so sorting
		/// and painting never see them.
		/// </summary>
		protected void AddMember(LanguageElement element)
		{
			if (element == null)
				return;

			if (IsInitializeComponentMethod(element))
				return;

			_Members.Add(element);
		}

		/// <summary>
		/// Accessors are labelled by their kind; for example, the get accessor of a property named
		/// Count is shown as "Count {get}" when combined with GetElementName. Any other element, or
		/// one without a parent, gets no suffix.
		/// </summary>
		protected string GetElementSuffix(LanguageElement element)
		{
			if (element.Parent != null)
			{
				if (element.ElementType == LanguageElementType.PropertyAccessorGet)
					return " {get}";

				if (element.ElementType == LanguageElementType.PropertyAccessorSet)
					return " {set}";
                
				if (element.ElementType == LanguageElementType.EventAdd)
					return " {add}";

				if (element.ElementType == LanguageElementType.EventRemove)
					return " {remove}";

				if (element.ElementType == LanguageElementType.EventRaise)
					return " {raise}";

			}

			return string.Empty;
		}

		protected void SortMembers(IComparer sorter)
		{
			_Members.Sort(sorter);
		}
		
		protected void Sort()
		{
			IComparer sorter = null;
			switch (_SortOption)
			{
				case SortOption.ByComplexity :
					// The comparer receives the shared cache, so values computed during the sort
					// are reused when the bars are painted.
					sorter = new CodeMetricComparer(_Metric, _MetricsCache);
					break;

				case SortOption.ByName :
					sorter = new NameSorter();
					break;

				// Any option other than complexity or name falls back to source line order.
				default :
					sorter = new LineNumberSorter();
					break;
			}
			if (sorter != null)
				SortMembers(sorter);
            
		}

		protected void ClearMembers()
		{
			_Members.Clear();
			// The cache is cleared with the list so that values from a previous load are not
			// returned for re-parsed elements.
			_MetricsCache.Clear();
		}

		protected string GetFullElementName(LanguageElement element)
		{
			return GetElementName(element) + GetElementSuffix(element);
		}

		protected string GetElementName(LanguageElement element)
		{
			// Accessors take their parent property or event name, so all accessors of one property
			// share a name and are told apart only by the suffix.
			if (element.Parent != null)
			{
				if (element.ElementType == LanguageElementType.PropertyAccessorGet
					|| element.ElementType == LanguageElementType.PropertyAccessorSet
					|| element.ElementType == LanguageElementType.EventAdd
					|| element.ElementType == LanguageElementType.EventRemove
					|| element.ElementType == LanguageElementType.EventRaise)
					return element.Parent.Name;
			}

			return element.Name;
		}

		protected void AddToTypesList(LanguageElement element, TreeListNode node)
		{
			if (node == null || element == null)
				return;
			
			// Hashtable.Add throws ArgumentException if the same element is mapped twice, so each
			// type must be added once per load.
			_TypesInTreeList.Add(element, node);//map TypeNode into treeListNode
		}

		/// <summary>
		/// The value is scaled against _MaxComplexity, which must be nonzero. For example, with
		/// _MaxComplexity 20 and a 100-pixel bar, a complexity of 5 fills 25 pixels; a complexity
		/// of 30 is clamped to 20, fills all 100 pixels and gets arrows.
		/// </summary>
		protected void PaintComplexity(int complexity, Graphics graphics, Rectangle bounds)
		{
			bool needArrows = false;
			if (complexity > _MaxComplexity)
			{
				needArrows = true;
				complexity = _MaxComplexity;
			}

			int colouredPartWidth = complexity * bounds.Width / _MaxComplexity;

			//we want to be able to see at least a line at the left side
			if (colouredPartWidth <= 1)
			{
				graphics.DrawLine(SystemPens.ControlDark, 
					bounds.X,bounds.Y + 1,bounds.X, 
					bounds.Y + bounds.Height - 2);
				return;
			}
            
			//we have a left part = colouredPart
			Rectangle colouredPart = new
				Rectangle(bounds.X, bounds.Y + 1,colouredPartWidth,bounds.Height - 2);

			//and right part
			Rectangle uncolouredPart = new
				Rectangle(bounds.X + colouredPartWidth,bounds.Y,
				bounds.Width - colouredPartWidth,bounds.Height);

			//let's paint two rectangles
			LinearGradientBrush brush = new LinearGradientBrush(bounds,Color.Blue,Color.Red,180);
			// Five colour stops run along the bar's full bounds, not just the filled part, so a
			// given x position always gets the same colour regardless of the value.
			ColorBlend colorBlend1 = new ColorBlend(5);
			colorBlend1.Colors = new Color[]
								 {
									 Color.FromArgb(222,0,0), Color.FromArgb(248,122,17),Color.FromArgb(255,255,0),
									 Color.FromArgb(15,185,255),Color.FromArgb(115,1,255)           
								 };
			colorBlend1.Positions = new float[] {0.0f,0.35f,0.71f,0.87f,1.0f};
			brush.InterpolationColors = colorBlend1;

			graphics.FillRectangle(brush, colouredPart);
			graphics.FillRectangle(SystemBrushes.Window,uncolouredPart);
			// The outline is shrunk by one pixel because DrawRectangle draws one pixel wider and
			// taller than the rectangle it is given.
			colouredPart.Width -= 1;
			colouredPart.Height -= 1;
			graphics.DrawRectangle(SystemPens.ControlDark, colouredPart);
			brush.Dispose();

			//we should draw arrows over this bars for items that has bigger
			//complexity value than complexity bar max value
			if (needArrows)
			{
				// Two arrows are placed at the right end of the filled part, the second one arrow
				// width plus border further left.
				int arrowX = colouredPart.X + colouredPart.Width - INT_ArrowWidth - INT_ArrowBorder;
				int arrowY = colouredPart.Y + 2;
				int arrowHeight = colouredPart.Height - 4;
				DrawWhiteArrow(graphics, arrowX, arrowY, arrowHeight);

				arrowX -= INT_ArrowWidth + INT_ArrowBorder;
				DrawWhiteArrow(graphics, arrowX, arrowY, arrowHeight);
			}
		}

		/// <summary>
		/// Each column is one pixel shorter at both ends than the previous one, forming a
		/// right-pointing triangle. With width 4 and height 10, column 0 spans y to y+10 and column
		/// 3 spans y+3 to y+7; the extra horizontal line then fills the middle row.
		/// </summary>
		private void DrawWhiteArrow(Graphics graphics, int arrowX, int arrowY, int height)
		{
			//draw four lines 
			for (int line = 0; line < INT_ArrowWidth; line++)
			{
				graphics.DrawLine(Pens.White, 
					arrowX + line, arrowY + line, 
					arrowX + line, arrowY + height - line);
			}

			//and one more line for middle position
			int middleY = arrowY + height / 2;

			graphics.DrawLine(Pens.White, 
				arrowX, middleY, 
				arrowX + INT_ArrowWidth - 1, middleY);
		}

		/// <summary>
		/// Checked buttons leave the text unchanged. The first unchecked button starts the text
		/// with "Filter:", and each unchecked button appends " Not" followed by its DisplayName, so
		/// one unchecked button named X gives "Filter: NotX".
		/// </summary>
		protected string GetCheckButtonText(CheckButton chBut, string resultStr)
		{
			if (chBut.Checked)
				return resultStr;
			
			string current = " Not" + chBut.DisplayName;
			if (resultStr == string.Empty)
				resultStr = "Filter:";
			
			resultStr += current;
			return resultStr;
		}

		protected string GetBoundsText(CheckBox chBut, NumericUpDown min, NumericUpDown max)
		{
			// An absent or unchecked box gives no text, so callers can concatenate results without
			// checking.
			if (chBut == null || !chBut.Checked)
				return string.Empty;
			
			string minText, maxText;
			decimal value = min.Value;
			minText = value.ToString();
			maxText = max.Value.ToString();

			return "Min Value: " + minText + "  MaxValue: " + maxText;
		}
		protected string GetMeticText(ICodeMetricProvider prov)
		{
			if (prov == null || prov.DisplayName == null)
				return string.Empty;
			
			return "Metric: " + prov.DisplayName;
		}
		protected string GetBoundValue(NumericUpDown num)
		{
			if (num == null)
				return string.Empty;
			
			// The decimal is cast to int, so any fractional part is dropped.
			return ((int)num.Value).ToString();
		}
		protected void AddBound(string providerName, int maxValue)
		{
			// The warning value is set equal to the maximum. Hashtable.Add throws if the same
			// provider name is added twice.
			MetricBounds mb = new MetricBounds(maxValue);
			mb.WarningValue = maxValue;

			_MetricBounds.Add(providerName, mb);
		}
		#region Protected Functions
		protected TreeListNode GetTreeNodeByType(LanguageElement type)
		{
			if (type == null)
				return null;
			
			TreeListNode node = null;
			// A type that was never mapped gives null rather than throwing.
			if (_TypesInTreeList.Contains(type))
				node = _TypesInTreeList[type] as TreeListNode;
			
			return node;
		}
		#endregion
        
		protected void HideLastSelectNode(TreeListNode treeNode)
		{
			if (treeNode == null)
				return;

			// Only records the node; a null node leaves the previous selection in place.
			_LastSelectedTreeNode = treeNode;
		}
        
		public bool IsSourceFile(LanguageElement languageElement)
		{
			if (languageElement == null)
				return false;

			return languageElement.ElementType == LanguageElementType.SourceFile;
		}

		protected LanguageElement GetActiveElement()
		{
			// When the caret is not inside a type, the whole active source file is used instead.
			LanguageElement element = SolriNex.Source.ActiveType;
			if (element == null)
				element = SolriNex.Source.ActiveSourceFile;

			return element;
		}
		/// <summary>
		/// The method or accessor at the caret, as the members list holds them.
		/// </summary>
		protected LanguageElement GetActiveMember()
		{
			return SolriNex.Source.ActiveMethodOrPropertyAccessor;
		}
		protected CalculateOption CalculateOption
		{
			get {return _CalculateOption;}
			set {_CalculateOption = value;}
		}

		/// <summary>
		/// Both flags read the same stored option, so at most one of them is true at a time.
		/// </summary>
		protected bool IsUserInvoke
		{
			get {return _CalculateOption == CalculateOption.UserInvoke;}
		}

		protected bool IsAfterParse
		{
			get {return _CalculateOption == CalculateOption.Parsing;}
		}
	}
}
