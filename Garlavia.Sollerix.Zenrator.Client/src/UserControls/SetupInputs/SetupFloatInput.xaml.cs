/*
 * Code-behind for a WPF user control that does nothing beyond loading its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls.SetupInputs
{
    // Interaction logic for SetupFloatInput.xaml
    public partial class SetupFloatInput : UserControl
    {
        public SetupFloatInput()
        {
            InitializeComponent();
        }
    }
}
