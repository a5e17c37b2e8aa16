using System.Linq;
using System.Windows.Controls;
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
            pesgo1.PeFunction.Reset();
            var graphed = vm == null || vm.ParameterGraphList == null ? new ParameterViewModel[0] : vm.ParameterGraphList.ToArray();
            var first = graphed.SelectMany(p => p.AllDataPoints).Where(dp => dp.TimeStamp.HasValue)
                               .Select(dp => dp.TimeStamp.Value).DefaultIfEmpty().Min();
            pesgo1.PeData.Subsets = graphed.Length;
            pesgo1.PeData.Points = graphed.Select(p => p.AllDataPoints.Count).DefaultIfEmpty().Max();
            pesgo1.PeString.XAxisLabel = "s";
            for (int s = 0; s < graphed.Length; s++)
            {
                pesgo1.PeString.SubsetLabels[s] = graphed[s].Name + " - " + graphed[s].Units;
                pesgo1.PeColor.SubsetColors[s] = graphed[s].LineColor;
                pesgo1.PeLegend.SubsetColors[s] = graphed[s].LineColor;
                int point = 0;
                foreach (DataPoint dp in graphed[s].AllDataPoints)
                {
                    if (dp.Value.HasValue && dp.TimeStamp.HasValue)
                    {
                        pesgo1.PeData.X[s, point] = (float)(dp.TimeStamp.Value - first).TotalSeconds;
                        pesgo1.PeData.Y[s, point] = dp.Value.Value;
                        point++;
                    }
                }
            }
            pesgo1.Refresh();
        }
    }
}
