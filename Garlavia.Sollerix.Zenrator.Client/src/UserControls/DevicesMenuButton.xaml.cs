using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// The device button of the comm-module screen with its drop-down device list (DataContext: DeviceButtonMenuViewModel).
    /// </summary>
    public partial class DevicesMenuButton : UserControl
    {
        public DevicesMenuButton()
        {
            InitializeComponent();
        }
    }
}
