/*
 * Plots a live depth profile on a ProEssentials scatter graph, with depth on the Y axis and each
 * monitored parameter drawn against its own X scale. Events from the monitoring view model drive
 * it: a data change moves the current-depth annotation line, a capture appends one point per
 * parameter at _curDataPoint, and a clear or a view-option change rebuilds the chart. A rebuild
 * runs DrawGraph (which resets the depth sensor, the chart, scales, colors and extra axes) and
 * then, except after a clear, AddCachedData, which replays the capture store so that appending
 * carries on after the replayed points. Values are mapped onto the shared axis ranges by
 * ScaleData, and UnscaleData maps them back for tooltips.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.ComponentModel;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Gigasoft.ProEssentials;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using System.Windows.Forms;
using Gigasoft.ProEssentials.Enums;
using Garlavia.Sollerix.Zenrator.Client.Code;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
  public class LiveDepthProfileViewModel : ViewModelBase
  {
    /// <summary>
    /// Written as the X value of placeholder points and registered as PeData.NullDataValueX, so
    /// those points are treated as empty.
    /// </summary>
    const int NullDataValue = -999;
    DepthProfileMonitoringViewModel _monitoringVM;
    private Pesgo Pesgo1;
    /// <summary>
    /// Depth magnitude for the bottom of the Y axis; RenderData sets ManualMinY to its negation,
    /// e.g. 20 gives a range of -20 to 0.
    /// </summary>
    private float _maxDepth;
    /// <summary>
    /// When true, ReDrawGraph and AddCachedData lower ManualMinY so that deeper points stay
    /// visible.
    /// </summary>
    private bool _autoScaleDepth = true;
    /// <summary>
    /// Tooltip state shared by Pesgo1_MouseMove and ShowDataToolTip, so the same text is not shown
    /// again while its tooltip is still visible.
    /// </summary>
    private ToolTip _toolTip;
    private bool _toolTipVisible;
    private string _toolTipText;

    public float MaxDepth
    {
      get { return _maxDepth; }
      set { _maxDepth = value; }
    }

    public bool AutoScaleDepth
    {
      get { return _autoScaleDepth; }
      set { _autoScaleDepth = value; }
    }

    /// <summary>
    /// Points per subset, computed in RenderData as 3600 / MonitoringInterval.
    /// </summary>
    int _displayPoints;
    /// <summary>
    /// Index of the next point that ReDrawGraph writes; RenderData resets it to 0, and
    /// AddCachedData leaves it one past the replayed points.
    /// </summary>
    int _curDataPoint;

    /// <summary>
    /// With a null rtvm no events are wired and Parameters returns null, so RenderData and
    /// CreateExtraAxis do nothing and AddCachedData only advances _curDataPoint.
    /// </summary>
    public LiveDepthProfileViewModel(DepthProfileMonitoringViewModel rtvm, Pesgo pesgo1)
      : base(GlobalSettings.Instance.LogFileLogger)
    {
      if (rtvm != null)
      {
        _monitoringVM = rtvm;
        _monitoringVM.DataChanged += new EventHandler(DataChanged);
        _monitoringVM.DataCaptured += new EventHandler<DataCaptureEventArgs>(DataCaptured);
        _monitoringVM.DataCleared += new EventHandler(DataCleared);
        _monitoringVM.ViewOptionsChanged += new EventHandler(ViewOptionsChanged);
        // Both settings are copied before DrawGraph runs, because RenderData reads them to set the
        // Y axis range.
        AutoScaleDepth = _monitoringVM.IsAutoScaleDepth;
        MaxDepth = _monitoringVM.DepthProfileSettings.BottomMeasurement;
      }

      Pesgo1 = pesgo1;
      Pesgo1.PeUserInterface.Allow.Customization = false;
      // Alpha 90 gives a semi-transparent black foreground.
      Pesgo1.PeColor.GraphForeground = Color.FromArgb(90, Color.Black);
      Pesgo1.PeColor.Text = Color.Black;
      // Hover handler that shows data tooltips, using the hot spots enabled in RenderData.
      Pesgo1.MouseMove += this.Pesgo1_MouseMove;
        
      // DrawGraph clears and reconfigures the chart, so the cached data must be added after it.
      DrawGraph();
      AddCachedData();
      this.Pesgo1.Refresh();
    }

    public MonitoringViewModel MonitoringVM
    { 
      get { return _monitoringVM; }
    }

    public bool ShowSymbols
    {
      get { return MonitoringVM.ShowSymbols; }
      set
      {
        MonitoringVM.ShowSymbols = value;
        
        // Sets the plotting method on each working axis in turn, one per parameter, so every axis
        // changes together.
        for (int i = 0; i < Parameters.Count(); i++)
        {
          this.Pesgo1.PeGrid.WorkingAxis = i;
          if (value)
          {
            this.Pesgo1.PePlot.Method = SGraphPlottingMethod.LineSymbols;
          }
          else
          {
            this.Pesgo1.PePlot.Method = SGraphPlottingMethod.Line;
          }
        }
        
        Pesgo1.Refresh();
        OnPropertyChanged("ShowSymbols");
      }
    }

    public bool ShowGrid
    {
      get { return MonitoringVM.ShowGrid; }
      set
      {        
        MonitoringVM.ShowGrid = value;
        if (value)
          this.Pesgo1.PeGrid.LineControl = GridLineControl.Both;
        else
          this.Pesgo1.PeGrid.LineControl = GridLineControl.Neither;
        Pesgo1.Refresh();
        OnPropertyChanged("ShowGrid");
      }
    }

    /// <summary>
    /// Null when there is no monitoring view model, which is why most methods here check it before
    /// use.
    /// </summary>
    public ObservableCollection<ParameterViewModel> Parameters
    {
      get 
      {
        if (_monitoringVM != null)
          return _monitoringVM.ParameterGraphList;
        else
          return null;
      }
    }

    /// <summary>
    /// Maps ShowSymbols to the area plotting methods, with marks when symbols are on.
    /// </summary>
    public Gigasoft.ProEssentials.Enums.SGraphPlottingMethodII GraphLineTypeII
    {
      get
      {
        if (MonitoringVM.ShowSymbols)
          return SGraphPlottingMethodII.AreaMarks;
        else
          return SGraphPlottingMethodII.Area;
      }
    }

    public Gigasoft.ProEssentials.Enums.SGraphPlottingMethod GraphLineType
    {
      get
      {
        if (MonitoringVM.ShowSymbols)
          return SGraphPlottingMethod.LineSymbols;
        else
          return SGraphPlottingMethod.Line;
      }
    }    

    private delegate void SetRefreshCallback();

    private void DataChanged(object sender, EventArgs e)
    {
      // Update the Current Depth Annotation Line
      Pesgo1.PeAnnotation.Line.YAxis[0] = _monitoringVM.DepthSensorParameter.LatestDataPoint.Value.Value * -1;      
      Pesgo1.PeAnnotation.Line.YAxisText[0] = string.Format("{0}", Math.Round(_monitoringVM.DepthSensorParameter.LatestDataPoint.Value.Value, 1));
      // Events may arrive on a worker thread, so the refresh is marshalled onto the control's
      // thread.
      if (this.Pesgo1.InvokeRequired)
      {
        SetRefreshCallback d = new SetRefreshCallback(SetRefresh);
        this.Pesgo1.Invoke(d, new object[] { });
      }
      else
        SetRefresh();
    }
    
    /// <summary>
    /// Each capture appends one row at _curDataPoint instead of rebuilding the whole chart.
    /// </summary>
    private void DataCaptured(object sender, EventArgs e)
    {
      ReDrawGraph();
    }

    /// <summary>
    /// Rebuilds without AddCachedData, leaving the chart empty with _curDataPoint at 0.
    /// </summary>
    private void DataCleared(object sender, EventArgs e)
    {
      DrawGraph();
      Pesgo1.Refresh();
    }

    private void ViewOptionsChanged(object sender, EventArgs e)
    {
      SettingsChanged();
    }

    #region Graph Type
    public Gigasoft.ProEssentials.Enums.GridLineControl GraphGridType
    {
      get
      {
        if (MonitoringVM.ShowGrid)
          return GridLineControl.Both;
        else
          return GridLineControl.Neither;
      }
    }
    #endregion

    /// <summary>
    /// Line characteristics based on Text Size
    /// </summary>
    public Gigasoft.ProEssentials.Enums.LineType GraphLineThickness
    {
      get
      {
        // Values that are not listed fall back to ThinSolid.
        switch (MonitoringVM.LineThickness)
        {
          case MonitoringViewModel.LineThicknessEnum.ThinSolid:
            return LineType.ThinSolid;
          case MonitoringViewModel.LineThicknessEnum.MediumThinSolid:
            return LineType.MediumThinSolid;
          case MonitoringViewModel.LineThicknessEnum.MediumSolid:
            return LineType.MediumSolid;
          case MonitoringViewModel.LineThicknessEnum.MediumThickSolid:
            return LineType.MediumThickSolid;
          case MonitoringViewModel.LineThicknessEnum.ThickSolid:
            return LineType.ThickSolid;
          default:
            return LineType.ThinSolid;
        }
      }
    }

    public Gigasoft.ProEssentials.Enums.FontSize TextSize
    {
      get
      {
        // Values that are not listed fall back to Small.
        switch (MonitoringVM.TextSize)
        {
          case MonitoringViewModel.TextSizeEnum.Small:
            return FontSize.Small;
          case MonitoringViewModel.TextSizeEnum.Medium:
            return FontSize.Medium;
          case MonitoringViewModel.TextSizeEnum.Large:
            return FontSize.Large;
          default:
            return FontSize.Small;
        }
      }
    }    

    #region Internal Functions
    /// <summary>
    /// Full rebuild: reconfigure the chart, replay all captured rows, then repaint.
    /// </summary>
    public void SettingsChanged()
    {
      this.DrawGraph();
      AddCachedData();
      Pesgo1.Refresh();
    }

    public void UpdateGraph()
    {
      if (Parameters != null && Parameters.Count > 0)
        ReDrawGraph();
    }

    /// <summary>
    /// The depth sensor is reset first, then the chart is reset, configured and given its extra
    /// axes, in that order, since CreateExtraAxis relies on the subset count that RenderData sets.
    /// </summary>
    private void DrawGraph()
    {
      if( _monitoringVM != null )
      {
        _monitoringVM.ResetDepthSensor();
      }

      InitGraph();
      RenderData();
      CreateExtraAxis();
    }

    private void InitGraph()
    {
      // Clears all earlier chart configuration, so every setting must be applied again by
      // RenderData and CreateExtraAxis.
      Pesgo1.PeFunction.Reset();

      Pesgo1.PeString.MainTitle = "";
      Pesgo1.PeString.SubTitle = "";

      Pesgo1.PeData.Subsets = 0;
      Pesgo1.PeData.Points = 0;
      Pesgo1.PeData.UsingXDataii = false;

      Pesgo1.PeString.YAxisLabel = "";
      Pesgo1.PeString.XAxisLabel = "";

      Pesgo1.PeConfigure.BorderTypes = Gigasoft.ProEssentials.Enums.TABorder.SingleLine;
    }

    private void RenderData()
    {
      if (Parameters == null || Parameters.Count < 1)
        return;

      this.Pesgo1.PeData.Subsets = Parameters.Count;

      // A single parameter gets two subsets; ReDrawGraph copies subset 0 into subset 1 and subset
      // 1 is given the same color.
      if (this.Pesgo1.PeData.Subsets == 1)
        this.Pesgo1.PeData.Subsets = 2;

      if (this.Pesgo1.PeData.Subsets <= 0)
        return;

      // Integer division, so MonitoringInterval must be positive (zero throws
      // DivideByZeroException); for example an interval of 5 gives 720 points.
      _displayPoints = 3600 / _monitoringVM.MonitoringInterval;
      this.Pesgo1.PeData.Points = _displayPoints;

      Pesgo1.PeData.DateTimeMode = false;

      /// Disable Zooms and Scrolling
      Pesgo1.PeUserInterface.Allow.Zooming = AllowZooming.None;
      Pesgo1.PeUserInterface.Scrollbar.ScrollingHorzZoom = false;

      /// Turn off the Dragging Cross Hairs
      Pesgo1.PeUserInterface.Allow.FocalRect = false;

      // X values equal to -999 are treated as missing data.
      Pesgo1.PeData.NullDataValueX = NullDataValue;

      Pesgo1.PeFont.FontSize = FontSize.Small;
      Pesgo1.PeColor.BitmapGradientMode = true;

      Pesgo1.PeUserInterface.Allow.Popup = false;

      Pesgo1.PeUserInterface.Allow.Customization = false;
      Pesgo1.PeUserInterface.Allow.FocalRect = false;

      Pesgo1.PeConfigure.PrepareImages = true;

      Pesgo1.PePlot.MarkDataPoints = false;//Don't Show Point Markers

      Pesgo1.PeFont.Fixed = true;// Don't resize font as graph is resized - keeps image looking good

      Pesgo1.PeUserInterface.Allow.ZoomStyle = ZoomStyle.Transparent;
      Pesgo1.PeConfigure.BorderTypes = Gigasoft.ProEssentials.Enums.TABorder.SingleLine;
      Pesgo1.PeString.MainTitle = "";
      Pesgo1.PeString.SubTitle = "";
      Pesgo1.PePlot.Option.GradientBars = 8;
      Pesgo1.PeConfigure.TextShadows = TextShadows.None;
      Pesgo1.PeFont.MainTitle.Bold = false;
      Pesgo1.PeFont.SubTitle.Bold = false;
      Pesgo1.PeFont.SubTitle.Underline = false;
      Pesgo1.PeFont.Label.Bold = false;
      Pesgo1.PePlot.Option.LineShadows = false;
      Pesgo1.PePlot.Method = SGraphPlottingMethod.Line;

      Pesgo1.PeString.XAxisLabel = "";

      if (Parameters.Count == 1)
        Pesgo1.PeGrid.Option.ShowXAxis = ShowAxis.LeftAxis;
      else
        Pesgo1.PeGrid.Option.ShowXAxis = ShowAxis.BottomAxis;
      Pesgo1.PeGrid.Option.ShowTXAxis = ShowAxis.BottomAxis;
         
      Pesgo1.PeGrid.Option.YearMonthDayPrompt = YearMonthDayPrompt.Show_constant_day;
      // Depths are stored negated (ReDrawGraph and AddCachedData multiply by -1), so the Y axis
      // runs from -MaxDepth at the bottom to 0.
      Pesgo1.PeGrid.Option.InvertedYAxis = true;

      Pesgo1.PeGrid.LineControl = this.GraphGridType;

      /// Label Subset Colors and text
      for (int i = 0; i < Parameters.Count; i++)
      {
        Pesgo1.PeString.SubsetLabels[i] = Parameters[i].Name + " - " + Parameters[i].Units;
      }

      Pesgo1.PeLegend.Location = LegendLocation.RightOfHeader;
      Pesgo1.PeLegend.SimplePoint = true;
      Pesgo1.PeLegend.SimpleLine = true;
      Pesgo1.PeLegend.Style = LegendStyle.Emboss;
      Pesgo1.PeLegend.Show = false;

      // Seeds the first four points of subset 0 with depth 0 and a null X, so nothing is drawn
      // until real data overwrites them; this needs at least four points.
      Pesgo1.PeData.Y[0, 0] = 0.0f;
      Pesgo1.PeData.X[0, 0] = NullDataValue;
      Pesgo1.PeData.Y[0, 1] = 0.0f;
      Pesgo1.PeData.X[0, 1] = NullDataValue;
      Pesgo1.PeData.Y[0, 2] = 0.0f;
      Pesgo1.PeData.X[0, 2] = NullDataValue;
      Pesgo1.PeData.Y[0, 3] = 0.0f;
      Pesgo1.PeData.X[0, 3] = NullDataValue;

      // The Y range starts at -MaxDepth to 0; later auto scaling only ever lowers the minimum.
      Pesgo1.PeGrid.Configure.ManualScaleControlY = ManualScaleControl.MinAndMax;
      if (AutoScaleDepth)
        Pesgo1.PeGrid.Configure.ManualMinY = MaxDepth * -1;
      else
        Pesgo1.PeGrid.Configure.ManualMinY = MaxDepth * -1;
      Pesgo1.PeGrid.Configure.ManualMaxY = 0;

      // With one parameter both X and TX use its range; otherwise parameter 0 sets the TX range
      // and parameter 1 the X range, and CreateExtraAxis handles parameters 2 to 5.
      for (int i = 0; i < Parameters.Count; i++)
      {
        if (Parameters.Count == 1)
        {
          Pesgo1.PeGrid.Configure.ManualScaleControlX = ManualScaleControl.MinAndMax;
          Pesgo1.PeGrid.Configure.ManualMinX = Parameters[0].MinYScale;
          Pesgo1.PeGrid.Configure.ManualMaxX = Parameters[0].MaxYScale;

          Pesgo1.PeGrid.Configure.ManualScaleControlTX = ManualScaleControl.MinAndMax;
          Pesgo1.PeGrid.Configure.ManualMinTX = Parameters[0].MinYScale;
          Pesgo1.PeGrid.Configure.ManualMaxTX = Parameters[0].MaxYScale;
        }
        else if (i == 0)
        {
          Pesgo1.PeGrid.Configure.ManualScaleControlTX = ManualScaleControl.MinAndMax;
          Pesgo1.PeGrid.Configure.ManualMinTX = Parameters[0].MinYScale;
          Pesgo1.PeGrid.Configure.ManualMaxTX = Parameters[0].MaxYScale;
        }
        else if (i == 1)
        {
          Pesgo1.PeGrid.Configure.ManualScaleControlX = ManualScaleControl.MinAndMax;
          Pesgo1.PeGrid.Configure.ManualMinX = Parameters[1].MinYScale;
          Pesgo1.PeGrid.Configure.ManualMaxX = Parameters[1].MaxYScale;
        }

        // An all-zero color (the default Color value) counts as unset; it is replaced by a
        // category- and index-based color that is written back to the parameter, so later rebuilds
        // keep it.
        if (Parameters[i].LineColor.A == 0 && Parameters[i].LineColor.B == 0 && Parameters[i].LineColor.G == 0 && Parameters[i].LineColor.R == 0)
          Parameters[i].LineColor = Code.Utility.GetLineColor(Parameters[i].Category, i);

        Pesgo1.PeLegend.SubsetColors[i] = Parameters[i].LineColor;
        Pesgo1.PeColor.SubsetColors[i] = Parameters[i].LineColor;
        
        // For single case
        if (Parameters.Count == 1)        
          Pesgo1.PeColor.SubsetColors[1] = Parameters[0].LineColor;
        
        Pesgo1.PeLegend.SubsetLineTypes[i] = GraphLineThickness;
        Pesgo1.PeFont.FontSize = TextSize;

        // Every subset receives the same GraphLineThickness, so the global point size ends up the
        // same whichever iteration sets it last: Large for thick lines, Medium otherwise.
        switch (Pesgo1.PeLegend.SubsetLineTypes[i])
        {
          case LineType.ThickSolid:
          case LineType.MediumThickSolid:
            Pesgo1.PePlot.PointSize = PointSize.Large;
            break;
          default:
            Pesgo1.PePlot.PointSize = PointSize.Medium;
            break;
        }

        Pesgo1.PePlot.Method = this.GraphLineType;
      } 

      // Data and subset hot spots let GetHotSpot in Pesgo1_MouseMove identify the point under the
      // cursor.
      this.Pesgo1.PeUserInterface.HotSpot.Data = true;
      this.Pesgo1.PeUserInterface.HotSpot.Subset = true;
      this.Pesgo1.PeUserInterface.HotSpot.Size = HotSpotSize.Large;

      Pesgo1.PeAnnotation.Line.TopMargin = "50";
      Pesgo1.PeAnnotation.Show = true;
      Pesgo1.PeString.YAxisLabel = _monitoringVM.DepthProfileSettings.DepthAndUnits;

      Pesgo1.PeAnnotation.Line.YAxisType[0] = LineAnnotationType.YAxisHorzAllPrimarySubset;
      Pesgo1.PeAnnotation.Line.YAxisColor[0] = System.Drawing.Color.FromArgb(0, 140, 255); // Blue-ish
      Pesgo1.PeAnnotation.Line.YAxisText[0] = "";
      Pesgo1.PeAnnotation.Line.TextSize = 200;
      Pesgo1.PeAnnotation.Line.YAxisAxis[0] = 0;  // Primary Y-Axis - Depth
      Pesgo1.PeAnnotation.Line.YAxisInFront[0] = AnnotationInFront.BeforeAll;

      _curDataPoint = 0;
    }

    /// <summary>
    /// Axes are given out by parameter count: 0 on TX, 1 on X, 2 on an extra TX, 3 on an extra X, 4
    /// on an extra TX with working axis 1, and 5 on an extra X. Parameters beyond index 5 get no
    /// axis of their own. Extra axes use ShowAxis.NoAxis and no ticks, so they show only through
    /// their color.
    /// </summary>
    private void CreateExtraAxis()
    {
      if (Parameters == null || Parameters.Count < 1 || Pesgo1.PeData.Subsets == 0)
        return;  // nothing to do

      // Axis colors
      if (this.Pesgo1.PeData.Subsets > 0)
      {
          Pesgo1.PeGrid.WorkingAxis = 0;
          Pesgo1.PePlot.TXAxisComparisonSubsets = 1;          
          this.Pesgo1.PeColor.TXAxis = Parameters[0].LineColor;

          if( Parameters.Count > 1 )
          {
            Pesgo1.PePlot.TXAxisComparisonSubsets = 1;
            this.Pesgo1.PeColor.XAxis = Parameters[1].LineColor;

            if( Parameters.Count > 2 )
            {
              Pesgo1.PePlot.TXAxisComparisonSubsets = 2;
              Pesgo1.PeGrid.WorkingAxis = 0;
              Pesgo1.PeFunction.SetExtraAxisTX((float)Parameters[2].MinYScale, (float)Parameters[2].MaxYScale, "",0f, 0.0f, "", ShowAxis.NoAxis, ShowTickMarks.ShowNone, false, false, Parameters[2].LineColor);
              
                        if( Parameters.Count > 3 )
                        {
                          Pesgo1.PePlot.TXAxisComparisonSubsets = 3;
                          Pesgo1.PeFunction.SetExtraAxisX((float)Parameters[3].MinYScale, (float)Parameters[3].MaxYScale,"",0f,0.0f,"", ShowAxis.NoAxis, ShowTickMarks.ShowNone, false, false, Parameters[3].LineColor);

                                    if( Parameters.Count > 4 )
                                    {
                                      Pesgo1.PePlot.TXAxisComparisonSubsets = 4;
                                      Pesgo1.PeGrid.WorkingAxis = 1;
                                      Pesgo1.PeFunction.SetExtraAxisTX((float)Parameters[4].MinYScale, (float)Parameters[4].MaxYScale, "", 0f, 0.0f, "", ShowAxis.NoAxis, ShowTickMarks.ShowNone, false, false, Parameters[4].LineColor);

                              if (Parameters.Count > 5)
                              {
                                Pesgo1.PePlot.TXAxisComparisonSubsets = 5;
                                Pesgo1.PeFunction.SetExtraAxisX((float)Parameters[5].MinYScale, (float)Parameters[5].MaxYScale, "", 0f, 0.0f, "", ShowAxis.NoAxis, ShowTickMarks.ShowNone, false, false, Parameters[5].LineColor);
                              }
                                    }
                        }
              
            }
          }
          
      }

      Pesgo1.PeUserInterface.Scrollbar.ScrollingVertZoom = true; //Pretty Cool
      Pesgo1.PeUserInterface.Scrollbar.ScrollingHorzZoom = true; // Pretty Cool

      /// GraphTicks
      /// Turn off tick marks on the Axis    

      Pesgo1.PeColor.TickColor = System.Drawing.Color.Empty; //Just in Case

      //Turn off Subset Dialogs in Axis Dialog - Already Have a Legend
      Pesgo1.PeUserInterface.Dialog.Subsets = false; 
    }

    /// <summary>
    /// Appends one point per parameter from row 0 of the capture store, the row that AddCachedData
    /// replays last.
    /// </summary>
    private void ReDrawGraph()
    {
      if (Parameters == null || Parameters.Count < 1 || Parameters[0].AllDataPoints.Count == 0)
        return;

      // If an exception is thrown, for example when _curDataPoint goes past the point count, the
      // rest is skipped: the refresh does not happen and the index does not advance.
      try{
      /// Redraw Graph
      float temp;

      for (int subset = 0; subset < Parameters.Count; subset++)
      {
        // The +1 skips column 0 of each captured row, which holds the live depth.
        int idx = GetIDX(Parameters[subset]) + 1; //Find the index where this parameter is in the Data-Captured-Store  +1 because of Live Depth - at index 0      

        if (idx >= 0)
        {
          if (Parameters.Count == 1)
          {
            // Set Plot
            Pesgo1.PeLegend.SubsetLineTypes[0] = GraphLineThickness;
            // Depth is negated to match the negative Y scale.
            Pesgo1.PeData.Y[0, _curDataPoint] = (float)_monitoringVM.DataCaptureVM.CapturedDataArray[0][_monitoringVM.DepthSensorCapturedIdx+1/*Live Depth*/].Value.Value * -1;
            temp = (float)_monitoringVM.DataCaptureVM.CapturedDataArray[0][idx].Value.Value;
            Pesgo1.PeData.X[0, _curDataPoint] = ScaleData(temp, 0);
            // Subset 1 mirrors subset 0 in the single-parameter layout set up by RenderData.
            Pesgo1.PeData.Y[1, _curDataPoint] = Pesgo1.PeData.Y[0, _curDataPoint];
            Pesgo1.PeData.X[1, _curDataPoint] = Pesgo1.PeData.X[0, _curDataPoint];
          }
          else
          {
            Pesgo1.PeLegend.SubsetLineTypes[subset] = GraphLineThickness;
            Pesgo1.PeData.Y[subset, _curDataPoint] = (float)_monitoringVM.DataCaptureVM.CapturedDataArray[0][_monitoringVM.DepthSensorCapturedIdx+1] /*Live Depth*/.Value.Value * -1;
            temp = (float)_monitoringVM.DataCaptureVM.CapturedDataArray[0][idx].Value.Value;
            Pesgo1.PeData.X[subset, _curDataPoint] = ScaleData(temp, subset);
          }
          // Scale the Y-Axis    
          if ( AutoScaleDepth && Pesgo1.PeData.Y[0, _curDataPoint] < Pesgo1.PeGrid.Configure.ManualMinY)
          {
            Pesgo1.PeGrid.Configure.ManualMinY = Pesgo1.PeData.Y[0, _curDataPoint] * 1f;
          }
        }
      }
        // Refrest plot
        if (this.Pesgo1.InvokeRequired)
        {
          SetRefreshCallback d = new SetRefreshCallback(SetRefresh);
          this.Pesgo1.Invoke(d, new object[] { });
        }
        else
          SetRefresh();

        /// Increment the Index by 1 to Plot the next point
        _curDataPoint++;
      }catch (Exception)
      {
        // Can get the Array outside of its bounds
      }        
    }

    /// <summary>
    /// Copies all parameters, sorts them with ParameterViewModelCapturedColComparer, and returns
    /// the position of the matching ID, or -1 if there is none. This runs for every parameter on
    /// every append or replay.
    /// </summary>
    private int GetIDX(ParameterViewModel pvm)
    {  
      List<ParameterViewModel> params1 = new List<ParameterViewModel>(_monitoringVM.AllParametersAllUnits);
      params1.Sort(new ParameterViewModelCapturedColComparer());

      for (int i = 0; i < params1.Count; i++)
      {
        if (params1[i].ID == pvm.ID)
          return i;
      }

      return -1;
    }

    /// <summary>
    /// Maps a value linearly from the parameter's range onto the axis range; for example range
    /// 0..100, axis 10..20 and value 50 give 15. Index 0 uses the X axis range and every other
    /// index the TX range. If yMax equals yMin, the division produces infinity or NaN.
    /// </summary>
    private float ScaleData(float curVal, int i)
    {     
      double axisMin, axisMax, yMin, yMax;
      if (i == 0)
      {
        axisMin = Pesgo1.PeGrid.Configure.ManualMinX;
        axisMax = Pesgo1.PeGrid.Configure.ManualMaxX;
        yMin = Parameters[i].MinYScale;
        yMax = Parameters[i].MaxYScale;
      }
      else
      {
        axisMin = Pesgo1.PeGrid.Configure.ManualMinTX;
        axisMax = Pesgo1.PeGrid.Configure.ManualMaxTX;
        yMin = Parameters[i].MinYScale;
        yMax = Parameters[i].MaxYScale;
      }

      // If No Changes - nothing to do:
      if (axisMin == yMin && axisMax == yMax)
        return (float)curVal;

      double f = (((curVal - yMin) / (yMax - yMin)) * (axisMax - axisMin)) + axisMin;

      return (float)f;
    }

    /// <summary>
    /// Inverse of ScaleData, used for tooltip text; with the same ranges, 15 maps back to 50.
    /// </summary>
    private float UnscaleData(double curVal, int i)
    {
      double yMin, yMax, axisMin, axisMax;
      if (i == 0)
      {
        axisMin = Pesgo1.PeGrid.Configure.ManualMinX;
        axisMax = Pesgo1.PeGrid.Configure.ManualMaxX;
        yMin = Parameters[i].MinYScale;
        yMax = Parameters[i].MaxYScale;
      }
      else
      {
        axisMin = Pesgo1.PeGrid.Configure.ManualMinTX;
        axisMax = Pesgo1.PeGrid.Configure.ManualMaxTX;
        yMin = Parameters[i].MinYScale;
        yMax = Parameters[i].MaxYScale;
      }

      // If No Changes - nothing to do:
      if (yMin == axisMin && yMax == axisMax)
        return (float)curVal;

      double f = (((curVal - axisMin) / (axisMax - axisMin)) * (yMax - yMin)) + yMin;

      return (float)f;
    }

    private void SetRefresh()
    {
      // Rebuilds the cached chart image so that the data and settings written since show up after
      // the refresh.
      Pesgo1.PeFunction.ReinitializeResetImage();
      Pesgo1.Refresh();
    }

    /// <summary>
    /// Replays the whole capture store. Rows are walked from last to first, so row Count-1 becomes
    /// point 0, and rows with a null depth are skipped. Each displayed parameter fills the next
    /// subset number, so subset numbers can differ from parameter indices when some parameters are
    /// hidden.
    /// </summary>
    private void AddCachedData()
    {
      if (this.Parameters == null)
      {
        this._curDataPoint++;
        return;
      }

      float temp = 0.0f;

      int Pesgo1_subset = 0;
      for (int i = 0; i < this.Parameters.Count; i++)
      {
        int idx = GetIDX(Parameters[i]) + 1; //Find the index where this parameter is in the Data-Captured-Store

        if (idx >= 0 && Parameters[i].DisplayOnGraph)
        {
          int curDataPoint = 0;
          // Tracks the deepest depth seen, as a whole number.
          int maxDepth = 0;
          // Count the data for this series to be displayed
          for (int j = (_monitoringVM.DataCaptureVM.CapturedDataArray.Count - 1); j >= 0; j--)
          {
            if (_monitoringVM.DataCaptureVM.CapturedDataArray[j][_monitoringVM.DepthSensorCapturedIdx + 1/* Live Depth */].Value != null)
            {
              Pesgo1.PeData.Y[Pesgo1_subset, curDataPoint] = (float)_monitoringVM.DataCaptureVM.CapturedDataArray[j][_monitoringVM.DepthSensorCapturedIdx + 1].Value.Value * -1;
              if (this.AutoScaleDepth)
              {
                // A depth of exactly 0 never counts toward the deepest value.
                if ((Pesgo1.PeData.Y[Pesgo1_subset, curDataPoint] != 0) && Math.Abs(Pesgo1.PeData.Y[Pesgo1_subset, curDataPoint]) > Math.Abs(maxDepth))
                {
                  // Rounded down, so that -12.7 gives -13 and the axis reaches the deepest point.
                  maxDepth = (int)Math.Floor(Pesgo1.PeData.Y[Pesgo1_subset, curDataPoint]);
                }
              }
              temp = (float)_monitoringVM.DataCaptureVM.CapturedDataArray[j][idx].Value.Value;
              // Scaling uses the subset number rather than the parameter index.
              Pesgo1.PeData.X[Pesgo1_subset, curDataPoint] = ScaleData(temp, Pesgo1_subset);

              // Ends equal to the last point written, so the increment after the loop points past
              // the replayed data.
              this._curDataPoint = curDataPoint;

              curDataPoint++;
            }

          }
          
          // The axis is lowered only when the replay went deeper; for example a minimum of -10 and
          // a maxDepth of -13 give -13.
          if (maxDepth!=0 && Math.Abs(Pesgo1.PeGrid.Configure.ManualMinY) < Math.Abs(maxDepth))
          {
            Pesgo1.PeGrid.Configure.ManualMinY = maxDepth;
          }
          
          Pesgo1_subset++;
        }
      }

      this._curDataPoint++;
    }

    private void Pesgo1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (Parameters == null || Parameters.Count < 1)
        return;

      int subset = 0;
      int point = 0;
      Gigasoft.ProEssentials.Structs.HotSpotData hsd;

      System.Drawing.Point mousePos = Pesgo1.PeUserInterface.Cursor.LastMouseMove;

      int mouse_X = mousePos.X;
      int mouse_Y = mousePos.Y;

      this.Pesgo1.PeFunction.GetHotSpot(mouse_X, mouse_Y);
      hsd = this.Pesgo1.PeFunction.GetHotSpotData();
      subset = hsd.Data1;
      point = hsd.Data2;

      // The second subset of the single-parameter layout is a copy, so it is read as subset 0.
      if (Parameters.Count == 1)
        subset = 0;

      string strHSMessage = "";

      if (hsd.Type == Gigasoft.ProEssentials.Enums.HotSpotType.DataPoint)
      {
        // Depth is negated back to a positive value, and the X value is unscaled to the
        // parameter's own units.
        strHSMessage = ((float)(this.Pesgo1.PeData.Y[subset, point]) * -1) + " (" + this._monitoringVM.DepthSensorParameter.Units + ")\n" + this.Parameters[subset].Name + " " + UnscaleData(this.Pesgo1.PeData.X[subset, point], subset) + " " + this.Parameters[subset].Units;

        this.ShowDataToolTip(strHSMessage, mouse_X, mouse_Y);
      }
      else if (hsd.Type == Gigasoft.ProEssentials.Enums.HotSpotType.SubsetLegend)
      {
        // The legend message is built, but no tooltip is shown for it.
        strHSMessage = "Subset Legend is " + Pesgo1.PeString.SubsetLabels[subset];
      }
      else
      {
        strHSMessage = "No Hot Spot";
        // Any other hover hides a visible tooltip, so the next data point creates a fresh one.
        if (_toolTip != null)
        {
          _toolTip.Hide(this.Pesgo1);
          _toolTipVisible = false;
        }
      }
    }

    private void ShowDataToolTip(string strText, int pX, int pY)
    {
      // While a tooltip is showing, no new one is created; it is shown again only when its text
      // changes, as when the mouse moves straight onto another data point.
      if (_toolTip != null && _toolTipVisible && strText == _toolTipText)
        return;
      if (_toolTip == null || !_toolTipVisible)
        _toolTip = new ToolTip();
      _toolTipText = strText;
      // Placed 25 pixels below the cursor.
      System.Drawing.Point point = new System.Drawing.Point(pX, pY + 25);
      _toolTip.Show(strText, this.Pesgo1, point);
      _toolTipVisible = true;
    }

    #endregion
  }
}
