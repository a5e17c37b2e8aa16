/*
 * Code-behind for a users list view whose load handler picks the starting keyboard focus from the
 * list's item count.
 */
using System.Windows;
using System.Windows.Input;

namespace Garlavia.Sollerix.Zenrator.Client.View.FileMenu
{
    /// <summary>
    /// Interaction logic for AllUsersView.xaml
    /// </summary>
    public partial class AllUsersView
    {
        public AllUsersView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // With zero items, focus goes to Add; with one or more, it goes to Close.
            if (lvUsers.Items.Count > 0)
                Keyboard.Focus(btnClose);
            else
                Keyboard.Focus(btnAdd);
        }
    }
}
