using System;
using System.Linq;
using System.Windows.Controls;
using Gigasoft.ProEssentials;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// The time-series log file's graph: one line per graphed parameter, its readings against the
    /// time since the log's first reading. It draws its DataContext (the LogFileDisplayViewModel of
    /// the enclosing GridGraphView) when loaded and again whenever that view model's view options change.
    /// </summary>
    public partial class HistoricalGraphControl : UserControl
    {
        private LogFileDisplayViewModel _viewModel;

        public HistoricalGraphControl()
        {
            InitializeComponent();
            Loaded += (s, e) => Reload(DataContext as LogFileDisplayViewModel);
            DataContextChanged += (s, e) =>
            {
                if (_viewModel != null)
                    _viewModel.ViewOptionsChanged -= ViewOptionsChanged;
                _viewModel = e.NewValue as LogFileDisplayViewModel;
                if (_viewModel != null)
                    _viewModel.ViewOptionsChanged += ViewOptionsChanged;
            };
        }

        private void ViewOptionsChanged(object sender, System.EventArgs e)
        {
            Reload(_viewModel);
        }

        /// <summary>
        /// Redraws the chart from the view model's graphed parameters (ParameterGraphList).
        /// </summary>
        public void Reload(LogFileDisplayViewModel vm)
        {
            var graphed = vm == null || vm.ParameterGraphList == null ? new ParameterViewModel[0] : vm.ParameterGraphList.ToArray();
            var first = graphed.SelectMany(p => p.AllDataPoints).Where(dp => dp.TimeStamp.HasValue)
                               .Select(dp => dp.TimeStamp.Value).DefaultIfEmpty().Min();
            Plot(pesgo1, graphed, first);
        }

        /// <summary>
        /// Draws one line per graphed parameter: its readings from start on, against the seconds
        /// since start.
        /// </summary>
        internal static void Plot(Pesgo chart, ParameterViewModel[] graphed, DateTime start)
        {
            chart.PeFunction.Reset();
            chart.PeData.Subsets = graphed.Length;
            chart.PeData.Points = graphed.Select(p => p.AllDataPoints.Count(dp => dp.TimeStamp >= start)).DefaultIfEmpty().Max();
            chart.PeString.XAxisLabel = "s";
            for (int s = 0; s < graphed.Length; s++)
            {
                chart.PeString.SubsetLabels[s] = graphed[s].Name + " - " + graphed[s].Units;
                chart.PeColor.SubsetColors[s] = graphed[s].LineColor;
                chart.PeLegend.SubsetColors[s] = graphed[s].LineColor;
                int point = 0;
                foreach (DataPoint dp in graphed[s].AllDataPoints)
                {
                    if (dp.Value.HasValue && dp.TimeStamp.HasValue && dp.TimeStamp.Value >= start)
                    {
                        chart.PeData.X[s, point] = (float)(dp.TimeStamp.Value - start).TotalSeconds;
                        chart.PeData.Y[s, point] = dp.Value.Value;
                        point++;
                    }
                }
            }
            chart.Refresh();
        }
    }
}
