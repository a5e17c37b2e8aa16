/*
 * Shows log data as a table whose columns are built in code from the view model's parameter list,
 * beside a graph column, with a splitter between the two. On first load it takes its DataContext
 * as the view model, subscribes to view-option changes, builds the columns and binds the rows to
 * the current data array. Each parameter's column position is read from stored settings keyed by
 * its category, and dragging a column header writes every column's position back. The layout
 * buttons start a 100 ms one-shot timer whose tick copies widths from the view model into the grid
 * and graph columns.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile;
using Garlavia.Sollerix.Zenrator.Client.Model;

namespace Garlavia.Sollerix.Zenrator.Client.View.LogFile
{
    public partial class GridDepthProfileGraphView : UserControl
    {
        /// <summary>
        /// Assigned only on first load, so handlers that run earlier would see null.
        /// </summary>
        private LogFileDisplayViewModel _viewModel;
        private System.Windows.Threading.DispatcherTimer _tmrBtnClickDelay;

        /// <summary>
        /// WPF can raise Loaded more than once for the same control, so this flag keeps the event
        /// subscription and first build from repeating.
        /// </summary>
        private bool _isLoaded = false;
        
        public GridDepthProfileGraphView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded == false)
            {
                _isLoaded = true;

                _viewModel = this.DataContext as LogFileDisplayViewModel;

                _viewModel.ViewOptionsChanged += new EventHandler(ViewOptionsChanged);

                DrawGrid(_viewModel.ParameterTableList);
            }            
        }

        /// <summary>
        /// Runs on first load and again after each view-option change; it replaces the whole
        /// GridView and then rebinds the rows.
        /// </summary>
        private void DrawGrid(ObservableCollection<ParameterViewModel> parameters)
        {
            AddColumns(parameters);
            BindData();
        }

        private void AddColumns(ObservableCollection<ParameterViewModel> paramsToView)
        {
            GridView gridView = new GridView();

            // Index 0 of each row item holds the date, so parameter indexes start at 1.
            gridView.Columns.Add(Utility.CreateGridViewColumn(String.Format("[{0}].DisplayValue", 0), UIStrings.LogFileView_Date));

            string colHeader = "";

            if (paramsToView != null)
            {
                byte i = 1;
                foreach (ParameterViewModel par in paramsToView)
                {
                    // This index becomes part of the binding paths below, so it must match the
                    // parameter's slot in every row item. It is assigned in list order before
                    // sorting, so moving a column changes only where the column is shown.
                    par.IndexInHistoricalGridParameterList = i;
                    i++;
                }

                // Sorting a copy leaves the view model's collection, and the indexes just
                // assigned, in their list order.
                List<ParameterViewModel> sortedParams = new List<ParameterViewModel>(paramsToView);
                for (int j = 0; j < sortedParams.Count; j++)
                {
                    // For example, a category of Temp gives the key ColumnOrder_DepthProfile_Temp,
                    // the same key that gridView_CollectionChanged writes.
                    string settingKey = String.Format("{0}_{1}_{2}", "ColumnOrder", "DepthProfile", sortedParams[j].Category);
                    if (_viewModel.SettingExists(settingKey))
                    {
                        sortedParams[j].ColIndex = int.Parse(_viewModel.GetSettingFromDB(settingKey));
                    }
                    else
                    {
                        // Stored positions are column indexes counted from the date column at 0.
                        // The fallback 100 + j keeps list order among parameters that have no
                        // stored position.
                        sortedParams[j].ColIndex = 100 + j;
                    }
                }

                sortedParams.Sort(new ParameterViewModelColComparer());

                foreach (ParameterViewModel par in sortedParams)
                {
                    colHeader = par.AbbrAndUnits;
                    GridViewColumn col = new GridViewColumn();


                    DataTemplate cellTemplate = new DataTemplate();
                    cellTemplate.DataType = typeof(DataPoint);

                    FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
                    grid.Name = "myGrid";


                    // When the parameter's entry in the row reports IsDepthProfileStable as false,
                    // the cell text gets a fixed, fully opaque background colour.
                    DataTrigger DataTrigger_Stability = new DataTrigger { Binding = new Binding(String.Format("[{0}].IsDepthProfileStable", par.IndexInHistoricalGridParameterList)), Value = false };
                    SolidColorBrush BackgroundColor = new SolidColorBrush(Color.FromArgb(255, 255, 179, 102));
                    DataTrigger_Stability.Setters.Add(new Setter(TextBlock.BackgroundProperty, BackgroundColor));
                    
                    // Style to set the backgrounds.
                    Style style = new Style(typeof(TextBlock));
                    style.Triggers.Add(DataTrigger_Stability);


                    FrameworkElementFactory textblock = new FrameworkElementFactory(typeof(TextBlock));
                    // Text and tooltip bind through the row's indexer, so a parameter with index 3
                    // reads [3].DisplayValue and [3].StabilityDepthProfileTT.
                    textblock.SetBinding(TextBlock.TextProperty, new Binding(String.Format("[{0}].DisplayValue", par.IndexInHistoricalGridParameterList)));
                    textblock.SetValue(FrameworkElement.ToolTipProperty, new System.Windows.Data.Binding(String.Format("[{0}].StabilityDepthProfileTT", par.IndexInHistoricalGridParameterList)));
                    textblock.SetValue(FrameworkElement.StyleProperty, style);
                    textblock.SetValue(TextBlock.PaddingProperty, new Thickness(10, 0, 0, 0));
                    textblock.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                    grid.AppendChild(textblock);


                    cellTemplate.VisualTree = grid;
                    col.CellTemplate = cellTemplate;

                    //Control arguments
                    col.Header = colHeader;


                    gridView.Columns.Add(col);
                }
            }
            // Only Move actions are handled, and WPF raises those when the user drags a column
            // header to a new place.
            gridView.Columns.CollectionChanged += new NotifyCollectionChangedEventHandler(gridView_CollectionChanged);
            // The new GridView replaces the old one, and the old one's columns and handler go with
            // it.
            this.lvData.View = gridView;
        }

        private void BindData()
        {
            Binding binding = new System.Windows.Data.Binding();
            // The source is the array object held at this moment, with no path, so a later change
            // of CurDataArray shows only after the next DrawGrid.
            binding.Source = _viewModel.CurDataArray;
            
            lvData.SetBinding(ListView.ItemsSourceProperty, binding);
            
        }

        private void grdSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // After a splitter drag, the new widths are stored as both the current and the
            // previous widths.
            _viewModel.GridColWidth = this.colGrid.Width;
            _viewModel.GraphColWidth = this.colGraph.Width;
            _viewModel.PrevGridColWidth = this.colGrid.Width;
            _viewModel.PrevGraphColWidth = this.colGraph.Width;
        }

        private void ViewOptionsChanged(object sender, EventArgs e)
        {
            // Columns are rebuilt first, then the repository's table and graph lists are cleared
            // and refilled from the view model's current lists.
            DrawGrid(_viewModel.ParameterTableList);
            DisplayedParametersRepository.ClearTable(true);
            DisplayedParametersRepository.ClearGraph(true);
            foreach (ParameterViewModel param in _viewModel.ParameterTableList)
            {
                DisplayedParametersRepository.AddToTable(param.Category, true);
            }

            foreach (ParameterViewModel param in _viewModel.ParameterGraphList)
            {
                DisplayedParametersRepository.AddToGraph(param.Category, true);
            }
        }

        private void gridView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                GridViewColumnCollection cols = sender as GridViewColumnCollection;

                if (cols != null)
                {
                    // Each column's position i is saved, counting the date column. If a parameter
                    // column is dragged to position 0, ahead of the date column, it is saved as 0.
                    for (int i = 0; i < cols.Count; ++i)
                    {
                        ParameterViewModel param = GetParameterFromColumn(cols[i]);

                        // The date column matches no parameter header, so it is skipped and no
                        // setting is stored for it.
                        if (param != null)
						{
							_viewModel.SaveSettingToDB(String.Format("{0}_{1}_{2}", "ColumnOrder", "DepthProfile", param.Category), i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by header text against AbbrAndUnits; if two parameters share that text, the
        /// first one in the list wins.
        /// </summary>
        private ParameterViewModel GetParameterFromColumn(GridViewColumn gridViewColumn)
        {
            if (_viewModel != null && _viewModel.ParameterTableList != null)
            {
                foreach (ParameterViewModel param in _viewModel.ParameterTableList)
                {
                    if (gridViewColumn.Header.ToString() == param.AbbrAndUnits)
                    {
                        return param;
                    }
                }
            }

            return null;
        }

        private void btnTableView_Click(object sender, RoutedEventArgs e)
        {
            HandleTableViewClick();
        }

        /// <summary>
        /// This constructor overload starts the timer. Each click creates a new timer, and each
        /// tick stops only its own timer, so each click applies the widths once, about 100 ms
        /// later.
        /// </summary>
        private void HandleTableViewClick()
        {
            _tmrBtnClickDelay = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100),
                                                                   System.Windows.Threading.DispatcherPriority.Normal,
                                                                   Timer_Tick,
                                                                   this.Dispatcher);
        }

        private void btnGraphView_Click(object sender, RoutedEventArgs e)
        {
            HandleGraphViewClick();
        }

        /// <summary>
        /// Same delayed width update as the table button.
        /// </summary>
        private void HandleGraphViewClick()
        {
            _tmrBtnClickDelay = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100),
                                                                   System.Windows.Threading.DispatcherPriority.Normal,
                                                                   Timer_Tick,
                                                                   this.Dispatcher);
        }

        private void btnSplitView_Click(object sender, RoutedEventArgs e)
        {
            HandleSplitViewClick();
        }

        /// <summary>
        /// Same delayed width update as the table button.
        /// </summary>
        private void HandleSplitViewClick()
        {
            _tmrBtnClickDelay = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100),
                                                                   System.Windows.Threading.DispatcherPriority.Normal,
                                                                   Timer_Tick,
                                                                   this.Dispatcher);
        }
        
        /// <summary>
        /// Stopping the sender makes each timer fire once. The widths applied are whatever the view
        /// model holds when the tick runs, not when the button was clicked.
        /// </summary>
        private void Timer_Tick(object sneder, EventArgs e)
        {
            ((System.Windows.Threading.DispatcherTimer)sneder).Stop();
            
            this.colGraph.Width = _viewModel.GraphColWidth;
            this.colGraph.MinWidth = _viewModel.GraphMinColWidth;
            this.colGrid.Width = _viewModel.GridColWidth;
            this.colGrid.MinWidth = _viewModel.GridMinColWidth;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Prints the container that holds both the table and the graph.
            Utility.PrintVisualElement(grdTableAndGraph);
        }
    }
}
