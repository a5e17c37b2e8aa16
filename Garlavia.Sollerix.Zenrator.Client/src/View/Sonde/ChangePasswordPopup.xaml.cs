/*
 * Code-behind for a popup user control. Each time the control loads, it moves keyboard focus to
 * txtPassword, so typing goes straight into the password box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for ChangePasswordPopup.xaml
    /// </summary>
    public partial class ChangePasswordPopup : UserControl
    {
        #region Constructor
        public ChangePasswordPopup()
        {
            InitializeComponent();
        }
        #endregion Constructor
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(txtPassword);
        }
    }
}
