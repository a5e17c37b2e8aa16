using System;
using System.Linq;
using System.Windows.Controls;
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
            var graphed = _viewModel == null || _viewModel.ParameterGraphList == null ? new ParameterViewModel[0] : _viewModel.ParameterGraphList.ToArray();
            DateTime start = graphed.SelectMany(p => p.AllDataPoints).Where(dp => dp.TimeStamp.HasValue)
                                    .Select(dp => dp.TimeStamp.Value).DefaultIfEmpty().Max()
                                    .AddSeconds(_viewModel == null ? 0 : -_viewModel.LiveViewWindowSecs);
            HistoricalGraphControl.Plot(pesgo1, graphed, start);
        }
    }
}
