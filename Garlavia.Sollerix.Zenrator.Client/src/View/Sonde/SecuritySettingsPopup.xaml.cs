using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class SecuritySettingsPopup : UserControl
    {
        public SecuritySettingsPopup()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A key press right after opening acts on Cancel rather than Save, leaving the
            // settings unchanged.
            Keyboard.Focus(btnCancel); //Puts focus on this button so the user's highlight will be on the cancel button
        }
    }
}
