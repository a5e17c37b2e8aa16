using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Gigasoft.ProEssentials;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// The live depth-profile graph. It follows the DataContext of its parent (the
    /// DepthProfileMonitoringViewModel of DepthProfileMonitoringView): for each such view model it
    /// creates a chart and a LiveDepthProfileViewModel that draws on it, and takes that
    /// LiveDepthProfileViewModel as its own DataContext.
    /// </summary>
    public partial class DepthProfileGraphControl : UserControl
    {
        private static readonly DependencyProperty MonitoringViewModelProperty =
            DependencyProperty.Register("MonitoringViewModel", typeof(object), typeof(DepthProfileGraphControl),
                new PropertyMetadata(null, (d, e) => ((DepthProfileGraphControl)d).MonitoringViewModelChanged(e.NewValue)));

        public DepthProfileGraphControl()
        {
            InitializeComponent();
            SetBinding(MonitoringViewModelProperty, new Binding("DataContext")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(FrameworkElement), 1)
            });
        }

        private void MonitoringViewModelChanged(object newValue)
        {
            DepthProfileMonitoringViewModel monitoringVM = newValue as DepthProfileMonitoringViewModel;
            if (monitoringVM != null)
            {
                // A new chart per view model, so a replaced view model keeps drawing only on its own.
                Pesgo pesgo = new Pesgo();
                graphHost.Child = pesgo;
                DataContext = new LiveDepthProfileViewModel(monitoringVM, pesgo);
            }
        }
    }
}
