/*
 * Code-behind for the firmware downloading-updates control; it only builds the XAML content, with
 * no logic of its own.
 */
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for FirmwareDownloadingUpdatesView.xaml
    /// </summary>
    public partial class FirmwareDownloadingUpdatesView : UserControl
    {
        public FirmwareDownloadingUpdatesView()
        {
            InitializeComponent();
        }
    }
}
