/*
 * Code-behind for a WPF user control that only loads its XAML content when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    // Interaction logic for StableImage.xaml
    public partial class StableImage : UserControl
    {
        public StableImage()
        {
            InitializeComponent();
        }
    }
}
