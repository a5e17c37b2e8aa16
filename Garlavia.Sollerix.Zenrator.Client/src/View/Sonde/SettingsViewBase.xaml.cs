/*
 * The constructor builds the XAML content, and the Loaded handler is empty, so loading this
 * control runs no extra code.
 */
using System.Windows;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class SettingsViewBase : UserControl
    {
        public SettingsViewBase()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }

}
