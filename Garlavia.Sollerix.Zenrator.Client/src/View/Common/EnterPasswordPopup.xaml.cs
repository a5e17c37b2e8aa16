/*
 * Code-behind for a password prompt. When the control loads, focus goes to the password box.
 * Pressing Return there moves focus to the enter button and replays Return to it.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Garlavia.Sollerix.Zenrator.Client.View.Common
{
    public partial class EnterPasswordPopup : UserControl
    {
        public EnterPasswordPopup()
        {
            InitializeComponent();
        }

        private void txtPassword_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Keyboard.Focus(btnEnter);
                // The synthetic key-down goes through the input manager to whatever now has focus.
                // That is the enter button, so it reacts as if Return were pressed on it.
                var args = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Return) {RoutedEvent = Keyboard.KeyDownEvent};
                InputManager.Current.ProcessInput(args);
            }
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Keyboard.Focus(txtPassword);
        }
    }
}
