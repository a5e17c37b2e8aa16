using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;

namespace Garlavia.Sollerix.Zenrator.Client.View.FileMenu
{
    /// <summary>
    /// Interaction logic for AddEditLocationView.xaml
    /// </summary>
    public partial class AddEditLocationView
    {
        public AddEditLocationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on Loaded, so the DataContext must already be a LocationViewModel or the cast
        /// throws. An ID of 0 means a new location.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A new location needs its ID typed first; an existing one opens on Cancel.
            if (((LocationViewModel)DataContext).ID == 0)
                Keyboard.Focus(txtID);//Set the cursor inside of ID control
            else
                Keyboard.Focus(btnCancel);//otherwise set to Cancel.
        }
    }
}
