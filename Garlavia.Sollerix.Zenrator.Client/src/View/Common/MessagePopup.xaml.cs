/*
 * Code-behind for a message popup. It only runs its XAML setup, and once loaded it gives the OK
 * button keyboard focus so the keyboard acts on it at once.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Garlavia.Sollerix.Zenrator.Client.View.Common
{
    public partial class MessagePopup : UserControl
    {
        public MessagePopup()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Keyboard.Focus(btnOk);
        }
    }
}
