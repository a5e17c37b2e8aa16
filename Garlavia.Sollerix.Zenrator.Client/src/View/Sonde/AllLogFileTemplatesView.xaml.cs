/*
 * Code-behind that only loads the XAML layout of the all-log-file-templates view.
 */
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class AllLogFileTemplatesView : UserControl
    {
        public AllLogFileTemplatesView()
        {
            InitializeComponent();
        }
    }
}
