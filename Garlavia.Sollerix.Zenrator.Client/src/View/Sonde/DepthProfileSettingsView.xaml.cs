/*
 * Code-behind for the depth profile settings control: besides building the XAML content, it tells
 * the bound view model whenever the template combo box selection changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for DepthProfileSettingsView.xaml
    /// </summary>
    public partial class DepthProfileSettingsView : UserControl
    {
        public DepthProfileSettingsView()
        {
            InitializeComponent();
        }

        #region Event Handlers
        private void cboTemplates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing is forwarded while DataContext is null; a non-null context of another type
            // would make the cast throw.
            if (((ViewModel.Sonde.DepthProfileSettingsViewModel)this.DataContext)!=null)
            {
                ((ViewModel.Sonde.DepthProfileSettingsViewModel)this.DataContext).SelectedTemplateChanged();
            }
        }
        #endregion
    }
}
