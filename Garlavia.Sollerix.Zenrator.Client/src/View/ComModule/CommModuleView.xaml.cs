/*
 * Code-behind for a user control that takes its CommModuleViewModel from the data context when
 * first loaded and disposes that view model when the control is unloaded.
 */
#region Using
using System.Windows;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.ComModule;
#endregion Using

namespace Garlavia.Sollerix.Zenrator.Client.View.ComModule
{
    public partial class CommModuleView : UserControl
    {
        private CommModuleViewModel _viewModel;

        public CommModuleView()
        {
            InitializeComponent();
        }

        #region Event handlers

        //-------------------------------------------------------------------------
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The null check keeps the first view model found, so a later Loaded event does not
            // replace it even if DataContext has changed.
            if (_viewModel == null)
                _viewModel = DataContext as CommModuleViewModel;
        }

        //-------------------------------------------------------------------------
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // If Loaded never found a matching view model, the field is still null here and
            // nothing is disposed.
            if (_viewModel != null)
                _viewModel.Dispose();
        }
        #endregion
    }
}
