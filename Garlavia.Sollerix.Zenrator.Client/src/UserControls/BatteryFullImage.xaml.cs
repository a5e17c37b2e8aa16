using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.UserControls
{
    /// <summary>
    /// Status icon shown through a ContentControl (Images/BatteryFull.png).
    /// </summary>
    public partial class BatteryFullImage : UserControl
    {
        public BatteryFullImage()
        {
            InitializeComponent();
        }
    }
}
