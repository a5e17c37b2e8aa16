/*
 * Shows live depth-profile readings in a ListView whose GridView columns are built in code from
 * the view model's table parameter list, with a row of color pickers for the graph parameters and
 * a splitter between the grid and the graph. On first load it takes the view model from
 * DataContext, subscribes to ViewOptionsChanged, builds the columns and binds the rows to
 * CurDataArray. Monitoring starts on every load and stops on unload. Column order is kept in
 * view-model settings keyed per parameter category: it is read when columns are built and written
 * whenever the user moves a column. A view-options change applies the column widths after a short
 * timer, rebuilds the grid and the color pickers, and refills DisplayedParametersRepository from
 * the current lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.Converters;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.UserControls;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for DepthProfileMonitoringView.xaml
    /// </summary>
    public partial class DepthProfileMonitoringView
    {
        #region Fields

        /// <summary>
        /// Set from DataContext on the first Loaded event only, so a DataContext assigned later is
        /// not picked up.
        /// </summary>
        private DepthProfileMonitoringViewModel _viewModel;
        /// <summary>
        /// Holds the most recently created one-shot layout timer; each click replaces the
        /// reference, and every timer stops itself in Timer_Tick.
        /// </summary>
        private DispatcherTimer _tmrBtnClickDelay;
        /// <summary>
        /// Guards the one-time setup in UserControl_Loaded, because Loaded can fire again when the
        /// control is shown again.
        /// </summary>
        private bool _isLoaded;

        #endregion Fields

        #region Constructor

        public DepthProfileMonitoringView()
        {
            InitializeComponent();
        }
        #endregion Constructor

        /// <summary>
        /// Subscription, grid building and color pickers run only on the first load, while
        /// StartMonitoringData runs on every load so that it pairs with StopMonitoringData in
        /// UserControl_Unloaded.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!_isLoaded)
            {
                _isLoaded = true;
                _viewModel = DataContext as DepthProfileMonitoringViewModel;
                if (_viewModel != null)
                {
                    _viewModel.ViewOptionsChanged += ViewOptionsChanged;
                    DrawGrid(_viewModel.ParameterTableList);
                }
                SetupColorPicker();
            }
            _viewModel.StartMonitoringData();
        }
        /// <summary>
        /// Rebuilds the columns first and then rebinds the rows; it runs on first load and again
        /// after every view-options change.
        /// </summary>
        private void DrawGrid(ObservableCollection<ParameterViewModel> parameters)
        {
            AddColumns(parameters);
            BindData();
        }
        private void AddColumns(ObservableCollection<ParameterViewModel> paramsToView)
        {
            // A new GridView is built on every call rather than editing the existing columns.
            var newGridView = new GridView();
            var abbrAndUnits = "";
            if (paramsToView != null)
            {
                // Sorting this copy leaves the view model's collection in its own order, but the
                // ColIndex values written below land on the shared ParameterViewModel objects.
                List<ParameterViewModel> sortedParams = new List<ParameterViewModel>(paramsToView);
                //if settings exists for each params, then use that setting to set the column number
                for (int i = 0; i < sortedParams.Count; i++)
                {
                    // Keys look like ColumnOrder_DepthProfile_<Category>, and the stored value
                    // goes through int.Parse, so it must be an integer string; a parameter at list
                    // position 3 with no stored order gets ColIndex 103.
                    if (_viewModel.SettingExists(
                        string.Format("{0}_{1}_{2}", "ColumnOrder", "DepthProfile", sortedParams[i].Category)))
                    {
                        sortedParams[i].ColIndex = int.Parse(
                            _viewModel.GetSettingFromDB(string.Format("{0}_{1}_{2}", "ColumnOrder", 
                                "DepthProfile", sortedParams[i].Category)));
                    }
                    else
                    {
                        //give new parameters a high index in case they have no settings stored
                        sortedParams[i].ColIndex = 100+i;
                    }
                }
                var paramComparer = new ParameterViewModelColComparer();
                // The order this sort produces becomes the left-to-right column order.
                sortedParams.Sort(paramComparer);
                foreach (ParameterViewModel param in sortedParams)
                {
                    abbrAndUnits = param.AbbrAndUnits;

                    var gvc = new GridViewColumn();
                    var cellTemplate = new DataTemplate();
                    // Each row is one item of CurDataArray, and the bindings index into it with
                    // the parameter's IndexInParameterList, so a parameter with index 4 reads
                    // [4].DisplayValue.
                    cellTemplate.DataType = typeof (DataPoint);

                    var factory = new FrameworkElementFactory(typeof(Grid));
                    factory.Name = "myGrid";
                    
                    // When this parameter's entry in the row has IsDepthProfileStable set to
                    // false, the cell text gets a light orange background (ARGB 255, 255, 179,
                    // 102); a stable value keeps the default background.
                    DataTrigger trigger = new DataTrigger
                    {
                        Binding = new Binding(string.Format("[{0}].IsDepthProfileStable", param.IndexInParameterList)),
                        Value = false
                    };
                    var color = new SolidColorBrush(Color.FromArgb(255, 255, 179, 102));
                    trigger.Setters.Add(new Setter(TextBlock.BackgroundProperty, color));

                    // A separate style is made for each column because its trigger binds to that
                    // column's own index.
                    Style textStyle = new Style(typeof(TextBlock));
                    textStyle.Triggers.Add(trigger);


                    var factory1 = new FrameworkElementFactory(typeof(TextBlock));
                    // Cell text shows DisplayValue, and the tooltip shows StabilityDepthProfileTT
                    // for the same index.
                    factory1.SetBinding(TextBlock.TextProperty, new Binding(string.Format("[{0}].DisplayValue", param.IndexInParameterList)));
                    factory1.SetValue(ToolTipProperty, new Binding(string.Format("[{0}].StabilityDepthProfileTT", param.IndexInParameterList)));
                    factory1.SetValue(StyleProperty, textStyle);
                    factory1.SetValue(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Left);
                    factory.AppendChild(factory1);

                    cellTemplate.VisualTree = factory;

                    gvc.CellTemplate = cellTemplate;
                    // GetParameterFromColumn matches on this header text, so two parameters with
                    // the same AbbrAndUnits resolve to the first one when the order is saved.
                    gvc.Header = abbrAndUnits;
                    
                    newGridView.Columns.Add(gvc);
                }
            }
            
            // Dragging a column header arrives here as a Move action, which saves the whole column
            // order.
            newGridView.Columns.CollectionChanged += gridView_CollectionChanged;
            lvData.View = newGridView;
            // The view model keeps references to the current GridView and ListView, and each
            // rebuild replaces them.
            _viewModel.viewLayout = newGridView;
            _viewModel.tableView = lvData;

        }
        private void BindData()
        {
            //Binding to data
            var b = new Binding();
            b.Source = _viewModel.CurDataArray;
            // The binding source is the CurDataArray object the view model holds at the moment
            // DrawGrid runs.
            lvData.SetBinding(ItemsControl.ItemsSourceProperty, b);
        }
        private void grdSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // The split is stored as both current and previous widths; Timer_Tick later reapplies
            // GridColWidth and GraphColWidth to the columns.
            _viewModel.GridColWidth = colGrid.Width;
            _viewModel.GraphColWidth = colGraph.Width;
            _viewModel.PrevGridColWidth = colGrid.Width;
            _viewModel.PrevGraphColWidth = colGraph.Width;
        }
        private void ViewOptionsChanged(object sender, EventArgs e)
        {
            // TableOnly and GraphOnly go to their own handlers, and any other DisplayView value
            // gets the split layout.
            switch (_viewModel.DisplayView)
            {
                case LogFileDisplayViewModel.DisplayViewEnum.TableOnly:
                    HandleTableViewClick();
                    break;
                case LogFileDisplayViewModel.DisplayViewEnum.GraphOnly:
                    HandleGraphViewClick();
                    break;
                default:
                    HandleSplitViewClick();
                    break;
            }
            // Columns are rebuilt because the table parameter list may have changed with the
            // options.
            DrawGrid(_viewModel.ParameterTableList);

            // Both repository lists are cleared and refilled by category, so they mirror the view
            // model's current table and graph lists.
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
            SetupColorPicker();
        }
        /// <summary>
        /// Replaces every picker with one per graph parameter, bound to that parameter's LineColor
        /// in AllParameters.
        /// </summary>
        private void SetupColorPicker()
        {
            spColorBoxes.Children.Clear();
            // Counts graph parameters from 1 and becomes each one's AxisNumber, so the third
            // picker gets axis 3.
            var count = 1;

            foreach (ParameterViewModel param in _viewModel.ParameterGraphList)
            {
                var cpwl = new ColorPickerWithLabel();
                ComboBox cpComboBox = cpwl.cboColorPicker;
                // The handler is attached before the binding is set, so a selection made by the
                // binding can also raise combo_SelectionChanged.
                cpComboBox.SelectionChanged += combo_SelectionChanged;
                cpwl.lblParameterName.Content = param.AbbrAndUnits;

                //Send ShowSymbolProperty to all the ColorPickerWithLabels
                var param2 = _viewModel.AllParameters[param.IndexInParameterList - 1];
                // AllParameters is read at IndexInParameterList - 1, one lower than the indexer
                // used for row cells; a null entry leaves the picker without a DataContext or axis
                // number.
                if (param2 != null)
                {
                    param2.ShowSymbol = _viewModel.ShowSymbols;
                    param2.AxisNumber = count;
                    cpwl.DataContext = param2;
                }

                //update Graph using ViewModel
                var binding = new Binding("AllParameters[" + (param.IndexInParameterList - 1) + "].LineColor");
                binding.Source = _viewModel;

                var items = new List<ComboBoxItem>();
                foreach (ComboBoxItem cpItem in cpComboBox.Items)
                {
                    items.Add(cpItem);
                }
                // The converter receives the combo's own items so that it can map between
                // LineColor and those items; SelectedItem binds two-way by default, so a user's
                // pick flows back to LineColor.
                binding.Converter = new ARBGtoColorConverter { Items = items };
                cpComboBox.SetBinding(Selector.SelectedItemProperty, binding);

                spColorBoxes.Children.Add(cpwl);
                count++;

            }
        }
        /// <summary>
        /// On a Move, the current position of every column is written, not only the moved one:
        /// after the first column is dragged to third place, the columns now at 0, 1 and 2 are
        /// saved as 0, 1 and 2. Columns that match no table parameter are skipped but still count
        /// as a position.
        /// </summary>
        private void gridView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(e.Action == NotifyCollectionChangedAction.Move)
            {
                var cols = sender as GridViewColumnCollection;
                if (cols != null)
                {
                    for (int i = 0; i < cols.Count; i++)
                    {
                        var param = GetParameterFromColumn(cols[i]);
                        if (param != null)
                        {
                            _viewModel.SaveSettingToDB(string.Format("{0}_{1}_{2}", 
                                "ColumnOrder", "DepthProfile", param.Category), i);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Finds the table parameter whose AbbrAndUnits equals the column header text; the first
        /// match wins, and it returns null when nothing matches or the view model or its list is
        /// missing.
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
        private void btnTableView_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            HandleTableViewClick();
        }
        private void HandleTableViewClick()
        {
            // This DispatcherTimer constructor starts the timer immediately, so the widths are
            // applied 100 ms later in Timer_Tick rather than now; the graph and split handlers do
            // the same, and the resulting layout depends only on the width values the view model
            // holds when the tick fires.
            _tmrBtnClickDelay = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100),
                                              DispatcherPriority.Normal, Timer_Tick,
                                              Dispatcher);
        }
        private void btnGraphView_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            HandleGraphViewClick();
        }
        private void HandleGraphViewClick()
        {
            _tmrBtnClickDelay = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100),
                                              DispatcherPriority.Normal, Timer_Tick,
                                              Dispatcher);
        }
        private void btnSplitView_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            HandleSplitViewClick();
        }
        private void HandleSplitViewClick()
        {
            _tmrBtnClickDelay = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100),
                                              DispatcherPriority.Normal, Timer_Tick,
                                              Dispatcher);
        }
        /// <summary>
        /// Stops its own timer so it fires only once, then copies the widths and minimum widths
        /// from the view model onto the graph and grid columns.
        /// </summary>
        private void Timer_Tick(object sneder, EventArgs e)
        {
            ((DispatcherTimer)sneder).Stop();

            colGraph.Width = _viewModel.GraphColWidth;
            colGraph.MinWidth = _viewModel.GraphMinColWidth;
            colGrid.Width = _viewModel.GridColWidth;
            colGrid.MinWidth = _viewModel.GridMinColWidth;
        }
        private void combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any color change tells the LiveDepthProfileViewModel behind DepthControl to refresh
            // its settings; nothing happens if DepthControl has a different DataContext.
            var vm = DepthControl.DataContext as LiveDepthProfileViewModel;
            if (vm != null)
            {
                vm.SettingsChanged();
            }
        }
        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Stops monitoring; if the control is shown again, UserControl_Loaded restarts it
            // without repeating the one-time setup.
            if (_viewModel != null)
            {
                _viewModel.StopMonitoringData();
            }
        }
    }
}
