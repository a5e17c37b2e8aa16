/*
 * Code-behind for a table-style setup view. Once it is loaded with a SetupViewModel as its data
 * context, it removes the second and third grid columns if their headers are empty and narrows the
 * parameter list to match.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls.SetupRenderTypes
{
    // Interaction logic for CMTableRenderType.xaml
    public partial class CMTableRenderType : UserControl
    {
        SetupViewModel _viewModel;

        public CMTableRenderType()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The as-cast yields null for any other DataContext type, and then no columns are
            // trimmed.
            _viewModel = DataContext as SetupViewModel;
            if (_viewModel != null)
            {
                // Column 3 is checked first, so when both headers are empty the later Column 2
                // check sets the final width to 240.
                if (String.IsNullOrEmpty((string)Column3.Header) == true)
                {
                    this.lvParameters.Width = 320;
                    TableGrid.Columns.Remove(Column3);
                }

                if (String.IsNullOrEmpty((string)Column2.Header) == true)
                {
                    this.lvParameters.Width = 240;
                    TableGrid.Columns.Remove(Column2);
                }
            }

        }

        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {

        }
    }
}
