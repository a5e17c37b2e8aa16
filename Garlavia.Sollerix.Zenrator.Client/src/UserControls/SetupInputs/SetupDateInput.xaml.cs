/*
 * Code-behind for a WPF user control that only loads its XAML-defined content in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls.SetupInputs
{
    // Interaction logic for SetupDateInput.xaml
    public partial class SetupDateInput : UserControl
    {
        public SetupDateInput()
        {
            InitializeComponent();
        }
    }
}
