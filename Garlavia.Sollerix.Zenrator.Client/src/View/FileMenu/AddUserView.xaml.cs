using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;

namespace Garlavia.Sollerix.Zenrator.Client.View.FileMenu
{
    /// <summary>
    /// Interaction logic for AddUserView.xaml
    /// </summary>
    public partial class AddUserView
    {
        public AddUserView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on Loaded, so the DataContext must already be a UserViewModel or the cast throws.
        /// An ID of 0 means a new user.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A new user needs its ID typed first; an existing one opens on Cancel.
            if (((UserViewModel)DataContext).ID == 0)
                Keyboard.Focus(txtID);//Set the cursor inside of ID control
            else
                Keyboard.Focus(btnCancel);//otherwise set to Cancel.
        }
    }
}
