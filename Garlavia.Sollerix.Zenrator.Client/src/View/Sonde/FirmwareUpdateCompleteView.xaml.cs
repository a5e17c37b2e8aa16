/*
 * Code-behind for the firmware update complete control; it only builds the XAML content, with no
 * logic of its own.
 */
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for FirmwareUpdateCompleteView.xaml
    /// </summary>
    public partial class FirmwareUpdateCompleteView : UserControl
    {
        public FirmwareUpdateCompleteView()
        {
            InitializeComponent();
        }
    }
}
