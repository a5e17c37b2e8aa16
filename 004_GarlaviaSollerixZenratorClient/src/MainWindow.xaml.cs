using System.ComponentModel;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;

namespace Garlavia.Sollerix.Zenrator.Client
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            MainWindowViewModel vm = DataContext as MainWindowViewModel;
            if (vm != null && !vm.CanExit())
                e.Cancel = true;
        }
    }
}
