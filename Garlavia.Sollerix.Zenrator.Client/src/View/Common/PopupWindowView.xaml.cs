/*
 * Hosts popup content in a window. The close button notifies a DialogViewModelBase data context
 * through DialogClosing before closing, and a left-button press on the content drags the window.
 */
using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;

namespace Garlavia.Sollerix.Zenrator.Client.View.Common
{
    public partial class PopupWindowView : Window
    {
        public PopupWindowView()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Other data contexts are skipped, and the window still closes.
            if (DataContext is DialogViewModelBase)
            {
                ((DialogViewModelBase) DataContext).DialogClosing();
            }
            Close();
        }

        private void ContentControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so other buttons are ignored here.
            if (e.ChangedButton == MouseButton.Left) DragMove();
        }
    }
}
