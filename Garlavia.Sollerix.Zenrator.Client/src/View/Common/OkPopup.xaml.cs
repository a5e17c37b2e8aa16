/*
 * Code-behind for an OK popup. After setup, loading puts keyboard focus on the OK button so keys
 * reach it without a click.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Garlavia.Sollerix.Zenrator.Client.View.Common
{
    public partial class OkPopup : UserControl
    {
        public OkPopup()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Keyboard.Focus(btnOk);
        }
    }
}
