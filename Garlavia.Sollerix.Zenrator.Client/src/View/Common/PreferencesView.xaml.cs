/*
 * Code-behind that only loads the XAML layout of the preferences view.
 */
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Common
{
    public partial class PreferencesView : UserControl
    {
        public PreferencesView()
        {
            InitializeComponent();
        }
    }
}
