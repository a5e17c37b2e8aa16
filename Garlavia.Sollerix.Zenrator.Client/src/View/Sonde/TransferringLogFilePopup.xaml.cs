/*
 * Code-behind for the transferring log file popup; it only builds the XAML content and adds no
 * logic or event handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.View.Sonde
{
    /// <summary>
    /// Interaction logic for TransferringLogFilePopup.xaml
    /// </summary>
    public partial class TransferringLogFilePopup : UserControl
    {
        public TransferringLogFilePopup()
        {
            InitializeComponent();
               
        }
        
    }
}
