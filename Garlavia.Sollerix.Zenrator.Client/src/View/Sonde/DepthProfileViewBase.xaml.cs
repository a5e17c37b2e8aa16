/*
 * Code-behind for the base depth profile control: it only builds the XAML content, and its Loaded
 * handler has an empty body, so loading adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class DepthProfileViewBase : UserControl
    {
        public DepthProfileViewBase()
        {
            InitializeComponent();            
        }

        #region Event Handlers
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion
    }
}
