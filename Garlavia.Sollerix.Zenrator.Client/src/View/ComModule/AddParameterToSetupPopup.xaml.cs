/*
 * Code-behind for a popup control that, once loaded, takes its SetupViewModel from the data
 * context and moves keyboard focus to the cancel button.
 */
#region Using
using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using System.Windows.Controls;
#endregion Using


namespace Garlavia.Sollerix.Zenrator.Client.View.ComModule
{
    public partial class AddParameterToSetupPopup : UserControl
    {
        private SetupViewModel _viewModel;

        public AddParameterToSetupPopup()
        {
            InitializeComponent();
        }

        #region Event handlers

        //-------------------------------------------------------------------------
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = DataContext as SetupViewModel;
            // This runs on every Loaded event, so focus returns to the cancel button each time the
            // popup is shown again.
            Keyboard.Focus(this.btnCancel);
        }

        #endregion
    }
}
