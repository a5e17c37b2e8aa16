using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// Status icon shown through a ContentControl (Images/BatteryLineFull.png).
    /// </summary>
    public partial class BatteryLineFullImage : UserControl
    {
        public BatteryLineFullImage()
        {
            InitializeComponent();
        }
    }
}
