// Stand-in for the enums of Gigasoft ProEssentials (Gigasoft.ProEssentials.Enums) that the client's
// two depth-profile chart view models use.
namespace Gigasoft.ProEssentials.Enums
{
    /// <summary>
    /// These enums keep only a few of ProEssentials' members, so their numeric values need not
    /// match the library's.
    /// </summary>
    public enum SGraphPlottingMethod { Line, LineSymbols, PointsPlusLine }
    public enum SGraphPlottingMethodII { Line, Scatter, Area, AreaMarks }
    public enum GridLineControl { Both, Neither }
    public enum LineType { ThinSolid, MediumThinSolid, MediumSolid, MediumThickSolid, ThickSolid }
    public enum FontSize { Small, Medium, Large }
    public enum ZoomStyle { Transparent, ExpandXAxis }
    public enum AllowZooming { None }
    public enum LegendStyle { Emboss, LegendAndPlot }
    public enum LegendLocation { RightOfHeader, SideUpperRight }
    public enum TABorder { SingleLine, Color }
    public enum TextShadows { None }
    public enum ManualScaleControl { MinAndMax }
    public enum ShowAxis { Both, LeftAxis, BottomAxis, Axis1, NoAxis }
    public enum ShowTickMarks { ShowNone }
    public enum YearMonthDayPrompt { Show_constant_day, NeverShow }
    public enum HotSpotType { None, DataPoint, SubsetLegend, BGLegend }
    public enum HotSpotSize { Large }
    public enum PointSize { Medium, Large }
    public enum AnnotationInFront { BeforeAll }
    public enum LineAnnotationType { YAxisHorzAllPrimarySubset }
}
