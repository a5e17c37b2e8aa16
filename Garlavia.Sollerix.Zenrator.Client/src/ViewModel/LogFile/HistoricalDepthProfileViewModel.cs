using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Code;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile
{
    /// <summary>
    /// A Viewmodel for graphing monitoring data, specifically made for the log file
    /// But usable in many places if neccesary
    /// </summary>
    public class HistoricalDepthProfileViewModel : ViewModelBase
    {
        /// <summary>
        /// The value for badData, and its on selvenor hardware only (96024) one 3 reasons, first because
        /// the NullDataValue for proessentials actually does not work for some reason, the dates that
        /// are supposed to be ommited still show up anyway,  second, because its too big, it needs a small
        /// enough number for proessentials not to automatically increase the scale so that null data fits on
        /// the graph, third reason its because being close to -9999 (error value) as well might help because
        /// it will be less noticeable compared to the more common 0.  Look for variables that check if this
        /// is a Bad Value anywhere in this file if you want to make changes.
        /// </summary>
        private const int NullDataValue = -999;

        /// <summary>
        /// The timer that executes the view options changed when it runs out
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// The log file View model - this hold all the parameters and data the viewmodel needs of course.
        /// </summary>
        private DepthProfileLogFileViewModel _logFileVM;

        /// <summary>
        /// The actual graph object, its a propetary third party graph
        /// </summary>
        private Gigasoft.ProEssentials.Pesgo Pesgo1;

        /// <summary>
        /// Tooltip that will show for the mouse hover
        /// </summary>
        private ToolTip _toolTip;
        /// <summary>
        /// Flag so you cant have more than 1 tooltip on at a time
        /// </summary>
        private bool _toolTipVisible;
        /// <summary>
        /// The text of the tooltip being shown
        /// </summary>
        private string _toolTipText;
        /// <summary>
        /// Constructor for the log file monitoring model
        /// </summary>
        /// <param name="lfvm">the log file view model to graph</param>
        public HistoricalDepthProfileViewModel(DepthProfileLogFileViewModel lfvm, Gigasoft.ProEssentials.Pesgo pesgo1)
            : base(GlobalSettings.Instance.LogFileLogger)
        {
            // sets log file view model
            _logFileVM = lfvm;
            // A null log file view model is allowed through this point. However, DrawGraph,
            // MaxDepth and the option properties assume it is non-null once there are parameters.
            if (_logFileVM != null)
                _logFileVM.ViewOptionsChanged += ViewOptionsChanged;
            // sets graph object
            Pesgo1 = pesgo1;
            Pesgo1.MouseMove += Pesgo1_MouseMove;
            // draw the graph
            DrawGraph();
        }

        /// <summary>
        /// Max depth to graph minuus 1 foot or -1 if data is unknown
        /// </summary>
        public float MaxDepth { get { return _logFileVM.MaxDepth; } }

        /// <summary>
        /// The log file view  model containing the graphable data
        /// </summary>
        public LogFileDisplayViewModel LogFileVM
        {
            get { return _logFileVM; }
        }
        
        /// <summary>
        /// If symbols will be shown
        /// </summary>
        public bool ShowSymbols
        {
            get { return LogFileVM.ShowSymbols; }
            set
            {
                LogFileVM.ShowSymbols = value;
                // This loop walks the parameters, sets WorkingAxis for each index and applies the
                // plotting method to each one. Parameters being null here would throw.
                for (int i = 0; i < Parameters.Count(); i++)
                {
                    Parameters[i].ShowSymbol = value;
                    Pesgo1.PeGrid.WorkingAxis = i;
                    if (value)
                        Pesgo1.PePlot.Method = Gigasoft.ProEssentials.Enums.SGraphPlottingMethod.PointsPlusLine;
                    else
                        Pesgo1.PePlot.Method = Gigasoft.ProEssentials.Enums.SGraphPlottingMethod.Line;
                }
                Pesgo1.Refresh();
                OnPropertyChanged("ShowSymbols");
            }
        }
        
        /// <summary>
        /// If the grid will be shown
        /// </summary>
        public bool ShowGrid
        {
            get { return LogFileVM.ShowGrid; }
            set
            {
                LogFileVM.ShowGrid = value;
                if (value)
                {
                    // need to turn the grid on
                    Pesgo1.PeGrid.LineControl = Gigasoft.ProEssentials.Enums.GridLineControl.Both;
                }
                else
                {
                    // need to turn the grid off
                    Pesgo1.PeGrid.LineControl = Gigasoft.ProEssentials.Enums.GridLineControl.Neither;
                }
                Pesgo1.Refresh();
                OnPropertyChanged("ShowGrid");
            }
        }

        /// <summary>
        /// The parameters that will be displayed on the graph
        /// </summary>
        public ObservableCollection<ParameterViewModel> Parameters
        {
            get
            {
                if (_logFileVM != null)
                {
                    return _logFileVM.ParameterGraphList;
                }
                return null;
            }
        }

        /// <summary>
        /// The type of line the graph will display - a solid line or a line with scatter markers
        /// </summary>
        public Gigasoft.ProEssentials.Enums.SGraphPlottingMethod GraphLineType
        {
            get
            {
                if (LogFileVM.ShowSymbols)
                {
                    // show symbols
                    return Gigasoft.ProEssentials.Enums.SGraphPlottingMethod.PointsPlusLine;
                } 
                // dont show symbols
                return Gigasoft.ProEssentials.Enums.SGraphPlottingMethod.Line;
            }
        }
        
        /// <summary>
        /// The type of line the graph's subset legend will display - a solid line or a line with scatter markers
        /// </summary>
        public Gigasoft.ProEssentials.Enums.SGraphPlottingMethodII GraphLineTypeII
        {
            get
            {
                if (LogFileVM.ShowSymbols)
                {
                    // show symbols
                    return Gigasoft.ProEssentials.Enums.SGraphPlottingMethodII.Scatter;
                }
                // dont show symbols
                return Gigasoft.ProEssentials.Enums.SGraphPlottingMethodII.Line;
            }
        }

        /// <summary>
        /// The type of grid the graph will display
        /// </summary>
        public Gigasoft.ProEssentials.Enums.GridLineControl GraphGridType
        {
            get
            {
                if (LogFileVM.ShowGrid)
                {
                    // show the grid
                    return Gigasoft.ProEssentials.Enums.GridLineControl.Both;
                } 
                // dont show grid
                return Gigasoft.ProEssentials.Enums.GridLineControl.Neither;
            }
        }
        
        /// <summary>
        /// The line thickness the graph will display - mediumSolid for normal 
        /// </summary>
        public Gigasoft.ProEssentials.Enums.LineType GraphLineThickness
        {
            get
            {
                switch (LogFileVM.LineThickness)
                {
                    case MonitoringViewModel.LineThicknessEnum.ThinSolid:
                        return Gigasoft.ProEssentials.Enums.LineType.ThinSolid;
                    case MonitoringViewModel.LineThicknessEnum.MediumThinSolid:
                        return Gigasoft.ProEssentials.Enums.LineType.MediumThinSolid;
                    case MonitoringViewModel.LineThicknessEnum.MediumSolid:
                        return Gigasoft.ProEssentials.Enums.LineType.MediumSolid;
                    case MonitoringViewModel.LineThicknessEnum.MediumThickSolid:
                        return Gigasoft.ProEssentials.Enums.LineType.MediumThickSolid;
                    case MonitoringViewModel.LineThicknessEnum.ThickSolid:
                        return Gigasoft.ProEssentials.Enums.LineType.ThickSolid;
                }
                return Gigasoft.ProEssentials.Enums.LineType.ThinSolid;
            }
        }
        
        /// <summary>
        /// The highest number of points in any of the parameters
        /// </summary>
        public int MaxDataPointCount
        {
            get
            {
                // This throws when Parameters is null, which happens when the log file view model
                // is null.
                if (Parameters.Count > 0)
                {
                    int curCount = 0;
                    for (int i = 0; i < Parameters.Count; i++)
                    {
                        if (Parameters[i].DataPointsInRange.Count() > curCount)
                            curCount = Parameters[i].DataPointsInRange.Count();
                    }
                    return curCount;
                }
                return 0;
            }
        }

        /// <summary>
        /// Event for when the view options are changed - gets the Log File VM to redraw
        /// This is needed to group the changes to the log file view more quickly
        /// - clicking one check box or radio button might actually change multiple things
        /// In the log file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewOptionsChanged(object sender, EventArgs e)
        {
            // will tick after 100 milliseconds because thats enough time to see if there
            // will be more changes; a change within that time starts the wait again
            if (_timer != null)
                _timer.Stop();
            _timer = new System.Windows.Threading.DispatcherTimer(
                new TimeSpan(0, // days
                             0, // hours
                             0, // minutes
                             0, // seconds
                             100), // milliseconds
                 DispatcherPriority.Normal,
                 new EventHandler(timer_Tick),
                 System.Windows.Threading.Dispatcher.CurrentDispatcher);
        }

        /// <summary>
        /// The timer for a relatively long delay
        /// </summary>
        /// <param name="sender">object trigering event</param>
        /// <param name="a">event args</param>
        private void timer_Tick(object sender, EventArgs a)
        {
            // The tick fires once per burst of option changes. Stopping the timer and clearing it
            // here keeps the redraw from happening again.
            _timer.Stop();
            _timer = null;
            // Setting the properties sends the current options back through their setters. This
            // applies the symbol and grid settings to the chart before the full redraw.
            ShowSymbols = LogFileVM.ShowSymbols;
            ShowGrid = LogFileVM.ShowGrid;
            DrawGraph();
        }

        /// <summary>
        /// When the colors of the log file change, redraw the graph
        /// </summary>
        public void ColorsChanged()
        {
            DrawGraph();
        }

        /// <summary>
        /// Draws the graph with the data given to the viewmodel in its constructor
        /// </summary>
        private void DrawGraph()
        {
            // Adapted mostly from an example supplied by the pesgo1 website
            InitGraph();
            RenderData();
            // The order matters. RenderData sets the subset count, the manual X/TX limits and the
            // colours. CreateExtraAxis reads the colours, and AddLogData scales values against the
            // limits.
            CreateExtraAxis();
            AddLogData();
        }

        /// <summary>
        /// Initialize Graph by reseting properties to a known state
        /// </summary>
        private void InitGraph()
        {
            Pesgo1.PeFunction.Reset();
            Pesgo1.PeString.MainTitle = "";
            Pesgo1.PeString.SubTitle = "";
            Pesgo1.PeData.Subsets = 0;
            Pesgo1.PeData.Points = 0;
            // do not swap the X and Y data
            Pesgo1.PeData.UsingXDataii = false;
            Pesgo1.PeString.YAxisLabel = "";
            Pesgo1.PeString.XAxisLabel = "";
            // The Borders type, 1 for 3Dcoloronly.  this is mainly to make
            // sure the graphs background is white and non opacity
            Pesgo1.PeConfigure.BorderTypes = Gigasoft.ProEssentials.Enums.TABorder.Color;
        }

        /// <summary>
        /// Render the graphable log file data onto the graph
        /// </summary>
        private void RenderData()
        {
            // Render the data to the graph
            if (Parameters == null || Parameters.Count < 1)
                return;

            Pesgo1.PeData.Subsets = Parameters.Count;
            // A single parameter is still given two subsets. The second subset is coloured the
            // same as the first, and both X and TX take that parameter's range, so the chart keeps
            // its two-axis layout.
            if (Pesgo1.PeData.Subsets == 1)
                Pesgo1.PeData.Subsets = 2;
            if (Pesgo1.PeData.Subsets > 0)
            {
                Pesgo1.PeData.Points = MaxDataPointCount;
                Pesgo1.PeData.DateTimeMode = false;
                Pesgo1.PeGrid.Option.InvertedYAxis = true;
                Pesgo1.PeUserInterface.Allow.Zooming = Gigasoft.ProEssentials.Enums.AllowZooming.None;
                Pesgo1.PeUserInterface.Scrollbar.ScrollingHorzZoom = false;
                Pesgo1.PeUserInterface.Allow.FocalRect = false;
                Pesgo1.PeData.NullDataValueX = NullDataValue;
                Pesgo1.PeFont.FontSize = Gigasoft.ProEssentials.Enums.FontSize.Small;
                Pesgo1.PeColor.BitmapGradientMode = true;
                Pesgo1.PeUserInterface.Allow.Popup = false;
                Pesgo1.PeUserInterface.Allow.FocalRect = false;
                Pesgo1.PeConfigure.PrepareImages = true;
                Pesgo1.PePlot.MarkDataPoints = false;
                Pesgo1.PeFont.Fixed = true;
                Pesgo1.PeUserInterface.Allow.ZoomStyle = Gigasoft.ProEssentials.Enums.ZoomStyle.ExpandXAxis;
                Pesgo1.PeConfigure.BorderTypes = Gigasoft.ProEssentials.Enums.TABorder.Color;
                Pesgo1.PeString.MainTitle = "";
                Pesgo1.PeString.SubTitle = "";
                Pesgo1.PePlot.Option.GradientBars = 8;
                Pesgo1.PeConfigure.TextShadows = Gigasoft.ProEssentials.Enums.TextShadows.None;
                Pesgo1.PeFont.MainTitle.Bold = false;
                Pesgo1.PeFont.SubTitle.Bold = false;
                Pesgo1.PeFont.SubTitle.Underline = false;
                Pesgo1.PeFont.Label.Bold = false;
                Pesgo1.PePlot.Option.LineShadows = false;
                Pesgo1.PePlot.Method = Gigasoft.ProEssentials.Enums.SGraphPlottingMethod.Line;

                Pesgo1.PeString.XAxisLabel = "";
                if (Parameters.Count == 1)
                    Pesgo1.PeGrid.Option.ShowXAxis = Gigasoft.ProEssentials.Enums.ShowAxis.Both;
                else
                    Pesgo1.PeGrid.Option.ShowXAxis = Gigasoft.ProEssentials.Enums.ShowAxis.Axis1;
                Pesgo1.PeGrid.Option.ShowTXAxis = Gigasoft.ProEssentials.Enums.ShowAxis.Axis1;
                Pesgo1.PeGrid.Option.YearMonthDayPrompt = Gigasoft.ProEssentials.Enums.YearMonthDayPrompt.NeverShow;
                Pesgo1.PeGrid.LineControl = Gigasoft.ProEssentials.Enums.GridLineControl.Neither;

                for (int i = 0; i < Parameters.Count; i++)
                    Pesgo1.PeString.SubsetLabels[i] = Parameters[i].Name + " - " + Parameters[i].Units;

                Pesgo1.PeLegend.Location = Gigasoft.ProEssentials.Enums.LegendLocation.SideUpperRight;
                Pesgo1.PeLegend.SimplePoint = true;
                Pesgo1.PeLegend.SimpleLine = true;
                Pesgo1.PeLegend.Style = Gigasoft.ProEssentials.Enums.LegendStyle.LegendAndPlot;
                Pesgo1.PeLegend.Show = false;

                // The first four subsets get a placeholder first point, with depth 0 and the value
                // -999, which matches NullDataValue. When there are fewer than four subsets, this
                // writes to rows the chart does not have.
                Pesgo1.PeData.Y[0, 0] = 0F;
                Pesgo1.PeData.X[0, 0] = -999F;

                Pesgo1.PeData.Y[0, 1] = 0F;
                Pesgo1.PeData.X[0, 1] = -999F;
                
                Pesgo1.PeData.Y[0, 2] = 0F;
                Pesgo1.PeData.X[0, 2] = -999F;
                
                Pesgo1.PeData.Y[0, 3] = 0F;
                Pesgo1.PeData.X[0, 3] = -999F;

                Pesgo1.PeGrid.Configure.ManualScaleControlY = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinAndMax;
                // MaxDepth is positive and depths are plotted as negatives, so the Y axis runs
                // from -MaxDepth up to 0. With InvertedYAxis set, 0 is drawn at the top.
                // AddLogData may later tighten this to the deepest reading.
                Pesgo1.PeGrid.Configure.ManualMinY = (MaxDepth * -1f);
                Pesgo1.PeGrid.Configure.ManualMaxY = 0;

                // Only parameters 0 and 1 get their own scale here: parameter 0 on the top TX axis
                // and parameter 1 on the bottom X axis. Parameters from index 2 on get their
                // ranges in CreateExtraAxis. The scaling calls in AddLogData read back the limits
                // set in this loop, so this loop must run before AddLogData.
                for (int i = 0; i < Parameters.Count; i++)
                {
                    if (Parameters.Count == 1)
                    {
                        Pesgo1.PeGrid.Configure.ManualScaleControlX = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinAndMax;
                        Pesgo1.PeGrid.Configure.ManualMinX = Parameters[0].MinYScale;
                        Pesgo1.PeGrid.Configure.ManualMaxX = Parameters[0].MaxYScale;

                        Pesgo1.PeGrid.Configure.ManualScaleControlTX = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinAndMax;
                        Pesgo1.PeGrid.Configure.ManualMinTX = Parameters[0].MinYScale;
                        Pesgo1.PeGrid.Configure.ManualMaxTX = Parameters[0].MaxYScale;
                    }
                    else if (i == 0)
                    {
                        Pesgo1.PeGrid.Configure.ManualScaleControlTX = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinAndMax;
                        Pesgo1.PeGrid.Configure.ManualMinTX = Parameters[0].MinYScale;
                        Pesgo1.PeGrid.Configure.ManualMaxTX = Parameters[0].MaxYScale;
                    }
                    else if (i == 1)
                    {
                        Pesgo1.PeGrid.Configure.ManualScaleControlX = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinAndMax;
                        Pesgo1.PeGrid.Configure.ManualMinX = Parameters[1].MinYScale;
                        Pesgo1.PeGrid.Configure.ManualMaxX = Parameters[1].MaxYScale;
                    }


                    // Check if linecolor isn't set yet
                    if (Parameters[i].LineColor.A == 0 && Parameters[i].LineColor.R == 0 && Parameters[i].LineColor.G == 0 && Parameters[i].LineColor.B == 0)
                    {
                        // Set lineColor color
                        if (Parameters[i].LineColor.R == 0)
                        {
                            // line color is not set
                            // get a new line color
                            // cycle through line colors so lines are drawn in different colors
                            Parameters[i].LineColor = Code.Utility.GetLineColor(Parameters[i].Category, i);
                        }
                    }
                    Pesgo1.PeLegend.SubsetColors[i] = Parameters[i].LineColor;
                    Pesgo1.PeColor.SubsetColors[i] = Parameters[i].LineColor;
                    if (Parameters.Count == 1)
                        Pesgo1.PeColor.SubsetColors[1] = Parameters[0].LineColor;
                    Pesgo1.PeLegend.SubsetLineTypes[i] = GraphLineThickness;
                    // PointSize is a single setting for the whole chart, so the last parameter's
                    // line thickness decides it. Because every parameter uses the same
                    // GraphLineThickness, the result is the same either way.
                    switch (Pesgo1.PeLegend.SubsetLineTypes[i])
                    {
                        case Gigasoft.ProEssentials.Enums.LineType.MediumThickSolid:
                        case Gigasoft.ProEssentials.Enums.LineType.ThickSolid:
                            Pesgo1.PePlot.PointSize = Gigasoft.ProEssentials.Enums.PointSize.Large;
                            break;
                        default:
                            Pesgo1.PePlot.PointSize = Gigasoft.ProEssentials.Enums.PointSize.Medium;
                            break;
                    }
                    Pesgo1.PePlot.Method = GraphLineType;
                }
                Pesgo1.PeGrid.LineControl = GraphGridType;

                Pesgo1.PeUserInterface.HotSpot.Data = true;
                Pesgo1.PeUserInterface.HotSpot.Subset = true;
                Pesgo1.PeUserInterface.HotSpot.Size = Gigasoft.ProEssentials.Enums.HotSpotSize.Large;
                Pesgo1.PeAnnotation.Line.TopMargin = "50";
                Pesgo1.PeAnnotation.Show = true;
                Pesgo1.PeString.YAxisLabel = UIStrings.GraphYAxisLabel_Depth;
            }
        }

        /// <summary>
        /// Creates an extra axis or multiple extra axises based on how many parameters are being displayed
        /// due to the limitations of pesgo1, it is only capable of displaying two unique axis at a time
        /// Subsequent Xaxises will have to share one of the axises
        /// </summary>
        private void CreateExtraAxis()
        {
            if (Parameters == null || Parameters.Count < 1)
                return;
            if (Pesgo1.PeData.Subsets == 0)
                return;

            if (Pesgo1.PeData.Subsets > 0)
            {
                // setting the yaxis controls the top of the graph
                Pesgo1.PeGrid.WorkingAxis = 0;
                // The extra axes are added in pairs that alternate between TX and X. WorkingAxis
                // is set back to 0 before parameter 2 and to 1 before parameter 4. Anything past
                // six parameters gets no axis of its own.
                Pesgo1.PePlot.TXAxisComparisonSubsets = 1; // subset 1 is the top axis, subset 2 is the bottom
                Pesgo1.PeColor.TXAxis = Parameters[0].LineColor;
                if (Parameters.Count > 1)
                {
                    Pesgo1.PePlot.TXAxisComparisonSubsets = 1;
                    Pesgo1.PeColor.XAxis = Parameters[1].LineColor;
                    if (Parameters.Count > 2)
                    {
                        Pesgo1.PePlot.TXAxisComparisonSubsets = 2;
                        Pesgo1.PeGrid.WorkingAxis = 0;
                        // Extra axes are added with no labels, no tick marks and a NoAxis
                        // display. They only provide a scale and a colour for parameters 2 to 5.
                        Pesgo1.PeFunction.SetExtraAxisTX((float)(Parameters[2].MinYScale), (float)(Parameters[2].MaxYScale), "", 0F, 0F, "", Gigasoft.ProEssentials.Enums.ShowAxis.NoAxis, Gigasoft.ProEssentials.Enums.ShowTickMarks.ShowNone, false, false, Parameters[2].LineColor);
                        if (Parameters.Count > 3)
                        {
                            Pesgo1.PePlot.TXAxisComparisonSubsets = 3;
                            Pesgo1.PeFunction.SetExtraAxisX((float)(Parameters[3].MinYScale), (float)(Parameters[3].MaxYScale), "", 0F, 0F, "", Gigasoft.ProEssentials.Enums.ShowAxis.NoAxis, Gigasoft.ProEssentials.Enums.ShowTickMarks.ShowNone, false, false, Parameters[3].LineColor);
                            if (Parameters.Count > 4)
                            {
                                Pesgo1.PePlot.TXAxisComparisonSubsets = 4;
                                Pesgo1.PeGrid.WorkingAxis = 1;// setting the yaxis controls the top of the graph
                                Pesgo1.PeFunction.SetExtraAxisTX((float)(Parameters[4].MinYScale), (float)(Parameters[4].MaxYScale), "", 0F, 0F, "", Gigasoft.ProEssentials.Enums.ShowAxis.NoAxis, Gigasoft.ProEssentials.Enums.ShowTickMarks.ShowNone, false, false, Parameters[4].LineColor);
                                if (Parameters.Count > 5)
                                {
                                    Pesgo1.PePlot.TXAxisComparisonSubsets = 5;
                                    Pesgo1.PeFunction.SetExtraAxisX((float)(Parameters[5].MinYScale), (float)(Parameters[5].MaxYScale), "", 0F, 0F, "", Gigasoft.ProEssentials.Enums.ShowAxis.NoAxis, Gigasoft.ProEssentials.Enums.ShowTickMarks.ShowNone, false, false, Parameters[5].LineColor);
                                }
                            }
                        }
                    }
                }
            }
            Pesgo1.PeUserInterface.Scrollbar.ScrollingVertZoom = true;
            Pesgo1.PeUserInterface.Scrollbar.ScrollingHorzZoom = true;
            Pesgo1.PeColor.TickColor = System.Drawing.Color.Empty;
            Pesgo1.PeUserInterface.Dialog.Subsets = false;
        }





        /// <summary>
        /// Redraw the graph
        /// </summary>
        private void ReDrawGraph()
        {
            DrawGraph();
        }

        /// <summary>
        /// Scales the data from the raw values to values that the user specified
        /// This is because ProEssentials can only auto-scale data - without a feature to 
        /// specify an upper and lower limit on the Y axis that doesn't applying to all subsets
        /// To get around that the data raw values are scaled to the chosen value, drawn and then
        /// unscaled by reversing the operation so that the graph shows the correct values
        /// </summary>
        /// <param name="curVal">the raw value to scale</param>
        /// <param name="i">the index of the parameter into the data for axis constraints</param>
        /// <returns>the scaled value</returns>
        private float ScaleData(float curVal, int i)
        {
            double OldMin;
            double OldMax;
            double NewMin;
            double NewMax;
            // Index 0 reads the bottom X axis limits, and every other index reads the top TX
            // limits. Because RenderData puts parameter 0 on TX and parameter 1 on X, the two are
            // only equal when the ranges line up or the early return applies.
            if (i == 0)
            {
                NewMin = Pesgo1.PeGrid.Configure.ManualMinX;
                NewMax = Pesgo1.PeGrid.Configure.ManualMaxX;
                OldMin = Parameters[i].MinYScale;
                OldMax = Parameters[i].MaxYScale;
            }
            else
            {
                NewMin = Pesgo1.PeGrid.Configure.ManualMinTX;
                NewMax = Pesgo1.PeGrid.Configure.ManualMaxTX;
                OldMin = Parameters[i].MinYScale;
                OldMax = Parameters[i].MaxYScale;
            }
            // if these are the same, dont scale anything
            if (NewMin == OldMin && NewMax == OldMax)
                return (float)curVal;

            // scale to new values
            double NewValue = (((curVal - OldMin) / (OldMax - OldMin)) * (NewMax - NewMin)) + NewMin;
            return (float)(NewValue);
        }


        /// <summary>
        /// Unscales the data back into its raw values before scaling was applied
        /// </summary>
        /// <param name="curVal">the scaled value</param>
        /// <param name="i">the index of the parameter into the data for axis constraints</param>
        /// <returns>the unscaled raw value</returns>
        private float UnscaleData(double curVal, int i)
        {
            double OldMin;
            double OldMax;
            double NewMin;
            double NewMax;
            if (i == 0)
            {
                OldMin = Pesgo1.PeGrid.Configure.ManualMinX;
                OldMax = Pesgo1.PeGrid.Configure.ManualMaxX;
                NewMin = Parameters[i].MinYScale;
                NewMax = Parameters[i].MaxYScale;
            }
            else
            {
                OldMin = Pesgo1.PeGrid.Configure.ManualMinTX;
                OldMax = Pesgo1.PeGrid.Configure.ManualMaxTX;
                NewMin = Parameters[i].MinYScale;
                NewMax = Parameters[i].MaxYScale;
            }
            // if these are the same, dont scale anything
            if (NewMin == OldMin && NewMax == OldMax)
                return (float)curVal;
            // This is the inverse of ScaleData's mapping with the ranges swapped. A value scaled
            // from 0..100 onto 5..15 as 10 comes back as 50 here. It only comes back exactly if
            // the ManualMin/Max values have not changed since AddLogData ran.
            double NewValue = (((curVal - OldMin) / (OldMax - OldMin)) * (NewMax - NewMin)) + NewMin;
            return (float)(NewValue);
        }

        /// <summary>
        /// Delegate for a synchronus call to redraw
        /// </summary>
        delegate void SetRefreshCallback();

        /// <summary>
        /// Method to refresh the proessentials graph control
        /// </summary>
        private void SetRefresh()
        {
            //Reset the graph's image so that it recreate the image - do this AFTER setting the property.
            Pesgo1.PeFunction.ReinitializeResetImage();
            //refresh the image on the graph so you can see your changes
            Pesgo1.Refresh();
        }

        /// <summary>
        /// Adds the log file values to the graph
        /// </summary>
        private void AddLogData()
        {
            // Can't add any values if we don't have any parameters in the first place
            if (Parameters != null)
            {
                float curValueFloat = 0;
                int cntr = 0;
                float maxDepth = 0;
                // Points are paired with the depth sensor's by index, so only as many as it has.
                int depthPointCount = _logFileVM.AllParameters[_logFileVM.DepthSensorIdx].AllDataPoints.Count;
                foreach (ParameterViewModel alvm in Parameters)
                {
                    for (int j = 0; j < alvm.AllDataPoints.Count && j < depthPointCount; j++)
                    {
                        //  put the reported depth into the graph's depth array
                        Pesgo1.PeData.Y[cntr, j] = (float)(_logFileVM.AllParameters[_logFileVM.DepthSensorIdx].AllDataPoints[j].Value.Value) * -1;
                        // A zero depth is skipped so a reading at the surface can never become the
                        // graph floor. maxDepth is rounded down, so a depth of -12.7 gives -13
                        // and ManualMinY lies below the deepest point.
                        if (Pesgo1.PeData.Y[cntr, j] != 0 && Math.Abs(Pesgo1.PeData.Y[cntr, j]) > Math.Abs(maxDepth))
                            maxDepth = (int)Math.Floor(Pesgo1.PeData.Y[cntr, j]); // set max depth for graph
                        curValueFloat = (float)(alvm.AllDataPoints[j].Value.Value);
                        // cntr is both the subset row and the parameter index handed to ScaleData.
                        // This keeps the plotted X row and the scale limits tied to the same
                        // parameter.
                        Pesgo1.PeData.X[cntr, j] = ScaleData(curValueFloat, cntr);
                    }
                    cntr++;
                }
                // this allows the graphing device to look a bit nicer since we know the max depth
                if (maxDepth != 0)
                    Pesgo1.PeGrid.Configure.ManualMinY = maxDepth;


                // When the call comes from a non-UI thread, the refresh is marshalled onto the
                // control's thread. Either way the cached image is reset before the refresh.
                if (Pesgo1.InvokeRequired)
                {
                    SetRefreshCallback d = new SetRefreshCallback(SetRefresh);
                    Pesgo1.Invoke(d, new object[] { });
                    return;
                    
                }
                else
                {
                    SetRefresh();
                }
            }
        }
        /// <summary>
        /// Display a tooptip about the data point the mouse is hovering over on the graph
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Pesgo1_MouseMove(object sender, EventArgs e)
        {
            if (Parameters == null || Parameters.Count < 1)
                return;
            // query for a hotspot 
            int xCoord, yCoord, pX, pY;

            Point X = Pesgo1.PeUserInterface.Cursor.LastMouseMove;
            pX = X.X;
            pY = X.Y;
            // gets point' s Xindex and Yindex
            Pesgo1.PeFunction.GetHotSpot(pX, pY);
            // now get the pt
            Gigasoft.ProEssentials.Structs.HotSpotData data = Pesgo1.PeFunction.GetHotSpotData();
            // Assign values to local variables
            xCoord = data.Data1;
            yCoord = data.Data2;
            if (Parameters.Count == 1) // for single parameter, pesgo only records data in row 0
                xCoord = 0;
            string labelText = "";

            // data point
            if (data.Type == Gigasoft.ProEssentials.Enums.HotSpotType.DataPoint)
            {
                labelText = (Pesgo1.PeData.Y[xCoord, yCoord] * -1).ToString() + " \n" + Parameters[xCoord].Name + " " + UnscaleData(Pesgo1.PeData.X[xCoord, yCoord], xCoord).ToString() + " " + Parameters[xCoord].Units;

                ShowDataToolTip(labelText, pX, pY);
            }
            else if (data.Type == Gigasoft.ProEssentials.Enums.HotSpotType.BGLegend) // subset legend
            {
                labelText = "Subset Legend is " + Pesgo1.PeString.SubsetLabels[xCoord];
            }
            else
            {
                labelText = "No Hot Spot";
                if (_toolTip != null)
                {
                    _toolTip.Hide(Pesgo1);
                    _toolTipVisible = false;
                }
            }
        }

        /// <summary>
        /// Display a tooltip with the given text at the specified coordinates
        /// </summary>
        /// <param name="strText">The text to display</param>
        /// <param name="pX">X Position on Forms to show at</param>
        /// <param name="pY">Y Position on Forms to show at</param>
        private void ShowDataToolTip(string strText, int pX, int pY)
        {
            // Only one tooltip can be shown at a time. While it is visible it is shown again only
            // when the text changes, as when the mouse moves straight onto another point.
            if (_toolTip != null && _toolTipVisible && strText == _toolTipText)
                return; // already being displayed
            // A new ToolTip is created each time the tooltip is shown after being hidden, and the
            // previous one is not disposed.
            if (_toolTip == null || !_toolTipVisible)
                _toolTip = new ToolTip();
            _toolTipText = strText;
            // The tooltip is placed 25 pixels below the cursor so the pointer does not cover it.
            Point temp = new Point(pX, pY + 25);
            _toolTip.Show(strText, Pesgo1, temp);
            _toolTipVisible = true;
        }
    }
}
