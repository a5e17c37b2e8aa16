/*
 * Code-behind for a templates view whose load handler always puts keyboard focus on its Close
 * button.
 */
using System.Windows;
using System.Windows.Input;

namespace Garlavia.Sollerix.Zenrator.Client.View.FileMenu
{
    /// <summary>
    /// Interaction logic for AllTemplatesView.xaml
    /// </summary>
    public partial class AllTemplatesView
    {
        public AllTemplatesView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus does not depend on how many templates are shown.
            Keyboard.Focus(btnClose);
        }
    }
}
