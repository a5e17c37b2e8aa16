/*
 * Code-behind that only loads the XAML layout of the add-parameters view.
 */
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.LogFile
{
    public partial class AddParametersView : UserControl
    {
        public AddParametersView()
        {
            InitializeComponent();
        }
    }
}
