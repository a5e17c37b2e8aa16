// Stand-in for Gigasoft.ProEssentials.Pesgo, the ProEssentials scientific-graph Windows Forms control
// (not served). It is a plain Control that holds every value the client sets (data, scales, colours,
// labels) so the client can read them back; it draws only its background.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Gigasoft.ProEssentials.Enums;

namespace Gigasoft.ProEssentials
{
    /// <summary>A list of values indexed from 0 that grows when a higher index is set; unset entries read as default.</summary>
    public class PeArray<T>
    {
        private readonly List<T> _items = new List<T>();
        public T this[int i]
        {
            get { return i >= 0 && i < _items.Count ? _items[i] : default(T); }
            set { while (_items.Count <= i) _items.Add(default(T)); _items[i] = value; }
        }
        public void Clear() { _items.Clear(); }
    }

    /// <summary>Values indexed by [subset, point].</summary>
    public class PeArray2D
    {
        private readonly Dictionary<long, float> _values = new Dictionary<long, float>();
        public float this[int subset, int point]
        {
            get { float v; return _values.TryGetValue(Key(subset, point), out v) ? v : 0f; }
            set { _values[Key(subset, point)] = value; }
        }
        private static long Key(int s, int p) { return ((long)s << 32) | (uint)p; }
        public void Clear() { _values.Clear(); }
    }

    public class PeAnnotationLine
    {
        public int TextSize { get; set; }
        public string TopMargin { get; set; }
        public PeArray<double> YAxis { get; } = new PeArray<double>();
        public PeArray<string> YAxisText { get; } = new PeArray<string>();
        public PeArray<Color> YAxisColor { get; } = new PeArray<Color>();
        public PeArray<LineAnnotationType> YAxisType { get; } = new PeArray<LineAnnotationType>();
        public PeArray<int> YAxisAxis { get; } = new PeArray<int>();
        public PeArray<AnnotationInFront> YAxisInFront { get; } = new PeArray<AnnotationInFront>();
    }
    public class PeAnnotationProps { public bool Show { get; set; } public PeAnnotationLine Line { get; } = new PeAnnotationLine(); }

    public class PeColorProps
    {
        public bool BitmapGradientMode { get; set; }
        public Color GraphForeground { get; set; }
        public Color Text { get; set; }
        public Color TXAxis { get; set; }
        public Color XAxis { get; set; }
        public Color TickColor { get; set; }
        public PeArray<Color> SubsetColors { get; } = new PeArray<Color>();
    }

    public class PeConfigureProps
    {
        public TABorder BorderTypes { get; set; }
        public bool PrepareImages { get; set; }
        public TextShadows TextShadows { get; set; }
    }

    public class PeDataProps
    {
        public int Subsets { get; set; }
        public int Points { get; set; }
        public bool DateTimeMode { get; set; }
        public bool UsingXDataii { get; set; }
        public double NullDataValueX { get; set; }
        /// <summary>
        /// X and Y take any index, whatever Subsets and Points hold, and a cell never set reads 0;
        /// ProEssentials sizes its data arrays by Subsets and Points.
        /// </summary>
        public PeArray2D X { get; } = new PeArray2D();
        public PeArray2D Y { get; } = new PeArray2D();
    }

    public class PeFontStyle { public bool Bold { get; set; } public bool Underline { get; set; } }
    public class PeFontProps
    {
        public bool Fixed { get; set; }
        public FontSize FontSize { get; set; }
        public PeFontStyle Label { get; } = new PeFontStyle();
        public PeFontStyle MainTitle { get; } = new PeFontStyle();
        public PeFontStyle SubTitle { get; } = new PeFontStyle();
    }

    /// <summary>An extra axis set by SetExtraAxisX / SetExtraAxisTX.</summary>
    internal class PeExtraAxis
    {
        public float Min, Max, Param1, Param2;
        public string Label, Format;
        public ShowAxis Show;
        public ShowTickMarks TickMarks;
        public bool Flag1, Flag2;
        public Color Color;
    }

    public class PeFunctionProps
    {
        private readonly Pesgo _owner;
        private Structs.HotSpotData _hotSpot;
        internal PeFunctionProps(Pesgo owner) { _owner = owner; }
        internal List<PeExtraAxis> ExtraAxesX { get; } = new List<PeExtraAxis>();
        internal List<PeExtraAxis> ExtraAxesTX { get; } = new List<PeExtraAxis>();

        /// <summary>Clears all chart state back to a new control's.</summary>
        public void Reset() { _owner.ResetProperties(); ExtraAxesX.Clear(); ExtraAxesTX.Clear(); }
        /// <summary>Rebuilds the image the control shows.</summary>
        public void ReinitializeResetImage() { _owner.Invalidate(); }
        /// <summary>Finds what is under the point; nothing is drawn, so no hot spot is ever found there.</summary>
        public void GetHotSpot(int x, int y) { _hotSpot = new Structs.HotSpotData { Type = HotSpotType.None }; }
        public Structs.HotSpotData GetHotSpotData() { return _hotSpot; }
        /// <summary>
        /// This only records the axis in ExtraAxesX, and nothing draws it, whereas ProEssentials
        /// adds the extra axis to the chart image.
        /// </summary>
        public void SetExtraAxisX(float min, float max, string label, float p1, float p2, string format, ShowAxis show, ShowTickMarks ticks, bool f1, bool f2, Color color)
        { ExtraAxesX.Add(new PeExtraAxis { Min = min, Max = max, Label = label, Param1 = p1, Param2 = p2, Format = format, Show = show, TickMarks = ticks, Flag1 = f1, Flag2 = f2, Color = color }); }
        public void SetExtraAxisTX(float min, float max, string label, float p1, float p2, string format, ShowAxis show, ShowTickMarks ticks, bool f1, bool f2, Color color)
        { ExtraAxesTX.Add(new PeExtraAxis { Min = min, Max = max, Label = label, Param1 = p1, Param2 = p2, Format = format, Show = show, TickMarks = ticks, Flag1 = f1, Flag2 = f2, Color = color }); }
    }

