/*
 * Code-behind for a WPF user control whose constructor only builds the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    // Interaction logic for UnstableImage.xaml
    public partial class UnstableImage : UserControl
    {
        public UnstableImage()
        {
            InitializeComponent();
        }
    }
}
