/*
 * Code-behind for the logging activity control: it builds the XAML content, and its Loaded handler
 * has an empty body, so loading adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for LoggingActivityView.xaml
    /// </summary>
    public partial class LoggingActivityView : UserControl
    {
        public LoggingActivityView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
