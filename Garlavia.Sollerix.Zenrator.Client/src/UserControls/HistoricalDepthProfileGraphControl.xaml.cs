using System.Windows;
using System.Windows.Controls;
using Gigasoft.ProEssentials;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// The depth-profile log file's graph. Its DataContext is the DepthProfileLogFileViewModel of the
    /// enclosing GridDepthProfileGraphView; for each such view model a chart is created and drawn by a
    /// HistoricalDepthProfileViewModel, which redraws it when the view options change.
    /// </summary>
    public partial class HistoricalDepthProfileGraphControl : UserControl
    {
        private HistoricalDepthProfileViewModel _graphVM;

        public HistoricalDepthProfileGraphControl()
        {
            InitializeComponent();
            DataContextChanged += UserControl_DataContextChanged;
        }

        public HistoricalDepthProfileViewModel GraphViewModel
        {
            get { return _graphVM; }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DepthProfileLogFileViewModel logFileVM = e.NewValue as DepthProfileLogFileViewModel;
            if (logFileVM != null)
            {
                // A new chart per view model, so a replaced view model keeps drawing only on its own.
                Pesgo pesgo = new Pesgo();
                graphHost.Child = pesgo;
                _graphVM = new HistoricalDepthProfileViewModel(logFileVM, pesgo);
            }
        }
    }
}
