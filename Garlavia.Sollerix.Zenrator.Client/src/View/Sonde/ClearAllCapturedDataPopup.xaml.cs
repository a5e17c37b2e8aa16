/*
 * Code-behind for a popup user control. Each time the control loads, it puts keyboard focus on
 * btnCancel, so keyboard input starts on the Cancel button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for ClearAllCapturedDataPopup.xaml
    /// </summary>
    public partial class ClearAllCapturedDataPopup : UserControl
    {
        #region Constructor

        public ClearAllCapturedDataPopup()
        {
            InitializeComponent();
        }

        #endregion Constructor

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(btnCancel);
        }
    }
}
