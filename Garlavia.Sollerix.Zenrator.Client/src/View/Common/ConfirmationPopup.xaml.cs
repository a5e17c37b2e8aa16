/*
 * Code-behind for a confirmation popup whose load handler puts keyboard focus on the No button.
 */
using System.Windows;
using System.Windows.Input;

namespace Garlavia.Sollerix.Zenrator.Client.View.Common
{
    /// <summary>
    /// Interaction logic for ConfirmationPopup.xaml
    /// </summary>
    public partial class ConfirmationPopup
    {
        public ConfirmationPopup()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus starts on the declining choice, not the accepting one.
            Keyboard.Focus(btnNo);
        }
    }
}
