/*
 * Code-behind for the monitoring view that only loads its XAML; the tab mouse-down handler is
 * empty, so the event is left unhandled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for MonitoringView.xaml
    /// </summary>
    public partial class MonitoringView : UserControl
    {
        public MonitoringView()
        {
            InitializeComponent();
        }

        private void TabItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

    }
}
