/*
 * Code-behind that only loads the XAML layout of the system-update view.
 */
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Updates
{
    public partial class SystemUpdateView : UserControl
    {
        public SystemUpdateView()
        {
            InitializeComponent();
        }
    }
}
