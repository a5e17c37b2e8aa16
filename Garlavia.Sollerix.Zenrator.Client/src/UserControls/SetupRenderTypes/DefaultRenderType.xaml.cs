/*
 * Code-behind for a WPF user control whose constructor only loads the XAML-defined layout, with no
 * extra behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls.SetupRenderTypes
{
    // Interaction logic for DefaultRenderType.xaml
    public partial class DefaultRenderType : UserControl
    {
        public DefaultRenderType()
        {
            InitializeComponent();
        }

    }
}