    public class PeGridConfigure
    {
        public double ManualMinX { get; set; }
        public double ManualMaxX { get; set; }
        public double ManualMinTX { get; set; }
        public double ManualMaxTX { get; set; }
        public double ManualMinY { get; set; }
        public double ManualMaxY { get; set; }
        public ManualScaleControl ManualScaleControlX { get; set; }
        public ManualScaleControl ManualScaleControlTX { get; set; }
        public ManualScaleControl ManualScaleControlY { get; set; }
    }
    public class PeGridOption
    {
        public bool InvertedYAxis { get; set; }
        public ShowAxis ShowXAxis { get; set; }
        public ShowAxis ShowTXAxis { get; set; }
        public YearMonthDayPrompt YearMonthDayPrompt { get; set; }
    }
    public class PeGridProps
    {
        public int WorkingAxis { get; set; }
        public GridLineControl LineControl { get; set; }
        public PeGridConfigure Configure { get; } = new PeGridConfigure();
        public PeGridOption Option { get; } = new PeGridOption();
    }

    public class PeLegendProps
    {
        public bool Show { get; set; }
        public bool SimpleLine { get; set; }
        public bool SimplePoint { get; set; }
        public LegendStyle Style { get; set; }
        public LegendLocation Location { get; set; }
        public PeArray<Color> SubsetColors { get; } = new PeArray<Color>();
        public PeArray<LineType> SubsetLineTypes { get; } = new PeArray<LineType>();
    }

    public class PePlotOption { public int GradientBars { get; set; } public bool LineShadows { get; set; } }
    public class PePlotProps
    {
        public SGraphPlottingMethod Method { get; set; }
        public bool MarkDataPoints { get; set; }
        public PointSize PointSize { get; set; }
        public int TXAxisComparisonSubsets { get; set; }
        public PePlotOption Option { get; } = new PePlotOption();
    }

    public class PeStringProps
    {
        public string MainTitle { get; set; }
        public string SubTitle { get; set; }
        public string XAxisLabel { get; set; }
        public string YAxisLabel { get; set; }
        public PeArray<string> SubsetLabels { get; } = new PeArray<string>();
    }

    public class PeAllow
    {
        public bool Customization { get; set; }
        public bool FocalRect { get; set; }
        public bool Popup { get; set; }
        public AllowZooming Zooming { get; set; }
        public ZoomStyle ZoomStyle { get; set; }
    }
    public class PeCursor { public Point LastMouseMove { get; set; } }
    public class PeDialog { public bool Subsets { get; set; } }
    public class PeHotSpot { public bool Data { get; set; } public bool Subset { get; set; } public HotSpotSize Size { get; set; } }
    public class PeScrollbar { public bool ScrollingHorzZoom { get; set; } public bool ScrollingVertZoom { get; set; } }
    public class PeUserInterfaceProps
    {
        public PeAllow Allow { get; } = new PeAllow();
        public PeCursor Cursor { get; } = new PeCursor();
        public PeDialog Dialog { get; } = new PeDialog();
        public PeHotSpot HotSpot { get; } = new PeHotSpot();
        public PeScrollbar Scrollbar { get; } = new PeScrollbar();
    }

    /// <summary>The scientific graph control: property groups as in ProEssentials, values held, not drawn.</summary>
    public class Pesgo : Control
    {
        /// <summary>
        /// Each group only stores what the client sets; OnPaint is not overridden, so none of these
        /// values reach the screen, unlike ProEssentials, which renders them into the graph.
        /// </summary>
        public PeAnnotationProps PeAnnotation { get; private set; }
        public PeColorProps PeColor { get; private set; }
        public PeConfigureProps PeConfigure { get; private set; }
        public PeDataProps PeData { get; private set; }
        public PeFontProps PeFont { get; private set; }
        public PeFunctionProps PeFunction { get; private set; }
        public PeGridProps PeGrid { get; private set; }
        public PeLegendProps PeLegend { get; private set; }
        public PePlotProps PePlot { get; private set; }
        public PeStringProps PeString { get; private set; }
        public PeUserInterfaceProps PeUserInterface { get; private set; }

        public Pesgo()
        {
            PeFunction = new PeFunctionProps(this);
            ResetProperties();
            BackColor = Color.White;
        }

        internal void ResetProperties()
        {
            PeAnnotation = new PeAnnotationProps();
            PeColor = new PeColorProps();
            PeConfigure = new PeConfigureProps();
            PeData = new PeDataProps();
            PeFont = new PeFontProps();
            PeGrid = new PeGridProps();
            PeLegend = new PeLegendProps();
            PePlot = new PePlotProps();
            PeString = new PeStringProps();
            PeUserInterface = new PeUserInterfaceProps();
        }

        /// <summary>Remembers the last mouse position, which the client reads in its MouseMove handler.</summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            PeUserInterface.Cursor.LastMouseMove = e.Location;
            base.OnMouseMove(e);
        }
    }
}

namespace Gigasoft.ProEssentials.Structs
{
    /// <summary>What GetHotSpot found: its kind and its two indexes (subset, point).</summary>
    public struct HotSpotData
    {
        public int Data1;
        public int Data2;
        public Gigasoft.ProEssentials.Enums.HotSpotType Type;
    }
}
