using System;
using System.Linq;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// The real-time graph: one line per graphed parameter, its readings of the last
    /// LiveViewWindowSecs seconds against the seconds since the window's start. It draws its
    /// DataContext (the RealtimeViewModel of the enclosing RealtimeView) on every new table row and
    /// whenever that view model's view options change.
    /// </summary>
    public partial class RealtimeGraphControl : UserControl
    {
        private RealtimeViewModel _viewModel;

        public RealtimeGraphControl()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                if (_viewModel != null)
                {
                    _viewModel.DataChanged -= Redraw;
                    _viewModel.ViewOptionsChanged -= Redraw;
                }
                _viewModel = e.NewValue as RealtimeViewModel;
                if (_viewModel != null)
                {
                    _viewModel.DataChanged += Redraw;
                    _viewModel.ViewOptionsChanged += Redraw;
                }
                Redraw(this, EventArgs.Empty);
            };
        }

        private void Redraw(object sender, EventArgs e)
        {
            pesgo1.PeFunction.Reset();
            var graphed = _viewModel == null || _viewModel.ParameterGraphList == null ? new ParameterViewModel[0] : _viewModel.ParameterGraphList.ToArray();
            DateTime start = graphed.SelectMany(p => p.AllDataPoints).Where(dp => dp.TimeStamp.HasValue)
                                    .Select(dp => dp.TimeStamp.Value).DefaultIfEmpty().Max()
                                    .AddSeconds(_viewModel == null ? 0 : -_viewModel.LiveViewWindowSecs);
            pesgo1.PeData.Subsets = graphed.Length;
            pesgo1.PeData.Points = graphed.Select(p => p.AllDataPoints.Count(dp => dp.TimeStamp >= start)).DefaultIfEmpty().Max();
            pesgo1.PeString.XAxisLabel = "s";
            for (int s = 0; s < graphed.Length; s++)
            {
                pesgo1.PeString.SubsetLabels[s] = graphed[s].Name + " - " + graphed[s].Units;
                pesgo1.PeColor.SubsetColors[s] = graphed[s].LineColor;
                pesgo1.PeLegend.SubsetColors[s] = graphed[s].LineColor;
                int point = 0;
                foreach (DataPoint dp in graphed[s].AllDataPoints)
                {
                    if (dp.Value.HasValue && dp.TimeStamp.HasValue && dp.TimeStamp.Value >= start)
                    {
                        pesgo1.PeData.X[s, point] = (float)(dp.TimeStamp.Value - start).TotalSeconds;
                        pesgo1.PeData.Y[s, point] = dp.Value.Value;
                        point++;
                    }
                }
            }
            pesgo1.Refresh();
        }
    }
}
