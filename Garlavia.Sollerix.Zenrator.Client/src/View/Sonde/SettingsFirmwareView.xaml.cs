/*
 * Code-behind with no handlers of its own; the constructor only builds the content defined in the
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.UserControls;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    public partial class SettingsFirmwareView : UserControl
    {
        public SettingsFirmwareView()
        {
            InitializeComponent();
        }

    }
}
