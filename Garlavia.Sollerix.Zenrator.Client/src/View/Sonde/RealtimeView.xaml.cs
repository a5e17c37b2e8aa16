using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Client.Converters;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.UserControls;

using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for RealTimeView.xaml
    /// </summary>
    public partial class RealtimeView : UserControl
    {

        #region Private Members
        /// <summary>
        /// Read from DataContext on the first Loaded and kept afterwards, so a later change of
        /// DataContext is not picked up here.
        /// </summary>
        private RealtimeViewModel _viewModel;

        DispatcherTimer _tmrBtnClickDelay; // applies the row heights shortly after a view button is clicked
        #endregion Private Members

        #region Constructor(s) and destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public RealtimeView()
        {
            InitializeComponent();
        }

        #endregion Constructor(s) and destructor

        #region Internal event handling

        private bool _isLoaded=false;


        /// <summary>
        /// Called when the control is loaded.
        /// </summary>
        /// <param name="sender">UserControl</param>
        /// <param name="e">not used</param>
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_viewModel == null)
                {
                    _viewModel = this.DataContext as RealtimeViewModel;

                }

                // Subscribing and building the grid happen once, so an unload and reload does not
                // attach ViewOptionsChanged twice. Monitoring below restarts on every load.
                if (!_isLoaded)
                {
                    _isLoaded = true;

                    if (_viewModel != null)
                    {
                        _viewModel.ViewOptionsChanged += ViewOptionsChanged;
                        DrawGrid(_viewModel.ParameterTableList);
                    }
                }
                // Runs on every Loaded to pair with StopMonitoringData in UserControl_Unloaded, so
                // data is monitored while the control is in the visual tree.
                _viewModel.StartMonitoringData();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Adds the grid columns and binds the data.
        /// </summary>
        private void DrawGrid(ObservableCollection<ParameterViewModel> parameters)
        {

            // Columns are built before ItemsSource is bound, so the new rows are shown with the
            // new column set.
            AddColumns(parameters);

            // Bind data to grid values/columns
            BindData();

        }

        /// <summary>
        /// Add the grid view columns.
        /// </summary>
        /// <param name="paramsToView">Paraemters to display in the grid.</param>
        private void AddColumns(ObservableCollection<ParameterViewModel> paramsToView)
        {
            try
            {
                // A fresh GridView is built on every redraw. It replaces the old view as a whole,
                // and the reorder handler is attached to this new column collection.
                GridView myGridView = new GridView();

                //*********add the date column**********
                myGridView.Columns.Add(Utility.CreateGridViewColumn(
                    String.Format("[{0}].DisplayValue", 0),
                    UIStrings.LogFileView_Date));

                string s = string.Empty;
                if (paramsToView != null)
                {

                    // Sorting a copy leaves the order of the view model's ParameterTableList
                    // untouched and raises no change notifications on it.
                    List<ParameterViewModel> paramList = new List<ParameterViewModel>(paramsToView);

                    // set the ColIndex property for the paramList
                    for (int index = 0; index < paramList.Count; index++)
                    {
                        // The key is "ColumnOrder_TimeSeries_" plus the category, so category X
                        // reads "ColumnOrder_TimeSeries_X". It must match the key written in
                        // gridView_CollectionChanged.
                        if (_viewModel.SettingExists(
                                string.Format("{0}_{1}_{2}", "ColumnOrder", "TimeSeries",
                                                paramList[index].Category)))
                        {
                            // The stored value is the column position saved on reorder. The date
                            // column is position 0, so saved parameters start at 1.
                            paramList[index].ColIndex = int.Parse(_viewModel.GetSettingFromDB(
                                string.Format("{0}_{1}_{2}", "ColumnOrder", "TimeSeries",
                                                                paramList[index].Category)));
                        }
                        else   // if the column index for a parameter is not found in the db, use a default index
                        {
                            // Parameters with no saved position get 100 plus their list position,
                            // so the third one gets 102. They sort after saved columns and keep
                            // their list order among themselves.
                            paramList[index].ColIndex = 100 + index;
                        }
                    }

                    //order the params by screen order
                    ParameterViewModelColComparer comparer = new ParameterViewModelColComparer();
                    paramList.Sort(comparer);

                    // add each parameter:
                    foreach (ParameterViewModel param in paramList)
                    {
                        s = param.AbbrAndUnits;
                        GridViewColumn gridViewCol = new GridViewColumn();

                        DataTemplate newDateTemplate = new DataTemplate();
                        newDateTemplate.DataType = typeof(DataPoint);

                        //  Create grid element to be added to datatemplate
                        FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Grid));
                        factory.Name = "myGrid";

                        //Create the Trigger - used to define the changes to be made when the given conditions are met
                        DataTrigger trig = new DataTrigger();

                        // Cells bind by IndexInParameterList rather than by position in the sorted
                        // list, so each column reads its own parameter's slot in the row whatever
                        // the column order. Slot 0 is read by the date column.
                        trig.Binding = new Binding(String.Format("[{0}].IsRealTimeStable", (param.IndexInParameterList)));
                        trig.Value = false;

                        //Define the changes to be made
                        //Create the highlight color for values that are not stable.
                        System.Windows.Media.SolidColorBrush colEditStatus = new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 255, 179, 102));
                        // The setter targets the cell TextBlock's background, which is highlighted
                        // while IsRealTimeStable is false.
                        trig.Setters.Add(new Setter(TextBlock.BackgroundProperty, colEditStatus));

                        //Create the style to which the given changes should be added
                        Style st = new Style(typeof(TextBlock));
                        //Add the trigger
                        st.Triggers.Add(trig);

                        //Create the value text block, add the tool tip and set the style
                        FrameworkElementFactory childElementFactory = new FrameworkElementFactory(typeof(TextBlock));
                        childElementFactory.SetBinding(TextBlock.TextProperty,
                                                        new Binding(String.Format("[{0}].{1}", param.IndexInParameterList, "DisplayValue")));
                        childElementFactory.SetValue(TextBlock.ToolTipProperty,
                                                        new Binding(String.Format("[{0}].{1}", param.IndexInParameterList, 
                                                            "StabilityTT")));
                        childElementFactory.SetValue(TextBlock.StyleProperty, st);
                        childElementFactory.SetValue(TextBlock.PaddingProperty, new Thickness(10.0, 0.0, 0.0, 0.0));
                        childElementFactory.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left);

                        factory.AppendChild(childElementFactory);

                        // Finish DataTemplate
                        newDateTemplate.VisualTree = factory;
                        gridViewCol.CellTemplate = newDateTemplate;
                        // The header text is also the lookup key in GetParameterFromColumn, so it
                        // must equal AbbrAndUnits exactly and differ between parameters.
                        gridViewCol.Header = s;

                        myGridView.Columns.Add(gridViewCol);


                    }
                }

                // Attached after the columns are added, so building the view raises no handled
                // events. Only user moves are acted on.
                myGridView.Columns.CollectionChanged += gridView_CollectionChanged;

                lvData.View = myGridView;
                // The view model holds the current GridView and ListView, which are replaced on
                // each redraw.
                _viewModel.viewLayout = myGridView;
                _viewModel.tableView = lvData;
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Binds the grid to the data collections.
        /// </summary>
        private void BindData()
        {
            Binding bindData = new Binding();
            // Binds to the array object held at this moment, not to the CurDataArray property. A
            // redraw picks up whichever array is current then.
            bindData.Source = _viewModel.CurDataArray;

            lvData.SetBinding(ListView.ItemsSourceProperty, bindData);
        }


        /// <summary>
        /// Event handler to process changes when the view options have been updated
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">arguments with the event</param>
        void ViewOptionsChanged(object sender, EventArgs e)
        {
            // Toggle state of buttons
            switch (_viewModel.DisplayView)
            {
                // Every layout choice only starts the delayed row-height update. The sizes come
                // from the view model, and unknown values fall back to split view.
                case LogFileDisplayViewModel.DisplayViewEnum.TableOnly:
                    HandleTableViewClick();
                    break;
                case LogFileDisplayViewModel.DisplayViewEnum.GraphOnly:
                    HandleGraphViewClick();
                    break;
                case LogFileDisplayViewModel.DisplayViewEnum.SplitView:
                    HandleSplitViewClick();
                    break;
                default:
                    HandleSplitViewClick();
                    break;
            }

            // redraw the table
            DrawGrid(_viewModel.ParameterTableList);

            // update the displayed parameter lists
            DisplayedParametersRepository.ClearTable(false);
            DisplayedParametersRepository.ClearGraph(false);

            // The repository lists are cleared and rebuilt in the order of the current view model
            // lists, so they match the options just applied.
            foreach (var p in _viewModel.ParameterTableList)
            {
                DisplayedParametersRepository.AddToTable(p.Category, false);
            }
            foreach (var p in _viewModel.ParameterGraphList)
            {
                DisplayedParametersRepository.AddToGraph(p.Category, false);
            }


        }

        /// <summary>
        /// Updates the row heights
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">The arguments for the event</param>
        private void grdSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Current and Prev heights both take the dragged sizes, so they agree after a drag.
            _viewModel.GridRowHeight = rowGrid.Height;
            _viewModel.GraphRowHeight = rowGraph.Height;

            _viewModel.PrevGridRowHeight = rowGrid.Height;
            _viewModel.PrevGraphRowHeight = rowGraph.Height;

        }

        /// <summary>
        /// Updates the column widths
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">The arguments for the event</param>
        private void grdSplitterVertical_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Current and Prev widths both take the dragged sizes, so they agree after a drag.
            _viewModel.GridGraphColumnWidth = colGridGraph.Width;
            _viewModel.CollectedColumnWidth = colCollected.Width;

            _viewModel.PrevGridGraphColumnWidth = colGridGraph.Width;
            _viewModel.PrevCollectedColumnWidth = colCollected.Width;

        }


        /// <summary>
        /// this method is called when columns in the table is reordered.
        /// it saves the index of each column after drag and drop.
        /// when the table is redrawn, the columns need to retain their order
        /// </summary>
        /// <param name="sender">sender of the collectionchanged event</param>
        /// <param name="e">The arguments for the event</param>
        private void gridView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A move shifts other columns too, so every column's position is saved again. Position
            // i counts the date column as 0.
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                var myGridViewColCollection = sender as GridViewColumnCollection;
                if (myGridViewColCollection != null)
                {
                    for (int i = 0; i < myGridViewColCollection.Count; i++)
                    {
                        var param = GetParameterFromColumn(myGridViewColCollection[i]);
                        // A column whose header matches no table parameter gets no saved setting.
                        if (param != null)
                        {
                            _viewModel.SaveSettingToDB(
                                string.Format("{0}_{1}_{2}", "ColumnOrder", "TimeSeries", param.Category), i);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gets the parameter for a specified column in the grid
        /// </summary>
        /// <param name="gridViewColumn">the column in the grid to get the parameter for</param>
        /// <returns>the parameter</returns>
        private ParameterViewModel GetParameterFromColumn(GridViewColumn gridViewColumn)
        {
            if (_viewModel != null && _viewModel.ParameterTableList != null)
            {
                foreach (var param in _viewModel.ParameterTableList)
                {
                    // Headers are matched to parameters by text, and the first parameter with
                    // equal AbbrAndUnits wins.
                    if (gridViewColumn.Header.ToString() == param.AbbrAndUnits)
                        return param;
                }
            }

            return null;
        }

        #endregion Internal event handling

        private void btnTableView_Click(object sender, RoutedEventArgs e)
        {
            HandleTableViewClick();
        }

        private void HandleTableViewClick()
        {
            // This DispatcherTimer constructor starts the timer at once. The row heights are
            // applied 100 ms later on this control's dispatcher.
            _tmrBtnClickDelay = new DispatcherTimer(
                                                new TimeSpan(0, 0, 0, 0, 100),
                                                DispatcherPriority.Normal,
                                                Timer_Tick,
                                                this.Dispatcher);
        }

        private void btnGraphView_Click(object sender, RoutedEventArgs e)
        {
            HandleGraphViewClick();
        }

        private void HandleGraphViewClick()
        {
            // This DispatcherTimer constructor starts the timer at once. The row heights are
            // applied 100 ms later on this control's dispatcher.
            _tmrBtnClickDelay = new DispatcherTimer(
                                                new TimeSpan(0, 0, 0, 0, 100),
                                                DispatcherPriority.Normal,
                                                Timer_Tick,
                                                this.Dispatcher);
        }

        private void btnSplitView_Click(object sender, RoutedEventArgs e)
        {
            HandleSplitViewClick();
        }

        private void HandleSplitViewClick()
        {
            // This DispatcherTimer constructor starts the timer at once. The row heights are
            // applied 100 ms later on this control's dispatcher.
            _tmrBtnClickDelay = new DispatcherTimer(
                                                new TimeSpan(0, 0, 0, 0, 100),
                                                DispatcherPriority.Normal,
                                                Timer_Tick,
                                                this.Dispatcher);
        }


        /// <summary>
        /// Timer callback.
        /// </summary>
        private void Timer_Tick(object sneder, EventArgs e)
        {
            // Stopping makes the timer one-shot. Without it, the heights would be reapplied every
            // 100 ms and undo splitter drags.
            ((DispatcherTimer)sneder).Stop();

            // Apply the row heights
            rowGraph.Height = _viewModel.GraphRowHeight;
            rowGraph.MinHeight = _viewModel.GraphRowMinHeight;
            rowGrid.Height = _viewModel.GridRowHeight;
            rowGrid.MinHeight = _viewModel.GridRowMinHeight;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                // This pairs with StartMonitoringData on Loaded. The ViewOptionsChanged
                // subscription stays across unloads.
                _viewModel.StopMonitoringData();
            }
        }
    }
}
