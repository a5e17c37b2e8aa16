/*
 * Builds and refreshes a ListView grid of logged data rows for a LogFileDisplayViewModel, and
 * keeps the grid and graph row heights and the displayed parameter lists in step with it. On load,
 * or on a new data context once loaded, a notes parameter is appended to the table parameter list.
 * DrawGrid then creates a fresh GridView with a date column plus one column per parameter, and
 * binds the rows through a virtualizing collection. Column order comes from settings keyed by
 * parameter category, which are saved whenever the user moves a column. The view model's
 * ViewOptionsChanged event redraws the grid and rewrites the repository's table and graph category
 * lists, while the view buttons start a short one-shot timer that then applies the view model's
 * row heights.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile;
using DataVirtualization;
using Gigasoft.ProEssentials;
using Gigasoft.ProEssentials.Enums;

namespace Garlavia.Sollerix.Zenrator.Client.View.LogFile
{
    /// <summary>
    /// Interaction logic for GridGraphView.xaml
    /// </summary>
    public partial class GridGraphView : UserControl
    {
        /// <summary>
        /// Set from DataContext on load and on each later data-context change; every handler reads
        /// it without a null check, so the data context must be a LogFileDisplayViewModel.
        /// </summary>
        LogFileDisplayViewModel _viewModel = null;

        /// <summary>
        /// Holds the latest delay timer started by a view button; Timer_Tick stops whichever timer
        /// raised it.
        /// </summary>
        DispatcherTimer _tmrBtnClickDelay;
 
        #region Constructor
        
        public GridGraphView()
        {
            InitializeComponent();
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Runs the first setup; the notes column is added before DrawGrid so that it gets a grid
        /// column and a row index.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = this.DataContext as LogFileDisplayViewModel;

            AddNotesColumnn();

            _viewModel.ViewOptionsChanged += ViewOptionsChanged;

            if (_viewModel.ParameterTableList.Count > 0)
            {
                DrawGrid(_viewModel.ParameterTableList);
            }
        }

        /// <summary>
        /// Appends a Notes parameter with ID 0 and an unbounded Y scale to the table list, unless a
        /// parameter with the same name is already there; the name check keeps the load and
        /// data-context-change paths from adding it twice.
        /// </summary>
        private void AddNotesColumnn()
        {
            ParameterViewModel notesCol = new ParameterViewModel(new Parameter()
            {
                Name = UIStrings.GridColumnName_Notes,
                NameAbbreviation = UIStrings.GridColumnName_Notes,
                Units = string.Empty,
                MinYScale = float.MinValue,
                MaxYScale = float.MaxValue,
                ID = 0
            });

            bool alreadyExists = false;
            foreach (ParameterViewModel pvmA in _viewModel.ParameterTableList)
            {
                if (pvmA.Name == notesCol.Name)
                {
                    alreadyExists = true;
                    break;
                }
            }

            if (!alreadyExists)
                _viewModel.ParameterTableList.Add(notesCol);
        }
        /// <summary>
        /// Replaces the columns before the items source, because AddColumns assigns each parameter
        /// the row index that its cell bindings use.
        /// </summary>
        private void DrawGrid(ObservableCollection<ParameterViewModel> parameters)
        {
            this.AddColumns(parameters);
            this.BindData();
        }

        #endregion

        #region AddColumns, BindData

        /// <summary>
        /// Builds a new GridView on every call rather than editing the old one, so the columns
        /// always mirror paramsToView and the saved order.
        /// </summary>
        private void AddColumns(ObservableCollection<ParameterViewModel> paramsToView)
        {
            GridView gridView = new GridView();

            // Column 0 always shows the date and binds to element 0 of each row, which is a list
            // of DataPoint values.
            GridViewColumn gvc1 = Utility.CreateGridViewColumn("[" + 0 + "].DisplayValue", UIStrings.LogFileView_Date);
            gvc1.Width = 180;
            gridView.Columns.Add(gvc1);

            string strHeaderText = string.Empty;
            if (null != paramsToView)
            {
                // Parameters take row indexes from 1 in list order, because index 0 belongs to the
                // date; for example, the third parameter reads element [3] of each row. This
                // numbering follows the list order, not the sorted display order.
                byte i = 1;
                foreach (ParameterViewModel paramVM in paramsToView)
                {
                    paramVM.IndexInHistoricalGridParameterList = i;
                    i++;
                }

                // Only a copy is sorted, so the view model's list and the row indexes stay as they
                // were assigned.
                List<ParameterViewModel> listParamVM = new List<ParameterViewModel>(paramsToView);
                for (int p = 0; p < listParamVM.Count; p++)
                {
                    // A saved position, written by gridView_CollectionChanged, is used as it is;
                    // an unsaved parameter gets 100 plus its list position, so the third one
                    // unsaved gets 102. These ColIndex values are set just before the copy is
                    // sorted.
                    if (_viewModel.SettingExists("ColumnOrder" + "_" + "TimeSeries" + "_" + listParamVM[p].Category))
                        listParamVM[p].ColIndex = Int32.Parse(_viewModel.GetSettingFromDB("ColumnOrder" + "_" + "TimeSeries" + "_" + listParamVM[p].Category));
                    else
                        listParamVM[p].ColIndex = 100 + p;
                }

                ParameterViewModelColComparer c = new ParameterViewModelColComparer();
                listParamVM.Sort(c);

                foreach (ParameterViewModel paramVM in listParamVM)
                {
                    // Entries without an underlying Param get no column, but they keep their row
                    // index.
                    if (paramVM.Param != null)
                    {
                        // The header text is also the key GetParameterFromColumn uses to map a
                        // moved column back to its parameter.
                        strHeaderText = paramVM.AbbrAndUnits;

                        GridViewColumn gvc = new GridViewColumn();
                        DataTemplate dataTemplate = new DataTemplate();
                        dataTemplate.DataType = typeof(Garlavia.Sollerix.Zenrator.Client.Model.DataPoint);
                        FrameworkElementFactory stackPanelFactory = new FrameworkElementFactory(typeof(Grid));
                        stackPanelFactory.Name = "myGrid";
                        Style style = new Style(typeof(TextBlock));
                        
                        FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
                        // A parameter with a positive ID shows its value with left padding, and
                        // the style trigger tints its background light orange while that data
                        // point's IsRealTimeStable is false. The notes column, with ID 0, takes
                        // the other branch.
                        if (paramVM.ID > 0)
                        {
                            DataTrigger trigger = new DataTrigger
                            {
                                Binding = new Binding("[" + paramVM.IndexInHistoricalGridParameterList + "].IsRealTimeStable"),
                                Value = false
                            };
                            var brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 179, 102));
                            trigger.Setters.Add(new Setter(TextBlock.BackgroundProperty, brush));
                            style.Triggers.Add(trigger);
                            
                            // The tooltip is given a binding to the StabilityTT of the same data
                            // point.
                            textBlockFactory.SetBinding(TextBlock.TextProperty, new Binding("[" + paramVM.IndexInHistoricalGridParameterList + "].DisplayValue"));
                            textBlockFactory.SetValue(TextBlock.ToolTipProperty, new Binding("[" + paramVM.IndexInHistoricalGridParameterList + "].StabilityTT"));
                            textBlockFactory.SetValue(TextBlock.StyleProperty, style);
                            textBlockFactory.SetValue(TextBlock.PaddingProperty, new Thickness(10, 0, 0, 0));
                            textBlockFactory.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                        }
                        else
                        {
                            var trigger = new DataTrigger { Binding = new Binding("[" + paramVM.IndexInParameterList + "].IsNote"), Value = true };
                            style.Triggers.Add(trigger);

                            // Both the text and the tooltip show the note's DisplayValue, so text
                            // cut off by the narrow column can still be read on hover.
                            textBlockFactory.SetBinding(TextBlock.TextProperty, new Binding("[" + paramVM.IndexInHistoricalGridParameterList + "].DisplayValue"));
                            textBlockFactory.SetValue(TextBlock.ToolTipProperty, new Binding("[" + paramVM.IndexInHistoricalGridParameterList + "].DisplayValue"));
                            textBlockFactory.SetValue(TextBlock.StyleProperty, style);
                            textBlockFactory.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                        }

                        // Each cell is a Grid holding one TextBlock; the template is built per
                        // column so that each column binds to its own row index.
                        stackPanelFactory.AppendChild(textBlockFactory);
                        dataTemplate.VisualTree = stackPanelFactory;

                        gvc.CellTemplate = dataTemplate;
                        gvc.Header = strHeaderText;

                        // Only columns with an ID of 0 or below get a fixed 75-pixel width;
                        // parameter columns keep the default width.
                        if (paramVM.ID <= 0)
                            gvc.Width = 75;
                        
                        gridView.Columns.Add(gvc);
                    }
                }
            }

            // The handler is attached only to the new column collection, so moves are tracked for
            // the grid that is showing.
            gridView.Columns.CollectionChanged += new NotifyCollectionChangedEventHandler(gridView_CollectionChanged);
            lvData.View = gridView;
        }

        /// <summary>
        /// Wraps a copy of the outer list of rows in an asynchronous virtualizing collection and
        /// binds it as the ListView's items. When CurDataArray is null, the previous items source
        /// is left in place.
        /// </summary>
        private void BindData()
        {
            if (null != _viewModel.CurDataArray)
            {
                Binding b = new Binding();

                DataVirtualization.LogDataProvider dataProvider = new DataVirtualization.LogDataProvider(new List<List<DataPoint>>(_viewModel.CurDataArray));
                b.Source = new DataVirtualization.AsyncVirtualizingCollection<List<Garlavia.Sollerix.Zenrator.Client.Model.DataPoint>>(dataProvider, 100, 10000);

                this.lvData.SetBinding(ListView.ItemsSourceProperty, b);
            }
        }
        #endregion

        #region grdSplitter_DragCompleted() - save the height after drag completed

        /// <summary>
        /// Stores the heights the user dragged to as both the current and the previous values;
        /// Timer_Tick later applies GridRowHeight and GraphRowHeight from the view model.
        /// </summary>
        private void grdSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            _viewModel.GridRowHeight = rowGrid.Height;
            _viewModel.GraphRowHeight = rowGraph.Height;
            _viewModel.PrevGridRowHeight = rowGrid.Height;
            _viewModel.PrevGraphRowHeight = rowGraph.Height;
        }

        #endregion

        #region ViewOptionsChanged()
        private void ViewOptionsChanged(object sender, EventArgs e)
        {
            ViewOptionsChanged();
        }

        /// <summary>
        /// Redraws the grid, then clears the repository's table and graph entries and adds back the
        /// category of each current table and graph parameter, so the repository matches the lists
        /// now displayed.
        /// </summary>
        void ViewOptionsChanged()
        {    
            this.DrawGrid(_viewModel.ParameterTableList);
            DisplayedParametersRepository.ClearTable(false);
            DisplayedParametersRepository.ClearGraph(false);

            foreach (ParameterViewModel curParamVM in _viewModel.ParameterTableList)
				DisplayedParametersRepository.AddToTable(curParamVM.Category, false);

            foreach (ParameterViewModel curParamVM in _viewModel.ParameterGraphList)
				DisplayedParametersRepository.AddToGraph(curParamVM.Category, false);
        }

        #endregion

        #region gridView_CollectionChanged()

        /// <summary>
        /// Only a Move, as when the user drags a header, is saved. The new position of every column
        /// that maps to a parameter is stored under its category and is read back by AddColumns;
        /// for example, moving a parameter ahead of the date column saves 0 for it.
        /// </summary>
        private void gridView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                GridViewColumnCollection gridVwCols = sender as GridViewColumnCollection;
                if (null != gridVwCols)
                {
                    for (int i = 0; i < gridVwCols.Count; i++)
                    {
                        ParameterViewModel paramVM = GetParameterFromColumn(gridVwCols[i]);

                        if (null != paramVM)
                            _viewModel.SaveSettingToDB("ColumnOrder" + "_" + "TimeSeries" + "_" + paramVM.Category, i);
                    }
                }
            }
        }

        #endregion

        #region GetParameterFromColumn()

        /// <summary>
        /// Compares the header text with each parameter's AbbrAndUnits and returns the first match;
        /// a header with no match, such as the date column's, gives null.
        /// </summary>
        private ParameterViewModel GetParameterFromColumn(GridViewColumn gridViewColumn)
        {
            if ((null != _viewModel) && (null != _viewModel.ParameterTableList))
                foreach (ParameterViewModel paramVM in _viewModel.ParameterTableList)
                {
                    if (gridViewColumn.Header.ToString() == paramVM.AbbrAndUnits)
                        return paramVM;
                }

            return null;
        }

        #endregion

        /// <summary>
        /// Each view button starts a 100 ms timer on this control's dispatcher; this
        /// DispatcherTimer constructor starts the timer at once, and Timer_Tick stops it after one
        /// tick.
        /// </summary>
        private void btnTableView_Click(object sender, RoutedEventArgs e)
        {
            _tmrBtnClickDelay = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100), DispatcherPriority.Normal, Timer_Tick, Dispatcher);
        }

        private void btnGraphView_Click(object sender, RoutedEventArgs e)
        {
            _tmrBtnClickDelay = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100), DispatcherPriority.Normal, Timer_Tick, Dispatcher);
        }

        private void btnSplitView_Click(object sender, RoutedEventArgs e)
        {
           _tmrBtnClickDelay = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100), DispatcherPriority.Normal, Timer_Tick, Dispatcher);
        }

        /// <summary>
        /// Stopping the sender first makes the delay one-shot, and the view model's heights and
        /// minimum heights are then applied to both rows together.
        /// </summary>
        private void Timer_Tick(object sneder, EventArgs e)
        {
            ((DispatcherTimer)sneder).Stop();

            rowGraph.Height = _viewModel.GraphRowHeight;
            rowGrid.Height = _viewModel.GridRowHeight;
            rowGraph.MinHeight = _viewModel.GraphRowMinHeight;
            rowGrid.MinHeight = _viewModel.GridRowMinHeight;
        }

        #region btnPrint_Click()

        /// <summary>
        /// Prints the element that holds both the grid and the graph.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Utility.PrintVisualElement(grdGridAndGraph);
        }

        #endregion

        #region UserControl_DataContextChanged()

        /// <summary>
        /// Before the first load, UserControl_Loaded does the setup. After it, a new data context
        /// repeats that setup: it subscribes to the new model, adds its notes column, rebuilds the
        /// grid and the repository lists, and reloads the graph control with the new model.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsLoaded)
            {
                _viewModel = DataContext as LogFileDisplayViewModel;
                _viewModel.ViewOptionsChanged += ViewOptionsChanged;

                AddNotesColumnn();

                ViewOptionsChanged();
                histGrphControl.Reload(_viewModel);
                  
            }
        }

        #endregion
    }
}
